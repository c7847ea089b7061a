namespace RENTADEX.Windows.Forms {
	
	/// <summary>Describes how the forms in the assembly passed to the ApplicationController Constructor should be treated.</summary>
	public enum FormType : int {
		/// <summary>Auto detect (select)</summary>
		Unknown = 0,
		/// <summary>BuiltIn (select)</summary>
		BuiltIn = 1,
		/// <summary>Configurable (select)</summary>
		Configurable = 2
	}
}
