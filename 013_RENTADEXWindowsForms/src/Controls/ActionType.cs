namespace RENTADEX.Windows.Forms.Controls
{
	/// <summary>
	/// Defines the action the button should take with selected from the following: 
	/// <list type="bullet">
	/// <item>None</item>
	/// <item>OpenForm</item>
	/// <item>CloseCurrentForm</item>
	/// <item>CloseAnotherForm</item>
	/// <item>RunApplication</item>
	/// <item>RunApplictionUsingShell</item>
	/// </list>
	/// </summary>
	public enum ActionType : int
	{
		/// <summary>Action Type: None.</summary>
		None = 0,
		/// <summary>Action Type: Open Form.</summary>
		OpenForm = 1,
		/// <summary>Action Type: Close Current Form.</summary>
		CloseCurrentForm = 2,
		/// <summary>Action Type: Close Another Form.</summary>
		CloseAnotherForm = 3,
		/// <summary>Action Type: Run Application.</summary>
		RunApplication = 4,
		/// <summary>Action Type: Run Application Using Shell.</summary>
		RunApplictionUsingShell = 5
	}
}
