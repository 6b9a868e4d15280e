using System.ComponentModel;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
    public abstract partial class Transferrer
    {
        internal sealed partial class Context
        {
            /// <summary>The current directory of the source file system when the transfer started.</summary>
            internal string SourceCurrentDirectory;

            /// <summary>True when the destination's current directory is a rooted (local) path.</summary>
            internal bool DestinationLocalFileSystem;

            /// <summary>True once the worker threads of the transfer have been resumed.</summary>
            internal bool InThreadedMode;
        }
    }

    /// <summary>
    /// The transferrer that FileSystem.TransferFiles runs: it copies (or moves) the items of the
    /// file list from the source file system to the destination one, on the calling thread or on
    /// worker threads that share the two file systems.
    /// </summary>
    internal sealed class FileTransferrer : Transferrer
    {
        public FileTransferrer(ITraceSource owner, bool multiThreads)
            : base(owner, 0, multiThreads)
        {
        }

        /// <summary>
        /// Builds the destination info of an item from its parent's destination (or the
        /// destination directory for a top-level item) and its source name.
        /// </summary>
        internal override void GetDistinationFileName(ProgressFileItem item, TransferThreadInfo tinfo)
        {
            if (item.DestinationFileInfo != null)
                return;
            FileSystem destination = TransferContext.DestinationFileSystem;
            string directory = item.Parent != null && item.Parent.DestinationFileInfo != null ? item.Parent.DestinationFileInfo.FullName : TransferContext.DestinationPath;
            string path = destination.CombinePath(directory, item.SourceFileInfo.Name);
            item.DestinationFileInfo = destination.CreateFileInfo(path, item.SourceFileInfo.IsFile);
        }

        /// <summary>
        /// Every thread works on the file systems the transfer was started with.
        /// </summary>
        internal override FileSystem SetupThreadFileSystem(FileSystem fileSystem, TransferThreadInfo tinfo, bool source)
        {
            return fileSystem;
        }
    }

    public abstract partial class FileSystem
    {
        // Handlers of MoveCompleted, DeleteDirectoryCompleted and DeleteCompleted.
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> moveCompletedHandler;
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> deleteDirectoryCompletedHandler;
        private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> deleteCompletedHandler;

        /// <summary>
        /// Called on each file system of a transfer once its file list is complete, before the
        /// files are copied. A file system that keeps state for listing can override it.
        /// </summary>
        internal virtual void EndTransfer(TransferOperationType operationType, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
        {
        }

        /// <summary>
        /// Runs the transfer (id 0: source, base path, include base, file list, destination,
        /// destination path, options[, threads, wait]) and directory delete (id 10: path)
        /// operations started by TransferFilesAsync, MoveAsync and DeleteDirectoryAsync.
        /// </summary>
        private static object RunAsyncOperation(object owner, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            switch (methodId)
            {
                case 0:
                    return TransferFilesInternal((FileSystem)args[0], null, (string)args[1], (bool)args[2], (System.Collections.IEnumerable)args[3],
                        (FileSystem)args[4], (string)args[5], (TransferOptions)args[6], args.Length > 7 ? (int)args[7] : 0, args.Length > 8 && (bool)args[8], asyncOp);
                case 10:
                    return ((FileSystem)owner).DeleteInternal((string)args[0], true, null, true, new MultiFileOperationOptions(), 0, false, asyncOp);
            }
            throw new System.ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "FileSystem"));
        }
    }
}
