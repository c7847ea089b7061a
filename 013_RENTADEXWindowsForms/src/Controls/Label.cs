namespace RENTADEX.Windows.Forms.Controls {

	/// <summary>
	/// Label whose text is translated when the resource manager is enabled.
	/// </summary>
	public class Label : LabelBase
	{
		/// <summary>
	    /// Gets or sets the Label's text.
		/// </summary>
		/// <value>The text.</value>
		public override string Text
		{
			set
			{
				if (ApplicationController.ResourceManagerEnabled)
				{
					base.Text = ApplicationController.GetTranslation(value);
				}
				else
				{
					base.Text = value;
				}
			}
		}
	}
}
