using System;
using System.Threading;

/// <summary>
/// Implements IAsyncResult interface for asynchronous operations based on delegates.
/// </summary>
internal class AsyncResult : IAsyncResult
{
    /// <summary>
    /// Completion state is written by the worker thread and read by callers through Completed and
    /// the IAsyncResult members.
    /// </summary>
    private AsyncOperation _operation;
    private AsyncCallback _callback;
    private object _state;
    private object _result;
    private Exception _error;
    private ManualResetEvent _completedEvent;
    private int _executingThreadId;
    private bool _completed;

    /// <summary>
    /// Constructs new instance of the <see cref="AsyncResult"/> class.
    /// </summary>
    /// <param name="operation">The operation to start asynchronously.</param>
    /// <param name="callback">An <see cref="AsyncCallback"/> delegate that is invoked when the
    /// operation is complete.</param>
    /// <param name="state">A user-provided object that distiguishes this operation
    /// from other operations.</param>
    public AsyncResult(AsyncOperation operation, AsyncCallback callback, object state)
    {
        _operation = operation;
        _callback = callback;
        _state = state;
        _completedEvent = new ManualResetEvent(false);
    }

    /// <summary>
    /// Starts operation execution. The operation must not started twice.
    /// </summary>
    public void Execute()
    {
        // Calling this twice would queue a second run that overwrites the result, error and thread
        // id of the first.
        WaitCallback worker = new WaitCallback(DoExecute);

        if (!ThreadPool.QueueUserWorkItem(worker))
            throw new NotSupportedException("Unable to start asynchronous operation.");
    }

    private void DoExecute(object state)
    {
        // Stays 0 until the worker thread starts, so ThreadId read earlier returns 0.
        _executingThreadId = Thread.CurrentThread.ManagedThreadId;
        try
        {
            _result = _operation();
        }
        catch (Exception exception)
        {
            // The error is kept rather than rethrown; Completed later hands it back as the return
            // value.
            _error = exception;
        }

        // Completion is marked and the event set before the callback runs, so a callback that
        // calls Completed returns at once instead of blocking.
        _completed = true;
        _completedEvent.Set();

        // Invoke callback if it was defined:
        if (_callback != null)
            _callback(this);
    }

    /// <summary>
    /// Returns result of the asynchronous operation. Blocks if the operation is still running.
    /// </summary>
    /// <param name="result">An <see cref="IAsyncResult"/> implementation returned from 
    /// <c>Begin</c> member of the operation.</param>
    /// <returns>Result of the asynchronous operation, or 
    /// an <see cref="Exception"/> thrown during operation.</returns>
    public static object Completed(AsyncResult result)
    {
        // Wait until the operation completes:
        if (!result._completedEvent.WaitOne())
            throw new NotSupportedException("Unable to finish asynchronous operation.");
        // Return exception object if the exception was thrown during operation
        if (result._error != null)
            return result._error;

        // Otherwise return result itself:
        return result._result;
    }

    /// <summary>
    /// Id of the thread that executed the operation.
    /// </summary>
    public int ThreadId
    {
        get { return _executingThreadId; }
    }

    /// <summary>
    /// Value returned by the operation.
    /// </summary>
    public object Result
    {
        get { return _result; }
    }

    /// <summary>
    /// Gets exception raised while performing operation.
    /// </summary>
    public Exception Error
    {
        get { return _error; }
    }

    #region IAsyncResult Members

    /// <summary>
    /// Returns the state object passed to the constructor unchanged, which may be null.
    /// </summary>
    object IAsyncResult.AsyncState
    {
        get { return _state; }
    }

    WaitHandle IAsyncResult.AsyncWaitHandle
    {
        get { return _completedEvent; }
    }

    /// <summary>
    /// Always false, because the operation is only ever run on a thread-pool thread.
    /// </summary>
    bool IAsyncResult.CompletedSynchronously
    {
        get { return false; }
    }

    bool IAsyncResult.IsCompleted
    {
        get { return _completed; }
    }
    #endregion

    /// <summary>
    /// The operation executed asynchronously.
    /// </summary>
    public delegate object AsyncOperation();
}
