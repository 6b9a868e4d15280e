/*
 * Runs a worker delegate on a thread-pool thread and reports the outcome in two ways: through a
 * TaskCompletionSource whose Task is returned at once, and through a completion event handler.
 * Each RunAsync overload follows the same steps. It creates an AsyncOperation, which captures the
 * caller's synchronization context. It packs that operation with the owner, method id, arguments,
 * handler and task source into a private argument object. Then it queues a callback that receives
 * that object as its only state. The void overload's callback is asyncCallback; the typed
 * overloads pass their bundles to multieventAsyncCallback and twoeventAsyncCallback.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.HtmlToPdf;

#pragma warning disable 1570, 1591

namespace ComponentPro
{
    /// <summary>
    /// Runs async methods on the thread pool and raises their completion events.
    /// </summary>
    internal static partial class AsyncEventMethods
    {
        /// <summary>
        /// Composite format string taking two arguments, the first of which is shown as the async
        /// method id.
        /// </summary>
        public const string UnexpectedErrorMessage = "Unexpected async method id: {0} of {1}.";


        // for void async methods without completion events
        public static Task RunAsync(AsyncEventOwner owner, AsyncCompletedEventHandler eventHandler, object userToken, AsyncEventMethod asyncMethod, int methodId, params object[] args)
        {
            // Passing userToken as the state makes it available as Task.AsyncState on the returned
            // task.
            var tcs = new TaskCompletionSource<bool>(userToken);
            // CreateOperation captures the current SynchronizationContext, so the later completion
            // post runs on the caller's context, such as a UI thread, or on the thread pool when
            // there is none.
            var asyncOp = AsyncOperationManager.CreateOperation(userToken);
            var arguments = new AsyncEventArguments(asyncOp, owner, methodId, args, userToken, eventHandler, asyncMethod, tcs);
            // The work item is queued and the Task is returned without waiting; the caller can
            // observe completion through the task, the event, or both.
            ThreadPool.QueueUserWorkItem(new WaitCallback(asyncCallback), arguments);
            return tcs.Task;
        }



        /// <summary>
        /// Thread-pool body for the void overload: it runs the worker, settles the task, and then
        /// raises the completion event.
        /// </summary>
        private static void asyncCallback(object args)
        {
            bool isOperationCanceled = false;
            Exception ex = null;
            // Process the parameters passed to this method
            AsyncEventArguments arguments = (AsyncEventArguments)args;
            AsyncOperation asyncOp = arguments.AsyncOp;

            try
            {
                // The worker receives the same AsyncOperation that the completion event is later
                // posted through, along with the method id and the argument array.
                arguments.asyncMethod(arguments.Owner, arguments.AsyncOp, arguments.MethodId, arguments.args);
            }
            catch (OperationCanceledException oce)
            {
                // Cancellation is caught before the general handler, so the task ends as Canceled
                // and the event reports Cancelled as true, with the exception still passed as
                // Error.
                ex = oce;
                isOperationCanceled = true;
                arguments.tcs.TrySetCanceled();
            }
            catch (Exception e)
            {
                ex = e;
                // Any other exception faults the task and becomes the event's Error.
                arguments.tcs.TrySetException(e);
            }
            finally
            {

                // Only a run with no exception completes the task successfully; the TrySet calls
                // return false instead of throwing if the task is already settled.
                if (ex == null)
                    arguments.tcs.TrySetResult(true);

                // The task is settled before the event is raised, so code awaiting the task may
                // continue before the handler runs; with no handler, the event step is skipped.
                if (arguments.eventHandler != null)
                {
                    AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(ex, isOperationCanceled, arguments.UserToken);
                    // When InvokeFromCurrentThreads is set, the handler runs synchronously on this
                    // pool thread; a null owner always takes the posted path.
                    if (arguments.Owner != null && arguments.Owner.InvokeFromCurrentThreads)
                    {
                        arguments.eventHandler(arguments.Owner, e);
                    }
                    else
                    {
                        SendOrPostCallback http = delegate(object state)
                        {
                            arguments.eventHandler(arguments.Owner, e);
                        };
                        // PostOperationCompleted marshals the handler call onto the captured
                        // context and ends the AsyncOperation, which then accepts no further
                        // posts.
                        asyncOp.PostOperationCompleted(http, e);

                    }
                }
            }
        }


        /// <summary>
        /// Overload for methods that produce a TOut and raise a custom TEventArgs; the
        /// eventArgsInvoker is stored in the bundle so a TEventArgs can be built from a result,
        /// error, cancelled flag and user state.
        /// </summary>
        public static Task<TOut> RunAsync<TOut, TEventArgs>(AsyncEventArgsInvoker<TOut, TEventArgs> eventArgsInvoker, AsyncEventOwner owner, EventHandler<TEventArgs> completedCallbackMethod, object userToken, AsyncEventMethod asyncMethod, int methodId, params object[] args)
             where TEventArgs : AsyncCompletedEventArgs, IInvokableArgs<TOut>
        {
            var tcs = new TaskCompletionSource<TOut>(userToken);
            var asyncOp = AsyncOperationManager.CreateOperation(userToken);
            var arguments = new AsyncEventArgs<TOut, TEventArgs>(eventArgsInvoker, asyncOp, owner, methodId, args, userToken, completedCallbackMethod, asyncMethod, tcs);

            // The generic callback is instantiated with the same TOut and TEventArgs as the bundle
            // it receives.
            ThreadPool.QueueUserWorkItem(new WaitCallback(multieventAsyncCallback<TOut, TEventArgs>), arguments);

            return tcs.Task;
        }


        /// <summary>
        /// Overload for methods that return a TOut and report it through an
        /// ExtendedAsyncCompletedEventHandler&lt;TOut&gt;; the setup matches the void overload,
        /// with a typed task source.
        /// </summary>
        public static Task<TOut> RunAsync<TOut>(AsyncEventOwner owner, ExtendedAsyncCompletedEventHandler<TOut> completedEventHandler, object userToken, AsyncEventMethod asyncMethod, int methodId, params object[] args)
        {

            var tcs = new TaskCompletionSource<TOut>(userToken);
            var asyncOp = AsyncOperationManager.CreateOperation(userToken);
            var arguments = new AsyncEventArguments<TOut>(asyncOp, owner, methodId, args, userToken, completedEventHandler, asyncMethod, tcs);
            ThreadPool.QueueUserWorkItem(new WaitCallback(twoeventAsyncCallback<TOut>), arguments);
            return tcs.Task;
        }


        /// <summary>
        /// State object for the void overload; a WaitCallback takes a single object, so everything
        /// the callback needs travels in this instance.
        /// </summary>
        private sealed class AsyncEventArguments
        {
            public AsyncOperation AsyncOp;
            public AsyncEventOwner Owner;
            public int MethodId;
            public object[] args;
            public object UserToken;
            public AsyncCompletedEventHandler eventHandler;
            public AsyncEventMethod asyncMethod;
            /// <summary>
            /// Completed with true on success; the bool value carries no information, since the
            /// caller only sees it as a plain Task.
            /// </summary>
            public TaskCompletionSource<bool> tcs;

            public AsyncEventArguments(AsyncOperation asyncOp, AsyncEventOwner owner, int methodId, object[] args, object userToken, AsyncCompletedEventHandler eventHandler, AsyncEventMethod asyncMethod, TaskCompletionSource<bool> tcs)
            {
                this.AsyncOp = asyncOp;
                this.Owner = owner;
                this.MethodId = methodId;
                this.args = args;
                this.UserToken = userToken;
                this.eventHandler = eventHandler;
                this.asyncMethod = asyncMethod;
                this.tcs = tcs;
            }
        }


        /// <summary>
        /// Bundle for the custom event-argument overload; its type constraint matches the one on
        /// RunAsync&lt;TOut, TEventArgs&gt;.
        /// </summary>
        private sealed class AsyncEventArgs<TOut, TEventArgs>
            where TEventArgs : AsyncCompletedEventArgs, IInvokableArgs<TOut>
        {
            public AsyncOperation AsyncOp;
            public AsyncEventOwner Owner;
            public int MethodId;
            public object[] args;
            public object UserToken;
            public EventHandler<TEventArgs> completedCallbackMethod;
            public AsyncEventMethod asyncMethod;
            public AsyncEventArgsInvoker<TOut, TEventArgs> eventArgsInvoker;
            public TaskCompletionSource<TOut> tcs;

            public AsyncEventArgs(AsyncEventArgsInvoker<TOut, TEventArgs> eventArgsInvoker, AsyncOperation asyncOp, AsyncEventOwner owner, int methodId, object[] args, object userToken, EventHandler<TEventArgs> completedCallbackMethod, AsyncEventMethod asyncMethod, TaskCompletionSource<TOut> tcs)
            {
                this.eventArgsInvoker = eventArgsInvoker;
                this.AsyncOp = asyncOp;
                this.Owner = owner;
                this.MethodId = methodId;
                this.args = args;
                this.UserToken = userToken;
                this.completedCallbackMethod = completedCallbackMethod;
                this.asyncMethod = asyncMethod;
                this.tcs = tcs;
            }
        }


        /// <summary>
        /// Bundle for the ExtendedAsyncCompletedEventHandler&lt;TOut&gt; overload.
        /// </summary>
        private sealed class AsyncEventArguments<TOut>
        {
            public AsyncOperation AsyncOp;
            public AsyncEventOwner Owner;
            public int MethodId;
            public object[] args;
            public object UserToken;
            public ExtendedAsyncCompletedEventHandler<TOut> eventHandler;
            public AsyncEventMethod asyncMethod;
            public TaskCompletionSource<TOut> tcs;

            public AsyncEventArguments(AsyncOperation asyncOp, AsyncEventOwner owner, int methodId, object[] args, object userToken, ExtendedAsyncCompletedEventHandler<TOut> eventHandler, AsyncEventMethod asyncMethod, TaskCompletionSource<TOut> tcs)
            {
                this.AsyncOp = asyncOp;
                this.Owner = owner;
                this.MethodId = methodId;
                this.args = args;
                this.UserToken = userToken;
                this.eventHandler = eventHandler;
                this.asyncMethod = asyncMethod;
                this.tcs = tcs;
            }
        }


        /// <summary>
        /// Factory signature that takes a result plus the error, cancelled and userState values
        /// that AsyncCompletedEventArgs is built from, and returns the typed completion arguments.
        /// </summary>
        public delegate TEventArgs AsyncEventArgsInvoker<TOut, TEventArgs>(TOut result, Exception error, bool cancelled, object userState);

    }
}
