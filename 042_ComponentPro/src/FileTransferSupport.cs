using System;
using System.IO;
using System.Text;
using ComponentPro;
using ComponentPro.Net.Terminal;

// Written from the callers of 042's YMODEM generation that FileTransfers, FileSender and FileReceiver create
// (YmodemTransfer, YmodemSender, YmodemReceiver, YmodemPacket, FileRequestEventArgs, FileReceiveReport, EnumText):
// the terminal's data receiver as they use it (IOutputChannel output, declared in TerminalScreenInternals.cs; ITransferInput input, ITransferChannel channel, ITransferReporter reporter), the shell object
// that guards it (ITransferShell), the writer of control bytes and packets (TransferWriter), the answers of the handlers (FileRequestAction, FileReceiveAction),
// the protocol (TransferProtocol), the padding the receiver writes and the packet's buffer and data blocks.

/// <summary>The terminal's input: raw bytes from the remote side, with bytes read too far put back.</summary>
internal interface ITransferInput
{
    /// <summary>Bytes put back and not read yet.</summary>
    int Available { get; }

    /// <summary>Positive when data can be read, 0 when none came within the microseconds, negative when closed.</summary>
    int Poll(int microSeconds);

    /// <summary>Reads the bytes received (put back ones first).</summary>
    int Read(byte[] buffer, int offset, int count);

    /// <summary>Puts bytes back to be read again (by the terminal once the transfer ends).</summary>
    void PutBack(byte[] buffer, int offset, int count);
}

/// <summary>The channel under a transfer; IsClosed set while a sender runs makes a Telnet channel send CR as CR NUL.</summary>
internal interface ITransferChannel
{
    bool IsClosed { get; set; }

    PutBackMode SeldaniaTerminalPutBackMode { get; }
}

/// <summary>The channel as a transfer reports to it.</summary>
internal interface ITransferReporter
{
    bool ForceTelnetSendEscapeCr { get; set; }

    PutBackMode SeldaniaTerminalPutBackMode { get; }
}

/// <summary>The terminal's shell object (ITerminal.ShellObject): checks that it can send, and holds its data for a transfer.</summary>
internal interface ITransferShell
{
    void EnsureCanSend();

    IDisposable AcquireDataLock(bool checkConnection = true);
}

/// <summary>The transfer protocols (EnumText names them).</summary>
internal enum TransferProtocol
{
    Ymodem,
}

/// <summary>A sender's handler answer to a request (FileRequestEventArgs): Continue sends the file given with Next, Finish sends none, which ends the batch.</summary>
internal enum FileRequestAction
{
    Cancel,
    Continue,
    Finish,
}

/// <summary>A receiver's handler answer (FileReceiveReport): Cancel is the default of a new file; Continue takes the file into the accepted stream, or goes on.</summary>
internal enum FileReceiveAction
{
    Cancel,
    Continue,
}

/// <summary>Writes packets and control bytes to the output and keeps the time of the last send (the resend timers count from it).</summary>
internal class TransferWriter
{
    private const byte Can = 24;
    private const byte Backspace = 8;
    private readonly IOutputChannel output;
    private int lastSend;

    public TransferWriter(IOutputChannel output)
    {
        this.output = output;
        lastSend = Environment.TickCount;
    }

    public int LastSend
    {
        get { return lastSend; }
    }

    public void Write(byte[] data, int offset, int count)
    {
        output.Send(data, offset, count);
        lastSend = Environment.TickCount;
    }

    /// <summary>Sends one control byte (ACK, NAK, or the request 'C'/'G').</summary>
    public void WriteControl(byte value)
    {
        Write(new byte[] { value }, 0, 1);
    }

    /// <summary>Cancels the transfer: a run of CAN bytes, then as many backspaces to erase them on a terminal (YmodemPacket.CheckCancel drops those).</summary>
    public void Cancel()
    {
        byte[] cancel = new byte[16];
        for (int i = 0; i < cancel.Length; i++)
            cancel[i] = i < 8 ? Can : Backspace;
        Write(cancel, 0, cancel.Length);
    }
}

internal partial class YmodemReceiver
{
    /// <summary>Writes the padding (SUB) the previous block held back, now that another block shows it was data.</summary>
    private void WritePadding()
    {
        byte[] padding = new byte[pendingLength];
        for (int i = 0; i < padding.Length; i++)
            padding[i] = 26;
        stream.Write(padding, 0, padding.Length);
    }
}

namespace ComponentPro.Net.Terminal
{
    internal partial class YmodemPacket
    {
        private const byte Stx = 2;
        private const byte Sub = 26;
        private readonly Crc16Calculator crc = new Crc16Calculator();

        static YmodemPacket()
        {
            FileNameEncoding = Encoding.UTF8;
            UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>Room for a 1024-byte block (with its 5 framing bytes) and the bytes received past it.</summary>
        public YmodemPacket()
        {
            buffer = new byte[2048];
            DataLength = -1;
            Id = -1;
        }

        /// <summary>
        /// Builds the next data block from the stream: 128 bytes (SOH), or 1024 (STX) with large blocks, padded with
        /// SUB; a last piece that fits in 128 bytes goes in a short block. endOfFile tells that the stream has no more.
        /// Returns the number of file bytes in the block.
        /// </summary>
        public int BuildData(Stream stream, byte number, bool largeBlocks, out bool endOfFile)
        {
            int size = largeBlocks ? 1024 : 128;
            int read = 0;
            int count;
            while (read < size && (count = stream.Read(buffer, 3 + read, size - read)) > 0)
                read += count;
            endOfFile = read < size || stream.CanSeek && stream.Position >= stream.Length;
            if (largeBlocks && endOfFile && read <= 128)
                size = 128;
            for (int i = 3 + read; i < 3 + size; i++)
                buffer[i] = Sub;
            DataLength = size;
            Id = number;
            length = size + 5;
            buffer[0] = size == 128 ? (byte)1 : Stx;
            buffer[1] = number;
            buffer[2] = (byte)(255 - number);
            crc.Reset();
            crc.Update(buffer, 3, size);
            buffer[size + 3] = (byte)(crc.Value >> 8);
            buffer[size + 4] = (byte)(crc.Value & 255);
            return read;
        }
    }
}
