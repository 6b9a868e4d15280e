using System;
using System.Threading;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Helper class for asynchronous operation.
    /// </summary>
    public class ExtendedAsyncResult : IAsyncResult, IDisposable
    {
        /// <summary>
        /// Status values stored in _isCompleted; zero means the operation has not finished yet.
        /// </summary>
        private const int CompletedAsynchronouslyStatus = 1;
        private const int CompletedSynchronouslyStatus = 2;
        /// <summary>
        /// CanceledStatus has the same value as CompletedSynchronouslyStatus, so IsCanceled reports
        /// true for any operation completed with completedSynchronously set.
        /// </summary>
        private const int CanceledStatus = 2;

        private ManualResetEvent _completeWaitHandle;
        private Exception _exception;
        private object _asyncState;
        /// <summary>
        /// Read and written only through Interlocked so the worker thread and waiting threads see
        /// the same value without a lock.
        /// </summary>
        private int _isCompleted;

        /// <summary>
        /// Starts the specified function in a worker thread.
        /// </summary>
        /// <typeparam name="T">The return type of the function.</typeparam>
        /// <param name="function">The method to execute.</param>
        /// <param name="asyncCallback">The callback invoked when the method finishes.</param>
        /// <param name="state">A user-provided object that distinguishes this operation.</param>
        /// <returns>The asynchronous operation.</returns>
        internal static IAsyncResult BeginExecute<T>(AsyncFunction<T> function, AsyncCallback asyncCallback, object state)
        {
            // The constructor starts the worker thread at once, so the function may already be
            // running when this returns.
            return new FunctionAsyncResult<T>(function, asyncCallback, state);
        }

        /// <summary>
        /// Waits for an operation started with <see cref="BeginExecute{T}"/> and returns its result.
        /// </summary>
        /// <typeparam name="T">The return type of the function.</typeparam>
        /// <param name="asyncResult">The asynchronous operation.</param>
        /// <returns>The value returned by the function.</returns>
        internal static T EndExecute<T>(IAsyncResult asyncResult)
        {
            // Blocks until the worker finishes. Throws InvalidCastException unless the argument
            // came from BeginExecute with the same T. An exception from the function is not
            // rethrown here; it is only available through Exception.
            return ((FunctionAsyncResult<T>)asyncResult).Result;
        }

        internal ExtendedAsyncResult(object asyncState)
        {
            _asyncState = asyncState;
            // Created unsignaled; it stays blocked until SetAsCompleted calls Set.
            _completeWaitHandle = new ManualResetEvent(false);
        }

        /// <summary>
        /// Gets a user-defined object that qualifies or contains information about an asynchronous operation.
        /// </summary>
        public object AsyncState
        {
            get
            {
                return _asyncState;
            }
        }

        /// <summary>
        /// Gets a wait handle that is used to wait for an asynchronous operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                return _completeWaitHandle;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the background operation completes or the timeout elapses.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait before returning.</param>
        /// <returns>true if the background operation completed; otherwise, false, if the timeout interval elapsed.</returns>
        public bool Wait(int millisecondsTimeout)
        {
            return _completeWaitHandle.WaitOne(millisecondsTimeout, false);
        }

        /// <summary>
        /// Blocks the calling thread until the background operation completes or a specified timespan passes.
        /// </summary>
        /// <param name="timeout">The System.TimeSpan to wait before returning.</param>
        /// <returns>true if the background operation completed; false, if the timeout interval elapsed.</returns>
        public bool Wait(TimeSpan timeout)
        {
            // The cast truncates fractional milliseconds, so 1.9 ms waits 1 ms.
            // Timeout.InfiniteTimeSpan becomes -1, which means an infinite wait.
            return _completeWaitHandle.WaitOne((int)timeout.TotalMilliseconds, false);
        }

        /// <summary>
        /// Blocks the calling thread until the background operation completes.
        /// </summary>
        public void Wait()
        {
            _completeWaitHandle.WaitOne(Timeout.Infinite, false);
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get
            {
                // Always false, even when SetAsCompleted was called with completedSynchronously
                // set to true.
                return false;
            }
        }

        /// <summary>
        /// Gets a value showing whether the asynchronous operation has been completed.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                // CompareExchange with 0 for both values never changes the field; it only performs
                // an atomic read.
                return Interlocked.CompareExchange(ref _isCompleted, 0, 0) != 0;
            }
        }

        /// <summary>
        /// Gets a value showing whether the asynchronous operation has been canceled.
        /// </summary>
        public bool IsCanceled
        {
            get
            {
                // Atomic read; a swap happens only when the field already holds CanceledStatus, so
                // the value never changes.
                return Interlocked.CompareExchange(ref _isCompleted, CanceledStatus, CanceledStatus) == CanceledStatus;
            }
        }

        /// <summary>
        /// Gets the exception thrown during the asynchronous operation.
        /// </summary>
        public Exception Exception
        {
            get
            {
                return _exception;
            }
        }

        /// <summary>
        /// Gets whether this object has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                // Dispose sets the handle to null, so after disposal the Wait methods and
                // AsyncWaitHandle can no longer be used.
                return _completeWaitHandle == null;
            }
        }

        internal void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            // The status is written before the handle is signaled, so any thread released by the
            // wait sees IsCompleted as true.
            Interlocked.Exchange(ref _isCompleted, completedSynchronously ? CompletedSynchronouslyStatus : CompletedAsynchronouslyStatus);
            Interlocked.Exchange(ref _exception, exception);
            // Nothing to signal if the object was disposed before the worker finished.
            ManualResetEvent handle = _completeWaitHandle;
            if (handle != null)
            {
                try
                {
                    handle.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when the object is disposed.
        /// </summary>
        /// <param name="disposing">Indicates whether to release the managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!IsDisposed)
                {
                    // Repeated calls are harmless because IsDisposed is checked first.
                    _completeWaitHandle.Close();
                    _completeWaitHandle = null;
                }
            }
        }

        /// <summary>
        /// Helper class to execute a method in a worker thread.
        /// </summary>
        /// <typeparam name="T">The return type of the method.</typeparam>
        private sealed class FunctionAsyncResult<T> : ExtendedAsyncResult<T>
        {
            internal FunctionAsyncResult(AsyncFunction<T> function, AsyncCallback asyncCallback, object state)
                : base(state)
            {
                if (function == null)
                {
                    throw new ArgumentNullException("function");
                }
                // A foreground thread, so a running function keeps the process alive until it
                // returns.
                Thread th = new Thread(() =>
                    {
                        try
                        {
                            T result = function();
                            SetAsCompleted(null, false, result);
                        }
                        catch (Exception ex)
                        {
                            // The caught exception is wrapped in an AggregateException.
                            SetAsCompleted(new AggregateException(ex), false, default(T));
                        }
                        // The callback runs after SetAsCompleted, so inside it IsCompleted is
                        // true and reading Result does not block.
                        if (asyncCallback != null)
                        {
                            asyncCallback(this);
                        }
                    });
                th.Start();
            }
        }
    }

    /// <summary>
    /// Helper class for asynchronous operation.
    /// </summary>
    /// <typeparam name="TResult">The type of the returned value.</typeparam>
    public class ExtendedAsyncResult<TResult> : ExtendedAsyncResult
    {
        private TResult _result;
        /// <summary>
        /// Each instance has its own lock object, so the lock only guards the store of _result.
        /// </summary>
        private object _threadLock = new object();

        internal ExtendedAsyncResult(object asyncState)
            : base(asyncState)
        {
        }

        /// <summary>
        /// Gets the Object as a result.
        /// </summary>
        public TResult Result
        {
            get
            {
                if (!IsCompleted)
                {
                    // A second check is unnecessary because the handle is set only after _result
                    // is stored.
                    AsyncWaitHandle.WaitOne();
                }
                return _result;
            }
        }

        internal void SetAsCompleted(Exception exception, bool completedSynchronously, TResult result)
        {
            lock (_threadLock)
            {
                // _result is stored before the base class sets the handle, so waiters always read
                // the final value.
                _result = result;
            }
            SetAsCompleted(exception, completedSynchronously);
        }
    }
}
