/*
 * Drives the install progress page. On construction it subscribes to the bootstrapper's cache and
 * execute events, locks navigation, sets the subtitle and asks the root view model to plan an
 * install. While the engine runs, execute progress updates InstallProgress, and package-begin
 * events look up a display name in RootViewModel.PackagesList. Both progress handlers answer the
 * engine with Cancel once RootViewModel.IsCancelled is set. For a silent install when the bundle
 * is not present, cancelling is disabled and the current culture is written to the registry before
 * planning.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Globalization;
using static LANTARIACustomBootStrapper.Classes.RegistryServiceHelper;
using System;
using System.Linq;
using LANTARIAControls.Helpers;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.ViewModels;
using Microsoft.Win32;
namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Progress page
    /// </summary>
    public sealed class ProgressPageViewModel : PageViewModelBase
    {
        private int _installProgress;
        private string _installingPackageText;
        private bool _isProcessing;
        private string _packageInstallName;
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rootViewModel"></param>
        public ProgressPageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            // Subscribes before PlanAction at the end of the constructor, so the handlers are
            // already in place when the engine starts raising events.
            this.InitEvents();
            this.IsProcessing = true;

            // Both conditions must hold. A bundle that is already present, or a run that is not
            // silent, takes the else branch and leaves cancelling enabled.
            if(rootViewModel.BurnInstallationState == BurnInstallationState.NotPresent && Convert.ToBoolean(WixBootstrapper.SilentInstallation))
            {
                this.CanCancel = false;
                SetCultureforSilentInstaller();
            }
            else
            {
                this.CanCancel = true;
            }
            this.CanBack = false;
            this.CanNext = false;
            this.InstallingPackageText = ApplicationController.GetTranslation("ID_Progress_Installing_SubTitle");
            this.RootViewModel.PlanAction(LaunchAction.Install);
        }


        /// <summary>
        /// Writes the current culture's LCID and name into two registry locations, each as an ID
        /// value of kind DWord and a name value of kind String. Any exception is rethrown to the
        /// constructor, which does not catch it.
        /// </summary>
        private void SetCultureforSilentInstaller()
        {
            try
            {
                // Rebuilds a CultureInfo from the current culture's name. Its LCID is converted to
                // a string and stored as the DWord ID values.
                var culture = new CultureInfo(CultureInfo.CurrentCulture.Name);
                Classes.RegistryServiceHelper regOp = new Classes.RegistryServiceHelper();
                //Set the culture info for the application in registry.
                regOp.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\NextGenDMClient\\CultureInfo\\culture_ID",
                Convert.ToString(culture.LCID),
                RegistryValueKind.DWord);

                regOp.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\NextGenDMClient\\CultureInfo\\culture_Name",
                CultureInfo.CurrentCulture.Name,
                RegistryValueKind.String);

                // The same ID and name pair is written a second time under another subkey.
                regOp.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\STA\\culture_ID",
                Convert.ToString(culture.LCID),
                RegistryValueKind.DWord);

                regOp.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\STA\\culture_Name",
                CultureInfo.CurrentCulture.Name,
                RegistryValueKind.String);

            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
        /// <summary>
        /// Gets or sets the installing content
        /// </summary>
        public string InstallingPackageText
        {
            get { return _installingPackageText; }
            set
            {
                _installingPackageText = value;
                OnPropertyChanged("InstallingPackageText");
            }
        }

        public string PackageInstallName
        {
            get { return _packageInstallName; }
            set
            {
                _packageInstallName = value;
                OnPropertyChanged("PackageInstallName");
            }
        }

        public int InstallProgress
        {
            get { return _installProgress; }
            set
            {
                _installProgress = value;
                OnPropertyChanged("InstallProgress");
            }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        private void InitEvents()
        {
            Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
            Bootstrapper.CacheAcquireBegin += Bootstrapper_CacheAcquireBegin;
            Bootstrapper.ExecutePackageBegin += Bootstrapper_ExecuteBegin;
            Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
        }


        /// <summary>
        /// Passes the engine's overall percentage straight to the bound progress value. Setting
        /// e.Result is how a user cancel reaches the engine, because this page never stops the run
        /// itself.
        /// </summary>
        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            InstallProgress = e.ProgressPercentage;
            e.Result = RootViewModel.IsCancelled ? Result.Cancel : Result.Ok;
        }

        /// <summary>
        /// Shows which package is executing. A package ID that is not found in PackagesList leaves
        /// the previous name on screen.
        /// </summary>
        private void Bootstrapper_ExecuteBegin(object sender, ExecutePackageBeginEventArgs executePackageBeginEventArgs)
        {
            var package = RootViewModel.PackagesList.FirstOrDefault(x => x.PackageId == executePackageBeginEventArgs.PackageId);
            if (package != null)
            {
                PackageInstallName = package.DisplayName;
            }
        }

        private void Bootstrapper_CacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            var package = RootViewModel.PackagesList.FirstOrDefault(x => x.PackageId == e.PackageOrContainerId);
        }

        /// <summary>
        /// The cancel flag is also checked during cache acquisition, so a cancel takes effect while
        /// payloads are still being acquired, not only once execution starts.
        /// </summary>
        private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            e.Result = RootViewModel.IsCancelled ? Result.Cancel : Result.Ok;
        }
    }
}
