namespace ComponentPro.IO
{
    using System;
    using System.Collections.Generic;
    using System.Transactions;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;    

    using ComponentPro.Diagnostics;

    /// <summary>
    /// Represent information about the thread performing a copy operation.
    /// </summary>
    public sealed class TransferThreadInfo
    {
        #region public fields

        /// <summary>
        /// Occurs when the <see cref="State"/>
        /// property changes.
        /// </summary>
        public event EventHandler<TransferThreadStateChangedEventArgs> StateChanged;

        #endregion public fields

        #region private fields

        /// <summary>
        /// Raises StateChanged, then forwards the same args to the source and to the destination
        /// file systems. When both are the same instance, it is notified only once. This always
        /// runs under _syncRoot, because the State setter calls it inside its lock, so handlers run
        /// while the lock is held.
        /// </summary>
        private void OnStateChanged(TransferThreadState oldState)
        {
            var e = new TransferThreadStateChangedEventArgs(oldState, _state);

            // The null check and the invocation read the field twice. A handler removed on another
            // thread between the two reads can still make this throw.
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }

            if (_sourceItemList != null)
            {
                _sourceItemList.OnThreadStateChanged(e);
            }

            if (_destination != null && _sourceItemList != _destination)
            {
                _destination.OnThreadStateChanged(e);
            }
        }

        private object _syncRoot = new object();

        /// <summary>
        /// A new instance starts Stopped. Resume treats Stopped as "start or restart the worker
        /// thread".
        /// </summary>
        private TransferThreadState _state = TransferThreadState.Stopped;

        /// <summary>
        /// Workers block on this while paused or idle. It is set for Processing and Stopping so a
        /// waiting worker wakes up and can see the new state.
        /// </summary>
        internal System.Threading.ManualResetEvent mnlResume = new System.Threading.ManualResetEvent(false);

        private readonly IList<Exception> _errors = new List<Exception>();

        internal TransferThreadInfo()
        {
        }

        /// <summary>
        /// The delegate is kept so Resume can build a fresh Thread once this one has finished,
        /// because a finished Thread cannot be started again.
        /// </summary>
        internal TransferThreadInfo(ParameterizedThreadStart start)
        {
            _start = start;
            _thread = new Thread(start);
        }

        #endregion private fields

        #region internal fields

        internal Thread _thread;

        internal int _threadId;

        internal ParameterizedThreadStart _start;

        internal FileSystem _sourceItemList;

        internal string _sourceDirectory;

        internal FileSystem _destination;

        internal string _destinationDirectory;

        internal ProgressFileItem _currentItem;

        internal bool CustomPauseMode;

        #endregion internal fields

        #region public properties

