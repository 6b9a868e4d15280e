/*
 * Sends a batch of files over YMODEM as a state machine that ProcessCore runs under the base-class
 * lock. Start waits for the receiver's request byte and asks the handler for a file, then sends a
 * header or an end-of-batch block. Header waits for that block's ACK and DataRequest for the next
 * request byte, then Data and DataAck alternate block by block until the stream ends, when an
 * end-of-transmission packet is sent and acknowledged. The request byte also selects streaming
 * mode, in which data blocks are not waited on. Replies collect in a 1024-byte buffer that
 * ReadInput, ReadAck and ReadRequest share, and bytes 24 in it are counted to detect a cancel by
 * the receiver.
 */
using System;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

internal class YmodemSender : YmodemTransfer
{
    /// <summary>
    /// Set once the end-of-transmission packet for the current file is out, and cleared when it is
    /// acknowledged.
    /// </summary>
    private bool eotSent;

    /// <summary>
    /// Consecutive resends of one packet; reaching 10 aborts, and any accepted reply resets it.
    /// </summary>
    private int retryCount;

    /// <summary>
    /// Holds the receiver's replies, of which bufferLength bytes are valid; a length of 1 left by
    /// ReadAck carries a byte over to the next read.
    /// </summary>
    private readonly byte[] buffer;

    /// <summary>
    /// Next data block number; it is set to 1 after each header and wraps after 255.
    /// </summary>
    private byte blockNumber;

    /// <summary>
    /// Resends of the end-of-batch block; reaching 15 aborts.
    /// </summary>
    private int finishAttempts;

    private int fileCount;

    private long fileBytes;

    private bool endOfFile;

    private string fileName;

    protected readonly ISeldaniaITransferReportSender handler;

    private long? fileLength;

    private readonly bool largeBlocks;

    private int bufferLength;

    private int cancelCount;

    /// <summary>
    /// Set by ReadRequest from the last request byte received.
    /// </summary>
    private bool streaming;

    private long totalBytes;

    private DateTime? lastWriteTime;

    public YmodemSender(PutBackMode connectionType, IOutputChannel output, ITransferInput input, ISeldaniaITransferReportSender handler, Action<TraceEventType, string> trace, bool largeBlocks, bool useResendTimer)
        : base(connectionType, output, input, trace, useResendTimer)
    {
        this.handler = handler;
        this.largeBlocks = largeBlocks;
        buffer = new byte[1024];
    }

    /// <summary>
    /// Scans the last count bytes of the buffer for byte 24; two in a row mark a cancel by the
    /// peer. The count carries over between calls, so a pair split across two reads still counts,
    /// while any other byte resets it. Example: a read that ends in 24 followed by one that starts
    /// with 24 gives cancelCount 2.
    /// </summary>
    private void CheckCancel(int count)
    {
        for (int i = Math.Max(0, bufferLength - count); i < bufferLength; ++i)
        {
            if (buffer[i] == 24)
            {
                ++cancelCount;
                if (cancelCount >= 2)
                {
                    cancelledByPeer = true;
                    cancelRequested = true;
                    return;
                }
            }
            else
                cancelCount = 0;
        }
    }

    /// <summary>
    /// The handler may change Action and, for Requested, supply the stream and the file data that
    /// are read back afterwards.
    /// </summary>
    private FileRequestEventArgs CreateEvent(FileTransferState type, FileRequestAction action)
    {
        return new FileRequestEventArgs(type, fileName, fileLength, lastWriteTime, action, fileBytes, totalBytes, fileCount);
    }

    protected override void OnCancelled()
    {
        Raise(CreateEvent(FileTransferState.Canceled, FileRequestAction.Continue));
    }

    /// <summary>
    /// Works like the receiver's wait but with a fixed 9000 ms window after the last send. With the
    /// resend timer the wait is also capped by what is left of that window, and resend turns true
    /// once no input came and 9000 ms have passed. Without the timer resend stays false, so callers
    /// wait until the time runs out.
    /// </summary>
    private int WaitForInput(ref int remaining, out bool resend)
    {
        resend = false;
        int wait;
        if (useResendTimer)
        {
            int left = 9000 - (Environment.TickCount - writer.LastSend);
            wait = remaining > 0 && left > 0 ? MathUtil.Min(100, remaining, left) * 1000 : 1;
        }
        else
            wait = remaining <= 0 ? 1 : Math.Min(100, remaining) * 1000;
        int result = reader.Poll(wait);
        if (result < 0)
        {
            state = TransferState.Finished;
            return -1;
        }
        if (result == 0 && useResendTimer)
            resend = Environment.TickCount - writer.LastSend >= 9000;
        remaining = processTimeout - (Environment.TickCount - processStarted);
        return result;
    }

