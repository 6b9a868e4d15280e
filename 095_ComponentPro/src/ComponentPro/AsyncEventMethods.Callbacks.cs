using System;
using System.ComponentModel;
using System.Threading;
using ComponentPro.HtmlToPdf;

namespace ComponentPro
{
    /// <summary>
    /// The typed completion callbacks of RunAsync, and the raising of events that occur while a method runs.
    /// </summary>
    internal static partial class AsyncEventMethods
    {
        /// <summary>
        /// Raises an event of a running method: directly when it has no AsyncOperation or its owner invokes from the
        /// current threads, else posted to the context that started the operation.
        /// </summary>
        public static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e) where TEventArgs : AsyncEventArgs
        {
            AsyncEventOwner owner = sender as AsyncEventOwner;
            if (e.AsyncOp == null || (owner != null && owner.InvokeFromCurrentThreads))
                handler(sender, e);
            else
                e.AsyncOp.Post(state => handler(sender, e), null);
        }

        /// <summary>
        /// Runs one queued method with a result and completes its task, then raises the completion event with the
        /// event args built by the invoker.
        /// </summary>
        private static void multieventAsyncCallback<TOut, TEventArgs>(object args)
            where TEventArgs : AsyncCompletedEventArgs, IInvokableArgs<TOut>
        {
            AsyncEventArgs<TOut, TEventArgs> arguments = (AsyncEventArgs<TOut, TEventArgs>)args;
            Exception ex;
            bool cancelled;
            TOut result = Run(arguments.asyncMethod, arguments.Owner, arguments.AsyncOp, arguments.MethodId, arguments.args, arguments.tcs, out ex, out cancelled);
            if (arguments.completedCallbackMethod != null)
            {
                TEventArgs e = arguments.eventArgsInvoker(result, ex, cancelled, arguments.UserToken);
                Complete(arguments.Owner, arguments.AsyncOp, e, () => arguments.completedCallbackMethod(arguments.Owner, e));
            }
        }

        /// <summary>
        /// Runs one queued method with a result and completes its task, then raises the completion event with
        /// ExtendedAsyncCompletedEventArgs.
        /// </summary>
        private static void twoeventAsyncCallback<TOut>(object args)
        {
            AsyncEventArguments<TOut> arguments = (AsyncEventArguments<TOut>)args;
            Exception ex;
            bool cancelled;
            TOut result = Run(arguments.asyncMethod, arguments.Owner, arguments.AsyncOp, arguments.MethodId, arguments.args, arguments.tcs, out ex, out cancelled);
            if (arguments.eventHandler != null)
            {
                ExtendedAsyncCompletedEventArgs<TOut> e = new ExtendedAsyncCompletedEventArgs<TOut>(result, ex, cancelled, arguments.UserToken);
                Complete(arguments.Owner, arguments.AsyncOp, e, () => arguments.eventHandler(arguments.Owner, e));
            }
        }

        private static TOut Run<TOut>(AsyncEventMethod method, AsyncEventOwner owner, AsyncOperation asyncOp, int methodId, object[] args,
            System.Threading.Tasks.TaskCompletionSource<TOut> tcs, out Exception ex, out bool cancelled)
        {
            ex = null;
            cancelled = false;
            try
            {
                TOut result = (TOut)method(owner, asyncOp, methodId, args);
                tcs.TrySetResult(result);
                return result;
            }
            catch (OperationCanceledException oce)
            {
                ex = oce;
                cancelled = true;
                tcs.TrySetCanceled();
            }
            catch (Exception e)
            {
                ex = e;
                tcs.TrySetException(e);
            }
            return default(TOut);
        }

        private static void Complete(AsyncEventOwner owner, AsyncOperation asyncOp, AsyncCompletedEventArgs e, Action raise)
        {
            if (owner != null && owner.InvokeFromCurrentThreads)
                raise();
            else
                asyncOp.PostOperationCompleted(state => raise(), e);
        }
    }
}
