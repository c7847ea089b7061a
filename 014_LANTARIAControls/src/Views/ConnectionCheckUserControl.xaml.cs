/*
 * Hosts the connection-check panel and wires its view model to the controls. The constructor
 * creates the view model as DataContext, subscribes to its result event and assigns the password
 * and radio-button callbacks. Only then does it call PopulateValues, so those callbacks are in
 * place when the settings are loaded. Each view-model result is raised again as the bubbling
 * OnConnectionCheck routed event, with the ConnectionCheckArgs as its source.
 */
using System.Windows;
using System.Windows.Controls;
using LANTARIAControls.ViewModels;

namespace LANTARIAControls.Views
{
    /// <summary>
    /// Interaction logic for ConnectionCheckUserControl.xaml
    /// </summary>
    public partial class ConnectionCheckUserControl
    {
        #region Public Events

        private static readonly RoutedEvent OnConnectionCheckEvent =
        EventManager.RegisterRoutedEvent("OnConnectionCheck", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ConnectionCheckUserControl));

        public event RoutedEventHandler OnConnectionCheck
        {
            add { AddHandler(OnConnectionCheckEvent, value); }
            remove { RemoveHandler(OnConnectionCheckEvent, value); }
        }

        #endregion

        #region Constructor

        public ConnectionCheckUserControl()
        {
            InitializeComponent();

            this.DataContext = new ConnectionCheckUserControlViewModel();

            this.ViewModel.OnConnectionCheck += ViewModel_OnConnectionCheck;

            this.ViewModel.GetPassword = GetPassword;

            this.ViewModel.SetPassword = SetPassword;

            this.ViewModel.SetAutoProxy = SetAutoProxy;

            this.ViewModel.SetManualProxy = SetManualProxy;

            this.ViewModel.PopulateValues();
        }

        #endregion

        #region Properties

        public ConnectionCheckUserControlViewModel ViewModel
        {
            get
            {
                // Replacing DataContext with an object of another type makes this cast throw.
                return ((ConnectionCheckUserControlViewModel)this.DataContext);
            }
        }
        #endregion

        #region Events

        private bool SetPassword(string password)
        {
            PassProxy.Password = password;

            return true;
        }

        private string GetPassword()
        {
            return PassProxy.Password;
        }

        private bool SetManualProxy()
        {
            // Called on every ManualProxy assignment, whatever the value, so it checks the proxy
            // button even when ManualProxy becomes false.
            RbtAutoDetect.IsChecked = false;

            RbtUseProxyServer.IsChecked = true;

            return true;
        }

        private bool SetAutoProxy()
        {
            // Called on every AutoProxy assignment, so it checks the auto-detect button even when
            // AutoProxy becomes false.
            RbtAutoDetect.IsChecked = true;

            RbtUseProxyServer.IsChecked = false;

            return true;
        }

        void ViewModel_OnConnectionCheck(object sender, ConnectionCheckArgs e)
        {
            // Handlers read the ConnectionCheckArgs from the Source of the routed event arguments.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(OnConnectionCheckEvent, e);

            RaiseEvent(newEventArgs);
        }

        #endregion
    }
}
