/*
 * Checks that a form built from XML files gets its texts, sizes, colours, font and control names
 * right, and that its button opens a second form. The test writes a translation file and two form
 * files under a temp folder, then switches the static ApplicationController to German texts from
 * them. It builds FormConfigurable from the menu file and clicks the button. The finally block
 * clears that static state so the German resource table does not reach other tests.
 */
using System.Drawing;
using System.IO;
using RENTADEX.Windows.Forms;
using RENTADEX.Windows.Forms.Controls;
using Xunit;

namespace DeviceManagement.Tests
{
    /// <summary>The forms that 013 builds from XML files, as ObtaTo's desktop form is built.</summary>
    public class ConfiguredFormTests
    {
        /// <summary>
        /// The same fixed temp folder on every run. The files below are overwritten each time
        /// rather than deleted.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "DeviceManagementTests.Forms");

        [Fact]
        public void FormXmlBuildsButtonsAndLabelsAndAnOpenFormButtonOpensItsForm()
        {
            Directory.CreateDirectory(Root);
            var translations = Path.Combine(Root, "Translations.xml");
            File.WriteAllText(translations, "<root><!-- texts --><text language=\"de-DE\" name=\"ID_Open\">Öffnen</text>" +
                "<text language=\"de-DE\" name=\"ID_Name\">Name</text><text language=\"en-US\" name=\"ID_Name\">Name (en)</text></root>");
            var second = Path.Combine(Root, "Second.xml");
            File.WriteAllText(second, "<Form><Text>Second</Text><Labels><Label><Name>labelSecond</Name><Text>ID_Untranslated</Text></Label></Labels></Form>");
            var menu = Path.Combine(Root, "Menu.xml");
            File.WriteAllText(menu, "<Form><!-- the menu --><Text>Menu</Text><Width>300</Width><Height>200</Height>" +
                "<Labels><Label><Text>ID_Name:</Text><Location>10, 20</Location><Size>120, 25</Size><ForeColor>Red</ForeColor>" +
                "<Font><SystemFontName>DejaVu Sans</SystemFontName><Size>14</Size></Font></Label></Labels>" +
                "<Buttons><!-- its buttons --><Separator /><Button><Text>ID_Open</Text><Location>10, 60</Location><Size>100, 30</Size><BackColor>Navy</BackColor>" +
                "<ActionType>OpenForm</ActionType><Form><FormType>Configurable</FormType><XmlConfigurationFileName>" + second +
                "</XmlConfigurationFileName></Form></Button></Buttons></Form>");
            // Must come before the form is built, since label and button texts are translated when
            // the form is created.
            ApplicationController.ConfigureCultureAndResourceManager("de-DE", translations);
            try
            {
                using (var form = new FormConfigurable(menu))
                {
                    form.Show();
                    Assert.Equal("Menu", form.Text);
                    Assert.Equal(new Size(300, 200), form.ClientSize);

                    // Unnamed controls are named by their place among the section's elements.
                    var label = (Label)form.Controls["Label1"];
                    // "ID_Name:" becomes "Name:". The de-DE entry wins over the en-US one, and the
                    // trailing colon is kept.
                    Assert.Equal("Name:", label.Text);
                    Assert.Equal(new Rectangle(10, 20, 120, 25), label.Bounds);
                    Assert.Equal(Color.Red, label.ForeColor);
                    Assert.Equal(14, label.Font.Size);

                    // The Separator is the first element in Buttons, so the button is Button2. The
                    // XML comment before it does not count.
                    var button = (ButtonConfigurable)form.Controls["Button2"];
                    Assert.Equal("Öffnen", button.Text);
                    Assert.Equal(new Rectangle(10, 60, 100, 30), button.Bounds);
                    Assert.Equal(Color.Navy, button.BackColor);

                    button.PerformClick();
                    // OpenForms is keyed by the XML file path the button was configured with.
                    var opened = FormController.OpenForms[second];
                    Assert.True(opened.Visible);
                    Assert.Equal("Second", opened.Text);
                    // An id with no entry in the translation file is shown as the id itself.
                    Assert.Equal("ID_Untranslated", opened.Controls["labelSecond"].Text);
                    opened.Close();
                }
            }
            finally
            {
                ApplicationController.ResourceManagerEnabled = false;
                ApplicationController.HashTable = null;
            }
        }
    }
}