    protected override void OnFailed(Exception error)
    {
        Raise(CreateEvent(FileTransferState.Failed, FileRequestAction.Continue));
    }

    /// <summary>
    /// Returns 1 when the reply counts as an acknowledgement, 0 on timeout or with resend set for
    /// any other reply, and -1 on poll failure. In streaming mode, blocks before the
    /// end-of-transmission packet count as accepted without reading anything.
    /// </summary>
    private int ReadAck(ref int remaining, out bool resend, bool allowTrailing, bool lastHeader)
    {
        if (streaming && !eotSent)
        {
            resend = false;
            return 1;
        }
        int length = ReadInput(ref remaining, out resend);
        if (length <= 0)
            return length;
        // The reply is consumed here; only the trailing-ACK case below keeps a byte.
        bufferLength = 0;
        // For the end-of-batch block any of these first bytes is accepted, and the bytes after it
        // go back to the reader, on Telnet without leading 242 bytes. Example: on Telnet, [6, 242,
        // 242, 9] puts back only the 9.
        if (lastHeader &&
                (buffer[0] == 6 ||
                 buffer[0] == 1 ||
                 buffer[0] == 7 ||
                 buffer[0] == 255 ||
                  connectionType == PutBackMode.Telnet &&
                  buffer[0] == 242))
        {
            --length;
            int offset = 1;
            if (connectionType == PutBackMode.Telnet)
            {
                for (; length > 0 && offset < buffer.Length; ++offset, --length)
                    if (buffer[offset] != 242)
                        break;
            }
            if (length > 0)
                reader.PutBack(buffer, offset, length);
            return 1;
        }
        // Only the last byte is checked, so older bytes in the reply are ignored.
        if (buffer[length - 1] == 6)
            return 1;
        // With allowTrailing, an ACK followed by one byte also counts, and that byte stays as the
        // buffer's only content. Example: reply [6, 67] leaves buffer[0] = 67 and bufferLength 1,
        // so the next ReadRequest sees the request at once and selects non-streaming mode.
        if (allowTrailing && length >= 2 && buffer[length - 2] == 6)
        {
            buffer[0] = buffer[length - 1];
            bufferLength = 1;
            return 1;
        }
        resend = true;
        return 0;
    }

    private void Raise(FileRequestEventArgs args)
    {
        InvokeUnlocked(delegate { handler.OnFileSending(args); });
    }

    /// <summary>
    /// With an empty buffer, waits in WaitForInput until input arrives, time runs out or a resend
    /// is due, then reads up to 1024 bytes. With bytes kept from before, it polls without waiting
    /// and appends whatever is there, returning the kept length if nothing new came. Returns 0 on
    /// timeout, resend or peer cancel, -1 on poll failure, and otherwise the buffered length.
    /// </summary>
    private int ReadInput(ref int remaining, out bool resend)
    {
        if (bufferLength == 0)
        {
            int available;
            do
            {
                available = WaitForInput(ref remaining, out resend);
                if (available < 0)
                    return -1;
            } while (available == 0 && remaining > 0 && !resend);
            if (available == 0)
                return 0;
            bufferLength = reader.Read(buffer, 0, buffer.Length);
            CheckCancel(bufferLength);
        }
        else
        {
            resend = false;
            int available = reader.Poll(1);
            if (available < 0)
            {
                state = TransferState.Finished;
                return -1;
            }
            if (available == 0)
                return bufferLength;
            if (bufferLength < buffer.Length)
            {
                int read;
                if ((read = reader.Read(buffer, bufferLength, buffer.Length - bufferLength)) > 0)
                {
                    bufferLength += read;
                    CheckCancel(read);
                }
            }
        }
        if (cancelledByPeer)
            return 0;
        // While the buffer stays full and more input is waiting, the last two bytes move to the
        // front and the rest is refilled, so the newest bytes, which callers check at the end, are
        // kept. Example: a full buffer keeps bytes 1022 and 1023 at positions 0 and 1 and reads up
        // to 1022 more.
        while (bufferLength == buffer.Length)
        {
            int more = reader.Poll(1);
            if (more <= 0) break;
            System.Buffer.BlockCopy(buffer, buffer.Length - 2, buffer, 0, 2);
            int read = reader.Read(buffer, 2, buffer.Length - 2);
            if (read > 0)
            {
                bufferLength = 2 + read;
                CheckCancel(read);
                if (cancelledByPeer)
                    return 0;
            }
        }
        return bufferLength;
    }

