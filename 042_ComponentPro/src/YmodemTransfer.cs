/*
 * Base class for the YMODEM sender and receiver, which holds the shared packet, writer, reader,
 * stream and state and runs the subclass state machine under a lock. Process stamps processStarted
 * and processTimeout and calls ProcessCore. Any error is traced and reported through OnFailed,
 * followed by an abort, and is then rethrown as a TerminalException. Cancel only sets a flag; the
 * abort then runs inside Process, where SendCancel is tried, the state becomes Finished and
 * OnCancelled is raised. The stream is closed once the state is Finished, if the transfer owns it.
 */
using System;
using System.IO;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

internal abstract class YmodemTransfer : ISeldaniaIFileTransferProtocol
{
    protected enum TransferState
    {
        Start,
        Header,
        Data,
        Finished,
        DataRequest,
        DataAck
    }

    protected readonly Action<TraceEventType, string> trace;

    protected int processStarted;

    protected readonly bool useResendTimer;

    protected readonly TransferWriter writer;

    protected readonly YmodemPacket packet;

    protected readonly PutBackMode connectionType;

    protected readonly ITransferInput reader;

    protected bool ownsStream;

    protected bool cancelRequested;

    protected TransferState state;

    protected Stream stream;

    private readonly object syncRoot;

    protected int processTimeout;

    protected bool cancelledByPeer;

    public YmodemTransfer(PutBackMode connectionType, IOutputChannel output, ITransferInput input, Action<TraceEventType, string> trace, bool useResendTimer)
    {
        syncRoot = new object();
        packet = new YmodemPacket();
        this.connectionType = connectionType;
        writer = new TransferWriter(output);
        reader = input;
        this.useResendTimer = useResendTimer;
        this.trace = trace;
    }

    protected abstract void OnCancelled();

    protected abstract void OnFailed(Exception error);

    protected abstract int ProcessCore(int remaining);

    protected abstract void SendCancel();

    /// <summary>
    /// Does nothing once the state is Finished. A failing SendCancel is traced and reported through
    /// OnFailed; either way the state becomes Finished before OnCancelled is raised. Process's
    /// catch and finally can both call this, and the second call returns at once.
    /// </summary>
    private void Abort()
    {
        if (state == TransferState.Finished) return;
        try
        {
            try
            {
                SendCancel();
            }
            catch (Exception error)
            {
                TerminalException terminalError = error as TerminalException;
                if (terminalError != null)
                    trace(TraceEventType.Error, string.Format("YMODEM - cancelation failed ({1}): {0}", error, terminalError.Status));
                else
                    trace(TraceEventType.Error, string.Format("YMODEM - cancelation failed: {0}", error));
                OnFailed(error);
            }
        }
        finally
        {
            state = TransferState.Finished;
        }
        OnCancelled();
    }

    /// <summary>
    /// Process returns 1 at once for a pending cancel, and its finally block then runs the abort
    /// under the lock.
    /// </summary>
    public void Cancel()
    {
        cancelRequested = true;
        Process(100);
    }

    /// <summary>
    /// The caller must hold the lock. It is taken back even if the action throws, so Process's
    /// finally can release it.
    /// </summary>
    protected void InvokeUnlocked(Action action)
    {
        ExitLock();
        try
        {
            action();
        }
        finally
        {
            EnterLock();
        }	
    }

    /// <summary>
    /// Retries TryEnter in 1000 ms steps until the lock is taken.
    /// </summary>
    private void EnterLock()
    {
        do
        {
        } while (!Monitor.TryEnter(syncRoot, 1000));
    }

    private void ExitLock()
    {
        Monitor.Exit(syncRoot);
        // After a cancel request, the 1 ms sleep gives a thread waiting in EnterLock a chance to
        // take the lock.
        if (cancelRequested)
            Thread.Sleep(1);
    }

    /// <summary>
    /// Returns ProcessCore's result, or 1 at once when a cancel is pending.
    /// </summary>
    public int Process(int timeout)
    {
        EnterLock();
        try
        {
            try
            {
                try
                {
                    if (cancelRequested)
                        return 1;
                    processStarted = Environment.TickCount;
                    processTimeout = timeout;
                    return ProcessCore(timeout);
                }
                catch (Exception error)
                {
                    TerminalException terminalError = error as TerminalException;
                    if (terminalError != null)
                        trace(TraceEventType.Error, string.Format("YMODEM process failed ({1}): {0}", error, terminalError.Status));
                    else
                        trace(TraceEventType.Error, string.Format("YMODEM process failed: {0}", error));
                    try
                    {
                        OnFailed(error);
                    }
                    finally
                    {
                        Abort();
                    }
                    // A TerminalException keeps its status in the wrapping exception.
                    if (terminalError != null)
                        throw new TerminalException(terminalError.Status, "YMODEM - file transfer failed.", error);
                    throw new TerminalException("YMODEM - file transfer failed.", error);
                }
            }
            finally
            {
                // The abort runs after a Cancel call and also when the state machine set
                // cancelRequested itself.
                if (cancelRequested)
                    Abort();
                if (state == TransferState.Finished)
                    CloseStream();
            }
        }
        finally
        {
            ExitLock();
        }
    }

    /// <summary>
    /// Streams from the handler are closed only when it marked the transfer as their owner; the
    /// reference is dropped either way.
    /// </summary>
    protected void CloseStream()
    {
        if (stream == null) return;
        if (ownsStream) stream.Close();
        stream = null;
    }

    public bool IsFinished
    {
        get
        {
            return state == TransferState.Finished;
        }
    }
}
