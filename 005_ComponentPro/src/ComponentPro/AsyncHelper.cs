/*
 * Runs an AsyncMethod delegate on a thread-pool thread and reports its outcome through an
 * async-result object and an optional completion handler. Each StartOperation overload packs its
 * arguments into a matching OperationState, queues the paired RunOperation worker and returns the
 * result object at once, before the work has necessarily started. The worker makes this operation
 * the owner's CurrentOperation while the method runs and stores any exception as the error, with
 * OperationCanceledException also marking the operation cancelled. It then passes the outcome to
 * the result object, raises the handler and finally puts back the owner's previous operation.
 */
namespace ComponentPro {
	using System;
	using System.ComponentModel;
	using System.Threading;

	internal static class AsyncHelper {
		/// <summary>
		/// Composite format string that takes two arguments, with the method id as {0}.
		/// </summary>
		public const string UnexpectedAsyncMethodIdMessage = "Unexpected async method id: {0} of {1}.";

		/// <summary>
		/// Worker for the non-generic StartOperation; state is the OperationState it queued.
		/// </summary>
		private static void RunOperation(object state) {
			OperationState operationState = (OperationState)state;
			bool cancelled = false;
			Exception error = null;
			AsyncOperation previousOperation;
			// Keeps the owner's old current operation so it can be put back in finally, after this
			// operation's handler has run.
			if (operationState.Owner != null) {
				previousOperation = operationState.Owner.CurrentOperation;
				operationState.Owner.CurrentOperation = operationState.Operation;
			} else {
				previousOperation = null;
			}
			try {
				// Exceptions from the method are caught and stored, not rethrown, so a failure
				// reaches callers only through the result object and the event args.
				try {
					operationState.Method(operationState.Owner, operationState.Operation, operationState.MethodId, operationState.Arguments);
				} catch (OperationCanceledException cancelException) {
					error = cancelException;
					cancelled = true;
				} catch (Exception exception) {
					error = exception;
				}
			}
			finally {
				// c_TAA is called before the handler, so the result object has been given the
				// outcome by the time the handler runs on this same worker thread.
				operationState.AsyncResult.c_TAA(error, cancelled);
				if (operationState.CompletedHandler != null) {
					AsyncCompletedEventArgs eventArgs = new AsyncCompletedEventArgs(error, cancelled, operationState.UserState);
					operationState.CompletedHandler(operationState.Owner, eventArgs);
				}
				// Restoring comes last, after the handler has returned.
				if (operationState.Owner != null) {
					operationState.Owner.CurrentOperation = previousOperation;
				}
			}
		}

		/// <summary>
		/// userState is given to the result object, the AsyncOperation and the event args; methodId
		/// and args are passed unchanged to method.
		/// </summary>
		public static ExtendedAsyncResult StartOperation(IAsyncOperationOwner owner, AsyncCompletedEventHandler completedHandler, object userState, AsyncMethod method, int methodId, params object[] args) {
			ExtendedAsyncResult asyncResult = new ExtendedAsyncResult(userState);
			AsyncOperation asyncOperation = new AsyncOperation(userState);
			OperationState operationState = new OperationState(asyncOperation, owner, methodId, args, userState, completedHandler, method, asyncResult);

			// The OperationState is the single state object the WaitCallback receives.
			ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperation), operationState);

