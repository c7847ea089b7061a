/*
 * Hosts a WPF window that drives one package run per process. On start it retries queued custom
 * inventory uploads, then either runs a package named on the command line (launched by the task
 * scheduler or directly) or asks the client service for a pending command. Unpack and execute
 * commands open a package through the document manager and run its PowerShell script, with
 * PackageTask events sending output, errors and pipeline end back here; pack builds a package file
 * without starting a script. The end-of-pipeline handler maps the outcome to a job execution
 * status on the shared ClientServiceWrapper, sends event logs to the service and shuts the agent
 * down. Packages carrying schedule parameters are instead backed up and registered as Windows
 * scheduled tasks that relaunch this executable with /Source, /Package and /JobID arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Timers;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.ServiceProcess;
using System.Security.Principal;
using System.Globalization;
using System.Linq;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    /// <summary>
    /// Interaction logic for AgentMainWindow
    /// </summary>
    ///
    public partial class AgentMainWindow : Window
    {
        #region declarations
        // Commands
        public static RoutedUICommand CheckNow = new RoutedUICommand("Check Now", "CheckNow", typeof(AgentMainWindow));
        public static RoutedUICommand Clear = new RoutedUICommand("Clear", "Clear", typeof(AgentMainWindow));
        /// <summary>
        /// Bound to DoExecutePackage; ExecutePackageCanExecute enables it only while the window is
        /// visible and no package is running.
        /// </summary>
        public static RoutedUICommand ExecutePackage = new RoutedUICommand("Execute", "ExecutePackage", typeof(AgentMainWindow));

        /// <summary>
        /// Loaded once when the class is first used; the data, execute and scheduled folders that
        /// this window reads, writes and cleans all come from it.
        /// </summary>
        private static readonly AgentConfiguration _agentConfiguration = AgentConfiguration.GetConfig();
        /// <summary>
        /// Path of this executable. SchedulePackage sets it as the application a new scheduled task
        /// starts, so the task relaunches the agent itself with the scheduler arguments.
        /// </summary>
        private static readonly string AppName = Assembly.GetExecutingAssembly().Location.ToString(CultureInfo.InvariantCulture);

        public static AgentConfiguration AgentConfiguration => _agentConfiguration;

        /// <summary>
        /// Both managers stay null if the engine constructor throws; WindowInitialized and
        /// DoExecutePackage check _documentManager for null before doing any package work.
        /// </summary>
        private readonly AgentDocumentManager _documentManager = null;
        private readonly Rentadex.PackageEngine.PackageEngine _packageEngine = null;

        // Private fields
        private bool _packageExecuting;
        /// <summary>
        /// Set by packageTask_OnErrorReady on any error line. It makes a pipeline that ended
        /// without failing still report failure in packageTask_OnDataEnd, and it is reset each time
        /// a run starts.
        /// </summary>
        private bool _errorInScript;
        /// <summary>
        /// True only for runs started by the task scheduler through HandleScheduledPackage. It lets
        /// packageTask_OnDataEnd report results even when the wrapper status is false, and it is
        /// cleared at every completion.
        /// </summary>
        private bool _scheduledResponse;
        /// <summary>
        /// One wrapper is shared by every step. Its command, job id, file paths and status fields
        /// are written by the launch paths and read by the completion handlers, so they must be set
        /// before HandleClientServiceCommands dispatches.
        /// </summary>
        private readonly ClientServiceWrapper _clientServiceWrapper = new ClientServiceWrapper() { };
        /// <summary>
        /// _extractedFileName and _extractedFullPath are filled only after a successful unpack of a
        /// Files package, and GetLogsAndUpdateService clears them after it reports.
        /// </summary>
        private string _extractedFileName = "";
        private string _extractedFullPath = "";
        /// <summary>
        /// Reset whenever a package is opened; GetLogsAndUpdateService passes it to AgentEventLog
        /// when it collects the node and package event log files for the run.
        /// </summary>
        private DateTime _packageStartTime = DateTime.Now;
        /// <summary>
        /// Names of script variables read after a run. The install status decides installer success
        /// or failure, and the payload status is cast to the wrapper's payload status.
        /// </summary>
        private const string CstrPackageInstallStatus = "packageinstallstatus";
        private const string CstrPayloadExecutionstatus = "payloadStatus";

        /// <summary>
        /// These switch names are used both to read AgentApp.CommandLineArgs and to build the
        /// arguments of a new scheduled task, so both sides depend on the same spelling.
        /// </summary>
        private const string CstrSourceArg = "/Source";
        private const string CstrPackageArg = "/Package";
        private const string CstrJobId = "/JobID";
        /// <summary>
        /// Values accepted after /Source. Any other value, or no /Source at all, falls back to
        /// asking the client service for work.
        /// </summary>
        private const string CstrTaskScheduler = "TaskScheduler";
        private const string CstrDirect = "Direct";
        /// <summary>
        /// Command texts stored in AgentPackageStatus.Cmd; HandleScheduledPackage maps each of them
        /// back to the matching sub-client command on the wrapper.
        /// </summary>
        private const string CstrEUnPack = "_eUnPack";
        private const string CstrEExecute = "_eExecute";
        private const string CstrEPack = "_ePack";
        private const string CstrEUploadPackage = "_eUploadPackage";

        /// <summary>
        /// Static so the static ShutdownAgent can create it; each call replaces the reference with
        /// a new timer.
        /// </summary>
        private static DispatcherTimer _uiTimer;
        /// <summary>
        /// A new timer is assigned on each StartPackageTimeoutTimer call and stopped when the
        /// pipeline ends.
        /// </summary>
        private static DispatcherTimer _packageTimeoutTimer;

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the package engine with the key, registers the engine's inventory and process
        /// callbacks and the PackageTask output events, creates the document manager, and makes
        /// sure the Inventory and CustomInventoryQueue folders exist before InitializeComponent
        /// loads the XAML. If the engine cannot be built, shutdown is requested and the constructor
        /// returns early. In that case both managers stay null, no folders are created and
        /// InitializeComponent is never called.
        /// </summary>
        public AgentMainWindow()
        {
            // Create the Packge Engine
            const string key = "<package-encryption-key>";
            EngineEventLog.LogInfo(Properties.Resources.cstrAgentStartup);

            // Add Key Gesture for checking manually for package updates
            CheckNow.InputGestures.Add(new KeyGesture(Key.F10));

            // A hidden agent is also kept out of the taskbar. The window is minimized in every
            // case, including when it is visible.
            if (!AgentOptions.IsAgentVisible())
            {
                // Hide the Window
                this.Visibility = Visibility.Hidden;
                this.WindowState = WindowState.Minimized;
                this.ShowInTaskbar = false;
            }
            
            this.WindowState = WindowState.Minimized;
            // Wrapper messages go to the same output list as script output and errors.
            this._clientServiceWrapper.OnAppendLine +=
                new ClientServiceWrapper.AppendLineHandler(AppendLine);

            // Create the Package engine and database managers
            try
            {
                _packageEngine = new Rentadex.PackageEngine.PackageEngine(key);
                EngineEventLog.LogInfo(Properties.Resources.cstrCreatedPackageEngine);
            }
            catch (Exception e)
            {
                // ShutdownAgent ends the application at once when the agent is hidden, or after
                // five seconds when it is visible.
                _packageEngine = null;
                EngineEventLog.LogError(Properties.Resources.cstrCouldNotCreatePackageEngine + e.Message);
                ShutdownAgent();
                return;
            }
            // Initialize Agent document manager
            if (_packageEngine != null)
            {
                // The handlers are set through static methods of the engine type, while the output
                // events below are subscribed on this instance's PackageTask.
                Rentadex.PackageEngine.PackageEngine.SetInventoryFileHandler(packageEngine_InventoryFileHandler);
                Rentadex.PackageEngine.PackageEngine.SetCustomInventoryFileHandler(packageEngine_CustomInventoryFileHandler);
                Rentadex.PackageEngine.PackageEngine.SetLaunchProcessHandler(packageEngine_LaunchProcessHandler);
                // These three events are the only path back from a running script: output chunks,
                // error lines and the end of the pipeline.
                _packageEngine.PackageTask.OnDataReady +=
                    new PackageTask.DataReadyHandler(
                    packageTask_OnDataReady);
                _packageEngine.PackageTask.OnDataEnd +=
                    new PackageTask.DataEndHandler(
                    packageTask_OnDataEnd);
                _packageEngine.PackageTask.OnErrorReady +=
                    new PackageTask.ErrorReadyHandler(
                    packageTask_OnErrorReady);

                // Created after the handlers are attached, so scripts it runs report through this
                // window.
                _documentManager = new AgentDocumentManager(_packageEngine);
                EngineEventLog.LogInfo(Properties.Resources.cstrPackageEngineIsReady);
            }

            // Create the folders in the agent install path
            string invFile = AgentConfiguration.DataFolder;
            // This folder holds the inventory files and the archive backup that
            // RestoreBackupInventoryFile works on.
            invFile += @"\Inventory";

            // Check that the invFile folder does exist for inventory files
            if (!Directory.Exists(invFile))
            {
                Directory.CreateDirectory(invFile);
            }

            string customInv = AgentConfiguration.DataFolder;
            // Queue folder for custom inventory files that failed to upload.
            // UploadCustomInventoryFile copies failures into it, and UploadQueuedCustomInventory
            // retries them on the next start.
            customInv += @"\CustomInventoryQueue";

            // Check that the customInv folder does exist for custom inventory files
            if (!Directory.Exists(customInv))
            {
                Directory.CreateDirectory(customInv);
            }
            // Runs only after the engine and folder setup succeeds; the early return on engine
            // failure skips it.
            this.InitializeComponent();
        }
        #endregion

        #region Window Event Handlers
        /// <summary>
        /// Starts the run once the window is initialized. Queued custom inventory is retried first.
        /// Then /Source decides the work: TaskScheduler rebuilds the package status from /Package
        /// and /JobID, Direct looks the package up by file name, and any other value asks the
        /// service for commands.
        /// </summary>
        private void WindowInitialized(object sender, System.EventArgs e)
        {
            // Runs before any package work. It disposes the wrapper when it finishes, so every
            // later step connects the wrapper again.
            UploadQueuedCustomInventory();

            if (this._documentManager != null)
            {
                EngineEventLog.LogInfo("Source: " + AgentApp.CommandLineArgs[CstrSourceArg]);

                if (AgentApp.CommandLineArgs.ContainsKey(CstrSourceArg))
                {
                    string sourceArg = AgentApp.CommandLineArgs[CstrSourceArg].ToString();
                    sourceArg = sourceArg.Trim();
                    EngineEventLog.LogInfo("Source Argument: " + sourceArg);
                    if (sourceArg == CstrTaskScheduler)
                    {

                        EngineEventLog.LogInfo("Package: " + AgentApp.CommandLineArgs[CstrPackageArg]);

                        // Scheduled launches always carry the unpack command text, so
                        // HandleScheduledPackage dispatches them as unpack.
                        AgentPackageStatus packageInfo = new AgentPackageStatus
                        {
                            Name = AgentApp.CommandLineArgs[CstrPackageArg].ToString(),
                            JobId = AgentApp.CommandLineArgs[CstrJobId].ToString(),
                            ExecutionStatus = "PackageScheduled",
                            Cmd = CstrEUnPack
                        };

                        // The in-work path under the job id folder is the fallback. The
                        // ScheduledFiles copy under the same job id and name is preferred when
                        // that file exists; for example, job 42 and a.pak look for
                        // ScheduledFiles\42\a.pak first.
                        packageInfo.FullPath = @"C:\RentadexDSClient\InWorkFiles\" + packageInfo.JobId + @"\" + packageInfo.Name;
                        packageInfo.SchedulerFullPath = @"C:\RentadexDSClient\ScheduledFiles\" + packageInfo.JobId + @"\" + packageInfo.Name;
                        if (!File.Exists(packageInfo.SchedulerFullPath))
                        {
                            packageInfo.SchedulerFullPath = packageInfo.FullPath;
                        }
                        HandleScheduledPackage(packageInfo);
                    }
                    else if (sourceArg == CstrDirect)
                    {
                        EngineEventLog.LogInfo("Package: " + AgentApp.CommandLineArgs[CstrPackageArg]);
                        // The package argument is a bare file name. It is searched first in the
                        // in-work folder and then in the archive folder. If neither holds it, the
                        // bare name goes to HandleDirectPackage unchanged.
                        bool found = false;
                        var directoryInfo = new DirectoryInfo(@"C:\SPXDSClient\InWorkFiles");
                        var package = AgentApp.CommandLineArgs[CstrPackageArg].ToString();
                        foreach (var file in directoryInfo.GetFiles())
                        {
                            if (file.Name == package)
                            {
                                package = file.FullName;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            directoryInfo = new DirectoryInfo(@"C:\SPXDSClient\ArchiveFiles");
                            foreach (var file in directoryInfo.GetFiles())
                            {
                                if (file.Name == package)
                                {
                                    package = file.FullName;
                                    break;
                                }
                            }
                        }
                        HandleDirectPackage(package);
                    }
                    else
                    {
                        // Any other source value is logged and handled like a normal start without
                        // arguments.
                        EngineEventLog.LogInfo("Source is not Task Scheduler");
                        CheckService();
                    }
                }
                else
                {
                    CheckService();
                }
            }
        }

        private void WindowClosed(object sender, System.EventArgs e)
        {
            
        }


        /// <summary>
        /// Reached through F10, which the constructor adds, or through the command binding; it
        /// follows the same service check path as a normal start.
        /// </summary>
        private void DoCheckNow(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CheckService();
        }

        private void CheckNowCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the agent is visible, so a hidden agent cannot be checked
            // manually.
            e.CanExecute = this.Visibility == Visibility.Visible;
        }

        private void DoClear(object sender, ExecutedRoutedEventArgs e)
        {
            listBoxOutput.Items.Clear();
        }

        private void ClearCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null check guards against calls made before the XAML list exists.
            e.CanExecute = listBoxOutput != null && listBoxOutput.Items.Count > 0;
        }

        /// <summary>
        /// Runs a package the user picks in a file dialog. The package is opened, recorded with job
        /// id 0 and the pack command text, and started directly through the document manager
        /// without asking the service for a command.
        /// </summary>
        private void DoExecutePackage(object sender, ExecutedRoutedEventArgs e)
        {

            if (_documentManager == null)
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            SetFileDialogFilter(dlg);
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                string fullPath = dlg.FileName;
                FileInfo fileInfo = new FileInfo(fullPath);
                string name = fileInfo.Name;
                bool opened = _documentManager.OpenDocument(fullPath);
                if (opened)
                {
                    AgentPackageStatus packageInfo = new AgentPackageStatus
                    {
                        Name = name,
                        FullPath = fullPath,
                        JobId = "0",
                        Cmd = CstrEPack,
                        SchedulerFullPath = fullPath
                    };

                    // Completion status for this run is later taken from the wrapper, not from
                    // this package status object.
                    _documentManager.AgentPackageStatus = packageInfo;

                    EngineEventLog.LogInfo("Package Started");
                    _packageStartTime = DateTime.Now;
                    // The timer is started before RunContinue, so the timeout covers the whole
                    // script.
                    StartPackageTimeoutTimer();
                    _documentManager.RunContinue(this);
                    // The flags are set after RunContinue returns. _packageExecuting blocks
                    // another manual run until packageTask_OnDataEnd clears it.
                    _packageExecuting = true;
                    _errorInScript = false;
                }
            }
        }

        /// <summary>
        /// Interactive packages get no timeout. Otherwise a new timer fires once after
        /// PackageTimeout minutes (for example 30 gives a 30-minute interval), then stops itself,
        /// cleans extracted files and shuts the application down even if the script is still
        /// running.
        /// </summary>
        private void StartPackageTimeoutTimer()
        {
            if (!_documentManager.PackageInteractive)
            {
                _packageTimeoutTimer = new DispatcherTimer();
                _packageTimeoutTimer.Tick +=
                    delegate
                    {
                        _packageTimeoutTimer.Stop();
                        EngineEventLog.LogInfo(Properties.Resources.cstrShuttingDownAgent);
                        CleanupExtractedPackageFiles();
                        Application.Current.Shutdown();
                    };
                int packageTimeout = AgentConfiguration.PackageTimeout;
                _packageTimeoutTimer.Interval = TimeSpan.FromMinutes(packageTimeout);
                _packageTimeoutTimer.Start();
            }
        }

        private void StopPackageTimeoutTimer()
        {
            // The timer stays null when none was started, for example when only interactive
            // packages have run.
            if (_packageTimeoutTimer != null)
            {
                _packageTimeoutTimer.Stop();
            }
        }

        private void ExecutePackageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled while a run is in progress or while the agent is hidden.
            e.CanExecute = !_packageExecuting &&
                this.Visibility == Visibility.Visible;
        }

        private void ApplicationClose(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs when the script pipeline ends. It stops the timeout, sets the job status from the
        /// pipeline state and the error flag, and reports logs when the service is up or the run
        /// was scheduled. It then asks the service to check for updates and shuts down.
        /// </summary>
        private void packageTask_OnDataEnd(PackageTask sender)
        {
            StopPackageTimeoutTimer();
            // A failed pipeline always counts as failure. A pipeline that completed still counts
            // as failure if any error line arrived through packageTask_OnErrorReady.
            if (sender.Pipeline.PipelineStateInfo.State == PipelineState.Failed)
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.cstrErrorInScript, sender.Pipeline.PipelineStateInfo.Reason);
                AppendLine(errorMessage);
                EngineEventLog.LogError(errorMessage);
                HandlePackageStatusOnScriptFailure();
            }
            else
            {
                // The ready text is shown before the status is set, whatever the outcome.
                AppendLine(Properties.Resources.cstrReady);

                if (!this._errorInScript)
                {
                    HandlePackageStatusOnScriptSuccess();
                }
                else
                {
                    HandlePackageStatusOnScriptFailure();
                }
            }

            bool svcStatus = this._clientServiceWrapper.Status;

            // Results are sent to the service only if the wrapper reports a live status or the run
            // came from the task scheduler.
            if (svcStatus || this._scheduledResponse)
            {
                // For a scheduled run, a scheduled session that cannot be opened ends the run
                // here: no logs are uploaded, no update check is made, and the flags are cleared
                // before shutdown.
                if (this._scheduledResponse && (!this._clientServiceWrapper.OpenScheduledSession()))
                {
                    EngineEventLog.LogInfo("Opening Scheduled Session");
                    EngineEventLog.LogInfo("Package Scheduled");
                    this._packageExecuting = false;
                    this._scheduledResponse = false;
                    ShutdownAgent();
                    return;
                }
                else
                {
                    GetLogsAndUpdateService();
                }
            }
            EngineEventLog.LogInfo("Package Completed");
            EngineEventLog.LogInfo("Completed Execution of script");
            this._packageExecuting = false;
            this._scheduledResponse = false;
            // The update check needs a request, so a session is opened first when none exists. The
            // service is closed in the finally block whether or not the check throws.
            try
            {
                if (this._clientServiceWrapper.Request == null)
                {
                    this._clientServiceWrapper.OpenSession();
                }
                this._clientServiceWrapper.clientService.checkForUpdates(this._clientServiceWrapper.Request);
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Error: " + e.Message + ", Source: " + e.Source + " , Trace: " + e.StackTrace);
            }
            finally
            {
                this._clientServiceWrapper.CloseSvc();
            }
            ShutdownAgent();
        }

        /// <summary>
        /// A single chunk of script output can hold several lines. Each piece is appended
        /// separately, so the list shows one entry per line.
        /// </summary>
        private void packageTask_OnDataReady(PackageTask sender, string data)
        {
            EngineEventLog.LogInfo("Package Executing");
            if (data.Contains("\n"))
            {
                string[] strArray = data.Split('\n');
                foreach (string line in strArray)
                {
                    AppendLine(line);
                }
            }
            else
            {
                AppendLine(data);
            }
        }

        /// <summary>
        /// Each error line is shown and logged, sets the failure status that matches the current
        /// command, and marks the run as failed. The flag is read once the pipeline ends.
        /// </summary>
        private void packageTask_OnErrorReady(PackageTask sender, string data)
        {
            string errorMessage = Properties.Resources.cstrError + data;
            AppendLine(errorMessage);
            EngineEventLog.LogError(errorMessage);
            switch (this._clientServiceWrapper.ESubClientCmds)
            {
                case NextGenDMClientService.enumSubClientCmds._eUnPack:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUnPackFailed;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eExecute:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteFailed;
                    break;
                case NextGenDMClientService.enumSubClientCmds._ePack:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._ePackFailed;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eUploadPackage:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUploadFailed;
                    break;
                default:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eNone;
                    break;
            };
            this._errorInScript = true;
        }

        /// <summary>
        /// Adds text to the output list as one or more rows. Newlines and carriage returns become
        /// spaces, the oldest row is dropped once more than 10000 rows are held, and text longer
        /// than 80 characters is split into rows by Wrap.
        /// </summary>
        private void AppendLine(string line)
        {
            line = line.Replace('\n', ' ');
            line = line.Replace('\r', ' ');
            if (listBoxOutput.Items.Count > 10000)
            {
                listBoxOutput.Items.RemoveAt(0);
            }

            if (line.Length > 80)
            {
                var lines = Wrap(line, 80);
                foreach (var item in lines)
                {
                    listBoxOutput.Items.Add(item);
                }
            }
            else
            {
                listBoxOutput.Items.Add(line);
            }
        }

        /// <summary>
        /// Splits text on spaces into lines near maxLength and never cuts a word, so a word longer
        /// than maxLength becomes a longer line of its own. For example, with maxLength 5, 'aaa bbb
        /// c' gives 'aaa' and 'bbb c'. Empty text returns an empty list rather than a list with one
        /// empty line.
        /// </summary>
        public static List<string> Wrap(string text, int maxLength)
        {
            if (text.Length == 0)
            {
                return new List<string>();
            }

            var words = text.Split(' ');
            var lines = new List<string>();
            var currentLine = "";

            foreach (var currentWord in words)
            {
                // Before a word is added, the line built so far is stored and a new one begun if
                // the word would push it past maxLength.
                if (currentLine.Length > maxLength ||
                    currentLine.Length + currentWord.Length > maxLength)
                {
                    lines.Add(currentLine);
                    currentLine = "";
                }

                if (currentLine.Length > 0)
                {
                    currentLine += " " + currentWord;
                }
                else
                {
                    currentLine += currentWord;
                }
            }

            // The last partial line is only stored after the loop ends.
            if (currentLine.Length > 0)
            {
                lines.Add(currentLine);
            }

            return lines;
        }

        /// <summary>
        /// Check for available updates
        /// </summary>
        private void CheckService()
        {
            // Connects, asks the service for updates and dispatches the returned command. No
            // update, or a dispatch that returns false, shuts down. A started script keeps the
            // application running until packageTask_OnDataEnd. The wrapper is disposed after
            // dispatch, and any exception is logged and leads to shutdown.
            try
            {
                this._clientServiceWrapper.Connect();
                if (this._clientServiceWrapper.CheckForUpdates())
                {
                    if (!HandleClientServiceCommands(true))
                    {
                        ShutdownAgent();
                    }
                }
                else
                {
                    ShutdownAgent();
                }
                if (null != this._clientServiceWrapper)
                {
                    this._clientServiceWrapper.Dispose();
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Error: " + e.Message + ", Source: " + e.Source + " , Trace: " + e.StackTrace);
                ShutdownAgent();
            }
        }

        /// <summary>
        /// Process the comand recd from service
        /// </summary>
        /// <returns></returns>
        private bool HandleClientServiceCommands(bool checkForScheduling)
        {
            // Routes the command stored on the wrapper. checkForScheduling is true only for
            // commands that come straight from the service, so only those can be scheduled;
            // scheduler and direct launches pass false and run at once. An unknown command is
            // logged and returns false, and callers shut down on false.
            switch (this._clientServiceWrapper.ESubClientCmds)
            {
                case NextGenDMClientService.enumSubClientCmds._eUnPack:
                    return UnpackPackage(checkForScheduling);
                case NextGenDMClientService.enumSubClientCmds._ePack:
                    return PackFile();
                case NextGenDMClientService.enumSubClientCmds._eExecute:
                    return ExecuteFile(checkForScheduling);
                case NextGenDMClientService.enumSubClientCmds._eUploadPackage:
                    return UploadPackage();
                default:
                    AppendLine(Properties.Resources.cstrClientCmdIsIncorrect);
                    EngineEventLog.LogError(Properties.Resources.cstrClientCmdIsIncorrect);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Closes the document, collects the node and package event log files from the run start
        /// time, and sends them with the current job status. A failed log read is shown and logged
        /// and leaves that path empty, but the update is still sent. The extracted file fields are
        /// cleared afterwards.
        /// </summary>
        private bool GetLogsAndUpdateService()
        {
            EngineEventLog.LogInfo("GetLogsAndUpdateService()");
            this._documentManager.CloseDocument();
            EngineEventLog.LogInfo(Properties.Resources.cstrJobExecutionStatus + this._clientServiceWrapper.EJobExecutionStatus.ToString());
            string nodeEvenLogFile = "";
            try
            {
                // The node log is read from the run start time; the package log also uses the
                // wrapper's file name.
                nodeEvenLogFile = AgentEventLog.GetNodeEventLogFile(this._packageStartTime);
            }
            catch (Exception e)
            {
                string errorMessage = Properties.Resources.cstrFailedToGetNodeEventLog + e.Message;
                AppendLine(errorMessage);
                EngineEventLog.LogError(errorMessage);
            }
            string pkgEventLogFile = "";
            try
            {
                pkgEventLogFile = AgentEventLog.GetPackageEventLogFile(this._packageStartTime, this._clientServiceWrapper.FileName);
            }
            catch (Exception e)
            {
                string errorMessage = Properties.Resources.cstrFailedToGetPackageSessionEventLog + e.Message;
                AppendLine(errorMessage);
                EngineEventLog.LogError(errorMessage);
            }
            bool result = this._clientServiceWrapper.UpdateService(nodeEvenLogFile, pkgEventLogFile);
            this._extractedFileName = "";
            this._extractedFullPath = "";
            return result;
        }

        /// <summary>
        /// Turns a clean finish into a job status. For unpack, the package type decides the result.
        /// Device management types report execute success plus the script's payload status. Install
        /// reads packageinstallstatus: 0 means success, any other number means failure, a value
        /// that does not parse means execute failed, and a missing variable means success. Files
        /// records the first entry as the extracted file.
        /// </summary>
        private void HandlePackageStatusOnScriptSuccess()
        {
            switch (this._clientServiceWrapper.ESubClientCmds)
            {
                case NextGenDMClientService.enumSubClientCmds._eUnPack:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUnPackSuccess;
                    if (this._documentManager.PackageType == PackageType.DeviceManagement ||
                        this._documentManager.PackageType == PackageType.DMInstall)
                    {
                        // The variable is taken as a PSVariable. A missing or non-numeric value
                        // leaves the payload status as it was.
                        PSObject variable = this._documentManager.GetVariable(CstrPayloadExecutionstatus);
                        if (variable != null)
                        {
                            PSVariable variable2 = variable.ImmediateBaseObject as PSVariable;
                            if (variable2 != null)
                            {
                                EngineEventLog.LogInfo("payloadStatus : " + variable2.Value);
                                if (int.TryParse(variable2.Value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out int payloadStatus))
                                {
                                    this._clientServiceWrapper.EPayloadStatusCmds = (NextGenDMClientService.enumPayloadStatus)payloadStatus;
                                }
                            }
                        }
                        // For these package types this replaces the unpack success set above.
                        this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteSuccess;
                    }
                    else if (this._documentManager.PackageType == PackageType.Install)
                    {
                        PSObject variable = this._documentManager.GetVariable(CstrPackageInstallStatus);
                        if (variable != null)
                        {
                            PSVariable packageInstallStatus = variable.ImmediateBaseObject as PSVariable;
                            if (packageInstallStatus != null)
                            {
                                EngineEventLog.LogInfo("packageinstallstatus : " + packageInstallStatus.Value);
                            }
                            // For example, a value of 0 gives installer success, 5 gives installer
                            // failure, and text such as 'abc' gives execute failed.
                            if (packageInstallStatus != null && int.TryParse(packageInstallStatus.Value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out int packageInstallStatusValue))
                            {
                                this._clientServiceWrapper.EJobExecutionStatus = packageInstallStatusValue == 0 ? NextGenDMClientService.enumJobExecutionStatus._eInstallerSuccess
                                    : NextGenDMClientService.enumJobExecutionStatus._eInstallerFailure;
                            }
                            else
                            {
                                this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteFailed;
                            }
                        }
                        else
                        {
                            // A package with no install status variable at all is reported as
                            // execute success.
                            this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteSuccess;
                        }
                        // Install packages also report the payload status, whatever the install
                        // status result was.
                        PSObject variable2 = this._documentManager.GetVariable(CstrPayloadExecutionstatus);
                        if (variable2 != null)
                        {
                            PSVariable payloadExecutionStatus = variable2.ImmediateBaseObject as PSVariable;
                            if (payloadExecutionStatus != null)
                            {
                                EngineEventLog.LogInfo("payloadStatus : " + payloadExecutionStatus.Value);
                                if (int.TryParse(payloadExecutionStatus.Value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out int payloadStatusValue))
                                {
                                    this._clientServiceWrapper.EPayloadStatusCmds = (NextGenDMClientService.enumPayloadStatus)payloadStatusValue;
                                }
                            }
                        }
                    }
                    else if (this._documentManager.PackageType == PackageType.Files)
                    {
                        // Files packages set the destination type and use only the first entry.
                        // With no entries, the file fields keep their earlier values.
                        this._clientServiceWrapper.ESubClientTypeDest = NextGenDMClientService.enumSubClientType._eRTLoaderStd;
                        PackageItems packageEntries = this._documentManager.PackageEntries;
                        if (packageEntries.EntryList.Count > 0)
                        {
                            string fName = packageEntries.EntryList[0].Name;

                            // For example, an entry named app.exe gives ExecuteFolder +
                            // '\app.exe'. Both the name and the path go to the wrapper for the
                            // status update.
                            this._extractedFullPath = _agentConfiguration.ExecuteFolder + "\\" + fName;
                            this._extractedFileName = fName;
                            this._clientServiceWrapper.FileName = this._extractedFileName;
                            this._clientServiceWrapper.FullPath = this._extractedFullPath;
                        }
                    }
                    break;
                case NextGenDMClientService.enumSubClientCmds._ePack:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._ePackSuccess;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eExecute:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteSuccess;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eUploadPackage:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUploadSuccess;
                    break;
                default:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eNone;
                    break;
            };
        }


        /// <summary>
        /// Failure always marks the payload as failed. For unpack, the device management, DMInstall
        /// and Install types report execute failed and other types report unpack failed. Each other
        /// command maps to its own failure status.
        /// </summary>
        private void HandlePackageStatusOnScriptFailure()
        {
            this._clientServiceWrapper.EPayloadStatusCmds = NextGenDMClientService.enumPayloadStatus._eFailed;
            switch (this._clientServiceWrapper.ESubClientCmds)
            {
                case NextGenDMClientService.enumSubClientCmds._eUnPack:
                    if (this._documentManager.PackageType == PackageType.DeviceManagement ||
                        this._documentManager.PackageType == PackageType.DMInstall ||
                        this._documentManager.PackageType == PackageType.Install)
                    {
                        this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteFailed;
                    }
                    else
                    {
                        this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUnPackFailed;
                    }
                    break;
                case NextGenDMClientService.enumSubClientCmds._ePack:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._ePackFailed;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eExecute:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteFailed;
                    break;
                case NextGenDMClientService.enumSubClientCmds._eUploadPackage:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUploadFailed;
                    break;
                default:
                    this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eNone;
                    break;
            };
        }

        /// <summary>
        /// Execute the pacakge specified
        /// </summary>
        /// <returns></returns>
        private bool UnpackPackage(bool checkForScheduling)
        {
            // Job completion is reported before opening only for runs that did not come straight
            // from the service (checkForScheduling false), and only when the job id differs from
            // the value compared here.
            if (this._clientServiceWrapper.JobId != "100000")
            {
                if (!checkForScheduling)
                {
                    this._clientServiceWrapper.ClientService.UpdateJobStatusComplete(this._clientServiceWrapper.PackageFile, this._clientServiceWrapper.JobId, true);
                }
            }

            string packagefile = this._clientServiceWrapper.PackageFile;
            // If opening fails, the error is shown and false is returned, so the caller shuts
            // down.
            bool result = this._documentManager.OpenDocument(packagefile);
            if (result)
            {
                this._packageStartTime = DateTime.Now;

                // A service command whose package carries schedule parameters is scheduled instead
                // of run now. SetupScheduledPackage reports to the service and shuts down before
                // it returns.
                if (checkForScheduling)
                {
                    string scheduleParmeters = this._documentManager.ScheduleParameters;
                    if (scheduleParmeters.Length > 0)
                    {
                        return SetupScheduledPackage(packagefile, scheduleParmeters);
                    }
                }

                EngineEventLog.LogInfo("Package Started");
                EngineEventLog.LogInfo(Properties.Resources.cstrExecutingPackage + this._clientServiceWrapper.FileName);
                // The timeout starts before RunContinue, and the flags are reset for the new run;
                // packageTask_OnDataEnd finishes the job.
                StartPackageTimeoutTimer();
                this._documentManager.RunContinue(this);
                this._packageExecuting = true;
                this._errorInScript = false;
            }
            else
            {
                AppendLine(Properties.Resources.cstrFailedToOpenPackage);
                EngineEventLog.LogError(Properties.Resources.cstrFailedToOpenPackage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Schedule the package as per the specifiied parameters
        /// </summary>
        /// <param name="scheduleParameters"></param>
        private bool SetupScheduledPackage(string packageFile, string scheduleParameters)
        {
            // Copies the package under the job id in the scheduled folder and stores that copy as
            // the scheduler path, then registers the task. Whether scheduling succeeded only
            // changes the log: unpack success is reported either way, logs are sent and the agent
            // shuts down.
            string destination = BackupScheduledPackage(packageFile, this._clientServiceWrapper.JobId);
            var packageInfo = this._clientServiceWrapper.AgentPackageStatus;
            packageInfo.SchedulerFullPath = destination;
            this._documentManager.AgentPackageStatus = packageInfo;
            EngineEventLog.LogInfo("Scheduling parameters: " + scheduleParameters);
            EngineEventLog.LogInfo("Scheduling Package: " + this._clientServiceWrapper.FileName);
            bool retVal = SchedulePackage(scheduleParameters);
            if (retVal)
            {
                EngineEventLog.LogInfo("Package Scheduled");
            }
            this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eUnPackSuccess;
            this._packageExecuting = true;
            this._errorInScript = false;
            bool result = GetLogsAndUpdateService();
            ShutdownAgent();
            return result;
        }

        /// <summary>
        /// Package the file specified
        /// </summary>
        /// <returns></returns>
        private bool PackFile()
        {
           
            string outp;
            // Packs the wrapper's FullPath into Test.pak in the execute folder and sets pack
            // success or failure from the engine result. It reports to the service and shuts down
            // without starting a script.
            string filePath = _agentConfiguration.ExecuteFolder + "\\Test.pak";
            bool result = Rentadex.PackageEngine.PackageEngine.CreateFilePackage(new string[] { this._clientServiceWrapper.FullPath }, filePath, out outp);
            if (result)
            {
                EngineEventLog.LogInfo(Properties.Resources.cstrPackageCreatedSuccessfully + filePath);
                this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._ePackSuccess;
            }
            else
            {
                EngineEventLog.LogError(Properties.Resources.cstrFailedToCreatePackage + filePath);
                this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._ePackFailed;
            }
            bool rtvalue = GetLogsAndUpdateService();
            ShutdownAgent();
            return rtvalue;
        }

        /// <summary>
        /// Execute the file specified
        /// </summary>
        /// <returns></returns>
        private bool ExecuteFile(bool checkForScheduling)
        {
            // Opens the package and sets the task line before running. When a service command
            // carries schedule parameters, the package is backed up and scheduled, execute success
            // is reported, and the agent shuts down without running it now.
            string packagefile = this._clientServiceWrapper.PackageFile;
            bool result = this._documentManager.OpenDocument(packagefile);
            if (result)
            {
                this._packageStartTime = DateTime.Now;
                // For example, C:\x\a.pak gives the task line 'Execute C:\x\a.pak $true'.
                this._documentManager.Task = "Execute " + packagefile + " $true";
                this._packageExecuting = true;
                this._errorInScript = false;

                if (checkForScheduling)
                {
                    string scheduleParmeters = this._documentManager.ScheduleParameters;
                    if (scheduleParmeters.Length > 0)
                    {
                        string destination = BackupScheduledPackage(packagefile, this._clientServiceWrapper.JobId);
                        var packageInfo = this._clientServiceWrapper.AgentPackageStatus;
                        packageInfo.SchedulerFullPath = destination;
                        this._documentManager.AgentPackageStatus = packageInfo;
                        EngineEventLog.LogInfo("Scheduling Execution for file: " + packagefile);
                        EngineEventLog.LogInfo("Scheduling parameters: " + scheduleParmeters);
                        bool retVal = SchedulePackage(scheduleParmeters);
                        if (retVal)
                        {
                            EngineEventLog.LogInfo("Package Scheduled");
                        }
                        this._clientServiceWrapper.EJobExecutionStatus = NextGenDMClientService.enumJobExecutionStatus._eExecuteSuccess;
                        bool retValue = GetLogsAndUpdateService();
                        ShutdownAgent();
                        return retValue;
                    }
                }
                EngineEventLog.LogInfo("Package Started");
                EngineEventLog.LogInfo(Properties.Resources.cstrExecutingFile + packagefile);
                // When no scheduling applies, the timeout starts and the script runs;
                // packageTask_OnDataEnd reports the result.
                StartPackageTimeoutTimer();
                this._documentManager.RunContinue(this);
            }
            else
            {
                AppendLine(Properties.Resources.cstrFailedToExecuteFile);
                EngineEventLog.LogError(Properties.Resources.cstrFailedToExecuteFile);
                ShutdownAgent();
                return false;
            }
            return true;
        }

        private bool UploadPackage()
        {
          
            return true;
        }

        private void LogVariables()
        {
            foreach (PSObject item in this._documentManager.Variables)
            {
                PSVariable variable = item.ImmediateBaseObject as PSVariable;
                if (variable != null)
                {
                    if (variable.Value != null)
                    {
                        EngineEventLog.LogInfo("Script Variable: " + variable.Name +  " : " + variable.Value);
                    }
                    else
                    {
                        EngineEventLog.LogInfo("Script Variable: " + variable.Name
                     + " : ");
                    }
                }
            }
        }
        /// <summary>
        /// Handles a package started by the task scheduler
        /// </summary>
        /// <param name="pi"></param>
        private void HandleScheduledPackage(AgentPackageStatus pi)
        {
            // Resets the wrapper and fills it from the scheduler arguments. _scheduledResponse is
            // set so completion reports through a scheduled session. Cmd picks the sub-client
            // command, and text that matches none of the four leaves the command unchanged.
            // Dispatch passes false, so the package runs now instead of being scheduled again.
            this._clientServiceWrapper.Initialize();
            this._clientServiceWrapper.FileName = pi.Name;
            this._clientServiceWrapper.PackageFile = pi.SchedulerFullPath;
            EngineEventLog.LogInfo("Scheduled Package : " + this._clientServiceWrapper.PackageFile);
            this._clientServiceWrapper.FullPath = pi.SchedulerFullPath;
            this._clientServiceWrapper.JobId = pi.JobId;
            this._clientServiceWrapper.EPayloadStatusCmds = NextGenDMClientService.enumPayloadStatus._eNoStatus;
            this._clientServiceWrapper.EJobStatusCmds = NextGenDMClientService.enumJobStatus._eDownloadComplete;
            this._clientServiceWrapper.ESubClientTypeDest = NextGenDMClientService.enumSubClientType._eNone;
            this._clientServiceWrapper.ESubClientTypeSrc = NextGenDMClientService.enumSubClientType._eDMPackAgent;
            this._scheduledResponse = true;
            if (pi.Cmd == CstrEUnPack)
            {
                this._clientServiceWrapper.ESubClientCmds = NextGenDMClientService.enumSubClientCmds._eUnPack;
            }
            else if (pi.Cmd == CstrEExecute)
            {
                this._clientServiceWrapper.ESubClientCmds = NextGenDMClientService.enumSubClientCmds._eExecute;
            }
            else if (pi.Cmd == CstrEPack)
            {
                this._clientServiceWrapper.ESubClientCmds = NextGenDMClientService.enumSubClientCmds._ePack;
            }
            else if (pi.Cmd == CstrEUploadPackage)
            {
                this._clientServiceWrapper.ESubClientCmds = NextGenDMClientService.enumSubClientCmds._eUploadPackage;
            }
            try
            {
                this._clientServiceWrapper.Connect();
                if (!HandleClientServiceCommands(false))
                {
                    ShutdownAgent();
                }
                if (null != this._clientServiceWrapper)
                {
                    this._clientServiceWrapper.Dispose();
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Error: " + e.Message + ", Source: " + e.Source + " , Trace: " + e.StackTrace);
                ShutdownAgent();
            }
        }

        /// <summary>
        /// Uses the same wrapper setup as a scheduled launch, but the package is recorded with job
        /// id 0 and the execute command text while the wrapper is told to unpack.
        /// _scheduledResponse is false, so results reach the service only if the wrapper status is
        /// true.
        /// </summary>
        private void HandleDirectPackage(string package)
        {
            FileInfo info = new FileInfo(package);
            AgentPackageStatus packageInfo = new AgentPackageStatus
            {
                Name = info.Name,
                FullPath = package,
                JobId = "0",
                Cmd = CstrEExecute,
                SchedulerFullPath = package
            };

            this._documentManager.AgentPackageStatus = packageInfo;

            this._clientServiceWrapper.Initialize();
            this._clientServiceWrapper.FileName = packageInfo.Name;
            this._clientServiceWrapper.PackageFile = package;
            EngineEventLog.LogInfo("Scheduled Package : " + this._clientServiceWrapper.PackageFile);
            this._clientServiceWrapper.FullPath = packageInfo.FullPath;
            this._clientServiceWrapper.JobId = packageInfo.JobId;
            this._clientServiceWrapper.EPayloadStatusCmds = NextGenDMClientService.enumPayloadStatus._eNoStatus;
            this._clientServiceWrapper.EJobStatusCmds = NextGenDMClientService.enumJobStatus._eDownloadComplete;
            this._clientServiceWrapper.ESubClientTypeDest = NextGenDMClientService.enumSubClientType._eNone;
            this._clientServiceWrapper.ESubClientTypeSrc = NextGenDMClientService.enumSubClientType._eDMPackAgent;
            this._clientServiceWrapper.ESubClientCmds = NextGenDMClientService.enumSubClientCmds._eUnPack;

            this._scheduledResponse = false;

            try
            {
                this._clientServiceWrapper.Connect();
                if (!HandleClientServiceCommands(false))
                {
                    ShutdownAgent();
                }
                if (null != this._clientServiceWrapper)
                {
                    this._clientServiceWrapper.Dispose();
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Error: " + e.Message + ", Source: " + e.Source + " , Trace: " + e.StackTrace);
                ShutdownAgent();
            }
        }

        /// <summary>
        ///  Backup the script inside ExecuteFolder to the ScheduleFolder
        /// </summary>
        private string BackupScheduledPackage(string packageFile, string jobId)
        {
            string destination = "";
            try
            {
                var fileInfo = new FileInfo(this._clientServiceWrapper.PackageFile);
                if (fileInfo.Exists)
                {
                    if (!Directory.Exists(_agentConfiguration.ScheduledFolder))
                    {
                        Directory.CreateDirectory(_agentConfiguration.ScheduledFolder);
                    }

                    string scheduledJobId = _agentConfiguration.ScheduledFolder + @"\" + jobId;
                    if (!Directory.Exists(scheduledJobId))
                    {
                        Directory.CreateDirectory(scheduledJobId);
                    }
                }

                destination = _agentConfiguration.ScheduledFolder + @"\" + jobId + @"\" + fileInfo.Name;
                fileInfo.CopyTo(destination, true);
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("BackupScheduledPackage Exception: " + e.Message);
            }
            return destination;
        }

        /// <summary>
        /// Setup the scheduled based on the parameteres
        /// </summary>
        /// <returns></returns>
        private bool SchedulePackage(string scheduleParameters)
        {
            // Registers a Windows scheduled task named after the package file without its
            // extension, after deleting any task with that name. The task reruns this executable
            // with /Source:TaskScheduler, /Package and /JobID, deletes itself when done, and is
            // limited to two and a half hours. Its trigger is built from the switches in
            // scheduleParameters, and any exception returns false.
            try
            {
                try
                {
                    //Check the schedule service
                    using (ServiceController sc = new ServiceController("Schedule"))
                    {
                        // Returns false without creating anything when the Schedule service is not
                        // running or its status cannot be read.
                        if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                        {
                            EngineEventLog.LogError("Task Scheduler Service is not running");
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    EngineEventLog.LogError(string.Format("Task name already exists : {0}", e.Message));
                    return false;
                }
               
                // Step 1, create Schedule task Object
                var taskScheduler = new TaskScheduler.ScheduledTasks();
                // Step 2, Create a Task
                TaskScheduler.Task task;
                try
                {
                    string taskName = this._clientServiceWrapper.FileName;
                    // For example, Setup.pak gives the task name 'Setup'.
                    taskName = System.IO.Path.GetFileNameWithoutExtension(taskName);
                    try
                    {
                        // Errors from the delete are ignored, so a task that does not exist yet
                        // does not stop creation.
                        taskScheduler.DeleteTask(taskName);
                    }
                    catch { }
                    

                    task = taskScheduler.CreateTask(taskName);
                }
                catch (ArgumentException e)
                {
                    EngineEventLog.LogError(string.Format("Task name already exists : {0}", e.Message));
                    return false;
                }

                // Step 3, Set the Name of the application you wish to run
                task.ApplicationName = AppName;
                
                // For example, file a.pak and job 42 give ' /Source:TaskScheduler /Package:a.pak
                // /JobID:42', which WindowInitialized reads back on the next launch.
                task.Parameters = " " + CstrSourceArg + ":" + CstrTaskScheduler +
                    " " + CstrPackageArg + ":" + this._clientServiceWrapper.FileName +
                    " " + CstrJobId + ":" + this._clientServiceWrapper.JobId;

                // Step 4, Set the Account information for this task
                task.SetAccountInformation("", null);
                // Let this task run for at most two and a half hours
                task.MaxRunTime = new TimeSpan(2, 30, 0);
                // Set the priority of this task
                task.Priority = System.Diagnostics.ProcessPriorityClass.Normal;

                task.Flags = TaskScheduler.TaskFlags.DeleteWhenDone;

                // Specify the trigger (the time when the task will run)


                scheduleParameters = scheduleParameters.ToUpper();

                // Upper-casing first makes both the switches and values such as DAILY or MINUTES
                // case-insensitive. Splitting on single spaces puts each switch and its value in
                // separate tokens.
                string[] scheduleArray = scheduleParameters.Split(' ');
              
                // Schedule frequency
                string scheduleFrequency = "";
                // Modifier
                string modifier = "";
                // Days
                string days = "";
                // Time
                string time = "";
                // Start Date
                string startMonth = "";
                // Start Day
                string startDay = "";
                // End Date
                string endMonth = "";
                // End Day
                string endDay = "";
                // Repeat Interval
                string repeatInterval = "";
                // Repeat Unit
                string repeatUnit = "";
                // Difference Hour
                string dateHour = "";
                // Difference Minutes
                string dateMinutes = "";
                // Months
                string scheduleMonths = "";

                // Each switch takes the token after it, so the last token is only read as a value.
                // Because StartsWith is used, the order of tests matters: /RIT comes before /RI,
                // /DUH and /DUM before /D, and /MO before /M. For example, '/SC WEEKLY /D 0X3E /ST
                // 09:00' sets the frequency to WEEKLY, days to 0X3E and time to 09:00.
                for (int i = 0; i < scheduleArray.Length - 1; i++)
                {
                    string nextParameter = scheduleArray[i];
                    nextParameter = nextParameter.TrimStart();

                    if (nextParameter.StartsWith("/SC"))
                    {
                        scheduleFrequency = scheduleArray[i + 1];
                        scheduleFrequency = scheduleFrequency.Trim();
                    }
                    else if (nextParameter.StartsWith("/MO"))
                    {
                        modifier = scheduleArray[i + 1];
                        modifier = modifier.Trim();
                    }
                    else if (nextParameter.StartsWith("/SD"))
                    {
                        // /SD is stored in startMonth and later joined with /ST as the start date
                        // and time. /ED and /ET fill endMonth and endDay in the same way for the
                        // end.
                        startMonth = scheduleArray[i + 1];
                        startMonth = startMonth.Trim();
                    }
                    else if (nextParameter.StartsWith("/ST"))
                    {
                        time = scheduleArray[i + 1];
                        time = time.Trim();
                    }
                    else if (nextParameter.StartsWith("/ED"))
                    {
                        endMonth = scheduleArray[i + 1];
                        endMonth = endMonth.Trim();
                    }
                    else if (nextParameter.StartsWith("/ET"))
                    {
                        endDay = scheduleArray[i + 1];
                        endDay = endDay.Trim();
                    }
                    else if (nextParameter.StartsWith("/RIT"))
                    {
                        repeatUnit = scheduleArray[i + 1];
                        repeatUnit = repeatUnit.Trim();
                    }
                    else if (nextParameter.StartsWith("/RI"))
                    {
                        repeatInterval = scheduleArray[i + 1];
                        repeatInterval = repeatInterval.Trim();
                    }
                    else if (nextParameter.StartsWith("/DUH"))
                    {
                        dateHour = scheduleArray[i + 1];
                        dateHour = dateHour.Trim();
                    }
                    else if (nextParameter.StartsWith("/DUM"))
                    {
                        dateMinutes = scheduleArray[i + 1];
                        dateMinutes = dateMinutes.Trim();
                    }
                    else if (nextParameter.StartsWith("/I"))
                    {
                        startDay = scheduleArray[i + 1];
                        startDay = startDay.Trim();
                    }
                    else if (nextParameter.StartsWith("/D"))
                    {
                        days = scheduleArray[i + 1];
                        days = days.Trim();
                    }
                    else if (nextParameter.StartsWith("/M"))
                    {
                        scheduleMonths = scheduleArray[i + 1];
                        scheduleMonths = scheduleMonths.Trim();
                    }
                }

                // An unknown or missing /SC adds no trigger, but the task is still saved and true
                // is returned.
                switch (scheduleFrequency)
                {
                    case "DAILY":
                        // For example, /ST 09:30 gives start hour 9 and minute 30, /DUH 1 with
                        // /DUM 30 gives DurationMinutes 90, and /RI 2 gives IntervalMinutes 2 with
                        // /RIT MINUTES and 120 otherwise. /MO is the day interval. An empty
                        // numeric switch makes Convert throw, and the outer catch turns that into
                        // false.
                        DateTime scheduleDateTime = System.Convert.ToDateTime(startMonth + " " + time, CultureInfo.InvariantCulture);
                        var dailyTrigger = new TaskScheduler.DailyTrigger((short)scheduleDateTime.Hour, (short)scheduleDateTime.Minute);
                        DateTime endDateTime = System.Convert.ToDateTime(endMonth + " " + endDay, CultureInfo.InvariantCulture);
                        dailyTrigger.DurationMinutes = System.Convert.ToInt32(dateMinutes) + System.Convert.ToInt32(dateHour) * 60;
                        if (repeatUnit == "MINUTES")
                        {
                            dailyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval);
                        }
                        else
                        {
                            dailyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval) * 60;
                        }
                        dailyTrigger.BeginDate = scheduleDateTime;
                        dailyTrigger.EndDate = endDateTime;
                        dailyTrigger.StartHour = (short)scheduleDateTime.Hour;
                        dailyTrigger.StartMinute = (short)scheduleDateTime.Minute;
                        dailyTrigger.DaysInterval = System.Convert.ToInt16(modifier);
                        task.Triggers.Add(dailyTrigger);
                        break;

                    case "WEEKLY":
                        DateTime weeklyDateTime = System.Convert.ToDateTime(startMonth + " " + time, CultureInfo.InvariantCulture);
                        // Sunday is only the constructor's day. WeekDays from /D is applied below,
                        // and an empty /D just logs an error.
                        var weeklyTrigger = new TaskScheduler.WeeklyTrigger((short)weeklyDateTime.Hour, (short)weeklyDateTime.Minute,
                             TaskScheduler.DaysOfTheWeek.Sunday);
                        DateTime weeklyendDateTime = System.Convert.ToDateTime(endMonth + " " + endDay, CultureInfo.InvariantCulture);
                        weeklyTrigger.DurationMinutes = System.Convert.ToInt32(dateMinutes) + System.Convert.ToInt32(dateHour) * 60;
                        if (repeatUnit == "MINUTES")
                        {
                            weeklyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval);
                        }
                        else
                        {
                            weeklyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval) * 60;
                        }
                        weeklyTrigger.BeginDate = weeklyDateTime;
                        weeklyTrigger.EndDate = weeklyendDateTime;
                        weeklyTrigger.StartHour = (short)weeklyDateTime.Hour;
                        weeklyTrigger.StartMinute = (short)weeklyDateTime.Minute;
                        string trimmedDays = days;
                        int daysBase = 10;
                        // A 0x or 0X prefix is stripped and the remaining digits are parsed as
                        // hexadecimal, then cast to the DaysOfTheWeek flags.
                        if (trimmedDays.StartsWith("0x") || trimmedDays.StartsWith("0X"))
                        {
                            trimmedDays = trimmedDays.Substring(2);
                            daysBase = 16;
                        }
                        trimmedDays = trimmedDays.TrimStart();
                        if (!string.IsNullOrEmpty(trimmedDays))
                        {
                            // For example, '0X3E' becomes '3E' parsed in base 16, giving 62, while
                            // '62' without a prefix is parsed in base 10 and also gives 62.
                            weeklyTrigger.WeekDays = (TaskScheduler.DaysOfTheWeek)System.Convert.ToInt32(trimmedDays, daysBase);
                        }
                        else
                        {
                            EngineEventLog.LogError("Day of week is missing");
                        }

                        modifier = modifier.TrimStart();
                        if (!string.IsNullOrEmpty(modifier))
                        {
                            // /MO sets the week interval only when it is given.
                            weeklyTrigger.WeeksInterval = System.Convert.ToInt16(modifier);
                        }
                        task.Triggers.Add(weeklyTrigger);
                        break;

                    case "MONTHLY":
                        DateTime monthyDateTime = System.Convert.ToDateTime(startMonth + " " + time, CultureInfo.InvariantCulture);
                        var daysArray = new int[] { 1 };
                        // Here /MO is the day of the month and becomes the single entry of
                        // daysArray; for example, /MO 15 gives day 15.
                        daysArray[0] = System.Convert.ToInt32(modifier);
                        // The month mask defaults to January when /M is empty. A prefixed value
                        // goes through the same prefix strip and hexadecimal parse as the weekly
                        // day mask.
                        var mon = TaskScheduler.MonthsOfTheYear.January;
                        string trimmedMonths = scheduleMonths;
                        int monthsBase = 10;
                        if (trimmedMonths.StartsWith("0x") || trimmedMonths.StartsWith("0X"))
                        {
                            trimmedMonths = trimmedMonths.Substring(2);
                            monthsBase = 16;
                        }
                        trimmedMonths = trimmedMonths.TrimStart();
                        if (!string.IsNullOrEmpty(trimmedMonths))
                        {
                            // For example, '0X3' parses in base 16 as 3, and '12' parses in base
                            // 10 as 12.
                            mon = (TaskScheduler.MonthsOfTheYear)System.Convert.ToInt32(trimmedMonths, monthsBase);
                        }
                        // The same month mask is passed to the constructor and assigned to Months
                        // again below.
                        var monthlyTrigger = new TaskScheduler.MonthlyTrigger((short)monthyDateTime.Hour, (short)monthyDateTime.Minute, daysArray, mon);
                        DateTime monthlyendDateTime = System.Convert.ToDateTime(endMonth + " " + endDay, CultureInfo.InvariantCulture);
                        monthlyTrigger.DurationMinutes = System.Convert.ToInt32(dateMinutes) + System.Convert.ToInt32(dateHour) * 60;
                        if (repeatUnit == "MINUTES")
                        {
                            monthlyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval);
                        }
                        else
                        {
                            monthlyTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval) * 60;
                        }
                        monthlyTrigger.BeginDate = monthyDateTime;
                        monthlyTrigger.EndDate = monthlyendDateTime;
                        monthlyTrigger.StartHour = (short)monthyDateTime.Hour;
                        monthlyTrigger.StartMinute = (short)monthyDateTime.Minute;
                        monthlyTrigger.Months = mon;

                        task.Triggers.Add(monthlyTrigger);
                        break;

                    case "ONCE":
                        // A one-time trigger at the start date and time; the end date, duration
                        // and repeat values are set as for the other triggers.
                        DateTime onceDateTime = System.Convert.ToDateTime(startMonth + " " + time, CultureInfo.InvariantCulture);
                        DateTime onceendDateTime = System.Convert.ToDateTime(endMonth + " " + endDay, CultureInfo.InvariantCulture);
                        var onceTrigger = new TaskScheduler.RunOnceTrigger(onceDateTime);
                        onceTrigger.DurationMinutes = System.Convert.ToInt32(dateMinutes) + System.Convert.ToInt32(dateHour) * 60;
                        if (repeatUnit == "MINUTES")
                        {
                            onceTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval);
                        }
                        else
                        {
                            onceTrigger.IntervalMinutes = System.Convert.ToInt32(repeatInterval) * 60;
                        }
                        onceTrigger.BeginDate = onceDateTime;
                        onceTrigger.EndDate = onceendDateTime;
                        onceTrigger.StartHour = (short)onceDateTime.Hour;
                        onceTrigger.StartMinute = (short)onceDateTime.Minute;
                        task.Triggers.Add(onceTrigger);
                        break;

                    case "ONSTART":
                        // The start, logon and idle triggers use none of the parsed switches.
                        task.Triggers.Add(new TaskScheduler.OnSystemStartTrigger());
                        break;

                    case "ONLOGON":
                        task.Triggers.Add(new TaskScheduler.OnLogonTrigger());
                        break;

                    case "ONIDLE":
                        task.Triggers.Add(new TaskScheduler.OnIdleTrigger());
                        break;
                }

                // Save registers the task, and Close and Dispose release the scheduler objects. An
                // exception earlier skips all three and returns false.
                task.Save();
                task.Close();
                taskScheduler.Dispose();
                return true;
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("SchedulePackage Error: " + e.Message + ", Source: " + e.Source + " , Trace: " + e.StackTrace);
                return false;
            }
        }
        #endregion
        #region Methods, Delegates & Event Handlers for executing powershell script
        /// <summary>
        /// Static, so every path can call it. A hidden agent cleans up and shuts down at once. A
        /// visible one starts a 5000 ms timer, so the window stays up for five seconds before the
        /// same cleanup and shutdown. Exceptions are logged, not rethrown.
        /// </summary>
        private static void ShutdownAgent()
        {
            try
            {
                if (!AgentOptions.IsAgentVisible())
                {
                    // Agent UI is Hidden
                    EngineEventLog.LogInfo(Properties.Resources.cstrShuttingDownAgent);
                    CleanupExtractedPackageFiles();
                    Application.Current.Shutdown();
                }
                else
                {
                    // Set Timeout for UI mode
                    _uiTimer = new DispatcherTimer();
                    _uiTimer.Tick +=
                        delegate
                        {
                            _uiTimer.Stop();
                            EngineEventLog.LogInfo(Properties.Resources.cstrShuttingDownAgent);
                            CleanupExtractedPackageFiles();
                            Application.Current.Shutdown();
                        };
                    _uiTimer.Interval = TimeSpan.FromMilliseconds(5000.0);
                    _uiTimer.Start();
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("ShutdownAgent Exception: " + e.Message);
            }
        }

        private void SetFileDialogFilter(Microsoft.Win32.FileDialog dlg)
        {
            dlg.Filter = Properties.Resources.cstrPackageFileFilter;
            dlg.DefaultExt = Properties.Resources.cstrPackageFileExtension;
        }

        /// <summary>
        /// Deletes Task.ps1 and PackageProperties.xml from the execute folder and cleans 'log'
        /// files in PackageLogs through CleanFolder. It then removes every job folder under the
        /// scheduled folder whose name matches no job id of a current scheduled task. Only the
        /// scheduled-folder part has its own catch; errors before it reach the caller.
        /// </summary>
        private static void CleanupExtractedPackageFiles()
        {
            var fileName = _agentConfiguration.ExecuteFolder + @"\Task.ps1";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            fileName = _agentConfiguration.ExecuteFolder + @"\PackageProperties.xml";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            var deleteFolder = AgentConfiguration.DataFolder + @"\PackageLogs";
            CleanFolder.Clean(deleteFolder, "log");
            // cleanup scheduled data
            try
            {
                List<ScheduledTaskEntry> scheduledTasks = AgentDocumentManager.GetScheduledTasks();
                var scheduledDataFolder = new DirectoryInfo(_agentConfiguration.ScheduledFolder);
                if (scheduledDataFolder.Exists)
                {
                    var directories = scheduledDataFolder.GetDirectories();
                    foreach (var directoryInfo in directories)
                    {
                        var dirJobId = directoryInfo.Name;
                        // For example, with folders 41 and 42 and only job 42 still scheduled,
                        // folder 41 and its contents are deleted.
                        if (!scheduledTasks.Any(ste => ste.JobId == dirJobId))
                        {
                            directoryInfo.Delete(true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError(string.Format("Exception in CleanupExtractedPackageFiles: {0}", e.Message));
            }
        }

        /// <summary>
        /// Reads the embedded resource '&lt;assembly name&gt;.Cmds.&lt;fileName&gt;' line by line
        /// and ends every line with Environment.NewLine. A missing resource, or any error, returns
        /// an empty string; for an assembly named Agent, 'x.ps1' is looked up as
        /// 'Agent.Cmds.x.ps1'.
        /// </summary>
        public static string GetScriptResource(string fileName)
        {
            string returnValue = string.Empty;
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string appName = executingAssembly.GetName().Name;
                appName = appName + ".Cmds." + fileName;
                using (Stream s = executingAssembly.GetManifestResourceStream(appName))
                {
                    if (s != null)
                    {
                        using (StreamReader sr = new StreamReader(s))
                        {
                            while (!sr.EndOfStream)
                            {
                                returnValue = returnValue + sr.ReadLine() + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("GetScriptResource Error: " + e.Message + ", Source: " + e.Source);
            }
            return returnValue;
        }
        
        #endregion

        /// <summary>
        /// Stops the document manager's debugger when the manager exists, then logs that the agent
        /// is closing.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (_documentManager != null)
            {
                _documentManager.StopDebugger();
            }
            EngineEventLog.LogInfo(Properties.Resources.cstrClosingAgent);
        }

        #region Inventory related methods
        /// <summary>
        /// Opens the file with FileShare.None so no other handle can open it during the read, packs
        /// the text with the engine's PackString and hands it to the wrapper. A read error is
        /// logged, and whatever text was read is still packed and sent. Other failures are logged,
        /// and the file is not deleted here.
        /// </summary>
        private void UploadInventoryFile(string fileName)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    EngineEventLog.LogInfo("Processing Inventory File for upload");

                    string data = string.Empty;
                    try
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            while (!sr.EndOfStream)
                            {
                                data = data + sr.ReadLine() + Environment.NewLine;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EngineEventLog.LogError("Exception reading xml file: " + e.Message);
                    }

                    // Packing happens inside the using block, so the file stays locked until the
                    // upload call returns.
                    byte[] packedData = Rentadex.PackageEngine.PackageEngine.PackString(data);

                    if (_clientServiceWrapper.UploadInventoryData(packedData))
                    {
                        EngineEventLog.LogInfo("Uploaded Inventory File");
                    }
                    else
                    {
                        EngineEventLog.LogWarning("Failed to upload Inventory File");
                    }
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Exception uploading Inventory Data, Error: " + e.Message + ", Source: " + e.Source);
            }
        }

        /// <summary>
        /// If CustomInventoryArchiveBackup.xml exists in the Inventory folder, it replaces
        /// CustomInventoryArchive.xml. The archive is deleted first because File.Move does not
        /// overwrite an existing file. Without a backup, nothing changes.
        /// </summary>
        private void RestoreBackupInventoryFile()
        {
            try
            {
                EngineEventLog.LogInfo("RestoreBackupInventoryFile started");
                // Check for backup file in the packages/Inventory folder
                string backupFileName = AgentConfiguration.DataFolder;
                backupFileName += @"\Inventory\CustomInventoryArchiveBackup.xml";

                if (!File.Exists(backupFileName))
                {
                    return;
                }
                EngineEventLog.LogInfo("RestoreBackupInventoryFile " + backupFileName + " exists check CustomInventoryArchive.xml file");
                string invFileName = AgentConfiguration.DataFolder;
                invFileName += @"\Inventory\CustomInventoryArchive.xml";

                if (File.Exists(invFileName))
                {
                    File.Delete(invFileName);

                }

                EngineEventLog.LogInfo("RestoreBackupInventoryFile move " + backupFileName + " to " + invFileName);
                File.Move(backupFileName, invFileName);
                EngineEventLog.LogInfo("RestoreBackupInventoryFile finished");
                
            }
            catch (Exception e)
            {
                EngineEventLog.LogError("Error while restoring Inventory archive backup file " + e.Message + ", Source: " + e.Source);
            }
        }

        /// <summary>
        /// Uploads one custom inventory file and returns whether the wrapper accepted it. On
        /// success the file is deleted. On failure the archive backup is restored. Unless the queue
        /// already holds this file name for the current job id, the file is then copied into
        /// CustomInventoryQueue under a time-stamped name and queued, and the queue is saved. The
        /// diff file, or the archive when no diff exists, is removed, and the original file is
        /// deleted.
        /// </summary>
        private bool UploadCustomInventoryFile(string fileName)
        {
            bool uploadResult = false;
            try
            {
                // The file stays locked during the read and the upload; the delete and copy steps
                // below run only after the stream is closed.
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    EngineEventLog.LogInfo("Processing Custom Inventory File for upload");

                    string data = string.Empty;
                    try
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            while (!sr.EndOfStream)
                            {
                                data = data + sr.ReadLine() + Environment.NewLine;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EngineEventLog.LogError("Exception Reading Inventory File: " + e.Message);
                    }

                    byte[] packedData = Rentadex.PackageEngine.PackageEngine.PackString(data);
                    // Send to Client Service to upload

                    try
                    {
                        if (_clientServiceWrapper.UploadCustomInventoryData(packedData))
                        {
                            EngineEventLog.LogInfo("Uploaded Custom Inventory File");
                            uploadResult = true;
                        }
                        else
                        {
                            EngineEventLog.LogWarning("Failed to upload Custom Inventory File");
                        }
                    }
                    catch (Exception e)
                    {
                        uploadResult = false;
                        EngineEventLog.LogError("Failed to upload Custom Inventory File" + e);
                    }
                }
                // uploadResult
                if (!uploadResult)
                {
                    EngineEventLog.LogInfo("Call RestoreBackupInventoryFile if uploadResult is false");
                    RestoreBackupInventoryFile();
                    string invQueue = AgentConfiguration.DataFolder;
                    invQueue += @"\CustomInventoryQueue";

                    // Check that the invQueue folder does exist for inventory files
                    if (!Directory.Exists(invQueue))
                    {
                        Directory.CreateDirectory(invQueue);
                    }

                    // Retries from UploadQueuedCustomInventory pass the queued file name with its
                    // own job id, so a failed retry matches its existing entry and is not copied
                    // or queued again.
                    if (!CustomInventoryQueue.Instance.FileEntries.Exists(e => e.FileName == fileName && e.JobId == this._clientServiceWrapper.JobId))
                    {

                        DateTime currentTime = DateTime.Now;
                        // The name is built from the year, month, day, hour, minute and
                        // millisecond of the current time, each zero-padded.
                        string newFileName = string.Format(CultureInfo.InvariantCulture,
                            @"{0}\CustomInventory_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}.xml", invQueue,
                            currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour,
                            currentTime.Minute, currentTime.Millisecond);
                        EngineEventLog.LogInfo("uploadResult is false copy " + fileName + " to " + newFileName);
                        File.Copy(fileName, newFileName);
                        var queuedEntry = new FileEntry
                        {
                            JobId = this._clientServiceWrapper.JobId,
                            FileName = newFileName
                        };

                        EngineEventLog.LogInfo($"uploadResult is false entry {queuedEntry}");
                        CustomInventoryQueue.Instance.FileEntries.Add(queuedEntry);
                        CustomInventoryQueue.SaveSettings();
                        string diffFileName = AgentConfiguration.DataFolder;
                        diffFileName += @"\Inventory\CustomInventoryDiff.xml";

                        string archiveFileName = AgentConfiguration.DataFolder;
                        archiveFileName += @"\Inventory\CustomInventoryArchive.xml";

                        if (File.Exists(diffFileName))
                        {
                            EngineEventLog.LogInfo("Delete the diff file if upload fails: " + diffFileName);
                            File.Delete(diffFileName);
                        }
                        else if (File.Exists(archiveFileName))
                        {
                            EngineEventLog.LogInfo("Delete the custom archive file if upload fails and difference file is not generated: " + archiveFileName);
                            File.Delete(archiveFileName);
                        }
                        EngineEventLog.LogInfo("Delete the file if uploadResult is false filename: " + fileName);
                        File.Delete(fileName);
                    }

                }
                else
                {
                    // The file is deleted only after an upload the wrapper accepted.
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {

                EngineEventLog.LogError("Exception uploading Custom Inventory Data, Error: " + e.Message + ", Source: " + e.Source);
            }
            return uploadResult;
        }

        /// <summary>
        /// Loads the saved queue and, if it has entries, connects and opens one session for all of
        /// them. Each existing file is uploaded under its own job id. Successful uploads and files
        /// that no longer exist are collected and removed after the loop, because the list cannot
        /// change while it is enumerated. The queue is saved, and the wrapper is disposed in the
        /// finally block even on error.
        /// </summary>
        private void UploadQueuedCustomInventory()
        {
            try
            {
                CustomInventoryQueue.LoadSettings();
                if (CustomInventoryQueue.Instance.FileEntries.Count > 0)
                {
                    this._clientServiceWrapper.Connect();
                    this._clientServiceWrapper.OpenSession();
                    List<FileEntry> removeEntries = new List<FileEntry>();
                    foreach (var entry in CustomInventoryQueue.Instance.FileEntries)
                    {
                        if (File.Exists(entry.FileName))
                        {
                            // Set before the upload, so a failed retry is matched and logged under
                            // the entry's own job id.
                            this._clientServiceWrapper.JobId = entry.JobId;
                            if (UploadCustomInventoryFile(entry.FileName))
                            {
                                removeEntries.Add(entry);
                            }
                        }
                        else
                        {
                            removeEntries.Add(entry);
                        }
                    }

                    foreach (var removeEntry in removeEntries)
                    {
                        CustomInventoryQueue.Instance.FileEntries.Remove(removeEntry);
                    }

                    CustomInventoryQueue.SaveSettings();
                }
            }
            catch (Exception e)
            {
                EngineEventLog.LogError(e.ToString());
            }
            finally
            {
                if (null != this._clientServiceWrapper)
                {
                    this._clientServiceWrapper.Dispose();
                }
            }
        }

        #endregion

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            MemoryManagement.FlushMemory();
        }

        /// <summary>
        /// Engine callbacks for inventory files. The custom upload's boolean result is ignored
        /// here, because that method already queues failures itself.
        /// </summary>
        private void packageEngine_InventoryFileHandler(string fileName)
        {
            UploadInventoryFile(fileName);
        }

        private void packageEngine_CustomInventoryFileHandler(string fileName)
        {
            UploadCustomInventoryFile(fileName);
        }

        /// <summary>
        /// Starts a process through the wrapper on the engine's behalf. Failures are logged and not
        /// passed back to the engine.
        /// </summary>
        private void packageEngine_LaunchProcessHandler(string processName, string args)
        {
            try
            {
                this._clientServiceWrapper.LaunchProcess(processName, args);
                EngineEventLog.LogInfo("Process Started");
            }
            catch (Exception e)
            {
                EngineEventLog.LogError(e.ToString());
            }
        }
    }
}
