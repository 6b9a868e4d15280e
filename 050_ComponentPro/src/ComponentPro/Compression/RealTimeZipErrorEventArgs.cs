using System;
using System.ComponentModel;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Provides data for the <see cref="E:ComponentPro.Compression.Archive.RealTimeZipError"/> event.
    /// </summary>
    public class RealTimeZipErrorEventArgs : AsyncEventArgs
    {
        private readonly string name;
        private readonly Exception exception;
        /// <summary>
        /// Starts false, so the archiving run continues unless a handler sets Cancel to true.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Internal, so only this assembly creates these arguments. Name and exception are stored
        /// as given, with no null check, and the readonly fields keep them fixed for every handler.
        /// </summary>
        internal RealTimeZipErrorEventArgs(AsyncOperation operation, string name, Exception exception)
            : base(operation)
        {
            this.name = name;
            this.exception = exception;
        }

        /// <summary>
        /// Gets the archive item name that caused the error.
        /// </summary>
        /// <value>
        /// The name of the archive item that caused the error.
        /// </value>
        public string ArchiveItemName { get { return name; } }

        /// <summary>
        /// Gets the exception that caused this error.
        /// </summary>
        /// <value>
        /// The exception that caused this error.
        /// </value>
        public Exception Exception { get { return exception; } }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the archive process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cancel; otherwise, <c>false</c>.
        /// </value>
        public bool Cancel { get { return cancel; } set { cancel = value; } }
    }
}
