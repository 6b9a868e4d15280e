/*
 * Holds the state objects passed through asynchronous and transfer operations. AsyncCallState
 * pairs an AsyncOperation with its AsyncCallResult and exposes the operation's user-supplied
 * state. TransferAction describes a step with two sides, keeping separate starting, succeeded and
 * failed states for source and destination. FileSystemAction acts on a single target file system
 * with one set of states, and its Execute returns a bool. Subclasses supply the execution, the
 * path and the file info lookup.
 */
namespace ComponentPro.IO
{
    internal sealed class AsyncCallState
    {
        /// <summary>
        /// Returns null rather than throwing when the constructor received a null operation.
        /// </summary>
        public object UserState
        {
            get
            {
                if (Operation != null)
                    return Operation.UserSuppliedState;
                return null;
            }
        }

        /// <summary>
        /// The constructor leaves this at its default, so it is assigned separately.
        /// </summary>
        public AsyncCallResult Result;
        public AsyncOperation Operation;

        public AsyncCallState(AsyncOperation operation)
        {
            this.Operation = operation;
        }
    }

    /// <summary>
    /// Used by the Transferrer to convey the transfer action, state , the current file being processed, 
    /// and the current file size and total file size in the transfer.
    /// </summary>
    internal abstract class TransferAction 
    {
        public string Name;
        public AsyncOperation Operation;

        public ProgressFileItem Item;
        public TransferConfirmNextActions NextActions;
        /// <summary>
        /// The three source states and three destination states let one action report its progress
        /// on each side of a transfer separately.
        /// </summary>
        public TransferState SourceStartingState;
        public TransferState SourceSucceededState;
        public TransferState SourceFailedState;
        public TransferState DestinationStartingState;
        public TransferState DestinationSucceededState;
        public TransferState DestinationFailedState;
        public TransferConfirmReason ConfirmReason;
        public FileSystemExceptionStatus ErrorStatus;

        /// <summary>
        /// Copies every argument straight into the matching public field with no validation, so a
        /// null operation or item is kept as given.
        /// </summary>
        public TransferAction(string name, AsyncOperation operation, ProgressFileItem item, TransferConfirmNextActions nextActions, 
            TransferState sourceStartingState, TransferState sourceSucceededState, TransferState sourceFailedState, TransferState destinationStartingState, TransferState destinationSucceededState, 
            TransferState destinationFailedState, TransferConfirmReason confirmReason, FileSystemExceptionStatus errorStatus)
        {
            this.Name = name;
            this.Operation = operation;
            this.Item = item;
            this.NextActions = nextActions;
            this.SourceStartingState = sourceStartingState;
            this.SourceSucceededState = sourceSucceededState;
            this.SourceFailedState = sourceFailedState;
            this.DestinationStartingState = destinationStartingState;
            this.DestinationSucceededState = destinationSucceededState;
            this.DestinationFailedState = destinationFailedState;
            this.ConfirmReason = confirmReason;
            this.ErrorStatus = errorStatus;
        }

        /// <summary>
        /// OnCompleted, OnFailed and SetNewName do nothing by default, so subclasses override only
        /// the hooks they need. Execute, GetPath and GetFileInfo must always be supplied.
        /// </summary>
        public virtual void OnCompleted(string path) { }
        public virtual void OnFailed(string path) { }
        public abstract void Execute();
        public virtual void SetNewName(string name) { }
        public abstract string GetPath();
        public abstract AbstractFileInfo GetFileInfo(bool refresh);
    }

    /// <summary>
    /// Used by the Transferrer to convey the transfer action, state , the current file being processed, 
    /// and the current file size and total file size in the transfer.
    /// </summary>
    internal abstract class FileSystemAction
    {
        public string Name;
        public AsyncOperation Operation;
        /// <summary>
        /// The one file system this action works on; unlike TransferAction, there is no separate
        /// source and destination.
        /// </summary>
        public FileSystem TargetFileSystem;

        public ProgressFileItem Item;
        public TransferConfirmNextActions NextActions;
        /// <summary>
        /// A single set of states, used in place of TransferAction's separate source and
        /// destination states.
        /// </summary>
        public TransferState StartingState;
        public TransferState SucceededState;
        public TransferState FailedState;
        public TransferConfirmReason ConfirmReason;
        public FileSystemExceptionStatus ErrorStatus;

        public FileSystemAction(string name, AsyncOperation operation, FileSystem targetFileSystem, ProgressFileItem item, 
            TransferConfirmNextActions nextActions, TransferState startingState, TransferState succeededState, TransferState failedState,
            TransferConfirmReason confirmReason, FileSystemExceptionStatus errorStatus)
        {
            this.Name = name;
            this.Operation = operation;
            this.TargetFileSystem = targetFileSystem;
            this.Item = item;
            this.NextActions = nextActions;
            this.StartingState = startingState;
            this.SucceededState = succeededState;
            this.FailedState = failedState;
            this.ConfirmReason = confirmReason;
            this.ErrorStatus = errorStatus;
        }

        public virtual void OnFailed(string path) { }
        public virtual void SetNewName(string name) { }
        /// <summary>
        /// OnCompleted is abstract here, so every subclass must handle completion. Execute returns
        /// a bool, whereas TransferAction's Execute returns nothing.
        /// </summary>
        public abstract void OnCompleted(string path);
        public abstract bool Execute();
        public abstract string GetPath();
        public abstract AbstractFileInfo GetFileInfo(bool refresh);

        /// <summary>
        /// Uses the same null-safe lookup as AsyncCallState.UserState: it yields null when no
        /// operation was given.
        /// </summary>
        public object UserState { get { if (Operation == null) return null; return Operation.UserSuppliedState; } }
    }
}
