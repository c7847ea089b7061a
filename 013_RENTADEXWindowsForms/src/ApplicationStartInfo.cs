/*
 * Describes one program to launch: its executable, its arguments, how many copies may run, which
 * processes stand for it and how it is shut down. ApplicationController reads these values when
 * opening, showing and closing it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.Xml.Serialization;
using RENTADEX.Logging;
using RENTADEX.Utility;

namespace RENTADEX.Windows.Forms
{
    #region Public Class ApplicationStartInfo

    public class ApplicationStartInfo
    {
        #region Public Properties

		public string FileName
		{
			get
			{
				return zz_FileName;
			}
			set
			{
				zz_FileName = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return zz_DisplayName;
			}
			set
			{
				zz_DisplayName = value;
			}
		}

		public string RedirectOuput
		{
			get
			{
				return zz_RedirectOutput;
			}
			set
			{
				zz_RedirectOutput = value;
			}
		}

		/// <summary>
		/// Any named process to control forces the limit to 1, whatever was set. Otherwise the
		/// stored value is used, which defaults to 12.
		/// </summary>
		public int InstancesAllowed
		{
			get
			{
				if (ProcessesToControl.Count > 0)
				{
					return 1;
				}
				else
				{
					return zz_InstancesAllowed;
				}
			}
			set
			{
				zz_InstancesAllowed = value;
			}
		}

		public List<string> ProcessesToControl
		{
			get
			{
				return zz_ProcessesToMonitor;
			}
			set
			{
				zz_ProcessesToMonitor = value;
			}
		}

		public bool HideGuiControls
		{
			get
			{
				return zz_HideGuiControls;
			}
			set
			{
				zz_HideGuiControls = value;
			}
		}

		public bool CloseProcessIfLostMainWindowHandle
		{
			get
			{
				return zz_CloseProcessIfLostMainWindowHandle;
			}
			set
			{
				zz_CloseProcessIfLostMainWindowHandle = value;
			}
		}

		public bool KillProcessOnClose
		{
			get
			{
				return zz_KillProcessOnClose;
			}

			set
			{
				zz_KillProcessOnClose = value;
			}
		}

		/// <summary>
		/// Resolves three placeholder kinds in order: {{name}} from RegistryHelper.GetValue,
		/// [[key]] from appSettings and ((key)) from GetTranslation, each inserted in double
		/// quotes. With appSettings Port set to 8080, for example, -p [[Port]] becomes -p "8080".
		/// The result is written back to the field, so later reads return the resolved text. Each
		/// loop pairs the first opening marker with the first closing marker in the string.
		/// </summary>
		public string Arguments
		{
			get
			{
                while (zz_Arguments.IndexOf("{{") > -1)
				{
					int beginningIndex = zz_Arguments.IndexOf("{{");
					// An opening marker with no closing marker makes IndexOf return -1, which
					// gives Substring a negative length and throws ArgumentOutOfRangeException.
					string variable = zz_Arguments.Substring(beginningIndex, (zz_Arguments.IndexOf("}}") - beginningIndex) + 2);
					string registryValue = RegistryHelper.GetValue(variable.Replace("{{", string.Empty).Replace("}}", string.Empty)).ToString();

					// Replace swaps every occurrence of the same placeholder, so a repeated one is
					// looked up once.
					zz_Arguments = zz_Arguments.Replace(variable, "\"" + registryValue + "\"");
				}

                while (zz_Arguments.IndexOf("[[") > -1)
				{
					int beginningIndex = zz_Arguments.IndexOf("[[");
					string variable = zz_Arguments.Substring(beginningIndex, (zz_Arguments.IndexOf("]]") - beginningIndex) + 2);
					string appSettings = variable.Replace("[[", string.Empty).Replace("]]", string.Empty);
					string configurationValue = System.Configuration.ConfigurationManager.AppSettings[appSettings];

					zz_Arguments = zz_Arguments.Replace(variable, "\"" + configurationValue + "\"");
				}

                while (zz_Arguments.IndexOf("((") > -1)
				{
					int beginningIndex = zz_Arguments.IndexOf("((");
					string variable = zz_Arguments.Substring(beginningIndex, (zz_Arguments.IndexOf("))") - beginningIndex) + 2);
					string translationValue = ApplicationController.GetTranslation(variable.Replace("((", string.Empty).Replace("))", string.Empty));

					zz_Arguments = zz_Arguments.Replace(variable, "\"" + translationValue + "\"");
				}

				return zz_Arguments;
			}
			
			set
			{
				zz_Arguments = value;
			}
		}

		public bool RunApplictionUsingShell 
		{
			get
			{
				return __runApplictionUsingShell;
			}
			
			set
			{
				__runApplictionUsingShell = value;
			}
		}

        #endregion

        #region Private Class Variables

		private string zz_FileName = string.Empty;
		private string zz_DisplayName = string.Empty;
		private string zz_RedirectOutput = string.Empty;
		private int zz_InstancesAllowed = 12;
		/// <summary>
		/// Starts empty rather than null, so callers can read Count directly.
		/// </summary>
		private List<string> zz_ProcessesToMonitor = new List<string>();
		private bool zz_HideGuiControls = false;
		private bool zz_CloseProcessIfLostMainWindowHandle = false;
		private bool zz_KillProcessOnClose = false;
		private string zz_Arguments = string.Empty;
        private bool __runApplictionUsingShell = false;

        #endregion
    }

    #endregion
}
