/*
 * Receives channel data into one fixed buffer and feeds it to HandlePacket one chunk at a time
 * from a single draining loop. Outgoing buffers are sent in order, and each one reports back
 * through its own callback. ProcessReceived takes chunk lengths from pendingLengths under
 * receiveLock, moves leftover bytes to the front of the buffer, and reopens the SSH window as
 * space frees up. Sender pushes one buffer at a time through session.Send under sendLock, then
 * pulls the next one from pendingBuffers. EOF or close from the peer ends the session with exit
 * status 0; a refused chunk or an error ends it with none.
 */
using ComponentPro.Net;
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Channel that buffers incoming data in a 128 KB buffer and hands complete chunks to HandlePacket
/// one by one.
/// </summary>
internal abstract partial class PacketChannelHandler : IChannelHandler
{
    /// <summary>
    /// Index marks where the next unread chunk starts, and Count is set to the end of the chunk
    /// being handled.
    /// </summary>
    private readonly SshDataBuffer receiveBuffer;
    private bool sending;
    /// <summary>
    /// Buffers waiting behind the one in flight, each paired with the callback that reports its
    /// result; guarded by sendLock.
    /// </summary>
    private readonly Queue<Tuple<ArraySegment<byte>, Action<Exception>>> pendingBuffers;
    private volatile bool started;
    /// <summary>
    /// Bytes held in the array from offset 0, consumed or not; WindowSize is derived from this
    /// value.
    /// </summary>
    private int bufferedLength;
    private readonly string name;
    private readonly byte[] lengthBuffer;
    private IChannel session;
    private volatile bool closed;
    /// <summary>
    /// True while ProcessReceived is draining; cleared under receiveLock once no lengths remain.
    /// </summary>
    private volatile bool processing;
    private int receivedCount;
    private int packetLength;
    private int packetOffset;
    /// <summary>
    /// Chunk lengths in arrival order, guarded by receiveLock; each one is the size of the next
    /// chunk in the buffer.
    /// </summary>
    private readonly Queue<int> pendingLengths;
    private readonly object receiveLock;
    /// <summary>
    /// Serialises session sends, window adjustments and the exit call so they never overlap.
    /// </summary>
    private readonly object sendLock;
    protected abstract bool HandlePacket(SshDataBuffer data);
    public PacketChannelHandler(string name)
    {
        this.name = name;
        lengthBuffer = new byte[4];
        receiveBuffer = new SshDataBuffer(new byte[0x20000]);
        receiveBuffer.Count = 0;
        receiveLock = new object();
        sendLock = new object();
        pendingLengths = new Queue<int>();
        pendingBuffers = new Queue<Tuple<ArraySegment<byte>, Action<Exception>>>();
    }
    private void CloseAll()
    {
        // OnChannelClosed runs on every call, including when EOF and close both arrive and the
        // session was already exited by the first.
        CloseSession(0);
        OnChannelClosed();
    }
    /// <summary>
    /// Runs at most once: closed is set under sendLock, so a second call, or a sender waiting on
    /// that lock, sees it closed. The client's end of the subsystem closes it with exit status 0
    /// (ssh's scp fails without one), a failure with none.
    /// </summary>
    private void CloseSession(int? exitStatus)
    {
        lock (sendLock)
        {
            if (!closed)
            {
                closed = true;
                try
                {
                    session.Exit(exitStatus);
                }
                catch (Exception ex)
                {
                    OnChannelError(ex);
                }
            }
        }
    }
    protected virtual void OnChannelStarted(IChannel session)
    {
    }
    /// <summary>
    /// Reading lengths and rearranging the buffer happen under receiveLock, but HandlePacket runs
    /// outside it, so new data can be queued while a chunk is being handled.
    /// </summary>
    private void ProcessReceived(object state)
    {
        try
        {
            while (true)
            {
                int length;
                lock (receiveLock)
                {
                    if (pendingLengths.Count == 0)
                    {
                        processing = false;
                        return;
                    }
                    length = pendingLengths.Dequeue();
                }
                // Count is set to Index plus the length, so HandlePacket sees exactly one chunk.
                // For example, Index 300 and length 50 give Count 350.
                receiveBuffer.Count = receiveBuffer.Index + length;
                bool handled = HandlePacket(receiveBuffer);
                // Index moves to the chunk's end whatever HandlePacket read, so consumed is the
                // offset where the next chunk begins.
                int consumed = receiveBuffer.Index = receiveBuffer.Count;
                if (!handled)
                {
                    // A false result stops processing and closes the session without an exit
                    // status.
                    break;
                }
                lock (receiveLock)
                {
                    byte[] array = receiveBuffer.GetBuffer();
                    // While more chunks are queued and less than 64 KB has been consumed, the loop
                    // keeps reading forward without moving any bytes.
                    if ((pendingLengths.Count > 0) && (consumed < 65536))
                    {
                        continue;
                    }
                    // Compaction: unconsumed bytes move to offset 0. For example, bufferedLength
                    // 70000 and consumed 66000 copy 4000 bytes, leaving bufferedLength 4000.
                    int remaining = bufferedLength - consumed;
                    if (remaining > 0)
                    {
                        Array.Copy(array, consumed, array, 0, remaining);
                        bufferedLength = remaining;
                    }
                    else
                    {
                        bufferedLength = 0;
                    }
                    receiveBuffer.Index = 0;
                    receiveBuffer.Count = 0;
                    lock (sendLock)
                    {
                        // Called after compaction so the peer is told about space that has just
                        // been freed.
                        session.AdjustWindow();
                    }
                }
            }
            CloseSession(null);
        }
        catch (Exception ex)
        {
            // The error is reported first, then processing is cleared so a later round can start,
            // then the session closes with no exit status.
            OnChannelError(ex);
            lock (receiveLock)
            {
                processing = false;
            }
            CloseSession(null);
        }
    }
    protected virtual void OnChannelError(Exception e)
    {
    }
    void IChannelHandler.SetTerminal(string terminalType, int width, int height)
    {
    }
    /// <summary>
    /// The hook runs before started is set, so IsStarted still returns false inside
    /// OnChannelStarted.
    /// </summary>
    void IChannelHandler.Start()
    {
        OnChannelStarted(session);
        started = true;
    }
    void IChannelHandler.OnEof()
    {
        CloseAll();
    }
    void IChannelHandler.OnClose()
    {
        CloseAll();
    }
    void IChannelHandler.Initialize(IChannel session, string encoding)
    {
        this.session = session;
    }
    protected virtual void OnChannelClosed()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool IsClosed()
    {
        return closed;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool IsStarted()
    {
        return started;
    }
    int IChannelHandler.WindowSize
    {
        get
        {
            // Free space in the 128 KB buffer; an empty buffer gives 131072, and 4000 buffered
            // bytes give 127072.
            return ( 0x20000 - bufferedLength);
        }
    }
    string IChannelHandler.Name
    {
        get
        {
            return name;
        }
    }
    /// <summary>
    /// Holds the state of one send in progress: the array, current offset, bytes left and the
    /// callback to report to.
    /// </summary>
    private sealed class Sender
    {
        public int remaining;
        public int written;
        public PacketChannelHandler owner;
        public byte[] buffer;
        public Action<Exception> callback;
        public ArraySegment<byte> segment;
        public bool done;
        public int offset;
        /// <summary>
        /// Retries session.Send until the buffer is written, sleeping 1 ms whenever a pass leaves
        /// bytes unsent. When the channel is closed, the current callback gets null and Run returns
        /// without taking queued buffers.
        /// </summary>
        public void Run()
        {
            Tuple<ArraySegment<byte>, Action<Exception>> nextBuffer = null;
            try
            {
                // Environment.TickCount wraps, but the unchecked int subtraction below still gives
                // the right elapsed time across the wrap.
                int startTime = Environment.TickCount;
                while (true)
                {
                    lock (owner.sendLock)
                    {
                        if (owner.closed)
                        {
                            done = true;
                        }
                        else
                        {
                            // Send may accept only part of the data; offset and remaining advance
                            // by what it reports. For example, 10000 bytes with 4096 written leave
                            // 5904 at offset 4096.
                            written = owner.session.Send(buffer, offset, remaining);
                            offset += written;
                            remaining -= written;
                            if (remaining == 0)
                            {
                                done = true;
                                // The next buffer is taken, or sending is cleared, under the same
                                // lock as the last send, so the queue and the flag change in one
                                // step.
                                if (owner.pendingBuffers.Count > 0)
                                {
                                    nextBuffer = owner.pendingBuffers.Dequeue();
                                }
                                else
                                {
                                    owner.sending = false;
                                }
                            }
                        }
                    }
                    if (done)
                    {
                        // The callback runs outside sendLock, so it can queue more data without
                        // waiting on this sender.
                        callback(null);
                        if (nextBuffer == null)
                        {
                            return;
                        }
                        done = false;
                        segment = nextBuffer.Item1;
                        callback = nextBuffer.Item2;
                        buffer = segment.Array;
                        offset = segment.Offset;
                        remaining = segment.Count;
                        nextBuffer = null;
                        startTime = Environment.TickCount;
                    }
                    else
                    {
                        // The 180000 ms limit is measured from the first attempt on the
                        // buffer currently being sent.
                        if ((Environment.TickCount - startTime) > 180000)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                }
                callback(new SendTimeoutException("Timed out while sending data."));
            }
            catch (Exception exception)
            {
                // Exceptions from Send or from a callback end the loop and are passed to the
                // current callback.
                callback(exception);
            }
        }
    }
}
