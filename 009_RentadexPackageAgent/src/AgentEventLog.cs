/*
 * Collects event log entries written since a given time by running PowerShell commands in a
 * private runspace and returns their text. Each public Get method loads the xmlcmds.ps1 script
 * resource, appends a log-name variable and invokes it, then runs one query command with a log
 * name, this process's id, a UTC start time and a fresh temp file path. The command writes into
 * that temp file, which is read back afterwards. GetEventLogString collapses runs of repeated
 * status messages and deletes the temp file, while ArchiveLogFile instead keeps a timestamped copy
 * under the agent's data folder. ExecuteScript and QuoteArgument are shared by all four queries.
 */
using System;
using System.IO;
using System.Management.Automation.Runspaces;
using System.Globalization;
using System.Xml.XPath;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    /// <summary>
    /// Class containing print and logging functions
    /// </summary>
    internal 
    class AgentEventLog : EngineEventLog
    {
        /// <summary>
        /// Gets the Node event logs in a file.
        /// </summary>
        /// <param name="dateTime">Datetime from which logs are required.</param>
        /// <returns>Node event log file path.</returns>
        public static string GetNodeEventLogFile(DateTime dateTime)
        {
            string log = string.Empty;            
            // GetTempFileName creates an empty file and returns its path; the PowerShell command
            // writes its output there, and GetEventLogString reads and deletes it.
            string outputFileName = Path.GetTempFileName();
            // Moves the start three seconds earlier, so a call at 10:00:05 asks for entries from
            // 10:00:02 on.
            dateTime = dateTime.AddSeconds(-3);
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
 
            // If no configuration is produced, no runspace is opened and an empty string is
            // returned.
            if (runspaceConfiguration != null)
            {
                // The runspace is disposed at the end of this block, so nothing the scripts define
                // outlives the call.
                using (Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration))
                {
                    runspace.Open();
                    string script = global::Rentadex.PackageAgent.AgentMainWindow.GetScriptResource("xmlcmds.ps1");
                    // The assignment starts with a line break so it does not join the resource
                    // script's last line; QuoteArgument keeps a log name containing quotes as one
                    // literal.
                    var elog = @"
 $RentadexPackageAgentLog = " + QuoteArgument(global::Rentadex.PackageAgent.AgentMainWindow.AgentConfiguration.LogName);
                    
                    script = script + elog;

                    using (RunspaceInvoke invoker = new RunspaceInvoke(runspace))
                    {
                        // Invoking the combined script first sets the variable and whatever the
                        // resource declares in this runspace, so the command line below, run in
                        // the same runspace, can use it.
                        invoker.Invoke(script);
                        // Arguments in order: quoted log name, this process id as invariant
                        // digits, the start time converted to UTC in invariant culture format and
                        // quoted, and the quoted temp file path.
                        string scriptLine = "Get-NodeEventLog " + QuoteArgument(global::Rentadex.PackageAgent.AgentMainWindow.AgentConfiguration.LogName) + " " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture) + " " + QuoteArgument(dateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture)) + "  " + QuoteArgument(outputFileName);
                        ExecuteScript(runspace, scriptLine);
                        // The value returned is the file's trimmed text, not its path; the temp
                        // file is deleted there.
                        log = global::Rentadex.PackageAgent.AgentEventLog.GetEventLogString(outputFileName);
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// Same flow as GetNodeEventLogFile but runs Get-NodeEventLogXml, so the returned text is
        /// whatever that command writes to the temp file.
        /// </summary>
        public static string GetNodeEventLogXmlFile(DateTime dateTime)
        {
            string log = string.Empty;
            string outputFileName = Path.GetTempFileName();
            dateTime = dateTime.AddSeconds(-3);
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();

            if (runspaceConfiguration != null)
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration))
                {
                    runspace.Open();
                    string script = global::Rentadex.PackageAgent.AgentMainWindow.GetScriptResource("xmlcmds.ps1");
                    var elog = @"
 $RentadexPackageAgentLog = " + QuoteArgument(global::Rentadex.PackageAgent.AgentMainWindow.AgentConfiguration.LogName);

                    script = script + elog;

                    using (RunspaceInvoke invoker = new RunspaceInvoke(runspace))
                    {
                        invoker.Invoke(script);
                        string scriptLine = "Get-NodeEventLogXml " + QuoteArgument(global::Rentadex.PackageAgent.AgentMainWindow.AgentConfiguration.LogName) + " " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture) + " " + QuoteArgument(dateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture)) + "  " + QuoteArgument(outputFileName);
                        ExecuteScript(runspace, scriptLine);
                        log = global::Rentadex.PackageAgent.AgentEventLog.GetEventLogString(outputFileName);
                    }
                }
            }

            return log;
        }


        /// <summary>
        /// Gets the package event logs in a file.
        /// </summary>
        /// <param name="dateTime">Datetime from which logs are required.</param>
        /// <returns>Package event log file path.</returns>
        public static string GetPackageEventLogFile(DateTime dateTime, string packageName)
        {
            string log = string.Empty;
            
            dateTime = dateTime.AddSeconds(-3);
            string outputFileName = Path.GetTempFileName();

            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            if (runspaceConfiguration != null)
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration))
                {
                    runspace.Open();
                    string script = global::Rentadex.PackageAgent.AgentMainWindow.GetScriptResource("xmlcmds.ps1");
                    // The package log name is a fixed literal here rather than a configuration
                    // value.
                    script += "$RentadexPackageLog = 'RentadexPackage'";

                    using (RunspaceInvoke invoker = new RunspaceInvoke(runspace))
                    {
                        invoker.Invoke(script);
                        // The fixed log name is passed as a bare word without QuoteArgument since
                        // it has no spaces or quotes.
                        string scriptLine = "Get-PackageEventLog " + "RentadexPackage " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture) + " " + QuoteArgument(dateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture)) + "  " + QuoteArgument(outputFileName);
                        ExecuteScript(runspace, scriptLine);
                        // ArchiveLogFile returns the text unchanged and keeps a copy of the output
                        // file, skipping the duplicate collapsing the other queries get.
                        log = global::Rentadex.PackageAgent.AgentEventLog.ArchiveLogFile(packageName, outputFileName);
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// Counterpart of GetPackageEventLogFile using Get-PackageEventLogXml; output goes through
        /// GetEventLogString, so no archive copy is kept and the temp file is deleted.
        /// </summary>
        public static string GetPackageEventLogXmlFile(DateTime dateTime)
        {
            string log = string.Empty;
            string outputFileName = Path.GetTempFileName();
            dateTime = dateTime.AddSeconds(-3);
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();

            if (runspaceConfiguration != null)
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration))
                {
                    runspace.Open();
                    string script = global::Rentadex.PackageAgent.AgentMainWindow.GetScriptResource("xmlcmds.ps1");
                    script += @"
 $RentadexPackageLog = 'RentadexPackage'";

                    using (RunspaceInvoke invoker = new RunspaceInvoke(runspace))
                    {
                        invoker.Invoke(script);
                        string scriptLine = "Get-PackageEventLogXml " + "RentadexPackage " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture) + " " + QuoteArgument(dateTime.ToUniversalTime().ToString(CultureInfo.InvariantCulture)) + "  " + QuoteArgument(outputFileName);
                        ExecuteScript(runspace, scriptLine);
                        log = global::Rentadex.PackageAgent.AgentEventLog.GetEventLogString(outputFileName);
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// Creates Logfile for called Package.
        /// </summary>
        /// <param name="packageName">Name of the Package.</param>
        /// <param name="outputFileName">The output file name.</param>
        /// <returns>Created Log file.</returns>
        private static string ArchiveLogFile(string packageName, string outputFileName)
        {
            string log = string.Empty;
            // Reads the file line by line, joining with Environment.NewLine; a missing file throws
            // here and is not caught in this method.
            using (FileStream fs = new FileStream(outputFileName, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader reader = new StreamReader(fs))
                {
                    while (!reader.EndOfStream)
                    {
                        log = log + reader.ReadLine() + Environment.NewLine;
                    }
                }
                // Trim removes the trailing line break and any surrounding blanks.
                log = log.Trim();
            }

            if (File.Exists(outputFileName))
            {
                // Archive folder is DataFolder\PackageLogs, created on first use.
                string dataFolder = global::Rentadex.PackageAgent.AgentMainWindow.AgentConfiguration.DataFolder + "\\PackageLogs";
                
                if(!Directory.Exists(dataFolder))
                {
                    Directory.CreateDirectory(dataFolder);
                }

                DateTime now = DateTime.Now;
                // Path.GetFileNameWithoutExtension drops both directory and extension, so
                // C:\pkgs\Setup.ps1 gives Setup.
                string packageNameWithDate = Path.GetFileNameWithoutExtension(packageName);
                // Local time parts are not zero-padded, so hour 9, minute 5, second 0 and
                // millisecond 42 end the name in _9_5_0_42.log.
                string newfile = dataFolder + @"\" + packageNameWithDate + "_" + now.Month.ToString() + "_" + now.Day.ToString() + "_" + now.Year.ToString() + "_" + now.Hour.ToString() + "_" + now.Minute.ToString() + "_" + now.Second.ToString() + "_" + now.Millisecond.ToString() + ".log";
                EngineEventLog.LogInfo("Package log name : "+newfile);
                // The copy overwrites an existing file of the same name.
                File.Copy(outputFileName, newfile, true);
                // The temp file is deleted only after the copy succeeds.
                File.Delete(outputFileName);
            }

            return log;
        }

        /// <summary>
        /// Executes the given script.
        /// </summary>
        /// <param name="runSpace">PowerShell runspace.</param>
        /// <param name="script">Script to execute.</param>
        private static void ExecuteScript(Runspace runSpace, string script)
        {
            // The whole string is parsed as one script; a RuntimeException from Invoke, such as a
            // parse or terminating error, is logged and swallowed, so callers go on to read
            // whatever the output file holds. Other exception types propagate.
            Pipeline pipeline = runSpace.CreatePipeline(script);
            try
            {
                if (pipeline != null)
                {
                    pipeline.Invoke();
                }
            }
            catch (System.Management.Automation.RuntimeException e)
            {
                EngineEventLog.LogError(string.Format("Package Event Log Exception during Invoke(): {0}, {1}", e.GetType().Name, e.Message));
                return;
            }

            if (pipeline != null)
            {
                // Non-terminating errors do not throw; they collect in pipeline.Error and each one
                // is logged after the run.
                if (pipeline.Error != null && pipeline.Error.Count > 0)
                {
                    foreach (Object item in pipeline.Error.ReadToEnd())
                    {
                        EngineEventLog.LogError("Script Error: " + item);
                    }
                }
            }
        }

        /// <summary>
        /// Quotes a value as a literal PowerShell argument.
        /// </summary>
        /// <param name="value">Value to quote.</param>
        /// <returns>Single-quoted literal.</returns>
        private static string QuoteArgument(string value)
        {
            // Doubles embedded single quotes and wraps the value in single quotes, PowerShell's
            // literal form with no variable expansion: O'Neil becomes 'O''Neil', and null becomes
            // ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Gets the package event logs string.
        /// </summary>
        /// <param name="nodeEventLogFile">Node event log file path.</param>
        /// <returns>Event logs string.</returns>
        private static string GetEventLogString(string nodeEventLogFile)
        {
            string log = string.Empty;

            try
            {
                using (FileStream fs = new FileStream(nodeEventLogFile, FileMode.Open, FileAccess.Read))
                {
                    // Each entry keeps its line break, so the concatenation below restores the
                    // original lines.
                    System.Collections.Generic.List<string> gLst = new System.Collections.Generic.List<string>();
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        AddListToEventLogFile(ref gLst, reader);
                    }

                    // Set after the first pair of neighbouring lines with the same status message;
                    // while set, each further equal neighbour is removed, so runs of equal
                    // messages shrink to two lines.
                    bool bMarkForRemoval = false;
                    for (int i = 0; i < gLst.Count; i++)
                    {
                        // Stops when no next line exists; with zero or one line no comparison
                        // happens.
                        if (i+1 >= gLst.Count)
                        {
                            break;
                        }

                        string strMsgExtracted = ExtractStatusMessage(gLst[i]);
                        string strNextMsgExtracted = ExtractStatusMessage(gLst[i+1]);

                        // Lines where either message is empty, meaning no colon or nothing after
                        // the last one, are skipped and leave the flag unchanged.
                        if ( !String.IsNullOrEmpty(strMsgExtracted) && !String.IsNullOrEmpty(strNextMsgExtracted))
                        {
                            if (strNextMsgExtracted == strMsgExtracted && !bMarkForRemoval)
                            {
                                bMarkForRemoval = true;
                            }
                            else if (strNextMsgExtracted == strMsgExtracted && bMarkForRemoval)
                            {
                                // Removing index i and stepping back makes the loop revisit the
                                // same index, now holding the next line: A A A A becomes A A A,
                                // then A A, then the loop ends.
                                gLst.RemoveAt(i);
                                i--;
                            }
                            else
                            {
                                // A different message ends the run, so the next equal pair starts
                                // a new kept pair.
                                bMarkForRemoval = false;
                            }
                        }
                        else
                        {
                            continue;
                        }

                    }
                    foreach (string trimmed in gLst)
                    {
                        // Replaces a fixed prefix before the colon in each line with just the
                        // colon.
                        log += trimmed.Replace("LANTARIA PackageEngine :", ":");
                    }
                    log = log.Trim();
                }
                // Reached only when reading succeeded; the temp file is removed afterwards.
                if (File.Exists(nodeEventLogFile))
                {
                    File.Delete(nodeEventLogFile);
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including a missing file, is logged, and the text built so far is
                // returned; the temp file is then left in place.
                EngineEventLog.LogError(e.ToString());
            }

            return log;
        }

        private static void AddListToEventLogFile(ref System.Collections.Generic.List<string> lst, StreamReader reader)
        {
            while (!reader.EndOfStream)
            {
                // ReadLine strips line endings, so Environment.NewLine is added back.
                lst.Add(reader.ReadLine() + Environment.NewLine);
            }
        }

        private static string ExtractStatusMessage(string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return string.Empty;

            // Takes the text after the last colon, trimmed: "Info: Step: Copy files" gives "Copy
            // files"; text without a colon yields an empty string.
            if (msg.IndexOf(':') >= 0)
            {
                string[] s = msg.Split(':');

                return s[s.Length - 1].Trim();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
