/*
 * Receives a batch of files over YMODEM as a state machine that the base class drives through
 * repeated ProcessCore calls. Each call returns 1 after progress, 0 when the time budget ran out
 * and -1 when polling the input failed. Start writes the request byte, Header reads block 0 and
 * asks the handler for an output stream, and Data acknowledges and writes numbered blocks until
 * the end-of-file handshake, after which the next header is awaited. Every step reports to the
 * handler through Raise, and a Cancel action there sets cancelRequested.
 */
using System;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

internal partial class YmodemReceiver : YmodemTransfer
{
    /// <summary>
    /// Set when a block numbered 0 arrives after the first end-of-file signal; the file is then
    /// finished and that block becomes the next header, with no second signal needed.
    /// </summary>
    private bool headerReceived;

    private int cancelMarker;

    /// <summary>
    /// Bytes of the last block that packet.WriteData held back; they are written later only if
    /// another block follows or the header's length covers them.
    /// </summary>
    private int pendingLength;

    private int fileCount;

    private long totalBytes;

    /// <summary>
    /// In non-streaming mode this marks that the first end-of-file signal was answered with a NAK;
    /// the second signal completes the file.
    /// </summary>
    private bool eotReceived;

    private long fileBytes;

    private string fileName;

    protected readonly ISeldaniaITransferReportReceiver handler;

    private readonly bool streaming;

    /// <summary>
    /// Counts request rounds before the first file; more than 10 aborts with a TerminalException.
    /// </summary>
    private int startAttempts;

    /// <summary>
    /// Consecutive cancel signals seen by packet.CheckCancel; two or more mean the sender
    /// cancelled.
    /// </summary>
    private int cancelCount;

    /// <summary>
    /// Number the next data block must carry; as a byte it wraps from 255 to 0.
    /// </summary>
    private byte expectedBlock;

    /// <summary>
    /// 71 in streaming mode, else 67; this byte is written to ask the sender for a header or for
    /// data.
    /// </summary>
    private readonly byte requestByte;

    /// <summary>
    /// Set when the handler asked to wait before deciding on a file; the Header state then raises
    /// the Requested report again without reading a new header.
    /// </summary>
    private bool waitingForExecution;

    private DateTime? lastWriteTime;

    private long? fileLength;

    /// <summary>
    /// Passed to the first packet read in the Header state and cleared after it. It starts as the
    /// request byte and becomes 13 after a file that ended without an early header.
    /// </summary>
    private byte? pendingByte;

    public YmodemReceiver(PutBackMode connectionType, IOutputChannel output, ITransferInput input, ISeldaniaITransferReportReceiver handler, Action<TraceEventType, string> trace, bool streaming, bool useResendTimer)
        : base(connectionType, output, input, trace, useResendTimer)
    {
        this.handler = handler;
        this.streaming = streaming;
        if (streaming)
            requestByte = 71;
        else
            requestByte = 67;
        pendingByte = requestByte;
    }

    private void SendAck()
    {
        SendAck(true);
    }

    /// <summary>
    /// Consumes the current packet unless reset is false, which the data path uses because the
    /// block is still written after the ACK. In streaming mode the ACK byte is written only when
    /// packet.FirstErm is set, so ordinary data blocks go unacknowledged.
    /// </summary>
    private void SendAck(bool reset)
    {
        if (reset)
            packet.Consume();
        if (streaming && !packet.FirstErm)
            return;
        writer.WriteControl(6);
    }

