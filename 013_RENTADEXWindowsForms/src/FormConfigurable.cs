#region Using Directives

using System;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

using RENTADEX.Windows.Forms.Controls;
using RENTADEX.Utility;
using RENTADEX.Logging;

#endregion Using Directives

#region Namespace RENTADEX.Windows.Forms

namespace RENTADEX.Windows.Forms
{
    #region Class FormConfigurable

    /// <summary>
    /// This is a form whose contents aka controls and some configurable 
    /// properties are defined by adding in the value of an attribute
    /// </summary>
    /// <example>
    ///    FormConfigurable form = new
    ///      FormConfigurable("c:\\StartupForm.xml");
    ///    
    ///    form.ShowDialog();
    /// </example>
    public class FormConfigurable : Form, IConfigurable
    {
        #region Private Variables

        /// <summary>
        /// When processing a configuration file, store in a 
        /// list the buttons that were configured so that 
        /// they can be controlled from outside the assembly
        /// </summary>
        private List<ButtonConfigurable> ButtonsAddedFromConfig;

        /// <summary>
        /// XmlElement which is the section Form in the configuration
        /// </summary>
        private XmlElement formXmlElement = null;

        /// <summary>
        /// Convenience reference to the Buttons section in the configuration
        /// </summary>
        private XmlElement buttonsXmlElement = null;

        /// <summary>
        /// Convenience reference to the Labels section in the configuration
        /// </summary>
        private XmlElement labelsXmlElement = null;

        /// <summary>
        /// Controls whether the form a button appears on
        /// closes before the button's action executes
        /// </summary>
        private bool zz_CloseFormBeforeExecuteAction = false;

        /// <summary>
        /// Built in form opened as the admin form
        /// </summary>
        private static string zz_AdminForm;

        /// <summary>
        /// Path to the xml configuration file of this form
        /// </summary>
        private string zz_ConfigurationFileName = string.Empty;

        /// <summary>
        /// Many desktop applications/forms are written in such a way that alt-f4 will exit the
        /// application.  I don't want the users of my forms to exit my apps this way
        /// so this is configurable
        /// </summary>
        private bool zz_AllowAltF4toCloseForm = false;

        /// <summary>
        /// This affects the behavior of the Alt-F4 keydown as described above
        /// </summary>
        private bool zz_IsDesktopForm = false;

        /// <summary>
        /// For those buttons in the form that are part of the binary design
        /// than we would also like the tooltips to be configurable
        /// </summary>
        private ToolTip zz_ToolTip = new ToolTip();

        /// <summary>
        /// Some users have monitors that support different visible 
        /// resolutions.  This configurable property allows us 
        /// to control centering this form on those monitors
        /// </summary>
        private bool zz_CenterForm = true;

        /// <summary>
        /// We would like to be able to tweek the appearance via
        /// rendering programming in the Paint Event methods meaning
        /// that we want to control the BackgroundColors of the form and controls.
        /// This forces us to handle transparency in a slightly different way.
        /// This configurable property is meant to be used along with
        /// Form.BackColor = Color.PeachPuff and, if the form has labels on it, Label.BackColor = Color.PeachPuff.
        /// If these colors conflict with what you want to use it is suggested
        /// that you use a less used color (those not used to often)
        /// </summary>
        private bool zz_TransparentBackColorEnabled = false;

        /// <summary>
        /// If this configurable property is set,
        /// once the main form has survived insteading an
        /// event handler to the LostForcus event 
        /// to close itself
        /// </summary>
        private bool zz_CloseFormOnLoseForcus = false;

        /// <summary>
        /// We can configure the form (for somereason!)
        /// to stay as top most at all times
        /// </summary>
        private Timer keepOnTopTimer = null;

        /// <summary>
        /// Determines whether or not to instace a Timer
        /// event to bring form to top
        /// </summary>
        private bool zz_KeepFormOnTop = false;

