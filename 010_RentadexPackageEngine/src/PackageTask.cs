/*
 * Runs a PowerShell script text in a private runspace and streams its results back to a WPF
 * dispatcher thread through events. The constructor creates and opens a runspace that uses this
 * object as its host, then loads a set of embedded .ps1 resources into it. Start builds a pipeline
 * from TaskContent and delivers host writes, pipeline errors and end of output through dispatcher
 * calls to OnDataReady, OnErrorReady and OnDataEnd; Stop halts that pipeline. Variables and
 * GetVariable read the runspace's variables. The dispatcher and the output callback that these
 * delivery paths use are set only in Start.
 */
using System;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Threading;
using System.Management.Automation.Host;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Reflection;

namespace Rentadex.PackageEngine
{
    public class PackageTask : PSHost
    {
        /// <summary>
        /// Set by Start; its Dispatcher receives every event delivery, so handlers run on the
        /// thread that owns this object.
        /// </summary>
        private DispatcherObject _invoker;
        /// <summary>
        /// Holds only the latest pipeline; Start disposes the previous one before creating the
        /// next.
        /// </summary>
        private Pipeline _pipeline;

        public delegate void HostOutputHandler(string data);

        public delegate void DataReadyHandler(PackageTask sender,
                                           string data);
        public delegate void DataEndHandler(PackageTask sender);

        public delegate void ErrorReadyHandler(PackageTask sender,
                                           string data);

        public event DataReadyHandler OnDataReady;
        public event DataEndHandler OnDataEnd;
        public event ErrorReadyHandler OnErrorReady;

        /// <summary>
        /// Variable name that is hidden from Variables in silent mode only; interactive mode lists
        /// it.
        /// </summary>
        private readonly string cstrPackageInstallStatus = "packageinstallstatus";
        /// <summary>
        /// These delegates wrap the private Synch methods and are what StoppableInvoke queues on
        /// the dispatcher; the constructor builds them once.
        /// </summary>
        private DataReadyHandler synchDataReady;
        private DataEndHandler synchDataEnd;
        private ErrorReadyHandler synchErrorReady;
        /// <summary>
        /// Host UI returned by the UI property; Start points its OutputHandler at this object's
        /// OutputHandler.
        /// </summary>
        private PackageEnginePSHostUserInterface _ui = new PackageEnginePSHostUserInterface();

        private Runspace _runspace;

        private Guid instanceId;
        private Version version;
        private const string privateData = "Package PS gui host private data";

        /// <summary>
        /// Reads an embedded text resource named "&lt;assembly name&gt;.Cmds.&lt;fileName&gt;" and
        /// returns its content, or an empty string when no resource has that name.
        /// </summary>
        public static string GetScriptResource(string fileName)
        {

            string strScriptContent = string.Empty;
            try
            {

                var assembly = Assembly.GetExecutingAssembly();
                string[] resources = assembly.GetManifestResourceNames();
                string resourceList = "";

                foreach (var resrc in resources)
                {
                    resourceList += resrc;
                    resourceList += "##";
                }

                string resourceName = assembly.GetName().Name;
                resourceName = resourceName + ".Cmds." + fileName;

                // The lookup matches the full manifest name exactly, so fileName must match the
                // embedded name, for example "INICmds.ps1".
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            // Reading line by line rewrites line endings as Environment.NewLine
                            // and ends the text with one, so a resource holding "a", LF, "b" comes
                            // back as "a", newline, "b", newline.
                            while (!reader.EndOfStream)
                            {
                                strScriptContent = strScriptContent + reader.ReadLine() + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Uses silent mode, since a static method has no instance mode to read, then
                // rethrows.
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, PackageEngineMode.Silent);
                throw;
            }
            return strScriptContent;
        }

        public Pipeline Pipeline
        {
            get
            {
                return _pipeline;
            }
        }

        public Runspace Runspace
        {
            get
            {
                return _runspace;
            }
        }


        /// <summary>
        /// Start checks syntax first only in Interactive mode, and AddValueToPsObject filters
        /// variables by mode. The constructor runs before a caller can set this, so errors during
        /// construction are always handled in Silent mode.
        /// </summary>
        public PackageEngineMode PackageEngineMode { get; set; } = PackageEngineMode.Silent;

