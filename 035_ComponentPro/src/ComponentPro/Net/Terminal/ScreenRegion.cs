using System;
using System.Security.Permissions;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Contains information about a rectangular subset of the terminal emulator's screen.
    /// </summary>
    [Serializable]
    public class ScreenRegion {
        private TerminalCell[] _cells;
        private int            _width;
        private int            _height;

        internal TerminalCell[] Cells {
            get { return _cells; }
        }

        /// <summary>
        /// Gets width of the region in cells.
        /// </summary>
        public int Width {
            get { return _width; }
        }

        /// <summary>
        /// Gets height of the region in cells.
        /// </summary>
        public int Height {
            get { return _height; }
        }

        /// <summary>
        /// Gets cell at specified column and row within the region.
        /// </summary>
        public TerminalCell this[int column, int row] {
            get { return GetCell(column, row); }
        }

        /// <summary>
        /// Gets cell at specified column and row within the region.
        /// </summary>
        public TerminalCell GetCell(int column, int row) {
            ValidatePosition(column, row);
            // The index is row times width plus column. For example, column 2 and row 1 in a width
            // of 80 gives 82.
            return _cells[(row * _width) + column];
        }

        /// <summary>
        /// Checking each coordinate separately matters: an out-of-range column could otherwise land
        /// on a valid index in another row.
        /// </summary>
        private void ValidatePosition(int column, int row) {
            if (column < 0 || column >= _width) {
                throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
            }
            if (row < 0 || row >= _height) {
                throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
            }
        }

        internal ScreenRegion(int width, int height) {
            this._width = width;
            this._height = height;
            // The constructor does not check the sizes. A zero size gives an empty region where
            // every lookup throws, and a negative product throws when the array is allocated.
            _cells = new TerminalCell[width * height];
        }
    }
}
