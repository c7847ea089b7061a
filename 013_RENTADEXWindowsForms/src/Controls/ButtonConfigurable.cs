namespace RENTADEX.Windows.Forms.Controls {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using RENTADEX.Logging;

	/// <summary>
	/// Summary description for ButtonConfigurable.
	/// </summary>
	public class ButtonConfigurable : Button
	{
		#region Private Variables
		private bool isTranslated = false;
		private bool zz_CloseCurrentFormBeforeExecuteAction;
		private ActionType zz_ActionType;
		private ApplicationStartInfo zz_ActionApplicationStartInfo;
		private FormStartInfo  zz_ActionFormStartInfo;
		/// <summary>
		/// These static defaults are read only in the constructor, so set them before buttons are
		/// created.
		/// </summary>
		private static FlatStyle zz_DefaultFlatStyle;
		private static Color zz_DefaultForeColor;
		private static Color zz_DefaultBackColor;
		private static Color zz_DefaultBorderColor;
		private static int zz_DefaultBorderSize;
		private static Color zz_DefaultMouseOverBackColor;
		private static Color zz_DefaultMouseDownBackColor;
		private Image zz_BackgroundImageMouseUp;
		#endregion // Private Variables
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonConfigurable"/> class.
		/// </summary>
		public ButtonConfigurable()
		{
			this.BackColor = ButtonConfigurable.DefaultBackColor;

			this.ForeColor = ButtonConfigurable.DefaultForeColor;
		
			this.FlatAppearance.BorderColor = ButtonConfigurable.DefaultBorderColor;
					
			this.FlatAppearance.MouseDownBackColor = ButtonConfigurable.DefaultMouseDownBackColor;

			this.FlatAppearance.MouseOverBackColor = ButtonConfigurable.DefaultMouseOverBackColor;

			// Zero counts as "not set", so a default of 0 leaves the Button's own border size
			// unchanged.
			if (ButtonConfigurable.DefaultBorderSize != 0)
			{
				this.FlatAppearance.BorderSize = ButtonConfigurable.DefaultBorderSize;
			}
		
			this.FlatStyle = ButtonConfigurable.DefaultFlatStyle;
		}
		#endregion // Constructor
		#region Properties
		#region ParentAsIConfigurable

		/// <summary>
		/// Gets the Parent cast as an IConfigurable instance: Parent as IConfigurable.
		/// </summary>
		/// <value>The parent casted as an IConfigurable instance.</value>
		public IConfigurable ParentAsIConfigurable
		{
			get
			{
				// This is a direct cast, so the Parent must implement IConfigurable or the cast
				// throws.
				return (IConfigurable) this.Parent;
			}
		}
		#endregion // ParentAsIConfigurable
		#region CloseCurrentFormBeforeExecuteAction

		/// <summary>
		/// Gets or sets the CloseFormBeforeExecuteAction.
		/// </summary>
		/// <value>The CloseFormBeforeExecuteAction.</value>
		public bool CloseCurrentFormBeforeExecuteAction
		{
			get
			{
				return zz_CloseCurrentFormBeforeExecuteAction;
			}
			set
			{
				zz_CloseCurrentFormBeforeExecuteAction = value;
			}
		}
		#endregion // CloseFormBeforeExecuteAction
		#region ActionType

		/// <summary>Gets or sets the action desired when executing the button's OnClick command.  Possible values are: OpenForm, CloseCurrentForm, RunApplication.</summary>
		/// <value>An ActionType describing the action to take when executing the button's OnClick command. Possible values are: OpenForm, CloseCurrentForm, RunApplication.</value>
		public ActionType ActionType
		{
			get
			{
				return zz_ActionType;
			}
			set
			{
				zz_ActionType = value;
			}
		}
		#endregion // ActionType
		#region ActionApplicationStartInfo

		/// <summary>Action taken when the button issues a LaunchApplication() event.</summary>
		/// <value>A details of the process related to how an application will be opened when the "Execute Application" button executes the Form's "LaunchApplication()" command.</value>
		public ApplicationStartInfo ActionApplicationStartInfo
		{
			get
			{
				return zz_ActionApplicationStartInfo;
			}
			set
			{
				zz_ActionApplicationStartInfo = value;
			}
		}
		#endregion // ActionApplicationStartInfo
		#region ActionFormStartInfo

		/// <summary>Action taken when the button issues an OpenForm() event.</summary>
		/// <value>A details of the process related to how a form will be opened when the "Open Form" button executes the Form's "OpenForm()" command.</value>
		public FormStartInfo  ActionFormStartInfo
		{
			get
			{
				return zz_ActionFormStartInfo;
			}
			set
			{
				zz_ActionFormStartInfo = value;
			}
		}
		#endregion // ActionFormStartInfo
		#region Defaults
		#region DefaultFlatStyle

		/// <summary>
		/// Gets or sets the default flat style for buttons.
		/// </summary>
		public static FlatStyle DefaultFlatStyle
		{
			get
			{
				return zz_DefaultFlatStyle;
			}
			set
			{
				zz_DefaultFlatStyle = value;
			}
		}
		#endregion // DefaultFlatStyle
		#region DefaultForeColor		

		/// <summary>
		/// Gets or sets the default fore color for buttons.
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
		#endregion // DefaultForeColor
		#region DefaultBackColor

		/// <summary>
		/// Gets or sets the default back color for buttons.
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
		#endregion // DefaultBackColor
		#region DefaultBorderColor

		/// <summary>
		/// Gets or sets the default border color for this button
		/// </summary>
		public static Color DefaultBorderColor
		{
			get
			{
				return zz_DefaultBorderColor;
			}
			set
			{
				zz_DefaultBorderColor = value;
			}
		}
		#endregion // DefaultBorderColor
		#region DefaultBorderSize

		/// <summary>
		/// Gets or sets the default border size.
		/// </summary>
		/// <value>The default border size.</value>
		public static int DefaultBorderSize
		{
			get
			{
				return zz_DefaultBorderSize;
			}
			set
			{
				zz_DefaultBorderSize = value;
			}
		}
		#endregion // DefaultBorderSize
		#region DefaultMouseOverBackColor		

		/// <summary>
		/// Gets or sets the default mouse over back color.
		/// </summary>
		/// <value>The color of the default mouse over back.</value>
		public static Color DefaultMouseOverBackColor
		{
			get
			{
				return zz_DefaultMouseOverBackColor;
			}
			set
			{
				zz_DefaultMouseOverBackColor = value;
			}
		}
		#endregion // DefaultMouseOverBackColor
		#region DefaultMouseDownBackColor

		/// <summary>
		/// Gets or sets the default mouse down back color.
		/// </summary>
		/// <value>The color of the default mouse down back.</value>
		public static Color DefaultMouseDownBackColor
		{
			get
			{
				return zz_DefaultMouseDownBackColor;
			}
			set
			{
				zz_DefaultMouseDownBackColor = value;
			}
		}
		#endregion // DefaultMouseDownBackColor
		#endregion // Defaults
		#region Background Images
		#region BackgroundImageMouseUp

		/// <summary>Gets or sets the background image used when the mouse pointer is inside of the button's bounds (on MouseEnter).</summary>
		/// <value>The background image displayed when the mouse pointer is inside of the button's bounds (on MouseEnter).</value>
		public Image BackgroundImageMouseUp
		{
			get
			{
				return zz_BackgroundImageMouseUp;
			}
			set
			{
				zz_BackgroundImageMouseUp = value;
			}
		}
		#endregion // BackgroundImageMouseUp
		#region BackgroundImageMouseDown
		private bool mouseRolloverEnabled = false;
		private bool mouseDownImageEnabled = false;

		private Image zz_BackgroundImageMouseDown;
	
		/// <summary>Gets or sets the background image used when the mouse button is pushed down (mouse down) when the pointer is within the button's bounds.</summary>
		/// <value>The background image displayed when the mouse button is pressed down when the pointer is within the button's bounds.</value>
		public Image BackgroundImageMouseDown
		{
			get
			{
				return zz_BackgroundImageMouseDown;
			}
			set
			{
				// Handlers are attached on the first non-null image and are never removed, so they
				// stay attached if the image is later set to null.
				if ((value != null))
				{
					if (!mouseDownImageEnabled)
					{
						mouseDownImageEnabled = true;
						// Only mouse-down is handled, so the pressed image stays until the pointer
						// leaves the button.
						this.MouseDown += new MouseEventHandler(ShowMouseDownImage);
						
						// MouseLeave is shared with the mouse-over image, and this flag keeps it
						// subscribed only once.
						if (!mouseRolloverEnabled)
						{
							mouseRolloverEnabled = true;
							this.MouseLeave += new System.EventHandler(ShowMouseUpImage);
						}
					}
				}
				zz_BackgroundImageMouseDown = value;
			}
		}
		#endregion // BackgroundImageMouseDown
		#region BackgroundImageMouseOver

		private bool mouseOverImageEnabled = false;
		private Image zz_BackgroundImageMouseOver;
		
		/// <summary>
		/// Gets or sets the background image mouse over.
		/// </summary>
		/// <value>The background image mouse over.</value>
		public Image BackgroundImageMouseOver
		{
			get
			{
				return zz_BackgroundImageMouseOver;
			}
			set
			{
				if ((value != null))
				{
					if (!mouseOverImageEnabled)
					{
						mouseOverImageEnabled = true;
						this.MouseEnter += new System.EventHandler(ShowMouseOverImage);
						if (!mouseRolloverEnabled)
						{
							mouseRolloverEnabled = true;
							this.MouseLeave += new System.EventHandler(ShowMouseUpImage);
						}
					}
				}
				zz_BackgroundImageMouseOver = value;
			}
		}
		#endregion // BackgroundImageMouseOver

		#region Methods
		
		/// <summary>Changes the background image to reflect the mouse button being pressed within the button's bounds.</summary>
		/// <param name="o">The target object.</param>
		/// <param name="dontcare">Event arguments (empty).</param>
		protected void ShowMouseDownImage(object o, EventArgs dontcare)
		{
			this.BackgroundImage = BackgroundImageMouseDown;
		}

		/// <summary>Changes the background image to reflect the mouse pointer moving over the button's bounds.</summary>
		/// <param name="o">The target object.</param>
		/// <param name="dontcare">Event arguments (empty).</param>
		protected void ShowMouseOverImage(object o, EventArgs dontcare)
		{
			this.BackgroundImage = BackgroundImageMouseOver;
		}

		/// <summary>Changes the background image to reflect the mouse pointer leaving the button's bounds.</summary>
		/// <param name="o">The target object.</param>
		/// <param name="dontcare">Event arguments (empty).</param>
        protected void ShowMouseUpImage(object o, EventArgs dontcare)
		{
			// If BackgroundImageMouseUp is not set, leaving the button clears its background
			// image. The file's backgroundimage element sets both images.
			this.BackgroundImage = BackgroundImageMouseUp;
		}
		#endregion // Methods
		#endregion // Background Images
		#endregion // Properties
		#region Event Handlers

		/// <summary>
		/// Processes the button's Click event.
		/// </summary>
		/// <param name="e">Event arguments of the button's click event.</param>
		protected override void OnClick(EventArgs e)
		{
			// Click subscribers run before the configured action.
			base.OnClick (e);
			if (CloseCurrentFormBeforeExecuteAction)
			{
				// Close Originating Form
				((Form)this.Parent).Visible = false;
			}				
			// None and CloseAnotherForm take no action in this method.
			switch (this.ActionType)
			{
				case ActionType.OpenForm:
					OpenForm();
					break;
			
				case ActionType.CloseCurrentForm:
					// When closing is enabled, the close happens after the switch, so it is
					// skipped here to avoid closing twice.
					if (!CloseCurrentFormBeforeExecuteAction)
					{
						CloseCurrentForm();
					}
					break;
			
				case ActionType.RunApplication:
					LaunchApplication();
					break;

				case ActionType.RunApplictionUsingShell:
					// The flag is written onto the stored start info and stays set for later
					// clicks.
					if (ActionApplicationStartInfo != null)
						ActionApplicationStartInfo.RunApplictionUsingShell = true;
					LaunchApplication();
					break;
			}		
			// Closing comes after the action so that the parent is still available when the action
			// is delegated to it.
			if (CloseCurrentFormBeforeExecuteAction)
			{
				CloseCurrentForm();
			}
		}
		#endregion // Event Handlers

		#region Methods
		#region Utility/Miscellaneous Methods

		/// <summary>
		/// Has the current window call its LaunchApplication method on itself.
		/// </summary>
		protected void LaunchApplication()
		{
			// A missing start info makes the click do nothing for this action.
			if (ActionApplicationStartInfo != null)
				ParentAsIConfigurable.LaunchApplication(ActionApplicationStartInfo);
		}

		/// <summary>
		/// Has the current window call its OpenForm method on itself.
		/// </summary>
		protected void OpenForm()
		{
			if (ActionFormStartInfo != null)
				ParentAsIConfigurable.OpenForm(ActionFormStartInfo);
		}
		
		/// <summary>
		/// Closes the current window.
		/// </summary>
		protected void CloseCurrentForm()
		{
			// A failed cast or close is logged and not rethrown.
			try
			{
				Form myForm = (System.Windows.Forms.Form) this.Parent;
				myForm.Close();
				myForm.Dispose();
			}
			catch (Exception ex)
			{
				EventLogger.WriteEvent_Error(ex);
			}
		}
		#endregion // Utility/Miscellaneous Methods
		#endregion // Methods
	}
}
