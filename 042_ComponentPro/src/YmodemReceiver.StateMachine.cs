/// <summary>
/// Receives a batch of files as a YMODEM-style state machine that the base Process advances one
/// step per call. Start sends the request byte. Header reads block 0 and either ends the batch on
/// an empty name or raises NewFile so the handler supplies a stream. Data writes numbered blocks to
/// that stream, acknowledging or rejecting each, until EOT closes the file and loops back to Start.
/// Handler events go through RaiseEvent, which drops the base lock, so the code checks
/// cancelRequested after events. ProcessCore returns 1 after one step, 0 when the budget ran out
/// with nothing received, and -1 when the reader reports a negative poll.
/// </summary>
internal class YmodemReceiver : FileReceiverBase {
    /// <summary>
    /// startAttempts is incremented before the check, so the 11th attempt throws; at most 10
    /// requests go out before the first file.
    /// </summary>
    private const int MaxAttempts = 10;
    private const byte Ack = 6;
    private const byte Nak = 21;
    private const byte Sub = 26;

    /// <summary>
    /// Set when block 0 arrives while the repeated EOT is awaited; the same packet then goes
    /// straight to the Header state without another read.
    /// </summary>
    private bool nextHeaderReceived;
    /// <summary>
    /// cancelCount and cancelState persist across ReadPacket calls for packet.CheckCancel; a count
    /// of 2 or more is treated as a remote cancel.
    /// </summary>
    private int cancelState;
    /// <summary>
    /// Bytes of the previous block that WriteData did not write. They are written as Sub filler
    /// only when another data block follows, so the filler of the last block never reaches the
    /// stream.
    /// </summary>
    private int paddingLength;
    private int fileCount;
    private long totalBytes;
    private System.Nullable<long> fileLength;
    private System.Nullable<System.DateTime> fileTime;
    private string fileName;
    /// <summary>
    /// True while the handler has deferred NewFile; the next Process call skips reading and raises
    /// NewFile again with the same packet.
    /// </summary>
    private bool newFilePending;
    /// <summary>
    /// A byte, so unchecked increments wrap from 255 to 0 on long files.
    /// </summary>
    private byte expectedNumber;
    /// <summary>
    /// Tracks the first EOT in non-streaming mode, where an EOT is accepted only after it has been
    /// sent twice.
    /// </summary>
    private bool eotReceived;
    private int startAttempts;
    private long fileBytes;
    private int cancelCount;
    
    protected readonly IFileTransferHandler handler;
    private readonly bool streaming;
    private readonly byte requestByte;
    /// <summary>
    /// Passed to packet.Read for the first header after a request, then cleared; it is set to 13
    /// after each completed file.
    /// </summary>
    private System.Nullable<byte> echoByte;

    public YmodemReceiver(IDataChannel channel, IDataReceiver reader, IFileTransferHandler handler, System.Action<ComponentPro.Diagnostics.TraceEventType, string> log, bool streaming, bool timeoutFromLastSend) : base(channel, reader, log, timeoutFromLastSend) {
        this.handler = handler;
        this.streaming = streaming;
        // The streaming flag picks which request byte is sent at every Start and after each header
        // ACK.
        if (streaming)
            requestByte = 71;
        else
            requestByte = 67;
        echoByte = requestByte;
    }

    private void Acknowledge(bool resetPacket)
    {
        // IsEot is read before Reset, because the streaming test below needs it afterwards.
        bool eot = packet.IsEot;
        if (resetPacket)
            packet.Reset();
        // In streaming mode only EOT packets get an ACK; headers and data blocks are accepted
        // silently.
        if (streaming && !eot)
            return;
        sender.SendByte(Ack);
    }

    private void Acknowledge()
    {
        Acknowledge(true);
    }

    private void WritePadding()
    {
        // A new buffer is allocated for every padded block.
        var padding = new byte[paddingLength];
        ArrayUtil.Fill(padding, 0, paddingLength, Sub);
        stream.Write(padding, 0, paddingLength);
    }

    private void Reject()
    {
        packet.Reset();
        sender.SendByte(Nak);
    }

    protected override void OnError(System.Exception error)
    {
        // The Failed event goes through RaiseEvent like any other, so the handler runs without the
        // base lock.
        RaiseEvent(CreateEventArgs(FileTransferEventType.Failed, null, FileTransferAction.Continue));
    }
    
