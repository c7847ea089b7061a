/*
 * Code-behind for the TV update page, which decides each time it renders whether to show itself.
 * If configuration hides it, a Back action goes to the previous page and any other action jumps to
 * the finish page. Otherwise the view model's TV process is invoked before normal rendering.
 */
using System;
using System.Windows.Media;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for TVUpdatePageView.xaml
    /// </summary>
    public partial class TVUpdatePageView
    {
        /// <summary>
        /// The same root view model passed to the page view model; used here for SetFinishPage.
        /// </summary>
        RootViewModel rootView;

        public TVUpdatePageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = new TVUpdatePageViewModel(rootViewModel);
            rootView = rootViewModel;
        }

        public TVUpdatePageViewModel ViewModel
        {
            get { return (TVUpdatePageViewModel) DataContext; }
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Convert.ToBoolean(ViewModel.RootViewModel.Configuration.Ui.Pages.TV.ShowTV))
            {
                if (ViewModel.RootViewModel.Actions == Actions.Back) ViewModel.RootViewModel.SetPreviousPage();
                else rootView.SetFinishPage();
                return;
            }
            ViewModel.InvokeTVProcess();
            base.OnRender(drawingContext);
        }
       
    }
}
