#region Using Directives

using System.Windows.Forms;

#endregion

#region Namespace RENTADEX.Windows.Forms

namespace RENTADEX.Windows.Forms
{
    #region Class FormGUIControl

    /// <summary>
    /// Want to make some custom behavior happen in a form...
    /// like handling events regardless of who is going to be inheriting
    /// this form....custom user forms....
    /// </summary>
    public class FormGUIControl : Form
    {
        /// <summary>
        /// Hook for inheriting forms to disable and hide themselves
        /// </summary>
        public virtual void DisableAndHide()
        {
        }

        /// <summary>
        /// Hook for inheriting forms to enable and show themselves
        /// </summary>
        public virtual void EnableAndShow()
        {
        }
    }
    #endregion Class FormGUIControl

}
#endregion Namespace RENTADEX.Windows.Forms
