namespace RENTADEX.Windows.Forms.Controls {
	
	/// <summary>
	/// Base class for the configurable labels.
	/// </summary>
	public class LabelBase : System.Windows.Forms.Label
	{
	}
}
