// Stand-in for WPF's PresentationFramework under Mono, which has no WPF: only the message box that
// 010 Rentadex.PackageEngine shows (ErrorHandler, PackageEngine.Open), so the engine's package jobs run
// without WPF. Windows builds and runs use the real PresentationFramework; the tests load this one.
// With no window to show, the message goes to standard error and its only button, OK, is the answer.
using System;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0
    }

    public enum MessageBoxImage
    {
        Hand = 16,
        Error = 16
    }

    public enum MessageBoxResult
    {
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
