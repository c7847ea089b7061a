/*
 * Deletes files whose last write is at least PurgeOlderThan days old, either across a folder and
 * its matching subfolders or for a single named file. Errors are logged instead of thrown. Each
 * directory is handled in its own try, so a failure in one does not stop the others.
 */
using System;
using System.IO;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    public class CleanFolder
    {
        public static bool Clean(string folder, string extension)
        {
            var bRet = false;
            try
            {
                EngineEventLog.LogInfo("Started Purging Old Files");
                if (Directory.Exists(folder))
                {
                    ProcessDirectory(folder);
                    // extension is used as a name pattern for directories, not files, searched at
                    // every depth; the top folder itself was processed just above.
                    var groupList = Directory.GetDirectories(folder, extension, SearchOption.AllDirectories);
                    foreach (var dirSub in groupList)
                    {
                        ProcessDirectory(dirSub);
                    }
                    // True once the folder exists, even if some directories failed inside
                    // ProcessDirectory.
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(" CleanFolder::Clean() " + ex);
            }
            finally
            {
                EngineEventLog.LogInfo("Finished Cleaning Old Files");
            }
            return bRet;
        }

        private static void ProcessDirectory(string dirName)
        {
            try
            {
                var fileEntries = Directory.GetFiles(dirName);
                foreach (var fileEntry in fileEntries)
                {
                    var fullPath = Path.GetFullPath(fileEntry);
                    if (File.Exists(fullPath))
                    {
                        var lastWriteTime = File.GetLastWriteTime(fullPath);
                        var currentTime = DateTime.Now;
                        var span = currentTime.Subtract(lastWriteTime);
                        // Age counts whole days of local time. With PurgeOlderThan 7, a file 7
                        // days 3 hours old gives 7 and is deleted, while one 6 days 23 hours old
                        // gives 6 and stays. A limit of zero or less disables deletion.
                        if (span.Days >= AgentMainWindow.AgentConfiguration.PurgeOlderThan
                            && AgentMainWindow.AgentConfiguration.PurgeOlderThan > 0
                            && span.Days > 0)
                        {
                            File.Delete(fullPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(" CleanFolder::ProcessDirectory(): " + ex);
            }
        }

        /// <summary>
        /// Applies the same age rule to one path; a file that does not exist is ignored.
        /// </summary>
        public static void ProcessFile(string fileName)
        {
            try
            {
                var fullPath = Path.GetFullPath(fileName);
                if (File.Exists(fullPath))
                {
                    var lastWriteTime = File.GetLastWriteTime(fullPath);
                    var currentTime = DateTime.Now;
                    var span = currentTime.Subtract(lastWriteTime);
                    if (span.Days >= AgentMainWindow.AgentConfiguration.PurgeOlderThan
                        && AgentMainWindow.AgentConfiguration.PurgeOlderThan > 0
                        && span.Days > 0)
                    {
                        File.Delete(fullPath);
                    }
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(" _ProcessDirectory(): " + ex);
            }
        }
    }
}
