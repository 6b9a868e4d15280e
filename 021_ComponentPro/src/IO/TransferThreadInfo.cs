using System;
using System.Collections.Generic;
using System.Threading;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO;

/// <summary>  
/// Represents an instance used to transfer a group of files. This class provides useful methods to  
/// pause, resume, and stop the file transfer thread.  
/// </summary>  
public sealed class TransferThreadInfo
{
    /// <summary>  
    /// The event arises when the state of the thread is modified.  
    /// </summary>  
    public event EventHandler<TransferThreadStateChangedEventArgs> StateChanged;

    //trigger event  
    private void OnStateChanged(TransferThreadState oldState)
    {
        // The event args carry the new state read here, so the state must already be assigned
        // before this method is called.
        var ex = new TransferThreadStateChangedEventArgs(oldState, State);

        // Subscribers run while the caller still holds the state lock, so a handler that blocks or
        // waits on another thread touching State can deadlock.
        if (StateChanged != null)
            StateChanged(this, ex);

        if (Source != null)
            Source.OnThreadStateChanged(ex);

        // When source and destination are the same file system it is notified once, not twice.
        if (Destination != null && Source != Destination)
            Destination.OnThreadStateChanged(ex);

    }

    //lock object of pause/resume/stop-operation  
    private readonly object _lock = new object();
    /// <summary>
    /// A thread created this way has no Thread or ThreadStart, so Resume from Stopped must not be
    /// reached before both are assigned.
    /// </summary>
    internal TransferThreadInfo() { }

    internal TransferThreadInfo(Action<object> action)
    {
        ThreadStart = action;
        // The thread is created but not started; Resume starts it and passes this instance as its
        // argument.
        Thread = new Thread(action);
    }

    // state of the thread  
    private TransferThreadState _state = TransferThreadState.Stopped;

    /// <summary>  
    /// Gets the current state of the query file thread.  
    /// </summary>  
    public TransferThreadState State
    {
        // Reads take the same lock as writes, so a reader never sees a state between the checks
        // and the signal change below.
        get { lock (_lock) { return _state; } }
        internal set
        {
            lock (_lock)
            {
                // Setting the same state again neither touches the signal nor raises StateChanged.
                if (_state == value)
                    return;

                //can't become idle/processing when Stopping or Pausing

                // Pausing means the thread wants to transit to the state of Paused

                // Stopping means the thread wants to transit to the state of Stopped  
                if (value == TransferThreadState.Stopping || value == TransferThreadState.Pausing)
                    if (_state == TransferThreadState.Stopped) return;

                // Pausing an already paused thread is ignored, so PauseSignal is not reset twice
                // and no event fires.
                if (value == TransferThreadState.Pausing)
                    if (_state == TransferThreadState.Paused) return;

                // Once a pause or stop has been requested, the worker cannot return itself to Idle
                // or Processing; only the transition to Paused or Stopped, or a new request, can
                // replace it.
                if (value == TransferThreadState.Idle || value == TransferThreadState.Processing)
                    if (_state == TransferThreadState.Pausing || _state == TransferThreadState.Stopping) return;

                var oldState = _state;

                switch (value)
                {
                    case TransferThreadState.Processing:
                        // Processing and Stopping both open the signal, so a worker blocked on it
                        // wakes up and can either continue or notice the stop.
                        PauseSignal.Set();
                        break;

                    case TransferThreadState.Stopping:
                        PauseSignal.Set();
                        break;

                    case TransferThreadState.Pausing:
                        // An idle worker is not inside a transfer and may be the one waiting, so
                        // the signal is opened to let it wake up and move to Paused itself; a busy
                        // worker instead blocks at its next wait.
                        if (oldState == TransferThreadState.Idle)
                            PauseSignal.Set();
                        else
                            PauseSignal.Reset();
                        break;

                    case TransferThreadState.Paused:
                        // Destination may be null when the source file system does not support
                        // file copy, so it is reset only when present.
                        if (Source != null)
                        {
                            Source.ResetIOCLocked();
                            Destination?.ResetIOCLocked();
                        }
                        PauseSignal.Reset();
                        break;

                    case TransferThreadState.Idle:
                        // Idle closes the signal, so the worker blocks until Processing or
                        // Stopping opens it again.
                        PauseSignal.Reset();
                        break;
                }

                // The state is stored before the event is raised because OnStateChanged reads
                // State for the new value.
                _state = value;
                OnStateChanged(oldState);
            }
        }
    }

    /// <summary>  
    /// Gets the working thread of this instance.  
    /// </summary>  
    public Thread Thread { get; internal set; }

