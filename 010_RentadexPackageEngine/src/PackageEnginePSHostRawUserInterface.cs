/*
 * Gives the PowerShell host a raw user interface with no real console behind it. Each settable
 * property stores its value in a private field and returns it on the next read, starting from
 * fixed defaults such as a 640 by 480 buffer and window. Reading keys or buffer contents throws
 * NotSupportedException. Flushing input, scrolling and writing buffer cells return without doing
 * anything, so scripts that draw to the console see no change. The host user interface creates one
 * instance and hands it out through its RawUI property.
 */
using System.Management.Automation;
using System.Management.Automation.Host;
using System;

namespace Rentadex.PackageEngine
{
    internal class PackageEnginePSHostRawUserInterface : PSHostRawUserInterface
    {
        /// <summary>
        /// Colors and sizes here are only remembered values; nothing is painted or resized when
        /// they change.
        /// </summary>
        private ConsoleColor _backgroundColor = ConsoleColor.White;
        private Size _buffersize = new Size(640, 480);
        private Coordinates _cursorposition = new Coordinates(1, 1);
        private int _cursorsize = 2;
        /// <summary>
        /// With no initializer, the foreground color starts at the enum's zero value, Black, until
        /// a script sets it.
        /// </summary>
        private ConsoleColor _foregroundcolor;
        /// <summary>
        /// Both maximum sizes have getters only, so they stay at 1024 by 768 for the object's
        /// lifetime, whatever BufferSize or WindowSize are set to.
        /// </summary>
        private Size _maxphysicalwindowsize = new Size(1024, 768);
        private Size _maxwindowsize = new Size(1024, 768);
        /// <summary>
        /// Backs WindowPosition, not the cursor, which has its own field above.
        /// </summary>
        private Coordinates _coordinate = new Coordinates(1, 1);
        private Size _windowsize = new Size(640, 480);
        private string _windowtitle = "Package Editor";

        public PackageEnginePSHostRawUserInterface()
        {
        }

        public override ConsoleColor BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
            }
        }

        public override Size BufferSize
        {
            get
            {
                return _buffersize;
            }
            set
            {
                _buffersize = value;
            }
        }

        public override Coordinates CursorPosition
        {
            get
            {
                return _cursorposition;
            }
            set
            {
                _cursorposition = value;
            }
        }

        public override int CursorSize
        {
            get
            {
                return _cursorsize;
            }
            set
            {
                _cursorsize = value;
            }
        }

        public override ConsoleColor ForegroundColor
        {
            get
            {
                return _foregroundcolor;
            }
            set
            {
                _foregroundcolor = value;
            }
        }

        public override bool KeyAvailable
        {
            get
            {
                return true;
            }
        }

        public override Size MaxPhysicalWindowSize
        {
            get
            {
                return _maxphysicalwindowsize;
            }
        }

        public override Size MaxWindowSize
        {
            get
            {
                return _maxwindowsize;
            }
        }

        public override Coordinates WindowPosition
        {
            get
            {
                return _coordinate;
            }
            set
            {
                _coordinate = value;
            }
        }

        public override Size WindowSize
        {
            get
            {
                return _windowsize;
            }
            set
            {
                _windowsize = value;
            }
        }

        public override string WindowTitle
        {
            get
            {
                return _windowtitle;
            }
            set
            {
                _windowtitle = value;
            }
        }

        public override void FlushInputBuffer()
        {
        }

        /// <summary>
        /// A script or cmdlet that reads the screen buffer gets NotSupportedException here, as does
        /// ReadKey below.
        /// </summary>
        public override BufferCell[,] GetBufferContents(Rectangle rectangle)
        {
            throw new NotSupportedException();
        }

        public override KeyInfo ReadKey(ReadKeyOptions options)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scrolling and both SetBufferContents overloads discard their arguments, so clearing the
        /// screen or filling cells completes without error and changes nothing.
        /// </summary>
        public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill)
        {
        }

        public override void SetBufferContents(Rectangle rectangle, BufferCell fill)
        {
        }

        public override void SetBufferContents(Coordinates origin, BufferCell[,] contents)
        {
        }
    }
}
