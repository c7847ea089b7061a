using LANTARIAReadinessCheck;
using RENTADEX.Utility;
using Xunit;

namespace DeviceManagement.Tests
{
    public class ReadinessCheckTests
    {
        /// <summary>The readiness server stand-in, on the addresses that the client's settings give.</summary>
        internal static InstallerHostTests.HostProcess StartServer()
        {
            return new InstallerHostTests.HostProcess(typeof(ReadinessServer.Program),
                BindingHelper.GetLantariaWebServiceConnectionProfileUrl(true) + " " + BindingHelper.GetReadinessCheckConnectionProfileUrl(true));
        }

        [Fact]
        public void ConnectionTestSucceedsAgainstTheServerAndFailsCleanlyWhenNothingListens()
        {
            using (new ProxyUtilityTests.SignedInUser())
            {
                // With no server running, the test returns ConnectionFailed instead of throwing.
                Assert.Equal(ReadinessCheckClientErrorCode.ConnectionFailed, ReadinessCheckClient.TestLantariaCoreWebServiceConnection(BindingHelper.GetWs2007Binding()));
            }

            using (StartServer())
            using (new ProxyUtilityTests.SignedInUser())
            {
                Assert.Equal(ReadinessCheckClientErrorCode.Success, ReadinessCheckClient.TestLantariaCoreWebServiceConnection(BindingHelper.GetWs2007Binding()));
            }
        }

        [Fact]
        public void ProxySettingsAreStoredInTheInstallersFormAndTheConnectionTestRunsWithThem()
        {
            var manual = new ProxySettings { UseProxy = true, ProxyAddress = "proxy.test", ProxyPort = "18829", UseAuthentication = true, AuthUsername = "ab", AuthPassword = "secret" };
            // Message holds the reason when storing fails.
            Assert.True(LANTARIAProxyManagement.SetCurrentSettings(manual), LANTARIAProxyManagement.Message);
            ProxySettings stored = LANTARIAProxyManagement.GetCurrentSettings();
            Assert.Equal(new object[] { true, "proxy.test", "18829", true, "ab", "secret" },
                new object[] { stored.UseProxy, stored.ProxyAddress, stored.ProxyPort, stored.UseAuthentication, stored.AuthUsername, stored.AuthPassword });
            // Each byte raised by 32 and by its index, as the installer's registry host stores it.
            Assert.Equal(new byte[] { 129, 131 }, RegistryHelper.GetValue(AppSettings.LantariaRegistryRootLM + "\\HttpProxyData"));

            Assert.True(LANTARIAProxyManagement.SetCurrentSettings(new ProxySettings()));
            using (StartServer())
            {
                Assert.Equal(ReadinessCheckClientErrorCode.Success, ReadinessCheckClient.TestLantariaCoreWebServiceConnection());
            }
        }
    }
}
