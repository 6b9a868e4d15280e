/*
 * Runs a synchronous method on a thread-pool thread and reports how it ended through a returned
 * Task and, optionally, through an event-based completion handler. Each of the three Call
 * overloads creates a TaskCompletionSource and an AsyncOperation for the caller's userState, packs
 * them with the invoker, method id and arguments into a state object, queues a worker and returns
 * the task at once. The worker puts the new AsyncOperation on the target IAsyncOperation for the
 * length of the call and then runs the invoker. It turns the outcome into a result, a cancellation
 * or a fault on the task. It then either posts the handler through the AsyncOperation or simply
 * completes the operation, and finally puts back the target's previous AsyncOperation. The
 * overloads differ only in the result type and in how the event arguments are built.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro
{
	/// <summary>
	/// The target of a call. While a call runs, its AsyncOperation slot holds that call's operation
	/// so the invoked code can reach it, and the previous value is restored afterwards.
	/// </summary>
	internal interface IAsyncOperation
	{
		AsyncOperation AsyncOperation
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Lets the generic Call overload require event arguments that expose the typed result.
	/// </summary>
	internal interface IExtendedAsyncOperationCompletedEventArgs<TResult>
	{
		TResult Result { get; }
	}

	/// <summary>
	/// Does the real work. obj is the IAsyncOperation passed to Call, or null if none was given,
	/// and id selects the method. The return value becomes the task's result, and the void path
	/// discards it.
	/// </summary>
	internal delegate object AsyncOperationMethodInvoker(object obj, AsyncOperation operation, int id, params object[] args);

	internal static class AsyncMethodCaller
	{
		/// <summary>
		/// Message format with two placeholders, the first for a method id.
		/// </summary>
		public const string UnexpectedAsyncMethodIDFormat = "Unexpected async method id: {0} of {1}.";

		/// <summary>
		/// Builds the event arguments for the generic Call overload. After a failure or
		/// cancellation it receives default(TResult) as the result.
		/// </summary>
		public delegate TEventArgs ExtendedAsyncCompletedEventArgsCreator<TResult, TEventArgs>(
			TResult result, Exception error, bool cancelled, object userState);

		#region Void methods

		/// <summary>
		/// Calls a synchronous method in an asynchronous manner.
		/// </summary>
		public static Task Call(IAsyncOperation asyncOperation,
			AsyncCompletedEventHandler completed,
			object userState, AsyncOperationMethodInvoker invoker,
			int methodID, params object[] args)
		{
			// userState becomes the task's AsyncState, so callers of the Task and handlers of the
			// event see the same object.
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(userState);
			// The operation captures the caller's current synchronization context, which is where
			// the completed handler is later posted.
			AsyncOperation operation = AsyncOperationManager.CreateOperation(userState);
			VoidAsyncState state = new VoidAsyncState(
				operation,
				asyncOperation, methodID, args, userState,
				completed, invoker, tcs);
			// The worker runs later on a pool thread, so the task is returned before the invoker
			// starts, and exceptions from the invoker never reach this caller directly.
			ThreadPool.QueueUserWorkItem(new WaitCallback(VoidMethod), state);
			return tcs.Task;
		}
		private static void VoidMethod(object state)
		{
			VoidAsyncState vs = (VoidAsyncState)state;
			bool cancelled = false;
			Exception error = null;
			// Remembers the target's current operation so it can be put back in finally; until
			// then the invoked code sees this call's operation.
			AsyncOperation current = vs.asyncOperation != null ? vs.asyncOperation.AsyncOperation : null;
			if (vs.asyncOperation != null)
				vs.asyncOperation.AsyncOperation = vs.operation;
			try
			{
				vs.invoker(vs.asyncOperation, vs.operation, vs.methodID, vs.args);
			}
			catch (OperationCanceledException ex)
			{
				// With cancellation, the event still reports the exception as its Error and sets
				// Cancelled, while the task only goes to the Canceled state.
				error = ex;
				cancelled = true;
				vs.completionSource.TrySetCanceled();
			}
			catch (Exception ex)
			{
				error = ex;
				vs.completionSource.TrySetException(ex);
			}
			finally
			{
				// Only a run with no exception completes the task successfully. The task is
				// settled before the handler is posted, so task continuations may run before the
				// event.
				if (error == null)
				{
					vs.completionSource.TrySetResult(true);
				}
				// With no handler, nothing is posted and the operation is completed directly; only
				// the task reports the outcome.
				if (vs.completed != null)
				{
					AsyncCompletedEventArgs args =
						new AsyncCompletedEventArgs(error, cancelled, vs.userState);
					// PostOperationCompleted runs the handler on the captured context and also
					// ends the operation, so OperationCompleted must not be called as well, since
					// a second completion throws.
					vs.operation.PostOperationCompleted(
						delegate(object operationState)
						{
							// The sender is the IAsyncOperation given to Call, which may be null.
							vs.completed(vs.asyncOperation, (AsyncCompletedEventArgs)operationState);
						}, args);
				}
				else
				{
					vs.operation.OperationCompleted();
				}
				// This runs right after posting, so a handler that runs later on the captured
				// context may already see the restored previous operation rather than this call's.
				if (vs.asyncOperation != null)
					vs.asyncOperation.AsyncOperation = current;
			}
		}

		/// <summary>
		/// Carries everything the void worker needs through the single object parameter of
		/// WaitCallback.
		/// </summary>
		private sealed class VoidAsyncState
		{
			public AsyncOperation operation;
			public IAsyncOperation asyncOperation;
			public int methodID;
			public object[] args;
			public object userState;
			public AsyncCompletedEventHandler completed;
			public AsyncOperationMethodInvoker invoker;
			public TaskCompletionSource<bool> completionSource;

			public VoidAsyncState(AsyncOperation operation,
				IAsyncOperation asyncOperation,
				int methodID, object[] args, object userState,
				AsyncCompletedEventHandler handler,
				AsyncOperationMethodInvoker invoker,
				TaskCompletionSource<bool> completionSource)
			{
				this.operation = operation;
				this.asyncOperation = asyncOperation;
				this.methodID = methodID;
				this.args = args;
				this.userState = userState;
				this.completed = handler;
				this.invoker = invoker;
				this.completionSource = completionSource;
			}
		}
		#endregion
		#region Normal methods

		/// <summary>
		/// Calls a synchronous method in an asynchronous manner.
		/// </summary>
		public static Task<TResult> Call<TResult, TEventArgs>(
			ExtendedAsyncCompletedEventArgsCreator<TResult, TEventArgs> creator,
			IAsyncOperation asyncOperation,
			EventHandler<TEventArgs> completed,
			object userState, AsyncOperationMethodInvoker invoker,
			int methodID, params object[] args)
			where TEventArgs : AsyncCompletedEventArgs, IExtendedAsyncOperationCompletedEventArgs<TResult>
		{
			
			// Same flow as the void Call, but the task carries the invoker's return value.
			TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>(userState);
			AsyncOperation operation = AsyncOperationManager.CreateOperation(userState);
			NormalAsyncState<TResult, TEventArgs> state = new NormalAsyncState<TResult, TEventArgs>(
				creator, operation,
				asyncOperation, methodID, args, userState,
				completed, invoker, tcs);
			ThreadPool.QueueUserWorkItem(new WaitCallback(NormalMethod<TResult, TEventArgs>), state);
			return tcs.Task;
		}
		private static void NormalMethod<TResult, TEventArgs>(object state)
			where TEventArgs : AsyncCompletedEventArgs, IExtendedAsyncOperationCompletedEventArgs<TResult>
		{
			NormalAsyncState<TResult, TEventArgs> vs
				= (NormalAsyncState<TResult, TEventArgs>)state;
			TResult result = default(TResult);
			bool cancelled = false;
			Exception error = null;
			AsyncOperation current = vs.asyncOperation != null ? vs.asyncOperation.AsyncOperation : null;
			if (vs.asyncOperation != null)
				vs.asyncOperation.AsyncOperation = vs.operation;
			try
			{
				// The cast unboxes the invoker's object. If the invoker returns null for a
				// value-type TResult, the cast throws inside the try, so the task faults instead
				// of completing.
				result = (TResult)vs.invoker(vs.asyncOperation, vs.operation, vs.methodID, vs.args);
			}
			catch (OperationCanceledException ex)
			{
				error = ex;
				cancelled = true;
				vs.completionSource.TrySetCanceled();
			}
			catch (Exception ex)
			{
				error = ex;
				vs.completionSource.TrySetException(ex);
			}

			finally
			{
				if (error == null)
				{
					vs.completionSource.TrySetResult(result);
				}
				if (vs.completed != null)
				{
					// Built on the pool thread and passed as the posted state, so the handler
					// receives exactly this instance.
					TEventArgs args =
						vs.creator(result, error, cancelled, vs.userState);
					vs.operation.PostOperationCompleted(
						delegate(object operationState)
						{
							vs.completed(vs.asyncOperation, (TEventArgs)operationState);
						}, args);
				}
				else
				{
					vs.operation.OperationCompleted();
				}
				if (vs.asyncOperation != null)
					vs.asyncOperation.AsyncOperation = current;
			}
		}

		/// <summary>
		/// State for the generic worker. It also holds the creator that turns the outcome into
		/// TEventArgs.
		/// </summary>
		private sealed class NormalAsyncState<TResult, TEventArgs>
			where TEventArgs : AsyncCompletedEventArgs, IExtendedAsyncOperationCompletedEventArgs<TResult>
		{
			public ExtendedAsyncCompletedEventArgsCreator<TResult, TEventArgs> creator;
			public AsyncOperation operation;
			public IAsyncOperation asyncOperation;
			public int methodID;
			public object[] args;
			public object userState;
			public EventHandler<TEventArgs> completed;
			public AsyncOperationMethodInvoker invoker;
			public TaskCompletionSource<TResult> completionSource;

			public NormalAsyncState(
				ExtendedAsyncCompletedEventArgsCreator<TResult, TEventArgs> creator,
				AsyncOperation operation,
				IAsyncOperation asyncOperation,
				int methodID, object[] args, object userState,
				EventHandler<TEventArgs> handler,
				AsyncOperationMethodInvoker invoker,
				TaskCompletionSource<TResult> completionSource)
			{
				this.creator = creator;
				this.operation = operation;
				this.asyncOperation = asyncOperation;
				this.methodID = methodID;
				this.args = args;
				this.userState = userState;
				this.completed = handler;
				this.invoker = invoker;
				this.completionSource = completionSource;
			}
		}
		#endregion
		#region Methods with ExtendedAsyncCompletedEventArgs

		/// <summary>
		/// Calls a synchronous method in an asynchronous manner.
		/// </summary>
		public static Task<TResult> Call<TResult>(
			IAsyncOperation asyncOperation,
			ExtendedAsyncCompletedEventHandler<TResult> completed,
			object userState, AsyncOperationMethodInvoker invoker,
			int methodID, params object[] args)
		{

			// Same flow again, but the handler gets an ExtendedAsyncCompletedEventArgs<TResult>
			// built directly, with no creator.
			TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>(userState);
			AsyncOperation operation = AsyncOperationManager.CreateOperation(userState);
			ExtNormalAsyncState<TResult> state = new ExtNormalAsyncState<TResult>(
				operation,
				asyncOperation, methodID, args, userState,
				completed, invoker, tcs);
			ThreadPool.QueueUserWorkItem(new WaitCallback(ExtNormalMethod<TResult>), state);
			return tcs.Task;
		}
		private static void ExtNormalMethod<TResult>(object state)
		{
			ExtNormalAsyncState<TResult> vs
				= (ExtNormalAsyncState<TResult>)state;
			TResult result = default(TResult);
			bool cancelled = false;
			Exception error = null;
			AsyncOperation current = vs.asyncOperation != null ? vs.asyncOperation.AsyncOperation : null;
			if (vs.asyncOperation != null)
				vs.asyncOperation.AsyncOperation = vs.operation;
			try
			{
				result = (TResult)vs.invoker(vs.asyncOperation, vs.operation, vs.methodID, vs.args);
			}
			catch (OperationCanceledException ex)
			{
				error = ex;
				cancelled = true;
				vs.completionSource.TrySetCanceled();
			}
			catch (Exception ex)
			{
				error = ex;
				vs.completionSource.TrySetException(ex);
			}

			finally
			{
				if (error == null)
				{
					vs.completionSource.TrySetResult(result);
				}
				if (vs.completed != null)
				{
				   
					ExtendedAsyncCompletedEventArgs<TResult> args = new ExtendedAsyncCompletedEventArgs<TResult>(
						result, error, cancelled, vs.userState);
					vs.operation.PostOperationCompleted(
						delegate(object operationState)
						{
							vs.completed(vs.asyncOperation, (ExtendedAsyncCompletedEventArgs<TResult>)operationState);
						}, args);
				}
				else
				{
					vs.operation.OperationCompleted();
				}
				if (vs.asyncOperation != null)
					vs.asyncOperation.AsyncOperation = current;
			}
		}

		/// <summary>
		/// State for the ExtendedAsyncCompletedEventArgs worker. It matches the other two, but
		/// without a creator.
		/// </summary>
		private sealed class ExtNormalAsyncState<TResult>
		{
			public AsyncOperation operation;
			public IAsyncOperation asyncOperation;
			public int methodID;
			public object[] args;
			public object userState;
			public ExtendedAsyncCompletedEventHandler<TResult> completed;
			public AsyncOperationMethodInvoker invoker;
			public TaskCompletionSource<TResult> completionSource;


			public ExtNormalAsyncState(
				AsyncOperation operation,
				IAsyncOperation asyncOperation,
				int methodID, object[] args, object userState,
				ExtendedAsyncCompletedEventHandler<TResult> handler,
				AsyncOperationMethodInvoker invoker, TaskCompletionSource<TResult> completionSource)
			{

				this.operation = operation;
				this.asyncOperation = asyncOperation;
				this.methodID = methodID;
				this.args = args;
				this.userState = userState;
				this.completed = handler;
				this.invoker = invoker;
				this.completionSource = completionSource;
			}
		}
		#endregion
	}
}
