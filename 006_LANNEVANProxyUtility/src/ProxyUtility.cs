/*
 * Finds the HTTP proxy that outbound requests should use and tests it, returning a ProxyData that
 * carries the URL, the proxy, client certificates and the collected diagnostic text. Most public
 * entry points first check connectivity, then read the system proxy, attach credentials from
 * Credential Manager and test it with a real GET; GetWebProxy instead resolves the IE and WinHTTP
 * proxy list through P/Invoke and tries each address. Web failures are classified by
 * ProcessWebException, and a 400, 403 or 404 in the collected text is taken to mean the request
 * got through the proxy. Successful lookups are cached per host in a static dictionary and
 * rechecked by a live call before reuse. Some failures launch a separate proxy application.
 * GetProxySetUp changes process-wide ServicePointManager settings, so it runs before any request.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using LANNEVAN.Logger;
using NETWORKLIST;
using AdysTech.CredentialManager;
using Microsoft.Win32;
using Rentadex.PackageEngine;

namespace LANNEVAN.ProxyUtility
{
	public static class ProxyUtility
	{
		/// <summary>
		/// Installed as the process-wide certificate callback. A server certificate is accepted
		/// only when the SSL policy reports no errors, so a name mismatch or an untrusted chain
		/// makes the request fail with a WebException.
		/// </summary>
		public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyError)
		{
			return sslPolicyError == SslPolicyErrors.None;
		}

		/// <summary>
		/// For redirect checks and web exceptions
		/// </summary>
		public enum CallFlag
		{
			/// <summary>
			/// CallAlways lets TestProxy launch the proxy app on any qualifying failure.
			/// CallOnceADay launches it only when DidWeCheckAlready finds no cancellation within
			/// the last day. CallNever never launches it.
			/// </summary>
			CallAlways,
			CallOnceADay,
			CallNever,
		}

		/// <summary>
		/// Main entry point. When offline, it returns a ProxyData built from the empty message
		/// buffer. Otherwise it delegates to CheckForReuse and ignores whether a cached entry was
		/// reused. The ProxyTesting app setting can override the debug argument.
		/// </summary>
		public static ProxyData GetProxy(string url, CallFlag flag = CallFlag.CallOnceADay, bool debug = true)
		{
			ProxyData result;
			// This must run first. It sets TLS 1.2, installs the certificate callback and may
			// replace debug from configuration.
			StringBuilder msg = GetProxySetUp(ref debug);

			if (!IsConnectedToInternet())
			{
				result = new ProxyData(msg, ProxyData.IsSystemAccount, true, "");
			}
			else
			{
				_ = CheckForReuse(url, flag, msg, out result, debug);
			}

			return result;
		}

		/// <summary>
		/// Returns true only when a cached ProxyData for the URL's host still passes QuickTest. A
		/// cached entry that fails is evicted and a fresh lookup is done. Only successful fresh
		/// results are cached, so two URLs on the same host share one entry, while a failed lookup
		/// is repeated on the next call. An unparseable url throws from the Uri constructor.
		/// </summary>
		private static bool CheckForReuse(string url, CallFlag flag, StringBuilder msg, out ProxyData result, bool debug)
		{
			Uri uri = new Uri(url);
			string testingHost = uri.Host;
			if (_memory.ContainsKey(testingHost))
			{
				result = _memory[testingHost];
				if (QuickTest(result, debug))
				{
					return true;
				}

				_memory.Remove(testingHost);
			}

			// The starting result is null. TestProxy assigns it on every path, and the
			// system-account branch builds its own.
			result = DoGetSystemWebProxy(url, msg, null, flag, debug);
			if (result.Success)
			{
				// This Add cannot collide with an existing key, because a stale entry for this
				// host was removed above.
				_memory.Add(testingHost, result);
			}

			return false;
		}

		/// <summary>
		/// Re-requests the cached URL through the cached proxy and certificates, using a throwaway
		/// message buffer. Success comes from MakeWebCall's result. After a WebException that
		/// ProcessWebException marks as needing attention, success instead depends on finding 400,
		/// 403 or 404 in its text. Non-HTTP requests and any other exception give false.
		/// </summary>
		private static bool QuickTest(ProxyData proxy, bool debug)
		{
			bool success = false;
			WebRequest request = WebRequest.Create(proxy.URL);
			if (request.GetType() == typeof(HttpWebRequest))
			{
				try
				{
					StringBuilder tempMsg = new StringBuilder();
					_ = MakeWebCall(proxy.URL, proxy.Proxy, proxy.Certificates, tempMsg, out ProxyData tempResult, request, debug);
					success = tempResult.Success;
				}
				catch (WebException e)
				{
					StringBuilder msg = new StringBuilder();
					if (ProcessWebException(msg, e, debug))
					{
						success = GotThruProxy(msg);
					}
				}
				catch (Exception)
				{
				}
			}

			return success;
		}

		/// <summary>
		/// The whole buffer passed in is searched, so text appended by earlier attempts in the same
		/// buffer also counts toward a match.
		/// </summary>
		private static bool GotThruProxy(StringBuilder msg)
		{
			// Matches "(400)", "(403)" or "(404)" in the collected message text, as in the
			// "(403) Forbidden" status text of a web exception message.
			Regex valid = new Regex(@"\(40[034]\)");
			return valid.IsMatch(msg.ToString());
		}

		/// <summary>
		/// Changes process-wide ServicePointManager state, TLS 1.2 only and
		/// ValidateServerCertificate as the callback, which affects every later request in the
		/// process. A ProxyTesting app setting that parses as a bool replaces the caller's debug
		/// flag: "false" turns detailed logging off even if true was passed. A missing, blank or
		/// unparseable setting, or any configuration error, leaves the flag unchanged. Returns a
		/// new, empty message buffer.
		/// </summary>
		private static StringBuilder GetProxySetUp(ref bool debugLogging)
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.ServerCertificateValidationCallback = ProxyUtility.ValidateServerCertificate;
			try
			{
				string setting = ConfigurationManager.AppSettings["ProxyTesting"];
				if (!string.IsNullOrWhiteSpace(setting) && bool.TryParse(setting, out bool result))
				{
					debugLogging = result;
				}
			}
			catch (Exception)
			{
			}

			return new StringBuilder();
		}

		/// <summary>
		/// Returns the system proxy and the current user's certificates without sending a test
		/// request or looking up credentials. The third ProxyData argument is true when the proxy
		/// resolved for the URL differs from the URL text itself. WebProxy.GetProxy returns the
		/// destination unchanged for bypassed addresses.
		/// </summary>
		public static ProxyData GetRawProxy(string url, bool debug = false)
		{
			ProxyData result;
			StringBuilder msg = GetProxySetUp(ref debug);

			if (!IsConnectedToInternet())
			{
				result = new ProxyData(msg, ProxyData.IsSystemAccount, true, "");
			}
			else
			{
				// Impersonation starts only under the system account, but ImpersonateUserEnd and
				// Dispose run in either case.
				Impersonator imp = new Impersonator();
				if (ProxyData.IsSystemAccount)
				{
					imp.ImpersonateLoggedOnUserStart();
				}

				// These reads happen while impersonating, so under the system account they come
				// from the logged-on user's settings. The parameterless X509Store opens the
				// current user's personal store.
				IWebProxy proxy = WebRequest.GetSystemWebProxy();
				X509Store store = new X509Store();
				store.Open(OpenFlags.ReadOnly);
				X509Certificate2Collection certificateCollection = store.Certificates;
				store.Close();

				imp.ImpersonateUserEnd();
				imp.Dispose();

				Uri proxyUri = proxy.GetProxy(new Uri(url));
				result = new ProxyData(url, ProxyData.IsSystemAccount, proxyUri.ToString() != url, proxy, certificateCollection, msg);
			}

			return result;
		}

		/// <summary>
		/// Installer variant. It tests the system proxy once with stored credentials. When silent
		/// is false, it may run the proxy app, wait for it to exit and test again.
		/// </summary>
		public static ProxyData GetInstallerProxy(string url, bool silent, bool debug = false)
		{
			ProxyData result;
			StringBuilder msg = GetProxySetUp(ref debug);

			if (!IsConnectedToInternet())
			{
				result = new ProxyData(msg, ProxyData.IsSystemAccount, true, "");
			}
			else
			{
				result = DoInstallerProxy(url, msg, null, silent, debug);
			}

			return result;
		}

		/// <summary>
		/// Tests one explicit proxy address with the given credential through TestProxy with
		/// CallNever, so the proxy app is never launched. Returns whether the request succeeded or
		/// reached the proxy, and puts the collected text in messages. It skips the connectivity
		/// check and the ProxyTesting setting. An address the WebProxy constructor cannot parse
		/// throws before any request is made.
		/// </summary>
		public static bool TestProxyCredential(string url, string proxyAddress, NetworkCredential loginToTest, out string messages, bool debug = false)
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.ServerCertificateValidationCallback = ProxyUtility.ValidateServerCertificate;
			StringBuilder msg = new StringBuilder();
			WebProxy proxy = new WebProxy(proxyAddress) { Credentials = loginToTest };
			X509Store store = new X509Store();
			store.Open(OpenFlags.ReadOnly);

			// This is only a starting value: TestProxy replaces it on every path, and its Message
			// becomes the returned text.
			ProxyData result = new ProxyData(msg, WindowsIdentity.GetCurrent().IsSystem, false, "");
			bool validProxy = TestProxy(url, proxy, store.Certificates, msg, ref result, CallFlag.CallNever, debug);
			store.Close();
			messages = result.Message;
			return validProxy;
		}

		/// <summary>
		/// Used by GetProxy, GetRawProxy, GetInstallerProxy and GetWebProxy to return before any
		/// web call when the machine is offline.
		/// </summary>
		public static bool IsConnectedToInternet()
		{
			// Network List Manager is created by its class. Only a flag for internet
			// connectivity over IPv4 or IPv6 counts as connected, so local-only or subnet-only
			// connectivity returns false.
			INetworkListManager nlm = new NetworkListManager();
			NLM_CONNECTIVITY ret = nlm.GetConnectivity();

			// No connectivity at all
			if (ret == NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED)
			{
				return false;
			}
			// Internet connectivity via IPv4
			if ((ret & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET) != 0)
			{
				return true;
			}
			// Internet connectivity via IPv6
			if ((ret & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET) != 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Re-checks an existing ProxyData with one GET using its proxy and certificates. Returns
		/// true on any response without an exception, or on a WebException that needs attention and
		/// whose text contains 400, 403 or 404. Any other exception appends its full
		/// inner-exception chain to messages and gives false. It does not set the certificate
		/// callback, so whatever callback an earlier entry point installed applies.
		/// </summary>
		public static bool ValidateProxyInformation(ProxyData data, out StringBuilder messages, bool debug = false)
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			bool result = false;
			StringBuilder msg = new StringBuilder();

			WebRequest request = WebRequest.Create(data.URL);
			if (request.GetType() == typeof(HttpWebRequest))
			{
				try
				{
					request.Method = "GET";
					request.Proxy = data.Proxy;
					((HttpWebRequest)request).ClientCertificates = data.Certificates;
					WebResponse response = request.GetResponse();
					if (response.GetType() == typeof(HttpWebResponse) && ((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
					{
						response.Close();
					}

					if (debug)
					{
						msg.AppendLine("success with given proxy object");
					}

					// Any response that arrives without an exception counts as success, whatever
					// its status code.
					result = true;
				}
				catch (WebException e)
				{
					if (ProcessWebException(msg, e, debug))
					{
						result = GotThruProxy(msg);
					}
				}
				catch (Exception e)
				{
					do
					{
						msg.AppendLine(e.Message);
						if (debug)
						{
							msg.AppendLine(e.GetType().FullName);
							msg.AppendLine(e.StackTrace);
						}

						e = e.InnerException;
					} while (e != null);
				}
			}

			messages = msg;
			return result;
		}

		/// <summary>
		/// Resolves the proxy through WinHTTP instead of the .NET system proxy, logging the current
		/// identity first. The certificate callback is not set here, so the process keeps whatever
		/// was installed before. DoWebProxy assigns result on all its paths, replacing the initial
		/// null.
		/// </summary>
		public static ProxyData GetWebProxy(string url)
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ProxyData result = null;
			StringBuilder msg = new StringBuilder();
			msg.AppendLine("Current User:" + WindowsIdentity.GetCurrent().Name);
			msg.AppendLine($"IsSystem:{WindowsIdentity.GetCurrent().IsSystem}");

			if (!IsConnectedToInternet())
			{
				msg.AppendLine("Not connected to network!");
				result = new ProxyData(msg, ProxyData.IsSystemAccount, true, "");
				return result;
			}

			result = DoWebProxy(url, msg, ref result);

			return result;
		}

		private const int WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0;
		private const int WINHTTP_AUTOPROXY_CONFIG_URL = 2;
		private const int WINHTTP_AUTO_DETECT_TYPE_DHCP = 1;
		private const int WINHTTP_AUTO_DETECT_TYPE_DNS_A = 2;
		/// <summary>
		/// WinHTTP error codes start at this base, and WinHttpError members are offsets from it;
		/// for example, ErrorWinHttpTimeout is 12002.
		/// </summary>
		private const int WinHttpErrorBase = 12000;
		private static readonly string WINHTTP_NO_PROXY_NAME = null;
		private static readonly string WINHTTP_NO_PROXY_BYPASS = null;

		/// <summary>
		/// Prepended to bare host:port entries to form proxy URIs, and stripped from IE settings
		/// after they are upper-cased, which is why it is written in upper case.
		/// </summary>
		private const string ProxyPrefix = "HTTP://";
		public const string ProxyAppName = "LANTARIAProxy.exe";

		/// <summary>
		/// Holds the date of the most recent web exception handled by ProcessWebException, in
		/// yyyy/MM/dd form.
		/// </summary>
		private static string _lastFailure = string.Empty;

		/// <summary>
		/// Per-host cache of successful ProxyData, keyed by Uri.Host and shared by all callers for
		/// the life of the process.
		/// </summary>
		private static Dictionary<string, ProxyData> _memory = new Dictionary<string, ProxyData>();

		/// <summary>
		/// Field order and Unicode string marshalling must match the native WinHTTP current-user
		/// proxy configuration struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WinhttpCurrentUserIeProxyConfig
		{
			public bool AutoDetect;
			public string AutoConfigUrl;
			public string Proxy;
			public string ProxyBypass;
		}

		private enum WinHttpError
		{
			ErrorWinHttpOutOfHandles = (WinHttpErrorBase + 1),
			ErrorWinHttpTimeout = (WinHttpErrorBase + 2),
			ErrorWinHttpInternalError = (WinHttpErrorBase + 4),
			ErrorWinHttpInvalidUrl = (WinHttpErrorBase + 5),
			ErrorWinHttpNameNotResolved = (WinHttpErrorBase + 7),
			ErrorWinHttpInvalidOption = (WinHttpErrorBase + 9),
			ErrorWinHttpOptionNotSettable = (WinHttpErrorBase + 11),
			ErrorWinHttpShutdown = (WinHttpErrorBase + 12),
			ErrorWinHttpLoginFailure = (WinHttpErrorBase + 15),
			ErrorWinHttpOperationCancelled = (WinHttpErrorBase + 17),
			ErrorWinHttpIncorrectHandleType = (WinHttpErrorBase + 18),
			ErrorWinHttpIncorrectHandleState = (WinHttpErrorBase + 19),
			ErrorWinHttpCannotConnect = (WinHttpErrorBase + 29),
			ErrorWinHttpConnectionError = (WinHttpErrorBase + 30),
			ErrorWinHttpResendRequest = (WinHttpErrorBase + 32),
			ErrorWinHttpClientAuthCertNeeded = (WinHttpErrorBase + 44),
			ErrorWinHttpCannotCallBeforeOpen = (WinHttpErrorBase + 100),
			ErrorWinHttpCannotCallBeforeSend = (WinHttpErrorBase + 101),
			ErrorWinHttpCannotCallAfterSend = (WinHttpErrorBase + 102),
			ErrorWinHttpCannotCallAfterOpen = (WinHttpErrorBase + 103),
		}

		/// <summary>
		/// Passed by reference to WinHttpGetProxyForUrl, so field order and sizes must match the
		/// native auto-proxy options struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WINHTTP_AUTOPROXY_OPTIONS
		{
			[MarshalAs(UnmanagedType.U4)]
			public uint dwFlags;
			[MarshalAs(UnmanagedType.U4)]
			public uint dwAutoDetectFlags;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszAutoConfigUrl;
			public string lpvReserved;
			[MarshalAs(UnmanagedType.U4)]
			public uint dwReserved;
			public bool fAutoLogonIfChallenged;
		}

		/// <summary>
		/// Filled by WinHttpGetProxyForUrl. lpszProxy may hold several addresses separated by
		/// semicolons, which DoWebProxy splits.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WINHTTP_PROXY_INFO
		{
			[MarshalAs(UnmanagedType.U4)]
			public uint dwAccessType;
			public string lpszProxy;
			public string lpszProxyBypass;
		}

		#region interop functions

		/// <summary>
		/// Fills the struct with the current user's auto-detect flag, PAC URL, static proxy list
		/// and bypass list.
		/// </summary>
		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern bool WinHttpGetIEProxyConfigForCurrentUser(
			ref WinhttpCurrentUserIeProxyConfig pProxyConfig);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern IntPtr WinHttpOpen(
			string pszAgentW,
			int dwAccessType,
			string psxProxyW,
			string pszProxyBypassW,
			int dwFlags);

		/// <summary>
		/// Evaluates the PAC script for one URL inside an open WinHTTP session and fills the proxy
		/// info.
		/// </summary>
		[DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool WinHttpGetProxyForUrl(
			IntPtr hSession,
			string lpcwszUrl,
			ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions,
			ref WINHTTP_PROXY_INFO pProxyInfo);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern bool WinHttpCloseHandle(IntPtr hSession);

		[DllImport("Kernel32.dll", SetLastError = true)]
		private static extern uint GetLastError();

		/// <summary>
		/// Reports WinINet connection flags, which the INTERNET_ constants below decode.
		/// </summary>
		[DllImport("wininet.dll")]
		private static extern bool InternetGetConnectedState(out uint Description, Int32 ReservedValue);


		/// <summary>
		/// Used with the allocate-buffer flag, so the system allocates lpBuffer and the return
		/// value is its length in characters.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern uint FormatMessage(uint dwFlags, IntPtr lpSource,
			uint dwMessageId, uint dwLanguageId, ref IntPtr lpBuffer, uint nSize,
			IntPtr Arguments);

		#endregion

		#region connectionstate flags
		/// <summary>
		/// Bit flags from InternetGetConnectedState. FormatGetInternetConnectionStateMessage turns
		/// each set bit into one line.
		/// </summary>
		private const uint INTERNET_CONNECTION_MODEM = 0x1;
		private const uint INTERNET_CONNECTION_LAN = 0x2;
		private const uint INTERNET_CONNECTION_PROXY = 0x4;
		private const uint INTERNET_CONNECTION_MODEM_BUSY = 0x8;
		private const uint INTERNET_RAS_INSTALLED = 0x10;
		private const uint INTERNET_CONNECTION_OFFLINE = 0x20;
		private const uint INTERNET_CONNECTION_CONFIGURED = 0x40;
		#endregion

		/// <summary>
		/// Reads the system proxy and the current user's certificates, impersonating the logged-on
		/// user under the system account. In that case it returns at once, without credentials or a
		/// test request. Otherwise it attaches stored credentials and runs TestProxy, whose ref
		/// result becomes the return value. Whether GetCredentials succeeded is only logged.
		/// </summary>
		private static ProxyData DoGetSystemWebProxy(string url, StringBuilder msg, ProxyData result, CallFlag flag = CallFlag.CallOnceADay, bool debug = true)
		{
			Impersonator imp = new Impersonator();

			if (ProxyData.IsSystemAccount)
			{
				imp.ImpersonateLoggedOnUserStart();
			}

			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			X509Store store = new X509Store();
			store.Open(OpenFlags.ReadOnly);
			X509Certificate2Collection certificateCollection = store.Certificates;
			store.Close();

			// Impersonation must end before returning, which is why both branches call
			// ImpersonateUserEnd and Dispose.
			if (ProxyData.IsSystemAccount)
			{
				imp.ImpersonateUserEnd();
				imp.Dispose();
				return new ProxyData(url, ProxyData.IsSystemAccount, false, proxy, certificateCollection, msg);
			}

			imp.ImpersonateUserEnd();
			imp.Dispose();

			bool gotCredentials = GetCredentials(url, msg, ref proxy, debug);
			msg.AppendLine($"GetCredentials: {gotCredentials}");
			TestProxy(url, proxy, certificateCollection, msg, ref result, flag, debug);

			return result;
		}

		private static ProxyData DoInstallerProxy(string url, StringBuilder msg, ProxyData result, bool silent, bool debug)
		{
			Impersonator imp = new Impersonator();

			if (ProxyData.IsSystemAccount)
			{
				imp.ImpersonateLoggedOnUserStart();
			}

			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			X509Store store = new X509Store();
			store.Open(OpenFlags.ReadOnly);
			X509Certificate2Collection certificateCollection = store.Certificates;
			store.Close();

			imp.ImpersonateUserEnd();
			imp.Dispose();

			TestInstallerProxy(url, proxy, certificateCollection, msg, ref result, silent, debug);

			return result;
		}

		private static ProxyData DoWebProxy(string url, StringBuilder msg, ref ProxyData result)
		{
			try
			{
				#region get proxy settings

				// Figure out which proxy IE is configured to use
				WinhttpCurrentUserIeProxyConfig ieProxyConfig = new WinhttpCurrentUserIeProxyConfig();
				WINHTTP_PROXY_INFO proxyInfo = new WINHTTP_PROXY_INFO();

				if (WinHttpGetIEProxyConfigForCurrentUser(ref ieProxyConfig) == false)
				{
					WinHttpError lastError = (WinHttpError)GetLastError();
					return new ProxyData("Get IE proxy for current user failed: " + Enum.GetName(typeof(WinHttpError), lastError), ProxyData.IsSystemAccount, true, url, false);
				}

				if (!string.IsNullOrWhiteSpace(ieProxyConfig.AutoConfigUrl))
				{
					// The session exists only to evaluate the PAC URL below.
					IntPtr hSession = WinHttpOpen(string.Empty, WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, WINHTTP_NO_PROXY_NAME, WINHTTP_NO_PROXY_BYPASS, 0);
					if (hSession == IntPtr.Zero)
					{
						WinHttpError lastError = (WinHttpError)GetLastError();
						return new ProxyData("Open HTTP call failed: " + Enum.GetName(typeof(WinHttpError), lastError), ProxyData.IsSystemAccount, true, url, false);
					}

					// dwFlags selects PAC-URL mode. fAutoLogonIfChallenged lets WinHTTP send the
					// user's credentials if fetching the PAC file asks for them.
					WINHTTP_AUTOPROXY_OPTIONS autoProxyOptions = new WINHTTP_AUTOPROXY_OPTIONS
					{
						dwFlags = WINHTTP_AUTOPROXY_CONFIG_URL,
						dwAutoDetectFlags = WINHTTP_AUTO_DETECT_TYPE_DHCP | WINHTTP_AUTO_DETECT_TYPE_DNS_A,
						lpszAutoConfigUrl = ieProxyConfig.AutoConfigUrl,
						fAutoLogonIfChallenged = true,
					};

					if (WinHttpGetProxyForUrl(hSession, url, ref autoProxyOptions, ref proxyInfo) == false)
					{
						WinHttpError lastError = (WinHttpError)GetLastError();
						return new ProxyData("Get proxy for URL failed: " + Enum.GetName(typeof(WinHttpError), lastError), ProxyData.IsSystemAccount, true, url, false);
					}

					WinHttpCloseHandle(hSession);
				}

				if (!string.IsNullOrWhiteSpace(ieProxyConfig.Proxy))
				{
					if (string.IsNullOrWhiteSpace(proxyInfo.lpszProxy))
					{
						// IE settings may include the scheme, so it is removed after upper-casing;
						// otherwise ProxyPrefix would be prefixed twice later.
						proxyInfo.lpszProxy = ieProxyConfig.Proxy.ToUpperInvariant().Replace(ProxyPrefix, "");
					}
					else
					{
						proxyInfo.lpszProxy += $";{ieProxyConfig.Proxy.ToUpperInvariant().Replace(ProxyPrefix, "")}";
					}
				}
				#endregion

				X509Store store = new X509Store();
				store.Open(OpenFlags.ReadOnly);
				// An empty list still splits into one empty entry, which is tested with a null
				// Address and so goes direct without a proxy.
				foreach (string proxyAddress in (proxyInfo.lpszProxy ?? string.Empty).Split(';'))
				{
					// Each call replaces result, so after the loop it holds the first passing
					// address's outcome, or the last address's outcome if none passed.
					bool isValid = TestProxy(url, new WebProxy()
					{
						Address = string.IsNullOrWhiteSpace(proxyAddress) ? null : new Uri(ProxyPrefix + proxyAddress),
						Credentials = CredentialCache.DefaultNetworkCredentials
					}, store.Certificates, msg, ref result, CallFlag.CallAlways);
					if (isValid)
					{
						break;
					}

					msg.AppendLine("Failed to create httpWebRequest for " + url + " to test proxy " + proxyAddress);
				}
				store.Close();
			}
			catch (WebException e)
			{
				// The failure text is collected with debug detail forced on and returned as a
				// failed ProxyData.
				ProcessWebException(msg, e, true);

				result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, true, url, false);
			}
			catch (Exception e)
			{
				do
				{
					msg.AppendLine(e.Message + Environment.NewLine + e.StackTrace);
					e = e.InnerException;
				} while (e != null);

				result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, true, url, false);
			}

			return result;
		}

		/// <summary>
		/// Makes up to six GET attempts through the proxy. A response without an exception returns
		/// true at once, with result taken from MakeWebCall. On a WebException that needs
		/// attention, has no 400, 403 or 404, and is allowed by flag, attempts 0 to 4 wait five
		/// seconds and retry, and attempt 5 launches the proxy app. Every other WebException path
		/// stops and returns whether the proxy was passed. Other exceptions are logged and retried
		/// immediately.
		/// </summary>
		private static bool TestProxy(string url, IWebProxy proxy, X509Certificate2Collection certificateCollection, StringBuilder msg, ref ProxyData result, CallFlag flag = CallFlag.CallOnceADay, bool debug = true)
		{
			for (int attemptNumber = 0; attemptNumber < 6; attemptNumber++)
			{
				WebResponse response = null;
				WebRequest request = WebRequest.Create(url);
				msg.AppendLine($"request: {request}:: url:" + url);
				// For a non-HTTP URL no attempt runs, and all six iterations fall through to the
				// failed result at the end.
				if (request.GetType() == typeof(HttpWebRequest))
				{
					try
					{
						msg.AppendLine($"proxy.Credentials: {proxy.Credentials}");
						response = MakeWebCall(url, proxy, certificateCollection, msg, out result, request, debug);
						return true;
					}
					catch (WebException e)
					{
						if (debug)
						{
							msg.AppendLine("Web Exception " + e.Message + ", flag = " + Enum.GetName(typeof(CallFlag), flag));
						}

						bool needsAttention = ProcessWebException(msg, e, debug);
						bool passes = GotThruProxy(msg);

						// DidWeCheckAlready is consulted only for CallOnceADay. CallNever never
						// opens the app.
						if (needsAttention && !passes && (flag == CallFlag.CallAlways || (flag == CallFlag.CallOnceADay && !DidWeCheckAlready(ref msg, debug))))
						{
							if (debug)
							{
								msg.AppendLine("should be opening proxy app");
							}

							// wait to allow the web call to complete, otherwise it can be killed before any details are logged
							if (attemptNumber == 5)
							{
								OpenProxyApp(url, ref msg, debug);
							}
							else
							{
								System.Threading.Thread.Sleep(5000);
								continue;
							}
						}
						else if (debug)
						{
							// This logged value comes from a second registry read, made only for
							// this line.
							msg.AppendLine($"DID NOT call proxy app: {(flag == CallFlag.CallOnceADay && !DidWeCheckAlready(ref msg, debug))}");
						}

						// A 400, 403 or 404 still yields a usable ProxyData carrying the proxy.
						// Otherwise the text-only constructor records a failure.
						if (passes)
						{
							result = new ProxyData(url, ProxyData.IsSystemAccount, needsAttention, proxy, certificateCollection, msg);
						}
						else
						{
							result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, false, url, needsAttention);
						}
						return passes;
					}
					catch (Exception e)
					{
						do
						{
							msg.AppendLine(e.Message);
							if (debug)
							{
								msg.AppendLine(e.GetType().FullName);
								msg.AppendLine(e.StackTrace);
							}

							e = e.InnerException;
						} while (e != null);

						continue;
					}
					finally
					{
						response?.Close();
						// Runs for every attempt, including the return paths, so the same growing
						// text is written as a warning repeatedly.
						LogWarning(msg.ToString());
					}
				}
			}

			// out of attempts
			result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, false, url, false);
			return false;
		}

		/// <summary>
		/// Makes a single attempt with stored credentials. On a WebException that needs attention,
		/// has no 400, 403 or 404, and silent is false, it runs the proxy app from this assembly's
		/// folder, waits for it to exit, and retests once with silent set to true. The app is
		/// therefore started at most once per call. A passing retest returns true; otherwise the
		/// first attempt's passes value decides the outcome.
		/// </summary>
		private static bool TestInstallerProxy(string url, IWebProxy proxy, X509Certificate2Collection certificateCollection, StringBuilder msg, ref ProxyData result, bool silent, bool debug)
		{
			GetCredentials(url, msg, ref proxy, debug);
			WebResponse response = null;
			WebRequest request = WebRequest.Create(url);
			if (request.GetType() == typeof(HttpWebRequest))
			{
				try
				{
					response = MakeWebCall(url, proxy, certificateCollection, msg, out result, request, debug);
					return true;
				}
				catch (WebException e)
				{
					bool needsAttention = ProcessWebException(msg, e, debug);
					bool passes = GotThruProxy(msg);

					if (needsAttention && !passes && !silent)
					{
						// The URL is the app's only argument, and WaitForExit blocks this thread
						// until the app closes.
						ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ProxyAppName), url);
						Process p = new Process
						{
							StartInfo = start
						};

						p.Start();
						p.WaitForExit();
						p.Dispose();

						if (TestInstallerProxy(url, proxy, certificateCollection, msg, ref result, true, debug))
						{
							// return true instead of passes, because after running the proxy app we get a chance to fix if something is busted
							return true;
						}
					}

					if (passes)
					{
						result = new ProxyData(url, ProxyData.IsSystemAccount, needsAttention, proxy, certificateCollection, msg);
					}
					else
					{
						result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, false, url, needsAttention);
					}
					return passes;
				}
				catch (Exception e)
				{
					do
					{
						msg.AppendLine(e.Message);
						if (debug)
						{
							msg.AppendLine(e.GetType().FullName);
							msg.AppendLine(e.StackTrace);
						}

						e = e.InnerException;
					} while (e != null);
				}
				finally
				{
					response?.Close();
					LogWarning(msg.ToString());
				}
			}

			result = new ProxyData(msg.ToString(), ProxyData.IsSystemAccount, false, url, false);
			return false;
		}

		/// <summary>
		/// Performs the GET. Any failure surfaces as an exception from GetResponse, so callers tell
		/// outcomes apart by catching. The third ProxyData argument is true when the proxy resolves
		/// the URL to a different address. The returned response is already closed when it was a
		/// 200 OK.
		/// </summary>
		private static WebResponse MakeWebCall(string url, IWebProxy proxy, X509Certificate2Collection certificateCollection, StringBuilder msg, out ProxyData result, WebRequest request, bool debug)
		{
			request.Method = "GET";
			request.Proxy = proxy;
			// Resolved before the request so the result can record whether this URL goes through
			// the proxy.
			Uri proxyUri = proxy.GetProxy(new Uri(url));
			// Assign the certificate collection to the property System.Net.HttpWebRequest.ClientCertificates
			((HttpWebRequest)request).ClientCertificates = certificateCollection;
			WebResponse response = request.GetResponse();

			if (response.GetType() == typeof(HttpWebResponse) && ((HttpWebResponse)response).StatusCode == HttpStatusCode.OK)
			{
				response.Close();
			}

			result = new ProxyData(url, ProxyData.IsSystemAccount, proxyUri.ToString() != url, request.Proxy, certificateCollection, msg);

			return response;
		}

		//called many times, perform these static calls in a central location
		private static bool ProcessWebException(StringBuilder msg, WebException e, bool debug)
		{
			bool needsAttention = false;
			switch (e.Status)
			{
				case WebExceptionStatus.ConnectFailure:
				case WebExceptionStatus.SendFailure:
				case WebExceptionStatus.ProtocolError:
				case WebExceptionStatus.ProxyNameResolutionFailure:
					if (debug)
					{
						msg.AppendLine(e.Status.ToString());
					}

					msg.AppendLine(e.Message);
					needsAttention = true;
					break;
				case WebExceptionStatus.NameResolutionFailure:
				case WebExceptionStatus.SecureChannelFailure:
					if (debug)
					{
						msg.AppendLine(e.Status.ToString());
					}

					msg.AppendLine(e.Message);
					break;
				default:
					msg.AppendLine(e.Message);
					if (debug)
					{
						msg.AppendLine(e.Status.ToString());
						msg.AppendLine(e.StackTrace);
					}
					break;
			}

			// ErrorDate is parsed back from this string, so the time of day is dropped.
			string today = DateTime.Now.ToString("yyyy/MM/dd");
			_lastFailure = today;
			try
			{
				EventLogger logger = new EventLogger();
				LogMessage lm = new LogMessage
				{
					DllName = Assembly.GetEntryAssembly()?.GetName().Name,
					Message = e.Message,
					CallStack = e.ToString(),
					SourceException = e.InnerException,
					ErrorDate = DateTime.Parse(today),
					MethodName = MethodBase.GetCurrentMethod().Name
				};
				if (debug)
				{
					msg.AppendLine("Dll name " + lm.DllName);
				}

				logger.WriteError(lm);
			}
			catch (Exception e1)
			{
				do
				{
					msg.AppendLine(e1.Message);
					e1 = e1.InnerException;
				} while (e1 != null);
			}

			return needsAttention;
		}

		/// <summary>
		/// Sets proxy.Credentials from Credential Manager. When no entry exists, it sets an empty
		/// NetworkCredential, replacing any earlier credentials. Returns true unless the lookup
		/// throws; in that case the credentials are left as they were and the exception chain is
		/// appended.
		/// </summary>
		private static bool GetCredentials(string url, StringBuilder msg, ref IWebProxy proxy, bool debug)
		{
			bool result = false;
			try
			{
				// Credential Manager entries are looked up as generic credentials named "LANTARIA_"
				// plus the formatted proxy address, so each proxy needs its own entry.
				string targetName = "LANTARIA_" + ProxyData.FormatAddress(proxy.GetProxy(new Uri(url)));
				if (debug)
				{
					msg.AppendLine("looking for credentials for " + targetName);
				}

				NetworkCredential storedCredential = CredentialManager.GetCredentials(targetName, AdysTech.CredentialManager.CredentialManager.CredentialType.Generic);
				if (storedCredential == null)
				{
					if (debug)
					{
						msg.AppendLine("Failed to get credentials for " + targetName);
					}

					proxy.Credentials = new NetworkCredential();
				}
				else
				{
					if (debug)
					{
						// Only the domain and user name are written to the text, not the password.
						msg.AppendLine("Got encryt Creds: domain " + storedCredential.Domain + " #### username " + storedCredential.UserName);
					}

					proxy.Credentials = storedCredential;
				}

				result = true;
			}
			catch (Exception e)
			{
				do
				{
					msg.AppendLine(e.Message);
					if (debug)
					{
						msg.AppendLine(e.StackTrace);
					}

					e = e.InnerException;
				} while (e != null);
			}

			return result;
		}

		/// <summary>
		/// Reads LastConnectionState from the 64-bit registry view and parses whatever follows
		/// "Cancelled -" as a date. Returns true only when that date parses and lies less than
		/// 86400 seconds before now: a value three hours old gives 10800 s and true. A missing
		/// value, other text or an unparseable date gives false.
		/// </summary>
		private static bool DidWeCheckAlready(ref StringBuilder msg, bool debug)
		{
			bool result = false;

			string command = @"HKLM\SOFTWARE\RENTADEX\NextGenDMClient";
			string lastCheck = GetRegistryValue64(command + @"\LastConnectionState");
			if (debug)
			{
				msg.AppendLine("path " + command + @"\LastConnectionState and value *" + (lastCheck ?? "null object") + "*");
			}

			Regex check = new Regex(@"(?<=Cancelled - *).*");
			Match regMatch = check.Match(lastCheck ?? "");
			bool isDate = DateTime.TryParse(regMatch.Value, out DateTime dtlastCheck);
			if (regMatch.Success && isDate)
			{
				msg.AppendLine(string.Format("date value: {0}", dtlastCheck));
				TimeSpan diff = DateTime.Now.Subtract(dtlastCheck);
				msg.AppendLine(string.Format("LastConnectionState Time Difference (Sec): {0}", diff.TotalSeconds));
				if (diff.TotalSeconds < TimeSpan.FromDays(1).TotalSeconds)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Splits a path such as HKLM\A\B\Name into the hive "HKLM", the key path "A\B" and the
		/// value name "Name", then reads that value from the 64-bit view. An unlisted hive name, a
		/// missing key or a missing value yields an empty string. A path with fewer than two
		/// backslashes throws from Substring.
		/// </summary>
		public static string GetRegistryValue64(string key)
		{
			RegistryKey reg = null;
			RegistryKey baseKey = null;
			string hive = key.Substring(0, key.IndexOf('\\')).ToUpperInvariant();
			string path = key.Substring(key.IndexOf('\\') + 1);
			string subkey = key.Substring(key.LastIndexOf('\\') + 1);
			path = path.Substring(0, path.LastIndexOf('\\'));
			switch (hive)
			{
				case "LOCALMACHINE":
				case "HKEY_LOCAL_MACHINE":
				case "HKLM":
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
					break;
				case "CURRENTUSER":
				case "HKEY_CURRENTUSER":
				case "HKLU":
					baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
					break;
			}
			reg = baseKey?.OpenSubKey(path);
			object value = null;
			if (reg != null)
			{
				value = reg.GetValue(subkey);
			}
			baseKey?.Dispose();
			reg?.Dispose();
			return value?.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Looks for the proxy app beside this assembly and logs that it is present. It starts the
		/// app with the URL only when the first item from Global.VerifyCertificate is true;
		/// otherwise the second item is appended as the reason. A missing file adds an error line.
		/// Exceptions are appended rather than thrown, so TestProxy continues and builds its
		/// result.
		/// </summary>
		private static void OpenProxyApp(string url, ref StringBuilder msg, bool debug)
		{
			try
			{
				if (debug)
				{
					msg.AppendLine("call parameters: LANTARIAProxy.exe \"" + url + "\"");
				}

				// A null directory name throws here, and the catch below records the message.
				string proxyAppPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException(), ProxyAppName);
				if (File.Exists(proxyAppPath))
				{

					Global.EventLogger.WriteInfo(new LogMessage { Message = $"File is available: {proxyAppPath}" });
					Tuple<bool, string> certCheck = Global.VerifyCertificate(proxyAppPath);
					if (certCheck.Item1)
					{
						msg.AppendLine($"Valid Certificate: {proxyAppPath}");

						ApplicationLoader.StartProcessAndBypassUAC(proxyAppPath, url, out _);
					}
					else
					{
						msg.AppendLine(certCheck.Item2);
					}
				}
				else
				{
					string errorMsg = string.Format("Error: {0} was not found. Kindly contact Tech support for further assistance.", "Proxy App");
					msg.AppendLine(errorMsg);
				}
			}
			catch (Exception e)
			{
				msg.AppendLine(e.Message);
			}
		}

		/// <summary>
		/// Each log helper creates its own EventLogger and records its own method as MethodName,
		/// not the caller's.
		/// </summary>
		private static void LogWarning(string msg)
		{
			EventLogger logger = new EventLogger();
			LogMessage lm = new LogMessage { Message = msg, MethodName = Convert.ToString(MethodBase.GetCurrentMethod()) };
			logger.WriteWarning(lm);
		}

		/// <summary>
		/// Error-level counterpart of LogWarning, reachable from elsewhere in the assembly.
		/// </summary>
		internal static void LogError(string msg)
		{
			EventLogger logger = new EventLogger();
			LogMessage lm = new LogMessage { Message = msg, MethodName = Convert.ToString(MethodBase.GetCurrentMethod()) };
			logger.WriteError(lm);
		}

		internal static void LogInfo(string msg)
		{
			EventLogger logger = new EventLogger();
			LogMessage lm = new LogMessage { Message = msg, MethodName = Convert.ToString(MethodBase.GetCurrentMethod()) };
			logger.WriteInfo(lm);
		}

		/// <summary>
		/// Asks the system for the text of an error code in the default language. When
		/// FormatMessage produces nothing, it returns a fallback such as "Unknown error: 12002.".
		/// </summary>
		private static string GetLastWin32ErrorMessage(uint errorCode)
		{
			IntPtr lpMsgBuf = IntPtr.Zero;

			const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
			const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
			const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
			uint dwChars = FormatMessage(
				FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS,
				IntPtr.Zero,
				errorCode,
				0, // Default language
				ref lpMsgBuf,
				0,
				IntPtr.Zero);

			if (dwChars == 0 || lpMsgBuf == IntPtr.Zero)
			{
				return "Unknown error: " + errorCode.ToString() + ".";
			}

			// dwChars is the character count FormatMessage returned, so exactly that many
			// characters are read before the system-allocated buffer is freed.
			string sRet = Marshal.PtrToStringAuto(lpMsgBuf, (int)dwChars);
			Marshal.FreeHGlobal(lpMsgBuf);
			return sRet;
		}

		/// <summary>
		/// Turns each set connection-state bit into one line, in a fixed order. Flags 0x42 give the
		/// LAN line followed by the configured line, and zero gives an empty string.
		/// </summary>
		private static string FormatGetInternetConnectionStateMessage(uint flags)
		{
			StringBuilder message = new StringBuilder("");

			if ((flags & INTERNET_RAS_INSTALLED) == INTERNET_RAS_INSTALLED)
			{
				message.AppendLine("Local system has RAS installed.");
			}

			if ((flags & INTERNET_CONNECTION_PROXY) == INTERNET_CONNECTION_PROXY)
			{
				message.AppendLine("Local system uses a proxy server to connect to the Internet.");
			}

			if ((flags & INTERNET_CONNECTION_OFFLINE) == INTERNET_CONNECTION_OFFLINE)
			{
				message.AppendLine("Local system is in offline mode.");
			}

			if ((flags & INTERNET_CONNECTION_MODEM_BUSY) == INTERNET_CONNECTION_MODEM_BUSY)
			{
				message.AppendLine("No longer used.");
			}

			if ((flags & INTERNET_CONNECTION_MODEM) == INTERNET_CONNECTION_MODEM)
			{
				message.AppendLine("Local system uses a modem to connect to the Internet.");
			}

			if ((flags & INTERNET_CONNECTION_LAN) == INTERNET_CONNECTION_LAN)
			{
				message.AppendLine("Local system uses a local area network to connect to the Internet.");
			}

			if ((flags & INTERNET_CONNECTION_CONFIGURED) == INTERNET_CONNECTION_CONFIGURED)
			{
				message.AppendLine("Local system has a valid connection to the Internet, but it might or might not be currently connected.");
			}
			return message.ToString();
		}
	}
}
