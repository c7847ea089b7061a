using System;
using System.Windows.Forms;

namespace RENTADEX.Windows.Forms
{

    /// <summary>
    /// Describes a form to open through FormController: either a built-in form created by type name
    /// from the entry assembly, or a configurable form read from an XML file. Both names default to
    /// empty strings and together form the controller's key for the open form. ShowAsDialog
    /// defaults to false, so forms open modeless unless it is set.
    /// </summary>
    public class FormStartInfo
    {
        /// <summary>
        /// Built in forms are registered via this app...
        /// </summary>
        private FormType zz_FormType;


        /// <summary>
        /// Some forms are shown as Modeless Forms...some modal
        /// </summary>
        private bool zz_ShowAsDialog;

        /// <summary>
        /// Type name of the built in form to create
        /// </summary>
        private string zz_BuiltInFormName = string.Empty;

        /// <summary>
        /// Configuration file of a configurable form
        /// </summary>
        private string zz_XmlConfigurationFileName = string.Empty;


        /// <summary>
        /// Whether the form is built in or configurable
        /// </summary>
        public FormType FormType
        {
            get
            {
                return this.zz_FormType;
            }
            set
            {
                this.zz_FormType = value;
            }
        }

        /// <summary>
        /// Built in forms are registered via this app...
        /// </summary>
        public string BuiltInFormName
        {
            get
            {
                return this.zz_BuiltInFormName;
            }
            set
            {
                this.zz_BuiltInFormName = value;
            }
        }

        /// <summary>
        /// Configuration file of a configurable form
        /// </summary>
        public string XmlConfigurationFileName
        {
            get
            {
                return this.zz_XmlConfigurationFileName;
            }
            set
            {
                this.zz_XmlConfigurationFileName = value;
            }
        }

        /// <summary>
        /// Some forms are shown as Modeless Forms...some modal
        /// </summary>
        public bool ShowAsDialog
        {
            get
            {
                return this.zz_ShowAsDialog;
            }
            set
            {
                this.zz_ShowAsDialog = value;
            }
        }
    }
}