        public PackageTask()
        {
            try
            {
                instanceId = System.Guid.NewGuid();
                version = new Version("0.0.0.1");
                // The runspace must exist and be open before the RunspaceInvoke below can run the
                // script resources in it.
                InitRunspaceConfiguration();
                CreateRunspace();
                OpenRunspace();
                
                if (_runspace != null)
                {
                    // The scripts run into the runspace in this fixed order, so a script that
                    // depends at load time on another must come after it. A failure in any of them
                    // is logged and rethrown, which ends construction.
                    RunspaceInvoke runspaceInvoke = new RunspaceInvoke(_runspace);
                    InvokeEventLogCmds(runspaceInvoke);
                    InvokeRegistryCmds(runspaceInvoke);
                    ImvokeDeviceManagementCmds(runspaceInvoke);
                    InvokeIniCmds(runspaceInvoke);
                    InvokeInventoryCmds(runspaceInvoke);
                    InvokeCsvInventoryCmds(runspaceInvoke);
                    InvokeCheckSyntaxCmds(runspaceInvoke);
                    InvokeUploadFilesCmds(runspaceInvoke);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
            // These are built only after the runspace work succeeds; if that work throws, the
            // exception leaves the constructor before this point.
            synchDataReady = new DataReadyHandler(SynchDataReady);
            synchDataEnd = new DataEndHandler(SynchDataEnd);
            synchErrorReady = new ErrorReadyHandler(SynchErrorReady);

            // A new object has no script yet, so TaskContent defaults to Get-Process until the
            // caller sets it.
            if (TaskContent == null)
            {
                TaskContent = "Get-Process";
            }

        }

        private void OpenRunspace()
        {
            try
            {
                _runspace.Open();
            }

            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Open RunSpace, " + ex.Message + " , Source: " + ex.Source + " , Trace: " + ex.StackTrace, this.PackageEngineMode);
                throw;
            }
        }

        private void CreateRunspace()
        {
            try
            {
                // Passing this makes the runspace use this object as its host, so script writes
                // reach UI and an exit request reaches SetShouldExit.
                _runspace = RunspaceFactory.CreateRunspace(this);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to create RunSpace, " + ex.Message + " , Source: " + ex.Source + " , Trace: " + ex.StackTrace, this.PackageEngineMode);
                throw;
            }
        }

        private void InitRunspaceConfiguration()
        {
            try
            {
                RunspaceConfiguration.Create();
            }

            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to initialize RunSpace Configurtion, " + ex.Message + " , Source: " + ex.Source + " , Trace: " + ex.StackTrace, this.PackageEngineMode);
                throw;
            }
        }

