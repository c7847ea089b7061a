/*
 * User actions, each pinned to an explicit integer value starting from Next at zero.
 */
namespace LANTARIACustomBootStrapper.Enums
{
    public enum Actions
    {
        Next = 0,
        Back = 1,
        Cancel = 2,
        Repair = 3,
        UnInstall = 4,
        Install = 5
    }

}
