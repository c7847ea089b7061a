namespace LANTARIACustomBootStrapper.ViewModels
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Configuration;

	using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

	using LANTARIAControls.Helpers;

	using LANTARIACustomBootStrapper.Enums;
	using LANTARIACustomBootStrapper.Classes.Configuration;

	/// <summary>
	/// Represents the welcome page view model.
	/// </summary>
	public class WelcomePageViewModel : PageViewModelBase
	{
		/// <summary>
		/// Holds the EULA text.
		/// </summary>
		private string _eulaText;

		/// <summary>
		/// Specifies whether the license is applied or not.
		/// </summary>
		private bool _isLicenseApplied;

		/// <summary>
		/// Holds the license document.
		/// </summary>
		private FrameworkElement _licenseDocument;

		/// <summary>
		/// Holds the select language text.
		/// </summary>
		private string _selectLanguageText;

		/// <summary>
		/// Holds the selected language.
		/// </summary>
		private Language _selectedLanguage;

		/// <summary>
		/// Holds the language list.
		/// </summary>
		private readonly Languages getLanguage;

		/// <summary>
		/// Initializes a new instance of <see cref="WelcomePageViewModel"/>.
		/// </summary>
		/// <param name="rootViewModel">Specifies the main view model.</param>
		public WelcomePageViewModel(RootViewModel rootViewModel)
			: base(rootViewModel)
		{
			try
			{

                getLanguage = RootViewModel.Configuration.Ui.Languages;

                // Only the "Jalberex" program offers the full language list; every other value, or
                // a missing variable, limits the choice to entries whose Program is "OtherOE".
                if (rootViewModel.Bootstrapper.Engine.StringVariables["OEPROGRAM"] != null && rootViewModel.Bootstrapper.Engine.StringVariables["OEPROGRAM"] == "Jalberex")
                {
                    LanguageList = getLanguage.Language;
                }
                else
                {
                    LanguageList = getLanguage.Language.Where(prog => prog.Program == "OtherOE").ToList();
                }

                var currentculture = getLanguage.CultureLookup();

				var defalutLang = ConfigurationManager.AppSettings["DefaultLanguage"];

				// A culture returned by the lookup wins over the configured default. If neither
				// yields a language, SelectedLanguage is set to null and the setter throws, which
				// the catch below only logs, so the texts and the EULA are then never set.
				SelectedLanguage = currentculture ??
									LanguageList.FirstOrDefault(
										m =>
										m.Name.Equals(defalutLang));
				SetCultureText();
				SetEULA();
			}
			catch (Exception ex)
			{
				// Any failure while building the page is written to the engine log and swallowed,
				// so the page can still show with partly unset texts.
				Bootstrapper.Engine.Log(LogLevel.Error, ex.Message);
			}
		}

		/// <summary>
		/// Gets a value indicating whether back button can navigate.
		/// </summary>
		public override bool CanBack
		{
			get
			{
				// The welcome page is the first step, so going back is never allowed.
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether cancel button can navigate.
		/// </summary>
		public override bool CanCancel
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the EULA text.
		/// </summary>
		public string EULAText
		{
			get
			{
				return this._eulaText;
			}
			set
			{
				this._eulaText = value;
				this.OnPropertyChanged("EULAText");
			}
		}

		/// <summary>
		/// Gets or sets the select language text.
		/// </summary>
		public string SelectLanguageText
		{
			get
			{
				return this._selectLanguageText;
			}
			set
			{
				this._selectLanguageText = value;
				this.OnPropertyChanged("SelectLanguageText");
			}
		}

		/// <summary>
		/// Gets or sets the license document.
		/// </summary>
		public FrameworkElement LicenseDocument
		{
			get
			{
				return this._licenseDocument;
			}
			set
			{
				this._licenseDocument = value;
				this.OnPropertyChanged("LicenseDocument");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether license is applied or not.
		/// </summary>
		public bool IsLicenseApplied
		{
			get
			{
				return this._isLicenseApplied;
			}
			set
			{
				this._isLicenseApplied = value;
				// Accepting the licence is the only thing that enables Next and Repair. Clearing
				// the acceptance disables both again.
				this.CanNext = value;
				this.CanRepair = value;
				this.OnPropertyChanged("IsLicenseApplied");
			}
		}

		/// <summary>
		/// Gets or sets the language selection.
		/// </summary>
		public Language SelectedLanguage
		{
			get
			{
				return this._selectedLanguage;
			}
			set
			{
				this._selectedLanguage = value;
				this.OnPropertyChanged("SelectedLanguage");

				// Applying the language reloads the culture, re-reads the EULA and re-translates
				// every page text and button, so each selection rebuilds the licence document. A
				// null value throws here before any of that happens.
				this.SetLanguage(value.Name);
			}
		}

		/// <summary>
		/// Gets or sets the language list.
		/// </summary>
		public List<Language> LanguageList { get; set; }

		/// <summary>
		/// Sets the text of the text blocks with the language cultures..
		/// </summary>
		private void SetCultureText()
		{
			this.EULAText = ApplicationController.GetTranslation("ID_Bootstrapper_EULAText");
			this.SelectLanguageText = ApplicationController.GetTranslation("ID_Bootstrapper_SelectLanaguage");
			this.RootViewModel.Title = ApplicationController.GetTranslation("ID_Bootstrapper_Title");
			this.RootViewModel.SubTitle = ApplicationController.GetTranslation("ID_Bootstrapper_Heading");

			// When the next page is the progress page, the Next button reads as Install instead.
			this.NextButtonText = this.RootViewModel.PageController.NextPage == Pages.ProgressPage
									  ? ApplicationController.GetTranslation("ID_Bootstrapper_InstallButtonText")
									  : ApplicationController.GetTranslation("ID_Bootstrapper_NextButtonText");
			this.BackButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_BackButtonText");
			this.CancelButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_CancelButtonText");
			this.RepairButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_RepairButtonText");
			this.UnInstallButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_UnInstallButtonText");
		}

		/// <summary>
		/// Sets the EULA for the BA.
		/// </summary>
		private void SetEULA()
		{
			string eula = null;

			// getting the path of the EULA.rtf file(will be replaced by the client's EULA)
			string fileContent = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EULA.rtf");

			// An EULA.rtf next to the executing assembly always takes priority over the embedded
			// per-language resources, so the licence then no longer changes with the chosen
			// language.
			if (File.Exists(fileContent))
			{
				eula = File.ReadAllText(fileContent);
			}
			else
			{
                string languageResource;
				if (this.SelectedLanguage == null)
				{
					// In this block, we are setting the language with a default language of the Windows' interface language.
					// the interface language is the one installed on the Windows' OS, since we installed the .Net 4.0 on
					// Native lang we do not know what will be the interface language by default. As windows these days
					// are MultiLingual Support, we are using the .Net framework's language object to set the Interface
					// language
					CultureInfo currentCulture = CultureInfo.CurrentCulture;

					if (currentCulture.Name == "zh-CN" || currentCulture.Name == "zh-SG")
					{
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_zh-chs.rtf";
					}
					else if (currentCulture.Name == "zh-HK" || currentCulture.Name == "zh-MO"
						|| currentCulture.Name == "zh-TW")
					{
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_zh-cht.rtf";
					}
					else
					{
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_" + currentCulture.Name.ToLower() + ".rtf";
					}
				}
				else
				{
					// We completing the setting the language selected by the user from the Language selection drop down.
					// We have getting the language code being passed as a string from the drop down and passing it to
					// the languageResource, which will the be resource for which we need the EULA to appear.
					// we are adding a 'lower' to the SelectedLanguage's Name since we verify the filename only in lower case.
					CultureInfo currentCulture = CultureInfo.CurrentCulture;

					// The Chinese checks look at the current thread culture, not at the selection.
					// By this point SetLanguage has already applied the selected culture to the
					// thread, so in practice they follow the selection.
					if (currentCulture.Name == "zh-CN" || currentCulture.Name == "zh-SG")
					{
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_zh-chs.rtf";
					}
					else if (currentCulture.Name == "zh-HK" || currentCulture.Name == "zh-MO"
						|| currentCulture.Name == "zh-TW")
					{
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_zh-cht.rtf";
					}
					else
					{
						// Embedded resource names are matched in lower case, so a selection named
						// "de-DE" looks for "LANTARIACustomBootStrapper.Lang.EULA_de-de.rtf".
						languageResource = "LANTARIACustomBootStrapper.Lang.EULA_" + this.SelectedLanguage.Name.ToLower() + ".rtf";
					}
				}

				bool setEulaPassed = false;
				using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(languageResource))
				{
					if (resourceStream != null)
					{
						using (StreamReader sr = new StreamReader(resourceStream))
						{
							eula = sr.ReadToEnd();
							setEulaPassed = true;
						}
					}
				}

				// If no resource exists for the culture, the language-neutral embedded EULA is
				// used. If that is missing too, eula stays null and the previous document remains
				// displayed.
				if (!setEulaPassed)
				{
					languageResource = "LANTARIACustomBootStrapper.Lang.EULA.rtf";
					using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(languageResource))
					{
						if (resourceStream != null)
						{
							using (StreamReader sr = new StreamReader(resourceStream))
							{
								eula = sr.ReadToEnd();
							}
						}
					}
				}
			}

			if (eula != null)
			{
				// the RTF content is loaded into a FlowDocument shown by a RichTextBox
				using (Stream stream = new MemoryStream(Encoding.Default.GetBytes(eula)))
				{
					FlowDocument doc = new FlowDocument();
					TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
					range.Load(stream, DataFormats.Rtf);

					this.LicenseDocument = new RichTextBox(doc)
					{
						VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
						IsReadOnly = true
					};
				}
			}
		}

		/// <summary>
		/// Sets the language based on the language selection.
		/// </summary>
		/// <param name="langauge">Specifies the language.</param>
		private void SetLanguage(string langauge)
		{

            // This applies the culture to the current thread only, and it must happen before
            // LocalizationHelper.SetCulture and the translation calls below so that they resolve
            // in the new language.
            CultureInfo selectedCulture = getLanguage.GetChildLanguage(langauge);

			//Storing the selection in the culture list.
			RootViewModel.AddCulture = selectedCulture;

			// Applying the culture selection to the windows
			Thread.CurrentThread.CurrentCulture =
			Thread.CurrentThread.CurrentUICulture =
			selectedCulture;

			LocalizationHelper.SetCulture("LANTARIACustomBootStrapperResources.xml");
			// SetEULA runs before SetCultureText. During construction the order is reversed, but
			// both orders work because each method reads only the current culture and the
			// selection.
			this.SetEULA();
			this.SetCultureText();
		}
	}
}
