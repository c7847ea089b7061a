/*
 * Code-behind for the progress page. The view model is set as DataContext before
 * InitializeComponent, so bindings resolve against it as soon as the markup loads.
 */
using System.Windows;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml
    /// </summary>
    public partial class ProgressPageView
    {
        public ProgressPageView(RootViewModel rootViewModel)
        {
            DataContext = new ProgressPageViewModel(rootViewModel);

            InitializeComponent();
        }

        public ProgressPageViewModel ViewModel
        {
            get { return (ProgressPageViewModel) DataContext; }
        }
     
    }
}
