/*
 * Code-behind for the page where the user enters the product activation key. On construction it
 * loads any PAK stored in the registry into the embedded control and lets the control save an
 * entered key through SetPakCode. It also routes the page view model's action to the control's
 * validation. Each validation result is written to the registry, and a successful one enables
 * Next. The page skips itself when configuration hides it.
 */
using System.Windows;
using LANTARIACustomBootStrapper.ViewModels;
using LANTARIAReadinessCheck;
using Microsoft.Win32;
using System;
using System.ServiceModel.Channels;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Enums;
using System.Windows.Media;
using LANTARIAControls;

namespace LANTARIACustomBootStrapper.Views
{
    /// <summary>
    /// Interaction logic for PAKCodePageView.xaml
    /// </summary>
    public partial class PAKCodePageView
    {  
        public PAKCodePageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = new PAKCodePageViewModel(rootViewModel);
            GetPakCode();
            CtrlPakCode.OnPakValidation += CtrlPakCode_OnPakValidation;
            ViewModel.ExecuteAction = this.Validate;
            this.CtrlPakCode.ViewModel.SetPakCode = SetPakCode;
        }

        public IntPtr Hwnd
        {
            get;
            set;
        }

        public PAKCodePageViewModel ViewModel
        {
            get { return (PAKCodePageViewModel)DataContext; }
        }

        /// <summary>
        /// A missing PAK value is passed to the control as an empty string.
        /// </summary>
        private void GetPakCode()
        {
            var registryService = new RegistryServiceHelper();
            var registryObject = registryService.GetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK");
            CtrlPakCode.ViewModel.PopulateValues(registryObject != null ? registryObject.ToString() : "");
        }

        /// <summary>
        /// When ShowPak is false the page never draws and instead moves on in the direction the
        /// user was going: back to the previous page after a Back action, otherwise forward.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Convert.ToBoolean(ViewModel.RootViewModel.Configuration.Ui.Pages.PAKCode.ShowPak))
            {
                if (ViewModel.RootViewModel.Actions == Actions.Back)
                {
                    ViewModel.RootViewModel.SetPreviousPage();
                }
                else
                {
                    ViewModel.RootViewModel.SetNextPage();
                }
            }
            else
            {
                base.OnRender(drawingContext);
            }
        }

        public bool Validate()
        {
            return this.CtrlPakCode.ValidatePak();
        }

        /// <summary>
        /// Ignores events without ReadinessCheckArgs. The verification and status codes are saved
        /// whatever the outcome; Next is enabled only on success and is never cleared here.
        /// </summary>
        private void CtrlPakCode_OnPakValidation(object sender, RoutedEventArgs e)
        {
            if (e == null || e.OriginalSource == null)
            {
                return;
            }

            LANTARIAControls.ViewModels.ReadinessCheckArgs args = e.OriginalSource as LANTARIAControls.ViewModels.ReadinessCheckArgs;
            if (args == null)
            {
                return;
            }

            SaveRegistry(args.VarificationCode, args.StatusCode);

            if (args.Status)
            {
                ViewModel.CanNext = true;
            }
        }

        private bool SetPakCode(string pakCode)
        {
            var registryHelper = new RegistryServiceHelper();
            registryHelper.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK", pakCode, RegistryValueKind.String);

            return true;
        }


        /// <summary>
        /// Writes the same two values that ReadinessCheckValidator.ValidateRegistryPak writes, here
        /// taken from the control's result.
        /// </summary>
        private bool SaveRegistry(string verificationCode, int statusCode)
        {
            var registryHelper = new RegistryServiceHelper();
            registryHelper.SetValue(AppSettings.ReadinessRegistryRootLM + "\\VerificationCode", verificationCode, RegistryValueKind.String);
            registryHelper.SetValue(AppSettings.ReadinessRegistryRootLM + "\\PAK_status", statusCode, RegistryValueKind.String); 

            return true;
        }
    }
}
