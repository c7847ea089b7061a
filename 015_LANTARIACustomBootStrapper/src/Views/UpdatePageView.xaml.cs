/*
 * Code-behind for the update page: it creates an UpdatePageViewModel over the shared root view
 * model and exposes it through ViewModel.
 */
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for UpdatePageView.xaml
    /// </summary>
    public partial class UpdatePageView
    {
        public UpdatePageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = new UpdatePageViewModel(rootViewModel);
        }

        public UpdatePageViewModel ViewModel
        {
            get { return (UpdatePageViewModel) DataContext; }
        }
    }
}
