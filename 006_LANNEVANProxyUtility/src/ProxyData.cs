using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;

namespace LANNEVAN.ProxyUtility
{
	/// <summary>
	/// The result of a proxy lookup: on success the proxy (with any stored credentials) and the
	/// client certificates to call the URL with; otherwise why it failed. Message holds the
	/// lookup's log.
	/// </summary>
	public class ProxyData
	{
		private readonly StringBuilder _messages;

		/// <summary>
		/// A lookup that did not get through, for example because there is no network.
		/// </summary>
		public ProxyData(StringBuilder msg, bool isSystem, bool noNetwork, string url)
		{
			_messages = msg;
			IsSystem = isSystem;
			NoNetwork = noNetwork;
			URL = url;
		}

		/// <summary>
		/// A lookup that reached the URL, through the proxy when usesProxy is true.
		/// </summary>
		public ProxyData(string url, bool isSystem, bool usesProxy, IWebProxy proxy, X509Certificate2Collection certificates, StringBuilder msg)
		{
			URL = url;
			IsSystem = isSystem;
			UsesProxy = usesProxy;
			Proxy = proxy;
			Certificates = certificates;
			_messages = msg;
			Success = true;
		}

		/// <summary>
		/// A failed lookup; needsAttention is true when the failure calls for the proxy app.
		/// </summary>
		public ProxyData(string msg, bool isSystem, bool noNetwork, string url, bool needsAttention)
			: this(new StringBuilder(msg), isSystem, noNetwork, url)
		{
			NeedsAttention = needsAttention;
		}

		/// <summary>
		/// A result made without a lookup, such as the default when the lookup throws.
		/// </summary>
		public ProxyData(string msg, bool success, bool usesProxy)
		{
			_messages = new StringBuilder(msg);
			Success = success;
			UsesProxy = usesProxy;
		}

		/// <summary>
		/// Read each time, so a caller that impersonates a user sees that user.
		/// </summary>
		public static bool IsSystemAccount => WindowsIdentity.GetCurrent().IsSystem;

		public string URL { get; }

		public IWebProxy Proxy { get; }

		public X509Certificate2Collection Certificates { get; }

		public bool Success { get; }

		public bool NoNetwork { get; }

		public bool UsesProxy { get; }

		public bool IsSystem { get; }

		public bool NeedsAttention { get; }

		public string Message => _messages?.ToString();

		/// <summary>
		/// The address that the proxy gives for the URL (the URL's own when it goes direct), as
		/// host:port; empty without a proxy.
		/// </summary>
		public string GetProxyAddress => Proxy == null || string.IsNullOrEmpty(URL) ? string.Empty : FormatAddress(Proxy.GetProxy(new Uri(URL)));

		public string GetCredentialUser => Credential?.UserName;

		public string GetCredentialPassword => Credential?.Password;

		private NetworkCredential Credential => Proxy?.Credentials?.GetCredential(new Uri(URL), "Basic");

		/// <summary>
		/// host:port of an address, the form in which proxies are listed and their credentials stored.
		/// </summary>
		public static string FormatAddress(Uri address)
		{
			return address.Host + ":" + address.Port;
		}

		public override string ToString()
		{
			return $"URL: {URL}, Success: {Success}, NoNetwork: {NoNetwork}, UsesProxy: {UsesProxy}, Proxy: {GetProxyAddress}, "
				+ $"User: {GetCredentialUser}, IsSystem: {IsSystem}, NeedsAttention: {NeedsAttention}{Environment.NewLine}{Message}";
		}
	}
}
