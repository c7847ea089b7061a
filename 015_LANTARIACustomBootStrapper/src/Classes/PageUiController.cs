/*
 * Page controller for the install UI. It supplies the XPath of the install sequence element, whose
 * ns prefix ConfigurationLoader binds to the configuration namespace.
 */
using LANTARIACustomBootStrapper.ViewModels;

namespace LANTARIACustomBootStrapper.Classes
{
    public class PageUiController : PageController
    {
        public PageUiController(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
        }

        protected override string GetSequenceBaseNodeName()
        {
            return "/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence";
        }


    }
}
