/*
 * Plain subclass of the Windows Forms Form with no added behavior.
 */
using System.Windows.Forms;

namespace RENTADEX.Windows.Forms
{
    public class Form : System.Windows.Forms.Form
    {
        public Form()
            : base()
        {

        }        
    }
}
