/*
 * Hosts the installer's main window state and drives the setup engine through its detect, plan and
 * apply phases. The constructor loads configuration and the package list, subscribes to engine
 * events and launches a hidden helper executable. Detect events record whether the bundle is
 * installed and which related bundles to upgrade; detect completion then opens the first page, or
 * shuts down when a newer version is present. Pages or the uninstall command call PlanAction, plan
 * completion calls ApplyAction, and apply completion picks the finish page from InstallationMode
 * and InstallationResult. Page changes and shutdowns from engine callbacks are marshalled onto the
 * bootstrapper dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using LANTARIAControls.Helpers;
using LANTARIAControls.ViewModels;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Classes.Configuration;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.Views;
using LANTARIAReadinessCheck;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// View model bound to RootView; also reaches into the view directly to enable the uninstall
    /// button.
    /// </summary>
    public sealed class RootViewModel : ViewModelBase
    {
        /// <summary>
        /// Serializes the apply-complete handler so its read of InstallationResult and its page
        /// choice happen as one step.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// File name of the helper executable; StartProcess resolves it next to this assembly,
        /// while CloseApplication and IsProcessRunning match processes by this name without its
        /// extension.
        /// </summary>
        private const string Path = "LANTARIAInstallerHost.exe";
        /// <summary>
        /// Identifiers collected during detection for major upgrades and minor updates, and read
        /// again while planning to mark those bundles absent.
        /// </summary>
        private readonly System.Collections.Generic.IList<string> _bundlesToUpgrade;
        private readonly RootView _rootView;
        private Actions _actions;
        private BurnInstallationState _burnInstallationState;
        private FrameworkElement _currentControl;
        private string _errorMessage;
        /// <summary>
        /// Set when detection reports a downgrade; DetectComplete then shuts down instead of
        /// showing any page.
        /// </summary>
        private bool _newerVersionAlreadyInstalled;
        private PageController _pageController;
        private string _subTitle;
        private string _title;
        private Version _version;
        private bool _canUnInstall;
        public CultureInfo _addCulture;
        /// <summary>
        /// Each step logs through Bootstrapper, so it is assigned first; events are hooked before
        /// the helper process starts, and any exception is logged rather than rethrown, leaving the
        /// view model partly set up.
        /// </summary>
        public RootViewModel(RootView rootView, BootstrapperApplication bootstrapper)
        {
            try
            {
                _rootView = rootView;
                Bootstrapper = bootstrapper;

                _bundlesToUpgrade = new List<string>();

                // Starts as not present; Bootstrapper_DetectBegin overwrites it once the engine
                // begins detection.
                BurnInstallationState = BurnInstallationState.NotPresent;

                Configuration = ConfigurationLoader.Load();

                Bootstrapper.Engine.Log(LogLevel.Verbose, "Init Packages");
                InitPackages();

                Bootstrapper.Engine.Log(LogLevel.Verbose, "Init Events");
                InitEvents();

                Title = ApplicationController.GetTranslation("ID_Bootstrapper_Title");
                SubTitle = ApplicationController.GetTranslation("ID_Bootstrapper_Heading");

 
                // Return value is ignored; when the helper does not come up, StartProcess itself
                // asks the engine to quit with -1.
                StartProcess();
            }
            catch (Exception e)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, e.ToString());
            }
        }

        public CultureInfo AddCulture
        {
            get { return _addCulture; }
            set { _addCulture = value; }
        }

        /// <summary>
        /// Stays null until detection completes or SetCurrentPage creates a controller on demand.
        /// </summary>
        public PageController PageController
        {
            get { return _pageController; }
        }

        public BootstrapperApplication Bootstrapper { get; private set; }
        /// <summary>
        /// Window handle passed to Engine.Apply; it must be set before plan completion triggers
        /// ApplyAction.
        /// </summary>
        public IntPtr Hwnd { private get; set; }

        public BurnInstallationState BurnInstallationState
        {
            get { return _burnInstallationState; }
            set
            {
                _burnInstallationState = value;
                OnPropertyChanged("BurnInstallationState");
            }
        }

        public Actions Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                OnPropertyChanged("Actions");
            }
        }

        public FrameworkElement CurrentControl
        {
            get { return _currentControl; }
            set
            {
                _currentControl = value;
                OnPropertyChanged("CurrentControl");
            }
        }

        public InstallationMode InstallationMode { get; set; }

        public string UpdateLocation { get; private set; }
        private bool NamedPipeStarted { get; set; }
        /// <summary>
        /// Write-only from outside; set to Error by Bootstrapper_Error and read by SetFinishPage
        /// and the apply-complete handler to choose the final page.
        /// </summary>
        public InstallationResult InstallationResult { private get; set; }
        /// <summary>
        /// Holds the raw status from apply completion; a negative value counts as failure in the
        /// uninstall and repair branch.
        /// </summary>
        public int FinalResult { get; private set; }

        public Configuration Configuration { get; private set; }

        public List<PackageItemViewModel> PackagesList { get; private set; }

        /// <summary>
        /// Setting true enables the view's uninstall button; setting false only stores the value
        /// and raises the notification, leaving the button's enabled state as it was.
        /// </summary>
        public bool CanUnInstall
        {
            get { return _canUnInstall; }
            set
            {
                _canUnInstall = value;
                if (_canUnInstall)
                {
                    _rootView.BtnUninstall.IsEnabled = true;
                }

                OnPropertyChanged("CanUnInstall");
            }
        }

        /// <summary>
        /// A new command is built on each read, and it can always execute.
        /// </summary>
        public ICommand UninstallCommand
        {
            get
            {
                return new BaseCommand(((c) =>
                {
                    try
                    {
                        // Mode is switched to Uninstall before planning so the apply-complete
                        // handler takes its uninstall/repair branch.
                        Actions = Actions.UnInstall;
                        InstallationMode = InstallationMode.Uninstall;

                        // When a readiness-check revoke is needed, uninstall proceeds only with
                        // connectivity; otherwise the connectivity page is shown and nothing is
                        // planned yet.
                        if (ReadinessCheckValidator.IsRcRevokeRequired())
                        {
                            Bootstrapper.Engine.Log(LogLevel.Standard, "RC Revoke is required");

                            if (IsConnected())
                            {
                                Bootstrapper.Engine.Log(LogLevel.Standard, "Device is connected to Internet");

                                // Connected path: the page is set on the calling thread, then the
                                // uninstall plan starts right away.
                                SetCurrentPage(Pages.WelcomePage, PageAction.Next);
                                Bootstrapper.Engine.Log(LogLevel.Standard, "Launch Action: Uninstall ");
                                PlanAction(LaunchAction.Uninstall);
                            }
                            else
                            {
                                Bootstrapper.Engine.Log(LogLevel.Standard, "Not Connected");

                                // Page change is queued on the bootstrapper dispatcher so the view
                                // is updated on its own thread.
                                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action) (() =>
                                {
                                    SetCurrentPage(Pages.ConnectivityPage, PageAction.Next);
                                }));
                            }
                        }
                        else
                        {
                            Bootstrapper.Engine.Log(LogLevel.Standard, "RC Revoke is not required");
                            PlanAction(LaunchAction.Uninstall);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrapper.Engine.Log(LogLevel.Error, e.ToString());
                    }
                }), (c) => true);
            }
        }

        private string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                OnPropertyChanged("SubTitle");
            }
        }

        public bool IsCancelled { get; private set; }

        public Version Version
        {
            // Read once from the executing assembly and cached in _version on first access.
            get { return _version ?? (_version = Assembly.GetExecutingAssembly().GetName().Version); }
        }

        /// <summary>
        /// Starts the engine's plan phase; its completion is handled by Bootstrapper_PlanComplete,
        /// which goes straight on to apply.
        /// </summary>
        public void PlanAction(LaunchAction action)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Plan Action: {action}");
            Bootstrapper.Engine.Plan(action);
        }

        /// <summary>
        /// Wires the engine callbacks; the constructor calls this after InitPackages so handlers
        /// are attached before the helper process is launched.
        /// </summary>
        private void InitEvents()
        {
            Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
            Bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
            Bootstrapper.DetectComplete += Bootstrapper_DetectComplete;
            Bootstrapper.Error += Bootstrapper_Error;
            Bootstrapper.ResolveSource += Bootstrapper_ResolveSource;
            Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
            Bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;
            Bootstrapper.DetectRelatedBundle += Bootstrapper_DetectRelatedBundle;
            Bootstrapper.DetectUpdateBegin += DetectUpdateBegin;
        }

        /// <summary>
        /// Every completed plan is applied at once, with no further confirmation step.
        /// </summary>
        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            ApplyAction();
        }

        private void DetectUpdateBegin(object sender, DetectUpdateBeginEventArgs e)
        {
            // Keeps the update location the engine reports at the start of update detection.
            this.UpdateLocation = e.UpdateLocation;
        }

        /// <summary>
        /// Builds one PackageItemViewModel per package in the loaded bundle info, each selected by
        /// default.
        /// </summary>
        private void InitPackages()
        {
            var bundleInfo = BundleInfoLoader.Load();
            PackagesList = new List<PackageItemViewModel>();

            foreach (var item in bundleInfo.Packages.Select(package => new PackageItemViewModel
            {
                Description = package.Description,
                DisplayName = package.DisplayName,
                IsSelected = true,
                PackageId = package.Id
            }))

                PackagesList.Add(item);
        }

        /// <summary>
        /// A downgrade marks the run to stop at DetectComplete; major upgrades and minor updates
        /// are remembered by product code for Bootstrapper_PlanRelatedBundle.
        /// </summary>
        private void Bootstrapper_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            if (e.Operation == RelatedOperation.Downgrade)
            {

                Bootstrapper.Engine.Log(LogLevel.Error, "newer version of product is already installed");
                _newerVersionAlreadyInstalled = true;
            }

            if (e.Operation == RelatedOperation.MajorUpgrade ||
                e.Operation == RelatedOperation.MinorUpdate)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, "bundle to Upgrade");
                _bundlesToUpgrade.Add(e.ProductCode);
            }
        }

        /// <summary>
        /// For each related bundle, compares its id ordinally (case-sensitive) with every stored
        /// code and requests Absent on a match, so matched bundles are removed as part of the
        /// upgrade; unmatched ones keep the engine's requested state.
        /// </summary>
        private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $"Setting Bundle to Absent for processing upgrade: {e.BundleId}");
            foreach (var relatedBundle in _bundlesToUpgrade)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, $"check for upgrade: product code: {relatedBundle}, bundleId = {e.BundleId}");
                if (String.CompareOrdinal(relatedBundle, e.BundleId) == 0)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $"setting bundle to Absent");
                    e.State = RequestState.Absent;
                }
            }
        }

        /// <summary>
        /// Kills the helper and restores the arrow cursor first, then only the Cancelled and
        /// Success results change the page; Error, Unknown and any other value just log.
        /// </summary>
        public void SetFinishPage()
        {
            CloseApplication();
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;

            switch (InstallationResult)
            {
                case InstallationResult.Error:
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Installation : Error");
                    break;
                case InstallationResult.Cancelled:
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Installation : cancelled");
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(Pages.FinishErrorPage, PageAction.Finish);
                    }));
                    break;
                case InstallationResult.Unknown:
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Installation : Unknown");
                    break;
                case InstallationResult.Success:
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Installation : Success");
                    InstallationResult = InstallationResult.Success;
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(Pages.FinishPage, PageAction.Finish);
                    }));
                    break;
                default:
                    Bootstrapper.Engine.Log(LogLevel.Standard, $"default case.");
                    break;
            }
        }

        /// <summary>
        /// Runs on the engine's thread. In Install mode the result recorded earlier decides the
        /// outcome: Cancelled only logs, Error shows the error finish page, Downloaded exits the
        /// process, and anything else is treated as success and moves to the next page.
        /// </summary>
        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            lock (_lockObject)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, $@"Lock");
                // Stored before branching so callers can read the engine status whatever branch
                // runs.
                FinalResult = e.Status;
                if (InstallationMode.Install == InstallationMode)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Installation Mode: {InstallationMode}");
                    switch (InstallationResult)
                    {
                        case InstallationResult.Cancelled:
                            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Cancelled : Error");
                            break;
                        case InstallationResult.Error:
                            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Installation: Error");
                            // Helper is killed before the error page is queued so it is gone
                            // before the error page appears.
                            CloseApplication();
                            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Error: forcely close LANTARIAInstallerHost.exe application");


                            WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                            {
                                SetCurrentPage(Pages.FinishErrorPage, PageAction.Finish);
                            }));
                            break;
                        case InstallationResult.Downloaded:
                            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Installation: Downloaded");
                            CloseApplication();
                            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Downloaded: forcely close LANTARIAInstallerHost.exe application");


                            WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                            {
                                // Exit code 0 ends the process from the dispatcher thread without
                                // showing a finish page.
                                Environment.Exit(0);

                            }));
                            break;

                        default:
                            Bootstrapper.Engine.Log(LogLevel.Standard,
                                $@"ApplyComplete Event: status: {e.Status}, Restart: {e.Restart}, Result: {e.Result}");
                            // Any result other than Cancelled, Error or Downloaded counts as
                            // success here.
                            InstallationResult = InstallationResult.Success;
                            WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                            {
                                SetCurrentPage(Pages.TVPage, PageAction.Next);

                            }));
                            break;
                    }
                }

                else if (InstallationMode.Uninstall == InstallationMode || InstallationMode.Repair == InstallationMode)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Installation: Uninstall or Repair: Installation Mode: {InstallationMode}");
                    CloseApplication();
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Uninstall or Repair: forcely close LANTARIAInstallerHost.exe application");
                    // Failure is either an error reported earlier through Bootstrapper_Error or a
                    // negative status; for example status -1 shows the error page even when no
                    // error event fired.
                    bool failed = InstallationResult == InstallationResult.Error || e.Status < 0;
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(failed ? Pages.FinishErrorPage : Pages.FinishPage, PageAction.Finish);
                    }));
                }
                else
                {
                    // Reached when InstallationMode is neither Install, Uninstall nor Repair; the
                    // error finish page is always shown.
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Installation: cancel");
                    CloseApplication();
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Cancel: forcely close LANTARIAInstallerHost.exe application");
                    WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                    {
                        SetCurrentPage(Pages.FinishErrorPage, PageAction.Finish);
                    }));

                }
            }
        }

        /// <summary>
        /// Whenever a download source is given the payload is downloaded, even when the local file
        /// exists; with no download source the engine is told to continue with Ok.
        /// </summary>
        private void Bootstrapper_ResolveSource(object sender, ResolveSourceEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $"ResolveSource Event: {e.DownloadSource} ,e.LocalSource{e.LocalSource}");

            if (!System.IO.File.Exists(e.LocalSource) && !String.IsNullOrEmpty(e.DownloadSource))
                e.Result = Result.Download;

            if (!String.IsNullOrEmpty(e.DownloadSource))
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, String.Format("DownloadSource: {0}", e.DownloadSource));
                e.Result = Result.Download;
                return;
            }

            Bootstrapper.Engine.Log(LogLevel.Standard, $"Not Downloadable");
            e.Result = Result.Ok;
        }

        /// <summary>
        /// The helper is killed before anything else, even when the arguments are null; the stored
        /// Error result is later read at apply completion.
        /// </summary>
        private void Bootstrapper_Error(object sender, ErrorEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"Bootstrapper_Error: Close Application");
            CloseApplication();
            if (e != null)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, e.ErrorMessage);
                InstallationResult = InstallationResult.Error;
                ErrorMessage = e.ErrorMessage;
            }
        }

        /// <summary>
        /// Both outcomes are queued on the dispatcher: a downgrade shuts the dispatcher down,
        /// otherwise the mode is set to Install before the page sequence starts.
        /// </summary>
        private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            if (_newerVersionAlreadyInstalled)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, "Downgrade process...");

                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(WixBootstrapper.BootstrapperDispatcher.InvokeShutdown));
            }
            else
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, "Installation process...");
                WixBootstrapper.BootstrapperDispatcher.BeginInvoke((Action)(() =>
                {
                    InstallationMode = InstallationMode.Install;
                    InitializePageSequence();
                }));
            }
        }

        /// <summary>
        /// Replaces any existing controller with a fresh one and shows its first page.
        /// </summary>
        private void InitializePageSequence()
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"RootViewModel.InitializePageSequence()");
            _pageController = new PageUiController(this);
            _pageController.SetFirstPage();
        }

        /// <summary>
        /// Records whether the engine reports this bundle as already installed.
        /// </summary>
        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            BurnInstallationState = e.Installed ? BurnInstallationState.Present : BurnInstallationState.NotPresent;
        }

        /// <summary>
        /// Starts the apply phase using the window handle in Hwnd; Bootstrapper_ApplyComplete
        /// handles the result.
        /// </summary>
        public void ApplyAction()
        {
            Bootstrapper.Engine.Apply(Hwnd);
        }

        /// <summary>
        /// Does nothing when showMessage is false or the user answers No; on Yes it clears proxy
        /// data, kills the helper, shuts the dispatcher down and exits the process with code 0.
        /// </summary>
        public void RequestCancel(bool showMessage)
        {
            if (showMessage && System.Windows.MessageBox.Show(ApplicationController.GetTranslation("ID_Bootstrapper_CloseDialogText"), "Question", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                LantariaRegistryHelper.ClearProxyData(true);
                Bootstrapper.Engine.Log(LogLevel.Standard, "Request to cancel : " + ApplicationController.GetTranslation("ID_Bootstrapper_CloseDialogText"));
                IsCancelled = true;
                CloseApplication();
                Bootstrapper.Engine.Log(LogLevel.Standard, $@"Cancel: forcely close LANTARIAInstallerHost.exe application");
                WixBootstrapper.BootstrapperDispatcher.InvokeShutdown();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Creates a page controller on first use, so it can be called before detection has
        /// finished.
        /// </summary>
        public void SetCurrentPage(Pages page, PageAction actions)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"RootViewModel.SetCurrentPage()");

            if (_pageController == null)
                _pageController = new PageUiController(this);

            _pageController.SetPage(page, actions);
        }

        /// <summary>
        /// Expects a page controller to exist already, created by detection completion or an
        /// earlier SetCurrentPage.
        /// </summary>
        public void SetNextPage()
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"RootViewModel.SetNextPage()");
            _pageController.SetPage(_pageController.NextPage, PageAction.Next);
        }

        /// <summary>
        /// Stays on the current page when the controller reports no previous page.
        /// </summary>
        public void SetPreviousPage()
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, $@"RootViewModel.SetPreviousPage()");
            if (_pageController.PreviousPage != Pages.None)
            {
                _pageController.SetPage(_pageController.PreviousPage, PageAction.Previous);
            }
        }

        /// <summary>
        /// Kills every running process whose name matches the helper executable; a failure on one
        /// process is logged and the loop goes on to the rest.
        /// </summary>
        public void CloseApplication()
        {
            try
            {
                var processList =
                    Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(Path));

                foreach (var process in processList)
                {
                    try
                    {
                        Bootstrapper.Engine.Log(LogLevel.Standard, "Kill:Process ID " + process.Id);
                        process.Kill();
                        process.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Bootstrapper.Engine.Log(LogLevel.Error, @ex.ToString());
                    }
                }
                // Reset so a later StartProcess call will launch the helper again.
                NamedPipeStarted = false;
            }
            catch (Exception ex)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Launches the helper hidden from this assembly's folder and polls until it shows up;
        /// returns its process id, or 0 when already started or when startup throws.
        /// </summary>
        private int StartProcess()
        {
            try
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, $@"RootViewModel: Start Process");

                // Guard against a second launch while the earlier one is still tracked as started.
                if (NamedPipeStarted)
                {
                    return 0;
                }

                // Any leftover helper instance is killed before launching so the running check
                // below sees only the new one.
                CloseApplication();

                NamedPipeStarted = true;

                const bool launchSilent = false;
                string startInfo = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path);

                Bootstrapper.Engine.Log(LogLevel.Standard, $@"**** Starting Process: {startInfo}");

                Process process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = startInfo,
                        CreateNoWindow = true,
                        ErrorDialog = launchSilent,
                        WindowStyle = ProcessWindowStyle.Hidden
                    }
                };

                process.Start();

                // Up to 30 checks 100 ms apart, about three seconds; a check that finds the
                // process still sleeps once, so success on the first try leaves the counter at 29.
                int counter = 30;
                Bootstrapper.Engine.Log(LogLevel.Standard, $@"Process Start: Counter:30  Path: LANTARIAInstallerHost.exe");

                bool running;
                do
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Process check Counter: {counter}");
                    running = IsProcessRunning(Path);
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"IsProcessRunning: {running}");
                    System.Threading.Thread.Sleep(100);
                    counter--;
                } while (!running && counter > 0);

                Bootstrapper.Engine.Log(LogLevel.Standard, $@"IsProcessRunning: {running} Counter: {counter}");

                // After the counter reaches 0 without a match, the engine is asked to quit with
                // -1; the new process's id is still returned.
                if (!running)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $@"Process is not running.");
                    Bootstrapper.Engine.Quit(-1);
                }

                return process.Id;
            }
            catch (Exception ex)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, ex.ToString());
                Bootstrapper.Engine.Quit(-1);
            }
            return 0;
        }

        /// <summary>
        /// Looks only at the first process with the matching name and confirms it by id;
        /// GetProcessById throws ArgumentException when that process has already exited, which is
        /// reported as not running.
        /// </summary>
        private bool IsProcessRunning(string processName)
        {
            try
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, $"IsProcessRunning: {processName}");
                // Process names are matched without the .exe extension, so the extension is
                // stripped before the lookup.
                var processByNameList = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(processName));

                if (processByNameList.GetLength(0) > 0)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, $"Fond process by name: {processName}");

                    var process = processByNameList[0];
                    Bootstrapper.Engine.Log(LogLevel.Standard, $"Processses[0] :  {processByNameList[0]}");
                    try
                    {
                        Process.GetProcessById(process.Id);
                        Bootstrapper.Engine.Log(LogLevel.Standard, $"Select process by Process ID" + process.Id);
                    }
                    catch (InvalidOperationException invalidEx)
                    {
                        Bootstrapper.Engine.Log(LogLevel.Standard, $"{invalidEx}");
                        return false;
                    }
                    catch (ArgumentException argEx)
                    {
                        Bootstrapper.Engine.Log(LogLevel.Standard, $"{argEx}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, $"{ex}");
            }
            return false;
        }

        /// <summary>
        /// True only when the readiness-check web service test over the WS binding returns NoError;
        /// any other code or an exception during the test gives false.
        /// </summary>
        public bool IsConnected()
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, "Getting Bindings");
            var binding = BindingHelper.GetWs2007Binding();

            try
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, "Checking Lantaria Connection via RC");
                if (ReadinessCheckClient.TestLantariaCoreWebServiceConnection(binding) ==
                    ReadinessCheckClientErrorCode.NoError)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, exception.ToString());
            }

            return false;
        }
    }
}
