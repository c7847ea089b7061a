/*
 * Enumerates page navigation actions; Next, the first member, is the default value.
 */
namespace LANTARIACustomBootStrapper.Enums
{
  public enum PageAction
  {
    Next,
    Previous,
    First,
    Finish
  }
}
