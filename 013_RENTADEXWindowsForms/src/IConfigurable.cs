namespace RENTADEX.Windows.Forms {

	/// <summary>Template interface for forms that tie into the configurable buttons.</summary>
	public interface IConfigurable
	{	
		/// <summary>
		/// Buttons call these methods on their Parent, so any container of ButtonConfigurable must
		/// implement this interface.
		/// </summary>
		void LaunchApplication(ApplicationStartInfo applicationStartInfo);
		void OpenForm(FormStartInfo formStartInfo);
	}
}
