/*
 * Checks a web location for a newer build of the bootstrapper, downloads and starts it if one
 * exists, and otherwise reports the outcome so the user can continue. The constructor wires the
 * WiX engine's cache-acquisition events and a BackgroundWorker, then at once calls
 * DetectUpdateBegin, which hands RootViewModel.UpdateLocation to worker_DoWork on a background
 * thread. DoWork reads an XML list of Upgrade entries and picks the highest version above
 * RootViewModel.Version. It downloads that installer to a fresh temporary folder, checks its
 * certificate and launches it. worker_RunWorkerCompleted then exits this process when State is
 * Available, or enables Next and Back otherwise, while SetCulture writes the chosen culture to the
 * registry in parallel.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using LANNEVAN.ProxyUtility;
using LANTARIAControls.Helpers;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Update page
    /// </summary>
    public sealed class UpdatePageViewModel : PageViewModelBase
    {
        /// <summary>
        /// Nested update class.
        /// </summary>
        private class Update
        {
            /// <summary>
            /// One parsed Upgrade element; a missing attribute becomes an empty string, 0 or
            /// version 0.0.
            /// </summary>
            public string Url { get; set; }
            public long Size { get; set; }
            public Version Version { get; set; }
        }

        /// <summary>
        /// Runs the update check off the UI thread; its completed and progress events come back on
        /// the thread that started it.
        /// </summary>
        private readonly BackgroundWorker _worker;
        private string _checkingForUpdateText;
        private int _installProgress;
        private bool _showProgress;
        private UpdateState _state;
        /// <summary>
        /// Used only by SetCulture to write the culture registry values.
        /// </summary>
        readonly RegistryServiceHelper registryoperation;

        #region Public Properties 
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rootViewModel"></param>
        public UpdatePageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            registryoperation = new RegistryServiceHelper();
            CanCancel = true;
            State = UpdateState.Initializing;
            // The engine's cache events move State to Downloading and then Downloaded and feed
            // InstallProgress, separately from the worker's own download progress.
            Bootstrapper.CacheAcquireBegin += Bootstrapper_CacheAcquireBegin;
            Bootstrapper.CacheAcquireComplete += Bootstrapper_CacheAcquireComplete;
            Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
            _worker = new BackgroundWorker();
            _worker.DoWork += worker_DoWork;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            _worker.ProgressChanged += _worker_ProgressChanged;
            // Without this, ReportProgress in the download handler would throw instead of reaching
            // _worker_ProgressChanged.
            _worker.WorkerReportsProgress = true;
            // Must run after the worker is wired, because it may call RunWorkerAsync straight
            // away.
            DetectUpdateBegin();
            CheckingForUpdateText = ApplicationController.GetTranslation("ID_CheckingForUpdate_SubTitle");
            // Sets the field directly, so no ShowProgress change notification is raised here.
            _showProgress = false;
            // The delegate's BeginInvoke runs SetCulture on a pool thread; with no callback or
            // state passed, its result and any exception are never collected.
            var setcultureinfo = new Action(SetCulture);
            setcultureinfo.BeginInvoke(null,null);
        }

        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread for each positive percentage the download reports, and makes
            // the progress bar visible.
            InstallProgress = e.ProgressPercentage;
            ShowProgress = true;
        }

        public bool ShowProgress
        {
            get { return _showProgress; }
            set
            {
                _showProgress = value;
                OnPropertyChanged("ShowProgress");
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

        public string CheckingForUpdateText
        {
            get { return _checkingForUpdateText; }
            set
            {
                _checkingForUpdateText = value;
                OnPropertyChanged("CheckingForUpdateText");
            }
        }

        /// <summary>
        /// Existing install state
        /// </summary>
        UpdateState State
        {
            get { 
                return _state;
            }
            set
            {
                // Notifies only on a real change, and raises Title as well because Title is
                // computed from _state.
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("Title");
                }
            }
        }

        private void SetCulture()
        {
            // Stores the LCID as a DWORD and the culture name as a string, taken from
            // RootViewModel.AddCulture.
            registryoperation.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "STA\\culture_ID",
            Convert.ToString(this.RootViewModel.AddCulture.LCID),
            RegistryValueKind.DWord);

            registryoperation.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\NextGenDMClient\\CultureInfo\\culture_ID",
            Convert.ToString(this.RootViewModel.AddCulture.LCID),
            RegistryValueKind.DWord);

            registryoperation.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RENTADEX\\" + "\\NextGenDMClient\\CultureInfo\\culture_Name",
                this.RootViewModel.AddCulture.Name,
                RegistryValueKind.String);
        }

        public string Title
        {
            get
            {
                // Failed shares the NoUpdateAvailable text and Unknown shares the Checking text;
                // any other value falls to the unexpected-state text.
                switch (_state)
                {
                    case UpdateState.Initializing:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_InitializingUpdateAction");
                    case UpdateState.Checking:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_CheckingforUpdateAction");
                    case UpdateState.NoUpdateAvailable:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_NoUpdateAvailableAction");
                    case UpdateState.Available:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_NewerVersionAvailableAction");
                    case UpdateState.Downloading:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_DownloadingAction");
                    case UpdateState.Downloaded:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_DownloadedAction");
                    case UpdateState.Failed:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_NoUpdateAvailableAction");
                    case UpdateState.Unknown:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_CheckingforUpdateAction");
                    default:
                        return ApplicationController.GetTranslation("ID_CheckingForUpdate_UnexpectedStateAction");
                }
            }
        }
        #endregion

        private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            // Skips updates with no progress or an unknown total, which also prevents a division
            // by zero below.
            if (e.Progress == 0 || e.Total == 0)
            {
                return;
            }
            // Integer percentage, e.g. 250 of 1000 gives 25; a tiny start such as 5 of 1000 gives
            // 0, which is raised to 1 so the bar shows movement.
            InstallProgress = (int)((e.Progress * 100) / e.Total);
            if(InstallProgress == 0)
            {
                InstallProgress = 1;
            }
        }

        private void Bootstrapper_CacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            // Once the engine has cached its payload, the root view model is switched to install
            // mode.
            RootViewModel.InstallationMode = InstallationMode.Install;
            State = UpdateState.Downloaded;
            ShowProgress = false;
        }

        private void Bootstrapper_CacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            State = UpdateState.Downloading;
            ShowProgress = true;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Undoes the wait cursor set in DetectUpdateBegin.
            Mouse.OverrideCursor = Cursors.Arrow;
            // Available is set only after a newer installer was started, so this process quits and
            // leaves the work to it.
            if (State == UpdateState.Available)
            {
                // Exit code 0 is queued on the bootstrapper dispatcher rather than called inline.
                WixBootstrapper.BootstrapperDispatcher.BeginInvoke(new Action(() => {
                    Environment.Exit(0);
                }));
            }
            else
            {
                // For every other outcome the user may move on; InvalidateRequerySuggested makes
                // WPF recheck the commands' CanExecute.
                CanNext = true;
                CanBack = true;
                CommandManager.InvalidateRequerySuggested();
            }

        }

        /// <summary>
        /// Async method to detect and download updated installer if available
        /// </summary>
        private void DetectUpdateBegin()
        {
            // Checking is the first state the user sees after Initializing from the constructor.
            State = UpdateState.Checking;
            Mouse.OverrideCursor = Cursors.Wait;
            // With no update location the worker is never started, so the page fails at once and
            // worker_RunWorkerCompleted does not run.
            if (!string.IsNullOrEmpty(RootViewModel.UpdateLocation))
            {
                _worker.RunWorkerAsync(RootViewModel.UpdateLocation);
            }
            else
            {
                CanNext = true;
                CanBack = true;
                State = UpdateState.Failed;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">e.Argument contain the url of update package xml file.</param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stays false unless the server answered 200 OK and no exception occurred; false at
            // the end forces the Failed state.
            bool uptodate = false;
            string url = (string)e.Argument;
            try
            {
                System.Net.ServicePointManager.CheckCertificateRevocationList = false;
                Bootstrapper.Engine.Log(LogLevel.Standard, "About to connect to CDN and check for update");

                // e.Argument is RootViewModel.UpdateLocation, the URL of the XML update list.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);

                webRequest.Proxy = ProxyHelper.SetProxy(url);


                // In .NET, error status codes usually surface as a WebException here and reach the
                // catch block.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    Bootstrapper.Engine.Log(LogLevel.Standard, "About to download XML update document ");
                    using (Stream streamResponse = webResponse.GetResponseStream())
                    {
                        var streamReader = new StreamReader(streamResponse);
                        var responseString = streamReader.ReadToEnd();
                        // Throws on malformed XML; the catch below then logs it and marks the
                        // check Failed.
                        XDocument doc = XDocument.Parse(responseString, LoadOptions.None);
                        if (doc.Root != null)
                        {
                            Bootstrapper.Engine.Log(LogLevel.Standard, "About to query XML file upgrade.xml : " + doc?.ToString());
                            // DescendantsAndSelf also matches the root itself. Example: current
                            // 2.1 with entries 2.0, 2.3 and 2.2 keeps 2.3 and 2.2, orders them,
                            // and takes 2.3. A malformed Version or Size value throws and ends in
                            // Failed.
                            var update = doc.Root.DescendantsAndSelf("Upgrade")
                            .Select(c => new Update
                            {
                                Url = c.Attribute("Url") != null ? c.Attribute("Url").Value : string.Empty,
                                Size = c.Attribute("Size") != null ? Convert.ToInt64(c.Attribute("Size").Value) : 0,
                                Version = c.Attribute("Version") != null ? new Version(c.Attribute("Version").Value) : new Version(0, 0)
                            })
                            .Where(u => u.Version > RootViewModel.Version) // only include newer versions
                            .OrderByDescending(u => u.Version)
                            .FirstOrDefault();
                            if (update == null)
                            {
                                Bootstrapper.Engine.Log(LogLevel.Standard, "No update is required, current Version: " + RootViewModel.Version?.ToString());
                                // Tells the engine there is no update package to use.
                                Bootstrapper.Engine.SetUpdate(null, null, 0, UpdateHashType.None, null);
                                State = UpdateState.NoUpdateAvailable;
                            }
                            else
                            {
                                Bootstrapper.Engine.Log(LogLevel.Standard, "New Version is available, New Version: " + update.Version?.ToString());
                                // A new folder of the user's own temporary folder, which no other user can write to.
                                string updateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                                // The downloaded installer is stored under this fixed file name
                                // inside the random folder.
                                string updateFile = Path.Combine(updateFolder, "LANTARIAClientBootStrapper.exe");
                                Directory.CreateDirectory(updateFolder);
                                // Written by the completion handler on another thread and polled
                                // by the loop below.
                                bool fileDownloaded = false;
                                Bootstrapper.Engine.Log(LogLevel.Standard, string.Format("Local File Path:{0},Update URL:{1}", updateFile, update.Url));
                                using (System.Net.WebClient webClient = new System.Net.WebClient())
                                {
                                    webClient.Proxy = ProxyHelper.SetProxy(url);

                                    // Zero percentages are dropped; each positive one is forwarded
                                    // through the worker to the UI thread.
                                    webClient.DownloadProgressChanged += (s, ev) =>
                                    {
                                        if(ev.ProgressPercentage > 0)
                                        {
                                            _worker.ReportProgress(ev.ProgressPercentage);
                                        }
                                    };

                                    // DownloadFileCompleted fires on success, error and
                                    // cancellation alike, so the wait loop ends in each case.
                                    webClient.DownloadFileCompleted += (s, ev) =>
                                    {
                                        fileDownloaded = true;
                                    };
                                    // Starts the transfer and returns at once; the loop below
                                    // blocks the worker until it finishes.
                                    webClient.DownloadFileAsync(new Uri( update.Url), updateFile);
                                }
                                // Polls once a second, so finishing the step can take up to a
                                // second longer than the download itself.
                                while (!fileDownloaded)
                                {
                                    Thread.Sleep(TimeSpan.FromSeconds(1));
                                }
                                Bootstrapper.Engine.Log(LogLevel.Standard, string.Format("File is Downloaded"));
                                // Only an installer signed by the publisher is started; else the update fails (below).
                                Tuple<bool, string> certificateCheck = Global.VerifyCertificate(updateFile);
                                // Item1 reports whether the check passed and Item2 holds the
                                // reason; throwing sends that reason to the log via the catch
                                // block.
                                if (!certificateCheck.Item1)
                                {
                                    throw new InvalidOperationException(certificateCheck.Item2);
                                }
                                // Runs the downloaded installer with a normal window; ErrorDialog
                                // shows the system error dialog if it cannot start.
                                var si = new System.Diagnostics.ProcessStartInfo
                                {
                                    FileName = updateFile,
                                    CreateNoWindow = false,
                                    ErrorDialog = true,
                                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal
                                };
                                var p = new System.Diagnostics.Process { StartInfo = si };
                                p.Start();
                                Bootstrapper.Engine.Log(LogLevel.Standard, "Started installer process");
                                // Triggers the process exit in worker_RunWorkerCompleted.
                                State = UpdateState.Available;
                            }
                        }
                        else
                        {
                            // State is not changed in this branch and uptodate still becomes true,
                            // so the page keeps its current state.
                            Bootstrapper.Engine.Log(LogLevel.Standard, "failed to download XML update document, response string: " + responseString);
                           
                        }
                    }
                    // Reached for both "no update" and "update started", so neither is treated as
                    // Failed.
                    uptodate = true;
                }
                else
                {
                    // A non-200 success code leaves uptodate false, so State becomes Failed below.
                    Bootstrapper.Engine.Log(LogLevel.Standard, "Could not connect to site: Code: " + webResponse.StatusCode + " ,Description: " + webResponse.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                // Logs any failure from the request, parsing, download, certificate check or
                // process start, followed by the URL that was tried.
                Bootstrapper.Engine.Log(LogLevel.Standard, ex.Message);
                Bootstrapper.Engine.Log(LogLevel.Standard, "Could not connect to: " + url);
            }
            // Clears any update for the engine and marks Failed, which Title shows with the
            // no-update text.
            if (uptodate == false)
            {
                Bootstrapper.Engine.SetUpdate(null, null, 0, UpdateHashType.None, null);
                State = UpdateState.Failed;
            }

        }
    }
}
