/*
 * Code-behind for a PAK entry control with five text boxes. The constructor makes a
 * PakUserControlViewModel the DataContext and raises its validation event again as the bubbling
 * OnPakValidation routed event, with the ReadinessCheckArgs as source. ValidatePak lets a host
 * call the view model's CheckPakCode directly and get its result. KeyUp handlers move focus
 * forward once a box holds four characters: boxes one to four move to the next box, and the fifth
 * moves to the validate button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LANTARIAControls.ViewModels;

namespace LANTARIAControls.Views
{
    /// <summary>
    /// Interaction logic for PakUserControl.xaml
    /// </summary>
    public partial class PakUserControl
    {
        #region Public Events

        private static readonly RoutedEvent OnPakValidationEvent =
        EventManager.RegisterRoutedEvent("OnPakValidation", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PakUserControl));

        public event RoutedEventHandler OnPakValidation
        {
            add { AddHandler(OnPakValidationEvent, value); }
            remove { RemoveHandler(OnPakValidationEvent, value); }
        }

        #endregion

        #region Constructor

        public PakUserControl()
        {
            InitializeComponent();

            this.DataContext = new PakUserControlViewModel();

            this.ViewModel.OnPAKValidation += ViewModel_OnPAKValidation;
        }

        #endregion

        #region Properties

        public PakUserControlViewModel ViewModel
        {
            get
            {
                return ((PakUserControlViewModel)this.DataContext);
            }
        }


        public Visibility ShowValidateButton
        {
            get { return this.BtnValidate.Visibility; }
            // Reads and writes the button's visibility directly, without going through the view
            // model.
            set { this.BtnValidate.Visibility = value; }
        }

        #endregion

        #region Methods

        public bool ValidatePak()
        {
            return this.ViewModel.CheckPakCode();
        }

        #endregion

        #region Events

        private void ViewModel_OnPAKValidation(object sender, ReadinessCheckArgs e)
        {
            // Handlers read the ReadinessCheckArgs from the Source of the routed event arguments.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(OnPakValidationEvent, e);

            RaiseEvent(newEventArgs);
        }

        private void TxtPak1_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and the left and right arrow keys are excluded, so moving through a full box
            // with those keys does not jump focus. Releasing any other key while the box holds
            // four characters moves focus to the next box.
            if (TxtPak1.Text.Length == 4 && e.Key != Key.Tab && e.Key != Key.Left && e.Key != Key.Right)
            {
                TxtPak2.Focus();
            }
        }

        private void TxtPak2_KeyUp(object sender, KeyEventArgs e)
        {
            if (TxtPak2.Text.Length == 4 && e.Key != Key.Tab && e.Key != Key.Left && e.Key != Key.Right)
            {
                TxtPak3.Focus();
            }
        }

        private void TxtPak3_KeyUp(object sender, KeyEventArgs e)
        {
            if (TxtPak3.Text.Length == 4 && e.Key != Key.Tab && e.Key != Key.Left && e.Key != Key.Right)
            {
                TxtPak4.Focus();
            }
        }

        private void TxtPak4_KeyUp(object sender, KeyEventArgs e)
        {
            if (TxtPak4.Text.Length == 4 && e.Key != Key.Tab && e.Key != Key.Left && e.Key != Key.Right)
            {
                TxtPak5.Focus();
            }
        }

        private void TxtPak5_KeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the other boxes, no keys are excluded here, so releasing Tab or an arrow key
            // in a full fifth box also moves focus to the validate button.
            if (TxtPak5.Text.Length == 4)
            {
                BtnValidate.Focus();
            }
        }

        #endregion
    }
}
