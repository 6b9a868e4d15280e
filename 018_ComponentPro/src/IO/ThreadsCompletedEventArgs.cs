using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents the event data associated with the <see cref="E:ComponentPro.IO.FileSystem.Threads.ThreadsCompleted"/> events.
    /// </summary>
    public sealed class ThreadsCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; the constructor is internal so only the library raises it.
        /// </summary>
        internal ThreadsCompletedEventArgs()
        {
        }
    }
}