        /// <summary>
        /// This controls a shared variable so that this 
        /// value can be referenced easier by inheriting forms
        /// </summary>
        private static Color zz_DefaultForeColor;

        /// <summary>
        /// See discussion above about DefaultForeColor
        /// </summary>
        private static Color zz_DefaultBackColor;

        /// <summary>
        /// Used to get the main displayed form for the App
        /// </summary>
        private static Form zz_MainControllingForm = null;

        /// <summary>
        /// The build in forms that this can display have
        /// fixed sizes...therefore make sure that
        /// the build in forms can display the correct size
        /// </summary>
        private int forceHeight=0;
        private int forceWidth=0;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// Controls behavior above as described
        /// </summary>
        public bool CloseFormBeforeExecuteAction
        {
            get
            {
                return this.zz_CloseFormBeforeExecuteAction;
            }
            set
            {
                this.zz_CloseFormBeforeExecuteAction = value;
            }
        }

        /// <summary>
        /// Type name of the built in form displayed on Ctrl+Alt+F3
        /// </summary>
        public static string AdminForm
        {
            get
            {
                return FormConfigurable.zz_AdminForm;
            }
            set
            {
                FormConfigurable.zz_AdminForm = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public string ConfigurationFileName
        {
            get
            {
                return this.zz_ConfigurationFileName;
            }
            set
            {
                this.zz_ConfigurationFileName = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool AllowAltF4toCloseForm
        {
            get
            {
                return this.zz_AllowAltF4toCloseForm;
            }
            set
            {
                this.zz_AllowAltF4toCloseForm = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool IsDesktopForm
        {
            get
            {
                return this.zz_IsDesktopForm;
            }
            set
            {
                this.zz_IsDesktopForm = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public ToolTip ToolTip
        {
            get
            {
                return this.zz_ToolTip;
            }
            set
            {
                this.zz_ToolTip = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool CenterForm
        {
            get
            {
                return this.zz_CenterForm;
            }
            set
            {
                this.zz_CenterForm = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool TransparentBackColorEnabled
        {
            get
            {
                return this.zz_TransparentBackColorEnabled;
            }
            set
            {
                this.zz_TransparentBackColorEnabled = value;

                // Only enabling changes the form. TransparencyKey and BackColor are both set to
                // PeachPuff, so every PeachPuff pixel of the form becomes see-through. Setting
                // false just stores the flag and leaves the key and the color as they were.
                if (this.zz_TransparentBackColorEnabled)
                {
                    SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                    this.TransparencyKey = Color.PeachPuff;
                    this.BackColor = Color.PeachPuff;
                }
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool CloseFormOnLoseForcus
        {
            get
            {
                return this.zz_CloseFormOnLoseForcus;
            }
            set
            {
                try
                {
                    // The handler is removed first so that setting true repeatedly attaches it
                    // only once. Removing a handler that is not attached does nothing.
                    this.Deactivate -= new EventHandler(this.CloseAndDispose);
                }
                catch 
                { }

                if (value)
                {
                    // Deactivate fires when the form loses activation, which then closes and
                    // disposes it.
                    this.Deactivate += new EventHandler(this.CloseAndDispose);
                }

                this.zz_CloseFormOnLoseForcus = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public bool KeepFormOnTop
        {
            get
            {
                return this.zz_KeepFormOnTop;
            }
            set
            {
                try
                {
                    this.zz_KeepFormOnTop = value;

                    if (value)
                    {
                        this.keepOnTopTimer = new Timer();
                        // Each tick reasserts TopMost, so with an Interval of 1500 ms the form is
                        // pushed back on top every 1.5 seconds for as long as the timer runs.
                        this.keepOnTopTimer.Tick += new EventHandler(this.ForceWindowToTop);

                        // So...once the Form is instantiated, 
                        // we want to set the time after 
                        // which it starts firing once
                        // for example 1000 is a second
                        this.keepOnTopTimer.Interval = 1500;

                        // This starts the whole thing!
                        this.keepOnTopTimer.Start();
                    }
                    else if (this.keepOnTopTimer != null)
                    {
                        // Release resources
                        this.keepOnTopTimer.Stop();
                        // The field keeps the disposed timer; setting true again creates a new
                        // one.
                        this.keepOnTopTimer.Dispose();
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public static Color DefaultForeColor
        {
            get
            {
                return zz_DefaultForeColor;
            }
            set
            {
                zz_DefaultForeColor = value;
            }
        }

        /// <summary>
        /// Controls behavior as above
        /// </summary>
        public static Color DefaultBackColor
        {
            get
            {
                return zz_DefaultBackColor;
            }
            set
            {
                zz_DefaultBackColor = value;
            }
        }

        /// <summary>
        /// Used to get the main displayed form for the App
        /// </summary>
        public static Form MainControllingForm
        {
            get { return FormConfigurable.zz_MainControllingForm; }
            set { FormConfigurable.zz_MainControllingForm = value; }
        }
	
	    #endregion Public Properties
	
        #region Constructor

        /// <summary>
        /// Primary Constructor, takes the path to the xml configuration file
        /// </summary>
        /// <param name="configFileName"></param>
        public FormConfigurable(string configFileName)
        {
            this.ConfigurationFileName = configFileName;
            // Colors are copied from the static defaults when the form is constructed.
            // DefaultBackColor and DefaultForeColor must therefore be set before the form is
            // created to take effect.
            this.BackColor = FormConfigurable.DefaultBackColor;
            this.ForeColor = FormConfigurable.DefaultForeColor;
        }

        /// <summary>
        /// Process MainForm.xml
        /// </summary>
        /// <param name="configFileName"></param>
        /// <param name="mainControllingForm"></param>
        public FormConfigurable(string configFileName, Form mainControllingForm)
            : this(configFileName)
        {
            // MainControllingForm is static, so every form built with this constructor replaces
            // the value for the whole application.
            FormConfigurable.MainControllingForm = mainControllingForm;
        }

        #endregion Constructor

        #region Virtual Methods

        /// <summary>
        /// Overridden from base form
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Enables double buffering of the form
            this.DoubleBuffered = true;

            // Suppress formatting of form until done with processing
            // the configuration file
            this.SuspendLayout();
            // The form stays hidden with layout suspended while the file is applied, so controls
            // and size are not drawn step by step.
            this.Visible = false;

            this.ConfigureForm();

            // Show
            this.ResumeLayout();
            this.Visible = true;
        }

        /// <summary>
        /// Starting point for processing either main config file or secondary configuration files
        /// </summary>
        public virtual void ConfigureForm()
        {
            // This instructs the main form to evaluate key input
            // prior to handing off to the controlls on the form
            // this setting is important in when the handling of form specific
            // characteristics is important
            this.KeyPreview = true;

            // This addes handling the special case KeyDown for key "F3" now that
            // the form exists
            this.KeyDown += new KeyEventHandler(this.Handle_KeyDown);

            // Configuration runs before centering and resizing because it sets the size and the
            // CenterForm flag that the next steps read.
            this.ProcessConfigurationFile();
            
            // If we can, display the form where we want it
            if (this.CenterForm)
            {
                CenterToScreen();
            }

            // Height and Width from the file first set the outer Size. Here the same numbers are
            // applied to the client area: Height 480 and Width 640 give a 640 x 480 client area
            // inside a larger outer window. Both must be above zero. This runs after centering, so
            // centering used the earlier size.
            if (this.forceHeight > 0
                && this.forceWidth > 0)
            {
                this.ClientSize = new Size(this.forceWidth, this.forceHeight);
            }
        }

        /// <summary>
        /// Parses out the XmlElements for form, buttons, labels in configuration file
        /// and sends them to the appropriate methods
        /// </summary>
        public virtual void ProcessConfigurationFile()
        {
            try
            {
                System.String configurationFile = ConfigurationFileName;
                XmlDocument doc = new XmlDocument();

                // A bare file name with no slash or backslash is resolved against the startup
                // folder, so "MainForm.xml" becomes StartupPath\MainForm.xml. Any name containing
                // a separator is passed to Load unchanged.
                if ((configurationFile.IndexOf('\\')) < 0
                    && (configurationFile.IndexOf('/')) < 0)
                {
                    configurationFile = Application.StartupPath + @"\" + configurationFile;
                }

                doc.Load(configurationFile);
                this.formXmlElement = doc.DocumentElement;
                // Form settings must be processed first, because that pass stores the Buttons and
                // Labels sections the next two calls read.
                ProcessFormConfiguration();
                ProcessButtonConfigurations();
                ProcessLabelConfigurations();

            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or bad XML, is logged and swallowed. The
                // form still shows with whatever was added before the failure.
                StringBuilder misc = new StringBuilder();

                try
                {
                    misc.Append("Config File Name: ");
                    misc.Append(this.ConfigurationFileName);
                }
                catch
                { }

                EventLogger.WriteEvent_Error(misc.ToString(), ex);
            }
        }

        /// <summary>
        /// In addition to those properties assigned from the attribute value in the configuration file, for the Form, for example
        /// BackColor
        /// Width
        /// Etc
        /// This method calls methods to re-initialize the config file (the default is MainForm.xml) if the Function
        /// 'Admin' is invoked
        /// </summary>
        public virtual void ProcessFormConfiguration()
        {
            // Only child elements are visited; comments and other node types are skipped.
            foreach (XmlElement xmlElementFormSetting in this.formXmlElement.SelectNodes("*"))
            {
                // Element names are matched case-insensitively here. Names passed on to
                // SetPropertyFromString must match the property's exact case, because GetProperty
                // is case-sensitive.
                switch (xmlElementFormSetting.Name.ToLower())
                {
                    case "buttons":
                        this.buttonsXmlElement = xmlElementFormSetting;
                        break;
                    case "labels":
                        this.labelsXmlElement = xmlElementFormSetting;
                        break;
                    case "tooltip":
                        this.ProcessAndReturnToolTipFromConfiguration(xmlElementFormSetting);
                        break;
                    case "usercontrol":
                        this.ProcessAndReturnUserControlFromConfiguration(xmlElementFormSetting);
                        break;
                    default:
                        SetPropertyFromString(this, xmlElementFormSetting.Name, xmlElementFormSetting.InnerText);

                        // Height and Width are also remembered so ConfigureForm can force the
                        // client size. int.Parse throws on non-integer text, which ends processing
                        // of the whole file in the caller's catch.
                        if (xmlElementFormSetting.Name.ToLower().Equals("height"))
                        {
                            forceHeight = int.Parse(xmlElementFormSetting.InnerText);
                        }
                        if (xmlElementFormSetting.Name.ToLower().Equals("width"))
                        {
                            forceWidth = int.Parse(xmlElementFormSetting.InnerText);
                        }
                        break;
                }
            }
            // Setup to garbage collect
            this.formXmlElement = null;
        }

        /// <summary>
        /// Adds buttons to the form configured in the Buttons configuration
        /// </summary>
        public virtual void ProcessButtonConfigurations()
        {
            if (this.buttonsXmlElement == null)
            {
                return;
            }

            // The list is rebuilt on each call and holds only the buttons from this pass.
            this.ButtonsAddedFromConfig = new List<ButtonConfigurable>();
            int counter = 0;

            foreach (XmlElement xmlElementAnyButton in buttonsXmlElement.SelectNodes("*"))
            {
                // The counter counts every child element, not only buttons. An unnamed button that
                // is the third child therefore becomes "Button3".
                counter++;

                if (xmlElementAnyButton.Name.ToLower() == "button")
                {
                    ButtonConfigurable button = new ButtonConfigurable();

                    // Defer to the configuration file if a Button Action
                    // closes the controlling form prior to executing the Action
                    button.CloseCurrentFormBeforeExecuteAction = this.CloseFormBeforeExecuteAction;

                    // Child elements are applied in file order. A
                    // CloseCurrentFormBeforeExecuteAction element here overrides the form-wide
                    // value copied above, and a later element overrides an earlier one for the
                    // same property.
                    foreach (XmlElement xmlElementSetting in xmlElementAnyButton.SelectNodes("*"))
                    {
                        switch (xmlElementSetting.Name.ToLower())
                        {
                            case "application":
                                button.ActionApplicationStartInfo = ProcessAndReturnApplicationFromConfiguration(xmlElementSetting);
                                break;
                            case "form":
                                button.ActionFormStartInfo = ProcessAndReturnFormStartInfoFromConfiguration(xmlElementSetting);
                                break;
                            case "tooltip":
                                // Tooltip text is treated as a resource key when the resource
                                // manager is enabled.
                                if (ApplicationController.ResourceManagerEnabled)
                                {
                                    this.ToolTip.SetToolTip(button, ApplicationController.GetTranslation(xmlElementSetting.InnerText));
                                }
                                else
                                {
                                    this.ToolTip.SetToolTip(button, xmlElementSetting.InnerText);
                                }

                                break;
                            case "backgroundimage":
                                // This is going to be a push button so by default if we
                                // do not explicitly assign the second image
                                // that part of the UI is useless
                                SetPropertyFromString(button, "BackgroundImageMouseUp", xmlElementSetting.InnerText);
                                SetPropertyFromString(button, "BackgroundImage", xmlElementSetting.InnerText);
                                break;
                            default:
                                SetPropertyFromString(button, xmlElementSetting.Name, xmlElementSetting.InnerText);
                                break;
                        }
                    }

                    if (button.Name.Length == 0)
                    {
                        button.Name = "Button" + counter.ToString();
                    }

                    // AutoSize is turned off after the settings are applied so the configured size
                    // is kept.
                    button.AutoSize = false;
                    // Avoid the mouse leave button disappear bug
                    Controls.Add(button);
                    this.ButtonsAddedFromConfig.Add(button);


                }
            }
            // Setup to garbage collect
            this.buttonsXmlElement = null;
        }

        /// <summary>
        /// Adds labels to the form per the Lables configuration
        /// </summary>
        public virtual void ProcessLabelConfigurations()
        {
            if (this.labelsXmlElement == null)
            {
                return;
            }

            int counter = 0;

            foreach (XmlElement xmlElementAnyLabel in labelsXmlElement.SelectNodes("*"))
            {
                counter++;

                // Any element whose name starts with "label", such as Label1 or labelTitle,
                // becomes a label. The counter still counts every child, not only labels.
                if ("label" == xmlElementAnyLabel.Name.ToLower().Substring(0, "label".Length))
                {
                    Controls.Label label = new Controls.Label();

                    foreach (XmlElement xmlElementValue in xmlElementAnyLabel.SelectNodes("*"))
                    {
                        switch (xmlElementValue.Name.ToLower())
                        {
                            case "font":
                                label.Font = ProcessAndReturnFont(xmlElementValue);
                                break;
                            default:
                                SetPropertyFromString(label, xmlElementValue.Name, xmlElementValue.InnerText);
                                break;
                        }
                    }

                    // Unnamed labels are named by their position among the children, e.g.
                    // "Label2".
                    if (label.Name.Length == 0)
                    {
                        label.Name = "Label" + counter.ToString();
                    }

                    label.AutoSize = false;
                    Controls.Add(label);
                }
            }
            // Setup to garbage collect
            this.labelsXmlElement = null;
        }

        #region Parsers

        /// <summary>
        /// Parses out the attribute values to create a Font
        /// </summary>
        /// <param name="xmlElementFont"></param>
        /// <returns></returns>
        public virtual System.Drawing.Font ProcessAndReturnFont(XmlElement xmlElementFont)
        {
            System.Drawing.Font font;
            FontStyle fontStyle = FontStyle.Regular;
            string systemFontName = string.Empty;
            // The size starts at -10000 so that a font element without a size makes the Font
            // constructor throw. The catch then returns a font with the form's own font name and
            // size.
            float size = -10000;
            System.String elementName;

            foreach (XmlElement xmlElementValue in xmlElementFont.SelectNodes("*"))
            {
                elementName = xmlElementValue.Name.ToLower();

                switch (elementName)
                {
                    case "systemfontname":
                        systemFontName = xmlElementValue.InnerText;
                        break;
                    case "sizeinpoints":
                    case "size":
                        size = float.Parse(xmlElementValue.InnerText);
                        break;
                    default:
                        break;
                }
            }

            try
            {
                font = new Font(systemFontName, size, fontStyle);
            }
            catch 
            {
                return new System.Drawing.Font(this.Font.SystemFontName, this.Font.Size);
            }

            // In this second pass, each remaining child element is applied as a property of the
            // new font by name. The name, size and fontstyle elements are skipped.
            foreach (XmlElement xmlElementValue in xmlElementFont.SelectNodes("*"))
            {
                elementName = xmlElementValue.Name.ToLower();

                if (elementName.Equals("systemfontname")
                    || elementName.Equals("size")
                    || elementName.Equals("sizeinpoints")
                    || elementName.Equals("fontstyle"))
                {
                    continue;
                }

                SetPropertyFromString(font, xmlElementValue.Name, xmlElementValue.InnerText);
            }

            return font;
        }


        /// <summary>
        /// Parses out the attribute values to create a ButtonApplicationStartInfo ie
        /// functionality for use on a form
        /// </summary>
        /// <param name="xmlElementApp"></param>
        /// <returns></returns>
        public virtual ApplicationStartInfo ProcessAndReturnApplicationFromConfiguration(XmlElement xmlElementApp)
        {
            ApplicationStartInfo applicationStartInfo = new ApplicationStartInfo();

            foreach (XmlElement innerElement in xmlElementApp.SelectNodes("*"))
            {
                switch (innerElement.Name.ToLower())
                {
                    case "processtocontrol":
                        // Each processtocontrol element adds one entry, so repeating the element
                        // builds a list. Every other element sets the property of the same name.
                        applicationStartInfo.ProcessesToControl.Add(innerElement.InnerText);
                        break;
                    default:
                        SetPropertyFromString(applicationStartInfo, innerElement.Name, innerElement.InnerText);
                        break;
                }
            }

            return applicationStartInfo;
        }

        /// <summary>
        /// Parses out the attribute values to create a FormStartInfo ie
        /// a little functioanlity to display a settings form for the
        /// functionality of a form containing the information
        /// </summary>
        /// <param name="xmlElementFormStartInfo"></param>
        /// <returns></returns>
        public virtual FormStartInfo ProcessAndReturnFormStartInfoFromConfiguration(System.Xml.XmlElement xmlElementFormStartInfo)
        {
            FormStartInfo formStartInfo = new FormStartInfo();

            // Every child element is set as the property of the same name.
            foreach (XmlElement formStartInfoProperty in xmlElementFormStartInfo.SelectNodes("*"))
            {
                switch (formStartInfoProperty.Name.ToLower())
                {
                    default:
                        SetPropertyFromString(formStartInfo, formStartInfoProperty.Name, formStartInfoProperty.InnerText);
                        break;
                }
            }

            return formStartInfo;
        }

        /// <summary>
        /// Parses the attribute values to create and return ToolTip settings
        /// </summary>
        /// <param name="xmlElementToolTip"></param>
        /// <returns></returns>
        public virtual void ProcessAndReturnToolTipFromConfiguration(XmlElement xmlElementToolTip)
        {
            // Settings go to the form's shared ToolTip, which the configured buttons also use, so
            // they affect every tooltip on the form.
            foreach (XmlElement any in xmlElementToolTip.SelectNodes("*"))
            {
                switch (any.Name.ToLower())
                {
                    default:
                        SetPropertyFromString(this.ToolTip, any.Name, any.InnerText);
                        break;
                }
            }
        }

        /// <summary>
        /// Parses out the attribute values to add a user control to a form
        /// </summary>
        /// <param name="xmlElementUserControl"></param>
        /// <returns></returns>
        public virtual void ProcessAndReturnUserControlFromConfiguration(XmlElement xmlElementUserControl)
        {
            System.Windows.Forms.UserControl userControl = null;

            // The first pass finds the control type; if the element appears more than once, the
            // last one wins. Without a type the whole element is ignored.
            foreach (XmlElement any in xmlElementUserControl.SelectNodes("*"))
            {
                // user control may not be set...
                if (any.Name.ToLower() == "builtinusercontrolname")
                {
                    userControl = this.GetUserControl(any.InnerText);
                }
            }

            if (userControl == null)
            {
                return;
            }

            // The second pass applies the remaining settings to the created control before it is
            // added to the form.
            foreach (XmlElement any in xmlElementUserControl.SelectNodes("*"))
            {
                switch (any.Name.ToLower())
                {
                    case "builtinusercontrolname":
                        break;
                    default:
                        SetPropertyFromString(userControl, any.Name, any.InnerText);
                        break;
                }
            }

            this.Controls.Add(userControl);
        }

        #endregion Parsers

        #region Utility Methods

        /// <summary>
        ///  Utility function for code to launch an application specified in the xml config file
        /// </summary>
        /// <param name="applicationStartInfo"></param>
        public virtual void LaunchApplication(ApplicationStartInfo applicationStartInfo)
        {
            ApplicationController.OpenApplication(applicationStartInfo);
        }

        /// <summary>
        /// Utility function button events to open a form
        /// </summary>
        /// <param name="formStartInfo"></param>
        public virtual void OpenForm(FormStartInfo formStartInfo)
        {
            FormController.OpenForm(formStartInfo);
        }

        /// <summary>
        /// Allows dynamic spawning of UserControl whose type is referenced by
        /// the string documeted in the configuration file builtinusercontrolname
        /// </summary>
        /// <param name="builtInUserControlName"></param>
        /// <returns></returns>
        public virtual UserControl GetUserControl(string builtInUserControlName)
        {
            Assembly a = Assembly.GetEntryAssembly();
            // The name must be a full type name, including namespace, of a type in the entry
            // assembly. CreateInstance returns null when no such type exists, and the cast throws
            // for a type that is not a UserControl.
            return (UserControl)a.CreateInstance(builtInUserControlName);
        }

        /// <summary>
        /// Reflection utility method.  This allows a centralized location to handle exceptions and logging
        /// of the property to be set and the value.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="valueFromConfig"></param>
        private void SetPropertyFromString(object target, string propertyName, string valueFromConfig)
        {
            string translatedStringValue = valueFromConfig;
            PropertyInfo pi = null;

            try
            {
                // Every failure here, such as an unknown property name, a missing image file or a
                // value that cannot be converted, is logged and swallowed. One bad setting
                // therefore does not stop the rest of the configuration.
                pi = target.GetType().GetProperty(propertyName);

                // Image properties take a file path rather than a converted string value.
                if (pi.PropertyType.Equals(typeof(Image)))
                {
                    // First we assume that the file name in the config is a
                    // image value name, e.g. IC_OpenForm
                    if (ApplicationController.ResourceManagerEnabled == true)
                    {
                        translatedStringValue = ApplicationController.GetTranslation(translatedStringValue);
                    }

                    // Forward slashes become backslashes, and the result is trimmed before the
                    // path test below.
                    translatedStringValue = translatedStringValue.Replace('/', '\\');
                    System.String file = translatedStringValue.Trim();

                    // Check if full path otherwise grab application start path
                    if (file[1] != ':')
                    {
                        // A second character of ':' marks a drive path, which is used as is.
                        // Otherwise the path is taken relative to the startup folder with one
                        // leading backslash dropped, so "images/ok.png" and "\images\ok.png" both
                        // become StartupPath\images\ok.png.
                        if (file[0] == '\\')
                        {
                            file = file.Substring(1);
                        }
                        file = Application.StartupPath + @"\" + file;
                    }

                    ReflectionHelper.SetPropertyFromValue(target, propertyName, Image.FromFile(file));
                }
                else
                {
                    ReflectionHelper.SetPropertyFromStringValue(target, pi, translatedStringValue);
                }
            }
            catch(Exception ex)
            {
                StringBuilder misc = new StringBuilder();

                try
                {
                    misc.Append("RENTADEX ERROR TEXT BEGIN: \n");
                    misc.Append("Object: ");
                    misc.Append(target.GetType().Name);
                    misc.Append("\nPropertyName: ");
                    misc.Append(pi.Name);
                    misc.Append("\nPropertyType: ");
                    misc.Append(pi.PropertyType.Name);
                    misc.Append("\nValue: ");
                    misc.Append(translatedStringValue.ToString());
                    misc.Append("\nRENTADEX ERROR TEXT BEGIN: ");
                }
                catch
                { }
                EventLogger.WriteEvent_Error(misc.ToString(), ex);
            }
        }

        #endregion Utility Methods

        #region Event Handlers

        /// <summary>
        /// Just like the user control, a form is a control that will take
        /// key input.  This method handles key input for the control
        /// building the F3 key shortlut
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_KeyDown(object sender, KeyEventArgs e)
        {
            // Because 'Administrator Mode' could be any type of form we control how that
            // happens inside this class
            if (e.Alt && e.Control && e.KeyCode == Keys.F3)
            {
                // Going through OpenForm applies the controller's key check, so pressing the keys
                // again focuses an admin form that is still open instead of creating another.
                FormStartInfo formStartInfo = new FormStartInfo();
                formStartInfo.BuiltInFormName = FormConfigurable.AdminForm;
                formStartInfo.FormType = FormType.BuiltIn;
                this.OpenForm(formStartInfo);
            }
            else if (e.Alt && e.KeyCode == Keys.F4 && this.AllowAltF4toCloseForm == false)
            {
                // Alt+F4 is marked handled unless AllowAltF4toCloseForm is true.
                e.SuppressKeyPress = true;
                
                // Then allow this event to bubble down to the desktop for shutdown
                if(this.IsDesktopForm)
                {
                    // A desktop form shows the shutdown menu, itself a configurable form, as a
                    // modal dialog and disposes it once it closes.
                    FormConfigurable incontrol = new FormConfigurable(AppSettingsBase.ShutdownMenu);
                    incontrol.ShowDialog();

                    try
                    {
                        incontrol.Dispose();
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// If a form needs to be on top instance one of these event handlers
        /// </summary>
        /// <param name="o"></param>
        /// <param name="dontcare"></param>
        private void ForceWindowToTop(object o, EventArgs dontcare)
        {
            // Called on every timer tick; see KeepFormOnTop.
            this.TopMost = true;
        }

        /// <summary>
        /// If dispose is called release these resources in this order
        /// </summary>
        /// <param name="o"></param>
        /// <param name="dontcare"></param>
        protected void CloseAndDispose(object o, EventArgs dontcare)
        {
            // Close runs first so the closing events are raised before the form is disposed.
            this.Close();
            this.Dispose();
        }
        #endregion Event Handlers
        #endregion Virtual Methods
    }
    #endregion Class FormConfigurable
}
#endregion Namespace RENTADEX.Windows.Forms
