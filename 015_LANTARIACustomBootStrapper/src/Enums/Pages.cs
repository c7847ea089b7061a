/*
 * Enumerates pages; WelcomePage is the default zero value, while None is declared last.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum Pages
  {
    WelcomePage,
    ConnectivityPage,
    PAKCodePage,
    UpdatePage,
    ConfigurationPage,
    ProgressPage,
    TVPage,
    FinishPage,
    FinishErrorPage,
    None,
  }
}
