/*
 * Raises events and runs background operations, sending work back to the thread that started it.
 * RaiseEvent calls a handler directly or through an AsyncOperation's SynchronizationContext,
 * depending on IInvoker.InvokeFromCurrentThreads. BeginOperation captures an AsyncOperation,
 * bundles its inputs into a state object and queues DoAsyncFunction on the thread pool.
 * DoAsyncFunction runs the AsyncFunction and records any error or cancellation on the returned
 * result object. Last it raises the completed handler, directly or posted to the captured context.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace ComponentPro
{
    #region Invoker

    internal static class Invoker
    {
        /// <summary>
        /// Composite format string with two placeholders, {0} and {1}.
        /// </summary>
        internal const string UnexpectedAsyncMethodId = "Unexpected async method id: {0} of {1}.";

        internal static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> eventHandler, IInvoker sender,
             TEventArgs e) where TEventArgs : AsyncEventArgs
        {
            if (eventHandler == null)
                return;

            // With no AsyncOp, or a sender that asks for direct calls, the handler runs on the
            // raising thread. Otherwise Send runs it on the captured context and blocks until it
            // returns.
            if (e.AsyncOp == null || sender.InvokeFromCurrentThreads)
                eventHandler(sender, e);
            else
                e.AsyncOp.SynchronizationContext.Send(delegate
                {
                    eventHandler(sender, e);
                }, null);
        }

        /// <summary>
        /// Takes the AsyncOperation separately, so it serves event args that are not
        /// AsyncEventArgs. The async argument is only read when the sender does not invoke from
        /// current threads.
        /// </summary>
        internal static void RaiseEvent<TEventArgs>(AsyncOperation async, EventHandler<TEventArgs> eventHandler,
            IInvoker sender, TEventArgs e) where TEventArgs : EventArgs
        {
            if (eventHandler == null)
                return;

            if (sender.InvokeFromCurrentThreads)
                eventHandler(sender, e);
            else
                async.SynchronizationContext.Send(delegate
                {
                    eventHandler(sender, e);
                }, null);
        }

        /// <summary>
        /// Thread-pool entry point for the non-generic BeginOperation; state is always an
        /// AsyncFunctionState.
        /// </summary>
        private static void DoAsyncFunction(object state)
        {
            AsyncFunctionState functionState = (AsyncFunctionState)state;
            bool canceled = false;
            Exception error = null;

            try
            {
                functionState.Function(functionState.Sender, functionState.Async,
                    functionState.AsyncMethodId, functionState.Parameters);
            }
            catch (OperationCanceledException ex)
            {
                error = ex;
                // Cancellation is reported with both flags: error keeps the exception and canceled
                // is true.
                canceled = true;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                // The result object is completed before any handler runs, and this happens even
                // when no handler was given.
                functionState.AsyncResult.Complete(error, canceled);
                if (functionState.AsyncCompletedEventHandler != null)
                {
                    AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(error, canceled,
                        functionState.UserState);

                    // Unlike RaiseEvent, a null Sender is allowed here and takes the posted path.
                    // PostOperationCompleted ends the AsyncOperation. The direct path does not
                    // call OperationCompleted on it.
                    if (functionState.Sender != null && functionState.Sender.InvokeFromCurrentThreads)
                        functionState.AsyncCompletedEventHandler(functionState.Sender, e);
                    else
                        functionState.Async.PostOperationCompleted(delegate(object operationState)
                        {
                            functionState.AsyncCompletedEventHandler(functionState.Sender, e);
                        }, e);
                }
            }
        }

        internal static ExtendedAsyncResult BeginOperation(IInvoker sender, AsyncCompletedEventHandler eventHandler,
           object userState, AsyncFunction function, int asyncMethodId, params object[] parameters)
        {
            ExtendedAsyncResult asyncResult = new ExtendedAsyncResult(userState);
            // CreateOperation captures the caller's current SynchronizationContext, or a default
            // one if none is set. Posted completions therefore go back to the thread that called
            // BeginOperation, when that thread has a context.
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(userState);
            AsyncFunctionState functionState = new AsyncFunctionState(asyncOperation, sender, asyncMethodId,
               parameters, userState, eventHandler, function, asyncResult);
            // Returns at once; the function runs later on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(DoAsyncFunction, functionState);
            return asyncResult;
        }

        /// <summary>
        /// Same flow as the non-generic DoAsyncFunction, but it also captures the function's return
        /// value as TResult.
        /// </summary>
        private static void DoAsyncFunction<TResult>(object state)
        {
            AsyncFunctionState<TResult> functionState = (AsyncFunctionState<TResult>)state;
            // Stays default(TResult) when the function throws, for example 0 for int or null for a
            // reference type. That default is what reaches Complete and the event args.
            TResult result = default(TResult);
            bool canceled = false;
            Exception error = null;

            try
            {
                // AsyncFunction returns object. A wrong type throws InvalidCastException, and null
                // with a value-type TResult throws NullReferenceException. Either one is caught
                // below and reported as an error, not as a cancellation.
                result = (TResult)functionState.Function(functionState.Sender,
                    functionState.Async, functionState.AsyncMethodId, functionState.Parameters);
            }
            catch (OperationCanceledException ex)
            {
                error = ex;
                canceled = true;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                functionState.AsyncResult.Complete(error, canceled, result);
                if (functionState.AsyncCompletedEventHandler != null)
                {
                    ExtendedAsyncCompletedEventArgs<TResult> e = new ExtendedAsyncCompletedEventArgs<TResult>(
                        result, error, canceled, functionState.UserState);

                    if (functionState.Sender != null && functionState.Sender.InvokeFromCurrentThreads)
                        functionState.AsyncCompletedEventHandler(functionState.Sender, e);
                    else
                        functionState.Async.PostOperationCompleted(delegate(object operationState)
                        {
                            functionState.AsyncCompletedEventHandler(functionState.Sender, e);
                        }, e);
                }
            }
        }

        /// <summary>
        /// Same as the non-generic overload, but the handler and the returned result carry a
        /// TResult value.
        /// </summary>
        internal static ExtendedAsyncResult<TResult> BeginOperation<TResult>(IInvoker sender,
            ExtendedAsyncCompletedEventHandler<TResult> eventHandler, object userState, AsyncFunction function,
            int asyncMethodId, params object[] parameters)
        {
            ExtendedAsyncResult<TResult> asyncResult = new ExtendedAsyncResult<TResult>(userState);
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(userState);
            AsyncFunctionState<TResult> functionState = new AsyncFunctionState<TResult>(asyncOperation, sender,
                asyncMethodId, parameters, userState, eventHandler, function, asyncResult);
            ThreadPool.QueueUserWorkItem(DoAsyncFunction<TResult>, functionState);
            return asyncResult;
        }

        #region AsyncFunctionState

        /// <summary>
        /// Holds every input of one call, so it can pass through the single object state parameter
        /// of QueueUserWorkItem.
        /// </summary>
        private sealed class AsyncFunctionState
        {
            public AsyncOperation Async;
            public IInvoker Sender;
            public int AsyncMethodId;
            public object[] Parameters;
            public object UserState;
            public AsyncCompletedEventHandler AsyncCompletedEventHandler;
            public AsyncFunction Function;
            public ExtendedAsyncResult AsyncResult;

            public AsyncFunctionState(AsyncOperation async, IInvoker sender, int asyncMethodId, object[] parameters,
                object userState, AsyncCompletedEventHandler eventHandler, AsyncFunction function,
                ExtendedAsyncResult asyncResult)
            {
                Async = async;
                Sender = sender;
                AsyncMethodId = asyncMethodId;
                Parameters = parameters;
                UserState = userState;
                AsyncCompletedEventHandler = eventHandler;
                Function = function;
                AsyncResult = asyncResult;
            }
        }

        /// <summary>
        /// Generic twin of AsyncFunctionState, with a typed completed handler and result object.
        /// </summary>
        private sealed class AsyncFunctionState<TResult>
        {
            public AsyncOperation Async;
            public IInvoker Sender;
            public int AsyncMethodId;
            public object[] Parameters;
            public object UserState;
            public ExtendedAsyncCompletedEventHandler<TResult> AsyncCompletedEventHandler;
            public AsyncFunction Function;
            public ExtendedAsyncResult<TResult> AsyncResult;

            public AsyncFunctionState(AsyncOperation async, IInvoker sender, int asyncMethodId, object[] parameters,
                object userState, ExtendedAsyncCompletedEventHandler<TResult> eventHandler, AsyncFunction function,
                ExtendedAsyncResult<TResult> asyncResult)
            {
                Async = async;
                Sender = sender;
                AsyncMethodId = asyncMethodId;
                Parameters = parameters;
                UserState = userState;
                AsyncCompletedEventHandler = eventHandler;
                Function = function;
                AsyncResult = asyncResult;
            }
        }

        #endregion AsyncFunctionState
    }

    #endregion
}
