/*
 * Runs a synchronous AsyncMethod on a thread-pool thread and reports its end in two ways at once:
 * through a Task built from a TaskCompletionSource, and through an optional completed event posted
 * via an AsyncOperation. Each RunAsync overload packs its inputs into the matching AsyncState
 * object, queues the matching ExecuteOperation and returns the task before the method has started.
 * ExecuteOperation points the owner's CurrentOperation at the running operation, invokes the
 * method and settles the task. It then either posts the completed handler or just ends the
 * operation, and finally restores the owner's previous CurrentOperation. The three overload
 * families differ only in result type and in how the event arguments are built.
 */
namespace ComponentPro {
    internal static class AsyncHelper {
        /// <summary>
        /// Composite format text with two placeholders, {0} and {1}, for reporting a method id that
        /// does not match what is expected.
        /// </summary>
        public const string UnexpectedAsyncMethodIdMessage = "Unexpected async method id: {0} of {1}.";
        /// <summary>
        /// Thread-pool callback for the non-generic RunAsync; the state object passed from there is
        /// always the AsyncState built in that method, so the cast holds for calls made through
        /// RunAsync.
        /// </summary>
        private static void ExecuteOperation(object state) {
            AsyncHelper.AsyncState asyncState = (AsyncHelper.AsyncState)state;
            bool cancelled = false;
            System.Exception error = null;
            System.ComponentModel.AsyncOperation previousOperation;
            // Saves the owner's current operation so the finally block can put it back; with no
            // owner there is nothing to swap.
            if (asyncState.Owner != null) {
                previousOperation = asyncState.Owner.CurrentOperation;
                asyncState.Owner.CurrentOperation = asyncState.Operation;
            } else {
                previousOperation = null;
            }
            try {
                try {
                    asyncState.Method(asyncState.Owner, asyncState.Operation, asyncState.MethodId, asyncState.Arguments);
                } catch (System.OperationCanceledException ex) {
                    error = ex;
                    cancelled = true;
                    asyncState.CompletionSource.TrySetCanceled();
                } catch (System.Exception ex) {
                    error = ex;
                    asyncState.CompletionSource.TrySetException(ex);
                }
            } finally {
                // A null error means the method returned normally, so the task gets true; the Try
                // form returns false rather than throwing if the task is already settled.
                if (error == null) {
                    asyncState.CompletionSource.TrySetResult(true);
                }
                // The task is settled before the handler is posted, so code awaiting the task may
                // run before the completed event is raised.
                if (asyncState.CompletedHandler != null) {
                    System.ComponentModel.AsyncCompletedEventArgs eventArgs = new System.ComponentModel.AsyncCompletedEventArgs(error, cancelled, asyncState.UserState);
                    // PostOperationCompleted runs the callback on the context captured when the
                    // operation was created and ends the operation; eventArgs is passed as the
                    // post state, but the lambda uses the captured variable.
                    asyncState.Operation.PostOperationCompleted(new System.Threading.SendOrPostCallback(operationState => {
                        asyncState.CompletedHandler(asyncState.Owner, eventArgs);
                    }), eventArgs);
                } else {
                    // With no handler the operation must still be ended, which OperationCompleted
                    // does without raising anything.
                    asyncState.Operation.OperationCompleted();
                }
                // Restored last, after the completion has been posted, so CurrentOperation names
                // this operation for the whole run of the method.
                if (asyncState.Owner != null) {
                    asyncState.Owner.CurrentOperation = previousOperation;
                }
            }
        }
        /// <summary>
        /// Returns at once; the task later completes with true, faults with the method's exception,
        /// or is canceled. userState is both the task's AsyncState and the UserState in the event
        /// args.
        /// </summary>
        public static System.Threading.Tasks.Task RunAsync(IAsyncOperationOwner owner, System.ComponentModel.AsyncCompletedEventHandler completedHandler, object userState, AsyncMethod method, int methodId, params object[] args) {
            System.Threading.Tasks.TaskCompletionSource<bool> completionSource = new System.Threading.Tasks.TaskCompletionSource<bool>(userState);
            // CreateOperation captures the calling thread's SynchronizationContext, so it runs
            // here on the caller's thread, before queuing, for the handler to be raised there.
            System.ComponentModel.AsyncOperation operation = System.ComponentModel.AsyncOperationManager.CreateOperation(userState);
            AsyncHelper.AsyncState asyncState = new AsyncHelper.AsyncState(operation, owner, methodId, args, userState, completedHandler, method, completionSource);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecuteOperation), asyncState);
            return completionSource.Task;
        }
        /// <summary>
        /// Same flow as the non-generic version, but the method's object result is cast to TResult
        /// and carried in both the task and ExtendedAsyncCompletedEventArgs.
        /// </summary>
        private static void ExecuteOperation<TResult>(object state) {
            AsyncHelper.AsyncState<TResult> asyncState = (AsyncHelper.AsyncState<TResult>)state;
            TResult result = default(TResult);
            bool cancelled = false;
            System.Exception error = null;
            System.ComponentModel.AsyncOperation previousOperation;
            if (asyncState.Owner != null) {
                previousOperation = asyncState.Owner.CurrentOperation;
                asyncState.Owner.CurrentOperation = asyncState.Operation;
            } else {
                previousOperation = null;
            }
            try {
                try {
                    // The cast is inside the try, so a wrong result type, or null when TResult is
                    // a value type, faults the task instead of escaping the thread-pool callback.
                    result = (TResult)asyncState.Method(asyncState.Owner, asyncState.Operation, asyncState.MethodId, asyncState.Arguments);
                } catch (System.OperationCanceledException ex) {
                    error = ex;
                    cancelled = true;
                    asyncState.CompletionSource.TrySetCanceled();
                } catch (System.Exception ex) {
                    error = ex;
                    asyncState.CompletionSource.TrySetException(ex);
                }
            } finally {
                if (error == null) {
                    asyncState.CompletionSource.TrySetResult(result);
                }
                if (asyncState.CompletedHandler != null) {
                    // On error or cancellation the event args carry default(TResult), since result
                    // was never assigned.
                    ExtendedAsyncCompletedEventArgs<TResult> eventArgs = new ExtendedAsyncCompletedEventArgs<TResult>(result, error, cancelled, asyncState.UserState);
                    asyncState.Operation.PostOperationCompleted(new System.Threading.SendOrPostCallback(operationState => {
                        asyncState.CompletedHandler(asyncState.Owner, eventArgs);
                    }), eventArgs);
                } else {
                    asyncState.Operation.OperationCompleted();
                }
                if (asyncState.Owner != null) {
                    asyncState.Owner.CurrentOperation = previousOperation;
                }
            }
        }
        public static System.Threading.Tasks.Task<TResult> RunAsync<TResult>(IAsyncOperationOwner owner, ExtendedAsyncCompletedEventHandler<TResult> completedHandler, object userState, AsyncMethod method, int methodId, params object[] args) {
            System.Threading.Tasks.TaskCompletionSource<TResult> completionSource = new System.Threading.Tasks.TaskCompletionSource<TResult>(userState);
            System.ComponentModel.AsyncOperation operation = System.ComponentModel.AsyncOperationManager.CreateOperation(userState);
            AsyncHelper.AsyncState<TResult> asyncState = new AsyncHelper.AsyncState<TResult>(operation, owner, methodId, args, userState, completedHandler, method, completionSource);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecuteOperation<TResult>), asyncState);
            return completionSource.Task;
        }
        /// <summary>
        /// Same flow again, but the completed event arguments come from the caller's factory, which
        /// receives the result, error, cancelled flag and user state.
        /// </summary>
        private static void ExecuteOperation<TResult, TEventArgs>(object state) where TEventArgs : System.ComponentModel.AsyncCompletedEventArgs, IAsyncResultArgs<TResult> {
            AsyncHelper.AsyncState<TResult, TEventArgs> asyncState = (AsyncHelper.AsyncState<TResult, TEventArgs>)state;
            TResult result = default(TResult);
            bool cancelled = false;
            System.Exception error = null;
            System.ComponentModel.AsyncOperation previousOperation;
            if (asyncState.Owner != null) {
                previousOperation = asyncState.Owner.CurrentOperation;
                asyncState.Owner.CurrentOperation = asyncState.Operation;
            } else {
                previousOperation = null;
            }
            try {
                try {
                    result = (TResult)asyncState.Method(asyncState.Owner, asyncState.Operation, asyncState.MethodId, asyncState.Arguments);
                } catch (System.OperationCanceledException ex) {
                    error = ex;
                    cancelled = true;
                    asyncState.CompletionSource.TrySetCanceled();
                } catch (System.Exception ex) {
                    error = ex;
                    asyncState.CompletionSource.TrySetException(ex);
                }
            } finally {
                if (error == null) {
                    asyncState.CompletionSource.TrySetResult(result);
                }
                if (asyncState.CompletedHandler != null) {
                    // The factory must not throw: it runs inside the finally block, and an
                    // exception here would skip both the post and the restore of CurrentOperation
                    // below.
                    TEventArgs eventArgs = asyncState.EventArgsFactory(result, error, cancelled, asyncState.UserState);
                    asyncState.Operation.PostOperationCompleted(new System.Threading.SendOrPostCallback(operationState => {
                        asyncState.CompletedHandler(asyncState.Owner, eventArgs);
                    }), eventArgs);
                } else {
                    asyncState.Operation.OperationCompleted();
                }
                if (asyncState.Owner != null) {
                    asyncState.Owner.CurrentOperation = previousOperation;
                }
            }
        }
        /// <summary>
        /// Use this overload when the completed event needs its own TEventArgs type; the task
        /// itself still carries only TResult.
        /// </summary>
        public static System.Threading.Tasks.Task<TResult> RunAsync<TResult, TEventArgs>(AsyncHelper.CreateEventArgsHandler<TResult, TEventArgs> eventArgsFactory, IAsyncOperationOwner owner, System.EventHandler<TEventArgs> completedHandler, object userState, AsyncMethod method, int methodId, params object[] args) where TEventArgs : System.ComponentModel.AsyncCompletedEventArgs, IAsyncResultArgs<TResult> {
            System.Threading.Tasks.TaskCompletionSource<TResult> completionSource = new System.Threading.Tasks.TaskCompletionSource<TResult>(userState);
            System.ComponentModel.AsyncOperation operation = System.ComponentModel.AsyncOperationManager.CreateOperation(userState);
            AsyncHelper.AsyncState<TResult, TEventArgs> asyncState = new AsyncHelper.AsyncState<TResult, TEventArgs>(eventArgsFactory, operation, owner, methodId, args, userState, completedHandler, method, completionSource);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecuteOperation<TResult, TEventArgs>), asyncState);
            return completionSource.Task;
        }
        /// <summary>
        /// Carries everything ExecuteOperation needs through the single object parameter that
        /// WaitCallback allows.
        /// </summary>
        private sealed class AsyncState {
            public System.ComponentModel.AsyncOperation Operation;
            public IAsyncOperationOwner Owner;
            public int MethodId;
            public object[] Arguments;
            public object UserState;
            public System.ComponentModel.AsyncCompletedEventHandler CompletedHandler;
            public AsyncMethod Method;
            public System.Threading.Tasks.TaskCompletionSource<bool> CompletionSource;
            public AsyncState(System.ComponentModel.AsyncOperation operation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, System.ComponentModel.AsyncCompletedEventHandler completedHandler, AsyncMethod method, System.Threading.Tasks.TaskCompletionSource<bool> completionSource) {
                Operation = operation;
                Owner = owner;
                MethodId = methodId;
                Arguments = args;
                UserState = userState;
                CompletedHandler = completedHandler;
                Method = method;
                CompletionSource = completionSource;
            }
        }
        /// <summary>
        /// Typed counterpart holding an ExtendedAsyncCompletedEventHandler and a
        /// TaskCompletionSource of TResult.
        /// </summary>
        private sealed class AsyncState<TResult> {
            public System.ComponentModel.AsyncOperation Operation;
            public IAsyncOperationOwner Owner;
            public int MethodId;
            public object[] Arguments;
            public object UserState;
            public ExtendedAsyncCompletedEventHandler<TResult> CompletedHandler;
            public AsyncMethod Method;
            public System.Threading.Tasks.TaskCompletionSource<TResult> CompletionSource;
            public AsyncState(System.ComponentModel.AsyncOperation operation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, ExtendedAsyncCompletedEventHandler<TResult> completedHandler, AsyncMethod method, System.Threading.Tasks.TaskCompletionSource<TResult> completionSource) {
                Operation = operation;
                Owner = owner;
                MethodId = methodId;
                Arguments = args;
                UserState = userState;
                CompletedHandler = completedHandler;
                Method = method;
                CompletionSource = completionSource;
            }
        }
        /// <summary>
        /// Adds the event-args factory to the typed state so ExecuteOperation can build TEventArgs
        /// without knowing its constructor.
        /// </summary>
        private sealed class AsyncState<TResult, TEventArgs> where TEventArgs : System.ComponentModel.AsyncCompletedEventArgs, IAsyncResultArgs<TResult> {
            public System.ComponentModel.AsyncOperation Operation;
            public IAsyncOperationOwner Owner;
            public int MethodId;
            public object[] Arguments;
            public object UserState;
            public System.EventHandler<TEventArgs> CompletedHandler;
            public AsyncMethod Method;
            public AsyncHelper.CreateEventArgsHandler<TResult, TEventArgs> EventArgsFactory;
            public System.Threading.Tasks.TaskCompletionSource<TResult> CompletionSource;
            public AsyncState(AsyncHelper.CreateEventArgsHandler<TResult, TEventArgs> eventArgsFactory, System.ComponentModel.AsyncOperation operation, IAsyncOperationOwner owner, int methodId, object[] args, object userState, System.EventHandler<TEventArgs> completedHandler, AsyncMethod method, System.Threading.Tasks.TaskCompletionSource<TResult> completionSource) {
                EventArgsFactory = eventArgsFactory;
                Operation = operation;
                Owner = owner;
                MethodId = methodId;
                Arguments = args;
                UserState = userState;
                CompletedHandler = completedHandler;
                Method = method;
                CompletionSource = completionSource;
            }
        }
        /// <summary>
        /// Builds the completed event arguments from the outcome; result is default(TResult)
        /// whenever error is set.
        /// </summary>
        public delegate TEventArgs CreateEventArgsHandler<TResult, TEventArgs>(TResult result, System.Exception error, bool cancelled, object userState);
    }
}
