using System.Windows.Interop;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for RootView.xaml: the wizard's window. It shows the current page and the
    /// buttons of the page's view model.
    /// </summary>
    public partial class RootView
    {
        public RootView(BootstrapperApplication bootstrapper)
        {
            InitializeComponent();
            DataContext = new RootViewModel(this, bootstrapper);
            // Burn's Apply takes the window's handle as the parent of its dialogs.
            Loaded += (sender, e) => ViewModel.Hwnd = new WindowInteropHelper(this).Handle;
        }

        public RootViewModel ViewModel
        {
            get { return (RootViewModel)DataContext; }
        }
    }
}