    protected override int ProcessCore(int remaining)
    {
        while (true)
        {
            bool resend;
            switch (state)
            {
                case TransferState.Data:
                    // The current number goes into this block while the field moves on to the next
                    // one.
                    byte number = blockNumber;
                    blockNumber++;
                    int read = packet.BuildData(stream, number, largeBlocks, out endOfFile);
                    fileBytes += read;
                    totalBytes += read;
                    // A cancel while data remains closes the file and sends the
                    // end-of-transmission packet instead of this block.
                    if (cancelRequested && !endOfFile)
                    {
                        CloseStream();
                        endOfFile = true;
                        packet.BuildEndOfTransmission();
                        packet.Send(writer);
                        eotSent = true;
                        state = TransferState.DataAck;
                        return 1;
                    }
                    // The stream is closed as soon as its last data has been read, before the
                    // block goes out.
                    if (endOfFile)
                        CloseStream();
                    packet.Send(writer);
                    state = TransferState.DataAck;
                    FileRequestEventArgs block = CreateEvent(FileTransferState.Receiving, FileRequestAction.Continue);
                    Raise(block);
                    switch (block.Action)
                    {
                        case FileRequestAction.Continue:
                            return 1;
                        case FileRequestAction.Cancel:
                            cancelRequested = true;
                            return 1;
                        default:
                            throw new InvalidOperationException("Invalid action.");
                    }
                case TransferState.Start:
                    int request = ReadRequest(ref remaining, out resend);
                    if (request < 0)
                        return -1;
                    if (cancelledByPeer)
                        return 1;
                    if (request == 0)
                    {
                        if (remaining <= 0)
                            return 0;
                        // If a file has already been sent, the timeout resends the last packet
                        // built.
                        if (resend && fileCount > 0)
                            packet.Send(writer);
                        continue;
                    }
                    fileName = null;
                    fileLength = default(long?);
                    lastWriteTime = default(DateTime?);
                    fileBytes = 0;
                    FileRequestEventArgs newFile = null;
                    bool skip = true;
                    // After a cancel no Requested report is raised, and an end-of-batch block goes
                    // out instead.
                    if (!cancelRequested)
                    {
                        // The default Cancel means a handler that leaves Action unchanged ends the
                        // batch with cancelRequested set; Finish ends it without a cancel.
                        newFile = CreateEvent(FileTransferState.Requested, FileRequestAction.Cancel);
                        try
                        {
                            Raise(newFile);
                            if (cancelRequested)
                                return 1;
                        }
                        catch
                        {
                            // The stream is taken even when the handler throws, so Process can
                            // close it once the abort sets Finished.
                            stream = newFile.InputStream;
                            ownsStream = newFile.StreamOwner;
                            throw;
                        }
                        switch (newFile.Action)
                        {
                            case FileRequestAction.Cancel:
                                cancelRequested = true;
                                skip = true;
                                break;
                            case FileRequestAction.Continue:
                                skip = false;
                                break;
                            case FileRequestAction.Finish:
                                skip = true;
                                break;
                            default:
                                throw new InvalidOperationException("Invalid action.");
                        }
                    }
                    if (!skip && !cancelRequested)
                    {
                        stream = newFile.InputStream;
                        ownsStream = newFile.StreamOwner;
                        fileName = newFile.FileName;
                        fileLength = newFile.Length;
                        lastWriteTime = newFile.LastWriteTime;
                        packet.BuildHeader(fileName, fileLength, lastWriteTime);
                    }
                    else
                    {
                        stream = null;
                        fileName = null;
                        fileLength = default(long?);
                        lastWriteTime = default(DateTime?);
                        packet.BuildEndOfBatch();
                    }
                    // Data blocks after this header start at 1.
                    blockNumber = 1;
                    packet.Send(writer);
                    state = TransferState.Header;
                    continue;
                case TransferState.Finished:
                    return 1;
                case TransferState.DataRequest:
                    // After the header's ACK, the receiver must send a request byte again before
                    // data. On a resend the header goes out again and its ACK is awaited in
                    // Header.
                    int dataRequest = ReadRequest(ref remaining, out resend);
                    if (dataRequest < 0)
                        return -1;
                    if (cancelledByPeer)
                        return 1;
                    if (dataRequest != 0)
                    {
                        retryCount = 0;
                        state = TransferState.Data;
                        return 1;
                    }
                    if (remaining <= 0)
                        return 0;
                    if (!resend)
                        continue;
                    if (++retryCount >= 10)
                        throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Receiver didn’t ACKed the Ymodem packet for {0} consecutive attempts.", 10));
                    packet.Send(writer);
                    state = TransferState.Header;
                    continue;
                case TransferState.DataAck:
                    // Once the end-of-transmission packet is out, an ACK followed by one more byte
                    // is accepted, and that byte is kept for the next file's request.
                    int ack = ReadAck(ref remaining, out resend, eotSent, false);
                    if (ack < 0)
                        return -1;
                    if (cancelledByPeer)
                        return 1;
                    if (ack == 0)
                    {
                        if (remaining <= 0)
                            return 0;
                        if (!resend)
                            continue;
                        if (++retryCount >= 10)
                            throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Receiver didn’t ACKed the Ymodem packet for {0} consecutive attempts.", 10));
                        packet.Send(writer);
                        continue;
                    }
                    retryCount = 0;
                    if (!endOfFile)
                    {
                        state = TransferState.Data;
                        return 1;
                    }
                    // After the last data block is acknowledged, the end-of-transmission packet
                    // goes out, and its ACK arrives in a later call.
                    if (!eotSent)
                    {
                        packet.BuildEndOfTransmission();
                        packet.Send(writer);
                        eotSent = true;
                        return 1;
                    }
                    // The file is counted before the Completed report, so the report includes it.
                    ++fileCount;
                    eotSent = false;
                    state = TransferState.Start;
                    // After a cancel no report is raised, and the next Start sends the
                    // end-of-batch block.
                    if (cancelRequested)
                        return 1;
                    FileRequestEventArgs transferred = CreateEvent(FileTransferState.Completed, FileRequestAction.Continue);
                    Raise(transferred);
                    switch (transferred.Action)
                    {
                        case FileRequestAction.Continue:
                            return 1;
                        case FileRequestAction.Cancel:
                            cancelRequested = true;
                            return 1;
                        default:
                            throw new InvalidOperationException("Invalid action.");
                    }
                case TransferState.Header:
                    // lastHeader is true for the end-of-batch block, which needs no request after
                    // its ACK.
                    int headerAck = ReadAck(ref remaining, out resend, true, stream == null);
                    if (headerAck < 0)
                    {
                        // A poll failure after the end-of-batch block still finishes the batch and
                        // reports Ready.
                        if (stream == null)
                        {
                            state = TransferState.Finished;
                            if (!cancelRequested)
                                Raise(CreateEvent(FileTransferState.Ready, FileRequestAction.Finish));
                        }
                        return -1;
                    }
                    if (cancelledByPeer)
                        return 1;
                    if (headerAck != 0)
                    {
                        if (stream == null)
                        {
                            state = TransferState.Finished;
                            if (!cancelRequested)
                                Raise(CreateEvent(FileTransferState.Ready, FileRequestAction.Finish));
                        }
                        else
                            state = TransferState.DataRequest;
                        return 1;
                    }
                    if (remaining <= 0)
                        return 0;
                    if (resend)
                    {
                        // Only end-of-batch resends are counted here, up to 15.
                        if (stream == null && ++finishAttempts >= 15)
                            throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format("Receiver didn’t finish the Ymodem transfer after {0} attempts.", 15));
                        packet.Send(writer);
                    }
                    continue;
                default:
                    throw new InvalidOperationException("Invalid state.");
            }
        }
    }

    /// <summary>
    /// Drives ProcessCore in 1000 ms slices with cancelRequested set, so the current file ends with
    /// an end-of-transmission packet and the batch with an end-of-batch block. If calls keep
    /// returning 0 and nothing has progressed for more than 5500 ms, the cancel sequence is written
    /// instead. The loop stops once the state is Finished or the peer has cancelled.
    /// </summary>
    protected override void SendCancel()
    {
        int lastActivity = Environment.TickCount;
        while (!cancelledByPeer)
        {
            if (state == TransferState.Finished)
                return;
            processStarted = Environment.TickCount;
            processTimeout = 1000;
            if (ProcessCore(processTimeout) == 0)
            {
                if (Environment.TickCount - lastActivity > 5500)
                {
                    writer.Cancel();
                    return;
                }
            }
            else
                lastActivity = Environment.TickCount;
        }
    }

    /// <summary>
    /// Only the last reply byte decides: 67 selects non-streaming mode, 71 selects streaming, and
    /// any other byte asks for a resend. The buffer is emptied in all of these cases.
    /// </summary>
    private int ReadRequest(ref int remaining, out bool resend)
    {
        int length = ReadInput(ref remaining, out resend);
        if (length <= 0)
            return length;
        bufferLength = 0;
        byte last = buffer[length - 1];
        if (last == 67)
        {
            streaming = false;
            return 1;
        }
        if (last == 71)
        {
            streaming = true;
            return 1;
        }
        resend = true;
        return 0;
    }
}
