using System;
using System.Windows.Input;

namespace LANTARIACustomBootStrapper.Classes
{
    //Will set cursor back to normal after end of using statement
    public class WaitCursor : IDisposable
    {
        /// <summary>
        /// Restores whatever override was active before. Nested instances unwind correctly when
        /// disposed in reverse order.
        /// </summary>
        private Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
