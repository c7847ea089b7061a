namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Connectivity page: shown when the LANTARIA core web service can't be reached. Next is
    /// enabled by a successful connection check of the page's control.
    /// </summary>
    public sealed class ConnectivityPageViewModel : PageViewModelBase
    {
        public ConnectivityPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.CanCancel = true;
            this.CanBack = true;
            this.CanNext = false;
        }
    }
}
