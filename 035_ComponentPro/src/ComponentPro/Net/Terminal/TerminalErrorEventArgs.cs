using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Contains information about error that occurred while processing terminal I/O.
    /// </summary>
    [Serializable]
    public class TerminalErrorEventArgs : HandledEventArgs {
        private Exception _exception;

        /// <summary>
        /// Gets error exception.
        /// </summary>
        public Exception Exception {
            get { return _exception; }
        }

        /// <summary>
        /// Initializes new instance of this class.
        /// </summary>
        /// <param name="exception">Error exception.</param>
        public TerminalErrorEventArgs(Exception exception) : this(exception, false) {
        }

        /// <summary>
        /// Initializes new instance of this class.
        /// </summary>
        /// <param name="exception">Error exception.</param>
        /// <param name="defaultHandledValue">Initial value of the Handled property.</param>
        public TerminalErrorEventArgs(Exception exception, bool defaultHandledValue) {
            // The exception is stored as given, and null is not rejected.
            _exception       = exception;
            this.Handled = defaultHandledValue;
        }
    }
}