    /// <summary>
    /// The wait passed to Poll is Math.Min(100, remaining) times 1000, or 1 when nothing is left;
    /// for example, remaining 250 gives 100000. With the resend timer, the wait is also capped by
    /// what is left of resendTimeout since the last send. When no input came, resendTimeout is
    /// reduced by the time since the last send, or since processStarted if that is later, so the
    /// caller sees zero or less once a resend is due. Remaining is then recomputed from
    /// processTimeout and processStarted.
    /// </summary>
    private int WaitForData(ref int remaining, ref int resendTimeout)
    {
        int wait;
        if (useResendTimer)
        {
            int left = resendTimeout - (Environment.TickCount - writer.LastSend);
            wait = remaining > 0 && left > 0 ? MathUtil.Min(100, remaining, left) * 1000 : 1;
        }
        else
            wait = remaining <= 0 ? 1 : Math.Min(100, remaining) * 1000;
        int result = reader.Poll(wait);
        // A negative poll result ends the transfer, and callers pass the -1 up.
        if (result < 0)
        {
            state = TransferState.Finished;
            return -1;
        }
        if (result == 0 && useResendTimer)
            resendTimeout = resendTimeout - (Environment.TickCount - writer.LastSend);
        else if (result == 0)
            resendTimeout = resendTimeout - (Environment.TickCount - (writer.LastSend - processStarted > 0 ? writer.LastSend : processStarted));
        remaining = processTimeout - (Environment.TickCount - processStarted);
        return result;
    }

    /// <summary>
    /// The action given here is a default that the handler may change; callers read Action and
    /// other properties back after Raise.
    /// </summary>
    private FileReceiveReport CreateEvent(FileTransferState type, YmodemPacket source, FileReceiveAction action)
    {
        return new FileReceiveReport(type, source, fileName, fileLength, lastWriteTime, action, fileBytes, totalBytes, fileCount);
    }

    /// <summary>
    /// Drops the current packet and asks the sender to send it again.
    /// </summary>
    private void SendNak()
    {
        packet.Consume();
        writer.WriteControl(21);
    }

    protected override void OnCancelled()
    {
        Raise(CreateEvent(FileTransferState.Canceled, null, FileReceiveAction.Continue));
    }

    protected override void OnFailed(Exception error)
    {
        Raise(CreateEvent(FileTransferState.Failed, null, FileReceiveAction.Continue));
    }

