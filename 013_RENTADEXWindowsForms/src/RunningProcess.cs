/*
 * Pairs a launched Process with the ApplicationStartInfo that started it. ApplicationController
 * keys RunningProcesses by the ID captured in the constructor, and ProcessID returns 0 if reading
 * the ID again throws.
 */
using System.Diagnostics;

namespace RENTADEX.Windows.Forms
{
    public class RunningProcess
    {
        public RunningProcess(ApplicationStartInfo applicationStartInfo, Process process)
        {
            zz_ProcessID = process.Id;
            Process = process;
            ApplicationStartInfo = applicationStartInfo;
        }

        public ApplicationStartInfo ApplicationStartInfo { get; set; }

		public Process Process { get; set; }

		public int ProcessID
		{
			get
			{
				try
				{
					if (zz_ProcessID == 0)
					{
						zz_ProcessID = Process.Id;
					}

					return zz_ProcessID;
				}
				catch
				{
					return 0;
				}
			}
		}

		private int zz_ProcessID;
    }
}