    /// <summary>  
    /// Gets the id of the working thread of this instance.  
    /// </summary>  
    public int ThreadId { get; internal set; }

    /// <summary>  
    /// Gets the source file system that the working thread uses.  
    /// </summary>  
    public FileSystem Source { get; internal set; }

    /// <summary>  
    /// Gets the destination file system that the working thread uses. This property is null when  
    /// the source file system does not support file copy.  
    /// </summary>  
    public FileSystem Destination { get; internal set; }

    /// <summary>
    /// Open means the worker may run and closed means it must wait; it starts closed, matching the
    /// initial Stopped state.
    /// </summary>
    internal readonly ManualResetEvent PauseSignal = new(false);

    /// <summary>
    /// Exceptions from the worker are appended to this plain list without a lock; readers should
    /// not enumerate it while the worker is still adding to it.
    /// </summary>
    readonly IList<Exception> _exceptions = new List<Exception>();

    /// <summary>  
    /// Gets exceptions occurred in the working thread.  
    /// </summary>  
    public IList<Exception> Exceptions { get { return _exceptions; } }

    /// <summary>  
    /// Gets the current item that is being processed.  
    /// </summary>  
    public ProgressFileItem CurrentItem { get; internal set; }

    internal string SourceBasePath { get; set; }

    internal string DestinationBasePath { get; set; }

    internal Action<object> ThreadStart { get; set; }

    /// <summary>
    /// When false, a pause also cancels the current transfer in both file systems, the same as a
    /// stop.
    /// </summary>
    internal bool AllowPausingTransfer { get; set; }

    /// <summary>  
    /// Pause the thread (e.g. the transfer of files happens in the thread).  
    /// Please note the sub thread will wait for a moment until the sub thread is  
    /// suspended really.  
    /// </summary>  
    public void Pause()
    {
        // Returns without blocking; the state stays Pausing until the worker itself sets Paused.
        Pause(TransferThreadState.Pausing);
    }

    /// <summary>  
    /// Stops the thread (e.g. the transfer of files happens in the thread).  
    /// Please note the sub thread will wait for a moment until the sub thread is  
    /// suspended really.  
    /// </summary>  
    public void Stop()
    {
        // Returns without blocking; the state stays Stopping until the worker sets Stopped.
        Pause(TransferThreadState.Stopping);
    }

    /// <summary>  
    /// Resume the thread.  
    /// </summary>  
    public void Resume()
    {
        // Stopping and Pausing match no case, so Resume does nothing until the worker has reached
        // Stopped or Paused.
        switch (State)
        {
            case TransferThreadState.Processing:
                return;

            case TransferThreadState.Stopped:
                // This lock is separate from _lock, which State takes on its own, so the state
                // change and the thread replacement are not atomic with respect to State readers.
                lock (this)
                {
                    State = TransferThreadState.Processing;

                    // A finished Thread cannot be started again, so a new one is built from the
                    // same delegate and started.
                    if (Thread.ThreadState == ThreadState.Stopped)
                    {
                        Thread = new Thread(ThreadStart);
                        Thread.Start(this);
                        return;
                    }
                    else if (!Thread.IsAlive)
                        Thread.Start(this);
                }
                break;

            case TransferThreadState.Idle:
            case TransferThreadState.Paused:
                State = TransferThreadState.Processing;
                break;
        }
    }

    /// <summary>
    /// Pause and Stop funnel through here with Pausing or Stopping respectively.
    /// </summary>
    internal void Pause(TransferThreadState state)
    {
        lock (_lock)
        {
            //gracefully handle pausing for the transfer called by threads

            //which of them are not listening the pause signals

            if (state is TransferThreadState.Pausing)
                if (_state is TransferThreadState.Paused or TransferThreadState.Stopped or TransferThreadState.Stopping)
                {
                    XTrace.WriteLine(Source, TraceEventType.Transfer, GetType().Name,
                    $"Thread {ThreadId} is {_state}. Cant pause this thread.");
                    return;
                }

            XTrace.WriteLine(Source, TraceEventType.Transfer, GetType().Name,
                $"{state} thread {ThreadId}. Current state: {State}");

            // The setter nests the same lock that is already held here, which is allowed because
            // Monitor locks are reentrant.
            State = state;

            if (Destination != null)
            {
                // Cancelling both sides aborts the current item, which the worker would otherwise
                // finish before it reacts to the state.
                if ((state == TransferThreadState.Pausing && !AllowPausingTransfer ) 
                    || state == TransferThreadState.Stopping)
                {
                    Destination.Cancel();
                    Source.Cancel();
                }
            }
        }
    }
}  
