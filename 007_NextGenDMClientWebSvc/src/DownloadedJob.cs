/*
 * Keeps the service's list of package jobs in one XML file between runs. DownloadedJob holds one
 * job's identity, paths, command and status enums, timestamps, retry counter and captured console
 * log. LoadActiveJobs builds jobs from the file's elements, falling back to a per-field default
 * when an element is empty, and drops inactive jobs older than the purge setting. SaveDownloadJobs
 * writes the whole list to a temporary file and copies it over the job file, so callers load the
 * list, change it in memory and save it back in full. Times are stored as invariant-culture
 * strings, and the purge check parses them back with the same culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using RENTADEX.Configuration;
using RENTADEX.Logging;
using RENTADEX.Utility;
using NextGenDMClientWebSvc.GeneralWCFService;
using ProcessApps;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// One job record as stored in the job file. The property initializers are what a job gets when
    /// its element is missing from the file; an element that is present but empty gets a different
    /// fallback, chosen in LoadActiveJobs.
    /// </summary>
    public class DownloadedJob
    {
        public enumSubClientType SubClientTypeSrc { get; set; } = enumSubClientType._eGeneral;

        /// <summary>
        /// Has no initializer, so a new job holds _eNone (0); a job loaded from an empty
        /// subclienttypeDest element gets _eInvalidSrc instead.
        /// </summary>
        public enumSubClientType SubClientTypeDest { get; set; }
        
        public string FullPath { get; set; } = string.Empty;
        /// <summary>
        /// The parameter constructor sets this and FullPath to the same path; the file stores the
        /// two separately, so each one survives a save and reload on its own.
        /// </summary>
        public string OriginalSrcPath { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;

        public string JobId { get; set; } = string.Empty;

        public string OeProgramId { get; set; } = string.Empty;
        
        public string OeAssetId { get; set; } = string.Empty;

        public enumSubClientCmds SubClientCmds { get; set; } = enumSubClientCmds._eNone;
        
        public enumPayloadStatus PayloadStatusCmds { get; set; } = enumPayloadStatus._eNoStatus;
        
        public enumJobStatus JobStatusCmds { get; set; } = enumJobStatus._eNone;
        
        public string SessionId { get; set; } = string.Empty;

        public string CreationTime { get; set; } = string.Empty;
        
        public string LastUpdatedTime { get; set; } = string.Empty;

        public bool ActiveJob { get; set; }

        public enumJobExecutionStatus JobExecutionStatus { get; set; } = enumJobExecutionStatus._eNone;

        /// <summary>
        /// Starts at 1 for a new job; LoadActiveJobs keeps that value when the element is missing
        /// and sets 0 when the element's text is not a number.
        /// </summary>
        public int JobCounter { get; set; } = 1;

        /// <summary>
        /// Holds console output captured from the launched application; on load it is kept only for
        /// active jobs.
        /// </summary>
        public string LogData { get; set; } = string.Empty;

        public enumJobLocalClientStatus JobLocalClientStatus { get; set; } = enumJobLocalClientStatus._eNoUpdate;

        /// <summary>
        /// Used by LoadActiveJobs, which then fills the properties from the file; the job stays
        /// inactive unless the file's ActiveJob element says otherwise.
        /// </summary>
        public DownloadedJob()
        {
            ActiveJob = false;            
        }

        public DownloadedJob(enumSubClientType clientTypeSrc, string stroeprogramid, string stroeassetid, string strJobId, string strFullPath, string strFileName,
                            enumSubClientCmds clientCmds, enumJobStatus jobStatus, enumPayloadStatus payloadStatus, bool status)
        {
            SubClientTypeSrc = clientTypeSrc;
            OeProgramId = stroeprogramid;
            OeAssetId = stroeassetid;
            JobId = strJobId;
            FullPath = strFullPath;
            OriginalSrcPath = strFullPath;
            FileName = strFileName;
            SubClientCmds = clientCmds;
            JobStatusCmds = jobStatus;
            PayloadStatusCmds = payloadStatus;
            ActiveJob = status;
            // Both times are stamped with the invariant culture so that the purge check in
            // LoadActiveJobs, which parses them with the same culture, reads them the same way
            // whatever the machine's regional settings are.
            CreationTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            LastUpdatedTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives one "Name: value" line for each property, in a multi-line form meant for logs.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.AppendLine("SubClientTypeSrc: " + SubClientTypeSrc.ToString());
            strBuilder.AppendLine("SubClientTypeDest: " + SubClientTypeDest.ToString());
            strBuilder.AppendLine("ActiveJob: " + ActiveJob.ToString());
            strBuilder.AppendLine("FullPath: " + FullPath);
            strBuilder.AppendLine("OriginalSrcPath: " + OriginalSrcPath);
            strBuilder.AppendLine("FileName: " + FileName);
            strBuilder.AppendLine("JobId: " + JobId);
            strBuilder.AppendLine("OeProgramId: " + OeProgramId);
            strBuilder.AppendLine("OeAssetId: " + OeAssetId);
            strBuilder.AppendLine("SubClientCmds: " + SubClientCmds.ToString());            
            strBuilder.AppendLine("PayloadStatusCmds: " + PayloadStatusCmds.ToString());            
            strBuilder.AppendLine("JobStatusCmds: " + JobStatusCmds.ToString());            
            strBuilder.AppendLine("SessionId: " + SessionId);
            strBuilder.AppendLine("CreationTime: " + CreationTime);
            strBuilder.AppendLine("LastUpdatedTime: " + LastUpdatedTime);
            strBuilder.AppendLine("JobExecutionStatus: " + JobExecutionStatus.ToString());
            strBuilder.AppendLine($"JobCounter: {JobCounter}");
            strBuilder.AppendLine("LogData: " + LogData);
            strBuilder.AppendLine("JobLocalClientStatus: " + JobLocalClientStatus.ToString());
            return strBuilder.ToString();
        }
        /// <summary>
        /// Restamps LastUpdatedTime as well, so the purge age of an inactive job counts from the
        /// moment it was deactivated. The change only reaches the file on the next
        /// SaveDownloadJobs.
        /// </summary>
        public void Deactivate()
        {
            this.ActiveJob = false;
            this.LastUpdatedTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }
    }    

    /// <summary>
    /// Reads and writes the job list as a whole; there is no call that updates a single job in the
    /// file.
    /// </summary>
    public class DmClientFileWrapper
    {
        /// <summary>
        /// Returns every job in the file except inactive ones past the purge age, so inactive jobs
        /// can come back too. Errors are logged, not thrown.
        /// </summary>
        public static List<DownloadedJob> LoadActiveJobs(string jobFileName)
        {
            List<DownloadedJob> retList = new List<DownloadedJob>();
            try
            {
                // The name must be an absolute path or URI, because a relative string makes the
                // Uri constructor throw, which is caught and gives an empty list. LocalPath
                // gives the unescaped file-system path.
                Uri fUri = new Uri(jobFileName);
                // A missing job file is not an error: the result is an empty list and nothing is
                // logged.
                if (!File.Exists(fUri.LocalPath))
                {
                    return retList;
                }
                var xDoc = new XmlDocument();
                xDoc.Load(fUri.LocalPath);
                XmlElement root = xDoc.DocumentElement;
                if (root != null)
                    foreach (XmlElement xnode in root.ChildNodes)
                    {
                        // Each child of the root is one job and its children are the fields.
                        // Unknown element names are skipped, and a field whose element is missing
                        // keeps the property default.
                        DownloadedJob job = new DownloadedJob();
                        foreach (XmlElement vnode in xnode.ChildNodes)
                        {
                            // Names are compared in lower case, so elements that SaveDownloadJobs
                            // writes with capitals (ActiveJob, JobCounter, subclienttypeDest,
                            // payloadStatusCmds) still match.
                            switch (vnode.Name.ToLowerInvariant())
                            {
                                case "activejob":
                                    // Reads the "True"/"False" text that SaveDownloadJobs writes.
                                    // Any other text throws, and the outer catch then ends the
                                    // whole load, not just this job.
                                    job.ActiveJob = Convert.ToBoolean(vnode.InnerText, CultureInfo.InvariantCulture);
                                    break;
                                case "oeprogramid":
                                    job.OeProgramId = vnode.InnerText;
                                    break;
                                case "oeassetid":
                                    job.OeAssetId = vnode.InnerText;
                                    break;
                                case "jobid":
                                    job.JobId = vnode.InnerText;
                                    break;
                                case "filename":
                                    job.FileName = vnode.InnerText;
                                    break;
                                case "originalsrcpath":
                                    job.OriginalSrcPath = vnode.InnerText;
                                    break;
                                case "fullpath":
                                    job.FullPath = vnode.InnerText;
                                    break;
                                case "sessionid":
                                    job.SessionId = vnode.InnerText;
                                    break;
                                case "subclienttype":
                                    // Enum.Parse ignores case and accepts the names that
                                    // SaveDownloadJobs writes, and numeric text as well. An
                                    // unknown name throws and ends the load through the outer
                                    // catch. An empty element gives _eGeneral here, and each enum
                                    // field below has its own fallback.
                                    job.SubClientTypeSrc =
                                        (vnode.InnerText.Length > 0) ? (enumSubClientType) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumSubClientType"), vnode.InnerText, true) : enumSubClientType._eGeneral;
                                    break;
                                case "subclienttypedest":
                                    job.SubClientTypeDest =
                                        (vnode.InnerText.Length > 0) ? (enumSubClientType) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumSubClientType"), vnode.InnerText, true) : enumSubClientType._eInvalidSrc;
                                    break;
                                case "subclientcmds":
                                    job.SubClientCmds =
                                        (vnode.InnerText.Length > 0) ? (enumSubClientCmds) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumSubClientCmds"), vnode.InnerText, true) : enumSubClientCmds._eError;
                                    break;
                                case "jobstatuscmds":
                                    // The fallbacks for empty text differ from the property
                                    // defaults: an empty jobstatuscmds gives _eDownloading rather
                                    // than _eNone, and an empty payloadstatuscmds gives
                                    // _eInvalidStatus rather than _eNoStatus.
                                    job.JobStatusCmds =
                                        (vnode.InnerText.Length > 0) ? (enumJobStatus) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumJobStatus"), vnode.InnerText, true) : enumJobStatus._eDownloading;
                                    break;
                                case "payloadstatuscmds":
                                    job.PayloadStatusCmds =
                                        (vnode.InnerText.Length > 0) ? (enumPayloadStatus) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumPayloadStatus"), vnode.InnerText, true) : enumPayloadStatus._eInvalidStatus;
                                    break;
                                case "jobexecutionstatus":
                                    job.JobExecutionStatus =
                                        (vnode.InnerText.Length > 0) ? (enumJobExecutionStatus) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumJobExecutionStatus"), vnode.InnerText, true) : enumJobExecutionStatus._ePending;
                                    break;
                                case "joblocalclientstatus":
                                    job.JobLocalClientStatus =
                                        (vnode.InnerText.Length > 0) ? (enumJobLocalClientStatus) Enum.Parse(Type.GetType("NextGenDMClientWebSvc.enumJobLocalClientStatus"), vnode.InnerText, true) : enumJobLocalClientStatus._eNoUpdate;
                                    break;
                                case "creationtime":
                                    job.CreationTime = vnode.InnerText;
                                    break;
                                case "lastupdatedtime":
                                    job.LastUpdatedTime = vnode.InnerText;
                                    break;
                                case "jobcounter":
                                    // The counter is set to 0 before the parse, so text that is
                                    // not a number leaves 0 rather than the default 1.
                                    // NumberStyles.Any also lets through surrounding spaces and
                                    // group separators.
                                    int jobCounter = 0;
                                    job.JobCounter = jobCounter;   //  add to support download retry code
                                    if (int.TryParse(vnode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture,
                                        out jobCounter))
                                        job.JobCounter = jobCounter;   //  add to support download retry code
                                    break;
                                case "logdata":   //  this node contains any console logging data from the thirdparty foreground application.
                                    // ActiveJob has its value from the file here only if activejob
                                    // came earlier inside the same job element, because otherwise
                                    // it is still false. SaveDownloadJobs writes ActiveJob first,
                                    // so moving either element would drop the log of active jobs.
                                    job.LogData = job.ActiveJob ? vnode.InnerText : string.Empty;   // Caution: logdata may contain characters such as "<" and ">". These will be stored as xml codes in the XML file; that is NORMAL!
                                    break;
                            }
                        }

                        //  jobs can be saved to the XML file for up to 'PurgeOlderThan' amount of days.
                        //Default - PurgeOlderThan = 0 days (0 indicates Disabled). If disabled, the jobs will be saved forever.
                        //( XML file will increase in size ) 
                        bool ignoreJob = true;
                        try
                        {
                            if (!job.ActiveJob)
                            {
                                // An empty LastUpdatedTime falls back to CreationTime. If both are
                                // empty or cannot be parsed, DateTime.Parse throws, the catch
                                // below logs it, and the job is kept.
                                DateTime lastUpdateTime = (job.LastUpdatedTime.Length > 0) ? DateTime.Parse(job.LastUpdatedTime, CultureInfo.InvariantCulture) : DateTime.Parse(job.CreationTime, CultureInfo.InvariantCulture);
                                DateTime now = DateTime.Now;
                                TimeSpan ts = now.Subtract(lastUpdateTime);
                                // All three tests must hold. Example: with PurgeOlderThan 7, an
                                // inactive job last updated 10 days ago gives 10 >= 7, 7 > 0 and
                                // 10 > 0, so it is dropped, while one updated 3 days ago is kept.
                                // With PurgeOlderThan 0 nothing is dropped, and active jobs are
                                // never tested.
                                if ((ts.Days >= AppSettingsBase.PurgeOlderThan) && (AppSettingsBase.PurgeOlderThan > 0) && (ts.Days > 0))
                                {
                                    ignoreJob = false;
                                }
                            }                            
                        }
                        catch(Exception ex)
                        {
                            EventLogger.WriteEvent_Error(ex);
                        }

                        // When ignoreJob is true the job is kept and returned; only the purge
                        // branch above sets it to false.
                        if (ignoreJob)
                            retList.Add(job);
                    }
            }
            catch (Exception ex)
            {
                // One bad element or malformed XML stops the load at that point, and only the jobs
                // read before it are returned. Because SaveDownloadJobs overwrites the file,
                // saving that list writes the later jobs out of it.
                EventLogger.WriteEvent_Error(ex);
            }
            return retList;
        }

        /// <summary>
        /// Overwrites the whole file with the given list, so jobs not in the list are lost. Returns
        /// true when the file was written.
        /// </summary>
        public static bool SaveDownloadJobs(List<DownloadedJob> jobList, string jobFileName)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(jobFileName)))
                {
                    // Creates the target folder so the temporary file can be opened in it.
                    Directory.CreateDirectory(Path.GetDirectoryName(jobFileName));
                }
                // The list is written to a temporary file first and copied over the job file only
                // when complete. A failure partway through logs the error and leaves the job file
                // as it was.
                string tmpFileName = jobFileName + ".tmp";
                // WriteValue escapes markup characters such as < and > in LogData and the paths,
                // so InnerText on load gives back the original text.
                using (XmlTextWriter writer = new XmlTextWriter(tmpFileName, System.Text.Encoding.UTF8))
                {
                    writer.Formatting = System.Xml.Formatting.Indented;
                    try
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("DownloadedJobs");
                        foreach (var job in jobList)
                        {
                            // LoadActiveJobs does not check this element name; it only needs one
                            // child of the root per job.
                            writer.WriteStartElement("DownloadJob");
                            
                            // ActiveJob is written first on purpose, because the loader decides
                            // whether to keep logdata from the ActiveJob value it has already
                            // read.
                            writer.WriteStartElement("ActiveJob");
                            writer.WriteValue(job.ActiveJob.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("JobCounter");
                            writer.WriteValue(job.JobCounter.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("oeprogramid");
                            // Calling ToString on a null string property throws here. The inner
                            // catch turns that into a false return, and the job file is left as it
                            // was.
                            writer.WriteValue(job.OeProgramId.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();

                            writer.WriteStartElement("oeassetid");
                            writer.WriteValue(job.OeAssetId.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();

                            writer.WriteStartElement("jobid");
                            writer.WriteValue(job.JobId.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("sessionid");
                            writer.WriteValue(job.SessionId);
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("originalsrcpath");
                            writer.WriteValue(job.OriginalSrcPath);
                            writer.WriteEndElement();

                            writer.WriteStartElement("fullpath");
                            writer.WriteValue(job.FullPath);
                            writer.WriteEndElement();

                            writer.WriteStartElement("filename");
                            writer.WriteValue(job.FileName);
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("subclienttype");
                            // Enums are stored by name, so on reload they survive a change of a
                            // member's number but not a rename of that member.
                            writer.WriteValue(job.SubClientTypeSrc.ToString());
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("subclienttypeDest");
                            writer.WriteValue(job.SubClientTypeDest.ToString());
                            writer.WriteEndElement();

                            writer.WriteStartElement("subclientcmds");
                            writer.WriteValue(job.SubClientCmds.ToString());
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("jobstatuscmds");
                            writer.WriteValue(job.JobStatusCmds.ToString());
                            writer.WriteEndElement();

                            writer.WriteStartElement("payloadStatusCmds");
                            writer.WriteValue(job.PayloadStatusCmds.ToString());
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("jobexecutionstatus");
                            writer.WriteValue(job.JobExecutionStatus.ToString());
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("joblocalclientstatus");
                            writer.WriteValue(job.JobLocalClientStatus.ToString());
                            writer.WriteEndElement();

                            writer.WriteStartElement("logdata");
                            writer.WriteValue(job.LogData);
                            writer.WriteEndElement();

                            writer.WriteStartElement("creationtime");
                            writer.WriteValue(job.CreationTime.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            
                            writer.WriteStartElement("lastupdatedtime");
                            writer.WriteValue(job.LastUpdatedTime.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                    catch (Exception ex)
                    {
                        // The write failed partway, so the method returns false before the copy
                        // and the job file keeps its previous contents.
                        EventLogger.WriteEvent_Error(ex + "Error while updating jobs to an file");
                        return false;
                    }
                }
                // The copy overwrites the job file only after the writer has been closed by the
                // using block, so the whole document is flushed to disk by then.
                File.Copy(tmpFileName, jobFileName, true);
                File.Delete(tmpFileName);
                return true;
            }
            catch (Exception ex)
            {
                // Catches failures to create the folder, open the temporary file or copy it over
                // the job file; each of these gives false.
                EventLogger.WriteEvent_Error(ex);
            }
            return false;
        }
    }
}
