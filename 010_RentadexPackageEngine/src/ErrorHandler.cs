/*
 * Reports an error by always writing it to the Event Log as an error; in Interactive mode it then
 * also shows a modal message box, which blocks until the user clicks OK.
 */
using System.Windows;

namespace Rentadex.PackageEngine
{
    internal static class ErrorHandler
    {
        public static void HandleError(string msg,
                                       PackageEngineMode packageEngineMode)
        {
            if (packageEngineMode == PackageEngineMode.Interactive)
            {
                EngineEventLog.LogError(msg);
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
                EngineEventLog.LogError(msg);
        }
    }
}
