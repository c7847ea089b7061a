using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using LANTARIAControls.Helpers;
using LANTARIAControls.ViewModels;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Classes.Configuration;
using LANTARIACustomBootStrapper.Enums;
using LANTARIAReadinessCheck;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>
    /// The installer wizard's parts that need no WPF (Mono has none: RootViewModel, and so PageController, can't
    /// be loaded here). The loaders read the files that 015 ships, beside its assembly.
    /// </summary>
    public class InstallerTests
    {
        private const string Pak = "ABCD-EFGH-JKLM-NPQR-STUV";

        /// <summary>
        /// ConfigurationLoader.Load shows a WPF message box when it fails, so Mono can't compile it: the shipped file is
        /// read here with the serializer that Load uses.
        /// </summary>
        [Fact]
        public void ShippedConfigurationGivesTheLanguagesTheShownPagesAndThePageSequence()
        {
            Configuration configuration;
            using (var reader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LANTARIACustomBootStrapperConfiguration.xml")))
            {
                configuration = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
            }

            Assert.Equal("en-US", Assert.Single(configuration.Ui.Languages.Language).Name);
            Assert.Equal("en-US", configuration.Ui.Languages.GetChildLanguage("en-US").Name);
            // The PAK page (an activation check) and the remote-support page are shown.
            Assert.True(Convert.ToBoolean(configuration.Ui.Pages.PAKCode.ShowPak));
            Assert.True(Convert.ToBoolean(configuration.Ui.Pages.TV.ShowTV));

            // PageUiController's sequence node; PageController adds a page for each child named as a Pages member.
            XmlNode sequence = ConfigurationLoader.GetConfigurationNode("/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence");
            Assert.Equal(
                new[] { Pages.WelcomePage, Pages.ConnectivityPage, Pages.PAKCodePage, Pages.UpdatePage, Pages.ProgressPage, Pages.TVPage, Pages.FinishPage, Pages.FinishErrorPage },
                sequence.ChildNodes.Cast<XmlNode>().Select(node => (Pages)Enum.Parse(typeof(Pages), node.Name)).ToArray());
        }

        [Fact]
        public void ShippedTextsAreThoseOfTheCurrentCultureAndAMissingTextIsItsKey()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                LocalizationHelper.SetCulture("LANTARIACustomBootStrapperResources.xml");
                Assert.Equal("Next", ApplicationController.GetTranslation("ID_Bootstrapper_NextButtonText"));
                Assert.Equal("ID_Not_A_Text", ApplicationController.GetTranslation("ID_Not_A_Text"));

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                LocalizationHelper.SetCulture("LANTARIACustomBootStrapperResources.xml");
                Assert.Equal("ID_Bootstrapper_NextButtonText", ApplicationController.GetTranslation("ID_Bootstrapper_NextButtonText"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void BundleInfoListsThePackagesThatBurnDescribes()
        {
            BundleInfo bundle = BundleInfoLoader.Load();

            Assert.Equal("LANTARIA Client", bundle.BundleAttributes.DisplayName);
            Assert.Equal(new[] { "NetFx48Web", "LANTARIAClient" }, bundle.Packages.Select(package => package.Id));
            Assert.Equal("The device-management client", bundle.Packages[1].Description);
            Assert.Equal("Main", Assert.Single(bundle.PackageFeatures).FeatureId);
        }

        /// <summary>
        /// The silent upgrade's checks (WixBootstrapper.Run) through the installer's registry host: the installed
        /// version, a program that needs a PAK, the stored PAK, which the readiness stand-in refuses; the refusal's code
        /// and verification code are stored.
        /// </summary>
        [Fact]
        public void SilentUpgradeChecksReadTheClientThroughTheHostAndTheStoredPakIsRefused()
        {
            using (new InstallerHostTests.HostProcess())
            {
                var registry = new RegistryServiceHelper();
                registry.SetValue(AppSettings.LantariaRegistryRootLM + "\\Version", "2.1.0.5");
                registry.SetValue(AppSettings.LantariaRegistryRootLM + "\\OEProgramGUID", "aa06be90-7571-48e1-8012-11e8ca167d3d");
                registry.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK", Pak);
                registry.SetValue(AppSettings.ReadinessRegistryRootLM + "\\VerificationCode", "earlier");
                registry.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK_status", "0");
                var validator = new ReadinessCheckValidator();

                Assert.Equal(new Version(2, 1, 0, 5), validator.GetLantariaVersion());
                Assert.True(validator.DoesProgramRequirePak());
                Assert.Equal(Pak, ReadinessCheckValidator.GetPak());
                Assert.True(ReadinessCheckValidator.IsRcRevokeRequired());

                using (ReadinessCheckTests.StartServer())
                using (new ProxyUtilityTests.SignedInUser())
                {
                    Assert.False(validator.ValidateRegistryPak(Pak));
                }
                Assert.Equal("", registry.GetValue(AppSettings.ReadinessRegistryRootLM + "\\VerificationCode"));
                Assert.Equal("6", registry.GetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK_status"));

                registry.SetValue(AppSettings.LantariaRegistryRootLM + "\\OEProgramGUID", Guid.NewGuid().ToString());
                registry.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK", "");
                Assert.False(validator.DoesProgramRequirePak());
                Assert.False(ReadinessCheckValidator.IsRcRevokeRequired());
            }
        }

        /// <summary>The PAK page's control: the PAK is stored, sent in one piece and refused by the stand-in.</summary>
        [Fact]
        public void PakControlStoresThePakAndReportsTheRefusal()
        {
            var viewModel = new PakUserControlViewModel();
            string stored = null;
            ReadinessCheckArgs result = null;
            viewModel.SetPakCode = pak => { stored = pak; return true; };
            viewModel.OnPAKValidation += (sender, args) => result = args;

            viewModel.PopulateValues(Pak.Substring(0, 10));
            Assert.False(viewModel.CheckPakCode());
            Assert.Null(stored);
            Assert.Null(result);

            viewModel.PopulateValues(Pak);
            using (ReadinessCheckTests.StartServer())
            using (new ProxyUtilityTests.SignedInUser())
            {
                Assert.False(viewModel.CheckPakCode());
            }
            Assert.Equal(Pak, stored);
            Assert.False(result.Status);
            Assert.Equal((int)ReadinessCheckClientErrorCode.InvalidPak, result.StatusCode);
        }
    }
}
