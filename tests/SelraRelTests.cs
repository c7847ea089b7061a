/*
 * Tests SelraRel's APIInvoke against a stub API process and a host process. PrepareRegistry sets
 * the machine's ClientID and blanks the stored inventory values. Register posts devices to the
 * stub. After APIInvoke throws, the tests read what it had already written under the Inventory
 * key. The first test expects the matching device's id and group and a success status. The second
 * starts the stub with a different token and expects a failure status and an empty DeviceID.
 */
using System;
using System.Net;
using SelraRel;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>
    /// SelraRel's settings for these tests stand in tests/SelraRel.dll.config. Mono has no WMI: the
    /// BIOS serial read (the device alias) throws NotImplementedException out of APIInvoke, so here
    /// the job stops after the device list, before the group and alias updates.
    /// </summary>
    public class SelraRelTests
    {
        private const string Inventory = @"hklm\Software\DeviceManagementTests\SelraRel\Inventory";

        private static InstallerHostTests.HostProcess StartApi(string token)
        {
            // The stub receives the configured base address and the token it will accept,
            // separated by a space.
            return new InstallerHostTests.HostProcess(typeof(SelraRelApi.Program), SelraRel.AppSettings.TVBaseAddress + " " + token);
        }

        /// <summary>Gives the machine its remote-support ClientID and clears what an earlier run stored.</summary>
        private static TVRegistryHelper PrepareRegistry()
        {
            var registry = new TVRegistryHelper();
            registry.SetValue(TVResponse.RegistryKeyPath + "ClientID", "123456789");
            // Blanking these makes a value left by an earlier run unable to pass the assertions.
            registry.SetValue(Inventory + "\\DeviceID", "");
            registry.SetValue(Inventory + "\\TeamViewerStatus", "");
            return registry;
        }

        private static void Register(string remoteControlId, string group)
        {
            using (var api = new WebClient())
            {
                api.Headers[HttpRequestHeader.Authorization] = "Bearer YOUR_API_TOKEN";
                // Posts one device as JSON with its remote control id and group.
                api.UploadString(SelraRel.AppSettings.TVBaseAddress, "{\"remotecontrol_id\":\"" + remoteControlId + "\",\"groupid\":\"" + group + "\"}");
            }
        }

        [Fact]
        public void ApiInvokeFindsTheMachineInTheDeviceListAndStoresItsInventoryThroughTheHost()
        {
            using (new InstallerHostTests.HostProcess())
            using (StartApi("YOUR_API_TOKEN"))
            {
                TVRegistryHelper registry = PrepareRegistry();
                Register("r987654321", "g1");
                // "r" plus the ClientID set in PrepareRegistry matches this second registration,
                // so the expected inventory is d2 in group g2.
                Register("r123456789", "g2");

                Assert.IsType<NotImplementedException>(Record.Exception(() => new TVResponse(new WebClient()).APIInvoke()));

                Assert.Equal("d2", registry.GetValue(Inventory + "\\DeviceID"));
                Assert.Equal("g2", registry.GetValue(Inventory + "\\GroupID"));
                Assert.Equal(((int)TeamViewerStatus.APISuccessful).ToString(), registry.GetValue(Inventory + "\\TeamViewerStatus"));
            }
        }

        [Fact]
        public void ApiInvokeRecordsTheFailureWhenTheApiRefuses()
        {
            using (new InstallerHostTests.HostProcess())
            using (StartApi("another-token"))
            {
                TVRegistryHelper registry = PrepareRegistry();

                Assert.IsType<NotImplementedException>(Record.Exception(() => new TVResponse(new WebClient()).APIInvoke()));

                // DeviceID still holds the empty value PrepareRegistry wrote, so nothing was
                // stored from a refused call.
                Assert.Equal("", registry.GetValue(Inventory + "\\DeviceID"));
                Assert.Equal(((int)TeamViewerStatus.APIFailure).ToString(), registry.GetValue(Inventory + "\\TeamViewerStatus"));
            }
        }
    }
}