    private void RaiseEvent(FileTransferEventArgs args)
    {
        var c = new EventInvoker();
        c.Args = args;
        c.Receiver = this;
        // The lock is released only while the handler runs and is held again when this returns or
        // throws.
        RunUnlocked(c.Invoke);
    }

    private FileTransferEventArgs CreateEventArgs(FileTransferEventType type, Packet header, FileTransferAction action)
    {
        // Snapshots the current file name, length, time and byte counters into the event.
        return new FileTransferEventArgs(type, header, fileName, fileLength, fileTime, action, fileBytes, totalBytes, fileCount);
    }

    protected override int ProcessCore(int remaining)
    {
        FileTransferEventArgs args;
        int wait;
        int received;
        int written;
        while (true) {
            switch (state) {
                case State.Start:
                    // The && short-circuits, so attempts are counted only before the first file;
                    // later restarts are unlimited.
                    if (fileCount == 0 && ((startAttempts = unchecked(startAttempts + 1)) > MaxAttempts))
                        throw new ComponentPro.Net.Terminal.TerminalException(ComponentPro.Net.Terminal.TerminalExceptionStatus.ProcessingError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Sender didn’t start to send the file after {0} attempts.", MaxAttempts));
                    sender.SendByte(requestByte);
                    state = State.Header;
                    continue;
                case State.Header:
                    if (!newFilePending) {
                        if (!packet.HasData) {
                            // Waits 2000 ms since the last send for the first header and 11000 ms
                            // between files, after which Start resends the request.
                            wait = fileCount == 0 ? 2000 : 11000;
                            received = WaitForData(ref remaining, ref wait);
                            if (received < 0)
                                return -1;
                            if (cancelRequested)
                                return 1; // Local cancel, return ASAP
                            if (received == 0) {
                                if (wait <= 0)
                                    state = State.Start;
                                // With the budget spent, the call returns 0 and the state stays as
                                // it is, so the next Process call resumes the wait.
                                if (remaining <= 0)
                                    return 0;
                                continue;
                            }
                        }
                        // A false result means the packet is incomplete, was rejected, or was a
                        // cancel; returning 1 lets the next call carry on.
                        if (!ReadPacket(echoByte, false))
                            return 1;
                        echoByte = null;
                        // After a file, EOT ends the session and is acknowledged; before any file
                        // it counts as a failed start and is rejected.
                        if (packet.IsEot) {
                            if (fileCount != 0) {
                                Acknowledge();
                                return 1;
                            }
                            if ((startAttempts = unchecked(startAttempts + 1)) > MaxAttempts)
                                throw new ComponentPro.Net.Terminal.TerminalException(ComponentPro.Net.Terminal.TerminalExceptionStatus.ProcessingError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Sender didn’t start to send the file after {0} attempts.", MaxAttempts));
                            Reject();
                            return 1;
                        }
                        if (packet.Number != 0) {
                            // An intact packet with the wrong number is fatal, while a corrupted
                            // one is rejected so the sender resends it.
                            if (!packet.IsCorrupted())
                                throw new ComponentPro.Net.Terminal.TerminalException(ComponentPro.Net.Terminal.TerminalExceptionStatus.ProcessingError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid packet number received (expected 0x00, received 0x{0:X2}).", packet.Number));
                            Reject();
                            return 1;
                        }
                        packet.ParseHeader(out fileName, out fileLength, out fileTime);
                        fileBytes = 0L;
                        paddingLength = 0;
                        // A header without a name ends the batch. Bytes past the packet are handed
                        // back to the reader so that later consumers see them.
                        if (fileName == null) {
                            Acknowledge();
                            int e = packet.PutBack(reader);
                            log(ComponentPro.Diagnostics.TraceEventType.Verbose, string.Format("Put back {0} bytes.", e));
                            state = State.Done;
                            RaiseEvent(CreateEventArgs(FileTransferEventType.Finished, null, FileTransferAction.Continue));
                            return 1;
                        }
                    }
                    // The deferred-resume path joins here without reading anything new.
                    if (cancelRequested)
                        return 1; // Local cancel, return ASAP
                    // The action defaults to Cancel, so the handler must set Continue to accept
                    // the file.
                    args = CreateEventArgs(FileTransferEventType.NewFile, packet, FileTransferAction.Cancel);
                    try {
                        RaiseEvent(args);
                        if (cancelRequested)
                            return 1; // Local cancel - possibly from the handler
                    } catch {
                        // The stream the handler may have assigned is kept so that Process can
                        // close it after CancelCore sets Done.
                        stream = args.Stream;
                        closeStream = args.CloseStream;
                        throw;
                    }
                    // When the NewFile event is deferred, nothing is acknowledged and the packet
                    // is not reset, so the next call raises the event again for the same header.
                    newFilePending = args.IsDeferred;
                    if (newFilePending)
                        return 1;
                    switch (args.Action) {
                        case FileTransferAction.Cancel:
                            cancelRequested = true; // Local cancel - can’t cancel handler transfer, but we can cancel our side
                            return 1;
                        case FileTransferAction.Continue:
                            stream = args.Stream;
                            closeStream = args.CloseStream;
                            // The header is acknowledged, then the request byte is sent again to
                            // ask for data, starting at block 1.
                            Acknowledge();
                            expectedNumber = 1;
                            sender.SendByte(requestByte);
                            state = State.Data;
                            return 1;
                        default:
                            throw new System.InvalidOperationException("Invalid action.");
                    }
                case State.Data:
                    if (!nextHeaderReceived) {
                        if (!packet.HasData) {
                            wait = 11000;
                            received = WaitForData(ref remaining, ref wait);
                            if (received < 0)
                                return -1;
                            if (cancelRequested)
                                return 1;
                            if (received == 0) {
                                // No block arrived within 11000 ms of the last send, so a NAK
                                // prompts the sender to resend.
                                if (wait <= 0)
                                    Reject();
                                if (remaining > 0)
                                    continue;
                                return 0;
                            }
                        }
                        // The streaming argument decides whether a bad packet is silently skipped
                        // or handed back for rejection; see ReadPacket.
                        if (!ReadPacket(null, streaming))
                            return 1;
                    }
                    if (nextHeaderReceived || packet.IsEot) {
                        if (!streaming) {
                            if (!eotReceived) {
                                // The first EOT is answered with NAK, the sender repeats it
                                eotReceived = true;
                                Reject();
                                return 1;
                            }
                            eotReceived = false;
                        }
                        // The stream is closed before FileTransferred is raised, so the handler
                        // sees a finished file.
                        CloseStream();
                        unchecked {
                            fileCount++;
                        }
                        // When block 0 has already arrived, the header is still in packet and no
                        // EOT is pending, so no ACK is sent here.
                        if (!nextHeaderReceived)
                            Acknowledge();
                        args = CreateEventArgs(FileTransferEventType.FileTransferred, null, FileTransferAction.Continue);
                        RaiseEvent(args);
                        switch (args.Action) {
                            case FileTransferAction.Cancel:
                                cancelRequested = true; // Local cancel
                                return 1;
                            case FileTransferAction.Continue:
                                if (cancelRequested)
                                    return 1; // Local cancel
                                if (!nextHeaderReceived) {
                                    // No header is waiting yet, so Start sends the request again
                                    // and the next header read uses 13 as its echo.
                                    echoByte = 13;
                                    state = State.Start;
                                    return 1;
                                }
                                nextHeaderReceived = false;
                                state = State.Header;
                                continue;
                            default:
                                throw new System.InvalidOperationException("Invalid action.");
                        }
                    }
                    if (packet.Number == expectedNumber) {
                        // The ACK goes out without a reset, because the block's data is still
                        // needed for the write below.
                        Acknowledge(false);
                        unchecked {
                            expectedNumber++;
                        }
                        if (paddingLength > 0) {
                            WritePadding();
                            fileBytes += paddingLength;
                            totalBytes += paddingLength;
                        }
                        written = packet.WriteData(stream, packet.Buffer, packet.DataLength);
                        fileBytes += written;
                        totalBytes += written;
                        // For example, with a DataLength of 1024 and 1000 bytes written, 24 bytes
                        // are held back and written as Sub only if another block arrives.
                        paddingLength = packet.DataLength - written;
                        packet.Reset();
                        args = CreateEventArgs(FileTransferEventType.DataBlock, null, FileTransferAction.Continue);
                        RaiseEvent(args);
                        switch (args.Action) {
                            case FileTransferAction.Cancel:
                                cancelRequested = true; // Local cancel
                                return 1;
                            case FileTransferAction.Continue:
                                return 1;
                            default:
                                throw new System.InvalidOperationException("Invalid action.");
                        }
                    }
                    // The sender repeated the previous block, as after a lost ACK, so it is
                    // acknowledged and dropped. With expectedNumber 1 this is a repeated header,
                    // and the request byte is sent again.
                    if (packet.Number == unchecked((byte)(expectedNumber - 1))) {
                        Acknowledge();
                        if (fileBytes == 0L)
                            sender.SendByte(requestByte);
                        return 1;
                    }
                    // Block 0 after the first EOT means the sender moved on to the next header
                    // instead of repeating EOT, so the file is treated as ended.
                    if (packet.Number == 0 && eotReceived) {
                        nextHeaderReceived = true;
                        continue;
                    }
                    if (!packet.IsCorrupted())
                        throw new ComponentPro.Net.Terminal.TerminalException(ComponentPro.Net.Terminal.TerminalExceptionStatus.ProcessingError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid packet number received (expected 0x{0:X2}, received 0x{1:X2}).", expectedNumber, packet.Number));
                    Reject();
                    return 1;
                case State.Done:
                    return 1;
                default:
                    throw new System.InvalidOperationException("Invalid state.");
            }
        } // while
    }

    /// <summary>
    /// The poll argument is the slice in milliseconds times 1000, with a slice of at most 100 ms.
    /// For example, 40 ms of budget left gives 40000. The method then recomputes both wait and
    /// remaining.
    /// </summary>
    private int WaitForData(ref int remaining, ref int wait)
    {
        int d;
        if (timeoutFromLastSend) {
            // c is the part of wait still left since the last send; when it or the budget is not
            // positive, the poll uses 1.
            var c = wait - (System.Environment.TickCount - sender.LastSendTime);
            if (remaining > 0 && c > 0)
                d = MathUtil.Min<int>(100, remaining, c) * 1000;
            else
                d = 1;
        } else {
            d = remaining > 0 ? System.Math.Min(100, remaining) * 1000 : 1;
        }
        int f = reader.Poll(d);
        // A negative poll result ends the transfer without raising an event.
        if (f < 0) {
            state = State.Done;
            return -1;
        }
        if (f == 0 && timeoutFromLastSend)
            wait = wait - (System.Environment.TickCount - sender.LastSendTime);
        else if (f == 0)
            wait = unchecked(wait - (System.Environment.TickCount - (unchecked(sender.LastSendTime - processStartTime) > 0 ? sender.LastSendTime : processStartTime)));
        // remaining is always recomputed from the call's start, whatever the poll returned.
        remaining = unchecked(processTimeout - (System.Environment.TickCount - processStartTime));
        return f;
    }

    private bool ReadPacket(System.Nullable<byte> echo, bool streaming)
    {
        bool failed;
        while (packet.Read(reader, echo, out failed)) {
            // Two or more cancel signals mark a remote cancel, and the unread bytes are returned
            // to the reader; fewer are simply discarded.
            if (failed && packet.CheckCancel(ref cancelCount, ref cancelState)) {
                if (cancelCount >= 2) {
                    remoteCancelled = true;
                    cancelRequested = true;
                    int e = packet.PutBack(reader);
                    log(ComponentPro.Diagnostics.TraceEventType.Verbose, string.Format("Put back {0} bytes.", e));
                }
                packet.Reset();
                return false; // Discard
            }
            // Any packet that is not a cancel resets the count, so the cancel signals must arrive
            // back to back.
            cancelCount = 0;
            if (!streaming) {
                if (!failed && packet.IsValid)
                    return true;
                // In non-streaming mode, a bad packet is dropped silently while more bytes are
                // waiting; only when none are left is it rejected with a NAK.
                if (packet.HasData || reader.Poll(1) > 0) {
                    packet.Reset();
                    continue;
                }
            }
            if (failed) {
                Reject();
                return false;
            }
            return true;
        }
        return false;
    }

    protected override void AbortTransfer()
    {
        // Nothing is sent when the sender has already cancelled.
        if (!remoteCancelled)
            sender.SendCancel();
    }

    protected override void OnCancelled()
    {
        RaiseEvent(CreateEventArgs(FileTransferEventType.Cancelled, null, FileTransferAction.Continue));
    }

    /// <summary>
    /// Carries the receiver and event arguments into a parameterless delegate for RunUnlocked.
    /// </summary>
    private sealed class EventInvoker {
        public YmodemReceiver Receiver;
        public FileTransferEventArgs Args;

        public void Invoke()
        {
            Receiver.handler.OnFileTransfer(Args);
        }
    }
}
