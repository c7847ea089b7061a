using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SelraRel;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Remote-support page, after the installation: registers the machine with the remote-support
    /// web API (018) and then shows the finish page.
    /// </summary>
    public sealed class TVUpdatePageViewModel : PageViewModelBase
    {
        public TVUpdatePageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.CanCancel = false;
            this.CanBack = false;
            this.CanNext = false;
        }

        /// <summary>
        /// Runs the registration off the UI thread (it waits up to five minutes for the machine's
        /// remote-support ClientID); a failed registration is logged and the installation still
        /// finishes. The installer's registry host must still run, so the finish page, which stops
        /// it, comes after (on the UI thread).
        /// </summary>
        public void InvokeTVProcess()
        {
            Task.Run(() =>
            {
                try
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Registering the device for remote support");
                    new TVResponse(new WebClient()).APIInvoke();
                }
                catch (Exception ex)
                {
                    Bootstrapper.Engine.Log(LogLevel.Error, ex.ToString());
                }

                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)RootViewModel.SetFinishPage);
            });
        }
    }
}