        /// <summary>
        /// Assigns a newly created and opened runspace to _runspace and reloads the same embedded
        /// scripts as the constructor, so variables and functions left by earlier tasks are not in
        /// the new runspace.
        /// </summary>
        public void ResetRunspace()
        {
            try
            {
                InitRunspaceConfiguration();
                CreateRunspace();
                OpenRunspace();
                if (_runspace != null)
                {
                    RunspaceInvoke runspaceInvoke = new RunspaceInvoke(_runspace);
                    InvokeEventLogCmds(runspaceInvoke);
                    InvokeRegistryCmds(runspaceInvoke);
                    ImvokeDeviceManagementCmds(runspaceInvoke);
                    InvokeIniCmds(runspaceInvoke);
                    InvokeInventoryCmds(runspaceInvoke);
                    InvokeCsvInventoryCmds(runspaceInvoke);
                    InvokeCheckSyntaxCmds(runspaceInvoke);
                    InvokeUploadFilesCmds(runspaceInvoke);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void InvokeUploadFilesCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                // The upload and CSV inventory scripts are loaded only when the runspace reports
                // major version 2 or later.
                if (_runspace.Version.Major >= 2)
                {
                    string scriptContent = GetScriptResource("UploadFile.ps1");
                    // Running the script text in this runspace is what makes its definitions
                    // available to TaskContent later.
                    runspaceInvoke.Invoke(scriptContent);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke uploadfile.ps1" + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        private void InvokeCheckSyntaxCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                string scriptContent = GetScriptResource("CheckSyntax.ps1");
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke CheckSyntax Cmds " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void InvokeCsvInventoryCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                if (_runspace.Version.Major >= 2)
                {
                    string scriptName = "RentadexCsvDeviceInventory.ps1";
                    // Only this loader and InvokeInventoryCmds log the script name before loading.
                    EngineEventLog.LogInfo("Loading Script: " + scriptName);
                    string scriptContent = GetScriptResource(scriptName);
                    runspaceInvoke.Invoke(scriptContent);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke CSV Inventory Cmds" + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void InvokeInventoryCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                // Every branch of the switch below overwrites this initial value.
                string scriptName = "RentadexDBDeviceInventoryV1.ps1";

                // Version 1 gets the V1 inventory script; version 2 and every later version use
                // V2.
                switch (_runspace.Version.Major)
                {
                    case 1:
                        scriptName = "RentadexDBDeviceInventoryV1.ps1";
                        break;

                    case 2:
                        scriptName = "RentadexDBDeviceInventoryV2.ps1";
                        break;

                    default:
                        scriptName = "RentadexDBDeviceInventoryV2.ps1";
                        break;
                }
                EngineEventLog.LogInfo("Loading Script: " + scriptName);
                string scriptContent = GetScriptResource(scriptName);
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke DB Inventory Cmds" + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void InvokeIniCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                string scriptContent = GetScriptResource("INICmds.ps1");
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke INICmds " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void ImvokeDeviceManagementCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                string scriptContent = GetScriptResource("DeviceManagmentCmds.ps1");
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke DeviceManagmentCmds " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private void InvokeRegistryCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                string scriptContent = GetScriptResource("DmRegistryCmds.ps1");
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke registry Cmds " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        private void InvokeEventLogCmds(RunspaceInvoke runspaceInvoke)
        {
            try
            {
                string scriptContent = GetScriptResource("eventLogCmds.ps1");
                runspaceInvoke.Invoke(scriptContent);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke eventlog Cmds " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        public string TaskContent { get; set; }

        /// <summary>
        /// Returns false without running anything when the runspace is null or, in interactive
        /// mode, when TaskContent fails to parse. Otherwise it starts the script asynchronously and
        /// returns true at once, before the script finishes, and results arrive later through the
        /// events.
        /// </summary>
        public bool Start(DispatcherObject invoker)
        {

            try
            {
                // These two assignments come first because CheckSyntax, the pipeline handlers and
                // host writes all deliver through the invoker's dispatcher and the output
                // callback.
                this._invoker = invoker;
                _ui.OutputHandler = new PackageEnginePSHostUserInterface.HostOutputHandler(OutputHandler);

                if (_runspace != null)
                {
                    if (PackageEngineMode == PackageEngineMode.Interactive)
                    {
                        if (CheckSyntax() == false)
                        {
                            return false;
                        }
                    }

                    if (_pipeline != null)
                    {
                        _pipeline.Dispose();
                    }

                    _pipeline = _runspace.CreatePipeline(TaskContent);

                    if (_pipeline != null)
                    {


                        // Appending out-host sends the formatted results to this host's UI, so
                        // they arrive through the UI's Write calls and OutputHandler rather than
                        // through the Output reader, which still signals end of pipeline.
                        _pipeline.Commands.Add("out-host");

                        // Subscribe to events from the pipeline.
                        _pipeline.Error.DataReady +=
                            new EventHandler(HandleErrorDataReady);
                        _pipeline.Output.DataReady +=
                            new EventHandler(HandleOutputDataReady);

                        // Input is closed before InvokeAsync because an asynchronous pipeline
                        // keeps waiting for input until its input is closed; the check after the
                        // call closes it again only if it is still open.
                        _pipeline.Input.Close();
                        _pipeline.InvokeAsync();
                        if (_pipeline.Input.IsOpen)
                        {
                            _pipeline.Input.Close();
                        }
                    }
                }
                else
                {
                    ErrorHandler.HandleError(" RunSpace is null, cannot start script", this.PackageEngineMode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
            return true;
        }

        private bool CheckSyntax()
        {
            try
            {
                // The runspace's ExecutionContext variable gives access to InvokeCommand, which
                // can turn text into a script block without running it.
                CommandInvocationIntrinsics invokeCommand = (_runspace.SessionStateProxy.GetVariable("ExecutionContext") as EngineIntrinsics).InvokeCommand;

                // test if parseable
                try
                {
                    // This only parses: the script block is created and discarded, so TaskContent
                    // is not executed here.
                    invokeCommand.NewScriptBlock(TaskContent);
                }
                catch (RuntimeException e)
                {
                    string data = string.Format("Syntax Error: {0}\n Line Number: {1} , char offset {2}",
                        e.Message,
                        e.ErrorRecord.InvocationInfo.ScriptLineNumber,
                        e.ErrorRecord.InvocationInfo.OffsetInLine);

                    object[] args = new object[2];
                    args[0] = this;
                    args[1] = data;
                    // The message goes to OnErrorReady on the dispatcher, and returning false
                    // makes Start skip running the script.
                    StoppableInvoke(synchErrorReady, args);
                    return false;

                }
            }

            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Check-Syntax of script" + ex.Message, this.PackageEngineMode);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Stops the current pipeline if there is one and does nothing before the first Start.
        /// </summary>
        public void Stop()
        {
            if (_pipeline != null)
            {
                _pipeline.Stop();
            }
        }

        /// <summary>
        /// Queues the delegate on the invoker's dispatcher with BeginInvoke and returns without
        /// waiting, so pipeline threads do not block on the UI thread; the handlers run later on
        /// the dispatcher thread.
        /// </summary>
        private void StoppableInvoke(Delegate method, Object[] args)
        {
            try
            {
                _invoker.Dispatcher.BeginInvoke(method, args);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        /// <summary>
        /// Drains every error record available at that moment into one string, one line per record,
        /// and delivers it as a single OnErrorReady call; an event that finds no records sends
        /// nothing.
        /// </summary>
        private void HandleErrorDataReady(object sender, EventArgs e)
        {

            try
            {
                // The sender is the pipeline's error reader; a sender of any other type casts to
                // null and the event is ignored.
                PipelineReader<object> reader = sender as PipelineReader<object>;
                if (reader != null
                    && reader.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    while (reader.Count > 0)
                    {
                        sb.AppendLine(reader.Read().ToString());
                    }
                    string data = sb.ToString();
                    Object[] args = new Object[2];
                    args[0] = this;
                    args[1] = data;
                    StoppableInvoke(synchErrorReady, args);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        /// <summary>
        /// Raises OnDataEnd once the output reader reports end of pipeline; otherwise it drains the
        /// available records into one newline-separated string for OnDataReady.
        /// </summary>
        private void HandleOutputDataReady(object sender, EventArgs e)
        {
            try
            {
                PipelineReader<PSObject> reader = sender as PipelineReader<PSObject>;

                if (reader != null)
                {
                    // End is checked before count, so an event that marks end of pipeline raises
                    // OnDataEnd and reads no records.
                    if (reader.EndOfPipeline == true)
                    {
                        Object[] args = new Object[1];
                        args[0] = this;
                        StoppableInvoke(synchDataEnd, args);
                    }
                    else if (reader.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        while (reader.Count > 0)
                        {
                            sb.AppendLine(reader.Read().ToString());
                        }
                        string data = sb.ToString();
                        Object[] args = new Object[2];
                        args[0] = this;
                        args[1] = data;
                        StoppableInvoke(synchDataReady, args);
                    }
                }
                else
                {
                    ErrorHandler.HandleError("PipelineReader is null", this.PackageEngineMode);
                }
            }

            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        /// <summary>
        /// Runs on the dispatcher thread; copying the event to a local keeps the null check and the
        /// call on the same delegate even if subscribers change in between.
        /// </summary>
        private void SynchDataReady(PackageTask sender, string data)
        {
            try
            {
                DataReadyHandler handler = OnDataReady;
                // Check whether the caller grabbed the event variable.
                if (handler != null)
                {
                    handler(sender, data);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }
        private void SynchDataEnd(PackageTask sender)
        {
            try
            {
                DataEndHandler handler = OnDataEnd;
                // Check whether the caller grabbed the event variable.
                if (handler != null)
                {
                    handler(sender);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        /// <summary>
        /// Same delivery as SynchDataReady, with the null check done by the null-conditional call.
        /// </summary>
        private void SynchErrorReady(PackageTask sender, string data)
        {
            try
            {
                OnErrorReady?.Invoke(sender, data);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }


        /// <summary>
        /// Returns null when the runspace is missing or closed, or when Get-Variable throws a
        /// RuntimeException. Otherwise it returns a new collection of the runspace's variables
        /// after AddValueToPsObject has removed the package-internal names.
        /// </summary>
        public System.Collections.ObjectModel.Collection<PSObject> Variables
        {
            get
            {
                System.Collections.ObjectModel.Collection<PSObject> variablesCollection = null;

                try
                {
                    if ((_runspace != null) &&
                        (_runspace.RunspaceStateInfo.State != RunspaceState.Closed))
                    {
                        string cmd = "Get-Variable *";
                        RunspaceInvoke invoke = new RunspaceInvoke(_runspace);
                        System.Collections.ObjectModel.Collection<PSObject> tempCollection = invoke.Invoke(cmd);
                        variablesCollection = new System.Collections.ObjectModel.Collection<PSObject>();
                        AddValueToPsObject(variablesCollection, tempCollection);
                    }

                }
                catch (RuntimeException e)
                {
                    ErrorHandler.HandleError("Failed to get variables from RunSpace, " + e.Message, this.PackageEngineMode);
                }
                return variablesCollection;
            }
        }

        /// <summary>
        /// Keeps only items that wrap a PSVariable. Silent mode leaves out packageinstallstatus,
        /// NGDMPackageEditorPackage and NGDMPackageKey, while interactive mode leaves out only the
        /// last two. For variables a, packageinstallstatus and NGDMPackageKey, silent mode keeps a,
        /// and interactive mode keeps a and packageinstallstatus. Names are compared ordinally and
        /// case-sensitively.
        /// </summary>
        private void AddValueToPsObject(System.Collections.ObjectModel.Collection<PSObject> set, System.Collections.ObjectModel.Collection<PSObject> origSet)
        {
            try
            {
                foreach (PSObject collectionObj in origSet)
                {
                    PSVariable var = collectionObj.ImmediateBaseObject as PSVariable;

                    if (var != null)
                    {
                        if (PackageEngineMode == PackageEngineMode.Interactive)
                        {
                            IfPackageEngineModeIsInteractive(set, collectionObj, var);
                        }
                        else if (var.Name != cstrPackageInstallStatus && var.Name != "NGDMPackageEditorPackage" &&
                                var.Name != "NGDMPackageKey")
                        {
                            set.Add(collectionObj);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, this.PackageEngineMode);
                throw;
            }
        }

        private static void IfPackageEngineModeIsInteractive(System.Collections.ObjectModel.Collection<PSObject> set, PSObject collectionObj, PSVariable var)
        {
            try
            {
                if (var.Name != "NGDMPackageEditorPackage" && var.Name != "NGDMPackageKey")
                {
                    set.Add(collectionObj);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(" Failed to Invoke RunSpace, " + ex.Message, PackageEngineMode.Silent);
                throw;
            }
        }

        /// <summary>
        /// Runs Get-Variable with the given name, or with no name when it is null or empty, and
        /// returns the first result. It returns null when the runspace is missing or closed, when
        /// nothing matches, or when any exception occurs, because errors are only logged here.
        /// </summary>
        public PSObject GetVariable(string variable)
        {
            try
            {
                if ((_runspace != null) &&
                   (_runspace.RunspaceStateInfo.State != RunspaceState.Closed))
                {
                    Command cmd = new Command("Get-Variable");
                    if (!string.IsNullOrEmpty(variable))
                    {
                        cmd.Parameters.Add("Name", variable);
                    }
                    System.Collections.ObjectModel.Collection<PSObject> temp;
                    // A separate synchronous pipeline is created and disposed here rather than
                    // reusing _pipeline.
                    using (Pipeline invoke = _runspace.CreatePipeline())
                    {
                        invoke.Commands.Add(cmd);
                        temp = invoke.Invoke();
                    }

                    if (temp.Count > 0)
                    {
                        return temp[0];
                    }
                }
            }
            catch (RuntimeException e)
            {
                ErrorHandler.HandleError("Failed to get variable from RunSpace, " + e.Message, this.PackageEngineMode);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Failed to get variable from RunSpace, " + ex.Message, this.PackageEngineMode);
            }

            return null;
        }

        public override System.Guid InstanceId
        {
            get
            {
                return instanceId;
            }
        }

        public override string Name
        {
            get
            {
                return "PackageEngine.PackagePSHost.Host";
            }
        }

        public override Version Version
        {
            get
            {
                return version;
            }
        }

        public override CultureInfo CurrentCulture
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }
        public override System.Globalization.CultureInfo CurrentUICulture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture;
            }
        }
        public override PSObject PrivateData
        {
            get
            {
                return PSObject.AsPSObject(privateData);
            }
        }
        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException();
        }
        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }
        public override void NotifyBeginApplication()
        {
            // do nothing.
        }
        public override void NotifyEndApplication()
        {
            // do nothing
        }
        /// <summary>
        /// Called when a script requests exit. The exit code is ignored and the task's runspace
        /// starts closing asynchronously; once it has closed, Variables and GetVariable return
        /// null.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
            _runspace.CloseAsync();
        }
        /// <summary>
        /// Returning _ui connects the script's Write and WriteLine calls and its labelled error,
        /// warning, verbose and debug lines to OutputHandler below.
        /// </summary>
        public override PSHostUserInterface UI
        {
            get
            {
                return (_ui);
            }
        }
        /// <summary>
        /// Host text is delivered through OnDataReady, the same event as pipeline data, so even the
        /// "ERROR: " lines written by the host UI arrive as data rather than through OnErrorReady.
        /// </summary>
        private void OutputHandler(String data)
        {
            Object[] args = new Object[2];
            args[0] = this;
            args[1] = data;
            StoppableInvoke(synchDataReady, args);
        }
    }
}
