using System.Diagnostics;
using System;

namespace ComponentPro.Saml.Diagnostics
{
    /// <summary>
    ///     Represents a trace-based log writer.
    /// </summary>
    public class TraceLogWriter : LogWriterBase
    {
        /// <summary>
        /// Set once by Dispose; after that, writes throw.
        /// </summary>
        private bool _closed;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceLogWriter" /> class with the log level set to
        ///     <see cref="LogLevel.Info" />.
        /// </summary>
        public TraceLogWriter() : this(LogLevel.Info)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceLogWriter" /> class and sets the log
        ///     level as specified.
        /// </summary>
        /// <param name="level">The log level.</param>
        public TraceLogWriter(LogLevel level)
        {
            Level = level;
        }

        /// <summary>
        ///     Gets a value indicating whether the log is closed.
        /// </summary>
        /// <value>Closed log writer cannot be used for logging.</value>
        protected override bool IsClosed
        {
            get { return _closed; }
        }

        /// <summary>
        ///     Cleans up all resources associated with this object.
        /// </summary>
        /// <param name="disposing">
        ///     Specifies if the object is being disposed of explicitly by calling <see cref="Dispose()" />
        ///     rather than than by the garbage collector due to not being referenced from the managed code.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Runs only once: Trace listeners are flushed and the base cleaned up before the
            // writer is marked closed.
            if (!IsClosed)
            {
                Trace.Flush();
                base.Dispose(disposing);
                _closed = true;
            }
        }

        /// <summary>
        ///     Writes the current message to a custom location.
        /// </summary>
        /// <param name="message">The message to write.</param>
        protected override void WriteMessage(string message)
        {
            if (IsClosed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            // Trace.Write is compiled in only where the TRACE symbol is defined, and no line end
            // is added here.
            Trace.Write(message);
        }
    }
}
