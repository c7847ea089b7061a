namespace RENTADEX.Windows.Forms
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	using RENTADEX.Logging;
	using RENTADEX.Utility;
	using RENTADEX.Windows.Forms.Controls;

	/// <summary>Instantiate this user control into any form that may need to "self-configure" its contents.</summary>
	public partial class UsercontrolConfigurable : UserControl, IConfigurable
	{
		#region Instance Variables

		#region User Interface Elements

		/// <summary>
		/// Filled by ProcessButtonConfigurations with the buttons it creates. Each pass replaces
		/// the list, and it stays null when the file has no buttons element.
		/// </summary>
		private List<ButtonConfigurable> ButtonsAddedFromConfig;

		#endregion

		#region Private Variables

		/// <summary>
		/// These hold parts of the document only during one processing pass. Each step sets its
		/// element back to null when it has finished with it.
		/// </summary>
		private XmlElement formXmlElement;
		private XmlElement buttonsXmlElement;
		private XmlElement labelsXmlElement;
		/// <summary>
		/// This value is copied into each button as the button is created, so changing it
		/// afterwards does not affect buttons that already exist.
		/// </summary>
		private bool zz_CloseFormBeforeExecuteAction;
		private static string zz_AdminForm;
		private bool zz_AllowAltF4toCloseForm;
		private bool zz_IsDesktopForm;
		private bool zz_TransparentBackColorEnabled;
		private bool zz_CloseFormOnLoseForcus;
		#region Timer
		private Timer keepOnTopTimer;
		#endregion
		private bool zz_KeepFormOnTop;
		/// <summary>
		/// These statics are shared by every instance. They are read only by the file-name
		/// constructor, so set them before constructing.
		/// </summary>
		private static Color zz_DefaultForeColor;
		private static Color zz_DefaultBackColor;
		private static Form zz_MainControllingForm;
		/// <summary>
		/// Set from the Height and Width elements of the file. Both must be positive for the size
		/// to be applied; otherwise the control docks to fill its parent.
		/// </summary>
		private int forceHeight;
		private int forceWidth;
		#endregion // Private Variables

		#region Public Variables

		/// <summary>Container for all components of this user control.</summary>
		private IContainer components;

		/// <summary>
		/// A name without a slash or backslash is resolved against the application's startup folder
		/// when it is loaded.
		/// </summary>
		private string zz_ConfigurationFileName = string.Empty;
		private ToolTip zz_ToolTip = new ToolTip();
		private bool zz_CenterForm = true;

		#endregion // Public Variables

		#endregion // Instance Variables
		#region Constructor(s)

		/// <summary>Constructor for the "self configuring" user control.</summary>
		public UsercontrolConfigurable() 
		{
			InitializeComponent();
		}
		
		#endregion // Constructor(s)
		#region Properties

		#region CloseFormBeforeExecuteAction

		/// <summary>
		/// Gets or sets the CloseFormBeforeExecuteAction.
		/// </summary>
		/// <value>The CloseFormBeforeExecuteAction.</value>
		public bool CloseFormBeforeExecuteAction
		{
			get
			{
				return zz_CloseFormBeforeExecuteAction;
			}
			set
			{
				zz_CloseFormBeforeExecuteAction = value;
			}
		}
		#endregion // CloseFormBeforeExecuteAction
		#region AdminForm

		/// <summary>Gets or sets the name of the "AdminForm".</summary>
		/// <value>The string name of the "AdminForm".</value>
		public static string AdminForm
		{
			get { return zz_AdminForm; }
			set { zz_AdminForm = value; }
		}
		#endregion // AdminForm
		#region ConfigurationFileName

		/// <summary>Gets or sets the configuration filename.</summary>
		/// <value>The configuration filename.</value>
		public string ConfigurationFileName
		{
			get
			{
				return zz_ConfigurationFileName;
			}
			set
			{
				zz_ConfigurationFileName = value;
			}
		}
		#endregion // ConfigurationFileName
		#region AllowAltF4toCloseForm

		/// <summary>Gets or sets a value indicating whether [allow alt F4to close form].</summary>
		/// <value><c>true</c> if [allow alt F4to close form]; otherwise, <c>false</c>.</value>
		public bool AllowAltF4toCloseForm
		{
			get { return zz_AllowAltF4toCloseForm; }
			set { zz_AllowAltF4toCloseForm = value; }
		}
		#endregion // AllowAltF4toCloseForm
		#region IsDesktopForm

		/// <summary>Gets or sets a value indicating whether [is desktop form].</summary>
		/// <value><c>true</c> if [is desktop form]; otherwise, <c>false</c>.</value>
		public bool IsDesktopForm
		{
			get { return zz_IsDesktopForm; }
			set { zz_IsDesktopForm = value; }
		}
		#endregion // IsDesktopForm
		#region ToolTip

		/// <summary>Gets or sets the tool tip.</summary>
		/// <value>The tool tip.</value>
		public ToolTip ToolTip
		{
			get
			{
				return zz_ToolTip;
			}
			set
			{
				zz_ToolTip = value;
			}
		}
		#endregion // ToolTip
		#region CenterForm

		/// <summary>Gets or sets a value indicating whether this <see cref="UsercontrolConfigurable"/> is CenterForm.</summary>
		/// <value><c>true</c> if CenterForm; otherwise, <c>false</c>.</value>
		public bool CenterForm
		{
			get
			{
				return zz_CenterForm;
			}
			set
			{
				zz_CenterForm = value;
			}
		}
		#endregion // CenterForm
		#region TransparentBackColorEnabled

		/// <summary>Gets or sets a value indicating whether [transparent back color enabled].</summary>
		/// <value><c>true</c> if [transparent back color enabled]; otherwise, <c>false</c>.</value>
		public bool TransparentBackColorEnabled
		{
			get
			{
				return zz_TransparentBackColorEnabled;
			}
			set
			{
				zz_TransparentBackColorEnabled = value;
				// Setting false does not undo the style or the colour set here.
				if (zz_TransparentBackColorEnabled)
				{
					this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
					this.BackColor = System.Drawing.Color.PeachPuff;
				}
			}
		}
		#endregion // TransparentBackColorEnabled
		#region CloseFormOnLoseForcus

		/// <summary>Gets or sets a value indicating whether [close form on lose focus].</summary>
		/// <value><c>true</c> if [close form on lose focus]; otherwise, <c>false</c>.</value>
		public bool CloseFormOnLoseForcus
		{
			get
			{
				return zz_CloseFormOnLoseForcus;
			}
			set
			{
				zz_CloseFormOnLoseForcus = value;
			}
		}
		#endregion // CloseFormOnLoseForcus
		#region KeepFormOnTop

		/// <summary>Gets or sets a value indicating whether [keep form on top].</summary>
		/// <value><c>true</c> if [keep form on top]; otherwise, <c>false</c>.</value>
		public bool KeepFormOnTop
		{
			get
			{
				return zz_KeepFormOnTop;
			}
			set
			{
				// The flag is stored before anything else, so it keeps the new value even if an
				// exception from the timer is swallowed below.
				try
				{
					zz_KeepFormOnTop = value;
					// Every assignment of true creates and starts a timer that calls
					// ForceWindowToTop every 1500 ms, that is every 1.5 seconds.
					if (value)
					{
						keepOnTopTimer = new Timer();
						keepOnTopTimer.Tick += new EventHandler(ForceWindowToTop);
						keepOnTopTimer.Interval = 1500;
						keepOnTopTimer.Start();
					}
					else
					{
						// The timer is null when true has never been assigned.
						if (keepOnTopTimer != null)
						{
							keepOnTopTimer.Stop();
							keepOnTopTimer.Dispose();
						}
					}
				}
				catch
				{}
			}
		}
		#endregion // KeepFormOnTop
		#region DefaultForeColor

		/// <summary>
		/// Gets or sets the default fore color.
		/// </summary>
		/// <value>The default fore color.</value>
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
		#endregion // DefaultForeColor
		#region DefaultBackColor

		/// <summary>
		/// Gets or sets the default color of the back.
		/// </summary>
		/// <value>The default color of the back.</value>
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
		#endregion // DefaultBackcolor
		#region MainControllingForm

		/// <summary>
		/// Gets or sets the main form.
		/// </summary>
		/// <value>The main form.</value>
		public static Form MainControllingForm
		{
			get
			{
				return zz_MainControllingForm;
			}
			set
			{
				zz_MainControllingForm = value;
			}
		}
		#endregion // MainControllingForm
		#endregion // Properties
		#region Constructor(s)

		/// <summary>
		/// Initializes a new instance of the <see cref="UsercontrolConfigurable"/> class.
		/// </summary>
		/// <param name="configFileName">Name of the config file.</param>
		public UsercontrolConfigurable(string configFileName)
		{
			// This constructor does not chain to the parameterless one, so InitializeComponent is
			// not run and components stays null. Dispose checks for that.
			ConfigurationFileName = configFileName;
			
			// The static defaults are copied once. Later changes to them do not recolour controls
			// that already exist.
			this.BackColor = UsercontrolConfigurable.DefaultBackColor;

			this.ForeColor = UsercontrolConfigurable.DefaultForeColor;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="UsercontrolConfigurable"/> class with the specified file name using the specified main form.
		/// </summary>
		/// <param name="configFileName">Name of the config file.</param>
		/// <param name="mainControllingForm">The main controlling form.</param>
		public UsercontrolConfigurable(string configFileName, Form mainControllingForm) : this (configFileName)
		{
			// This is a static property, so the last control built with this overload sets it for
			// all instances.
			MainControllingForm = mainControllingForm;
		}
		#endregion // Constructor(s)

		#region Events
	
		/// <summary>Processes when the user control is loaded.</summary>
		/// <param name="e">The arguments passed to the underlying load event.</param>
		protected override void OnLoad(EventArgs e)
		{
			// Load handlers run inside base.OnLoad, so they see the control before the
			// configuration has been applied.
			base.OnLoad(e);
			this.DoubleBuffered = true;
			// The control is hidden and layout is suspended while the file creates controls, so
			// the finished set appears at once.
			this.SuspendLayout();
			this.Visible = false;
			ConfigureForm();
			this.ResumeLayout();
			this.Visible = true;
		}	
		
		#endregion // Events

		#region Configurations/Processing Methods
		#region Main Config/Processing

		/// <summary>Processes the configuration file and sizes the user control accordingly.</summary>
		public virtual void ConfigureForm()
		{
			// Sizing comes after processing because forceHeight and forceWidth are only filled
			// while the file is read.
			ProcessConfigurationFile();

			if (forceHeight > 0 && forceWidth > 0)
			{
				this.ClientSize = new System.Drawing.Size(forceWidth, forceHeight);
			}
			else
			{
				this.Dock = DockStyle.Fill;
			}

			// Lets controls placed beyond the visible area be reached by scrolling.
			this.AutoScroll = true;
		}

		/// <summary>Loads the configuration file and processes its form, button and label settings.</summary>
		public virtual void ProcessConfigurationFile()
		{
			try
			{
				string fileName = ConfigurationFileName;
				XmlDocument xmlDoc = new XmlDocument();			
				// With no resolver, DTDs and entities that the file references externally are not
				// fetched.
				xmlDoc.XmlResolver = null;

				// if file name does not have a path, must append base path for current assembly
				if ((fileName.IndexOf('\\') < 0) && (fileName.IndexOf('/') < 0))
				{
					fileName = Application.StartupPath + "\\" + fileName;
				}

				// If the file is missing, the control stays empty and nothing is logged.
				if (File.Exists(fileName))
				{	
					xmlDoc.Load(fileName);
					formXmlElement = xmlDoc.DocumentElement;
					// The form pass must run first, because it is what finds the buttons and
					// labels elements that the next two steps read.
					ProcessFormConfiguration();
					ProcessButtonConfigurations();
					ProcessLabelConfigurations();
				}
			}
			catch (Exception ex)
			{
				StringBuilder sb = new StringBuilder();
				try
				{
					sb.Append("Config File Name: ");
					sb.Append(ConfigurationFileName);
				}
				catch
				{
					// Will Catch Exception On NET CF
				}

				EventLogger.WriteEvent_Error(sb.ToString(), ex);
			}
		}

		/// <summary>Applies the form level settings from the configuration file.</summary>
		public virtual void ProcessFormConfiguration()
		{		
			// Only child elements are visited; comments and other node types are skipped.
			// Names are matched here ignoring case.
			foreach (XmlElement childElement in formXmlElement.SelectNodes("*"))
			{
				switch (childElement.Name.ToLower())
				{
					case "buttons":
						// This element is only remembered here and is processed later. If it
						// appears twice, the last one wins.
						buttonsXmlElement = childElement;
						break;

					case "labels":
						labelsXmlElement = childElement;
						break;

					case "tooltip":
						ProcessAndReturnToolTipFromConfiguration(childElement);
						break;

					case "usercontrol":
						// The built-in user control is added now, so it comes before the
						// configured buttons and labels in Controls.
						ProcessAndReturnUserControlFromConfiguration(childElement);
						break;

					default:
						// Unrecognised element names are treated as property names of this
						// control.
						SetPropertyFromString(this, childElement.Name, childElement.InnerText);
						
						if (childElement.Name.ToLower() == "height")
						{
							// int.Parse throws on text that is not an integer, which abandons the
							// rest of the file through the outer catch.
							forceHeight = int.Parse(childElement.InnerText);
						}
						if (childElement.Name.ToLower() == "width")
						{
							forceWidth = int.Parse(childElement.InnerText);
						}
						break;
				}
			}	

			formXmlElement = null;
		}
		
		/// <summary>Creates the button elements listed in the button configuration tag.</summary>
		public virtual void ProcessButtonConfigurations()
		{
			if (buttonsXmlElement == null) 
			{
				return;
			}
			
			ButtonsAddedFromConfig = new List<ButtonConfigurable>();
			// Every child element is counted, not only buttons. For example, a button that is the
			// third child becomes "Button3" even if it is only the second button.
			int buttonNumber = 0;
			foreach (XmlElement childElement in buttonsXmlElement.SelectNodes("*"))
			{	
				buttonNumber++;
			
				if (childElement.Name.ToLower() == "button") 
				{
					ButtonConfigurable newButton = new ButtonConfigurable();
					newButton.CloseCurrentFormBeforeExecuteAction = CloseFormBeforeExecuteAction;

					foreach (XmlElement buttonElement in childElement.SelectNodes("*"))
					{
						switch (buttonElement.Name.ToLower()) 
						{
							case "application":
								newButton.ActionApplicationStartInfo = ProcessAndReturnApplicationFromConfiguration(buttonElement);	
								break;

							case "form":
								newButton.ActionFormStartInfo = ProcessAndReturnFormStartInfoFromConfiguration(buttonElement);
								break;

							case "tooltip":
								// When translation is on, a non-empty Name attribute is used as
								// the lookup key in preference to the element text.
								if (ApplicationController.ResourceManagerEnabled)
								{
									if (buttonElement.HasAttributes && !String.IsNullOrEmpty(buttonElement.GetAttribute("Name")))
									{
										ToolTip.SetToolTip(newButton, ApplicationController.GetTranslation(buttonElement.GetAttribute("Name")));
									}
									else
									{
										ToolTip.SetToolTip(newButton, ApplicationController.GetTranslation(buttonElement.InnerText));
									}
								}
								else
								{
									ToolTip.SetToolTip(newButton, buttonElement.InnerText);
								}
								break;

							case "backgroundimage":
								// The same file becomes both the resting image and the one
								// restored on MouseLeave. It is loaded separately for each
								// property.
								SetPropertyFromString(newButton, "BackgroundImageMouseUp", buttonElement.InnerText);
								SetPropertyFromString(newButton, "BackgroundImage", buttonElement.InnerText);
								break;
							
							default:
								SetPropertyFromString(newButton, buttonElement.Name, buttonElement.InnerText);
								break;
						}
					}
							
					// A Name given in the file wins; otherwise the button is named by its
					// position.
					if (newButton.Name.Length == 0) 
					{
						newButton.Name = "Button" + buttonNumber.ToString();
					}

					newButton.AutoSize = false;
					this.Controls.Add(newButton);	
					ButtonsAddedFromConfig.Add(newButton);
				}
			}

			buttonsXmlElement = null;
		}
		
		/// <summary>Creates the label elements listed in the label configuration tag.</summary>
		public virtual void ProcessLabelConfigurations()
		{
			if (labelsXmlElement == null) 
			{
				return;
			}

			// As with buttons, every child element advances the number used for default names.
			int labelNumber = 0;
			foreach (XmlElement childElement in labelsXmlElement.SelectNodes("*"))
			{	
				labelNumber++;
				
				// Any element whose name starts with "label", ignoring case, is accepted, such as
				// "Label" or "label2".
				if (childElement.Name.ToLower().Substring(0,5) == "label") 
				{
					RENTADEX.Windows.Forms.Controls.Label newLabel = new RENTADEX.Windows.Forms.Controls.Label();
						
					foreach (XmlElement labelElement in childElement.SelectNodes("*"))
					{
						if (labelElement.Name.ToLower() == "font")
						{
							// Font needs an object rather than a string, so it bypasses
							// SetPropertyFromString.
							newLabel.Font = ProcessAndReturnFont(labelElement);
						}
						else 
						{
							SetPropertyFromString(newLabel, labelElement.Name, labelElement.InnerText);
						}
					}

					if (newLabel.Name.Length == 0) 
					{
						newLabel.Name = "Label" + labelNumber.ToString();
					}

					newLabel.AutoSize = false;
					this.Controls.Add(newLabel);
				}
			}
						
			labelsXmlElement = null;
		}
		
		#endregion // Main Config/Processing
		#region Member Config/Processing

		/// <summary>
		/// Initializes a Font according to the XML fragment passed in
		/// </summary>
		/// <param name="xmlElementFont">The XML fragment (extracted from a configuration file representing the desired font characteristics) to process.</param>
		/// <returns>The Font object corresponding to the passed in XML.</returns>
		public virtual Font ProcessAndReturnFont(XmlElement xmlElementFont)
		{
			Font newFont;
			FontStyle fontStyle = FontStyle.Regular;
			string systemFontName = string.Empty;
			// This is a placeholder size. If no size element is present, the Font constructor
			// rejects a size that is not positive and the fallback below is used.
			float sizeInPoints = -10000;

			foreach (XmlElement fontElement in xmlElementFont.SelectNodes("*"))
			{
				string elementName = fontElement.Name.ToLower();
				switch (elementName)
				{
					case "systemfontname":
						systemFontName = fontElement.InnerText;
						break;

					case "size":
					case "sizeinpoints":
						// float.Parse uses the current culture, so "10.5" and "10,5" are read
						// differently depending on the machine.
						sizeInPoints = float.Parse(fontElement.InnerText);
						break;
				}
			}
			
			// Must call the Constructor for font in order to dertermine whether font is valid
			try
			{
				newFont = new Font(systemFontName, sizeInPoints, fontStyle);
			}
				// If font is not valid, default to system font
			catch
			{
				// The fallback takes this control's font name and size and drops anything else
				// read from the file.
				return new Font(Font.SystemFontName, Font.Size);
			}

			// A second pass passes every other element to reflection, skipping the names already
			// handled above.
			foreach (XmlElement fontElement in xmlElementFont.SelectNodes("*"))
			{
				string elementName = fontElement.Name.ToLower();
				switch (elementName)
				{
					case "systemfontname":
					case "size":
					case "sizeinpoints":
					case "fontstyle":
						break;

					default:
						SetPropertyFromString(newFont, fontElement.Name, fontElement.InnerText);
						break;
				}
			}
			return newFont;
		}
							
		/// <summary>
		/// Initializes a ApplicationStartInfo object according to the XML fragment passed in
		/// </summary>
		/// <param name="xmlElementApp">The XML fragment (extracted from a configuration file representing the desired application start information) to process.</param>
		/// <returns>The ApplicationStartInfo object corresponding to the passed in XML.</returns>
		public virtual ApplicationStartInfo ProcessAndReturnApplicationFromConfiguration(XmlElement xmlElementApp)
		{
			ApplicationStartInfo newApplicationStartInfo = new ApplicationStartInfo();
					
			foreach (XmlElement appElement in xmlElementApp.SelectNodes("*"))
			{
				if (appElement.Name.ToLower() == "processtocontrol")
				{
					// Each processtocontrol element adds one entry, so repeated elements
					// accumulate in the list.
					newApplicationStartInfo.ProcessesToControl.Add(appElement.InnerText);
				}
				else 
				{
					SetPropertyFromString(newApplicationStartInfo, appElement.Name, appElement.InnerText);
				}
			}
				
			return newApplicationStartInfo;
		}

		/// <summary>
		/// Initializes a FormStartInfo object according to the XML fragment passed in
		/// </summary>
		/// <returns>The FormStartInfo object corresponding to the passed in XML.</returns>
		/// <param name="xmlElementFormStartInfo">The XML fragment (extracted from a configuration file representing the desired Form start information) to process.</param>
		public virtual FormStartInfo ProcessAndReturnFormStartInfoFromConfiguration(XmlElement xmlElementFormStartInfo)
		{
			FormStartInfo newFormStartInfo = new FormStartInfo();
		
			foreach (XmlElement formElement in xmlElementFormStartInfo.SelectNodes("*"))
			{
				// Every child element name is treated as a property of FormStartInfo.
				SetPropertyFromString(newFormStartInfo, formElement.Name, formElement.InnerText);
			}
				
			return newFormStartInfo;
		}
		
		/// <summary>Populates the tool tip from the configuration file.</summary>
		/// <param name="xmlElementToolTip">The XML fragment (extracted from a configuration file representing the desired tool tip) to process.</param>
		public virtual void ProcessAndReturnToolTipFromConfiguration(XmlElement xmlElementToolTip)
		{
			foreach (XmlElement toolTipElement in xmlElementToolTip.SelectNodes("*"))
			{
				// These properties are set on the current ToolTip instance, which is also the one
				// button tooltips are added to.
				SetPropertyFromString(ToolTip, toolTipElement.Name, toolTipElement.InnerText);
			}
		}

		/// <summary>
		/// Creates the built in user control described by the XML fragment passed in and adds it to this user control.
		/// </summary>
		/// <param name="xmlElementUserControl">The XML fragment (extracted from a configuration file representing the desired user control) to process.</param>
		public virtual void ProcessAndReturnUserControlFromConfiguration(XmlElement xmlElementUserControl)
		{			
			UserControl configureableUserControl = null;

			// If the name element appears more than once, the last one wins. Properties are
			// applied in a second pass, so element order does not matter.
			foreach (XmlElement userControlElement in xmlElementUserControl.SelectNodes("*"))
			{
				if (userControlElement.Name.ToLower() == "builtinusercontrolname")
				{
					configureableUserControl = GetUserControl(userControlElement.InnerText);
				}
			}

			// An unknown type name leaves this null, and nothing is added.
			if (configureableUserControl == null)
			{
				return;
			}

			foreach (XmlElement childElement in xmlElementUserControl.SelectNodes("*"))
			{
				if (childElement.Name.ToLower() != "builtinusercontrolname")
				{
					SetPropertyFromString(configureableUserControl, childElement.Name, childElement.InnerText);
				}					
			}
			
			Controls.Add(configureableUserControl);
		}
		
		#endregion // Member Config/Processing
		#endregion // Config/Processing Methods

		#region Helper Methods
		#region Application and Form Control

		/// <summary>Launches an application based on the start information provided from the XML configuration file or the source code.</summary>
		/// <param name="applicationStartInfo">Holds all the application start information.</param>
		public virtual void LaunchApplication(ApplicationStartInfo applicationStartInfo)
		{
			ApplicationController.OpenApplication(applicationStartInfo);
		}

		/// <summary>Opens a window based on the start information provided from the XML configuration file or the source code.</summary>
		/// <param name="formStartInfo">A details of the process related to how a form will be opened when the "Open form" button executes the Form's "OpenForm()" command.</param>
		public virtual void OpenForm(FormStartInfo formStartInfo)
		{ 
			FormController.OpenForm(formStartInfo);
		}
		
		/// <summary>Returns the UserControl for the requested built in usercontrol name, which can be included in the configuration file</summary>
		/// <param name="builtInUserControlName">The string name of the request built in user control.</param>
		/// <returns>The UserControl with the passed in name.</returns>
		public virtual UserControl GetUserControl(string builtInUserControlName)
		{
			UserControl requestedUserControl = null;
			// The type is looked up in the entry executable, not in this library. The name must be
			// fully qualified. CreateInstance returns null when the type is not found.
			Assembly thisAssembly = Assembly.GetEntryAssembly();

			requestedUserControl = (UserControl) thisAssembly.CreateInstance(builtInUserControlName);
			
			return requestedUserControl;
		}

		#endregion // Application and Form Control
		#region Utility/Misc

		/// <summary>
		/// This private helper routine uses Reflection to set class properties where the property name is passed in as a string along with the value as set in the configuration file as a string.		
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="propertyName">The property name.</param>
		/// <param name="valueFromConfig">The value from config.</param>
		private void SetPropertyFromString(object target, string propertyName, string valueFromConfig)
		{
			string valueToUse = valueFromConfig;
			PropertyInfo myPropertyInfo = null;

			try
			{
				// Get PropertyInfo object from current object for property of interest
				Type myType = target.GetType();
				// The property lookup is case-sensitive, so element names must match property
				// names exactly even though the switches above ignore case. An unknown name is
				// silently skipped.
				myPropertyInfo = myType.GetProperty(propertyName);

				// Check whether PropertyInfo object is null
				if (myPropertyInfo != null)
				{	
					// Only properties typed exactly as Image take the file path branch.
					if (myPropertyInfo.PropertyType.Equals(typeof(Image)))
					{
						// The path itself is translated, so each language can point at its own
						// image.
						if (ApplicationController.ResourceManagerEnabled)
						{
							valueToUse = ApplicationController.GetTranslation(valueToUse);
						}
						// For example, "images/ok.png" and "/images/ok.png" both become
						// StartupPath\images\ok.png, while "C:\img\ok.png" is used as given.
						valueToUse = valueToUse.Replace('/', '\\');
						string valueToLoad = valueToUse.Trim();
						if (valueToLoad[1] != ':')
						{
							// Fix it so it can load on NON-NETCF
							if (valueToLoad[0] == '\\')
							{
								valueToLoad = valueToLoad.Substring(1);
							}
							valueToLoad = Application.StartupPath + "\\" + valueToLoad;
						}
						// Image.FromFile keeps the file locked until the image is disposed.
						ReflectionHelper.SetPropertyFromValue(target, propertyName, Image.FromFile(valueToLoad));
					}
					else
					{
						ReflectionHelper.SetPropertyFromStringValue(target, myPropertyInfo, valueToUse);
					}
				}
			}
			// If an exception is caught, write errorMessage to event log.
			catch (Exception ex)
			{
				StringBuilder sb = new StringBuilder();
				// If the property lookup itself failed, building this message throws part way
				// through, and the text gathered so far is still logged.
				try
				{
					sb.Append("RENTADEX ERROR TEXT BEGIN: \n");
					sb.Append("Object: ");
					sb.Append(target.GetType().Name);
					sb.Append("\nPropertyName: ");
					sb.Append(myPropertyInfo.Name);
					sb.Append("\nPropertyType: ");
					sb.Append(myPropertyInfo.PropertyType.Name);
					sb.Append("\nValue: ");
					sb.Append(valueToUse.ToString());
					sb.Append("\nRENTADEX ERROR TEXT BEGIN: ");
				}
				catch
				{
					// Will Catch Exception On NET CF
				}

				EventLogger.WriteEvent_Error(sb.ToString(), ex);
			}
		}

		#region Timer
		/// <summary>
		/// Forces the window to top.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="dontcare">The dontcare.</param>
		private void ForceWindowToTop(object o, EventArgs dontcare)
		{
		}
		#endregion // Timer

		/// <summary>Shortcut method for closing and disposing of the current window.</summary>
		/// <param name="o">The target object.</param>
		/// <param name="dontcare">Event arguments (empty).</param>
		protected void CloseAndDispose(object o, EventArgs dontcare)
		{
			this.Hide();
			this.Dispose();
		}
		
		#endregion // Utility/Misc
		#endregion // Helper Methods
		#region Dispose/Initialize Components

		/// <summary>
		/// Clean up any resources being used. Removes unnecessary memory references. If necessary override; call this base version after.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> is diposing.</param>
		protected override void Dispose(bool disposing)
		{
			// components is null for instances created through the file-name constructors.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for designer support.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		#endregion // Dispose/Initialize Designer
	}
}
