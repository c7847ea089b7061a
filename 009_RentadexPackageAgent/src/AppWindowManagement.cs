/*
 * Minimizes the current process's main window through the Win32 ShowWindowAsync call.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Rentadex.PackageAgent
{
    public class AppWindowManagement
    {
        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(System.IntPtr hWnd, int nCmdShow);

        public static void MinimizeApp()
        {
            Process mainproc = Process.GetCurrentProcess();
            // 2 is SW_SHOWMINIMIZED. The async call posts the request without waiting on the
            // window's thread.
            ShowWindowAsync(mainproc.MainWindowHandle, 2);
        }
    }
}
