/*
 * Carries an exception to error handlers together with the Handled flag inherited from
 * HandledEventArgs, which handlers set to report that they dealt with the error. The caller
 * chooses the flag's starting value, and the one-argument constructor starts it as false.
 */
using System;
using System.ComponentModel;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides a data payload for the error events.
    /// </summary>
    [Serializable]
    public class TerminalErrorEventArgs : HandledEventArgs
    {
        private Exception exception;
        /// <summary>
        /// Creates a new instance with default parameters.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public TerminalErrorEventArgs(Exception exception)
            : this(exception, false)
        {
        }
        /// <summary>
        /// Creates a new instance with default parameters.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="defaultHandledValue">A value indicating the default handled value of the <see cref="HandledEventArgs"/>.</param>
        public TerminalErrorEventArgs(Exception exception, bool defaultHandledValue)
        {
            // The exception is stored as given, null included, and it cannot be replaced later
            // because the property has no setter.
            this.exception = exception;
            this.Handled = defaultHandledValue;
        }
        /// <summary>
        /// Gets the exception that caused this error event.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception
        {
            get { return this.exception; }
        }
    }
}
