using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using LANTARIAInstallerHost;
using Microsoft.Win32;
using Xunit;

namespace DeviceManagement.Tests
{
    public class InstallerHostTests
    {
        /// <summary>Starts the installer host as its README command does and stops it with ENTER.</summary>
        internal sealed class HostProcess : IDisposable
        {
            private readonly Process process;

            public HostProcess() : this(typeof(RegistryService), "")
            {
            }

            /// <summary>
            /// Starts the program that holds the type (a stand-in of stubs/ also says when it is ready
            /// and stops with ENTER), from the build output rather than the test run's shadow copy.
            /// </summary>
            public HostProcess(Type program, string arguments)
            {
                var exe = new Uri(program.Assembly.CodeBase).LocalPath;
                var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    WorkingDirectory = Path.GetDirectoryName(exe)
                };
                process = Process.Start(info);
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null && line != "The service is ready.") { }
                Assert.Equal("The service is ready.", line);
            }

            /// <summary>
            /// Reads the program's output up to the first line that holds the text.
            /// </summary>
            public void WaitForLine(string text)
            {
                var read = System.Threading.Tasks.Task.Run(() =>
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains(text)) { }
                    return line;
                });
                Assert.True(read.Wait(TimeSpan.FromSeconds(60)) && read.Result != null, "No line with: " + text);
            }

            public void Dispose()
            {
                process.StandardInput.WriteLine();
                if (!process.WaitForExit(10000)) process.Kill();
            }
        }

        private static IRegistryService Channel()
        {
            var factory = new ChannelFactory<IRegistryService>(new BasicHttpBinding());
            return factory.CreateChannel(new EndpointAddress("http://localhost:8524/RegistryService"));
        }

        [Fact]
        public void RegistryValueIsSetReadAndDeletedThroughTheHost()
        {
            using (new HostProcess())
            {
                var client = Channel();
                client.SetValue(@"hklm\Software\DeviceManagementTests\Installer\Culture", "en-US", RegistryValueKind.String);
                Assert.Equal("en-US", client.GetValue(@"hklm\Software\DeviceManagementTests\Installer\Culture"));

                Assert.True(client.DeleteRegistry(@"Software\DeviceManagementTests\Installer"));
                Assert.Null(client.GetValue(@"hklm\Software\DeviceManagementTests\Installer\Culture"));
                Assert.False(client.DeleteRegistry(@"Software\DeviceManagementTests\Installer"));

                // The long hive names open the same hive as hklm.
                client.SetValue(@"hklm\Software\DeviceManagementTests\Installer\Culture", "de-DE", RegistryValueKind.String);
                Assert.Equal("de-DE", client.GetValue(@"localmachine\Software\DeviceManagementTests\Installer\Culture"));
                client.DeleteRegistry(@"Software\DeviceManagementTests\Installer");

                // A value that can't be written is reported to the caller.
                Assert.Throws<FaultException>(() => client.SetValue("Culture", "en-US", RegistryValueKind.String));
            }
        }
    }
}
