/*
 * Two abstract base classes hold the settings for a single operation on one progress file item:
 * its name, the AsyncOperation it reports through, next actions, a confirm reason, an error
 * status, and the TransferState values for its stages. Each constructor copies its arguments into
 * public fields, one by one. Derived classes supply Execute, GetErrorMessage and GetFileInfo.
 * TransferItemOperation adds progress, confirm and skip states, and its Execute returns nothing.
 * FileItemOperation adds a FileSystem, requires OnBegin, and returns an ExecuteResult from
 * Execute.
 */
using System;
using System.ComponentModel;
using ComponentPro.IO;

internal abstract class TransferItemOperation
{
    public string OperationName;
    public AsyncOperation Operation;
    public ProgressFileItem FileItem;
    public TransferConfirmNextActions NextActions;
    public TransferState BeginState;
    public TransferState EndState;
    public TransferState ProgressState;
    public TransferState ConfirmState;
    public TransferState SkipState;
    public TransferState ErrorState;
    public TransferConfirmReason ConfirmReason;
    public FileSystemExceptionStatus ErrorStatus;

    public abstract void Execute();

    public abstract string GetErrorMessage();

    public abstract FileInfoBase GetFileInfo(bool source);

    public TransferItemOperation(string operationName, AsyncOperation operation, ProgressFileItem fileItem, TransferConfirmNextActions nextActions,
        TransferState beginState, TransferState endState, TransferState progressState, TransferState confirmState, TransferState skipState, TransferState errorState,
        TransferConfirmReason confirmReason, FileSystemExceptionStatus errorStatus)
    {
        OperationName = operationName;
        Operation = operation;
        FileItem = fileItem;
        NextActions = nextActions;
        BeginState = beginState;
        EndState = endState;
        ProgressState = progressState;
        ConfirmState = confirmState;
        SkipState = skipState;
        ErrorState = errorState;
        ConfirmReason = confirmReason;
        ErrorStatus = errorStatus;
    }

    /// <summary>
    /// OnBegin, OnEnd and OnError do nothing here, so a derived class overrides only the hooks it
    /// needs.
    /// </summary>
    public virtual void OnBegin(string name)
    {
    }

    public virtual void OnEnd(string name)
    {
    }

    public virtual void OnError(string name)
    {
    }
}

internal abstract class FileItemOperation
{
    public string OperationName;
    public AsyncOperation Operation;
    public FileSystem FileSystem;
    public ProgressFileItem FileItem;
    public TransferConfirmNextActions NextActions;
    public TransferState BeginState;
    public TransferState EndState;
    public TransferState ErrorState;
    public TransferConfirmReason ConfirmReason;
    public FileSystemExceptionStatus ErrorStatus;

    /// <summary>
    /// Unlike the transfer base, OnBegin is abstract here, so every derived class must implement
    /// it.
    /// </summary>
    public abstract void OnBegin(string name);

    public abstract ExecuteResult Execute();

    public abstract string GetErrorMessage();

    public abstract FileInfoBase GetFileInfo(bool source);

    public FileItemOperation(string operationName, AsyncOperation operation, FileSystem fileSystem, ProgressFileItem fileItem, TransferConfirmNextActions nextActions,
        TransferState beginState, TransferState endState, TransferState errorState, TransferConfirmReason confirmReason, FileSystemExceptionStatus errorStatus)
    {
        OperationName = operationName;
        Operation = operation;
        FileSystem = fileSystem;
        FileItem = fileItem;
        NextActions = nextActions;
        BeginState = beginState;
        EndState = endState;
        ErrorState = errorState;
        ConfirmReason = confirmReason;
        ErrorStatus = errorStatus;
    }

    public virtual void OnEnd(string name)
    {
    }

    public virtual void OnError(string name)
    {
    }

    /// <summary>
    /// Returns null when no AsyncOperation was supplied, instead of throwing; otherwise it returns
    /// the state the caller attached to that operation.
    /// </summary>
    public object UserState
    {
        get
        {
            if (Operation == null)
                return null;
            return Operation.UserSuppliedState;
        }
    }

    /// <summary>
    /// By default the exception comes back unchanged, so a derived class can override this to
    /// replace it with a different exception.
    /// </summary>
    public virtual Exception WrapException(FileSystemException exception)
    {
        return exception;
    }

    /// <summary>
    /// Completed has the value 0, so an ExecuteResult that was never assigned reads as Completed.
    /// </summary>
    public enum ExecuteResult
    {
        Completed = 0,
        Skipped = 1,
        Canceled = 2,
    }
}
