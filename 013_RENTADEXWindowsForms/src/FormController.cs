using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using RENTADEX.Windows.Forms.Controls;
using RENTADEX.Utility;

namespace RENTADEX.Windows.Forms
{
    #region Class FormController

    /// <summary>
    /// The FormController object handles starting new forms, supporting open modal forms
    /// so that the app can get back input from the user through these modal forms.  A centralized
    /// static class supports a library that all forms in the app have access to and consolidates
    /// management of the app.
    /// </summary>
    public static class FormController
    {
        #region Variables

        /// <summary>
        /// Provides a mechanism to be able to open (including potentailly both configurable
        /// filebased forms and compile time forms) from the app delgator arsenal
        /// </summary>
        private static Dictionary<string, Form> zz_OpenForms = null;

        /// <summary>
        /// Some users like the use of a garbage collection run on their devices...
        /// </summary>
        private static int GarbageCollectionTrigger = 0;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Forms opened through this controller, keyed by built in form name
        /// and configuration file name
        /// </summary>
        public static Dictionary<string, Form> OpenForms
        {
            get
            {
                // The dictionary is created on first access, and again after CleanForms has
                // dropped it when it became empty.
                lock("OpenForms")
                {
                    if (zz_OpenForms == null)
                    {
                        zz_OpenForms = new Dictionary<string, Form>(10);
                    }
                }
                return zz_OpenForms;
            }
        }

        #endregion Properties

        #region Public Form Method Utilities

        /// <summary>
        /// Utility overload to support more integration into a main form (form holds state
        /// intead of this object).  Shows a modal form
        /// </summary>
        /// <param name="formConfigurationFileName"></param>
        /// <param name="showAsDialog"></param>
        public static void OpenForm(string formConfigurationFileName, bool showAsDialog)
        {
            FormStartInfo fsi = new FormStartInfo();
            fsi.XmlConfigurationFileName = formConfigurationFileName;
            fsi.ShowAsDialog = showAsDialog;
            fsi.FormType = FormType.Configurable;
            FormController.OpenForm(fsi);
        }

        /// <summary>
        /// Spawns a form, with multiple levels of handling of forms based based on properties
        /// assigned to the configuration file to pick out the item type
        /// </summary>
        /// <param name="formStartInfo"></param>
        public static void OpenForm(FormStartInfo formStartInfo)
        {
            // Disposed forms are purged before the lookup so that a closed form can be opened
            // again.
            FormController.CleanForms();
            Form form = null;
            // The key joins both names, and each defaults to empty. A built-in form is therefore
            // keyed by its type name and a configurable form by its file name, e.g.
            // "MainForm.xml".
            string key = formStartInfo.BuiltInFormName + formStartInfo.XmlConfigurationFileName;

            if (FormController.OpenForms.ContainsKey(key))
            {
                form = FormController.OpenForms[key];

                try
                {
                    // An entry whose form is still alive, and is not a closed dialog, is focused,
                    // and no second instance is created.
                    if ((form.IsDisposed == false || form.Disposing) && (form.Visible || formStartInfo.ShowAsDialog == false))
                    {
                        form.Focus();
                        return;
                    }
                    else
                    {
                        FormController.OpenForms.Remove(key);
                    }
                }
                catch
                {
                    // If touching the stored form throws, the entry is dropped and a new form is
                    // created.
                    if (form != null)
                    {
                        FormController.OpenForms.Remove(key);
                    }
                }
            }

            // At this pojnt we are OK to create this type of form....because we ar checking
            // exclusion.
            if (formStartInfo.FormType == FormType.BuiltIn)
            {
                Assembly a = Assembly.GetEntryAssembly();
                // The built-in form name must be a full type name of a type in the entry assembly.
                form = (Form)a.CreateInstance(formStartInfo.BuiltInFormName);
                form.AutoSize = false;
                if (formStartInfo.ShowAsDialog)
                {
                    form.ShowDialog();
                }
                else
                {
                    form.Show();
                }
            }
            else if (formStartInfo.FormType == FormType.Configurable)
            {
                form = new FormConfigurable(formStartInfo.XmlConfigurationFileName);
                form.AutoSize = false;

                if (formStartInfo.ShowAsDialog)
                {
                    form.ShowDialog();
                }
                else
                {
                    form.Show();
                }
            }

            // For a modal form this line runs only after ShowDialog has returned.
            FormController.OpenForms[key] = form;
        }

        /// <summary>
        /// Removes disposed forms from the dictionary. It also runs a full collection on the 1st,
        /// 4th, 7th and every third call after that (counter values 0, 3, 6).
        /// </summary>
        private static void CleanForms()
        {
            // Lets Garbage collect!!!
            if (FormController.GarbageCollectionTrigger++ % 3 == 0)
            {
                GC.Collect();
            }

            List<string> removeList = new List<string>();
            foreach(KeyValuePair<string, Form> kvp in FormController.OpenForms)
            {
                if(kvp.Value.IsDisposed == true)
                {
                    // Can't modify a collection inside of itself
                    removeList.Add(kvp.Key);
                }
            }

            foreach(string s in removeList)
            {
                FormController.OpenForms.Remove(s);
            }

            removeList.Clear();
            removeList = null;

            // An empty dictionary is dropped; the OpenForms getter creates a new one on next use.
            if(FormController.OpenForms.Count == 0)
            {
                // Force gc
                FormController.zz_OpenForms = null;
            }
        }
        #endregion Public Form Method Utilities
    }
    #endregion Class FormController
}
