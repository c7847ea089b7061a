using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for FinishErrorPageView.xaml. The wizard ends when its window is closed.
    /// </summary>
    public partial class FinishErrorPageView
    {
        public FinishErrorPageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = rootViewModel;
        }
    }
}
