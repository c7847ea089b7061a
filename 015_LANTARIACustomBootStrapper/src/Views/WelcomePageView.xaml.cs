using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for WelcomePageView.xaml: language, licence and its acceptance.
    /// </summary>
    public partial class WelcomePageView
    {
        public WelcomePageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = new WelcomePageViewModel(rootViewModel);
        }

        public WelcomePageViewModel ViewModel
        {
            get { return (WelcomePageViewModel)DataContext; }
        }
    }
}
