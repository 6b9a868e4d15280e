using System;
using System.Security.Permissions;
using System.ComponentModel;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Event data specific to TerminalEmulator.ScreenResizeRequested event.
    /// </summary>
    [Serializable]
    public class ScreenResizeRequestedEventArgs : AsyncEventArgs {
        private int _columns;
        private int _rows;

        /// <summary>
        /// Gets or sets requested number of columns.
        /// </summary>
        public int Columns {
            get { return _columns; }
            set { _columns = value; }
        }

        /// <summary>
        /// Gets or sets requested number of rows.
        /// </summary>
        public int Rows {
            get { return _rows; }
            set { _rows = value; }
        }

        /// <summary>
        /// Called by terminal emulator.
        /// </summary>
        internal ScreenResizeRequestedEventArgs(AsyncOperation asyncOperation, int columns, int rows) : base(asyncOperation) {
            // Values are stored as given, with no range checks.
            _columns = columns;
            _rows = rows;
        }
    }
}
