using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LANNEVAN.Logger;

namespace LANNEVAN.ProxyUtility
{
	/// <summary>
	/// What the proxy utility uses of the web service's Global, which this assembly cannot
	/// reference: its logger and its check of a program before the program is started.
	/// </summary>
	internal static class Global
	{
		private const string Publisher = "Northwind Diagnostic Tools Corp.";

		internal static EventLogger EventLogger => new EventLogger();

		/// <summary>
		/// Item1 is true only when the path contains an entry of the comma-separated
		/// "AuthorizeExecutable" setting, the file's signing certificate chain builds with online
		/// revocation checks, and the first part of the certificate's subject names the publisher.
		/// Item2 holds the message to show.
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
	}
}
