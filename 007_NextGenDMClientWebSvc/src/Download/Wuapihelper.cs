/*
 * Finds Windows Update installations stuck in progress and resets Windows Update by running a
 * PowerShell script stored in this assembly. CheckforInProgressStuckInstallations reads the full
 * update history through the WUApiLib COM session and counts old in-progress entries.
 * ResetWindowsUpdate loads the embedded script, runs it in a powershell.exe process and checks the
 * captured output. Both public methods log failures and return 0 or false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using RENTADEX.Configuration;

namespace NextGenDMClientWebSvc.Download
{
    internal class Wuapihelper
    {
        #region Constants

        private const string PsResetWuScript = "Reset-WindowsUpdate.ps1";

        #endregion

        #region Constructors and Destructors

        protected Wuapihelper()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An entry counts only when it is still in progress and older than the configured limit in
        /// whole days. With a limit of 3, an entry 4 days old counts, and one 3 days 23 hours old
        /// does not, because TimeSpan.Days truncates.
        /// </summary>
        public static int CheckforInProgressStuckInstallations()
        {
            try
            {
                var session = new WUApiLib.UpdateSession();
                var updSearcher = session.CreateUpdateSearcher();
                var totalHistoryCount = updSearcher.GetTotalHistoryCount();
                if (totalHistoryCount == 0)
                {
                    return 0;
                }

                var history = updSearcher.QueryHistory(0, totalHistoryCount);
                var inprogressCount = 0;
                var progressLimit = AppSettingsBase.WindowsUpdateStuckProgressLimit;
                LantariaSvcLog.LogInfo(string.Format("Windows Update Stuck Limit: {0}", progressLimit));
                foreach (WUApiLib.IUpdateHistoryEntry entry in history)
                {
                    if (entry.ResultCode == WUApiLib.OperationResultCode.orcInProgress)
                    {
                        if ((DateTime.Now - entry.Date).Days > progressLimit)
                            inprogressCount++;
                    }
                }

                LantariaSvcLog.LogWarning(string.Format("Stuck Win update Count: {0}", inprogressCount));
                return inprogressCount;
            }
            catch (COMException pex)
            {
                LantariaSvcLog.LogError(pex.ToString());
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            return 0;
        }

        /// <summary>
        /// The reset counts as failed when the combined stdout and stderr text contains "error" in
        /// any letter case, when the script cannot be loaded, or when the process cannot run.
        /// </summary>
        public static bool ResetWindowsUpdate()
        {
            try
            {
                var script = LoadScript(PsResetWuScript);
                LantariaSvcLog.LogWarning(script);
                var result = RunPowerShellProcess(script);
                if (result.ToLower().Contains("error"))
                {
                    LantariaSvcLog.LogError(string.Format("Windows Update Reset Script execution results: {0}", result));
                    return false;
                }

                LantariaSvcLog.LogWarning(string.Format("Windows Update Reset Script execution results: {0}", result));
                return true;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Picks the first manifest resource whose name ends with the script file name and reads it
        /// line by line, ending each line with Environment.NewLine. If no resource matches, the
        /// null name makes GetManifestResourceStream throw. That exception is logged, rethrown and
        /// then caught by ResetWindowsUpdate.
        /// </summary>
        private static string LoadScript(string scriptName)
        {
            var script = string.Empty;
            try
            {
                var execAssembly = Assembly.GetExecutingAssembly();
                var original = scriptName;
                var resource = execAssembly.GetManifestResourceNames().FirstOrDefault(p => p.EndsWith(scriptName)) ??
                               execAssembly.GetManifestResourceNames().FirstOrDefault(p => p.EndsWith(original));
                LantariaSvcLog.LogWarning(string.Format("Script Resource Name: {0}", resource));
                using (var stream = execAssembly.GetManifestResourceStream(resource))
                {
                    if (stream != null)
                        using (var reader = new StreamReader(stream))
                        {
                            while (!reader.EndOfStream)
                            {
                                script += reader.ReadLine() + Environment.NewLine;
                            }
                        }
                }

                return script;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// PowerShell's -encodedCommand expects Base64 of UTF-16LE text, which is what
        /// Encoding.Unicode produces, so the script needs no quoting or escaping. Output is
        /// redirected, which requires UseShellExecute false. The method blocks until the process
        /// exits and returns stdout followed by stderr.
        /// </summary>
        private static string RunPowerShellProcess(string script)
        {
            var command = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            var encodedCommand = $"-encodedCommand {command}";
            LantariaSvcLog.LogWarning(encodedCommand);
            var powerShell = new Process
            {
                StartInfo =
                {
                    FileName = "powershell.exe",
                    Arguments = encodedCommand,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            powerShell.Start();
            // Stderr is read in the background while stdout is read, so neither pipe can fill
            // up and block the script.
            var errOutputTask = powerShell.StandardError.ReadToEndAsync();
            var output = powerShell.StandardOutput.ReadToEnd();
            var errOutput = errOutputTask.Result;
            powerShell.WaitForExit();
            return output + errOutput;
        }

        #endregion
    }
}