        /// <summary>
        /// Gets or sets the state of the thread.
        /// </summary>
        /// <value>
        /// State of the thread. Default value is
        /// <see cref="TransferThreadState.Stopped"/>.
        /// </value>
        public TransferThreadState State
        {
            get
            {
                lock (_syncRoot)
                {
                    return _state;
                }
            }
            // Only the library changes state. Some transitions are refused without any error:
            // Stopping or Pausing from Stopped, Pausing from Paused, and Idle or Processing while
            // Pausing or Stopping is still pending.
            internal set
            {
                lock (_syncRoot)
                {
                    if (_state != value)
                    {
                        if ((value == TransferThreadState.Stopping || value == TransferThreadState.Pausing)
                            && _state == TransferThreadState.Stopped)
                        {
                            return;
                        }
                        if (value == TransferThreadState.Pausing && _state == TransferThreadState.Paused)
                        {
                            return;
                        }
                        // A worker reporting Idle or Processing must not overwrite a pending pause
                        // or stop request, or the request would be lost.
                        if (value == TransferThreadState.Idle || value == TransferThreadState.Processing)
                        {
                            if (_state == TransferThreadState.Pausing || _state == TransferThreadState.Stopping)
                            {
                                return;
                            }
                        }

                        TransferThreadState oldState = _state;
                        switch (value)
                        {
                            case TransferThreadState.Processing:
                                mnlResume.Set();
                                break;
                            case TransferThreadState.Stopping:
                                mnlResume.Set();
                                break;
                            case TransferThreadState.Pausing:
                                // From Idle the worker is blocked on mnlResume. It is released so
                                // it can observe Pausing and move to Paused itself. In the other
                                // cases the gate is closed so the worker blocks at its next wait.
                                if (oldState == TransferThreadState.Idle)
                                {
                                    mnlResume.Set();
                                }
                                else
                                {
                                    mnlResume.Reset();
                                }
                                break;
                            case TransferThreadState.Paused:
                                // This assumes _destination is non-null whenever _sourceItemList
                                // is. A source without a destination throws here.
                                if (_sourceItemList != null)
                                {
                                    _sourceItemList.OnTransferThreadPaused();
                                    _destination.OnTransferThreadPaused();
                                }
                                mnlResume.Reset();
                                break;
                            case TransferThreadState.Idle:
                                mnlResume.Reset();
                                break;
                        }
                        // The new state is stored before OnStateChanged, so handlers reading State
                        // inside the lock see the new value.
                        _state = value;
                        OnStateChanged(oldState);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the thread on which the file system is working.
        /// </summary>
        /// <value>
        /// The thread on which the file system is working. Default value is <c>null</c>.
        /// </value>
        public Thread Thread
        {
            get
            {
                return _thread;
            }
        }

        /// <summary>
        /// Gets the identifier of the thread that the file system is working.
        /// </summary>
        /// <value>
        /// The identifier of the thread that the file system is working. Default value is <c>0</c>.
        /// </value>
        public int ThreadId
        {
            get
            {
                return _threadId;
            }
        }

        /// <summary>
        /// Gets the source <see cref="ComponentPro.IO.FileSystem"/>
        /// in use by the thread.
        /// </summary>
        public FileSystem Source
        {
            get
            {
                return _sourceItemList;
            }
        }

        /// <summary>
        /// Gets the destination <see cref="ComponentPro.IO.FileSystem"/>
        /// in use by the thread.
        /// </summary>
        public FileSystem Destination
        {
            get
            {
                return _destination;
            }
        }

        /// <summary>
        /// Gets the exceptions occurred during the data transfer.
        /// </summary>
        public IList<Exception> Exceptions
        {
            get
            {
                return _errors;
            }
        }

        /// <summary>
        /// Gets the file or directory being transferred by the thread.
        /// </summary>
        public ProgressFileItem CurrentItem
        {
            get
            {
                return _currentItem;
            }
        }

        #endregion public properties        

        #region public methods

        /// <summary>
        /// Pauses file transfer.
        /// </summary>
        /// <remarks>
        /// Call <see cref="ComponentPro.IO.TransferThreadInfo.Resume"/> in order
        /// to resume the file transfer.
        /// </remarks>
        public void Pause()
        {
            _pause(TransferThreadState.Pausing);
        }

        /// <summary>
        /// Stops the current data transfer.
        /// </summary>
        /// <remarks>
        /// Call <see cref="ComponentPro.IO.TransferThreadInfo.Resume"/> in order
        /// to restart the data transfer.
        /// </remarks>
        public void Stop()
        {
            _pause(TransferThreadState.Stopping);
        }

        /// <summary>
        /// Resumes or starts the data transfer.
        /// </summary>
        public void Resume()
        {
            // Pausing and Stopping fall to default and are ignored. A resume has no effect until
            // the worker has reached Paused or Stopped.
            switch (State)
            {
                case TransferThreadState.Idle:
                        State = TransferThreadState.Processing;
                    break;
                case TransferThreadState.Stopped:
                    // The lock on this serializes concurrent Resume calls, so two callers cannot
                    // both start the thread.
                    lock (this)
                    {
                        State = TransferThreadState.Processing;
                        // A finished Thread object cannot be restarted, so it is replaced. An
                        // unstarted one is started as it is. A thread that is still alive, for
                        // example one finishing after a stop, takes no more work, so it is replaced too.
                        if (_thread.ThreadState == ThreadState.Stopped || _thread.IsAlive)
                        {
                            _thread = new Thread(_start);
                            _thread.Start(this);
                        }
                        else
                        {
                            _thread.Start(this);
                        }
                    }
                    break;
                case TransferThreadState.Paused:
                        State = TransferThreadState.Processing;
                    break;
                default:
                    break;
            }
        }

        #endregion public methods

        #region internal methods

        /// <summary>
        /// Shared path for Pause and Stop. desiredState is expected to be Pausing or Stopping.
        /// </summary>
        internal void _pause(TransferThreadState desiredState)
        {
            lock (_syncRoot)
            {
                // A pause is refused once the thread is paused or stopping or stopped, and only a
                // warning is traced. Stop is always passed on to the setter, which drops it only
                // when the state is already Stopped.
                if (desiredState == TransferThreadState.Pausing && (_state == TransferThreadState.Paused
                    || _state == TransferThreadState.Stopped || _state == TransferThreadState.Stopping))
                {
                    XTrace.WriteLine(_sourceItemList, TraceEventType.Warning, GetType().Name, string.Format("Thread {0} is {1}. Cant pause this thread.", _threadId, _state));
                    return;
                }

                XTrace.WriteLine(_sourceItemList, TraceEventType.Warning, GetType().Name, string.Format("{1} thread {0}. Current state: {2}", _threadId, desiredState, State));
                State = desiredState;
                
                // Cancelling both file systems interrupts blocking I/O so the worker notices the
                // request promptly. With CustomPauseMode a pause does not cancel, so the current
                // operation is left running. _sourceItemList is assumed non-null whenever
                // _destination is.
                if (_destination != null && ((desiredState == TransferThreadState.Pausing && !CustomPauseMode) || desiredState == TransferThreadState.Stopping))
                {
                    _destination.Cancel();
                    _sourceItemList.Cancel();
                }
            }
        }

        #endregion internal methods
    }

    /// <summary>
    /// Provides data for the StateChanged event of the <see cref="TransferThreadInfo"/> object.
    /// </summary>
    public class TransferThreadStateChangedEventArgs : EventArgs
    {
        readonly TransferThreadState _oldState;
        readonly TransferThreadState _state;

        internal TransferThreadStateChangedEventArgs(TransferThreadState oldState, TransferThreadState newState)
        {
            _oldState = oldState;
            _state = newState;
        }

        /// <summary>
        /// Gets the previous state before the change.
        /// </summary>
        public TransferThreadState OldState
        {
            get
            {
                return _oldState;
            }
        }

        /// <summary>
        /// Gets the state after the change.
        /// </summary>
        public TransferThreadState State
        {
            get
            {
                return _state;
            }
        }
    }
}
