using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents the event data associated with the <see cref="E:ComponentPro.IO.FileSystem.Threads.ThreadCompleted"/> event.
    /// </summary>
    public sealed class ThreadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// May be null when the thread finished without catching an exception.
        /// </summary>
        readonly Exception _lastException;
        readonly FileSystem _fileSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadCompletedEventArgs"/> class with the given arguments.
        /// </summary>
        /// <param name="fileSystem">The file system object that is associated with the thread.</param>
        /// <param name="lastException">The last exception caught in the thread.</param>
        internal ThreadCompletedEventArgs(FileSystem fileSystem, Exception lastException)
        {
            _fileSystem = fileSystem;
            _lastException = lastException;
        }

        /// <summary>
        /// Gets the file system object that is associated with the thread.
        /// </summary>
        public FileSystem FileSystem { get { return _fileSystem; } }
        /// <summary>
        /// Gets the last exception caught in the thread.
        /// </summary>
        public Exception LastException { get { return _lastException; } }
    }
}
