/*
 * Builds file and install packages in a per-test temporary folder, opens them with one engine and
 * checks the type, execution type, task script and entries, then extracts them. xUnit constructs
 * the class anew for each test, so the field initializers and constructor give every test its own
 * folder and engine. Dispose closes that engine and removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Rentadex.PackageEngine;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>The engine's package jobs as the agent uses them: it creates one engine with its key first.</summary>
    public class PackageEngineTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no dashes) gives each test instance a separate
        /// folder, so tests that run side by side never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DeviceManagementTests.PackageEngine." + Guid.NewGuid().ToString("N"));
        private readonly PackageEngine engine = new PackageEngine("package-engine-test-key");

        public PackageEngineTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            engine.Close();
            // Recursive delete is needed because the folder also holds the package files and the
            // "extracted" subfolder.
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void FilePackageIsMadeOpenedAndExtracted()
        {
            var files = new[] { WriteFile("settings.cfg", "mode=1"), WriteFile("readme.txt", "hello") };
            var pak = Path.Combine(folder, "files.pak");

            // A successful build reports an empty string, not null, as its error.
            Assert.True(PackageEngine.CreateFilePackage(files, pak, out var error));
            Assert.Equal("", error);

            Assert.True(engine.Open(pak));
            Assert.Equal(PackageType.Files, engine.PackageType);
            Assert.Equal(PackageExecutionType.Execute, engine.ExecutionType);
            Assert.False(engine.PackageInteractive);
            // TrimEnd removes the trailing text after the command; the install task below shows
            // that each task line ends with a space.
            Assert.Equal("Extract-Package 'C:\\RentadexDsClient\\ExecuteFiles'", engine.Task.TrimEnd());
            // Sorted by name, because the test does not rely on the order in which entries are
            // stored.
            Assert.Equal(new[] { "readme.txt", "settings.cfg" }, engine.PackageEntries.EntryList.Select(e => e.Name).OrderBy(n => n));
            Assert.Contains("<Property Name=\"PackageType\" Type=\"String\" Value=\"Files\" />", engine.PackageProperties);
            engine.Close();

            var target = Path.Combine(folder, "extracted");
            PackageEngine.ExtractPackage(pak, target);
            Assert.Equal(new[] { "readme.txt", "settings.cfg" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("mode=1", File.ReadAllText(Path.Combine(target, "settings.cfg")));
        }

        [Fact]
        public void InstallPackageRunsItsInstallerQuietlyUnlessInteractive()
        {
            var setup = WriteFile("setup.msi", "installer bytes");
            var pak = Path.Combine(folder, "install.pak");

            Assert.True(PackageEngine.CreateInstallPackage(setup, pak, out _));
            Assert.True(engine.Open(pak));
            Assert.Equal(PackageType.Install, engine.PackageType);
            // The quiet install task has two lines: extract, then run the installer with $true and
            // the '/q' switch; RemoveEmptyEntries drops the empty piece after the last newline.
            Assert.Equal(new[] { "Extract-Package 'C:\\RentadexDsClient\\ExecuteFiles' ", "Execute 'C:\\RentadexDsClient\\ExecuteFiles\\setup.msi' $true '/q' " },
                engine.Task.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new[] { "setup.msi" }, engine.PackageEntries.EntryList.Select(e => e.Name));
            engine.Close();

            var target = Path.Combine(folder, "extracted");
            PackageEngine.ExtractPackage(pak, target);
            Assert.Equal("installer bytes", File.ReadAllText(Path.Combine(target, "setup.msi")));

            // Interactive: the installer is not waited for and gets no quiet switch.
            Assert.True(PackageEngine.CreateInstallPackage(setup, pak, true, out _));
            Assert.True(engine.Open(pak));
            // The interactive package reuses the same path, and its task ends with $false and no
            // quiet switch.
            Assert.EndsWith("Execute 'C:\\RentadexDsClient\\ExecuteFiles\\setup.msi' $false", engine.Task.TrimEnd());
        }

        /// <summary>Mono's file-backed event log can't change its overflow policy: the engine's log records that and goes on.</summary>
        [Fact]
        public void EngineLogRecordsAFailedOverflowPolicyAndWritesOn()
        {
            var eventLog = Path.Combine(folder, "EventLog");
            // The "local:" prefix makes Mono keep its event log as files under this folder; the
            // finally block clears the variable so later tests use the default log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            try
            {
                // The constructor alone writes both entries that are checked below.
                new EngineEventLog();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
            // The files are searched in all subfolders because Mono stores them below the log
            // folder.
            var entries = Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
            Assert.Contains(entries, entry => entry.Contains("NotSupportedException"));
            Assert.Contains(entries, entry => entry.Contains("Ready"));
        }

        [Fact]
        public void FileThatIsNoPackageDoesNotOpen()
        {
            Assert.False(engine.Open(WriteFile("notes.pak", "not a package")));
            // After a failed Open, the entry list is empty rather than null.
            Assert.Empty(engine.PackageEntries.EntryList);
        }
    }
}
