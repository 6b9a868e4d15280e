/// <summary>
/// Runs a file receiver that callers drive by calling Process repeatedly with a timeout. Each call
/// takes a private monitor, records the start time and budget, and hands off to the subclass's
/// ProcessCore. A failure is logged, reported through OnError, followed by a cancel, and rethrown
/// as TerminalException, keeping the original status when there was one. Cancel sets a flag and
/// makes one short Process pass so that the abort runs under the same lock. Subclasses use
/// RunUnlocked around callbacks so another thread can get in to cancel meanwhile.
/// </summary>
internal abstract class FileReceiverBase : IFileReceiver {
    /// <summary>
    /// Done is the state that IsCompleted reports, that makes Process release the stream, and that
    /// stops CancelCore from aborting a second time.
    /// </summary>
    protected enum State {
        Start,
        Header,
        Data,
        Done,
        Finished,
        Failed,
    }

    protected State state;
    protected System.IO.Stream stream;
    /// <summary>
    /// When false, CloseStream only drops the reference and leaves the stream open for whoever
    /// supplied it.
    /// </summary>
    protected bool closeStream;
    /// <summary>
    /// Set on each Process call, together with processTimeout, so subclasses can recompute how much
    /// of the budget is left.
    /// </summary>
    protected int processStartTime;
    protected bool cancelRequested;
    protected int processTimeout;
    protected bool remoteCancelled;

    private readonly object syncRoot = new object();
    
    protected readonly System.Action<ComponentPro.Diagnostics.TraceEventType, string> log;
    protected readonly bool timeoutFromLastSend;
    protected readonly IDataReceiver reader;
    protected readonly ControlWriter sender;
    protected readonly Packet packet = new Packet();

    protected abstract void OnError(System.Exception error);
    protected abstract int ProcessCore(int timeout);
    protected abstract void AbortTransfer();
    protected abstract void OnCancelled();

    public FileReceiverBase(IDataChannel channel, IDataReceiver reader, System.Action<ComponentPro.Diagnostics.TraceEventType, string> log, bool timeoutFromLastSend)
    {
        sender = new ControlWriter(channel);
        this.reader = reader;
        this.timeoutFromLastSend = timeoutFromLastSend;
        this.log = log;
    }

    /// <summary>
    /// Must be called with the lock held, since Monitor.Exit throws otherwise; the finally
    /// reacquires it even if the action throws, so the final Unlock in Process stays balanced.
    /// </summary>
    protected void RunUnlocked(System.Action action)
    {
        Unlock();
        try {
            action();
        } finally {
            Lock();
        }
    }

    protected void CloseStream()
    {
        if (stream == null)
            return;
        if (closeStream)
            stream.Close();
        stream = null;
    }

    private void Unlock()
    {
        System.Threading.Monitor.Exit(syncRoot);
        // Sleeping 1 ms after release while a cancel is pending gives a thread blocked in Lock,
        // such as one inside Cancel, a chance to get the monitor.
        if (cancelRequested)
            System.Threading.Thread.Sleep(1);
    }

    public int Process(int timeout)
    {
        Lock();
        try {
            try {
                try {
                    if (cancelRequested)
                        return 1; // cancelation in progress, make sure we exit quickly
                    processStartTime = System.Environment.TickCount;
                    processTimeout = timeout;
                    return ProcessCore(timeout);
                } catch (System.Exception e) {
                    // A TerminalException keeps its Status in both the log and the rethrown
                    // exception; any other exception is wrapped without a status.
                    var ex2 = e as ComponentPro.Net.Terminal.TerminalException;
                    if (ex2 != null)
                        log(ComponentPro.Diagnostics.TraceEventType.Error, string.Format("YMODEM process failed ({1}): {0}", e, ex2.Status));
                    else
                        log(ComponentPro.Diagnostics.TraceEventType.Error, string.Format("YMODEM process failed: {0}", e));
                    // CancelCore runs even if OnError throws; in that case OnError's exception
                    // propagates instead of the wrapped one.
                    try {
                        OnError(e);
                    } finally {
                        CancelCore();
                    }
                    
                    if (ex2 != null)
                        throw new ComponentPro.Net.Terminal.TerminalException(ex2.Status, "YMODEM - file transfer failed.", e);
                    throw new ComponentPro.Net.Terminal.TerminalException("YMODEM - file transfer failed.", e);
                }
            } finally {
                // This runs on every exit, so a cancel requested during the pass is completed here
                // while the lock is still held.
                if (cancelRequested)
                    CancelCore();
                if (state == State.Done)
                    CloseStream();
            }
        } finally {
            Unlock();
        }
    }

    private void Lock()
    {
        // Waits without limit in one-second slices; Monitor is reentrant, so a thread that already
        // holds the lock gets it at once.
        while (!System.Threading.Monitor.TryEnter(syncRoot, 1000)) {
            // nop
        }
    }

    private void CancelCore()
    {
        // Because the finally below always sets Done, AbortTransfer runs at most once. If OnError
        // throws, the exception escapes and OnCancelled is skipped.
        if (state == State.Done)
            return;
        try {
            AbortTransfer();
        } catch (System.Exception e) {
            var ex = e as ComponentPro.Net.Terminal.TerminalException;
            if (ex != null)
                log(ComponentPro.Diagnostics.TraceEventType.Error, string.Format("YMODEM - cancelation failed ({1}): {0}", e, ex.Status));
            else
                log(ComponentPro.Diagnostics.TraceEventType.Error, string.Format("YMODEM - cancelation failed: {0}", e));
            OnError(e);
        } finally {
            state = State.Done;
        }
        OnCancelled();
    }

    public void Cancel()
    {
        cancelRequested = true;
        // Process sees the flag, returns 1 at once, and its finally performs CancelCore; this call
        // blocks until any running Process releases the lock.
        Process(100);
    }

    public bool IsCompleted
    {
        get {
            // Read without taking the lock.
            return state == State.Done;
        }
    }
}
