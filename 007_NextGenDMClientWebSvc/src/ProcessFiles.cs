using System;
using System.Diagnostics;
using System.IO;
using NextGenDMClientWebSvc;
using RENTADEX.Configuration;

namespace ProcessApps
{
    /// <summary>
    /// Starts, finds and closes the programs that the client runs (the package agent, the
    /// readiness tools), and purges old archived packages. A program is found by its process name:
    /// the file name without folder or extension.
    /// </summary>
    public class ProcessFiles
    {
        private readonly string _fileName;
        private readonly string _arguments;
        private readonly bool _waitForExit;

        public ProcessFiles(string fileName, bool waitForExit) : this(fileName, string.Empty, waitForExit)
        {
        }

        public ProcessFiles(string fileName, string arguments, bool waitForExit)
        {
            _fileName = fileName;
            _arguments = arguments;
            _waitForExit = waitForExit;
        }

        /// <summary>
        /// Starts the program, or opens the file with the program registered for it. True when it
        /// started.
        /// </summary>
        public bool LaunchApp()
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(_fileName, _arguments) { UseShellExecute = true }))
                {
                    if (_waitForExit)
                        process?.WaitForExit();
                    return process != null;
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("Could not start " + _fileName + ": " + ex);
                return false;
            }
        }

        /// <summary>
        /// LaunchApp for a thread of its own, which has no result to give.
        /// </summary>
        public void LaunchAppOverride()
        {
            LaunchApp();
        }

        public static bool IsProcessRunning(string processName)
        {
            var processes = Process.GetProcessesByName(processName);
            foreach (var process in processes)
                process.Dispose();
            return processes.Length > 0;
        }

        public static bool IsApplicationRunning(string application)
        {
            return IsProcessRunning(Path.GetFileNameWithoutExtension(application));
        }

        public static void CloseApplication(string application)
        {
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(application)))
            {
                using (process)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        LantariaSvcLog.LogError("Could not close " + application + ": " + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes archived package files last written at least PurgeOlderThan whole days ago (0
        /// keeps them), by the rule the job list is purged with.
        /// </summary>
        public static void PurgeOldFiles()
        {
            try
            {
                var days = AppSettingsBase.PurgeOlderThan;
                var archive = AppSettingsBase.ArchieveLocation;
                if (days <= 0 || string.IsNullOrEmpty(archive) || !Directory.Exists(archive))
                    return;

                foreach (var file in Directory.GetFiles(archive, "*", SearchOption.AllDirectories))
                {
                    var age = (DateTime.Now - File.GetLastWriteTime(file)).Days;
                    if (age >= days && age > 0)
                        File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("PurgeOldFiles: " + ex);
            }
        }
    }
}
