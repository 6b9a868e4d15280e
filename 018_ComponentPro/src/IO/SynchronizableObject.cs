using System;
using System.ComponentModel;

namespace ComponentPro.IO
{
	#region DoWorkEventArgs
	/// <summary>
	/// Carries the async operation and an optional user progress callback for one piece of work.
	/// </summary>
	internal sealed class WorkEventInfo
	{
		/// <summary>
		/// An optional user specified progress callback.
		/// </summary>
		public WorkProgressHandler User;

		/// <summary>
		/// Gets the asynchronous operation object associated with this event.
		/// </summary>
		public AsyncOperation AsyncOp;

		/// <summary>
		/// Gets the user state that identifies the asynchronous operation.
		/// </summary>
		public object UserToken
		{
			// The token is null when there is no async operation.
			get { return AsyncOp != null ? AsyncOp.UserSuppliedState : null; }
		}

		/// <summary>
		/// Initializes a new instance of the EventArgs class.
		/// </summary>
		public WorkEventInfo(AsyncOperation asyncOp)
		{
			this.AsyncOp = asyncOp;
		}
	}
	#endregion

	#region CompletedWorkEventArgs
	/// <summary>
	/// Describes a finished piece of work: the item, the states to report on each outcome and the
	/// status to use when it fails.
	/// </summary>
	internal abstract class CompletedWorkEventInfo
	{
		public string ResultMessage;

		/// <summary>
		/// Gets the asynchronous operation object associated with this event.
		/// </summary>
		public AsyncOperation AsyncOp;

		public ProgressFileItem ResultData;

		public TransferConfirmNextActions DefaultAction;

		public TransferState OperationTransferredState;

		public TransferState OperationNotTransferredState;

		public TransferState OperationPreviously;

		public TransferState OperationAfterwards;

		public TransferState OperationSkipped;

		public TransferState OperationFailed;

		public TransferConfirmReason Reason;

		public FileSystemExceptionStatus Status;

		public abstract void Execute();

		public abstract string GetErrorMessage();

		public abstract AbstractFileInfo GetFileInfo(bool source);

		public CompletedWorkEventInfo(string resultMessage, AsyncOperation asyncOp, ProgressFileItem resultData,
			TransferConfirmNextActions defaultAction, TransferState operationTransferredState, TransferState operationNotTransferredState,
			TransferState operationPreviously, TransferState operationAfterwards, TransferState operationSkipped, TransferState operationFailed,
			TransferConfirmReason reason, FileSystemExceptionStatus status)
		{
			ResultMessage = resultMessage;
			AsyncOp = asyncOp;
			ResultData = resultData;
			DefaultAction = defaultAction;
			OperationTransferredState = operationTransferredState;
			OperationNotTransferredState = operationNotTransferredState;
			OperationPreviously = operationPreviously;
			OperationAfterwards = operationAfterwards;
			OperationSkipped = operationSkipped;
			OperationFailed = operationFailed;
			Reason = reason;
			Status = status;
		}

		/// <summary>
		/// The path and name setters do nothing by default; subclasses override only the ones they
		/// use.
		/// </summary>
		public virtual void SetSourcePath(string path)
		{

		}


		public virtual void SetDestinationPath(string path)
		{

		}

		public virtual void SetNewName(string newName)
		{

		}
	}
	#endregion
}
