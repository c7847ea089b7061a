/*
 * Entry point of the custom setup UI, registered with the WiX bootstrapper engine through the
 * assembly attribute. Run loads localisation, builds the root window, asks the engine to detect
 * installed packages, and then picks a path from the command. A non-full-UI uninstall or install
 * may be planned without showing the window. The other cases show the window and block in a
 * dispatcher loop until it closes. Every path, including an exception, ends with Engine.Quit using
 * the root view model's FinalResult.
 */
using System;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using LANTARIAControls.Helpers;
using LANTARIACustomBootStrapper.Classes;
using LANTARIACustomBootStrapper.Views;
using System.Net;

[assembly: BootstrapperApplication(typeof(LANTARIACustomBootStrapper.WixBootstrapper))]

namespace LANTARIACustomBootStrapper
{
    public class WixBootstrapper : BootstrapperApplication
    {
        /// <summary>
        /// Dispatcher of the thread that runs Run, captured before the window is shown;
        /// InvokeShutdown on it ends the Dispatcher.Run loops below.
        /// </summary>
        public static System.Windows.Threading.Dispatcher BootstrapperDispatcher { get; private set; }
        /// <summary>
        /// Copy of the engine's SilentInstallation string variable, read at the start of Run.
        /// </summary>
        public static string SilentInstallation;
        
        protected override void Run()
        {
            Engine.Log(LogLevel.Verbose, "Launching Installation Interface");            
            LocalizationHelper.SetCulture("LANTARIACustomBootStrapperResources.xml");
            // Created before the try block so the catch can still read FinalResult from its view
            // model.
            var rootView = new RootView(this);
          
            try
            {
                SilentInstallation = Engine.StringVariables["SilentInstallation"];              
                Engine.CloseSplashScreen();
                BootstrapperDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;                
                // Set before any path can reach the network, such as the connectivity check or PAK
                // validation, so those calls use TLS 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                
                // Shutdown event handling
                rootView.Closed += (e, o) =>
                {
                    rootView.ViewModel.CloseApplication();
                    BootstrapperDispatcher.InvokeShutdown();
                };

                Engine.Detect();
                Engine.Log(LogLevel.Verbose, "Engine Detect");
                // Without full UI, an uninstall that has a stored PAK needs a connection to revoke
                // it; when offline the window is shown instead.
                if (Command.Display != Display.Full && Command.Action == LaunchAction.Uninstall)
                {
                    Engine.Log(LogLevel.Verbose, "Custom Action : Uninstall");
                    if (ReadinessCheckValidator.IsRcRevokeRequired())
                    {
                        Engine.Log(LogLevel.Verbose, "Rediness Check Validator:Revoke PAK Code required then uninstall");
                        if (rootView.ViewModel.IsConnected())
                        {
                            Engine.Log(LogLevel.Verbose, "IsConnected: True");
                            rootView.ViewModel.PlanAction(LaunchAction.Uninstall);
                            Engine.Log(LogLevel.Verbose, "Unistallation Fired");
                        }
                        else
                        {
                            Engine.Log(LogLevel.Verbose, "IsConnected: False");
                            rootView.Show();
                            System.Windows.Threading.Dispatcher.Run();
                        }
                    }
                    else
                    {
                        Engine.Log(LogLevel.Verbose, "Rediness Check Validator:Revoke not required, directly uninstall");
                        rootView.ViewModel.PlanAction(LaunchAction.Uninstall);
                        Engine.Log(LogLevel.Verbose, "Unistallation Fired");
                    }
                }
                else if (Command.Display != Display.Full && Command.Action == LaunchAction.Install)
                {
                    Engine.Log(LogLevel.Verbose, "Custom Action : Install");
                    string oeProgram = Engine.StringVariables["OEPROGRAM"];
                    Engine.Log(LogLevel.Verbose, string.Format("Command Line, OEPROGRAM Value {0}", oeProgram));
                    var helper = new ReadinessCheckValidator();
                    var verison = helper.GetLantariaVersion();
                    Engine.Log(LogLevel.Verbose, "Current LANTARIA Version: " + verison);
                    // A silent install counts as an update only when an installed version exists
                    // and is lower than the installer's; GetLantariaVersion returns 0.0 for a
                    // missing value, so Major 0 rules it out. For example, installed 2.1 with
                    // installer 2.3 takes this branch, while installed 0.0 falls through to the
                    // OEPROGRAM check.
                    if (rootView.ViewModel.Version > verison && verison.Major != 0)
                    {
                        Engine.Log(LogLevel.Verbose, "Installer version is greater than current version");
                        // Programs that require a PAK are updated only when a stored PAK passes
                        // online validation; otherwise nothing is planned and Run goes on to quit.
                        if (helper.DoesProgramRequirePak())
                        {
                            Engine.Log(LogLevel.Verbose, "Program with PAK Code");
                            var pakCode = ReadinessCheckValidator.GetPak();
                            if (!string.IsNullOrEmpty(pakCode))
                            {
                                if (helper.ValidateRegistryPak(pakCode))
                                {
                                    Engine.Log(LogLevel.Verbose, "Validate LANTARIA Client PAK");
                                    Engine.Log(LogLevel.Verbose, "Updating LANTARIA Client");
                                    rootView.ViewModel.PlanAction(LaunchAction.Install);
                                }
                                else
                                {
                                    Engine.Log(LogLevel.Verbose, "PAK is invalid, exiting installer");
                                }
                            }
                            else
                            {
                                Engine.Log(LogLevel.Verbose, "PAK is not availble, exiting installer");
                            }
                        }
                        else
                        {
                            Engine.Log(LogLevel.Verbose, "LANTARIA Client does not use PAK");
                            Engine.Log(LogLevel.Verbose, "Updating LANTARIA Client");
                            rootView.ViewModel.PlanAction(LaunchAction.Install);
                        }
                    }
                    else if ((oeProgram == "ETECH") || (oeProgram == "CYDEVEX" && rootView.ViewModel.IsConnected()))
                    {
                        Engine.Log(LogLevel.Verbose, "Installing LANTARIA Client (silent): ETECH or CYDEVEX");
                        rootView.ViewModel.PlanAction(LaunchAction.Install);
                    }
                    else
                    {
                        rootView.Show();
                        Engine.Log(LogLevel.Verbose, "Dispatcher Run: Inner");
                        System.Windows.Threading.Dispatcher.Run();
                    }
                }
                else
                {
                    rootView.Show();
                    Engine.Log(LogLevel.Verbose, "Dispatcher Run");
                    System.Windows.Threading.Dispatcher.Run();
                }
                Engine.Log(LogLevel.Verbose, "Engine.Quit");
                Engine.Quit(rootView.ViewModel.FinalResult);
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Error, ex.ToString());
                Engine.Quit(rootView.ViewModel.FinalResult);
            }
        }

       
    }
}