			return asyncResult;
		}

		/// <summary>
		/// Worker for the overload whose event args come from a caller-supplied factory.
		/// </summary>
		private static void RunOperation<TResult, TEventArgs>(object state) where TEventArgs : AsyncCompletedEventArgs, IResultEventArgs<TResult> {
			OperationState<TResult, TEventArgs> operationState = (OperationState<TResult, TEventArgs>)state;
			TResult result;
			// Stays at the default when the method throws, so the outcome then carries 0 for an
			// int result or null for a reference type.
			result = default(TResult);
			bool cancelled = false;
			Exception error = null;
			AsyncOperation previousOperation;
			if (operationState.Owner != null) {
				previousOperation = operationState.Owner.CurrentOperation;
				operationState.Owner.CurrentOperation = operationState.Operation;
			} else {
				previousOperation = null;
			}
			try {
				try {
					// The cast is inside the try: a returned object of the wrong type, or null
					// when TResult is a value type, is caught and reported as the error, leaving
					// result at its default.
					result = (TResult)operationState.Method(operationState.Owner, operationState.Operation, operationState.MethodId, operationState.Arguments);
				} catch (OperationCanceledException cancelException) {
					error = cancelException;
					cancelled = true;
				} catch (Exception exception) {
					error = exception;
				}
			}
			finally {
				operationState.AsyncResult.c_TAA(error, cancelled, result);
				if (operationState.CompletedHandler != null) {
					// The factory is called only when a handler exists, and receives the same
					// result, error and flag given to c_TAA.
					TEventArgs eventArgs = operationState.ArgsFactory(result, error, cancelled, operationState.UserState);
					operationState.CompletedHandler(operationState.Owner, eventArgs);
				}
				if (operationState.Owner != null) {
					operationState.Owner.CurrentOperation = previousOperation;
				}
			}
		}

		/// <summary>
		/// Like the non-generic overload, but the method's return value becomes the result and the
		/// factory builds the TEventArgs given to the handler.
		/// </summary>
		public static ExtendedAsyncResult<TResult> StartOperation<TResult, TEventArgs>(CreateEventArgsHandler<TResult, TEventArgs> eventArgsFactory,
			IAsyncOperationOwner owner, EventHandler<TEventArgs> completedHandler, object userState,  AsyncMethod method, int methodId, params object[] args) where TEventArgs : AsyncCompletedEventArgs, IResultEventArgs<TResult> {
			ExtendedAsyncResult<TResult> asyncResult = new ExtendedAsyncResult<TResult>(userState);
			AsyncOperation asyncOperation = new AsyncOperation(userState);
			OperationState<TResult, TEventArgs> operationState = new OperationState<TResult, TEventArgs>(eventArgsFactory, asyncOperation, owner, methodId, args, userState, completedHandler, method, asyncResult);

			ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperation<TResult, TEventArgs>), operationState);

			return asyncResult;
		}

		/// <summary>
		/// Same flow as the factory worker, but always builds ExtendedAsyncCompletedEventArgs for
		/// the handler.
		/// </summary>
		private static void RunOperation<TResult>(object state) {
			OperationState<TResult> operationState = (OperationState<TResult>)state;
			TResult result;
			result = default(TResult);
			bool cancelled = false;
			Exception error = null;
			AsyncOperation previousOperation;
			if (operationState.Owner != null) {
				previousOperation = operationState.Owner.CurrentOperation;
				operationState.Owner.CurrentOperation = operationState.Operation;
			} else {
				previousOperation = null;
			}
			try {
				try {
					result = (TResult)operationState.Method(operationState.Owner, operationState.Operation, operationState.MethodId, operationState.Arguments);
				} catch (OperationCanceledException cancelException) {
					error = cancelException;
					cancelled = true;
				} catch (Exception exception) {
					error = exception;
				}
			}
			finally {
				operationState.AsyncResult.c_TAA(error, cancelled, result);
				if (operationState.CompletedHandler != null) {
					ExtendedAsyncCompletedEventArgs<TResult> eventArgs = new ExtendedAsyncCompletedEventArgs<TResult>(result, error, cancelled, operationState.UserState);
					operationState.CompletedHandler(operationState.Owner, eventArgs);
				}
				if (operationState.Owner != null) {
					operationState.Owner.CurrentOperation = previousOperation;
				}
			}
		}

		/// <summary>
		/// Generic overload without a factory; the handler receives ExtendedAsyncCompletedEventArgs
		/// carrying the result.
		/// </summary>
		public static ExtendedAsyncResult<TResult> StartOperation<TResult>(IAsyncOperationOwner owner, ExtendedAsyncCompletedEventHandler<TResult> completedHandler,
			object userState, AsyncMethod method, int methodId, params object[] args) {
			ExtendedAsyncResult<TResult> asyncResult = new ExtendedAsyncResult<TResult>(userState);
			AsyncOperation asyncOperation = new AsyncOperation(userState);
			OperationState<TResult> operationState = new OperationState<TResult>(asyncOperation, owner, methodId, args, userState, completedHandler, method, asyncResult);

			ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperation<TResult>), operationState);

			return asyncResult;
		}

		// Nested Types
		private sealed class OperationState {
			// Fields
			public AsyncOperation Operation;
			/// <summary>
			/// May be null; the workers then skip saving and restoring CurrentOperation.
			/// </summary>
			public IAsyncOperationOwner Owner;
			public int MethodId;
			public object[] Arguments;
			public object UserState;
			public AsyncCompletedEventHandler CompletedHandler;
			public AsyncMethod Method;
			public ExtendedAsyncResult AsyncResult;

			// Methods
			public OperationState(AsyncOperation asyncOperation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, AsyncCompletedEventHandler completedHandler, AsyncMethod method, ExtendedAsyncResult asyncResult) {
				this.Operation = asyncOperation;
				this.Owner = owner;
				this.MethodId = methodId;
				this.Arguments = args;
				this.UserState = userState;
				this.CompletedHandler = completedHandler;
				this.Method = method;
				this.AsyncResult = asyncResult;
			}
		}

		/// <summary>
		/// State for the factory overload; it adds ArgsFactory and a typed handler to the
		/// non-generic fields.
		/// </summary>
		private sealed class OperationState<TResult, TEventArgs> where TEventArgs : AsyncCompletedEventArgs, IResultEventArgs<TResult> {
			// Fields
			public AsyncOperation Operation;
			public IAsyncOperationOwner Owner;
			public int MethodId;
			public object[] Arguments;
			public object UserState;
			public EventHandler<TEventArgs> CompletedHandler;
			public AsyncMethod Method;
			public CreateEventArgsHandler<TResult, TEventArgs> ArgsFactory;
			public ExtendedAsyncResult<TResult> AsyncResult;

			// Methods
			public OperationState(CreateEventArgsHandler<TResult, TEventArgs> eventArgsFactory, AsyncOperation asyncOperation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, EventHandler<TEventArgs> completedHandler, AsyncMethod method, ExtendedAsyncResult<TResult> asyncResult) {
				this.ArgsFactory = eventArgsFactory;
				this.Operation = asyncOperation;
				this.Owner = owner;
				this.MethodId = methodId;
				this.Arguments = args;
				this.UserState = userState;
				this.CompletedHandler = completedHandler;
				this.Method = method;
				this.AsyncResult = asyncResult;
			}
		}

		/// <summary>
		/// State for the generic overload without a factory.
		/// </summary>
		private sealed class OperationState<TResult> {
			// Fields
			public AsyncOperation Operation;
			public IAsyncOperationOwner Owner;
			public int MethodId;
			public object[] Arguments;
			public object UserState;
			public ExtendedAsyncCompletedEventHandler<TResult> CompletedHandler;
			public AsyncMethod Method;
			public ExtendedAsyncResult<TResult> AsyncResult;

			// Methods
			public OperationState(AsyncOperation asyncOperation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, ExtendedAsyncCompletedEventHandler<TResult> completedHandler, AsyncMethod method, ExtendedAsyncResult<TResult> asyncResult) {
				this.Operation = asyncOperation;
				this.Owner = owner;
				this.MethodId = methodId;
				this.Arguments = args;
				this.UserState = userState;
				this.CompletedHandler = completedHandler;
				this.Method = method;
				this.AsyncResult = asyncResult;
			}
		}

		// Delegates
		public delegate TEventArgs CreateEventArgsHandler<TResult, TEventArgs>(TResult result, Exception error, bool cancelled, object userState);
	}
}
