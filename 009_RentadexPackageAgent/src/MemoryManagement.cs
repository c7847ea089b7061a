/*
 * Forces a full garbage collection and waits for finalizers. On NT-family Windows it then asks the
 * OS to trim the process working set.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    public class MemoryManagement
    {
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Process mainproc = Process.GetCurrentProcess();
                // Passing -1 for both sizes tells Windows to remove as many pages as possible from
                // the working set.
                SetProcessWorkingSetSize(mainproc.Handle, -1, -1);
            }
        }
    }
}
