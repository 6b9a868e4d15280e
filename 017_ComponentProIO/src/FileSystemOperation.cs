/*
 * Abstract base for one file-system step. It stores the file system, the progress item and the
 * async context, plus the transfer states to report at start, completion and failure, the confirm
 * reason, the allowed next actions and the exception status. Subclasses supply Execute, the error
 * text, item info and SetSourcePath. SetDestinationPath and RenameItem do nothing unless
 * overridden, so a runner can call them on any operation.
 */
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal abstract class FileSystemOperation
    {
        public virtual void SetDestinationPath(string path)
        {
        }

        public virtual void RenameItem(string newName)
        {
        }

        public abstract void SetSourcePath(string path);

        public abstract bool Execute();

        public abstract string GetErrorMessage();

        public abstract FileInfoBase CreateItemInfo(bool forSource);

        public FileSystemOperation(string name, AsyncOperation asyncOperation, FileSystem fileSystem, ProgressFileItem progressItem, TransferConfirmNextActions nextActions, TransferState startState, TransferState completedState, TransferState failedState, TransferConfirmReason confirmReason, FileSystemExceptionStatus exceptionStatus)
        {
            Name = name;
            AsyncOperation = asyncOperation;
            OwnerFileSystem = fileSystem;
            ProgressItem = progressItem;
            NextActions = nextActions;
            StartState = startState;
            CompletedState = completedState;
            FailedState = failedState;
            ConfirmReason = confirmReason;
            ExceptionStatus = exceptionStatus;
        }

        /// <summary>
        /// Null when the operation runs without an AsyncOperation; otherwise the state supplied
        /// when that AsyncOperation was created.
        /// </summary>
        public object UserState
        {
            get
            {
                if (AsyncOperation == null)
                {
                    return null;
                }
                return AsyncOperation.UserSuppliedState;
            }
        }

        /// <summary>
        /// Both derived operation types in this document pass null for Name.
        /// </summary>
        public string Name;

        public AsyncOperation AsyncOperation;

        public FileSystem OwnerFileSystem;

        public ProgressFileItem ProgressItem;

        public TransferConfirmNextActions NextActions;

        public TransferState StartState;

        public TransferState CompletedState;

        public TransferState FailedState;

        public TransferConfirmReason ConfirmReason;

        public FileSystemExceptionStatus ExceptionStatus;
    }
}
