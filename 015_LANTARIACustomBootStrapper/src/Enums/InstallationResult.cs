/*
 * Enumerates installation outcomes; Unknown, the first member, is the default value.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum InstallationResult
  {
    Unknown,
    Success,
    Cancelled,
    Error,
    Downloaded
  }
}
