using System;
using System.IO;
using System.Runtime.InteropServices;

namespace LANNEVAN.ProxyUtility
{
	/// <summary>
	/// Starts a program from a service on the desktop of the user signed in at the console, as
	/// that user (so no elevation prompt is shown), and does not wait for it.
	/// </summary>
	internal static class ApplicationLoader
	{
		/// <summary>
		/// False when no user is signed in at the console or the program does not start. On
		/// success the caller owns the handles in procInfo.
		/// </summary>
		internal static bool StartProcessAndBypassUAC(string applicationName, string arguments, out SafeNativeMethods.PROCESS_INFORMATION procInfo)
		{
			procInfo = new SafeNativeMethods.PROCESS_INFORMATION();
			if (SafeNativeMethods.WTSQueryUserToken(SafeNativeMethods.WTSGetActiveConsoleSessionId(), out IntPtr userToken) == 0)
			{
				return false;
			}

			IntPtr primaryToken = IntPtr.Zero;
			try
			{
				SafeNativeMethods.SECURITY_ATTRIBUTES attributes = new SafeNativeMethods.SECURITY_ATTRIBUTES();
				attributes.Length = Marshal.SizeOf(attributes);
				if (!SafeNativeMethods.DuplicateTokenEx(userToken, SafeNativeMethods.TOKEN_ALL_ACCESS, ref attributes,
					(int)SafeNativeMethods.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, (int)SafeNativeMethods.TOKEN_TYPE.TokenPrimary, out primaryToken))
				{
					return false;
				}

				SafeNativeMethods.STARTUPINFO startInfo = new SafeNativeMethods.STARTUPINFO();
				startInfo.cb = Marshal.SizeOf(startInfo);
				startInfo.lpDesktop = @"winsta0\default";
				startInfo.dwFlags = SafeNativeMethods.STARTF_USESHOWWINDOW;
				startInfo.wShowWindow = SafeNativeMethods.SW_SHOW;
				return SafeNativeMethods.CreateProcessAsUser(primaryToken, applicationName, "\"" + applicationName + "\" " + arguments, ref attributes, ref attributes,
					false, 0, IntPtr.Zero, Path.GetDirectoryName(applicationName), ref startInfo, out procInfo);
			}
			finally
			{
				SafeNativeMethods.CloseHandle(userToken);
				if (primaryToken != IntPtr.Zero)
				{
					SafeNativeMethods.CloseHandle(primaryToken);
				}
			}
		}
	}
}
