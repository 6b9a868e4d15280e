#if !(SILVERLIGHT || WINDOWS_PHONE || WINDOWS_STORE)
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro
{
    /// <summary>
    /// Provides utility methods for supporting custom asynchronous methods.
    /// </summary>
    internal static class AsyncUtilities
    {
        public const string UnexpectedAsyncMethodIdMessage = "Unexpected async method id: {0} of {1}.";

        internal static void OnEventHandler<TEventArgs>(EventHandler<TEventArgs> eventHandler, AsyncControlBase sender, TEventArgs e) where TEventArgs : AsyncEventArgs
        {
            if (eventHandler == null)
                return;
            if (e.AsyncOp == null || sender.InvokeFromCurrentThreads)
            {
                eventHandler(sender, e);
            }
            else
            {
                SynchronizationContext syncContext = e.AsyncOp.SynchronizationContext;
                syncContext.Send(delegate { eventHandler(sender, e); }, null);
            }
        }

        internal static void OnEventHandler<TEventArgs>(AsyncOperation asyncOp, EventHandler<TEventArgs> eventHandler, AsyncControlBase sender, TEventArgs e) where TEventArgs : EventArgs
        {
            if (eventHandler == null)
                return;
            if (sender.InvokeFromCurrentThreads)
            {
                eventHandler(sender, e);
            }
            else
            {
                SynchronizationContext syncContext = asyncOp.SynchronizationContext;
                syncContext.Send(delegate { eventHandler(sender, e); }, null);
            }
        }

        internal static Task AsyncTask(AsyncControlBase sender, AsyncCompletedEventHandler handler, object userState, DoWorkEventMethod doWork, int id, params object[] eventParams)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(userState);
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(userState);

            WaitCallback worker = delegate
            {
                bool cancelled = false;
                Exception exception = null;
                try
                {
                    doWork(sender, asyncOp, id, eventParams);
                }
                catch (OperationCanceledException ex)
                {
                    exception = ex;
                    cancelled = true;
                    tcs.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    tcs.TrySetException(ex);
                }
                finally
                {
                    if (exception == null)
                    {
                        tcs.TrySetResult(true);
                    }
                    if (handler != null)
                    {
                        AsyncCompletedEventArgs e = new AsyncCompletedEventArgs(exception, cancelled, userState);
                        if (sender != null && sender.InvokeFromCurrentThreads)
                        {
                            handler(sender, e);
                        }
                        else
                        {
                            asyncOp.PostOperationCompleted(delegate { handler(sender, e); }, e);
                        }
                    }
                }
            };
            ThreadPool.QueueUserWorkItem(worker);
            return tcs.Task;
        }

        internal static Task<TResult> AsyncTask<TResult>(AsyncControlBase sender, ExtendedAsyncCompletedEventHandler<TResult> handler, object userState, DoWorkEventMethod doWork, int id, params object[] eventParams)
        {
            TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>(userState);
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(userState);

            WaitCallback worker = delegate
            {
                TResult result = default(TResult);
                bool cancelled = false;
                Exception exception = null;
                try
                {
                    result = (TResult)doWork(sender, asyncOp, id, eventParams);
                }
                catch (OperationCanceledException ex)
                {
                    exception = ex;
                    cancelled = true;
                    tcs.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    tcs.TrySetException(ex);
                }
                finally
                {
                    if (exception == null)
                    {
                        tcs.TrySetResult(result);
                    }
                    if (handler != null)
                    {
                        var e = new ExtendedAsyncCompletedEventArgs<TResult>(result, exception, cancelled, userState);
                        if (sender != null && sender.InvokeFromCurrentThreads)
                        {
                            handler(sender, e);
                        }
                        else
                        {
                            asyncOp.PostOperationCompleted(delegate { handler(sender, e); }, e);
                        }
                    }
                }
            };
            ThreadPool.QueueUserWorkItem(worker);
            return tcs.Task;
        }
    }
}
#endif
