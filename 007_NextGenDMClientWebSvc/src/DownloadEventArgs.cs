/*
 * Carries the state of one package transfer to event handlers: the source URL, target folder and
 * file, the job, how far the transfer got, how long it took, and any message or exception. The
 * copy constructor lets a handler keep a snapshot while the sender goes on changing its own
 * instance.
 */
using System;
namespace NextGenDMClientWebSvc
{
    /**
     * @brief This class is used to send the download events to the caller!
     * 
     */
    public class DownloadEventArgs : EventArgs
    {

        /**
* @brief defualt constructor!
* 
* 
* @return none
*/
        public DownloadEventArgs()
        {
            FileName = DownloadUrl = TargetFolder = null;
            // -1 marks JobId and DownloadPercent as not yet set, so a real job id or a 0% progress
            // report can be told apart from a fresh instance.
            JobId = DownloadPercent = -1;
            DownloadCompleted = false;
            this.DownloadType = DownloadType.BITS;
            DownloadRetry = false;
        }

        /**
* @brief copy constructor!
* 
* 
* @return none
*/
        public DownloadEventArgs(DownloadEventArgs args)
        {
            // Copies every property one by one; Exception is a reference type, so both instances
            // point to the same exception object.
            FileName = args.FileName;
            DownloadUrl = args.DownloadUrl;
            JobId = args.JobId;
            TargetFolder = args.TargetFolder;
            DownloadPercent = args.DownloadPercent;
            DownloadCompleted = args.DownloadCompleted;
            DownloadTime = args.DownloadTime;
            Message = args.Message;
            this.DownloadType = args.DownloadType;
            DownloadRetry = args.DownloadRetry;
            Exception = args.Exception;
        }


        public string FileName { get; set; }

        public string DownloadUrl { get; set; }

        public long JobId { get; set; }

        public string TargetFolder { get; set; }

        public int DownloadPercent { get; set; }

        public Exception Exception { get; set; }

        public bool DownloadCompleted { get; set; }

        public TimeSpan DownloadTime { get; set; }

        public string Message { get; set; }

        public DownloadType DownloadType { get; set; }

        public bool DownloadRetry { get; set; }
    }

}
