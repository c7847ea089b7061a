/*
 * Enumerates installation modes; Undefined, the first member, is the default value.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum InstallationMode
  {
    Undefined,
    Install,
    Uninstall,
    Repair,
    Cancel
  }
}
