/*
 * Starts the desktop program in a fixed order: translations and culture, then the controller with
 * its cleanup tied to exit, then the shared colour defaults of configurable forms and buttons, and
 * last the desktop form, which is opened, made the main form and run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RENTADEX.Windows.Forms;
using RENTADEX.Windows.Forms.Controls;

namespace ObtaTo
{
    internal static class Program
    {
        /// <summary>
        /// Loads the translations, starts the controller's running-process timer (its processes are
        /// closed on exit), gives the configurable forms and buttons the configured colours and runs
        /// the desktop form that the DesktopForm setting names.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // Combining with StartupPath keeps the lookup independent of the current working
            // directory.
            ApplicationController.ConfigureCultureAndResourceManager(AppSettings.AppCultureInfo, Path.Combine(Application.StartupPath, AppSettings.ResourceFileName));
            ApplicationController.Start();
            Application.ApplicationExit += ApplicationController.CloseAll;

            // All these defaults are assigned before the first form is opened below.
            FormConfigurable.DefaultBackColor = AppSettingsBase.MenuBackColor;
            FormConfigurable.DefaultForeColor = AppSettingsBase.MenuForeColor;
            ButtonConfigurable.DefaultBackColor = AppSettingsBase.ButtonBackColor;
            ButtonConfigurable.DefaultForeColor = AppSettingsBase.ButtonForeColor;
            ButtonConfigurable.DefaultBorderColor = AppSettingsBase.ButtonBorderColor;
            ButtonConfigurable.DefaultBorderSize = AppSettingsBase.ButtonBorderSize;
            ButtonConfigurable.DefaultMouseOverBackColor = AppSettingsBase.ButtonMouseOverBackColor;
            ButtonConfigurable.DefaultMouseDownBackColor = AppSettingsBase.ButtonMouseDownBackColor;
            ButtonConfigurable.DefaultFlatStyle = AppSettingsBase.ButtonFlatStyle;

            FormController.OpenForm(AppSettingsBase.DesktopForm, false);
            var desktop = FormController.OpenForms[AppSettingsBase.DesktopForm];
            FormConfigurable.MainControllingForm = ApplicationController.MainForm = desktop;
            // Closing the desktop form ends the message loop and so this method.
            Application.Run(desktop);
        }
    }
}
