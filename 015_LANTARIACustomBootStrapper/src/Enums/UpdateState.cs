/*
 * Enumerates update states; Unknown, the first member, is the default value.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum UpdateState
  {
    Unknown,
    Initializing,
    Checking,
    NoUpdateAvailable,
    Available,
    Downloading,
    Downloaded,
    Failed
  }
}
