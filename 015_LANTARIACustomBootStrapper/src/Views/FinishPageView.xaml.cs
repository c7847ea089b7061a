using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for FinishPageView.xaml. The wizard ends when its window is closed.
    /// </summary>
    public partial class FinishPageView
    {
        public FinishPageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = rootViewModel;
        }
    }
}
