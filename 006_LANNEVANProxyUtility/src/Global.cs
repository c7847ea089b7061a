using System;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LANNEVAN.Logger;

namespace LANNEVAN.ProxyUtility
{
	/// <summary>
	/// What the proxy utility uses of the web service's Global, which this assembly cannot
	/// reference: its logger and its check of a program before the program is started (also the
	/// installer's check of a downloaded update).
	/// </summary>
	internal static class Global
	{
		private const string Publisher = "Northwind Diagnostic Tools Corp.";

		internal static EventLogger EventLogger => new EventLogger();

		/// <summary>
		/// Item1 is true only when the path contains an entry of the comma-separated
		/// "AuthorizeExecutable" setting, the file's signature matches its contents, its signing
		/// certificate chain builds with online revocation checks, and the first part of the
		/// certificate's subject names the publisher. Item2 holds the message to show.
		/// </summary>
		internal static Tuple<bool, string> VerifyCertificate(string fileName)
		{
			string authorized = ConfigurationManager.AppSettings["AuthorizeExecutable"];
			if (authorized == null || !authorized.Split(',').Any(fileName.Contains))
			{
				return Tuple.Create(false, $"{fileName} could not be verified. Kindly contact Tech support for further assistance.");
			}

			try
			{
				if (!IsFileSignatureValid(fileName))
				{
					return Tuple.Create(false, $"Signature of {fileName} could not be verified. Kindly contact Tech support for further assistance.");
				}

				X509Certificate2 certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName));
				X509Chain chain = new X509Chain();
				chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
				chain.ChainPolicy.UrlRetrievalTimeout = TimeSpan.FromMinutes(1);
				if (chain.Build(certificate) && certificate.SubjectName.Name.Split(',')[0].Contains(Publisher))
				{
					return Tuple.Create(true, "Valid Certificate.");
				}

				return Tuple.Create(false, $"Publisher of {fileName} could not be verified. Kindly contact Tech support for further assistance.");
			}
			catch (CryptographicException)
			{
				return Tuple.Create(false, $"{fileName} is digitally unsigned. Kindly contact Tech support for further assistance.");
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct WinTrustFileInfo
		{
			public uint cbStruct;
			public string pcwszFilePath;
			public IntPtr hFile;
			public IntPtr pgKnownSubject;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct WinTrustData
		{
			public uint cbStruct;
			public IntPtr pPolicyCallbackData;
			public IntPtr pSIPClientData;
			public uint dwUIChoice;
			public uint fdwRevocationChecks;
			public uint dwUnionChoice;
			public IntPtr pFile;
			public uint dwStateAction;
			public IntPtr hWVTStateData;
			public IntPtr pwszURLReference;
			public uint dwProvFlags;
			public uint dwUIContext;
		}

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
		private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WinTrustData pWVTData);

		/// <summary>
		/// Checks the file's Authenticode signature against its current contents, without UI
		/// (WINTRUST_ACTION_GENERIC_VERIFY_V2).
		/// </summary>
		private static bool IsFileSignatureValid(string fileName)
		{
			Guid action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
			WinTrustFileInfo fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = fileName };
			IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			try
			{
				Marshal.StructureToPtr(fileInfo, pFile, false);
				WinTrustData data = new WinTrustData { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
				return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
			}
			finally
			{
				Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
				Marshal.FreeHGlobal(pFile);
			}
		}
	}
}
