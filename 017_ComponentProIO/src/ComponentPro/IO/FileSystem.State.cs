using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// Whether a file system's running transfer has been aborted by <see cref="FileSystem.Cancel()"/>.
    /// </summary>
    internal enum AbortState
    {
        None,
        Abortable,
        Aborted
    }

    /// <summary>
    /// What the user asked for an operation in progress.
    /// </summary>
    internal enum CancelState
    {
        None,
        Skip,
        Cancel
    }

    /// <summary>
    /// The cancel request of one running operation, found by its user state.
    /// </summary>
    internal sealed class CancelStateInfo
    {
        internal CancelState _Value;
        internal readonly object UserState;

        internal CancelStateInfo(AsyncOperation asyncOp)
        {
            UserState = asyncOp == null ? null : asyncOp.UserSuppliedState;
        }
    }

    public abstract partial class FileSystem
    {
        // Handlers of the events declared in the other parts of this class.
        private EventHandler<TransferConfirmEventArgs> transferConfirmHandler;
        private EventHandler<FileSystemProgressEventArgs> progressHandler;
        private EventHandler<TransferThreadStateChangedEventArgs> threadStateChangedHandler;
        private ExtendedAsyncCompletedEventHandler<string[]> listNameCompletedHandler;
        private AsyncCompletedEventHandler renameCompletedHandler;
        private AsyncCompletedEventHandler setLastWriteTimeCompletedHandler;
        private ExtendedAsyncCompletedEventHandler<Checksum> getFileChecksumCompletedHandler;
        private ExtendedAsyncCompletedEventHandler<long> getDirectorySizeCompletedHandler;
        private AsyncCompletedEventHandler quickSynchronizeCompletedHandler;
        private ExtendedAsyncCompletedEventHandler<FileInfoCollection> searchCompletedHandler;

        /// <summary>The item info parts fetched before a transfer when progress or confirm handlers exist.</summary>
        private GetItemInfoParts fileInfoPartsBeforeTransfer = GetItemInfoParts.All;

        /// <summary>The number of TransferConfirm handlers; with none, a failed item is not offered for retry.</summary>
        internal int transferConfirmHandlerCount;

        private AbortState abortState;

        /// <summary>The cancel requests of the operations running on this file system.</summary>
        private readonly List<CancelStateInfo> cancelInfos = new List<CancelStateInfo>();

        private bool invokeFromCurrentThreads;
        private char[] invalidNameChars;
        private int threadId;
        private int loopsTotal;
        private LoopState loopState;

        /// <summary>
        /// Returns true after <see cref="Cancel()"/> has aborted the transfer running on this file system.
        /// </summary>
        internal bool IsTransferAborted()
        {
            return abortState == AbortState.Aborted;
        }

        /// <summary>
        /// Called when a worker thread using this file system pauses. Local file systems have no
        /// connection to keep, so the base does nothing.
        /// </summary>
        internal virtual void OnTransferThreadPaused()
        {
        }
    }
}

namespace ComponentPro.IO
{
    /// <summary>
    /// Where the copy loop of a file system stands (see FileSystem.OnCopyCompleted).
    /// </summary>
    public enum LoopState
    {
        InLoop,
        CopyCompleted,
        Pausing
    }
}
