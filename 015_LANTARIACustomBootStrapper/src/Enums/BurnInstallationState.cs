/*
 * Enumerates installation states; Initializing, the first member, is the default value.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum BurnInstallationState
  {
    Initializing,
    Present,
    NotPresent,
    Newer,
    Applying,
    Applied,
    Failed
  }
}
