/*
 * Code-behind for the connectivity page. It plugs proxy reading and saving, and a click callback,
 * into the embedded connection control. It then turns the control's connection-check results into
 * the page's Next permission and, during uninstall, the root view model's CanUnInstall flag.
 */
using System.Windows;
using System.Windows.Input;
using LANTARIACustomBootStrapper.ViewModels;
using LANTARIAControls.Helpers;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Enums;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for ConnectivityPageView.xaml
    /// </summary>
    public partial class ConnectivityPageView
    {
        private RootViewModel m_rootViewModel;
       
        public ConnectivityPageView(RootViewModel rootViewModel)
        {
            m_rootViewModel = rootViewModel;
            InitializeComponent();
            var proxyHelper = new ProxyHelper();
            DataContext = new ConnectivityPageViewModel(rootViewModel);
            this.CtrlConnection.OnConnectionCheck += CtrlConnection_OnConnectionCheck;

            // The delegates are assigned before Initialize so they are already in place when the
            // control's view model initialises.
            this.CtrlConnection.ViewModel.GetProxy = proxyHelper.GetProxy;
            this.CtrlConnection.ViewModel.SetProxy = proxyHelper.SetProxy;
            this.CtrlConnection.ViewModel.OnConnectionClick = this.OnConnectionClick;
            this.CtrlConnection.ViewModel.Initialize();
        }

        public ConnectivityPageViewModel ViewModel
        {
            get { return (ConnectivityPageViewModel) DataContext; }
        }

        /// <summary>
        /// Clicking the connection button disables Next until CtrlConnection_OnConnectionCheck
        /// reports a successful connection.
        /// </summary>
        private bool OnConnectionClick()
        {
            ViewModel.CanNext = false;
            return true;
        }
        
        /// <summary>
        /// The result arrives as ConnectionCheckArgs in OriginalSource; any other payload, or a
        /// failed check, leaves the page state unchanged. Uninstall is allowed only when both
        /// Actions and InstallationMode say uninstall.
        /// </summary>
        private void CtrlConnection_OnConnectionCheck(object sender, RoutedEventArgs e)
        {
            if (e != null && e.OriginalSource != null && e.OriginalSource is LANTARIAControls.ViewModels.ConnectionCheckArgs &&
                (e.OriginalSource as LANTARIAControls.ViewModels.ConnectionCheckArgs).IsConnected)
            {
                ViewModel.CanNext = true;

                if (ViewModel.RootViewModel.Actions == Actions.UnInstall && ViewModel.RootViewModel.InstallationMode == InstallationMode.Uninstall)
                {
                    m_rootViewModel.CanUnInstall = true;
                }
            }
        }

        /// <summary>
        /// Marks Enter as handled in the tunnelling phase so it does not reach the controls inside
        /// this page.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
        }
    }
}
