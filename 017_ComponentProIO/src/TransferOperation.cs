/*
 * Abstract base for a transfer step. It carries the same context and reporting values as
 * FileSystemOperation, but has no owner file system and adds a second start, completed and failed
 * state set for a second phase. Unlike FileSystemOperation.Execute, Execute returns no success
 * flag. The path setters and RenameItem do nothing unless overridden.
 */
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal abstract class TransferOperation
    {
        public abstract void Execute();

        public abstract string GetErrorMessage();

        public abstract FileInfoBase CreateItemInfo(bool forSource);

        /// <summary>
        /// Arguments map one-to-one onto the public fields in order; nothing is checked, so null
        /// progress items and async operations are stored as given.
        /// </summary>
        public TransferOperation(string name, AsyncOperation asyncOperation, ProgressFileItem progressItem, TransferConfirmNextActions nextActions, TransferState startState, TransferState completedState, TransferState failedState, TransferState secondStartState, TransferState secondCompletedState, TransferState secondFailedState, TransferConfirmReason confirmReason, FileSystemExceptionStatus exceptionStatus)
        {
            Name = name;
            AsyncOperation = asyncOperation;
            ProgressItem = progressItem;
            NextActions = nextActions;
            StartState = startState;
            CompletedState = completedState;
            FailedState = failedState;
            SecondStartState = secondStartState;
            SecondCompletedState = secondCompletedState;
            SecondFailedState = secondFailedState;
            ConfirmReason = confirmReason;
            ExceptionStatus = exceptionStatus;
        }

        public virtual void SetSourcePath(string path)
        {
        }

        public virtual void SetDestinationPath(string path)
        {
        }

        public virtual void RenameItem(string newName)
        {
        }

        public string Name;

        public AsyncOperation AsyncOperation;

        public ProgressFileItem ProgressItem;

        public TransferConfirmNextActions NextActions;

        public TransferState StartState;

        public TransferState CompletedState;

        public TransferState FailedState;

        /// <summary>
        /// The second-phase states are only stored here; each subclass decides when they are
        /// reported.
        /// </summary>
        public TransferState SecondStartState;

        public TransferState SecondCompletedState;

        public TransferState SecondFailedState;

        public TransferConfirmReason ConfirmReason;

        public FileSystemExceptionStatus ExceptionStatus;
    }
}
