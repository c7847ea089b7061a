/*
 * Exposes entries of the appSettings configuration section as static properties, reading each key
 * on first access and caching it in a private static field. String settings use a null field to
 * mean "not read yet". Color, int and FlatStyle settings cannot be null, so each of them pairs its
 * cached field with a boolean flag that starts true. Colors and the flat style go through
 * RENTADEX.Utility.TypeConverter.ParseAndConvert and are cast to the target type, while the border
 * size uses int.Parse. Nothing is locked, so two threads reading a setting for the first time may
 * both read the configuration.
 */
using System.Configuration;
using System.Drawing;
using RENTADEX.Utility;
using System.Windows.Forms;

namespace RENTADEX.Windows.Forms
{
    /// <summary>
    /// Has no instance state: every member is static, so cached values are shared by the whole
    /// process and kept until it exits.
    /// </summary>
    public class AppSettingsBase
    {
        #region Public Static Properties

        public static string DesktopForm
        {
            get
            {
                // A null field means the key has not been read yet. AppSettings returns null for
                // an absent key, so a missing DesktopForm key is looked up again on every read
                // rather than cached.
                if (zz_DesktopForm == null)
                {
                    zz_DesktopForm = System.Configuration.ConfigurationManager.AppSettings["DesktopForm"];
                }

                return zz_DesktopForm;
            }
        }

        public static string QuickLaunchForm
        {
            get
            {
                if (zz_QuickLaunchForm == null)
                {
                    zz_QuickLaunchForm = System.Configuration.ConfigurationManager.AppSettings["QuickLaunchForm"];
                }

                return zz_QuickLaunchForm;
            }
        }

        public static string ShutdownMenu
        {
            get
            {
                if (zz_ShutdownMenu == null)
                {
                    zz_ShutdownMenu = System.Configuration.ConfigurationManager.AppSettings["ShutdownMenu"];
                }

                return zz_ShutdownMenu;
            }
        }

        public static string RegistryRoot
        {
            get
            {
                if (zz_RegistryRoot == null)
                {
                    zz_RegistryRoot = System.Configuration.ConfigurationManager.AppSettings["RegistryRoot"];
                }

                return zz_RegistryRoot;
            }
        }

        public static string LogName
        {
            get
            {
                if (zz_LogName == null)
                {
                    zz_LogName = System.Configuration.ConfigurationManager.AppSettings["LogName"];
                }

                return zz_LogName;
            }
        }

        public static string ApplicationName
        {
            get
            {
                if (zz_ApplicationName == null)
                {
                    zz_ApplicationName = System.Configuration.ConfigurationManager.AppSettings["ApplicationName"];
                }

                return zz_ApplicationName;
            }
        }

        public static Color MenuBackColor
        {
            get
            {
                // The flag is the only sign that the value has not been read yet, because a Color
                // field always holds some value.
                if (MenuBackColor_NotSetYet)
                {
                    // The flag is cleared before parsing. If ParseAndConvert or the cast throws,
                    // this caller sees the exception once, and every later read returns the
                    // field's default Color without trying again.
                    MenuBackColor_NotSetYet = false ;

                    zz_MenuBackColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["MenuBackColor"], typeof(Color));
                }

                return zz_MenuBackColor;
            }
        }