    /// <summary>
    /// Reads packets until one is usable, and returns true with that packet left unconsumed. A
    /// failed packet that packet.CheckCancel sees as a cancel returns false; from two signals on,
    /// the transfer is marked as cancelled by the peer and the remaining input is skipped. Without
    /// streaming, a packet is discarded in favour of later data if it is too long or more input
    /// follows it, unless it arrived whole with packet.LastIdKOP set. Any other failed packet is
    /// NAKed.
    /// </summary>
    private bool ReadPacket(byte? first, bool streamingMode)
    {
        bool failed;
        while (packet.Receive(reader, first, out failed))
        {
            if (failed && packet.CheckCancel(ref cancelCount, ref cancelMarker))
            {
                if (cancelCount >= 2)
                {
                    cancelledByPeer = true;
                    cancelRequested = true;
                    int count = packet.SkipPackets(reader);
                    trace(TraceEventType.Transfer, string.Format("Put back {0} byte(s).", count));
                }
                packet.Consume();
                return false;
            }
            // Any packet that is not a cancel sequence resets the consecutive count.
            cancelCount = 0;
            if (!streamingMode)
            {
                if (!failed && packet.LastIdKOP)
                    return true;
                if (packet.ExceedLen || reader.Poll(1) > 0)
                {
                    packet.Consume();
                    continue;
                }
            }
            if (failed)
            {
                SendNak();
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The handler runs with the lock released, so other threads can call Process or Cancel while
    /// it runs.
    /// </summary>
    private void Raise(FileReceiveReport args)
    {
        InvokeUnlocked(delegate { handler.TransferReceived(args); });
    }

    protected override int ProcessCore(int remaining)
    {
        while (true)
        {
            switch (state)
            {
                case TransferState.Start:
                    // Only the requests for the first file are counted; later files follow on from
                    // the sender's previous batch step.
                    if (fileCount == 0)
                    {
                        startAttempts++;
                        if (startAttempts > 10)
                            throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Sender didn’t start to send the file after {0} attempts.", 10));
                    }
                    writer.WriteControl(requestByte);
                    state = TransferState.Header;
                    continue;
                case TransferState.Data:
                    if (!headerReceived)
                    {
                        if (!packet.ExceedLen)
                        {
                            // Once 11000 ms pass without input since the last send, WaitForData
                            // drives this to zero or below and the missing block is NAKed.
                            int resendTimeout = 11000;
                            int result = WaitForData(ref remaining, ref resendTimeout);
                            if (result < 0)
                                return -1;
                            if (cancelRequested)
                                return 1;
                            if (result == 0)
                            {
                                if (resendTimeout <= 0)
                                    SendNak();
                                if (remaining > 0)
                                    continue;
                                return 0;
                            }
                        }
                        // ReadPacket returns false when no usable packet is ready or it has
                        // already answered; in both cases this call ends.
                        if (!ReadPacket(null, streaming))
                            return 1;
                    }
                    // Reached for the end-of-file signal, or for a header block that took the
                    // place of the second signal.
                    if (headerReceived || packet.FirstErm)
                    {
                        if (!streaming)
                        {
                            // The first signal is NAKed so the sender repeats it; only the repeat
                            // completes the file.
                            if (!eotReceived)
                            {
                                eotReceived = true;
                                SendNak();
                                return 1;
                            }
                            eotReceived = false;
                        }
                        // SUB bytes the last block held back are the file's own where the header's length says so
                        if (fileLength.HasValue && pendingLength > 0 && fileBytes < fileLength.Value)
                        {
                            // Example: a length of 1000 with 990 bytes written and 30 held back
                            // gives Math.Min(30, 10) = 10 more bytes, so the file ends at exactly
                            // 1000.
                            pendingLength = (int)Math.Min(pendingLength, fileLength.Value - fileBytes);
                            WritePadding();
                            fileBytes += pendingLength;
                            totalBytes += pendingLength;
                        }
                        CloseStream();
                        ++fileCount;
                        // The second signal is acknowledged here; a header block that took its
                        // place is not, because it is handled as the next header.
                        if (!headerReceived)
                            SendAck();
                        FileReceiveReport transferred = CreateEvent(FileTransferState.Completed, null, FileReceiveAction.Continue);
                        Raise(transferred);
                        switch (transferred.Action)
                        {
                            case FileReceiveAction.Cancel:
                                cancelRequested = true;
                                return 1;
                            case FileReceiveAction.Continue:
                                if (cancelRequested)
                                    return 1;
                                // The block 0 already read goes straight into Header processing.
                                if (headerReceived)
                                {
                                    headerReceived = false;
                                    state = TransferState.Header;
                                    continue;
                                }
                                // Otherwise the next Start call writes the request byte again for
                                // the next header; fileCount is now nonzero, so no attempt is
                                // counted.
                                pendingByte = 13;
                                state = TransferState.Start;
                                return 1;
                            default:
                                throw new InvalidOperationException("Invalid action.");
                        }
                    }
                    if (packet.Id == expectedBlock)
                    {
                        // The ACK goes out without consuming the packet, because its data is still
                        // written below.
                        SendAck(false);
                        expectedBlock += 1;
                        // Another block arrived, so the bytes held back from the previous block
                        // belonged to the file and are written first.
                        if (pendingLength > 0)
                        {
                            WritePadding();
                            fileBytes += pendingLength;
                            totalBytes += pendingLength;
                        }
                        int written = packet.WriteData(stream, packet.LenType, packet.DataLength);
                        fileBytes += written;
                        totalBytes += written;
                        // Bytes of this block beyond what WriteData wrote are held back until the
                        // next block or the end of the file decides them.
                        pendingLength = packet.DataLength - written;
                        packet.Consume();
                        FileReceiveReport block = CreateEvent(FileTransferState.Receiving, null, FileReceiveAction.Continue);
                        Raise(block);
                        switch (block.Action)
                        {
                            case FileReceiveAction.Cancel:
                                cancelRequested = true;
                                return 1;
                            case FileReceiveAction.Continue:
                                return 1;
                        }
                        throw new InvalidOperationException("Invalid action.");
                    }
                    // A repeat of the previous block is acknowledged again but not written.
                    // Example: with expectedBlock 1, a resent header carries 0, which equals
                    // (byte)(1 - 1); since fileBytes is still 0, the request byte is also written
                    // again to restart the data.
                    if (packet.Id == (byte)(expectedBlock - 1))
                    {
                        SendAck();
                        if (fileBytes == 0)
                            writer.WriteControl(requestByte);
                        return 1;
                    }
                    // A header block after the first end-of-file signal ends the file without a
                    // second signal; the loop re-enters Data with headerReceived set.
                    if (packet.Id == 0 && eotReceived)
                    {
                        headerReceived = true;
                        continue;
                    }
                    // Any other block number is NAKed while packet.CanRetry allows it.
                    if (!packet.CanRetry())
                        throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet number received (expected 0x{0:X2}, received 0x{1:X2}).", expectedBlock, packet.Id));
                    SendNak();
                    return 1;
                case TransferState.Finished:
                    return 1;
                case TransferState.Header:
                    if (!waitingForExecution)
                    {
                        if (!packet.ExceedLen)
                        {
                            // 2000 ms before the first file and 11000 ms after it; when this runs
                            // out, the state goes back to Start so the request byte is written
                            // again.
                            int headerTimeout = fileCount == 0 ? 2000 : 11000;
                            int headerResult = WaitForData(ref remaining, ref headerTimeout);
                            if (headerResult < 0)
                                return -1;
                            if (cancelRequested)
                                return 1;
                            if (headerResult == 0)
                            {
                                if (headerTimeout <= 0)
                                    state = TransferState.Start;
                                if (remaining <= 0)
                                    return 0;
                                continue;
                            }
                        }
                        if (!ReadPacket(pendingByte, false))
                            return 1;
                        pendingByte = null;
                        // On a header read, packet.FirstErm is acknowledged after a file; before
                        // the first file it counts as a start attempt and is NAKed.
                        if (packet.FirstErm)
                        {
                            if (fileCount != 0)
                            {
                                SendAck();
                                return 1;
                            }
                            startAttempts++;
                            if (startAttempts > 10)
                                throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Sender didn’t start to send the file after {0} attempts.", 10));
                            SendNak();
                            return 1;
                        }
                        if (packet.Id != 0)
                        {
                            if (!packet.CanRetry())
                                throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Invalid packet number received (expected 0x00, received 0x{0:X2}).", packet.Id));
                            SendNak();
                            return 1;
                        }
                        // A header with no file name ends the batch: it is acknowledged, leftover
                        // input is skipped, and the handler gets the Ready report.
                        packet.ParseHeader(out fileName, out fileLength, out lastWriteTime);
                        fileBytes = 0;
                        pendingLength = 0;
                        if (fileName == null)
                        {
                            SendAck();
                            int count = packet.SkipPackets(reader);
                            trace(TraceEventType.Transfer, string.Format("Put back {0} byte(s).", count));
                            state = TransferState.Finished;
                            Raise(CreateEvent(FileTransferState.Ready, null, FileReceiveAction.Continue));
                            return 1;
                        }
                    }
                    if (cancelRequested)
                        return 1;
                    // The default Cancel means a handler that leaves Action unchanged refuses the
                    // file.
                    FileReceiveReport newFile = CreateEvent(FileTransferState.Requested, packet, FileReceiveAction.Cancel);
                    try
                    {
                        Raise(newFile);
                        if (cancelRequested)
                            return 1;
                    }
                    catch
                    {
                        // The stream is taken even when the handler throws, so Process can close
                        // it once the abort sets Finished.
                        stream = newFile.OutputStream;
                        ownsStream = newFile.StreamOwner;
                        throw;
                    }
                    // With WaitForExecution set, the call returns and the next Header call raises
                    // this report again for the same header, skipping the read.
                    waitingForExecution = newFile.WaitForExecution;
                    if (waitingForExecution)
                        return 1;
                    switch (newFile.Action)
                    {
                        case FileReceiveAction.Cancel:
                            cancelRequested = true;
                            return 1;
                        case FileReceiveAction.Continue:
                            stream = newFile.OutputStream;
                            ownsStream = newFile.StreamOwner;
                            // The header is acknowledged, then the request byte is written again
                            // to ask for data block 1.
                            SendAck();
                            expectedBlock = 1;
                            writer.WriteControl(requestByte);
                            state = TransferState.Data;
                            return 1;
                        default:
                            throw new InvalidOperationException("Invalid action.");
                    }
                default:
                    throw new InvalidOperationException("Invalid state.");
            }
        }
    }

    protected override void SendCancel()
    {
        // After a peer cancel nothing is written back.
        if (!cancelledByPeer)
            writer.Cancel();
    }
}
