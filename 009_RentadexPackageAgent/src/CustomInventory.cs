/*
 * Keeps a queue of file entries, each pairing a job id with a file name, in one shared instance
 * that persists as CustomInventoryQueue.xml in the agent's data folder. The first read of Instance
 * loads the file, or starts an empty list if the file is absent. SaveSettings writes the current
 * instance back to the same path. Both methods log and swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Xml.Serialization;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    #region CustomInventoryQueue

    [Serializable]
    public class CustomInventoryQueue
    {
        private static CustomInventoryQueue _instance;
        private List<FileEntry> _fileEntries;
        private static readonly XmlSerializer Serial = new XmlSerializer(typeof(CustomInventoryQueue));

        public static CustomInventoryQueue Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;
                // If loading throws, the error is only logged and _instance stays null, so this
                // getter can return null.
                LoadSettings();
                return _instance;
            }
        }

        public static void LoadSettings()
        {
            try
            {
                // SaveSettings builds this same path, so a save and a later load use one file.
                string queueFileName = AgentMainWindow.AgentConfiguration.DataFolder + @"\CustomInventoryQueue.xml";
                EngineEventLog.LogInfo("UploadFileQueue File: " + queueFileName);

                if (File.Exists(queueFileName))
                {
                    using (TextReader reader = new StreamReader(queueFileName))
                    {
                        _instance = (CustomInventoryQueue)Serial.Deserialize(reader);
                    }
                }
                else
                {
                    EngineEventLog.LogInfo(queueFileName + " does not exist");
                    // An empty list lets callers add entries straight away on first run.
                    _instance = new CustomInventoryQueue { _fileEntries = new List<FileEntry>() };
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(ex.ToString());
            }
        }


        public static void SaveSettings()
        {
            try
            {
                if (_instance == null)
                {
                    EngineEventLog.LogError("_instance is null");
                }
                if (_instance != null)
                {
                    string queueFileName = AgentMainWindow.AgentConfiguration.DataFolder + @"\CustomInventoryQueue.xml";
                    // StreamWriter replaces any earlier file contents, so the saved file holds
                    // only the current entries.
                    using (TextWriter writer = new StreamWriter(queueFileName))
                    {
                        Serial.Serialize(writer, _instance);
                    }

                    EngineEventLog.LogInfo("Saved Queue Entries into " + queueFileName);
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(ex.ToString());
            }
        }


        /// <summary>
        /// XmlSerializer writes public read/write properties, so the entries reach the XML through
        /// this property and not through the private field.
        /// </summary>
        public List<FileEntry> FileEntries
        {
            get { return _fileEntries; }
            set { _fileEntries = value; }
        }
    }

    public class FileEntry
    {
        public string JobId { get; set; }
        public string FileName { get; set; }
    }
    #endregion
}
