namespace RENTADEX.Windows.Forms.Controls {
	using System.Windows.Forms;

    /// <summary>
    /// Button whose text is translated when the resource manager is enabled.
    /// </summary>
    public class Button : System.Windows.Forms.Button
    {
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public override string Text
		{
			// Only the setter is overridden. The inherited getter returns the translated text, not
			// the value that was assigned.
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