        public static Color MenuForeColor
        {
            get
            {
                if (MenuForeColor_NotSetYet)
                {
                    MenuForeColor_NotSetYet = false;

                    zz_MenuForeColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["MenuForeColor"], typeof(Color));
                }

                return zz_MenuForeColor;
            }
        }

        public static Color ButtonBackColor
        {
            get
            {
                if (ButtonBackColor_NotSetYet)
                {
                    ButtonBackColor_NotSetYet = false;

                    zz_ButtonBackColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonBackColor"], typeof(Color));
                }

                return zz_ButtonBackColor;
            }
        }

        public static Color ButtonForeColor
        {
            get
            {
                if (ButtonForeColor_NotSetYet)
                {
                    ButtonForeColor_NotSetYet = false;

                    zz_ButtonForeColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonForeColor"], typeof(Color));
                }

                return zz_ButtonForeColor;
            }
        }

        public static Color ButtonBorderColor
        {
            get
            {
                if (ButtonBorderColor_NotSetYet)
                {
                    ButtonBorderColor_NotSetYet = false;

                    zz_ButtonBorderColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonBorderColor"], typeof(Color));
                }

                return zz_ButtonBorderColor;
            }
        }

        public static int ButtonBorderSize
        {
            get
            {
                if (ButtonBorderSize_NotSetYet)
                {
                    ButtonBorderSize_NotSetYet = false;

                    // int.Parse throws ArgumentNullException when the key is absent and
                    // FormatException for text such as "2px". Because the flag is already false,
                    // later reads then return 0. A value of "2" is cached as 2.
                    zz_ButtonBorderSize = int.Parse(System.Configuration.ConfigurationManager.AppSettings["ButtonBorderSize"]);
                }

                return zz_ButtonBorderSize;
            }
        }

        public static Color ButtonMouseOverBackColor
        {
            get
            {
                if (ButtonMouseOverBackColor_NotSetYet)
                {
                    ButtonMouseOverBackColor_NotSetYet = false;

                    zz_ButtonMouseOverBackColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonMouseOverBackColor"], typeof(Color));
                }

                return zz_ButtonMouseOverBackColor;
            }
        }

        public static Color ButtonMouseDownBackColor
        {
            get
            {
                if (ButtonMouseDownBackColor_NotSetYet)
                {
                    ButtonMouseDownBackColor_NotSetYet = false;

                    zz_ButtonMouseDownBackColor = (Color)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonMouseDownBackColor"], typeof(Color));
                }

                return zz_ButtonMouseDownBackColor;
            }
        }

        public static FlatStyle ButtonFlatStyle
        {
            get
            {
                if (ButtonFlatStyle_NotSetYet)
                {
                    ButtonFlatStyle_NotSetYet = false;

                    // The converted object is unboxed to FlatStyle. If the read or the conversion
                    // throws, later reads return the enum's zero value, FlatStyle.Flat.
                    zz_ButtonFlatStyle = (FlatStyle)RENTADEX.Utility.TypeConverter.ParseAndConvert(System.Configuration.ConfigurationManager.AppSettings["ButtonFlatStyle"], typeof(FlatStyle));
                }

                return zz_ButtonFlatStyle;
            }
        }

        #endregion

        #region Private Static Properties

        /// <summary>
        /// There is one flag per non-string setting. Each starts true and is set false the first
        /// time its getter runs, whether or not that read succeeds.
        /// </summary>
        private static bool MenuBackColor_NotSetYet = true;
        private static bool MenuForeColor_NotSetYet = true;
        private static bool ButtonBackColor_NotSetYet = true;
        private static bool ButtonForeColor_NotSetYet = true;
        private static bool ButtonBorderColor_NotSetYet = true;
        /// <summary>
        /// Backing value for ButtonBorderSize; it stays 0 until a parse succeeds.
        /// </summary>
        private static int zz_ButtonBorderSize = 0;
        private static bool ButtonBorderSize_NotSetYet = true;
        private static bool ButtonMouseOverBackColor_NotSetYet = true;
        private static bool ButtonMouseDownBackColor_NotSetYet = true;
        private static bool ButtonFlatStyle_NotSetYet = true;

        #endregion

        #region Private Static Class Variables

        /// <summary>
        /// Cached string settings, each null until its getter finds a non-null value.
        /// </summary>
        private static string zz_DesktopForm;
        private static string zz_QuickLaunchForm;
        private static string zz_ShutdownMenu;
        private static string zz_RegistryRoot;
        private static string zz_LogName;
        private static string zz_ApplicationName;
        /// <summary>
        /// Cached colors, each holding the default Color until its getter has run without an
        /// exception.
        /// </summary>
        private static Color zz_MenuBackColor;
        private static Color zz_MenuForeColor;
        private static Color zz_ButtonBackColor;
        private static Color zz_ButtonForeColor;
        private static Color zz_ButtonBorderColor;
        private static Color zz_ButtonMouseOverBackColor;
        private static Color zz_ButtonMouseDownBackColor;

        private static FlatStyle zz_ButtonFlatStyle;

        #endregion
    }
}
