using System;
using BitsDownloadMgr.Interop;

namespace NextGenDMClientWebSvc.BitsClasses
{
    /// <summary>
    /// Holds the shared CopyManager, which can be replaced while it is in use.
    /// </summary>
    static public class BitsUtility
    {
        private static CopyManager _copyManager = new CopyManager();

        public static CopyManager CopyManager => _copyManager;

        public static void Reconnect() 
        {
            try
            {
             // it's possible that this method can be triggered during a BITS download, which may result in the 
             // existing DownloadHelper instance to fail
                var newCopyManager = new CopyManager();
                _copyManager.Dispose();

                // The existing manager is kept when construction fails, and the exception is only logged.
                _copyManager = newCopyManager;
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError(ex.ToString());
            }
        }
    }
}
