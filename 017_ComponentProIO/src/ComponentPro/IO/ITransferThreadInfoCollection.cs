using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// The worker threads of a multi-threaded transfer.
    /// </summary>
    public interface ITransferThreadInfoCollection : IEnumerable<TransferThreadInfo>
    {
        /// <summary>Gets the number of threads.</summary>
        int Count { get; }

        /// <summary>Gets the thread at the given index.</summary>
        TransferThreadInfo this[int index] { get; }

        /// <summary>Asks every thread to pause.</summary>
        void PauseAll();

        /// <summary>Resumes every paused thread.</summary>
        void ResumeAll();

        /// <summary>Asks every thread to stop.</summary>
        void StopAll();

        /// <summary>Waits until every thread has stopped (or paused, unless <paramref name="waitForCompletion"/>).</summary>
        void WaitAll(bool waitForCompletion);
    }
}
