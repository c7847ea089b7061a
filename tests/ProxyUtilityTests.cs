/*
 * Checks the proxy lookup against a loopback web server that answers every request. LoopbackServer
 * listens on the host and port of ServerUrl, while nothing listens on the port of UnreachableUrl,
 * so one lookup reaches a server and the other fails to connect. Each lookup runs inside
 * SignedInUser, which switches the effective user only when the process runs as the SYSTEM
 * account. StoreCredential writes the credential file before the lookup, which is expected to
 * return that stored user and password.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using LANNEVAN.ProxyUtility;
using Xunit;

namespace DeviceManagement.Tests
{
    public class ProxyUtilityTests
    {
        private const string ServerUrl = "http://127.0.0.1:18300/ReceiveData.svc";
        // Another host name: lookups are cached by host.
        private const string UnreachableUrl = "http://localhost:18301/ReceiveData.svc";

        /// <summary>A web server on loopback that answers every request with 200 OK.</summary>
        private sealed class LoopbackServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public LoopbackServer()
            {
                // The prefix matches ServerUrl's host and port, so only that URL reaches this
                // listener.
                listener.Prefixes.Add("http://127.0.0.1:18300/");
                listener.Start();
                // A background thread, so a blocked GetContext can't keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until a request arrives, and closing the response
                        // unchanged sends 200 OK with no body; closing the listener makes it
                        // throw, which ends the loop.
                        listener.GetContext().Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Runs the lookup as a signed-in user, as the agent, installer and tools do. Run as root,
        /// Mono reports the SYSTEM account, for which the lookup impersonates the console user
        /// through Windows-only calls. The assemblies that the lookup loads are loaded first,
        /// while the build output is still readable.
        /// </summary>
        internal sealed class SignedInUser : IDisposable
        {
            private const uint Nobody = 65534;
            private readonly bool switched;

            [DllImport("libc", SetLastError = true)]
            private static extern int seteuid(uint uid);

            public SignedInUser()
            {
                Load(typeof(ProxyData).Assembly, new HashSet<Assembly>());
                // Reading the settings once loads the configuration file before the effective user
                // changes.
                _ = ConfigurationManager.AppSettings.Count;
                // Stays false unless the process is the SYSTEM account and seteuid succeeds, so
                // Dispose restores root only after a switch that really happened.
                switched = ProxyData.IsSystemAccount && seteuid(Nobody) == 0;
            }

            /// <summary>
            /// Walks the references depth first. The set stops cycles and repeats, and assemblies
            /// from the global cache are loaded but not walked.
            /// </summary>
            private static void Load(Assembly assembly, HashSet<Assembly> loaded)
            {
                foreach (AssemblyName name in assembly.GetReferencedAssemblies())
                {
                    Assembly reference = Assembly.Load(name);
                    if (!reference.GlobalAssemblyCache && loaded.Add(reference))
                    {
                        Load(reference, loaded);
                    }
                }
            }

            public void Dispose()
            {
                if (switched)
                {
                    // Works because only the effective user was changed, so the real user is still
                    // root.
                    seteuid(0);
                }
            }
        }

        private static void StoreCredential(string target, string user, string password)
        {
            // Overwrites the file with one tab-separated line, so only the last stored credential
            // is there.
            File.WriteAllText(ConfigurationManager.AppSettings["CredentialStoreFile"], target + "\t" + user + "\t" + password + "\n");
        }

        [Fact]
        public void ProxyLookupGoesDirectToAReachableUrlWithTheStoredCredentialsAndFailsForAnUnreachableOne()
        {
            // The target is the server's host and port, so the lookup for ServerUrl finds it; the
            // domain part "TESTS\" is expected to be left off the user name.
            StoreCredential("LANTARIA_127.0.0.1:18300", @"TESTS\proxyuser", "secret");
            using (new LoopbackServer())
            using (new SignedInUser())
            {
                ProxyData reached = ProxyUtility.GetProxy(ServerUrl, ProxyUtility.CallFlag.CallNever, true);
                Assert.True(reached.Success, reached.Message);
                Assert.False(reached.UsesProxy, reached.ToString());
                Assert.Equal("proxyuser", reached.GetCredentialUser);
                Assert.Equal("secret", reached.GetCredentialPassword);

                // Nothing listens on port 18301, so the connection fails; this counts as needing
                // attention rather than having no network, and no proxy is given.
                ProxyData failed = ProxyUtility.GetProxy(UnreachableUrl, ProxyUtility.CallFlag.CallNever, true);
                Assert.False(failed.Success, failed.ToString());
                Assert.False(failed.NoNetwork);
                Assert.True(failed.NeedsAttention);
                Assert.Contains("ConnectFailure", failed.Message);
                Assert.Null(failed.Proxy);
            }
        }

        [Fact]
        public void InstallerProxyLookupReachesALoopbackServer()
        {
            using (new LoopbackServer())
            using (new SignedInUser())
            {
                ProxyData reached = ProxyUtility.GetInstallerProxy(ServerUrl, true);
                Assert.True(reached.Success, reached.Message);
                Assert.NotNull(reached.Proxy);
            }
        }
    }
}
