/*
 * Implements SFTP and SCP protocol pieces: it parses an SFTP version reply and its extensions,
 * serializes SFTP write requests, and runs SCP uploads and downloads over a secure shell channel.
 * ScpInternal is the SCP engine. ReadToken and ScpReceive share one 2048-byte leftover buffer, so
 * bytes received past a line terminator are served before the channel is read again. An upload
 * sends a C line and waits for OK, streams the data, sends OK, then waits for OK again. A download
 * expects the caller to have already received the C line through ReceiveMessage; it then reads
 * exactly that many bytes, reads the closing OK and acknowledges it. ScpMessage builds and formats
 * the C, D, E and T protocol lines, and the small holder classes carry per-transfer and per-upload
 * state.
 */
using System;
using System.Resources;

using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.ComponentModel;

using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using System.Linq;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    /// <summary>
    /// Parses the server's version packet: a type byte, a 32-bit version, then name/value extension
    /// pairs until the interpreter has no bytes left.
    /// </summary>
    internal sealed class SshFxpVersion : SftpPacket
    {
        SftpServerBrand brand;
        readonly int version;
        /// <summary>
        /// If the server repeats an extension name, the first value is kept and later ones are
        /// ignored.
        /// </summary>
        readonly Dictionary<string, byte[]> extensions = new Dictionary<string, byte[]>();

        /// <summary>
        /// Throws InvalidOperationException when the first byte is not the Version command, before
        /// the version or any extensions are read.
        /// </summary>
        public SshFxpVersion(byte[] buffer, int start, int final, Encoding encoding)
            : base((byte)SftpCommand.Version)
        {
            SftpBufferInterpreter bi = new SftpBufferInterpreter(buffer, start, final, encoding);
            if ((SftpCommand)bi.ReadByte() != SftpCommand.Version)
                throw new InvalidOperationException("Invalid message.");

            this.version = (int)bi.ReadUInt32();

            // Each pass consumes one name string followed by one binary value.
            while (bi.Remaining > 0)
            {
                string key = bi.ReadString();
                byte[] value = bi.ReadBinary();
                if (!extensions.ContainsKey(key))
                    extensions.Add(key, value);
            }
        }

        /// <summary>
        /// Returns the stored array itself, or null when the server did not announce that
        /// extension.
        /// </summary>
        public byte[] GetExtension(string key)
        {
            byte[] value;
            if (!extensions.TryGetValue(key, out value))
                return null;

            return value;
        }

        /// <summary>
        /// Decodes the raw extension bytes with the caller's encoding; returns null when the
        /// extension is absent, so callers must not assume a string.
        /// </summary>
        public string GetString(string key, Encoding encoding)
        {
            byte[] value = GetExtension(key);
            if (value == null)
                return null;

            return encoding.GetString(value, 0, value.Length);
        }

        /// <summary>
        /// Returns a new array of the names in the dictionary's enumeration order; changing it does
        /// not affect the packet.
        /// </summary>
        public string[] GetExtensionNames()
        {
            string[] names = new string[extensions.Keys.Count];
            extensions.Keys.CopyTo(names, 0);
            return names;
        }

        /// <summary>
        /// For version 3 with one extension this yields "SSH_FXP_VERSION v3 - 1 extension)"; the
        /// plural "s" is added for every count except 1.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format(
                    "SSH_FXP_VERSION v{0} - {1} extension{2})",
                    version,
                    extensions.Count,
                    (extensions.Count != 1) ? "s" : "");
        }

        /// <summary>
        /// The constructor never sets this, so it stays at the enum default until a caller assigns
        /// it.
        /// </summary>
        public SftpServerBrand Brand
        {
            get { return brand; }
            set { brand = value; }
        }

        public int Version
        {
            get { return version; }
        }
    }

    /// <summary>
    /// Write request that keeps a reference to the caller's buffer rather than copying it, so that
    /// region must stay unchanged until Write has serialized it.
    /// </summary>
    internal sealed class SshFxpWrite : SftpPacket
    {
        readonly byte[] handle;
        readonly long offset;
        readonly byte[] buffer;
        readonly int start;
        readonly int length;

        readonly uint id;

        public SshFxpWrite(uint id, byte[] handle, long offset, byte[] buffer, int start, int length)
            : base((byte)SftpCommand.Write)
        {
            this.id = id;
            this.handle = handle;
            this.offset = offset;
            this.buffer = buffer;
            this.start = start;
            this.length = length;
        }

        /// <summary>
        /// For id 5 and length 1 the text ends in "1 byte"; the handle appears in hex.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "SSH_FXP_WRITE Id: {0}, Handle: 0x{1}, Offset: {2}, {3} byte{4}",
                this.id,
                BytesToHexString(this.handle),
                this.offset,
                this.length,
                (this.length != 1) ? "s" : "");
        }

        /// <summary>
        /// Wire order is type byte, request id, handle, 64-bit offset, then the slice of length
        /// bytes starting at start.
        /// </summary>
        public override void Write(ByteWriter writer)
        {
            SftpPacket.Write(writer, (byte)SftpCommand.Write);
            SftpPacket.Write(writer, id);
            SftpPacket.Write(writer, handle, false);
            SftpPacket.Write(writer, offset);
            SftpPacket.Write(writer, buffer, start, length, false);
        }
    }


    /// <summary>
    /// Per-transfer settings for a stream. PresetBufferLength starts at -1 until a caller sets it,
    /// and CancellationPending can be raised while the transfer runs.
    /// </summary>
    internal sealed class ScpFileItemSecureShellTransfer
    {
        public int PresetBufferLength;

        public readonly Stream Stream;
        public readonly bool Greedy;
        public bool CancellationPending;

        public ScpFileItemSecureShellTransfer(Stream stream, bool greedy)
        {
            this.Stream = stream;
            this.Greedy = greedy;
            this.PresetBufferLength = -1;
        }
    }

    /// <summary>
    /// Records the transfer together with its byte counters at construction; Exception and UploadId
    /// stay writable so they can be filled in later.
    /// </summary>
    internal sealed class ScpSendFileState
    {
        public Exception Exception;

        public readonly ScpFileItemSecureShellTransfer Transfer;
        public readonly long BytesSent;
        public readonly int Sent;

        public uint UploadId;

        public ScpSendFileState(ScpFileItemSecureShellTransfer transfer, long bytesSent, int sent)
        {
            Transfer = transfer;
            BytesSent = bytesSent;
            Sent = sent;
        }
    }

    /// <summary>
    /// SCP engine bound to one channel; all reads go through ReceiveMessage, ReadToken and
    /// ScpReceive so the leftover buffer stays consistent.
    /// </summary>
    internal sealed class ScpInternal
    {
        readonly SecureShellChannel sshSession;

        AsyncOperation asyncOperation;

        /// <summary>
        /// Bytes received from the channel but not yet consumed; bufferStart is the count of valid
        /// bytes, which always begin at index 0.
        /// </summary>
        readonly byte[] buffer;
        int bufferStart;

        readonly Scp scpClient;

        public ScpInternal(Scp scpClient, SecureShellChannel sshSession, AsyncOperation asyncOperation)
        {
            this.scpClient = scpClient;
            this.sshSession = sshSession;
            this.asyncOperation = asyncOperation;
            // Caps one protocol token at the buffer size; ReadToken fails with InvalidResponse if
            // a token and its terminator do not fit.
            buffer = new byte[2048];
        }

        public void Shutdown()
        {
            sshSession.Shutdown();
        }

        public void SendCommand(ScpMessage command)
        {
            SendCommand(command, false);
        }

        /// <summary>
        /// Precondition: msg is the CreateFile message already read, and its FileLength is copied
        /// into the progress item. Each pass raises progress, checks cancellation, then reads at
        /// most 16384 bytes into destStream. Returns the bytes written, which is less than
        /// FileLength only when cancelled.
        /// </summary>
        internal long DoReceiveFileState(
            AsyncOperation state,
            ref string localFilename,
            ScpMessage msg,
            Stream destStream,
            ProgressFileItem progressFile)
        {
            long length = 0;
            byte[] tempBuffer = new byte[16384];
            int chunkSize = 0;
            ((ScpFileInfo)progressFile.SourceFileInfo).length = msg.FileLength;

            while (true)
            {

                // Example: FileLength 40000 gives requests of 16384, 16384 and 7232 if each read
                // fills its request; shorter reads just add passes.
                long remaining = msg.FileLength - length;

                // Raised before each read and once more when remaining is 0, so listeners see the
                // final total; chunkSize is the previous read's size, 0 on the first pass.
                FileSystemProgressEventArgs.RaiseEvent(
                    new FileSystemProgressEventArgs(
                        state,
                        TransferState.Downloading,
                        length,
                        chunkSize,
                        progressFile));

                // Check for cancellation
                if (progressFile.CheckForCancellation())
                {
                    // Returns early without reading the rest of the data or the trailing OK, so
                    // the channel is left mid-transfer.
                    return length;
                }

                if (remaining == 0)
                    break;

                // Clamping to the temp buffer keeps the long-to-int cast in range; ScpReceive may
                // still return fewer bytes.
                chunkSize = (int)Math.Min(remaining, tempBuffer.Length);
                chunkSize = ScpReceive(tempBuffer, 0, chunkSize);

                // Zero means the channel ended before FileLength bytes arrived.
                if (chunkSize == 0)
                {
                    // Trace closing channel
                    scpClient.TraceInformation(
                        TraceEventType.Error,
                        ScpServiceTraceDataId.Info,
                        "Connection has been closed.");

                    throw new ScpException(
                        "The server has closed the connection.",
                        ScpExceptionStatus.ConnectionClosed);
                }

                scpClient.TraceInformation(
                    TraceEventType.Verbose,
                    ScpServiceTraceDataId.Received,
                    " {0} bytes",
                    chunkSize);

                // Copy the data to the parameter stream
                length += chunkSize;
                destStream.Write(tempBuffer, 0, chunkSize);
            }

            // After the exact byte count the server sends a status byte. ReceiveMessage already
            // throws for warnings and fatal errors, so this check catches any other message type.
            ScpMessage endMessage = ReceiveMessage();
            if (endMessage.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException(
                    "Unclassifiable SCP error.",
                    ScpExceptionStatus.ProtocolError);
            }

            // Acknowledge receipt
            SendCommand(new ScpMessage(ScpCommand.SetSuccess));

            // Reached only after all data and the closing OK exchange.
            return length;
        }

        /// <summary>
        /// Serves buffered leftovers first, and if any exist returns only those without touching
        /// the channel. Example: bufferStart 10, final 4 copies 4 bytes, leaves 6 and shifts them
        /// to the front.
        /// </summary>
        private int ScpReceive(byte[] buf, int start, int final)
        {
            // Check the cancellation mode
            scpClient.ExitIfAborting();

            // Check leftovers in the buffer whilst copying them to the parameter buffer
            int result = Math.Min(this.bufferStart, final);
            if (result > 0)
            {
                Array.Copy(this.buffer, 0, buf, start, result);
                this.bufferStart -= result;

                // Moves the unread tail to index 0 to keep the front-aligned invariant that
                // ReadToken relies on.
                Array.Copy(this.buffer, result, this.buffer, 0, this.bufferStart);

                return result;
            }

            // Only with an empty leftover buffer does data go straight from the channel into the
            // caller's buffer.
            return sshSession.Receive(buf, start, final);
        }

        internal ScpMessage ReceiveMessage()
        {
            return ReceiveMessage(false);
        }

        /// <summary>
        /// Reads a server response, returns null at the end of an open listing
        /// </summary>
        /// <returns>ScpMessage structure, may return null</returns>
        internal ScpMessage ReceiveMessage(bool endOfListingIsNull)
        {
            // Reads the single type byte through ScpReceive so leftovers from an earlier ReadToken
            // are consumed first.
            byte[] typecode = new byte[1];

            // Check if the channel has been closed on the other end
            if (ScpReceive(typecode, 0, 1) == 0)
            {
                scpClient.TraceInformation(
                    TraceEventType.Error,
                    ScpServiceTraceDataId.Info,
                    "Connection has been closed.");

                // With endOfListingIsNull a closed channel is reported as null after being traced,
                // rather than thrown.
                if (endOfListingIsNull)
                    return null;

                throw new ScpException(
                    "The server has closed the connection.",
                    ScpExceptionStatus.ConnectionClosed);
            }

            // Convert the response code
            ScpCommand command = (ScpCommand)typecode[0];

            // Check with the service
            scpClient.CheckState();

            // The type byte selects how many tokens follow and which terminators separate them.
            switch (command)
            {
                case ScpCommand.SetSuccess:
                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}",
                        ScpMessage.ScpCommandToString(command));

                    return new ScpMessage(command);

                case ScpCommand.SetWarning:
                case ScpCommand.SetFatalError:
                    // Both warning and fatal error read the text up to the newline and throw
                    // ProtocolError, so neither is ever returned to the caller.
                    string message = ReadToken('\n');

                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}{1}",
                        ScpMessage.ScpCommandToString(command),
                        message);

                    throw new ScpException(message, ScpExceptionStatus.ProtocolError);

                // For "C0644 1234 name\n" the type byte is already consumed, so the tokens are
                // "0644", then "1234", then the filename. Only newline ends the filename, so it
                // may contain spaces.
                case ScpCommand.CreateFile:
                case ScpCommand.CreateDirectory:
                    string protection = ReadToken(' ');
                    string lVal = ReadToken(' ');

                    long length;
                    if (!long.TryParse(lVal, out length))
                    {
                        throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
                    }

                    string filename = ReadToken('\n');

                    var result = new ScpMessage(command, protection, length, filename);

                    // Trace incoming message
                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}",
                        result.ToString());

                    return result;

                // Whatever follows E up to the newline is read and discarded.
                case ScpCommand.FinishDirectory:
                    this.ReadToken('\n');

                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}",
                        ScpMessage.ScpCommandToString(command));

                    return new ScpMessage(command);

                // Line format is "T<mtime> 0 <atime> 0\n"; the second and fourth fields are read
                // and dropped.
                case ScpCommand.SetTime:
                    string modifiedLTime = ReadToken(' ');
                    ReadToken(' ');
                    string accessLTime = ReadToken(' ');
                    ReadToken('\n');

                    long modifiedTime;
                    if (!long.TryParse(modifiedLTime, out modifiedTime))
                    {
                        throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
                    }

                    long accessTime;
                    if (!long.TryParse(accessLTime, out accessTime))
                    {
                        throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
                    }

                    var result2 = new ScpMessage(command, modifiedTime, accessTime);

                    // Trace incoming message
                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}",
                        result2.ToString());

                    return result2;

                // Any other byte is traced as a printable character or as hex, then rejected.
                default:
                    scpClient.TraceInformation(
                        TraceEventType.Information,
                        ScpServiceTraceDataId.Received,
                        "{0}",
                        ScpMessage.ScpCommandToString(command));

                    throw new InvalidOperationException("Invalid command.");
            }
        }

        /// <summary>
        /// Reads a series of bytes from the server's response up to a command terminator character.
        /// </summary>
        /// <param name="separator">Terminator character, such as a blank, comma or carriage return.</param>
        /// <returns>The string read up to the terminator.</returns>
        private string ReadToken(char separator)
        {
            // Look for the terminator in the leftovers first
            int i = 0;
            // Decodes the bytes before the separator with the client encoding. The separator is
            // consumed and dropped, and later bytes stay buffered.
            for (; i < this.bufferStart; i++)
            {
                if (this.buffer[i] != separator) continue;

                string result = scpClient.Encoding.GetString(this.buffer, 0, i);

                i++;
                this.bufferStart -= i;
                // Example: buffered "0644 12\n" (bufferStart 8) with separator ' ' at index 4
                // returns "0644", sets bufferStart to 3 and moves "12\n" to the front.
                Array.Copy(this.buffer, i, this.buffer, 0, this.bufferStart);

                return result;
            }

            // Appends channel data after the existing bytes. i keeps its position, so bytes
            // already scanned are not checked again.
            while (true)
            {
                int remaining = this.buffer.Length - this.bufferStart;

                // A full buffer with no separator is treated as an invalid response rather than
                // grown.
                if (remaining == 0)
                {
                    throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
                }

                // A read may go past the token, and the surplus stays buffered; this is why
                // ScpReceive drains leftovers first.
                int chars = this.sshSession.Receive(this.buffer, this.bufferStart, remaining);
                if (chars == 0)
                {
                    scpClient.TraceInformation(
                        TraceEventType.Error,
                        ScpServiceTraceDataId.Info,
                        "Connection has been closed.");

                    throw new ScpException(
                        "The server has closed the connection.",
                        ScpExceptionStatus.ConnectionClosed);
                }
                this.bufferStart += chars;

                for (; i < this.bufferStart; i++)
                {
                    if (this.buffer[i] != separator) continue;

                    string result = scpClient.Encoding.GetString(this.buffer, 0, i);

                    i++;
                    this.bufferStart -= i;
                    Array.Copy(this.buffer, i, this.buffer, 0, this.bufferStart);

                    return result;
                }
            }
        }

        // Sends bytes to the server.
        private void SendData(byte[] buffer, int start, int final)
        {
            this.sshSession.Send(buffer, start, final);
        }

        /// <summary>
        /// Sends a command to SCP server, or acknowledges a previous command from the server.
        /// </summary>
        /// <param name="command">The command to send.</param>
        public void SendCommand(ScpMessage command, bool allowPartialReply)
        {
            // Check with the service
            scpClient.ExitIfAborting();

            // Status codes go out as one raw byte with no newline; the other commands go out as a
            // text line.
            try
            {
                switch (command.Command)
                {
                    case ScpCommand.SetSuccess:
                    case ScpCommand.SetWarning:
                    case ScpCommand.SetFatalError:
                        SendData(new byte[] { (byte)command.Command }, 0, 1);
                        scpClient.TraceInformation(
                            TraceEventType.Information,
                            ScpServiceTraceDataId.Sent,
                            ScpMessage.ScpCommandToString(command.Command));
                        break; // from switch

                    case ScpCommand.CreateFile:
                    case ScpCommand.CreateDirectory:
                    case ScpCommand.FinishDirectory:
                    case ScpCommand.SetTime:
                        // GetBytes appends the newline terminator the peer reads lines by.
                        byte[] buf = command.GetBytes(scpClient.Encoding);
                        SendData(buf, 0, buf.Length);
                        scpClient.TraceInformation(
                            TraceEventType.Information,
                            ScpServiceTraceDataId.Sent,
                            command.ToString());
                        break; // from switch

                    // Commands outside the listed set cannot be sent and throw
                    // InvalidOperationException.
                    default:
                        throw new InvalidOperationException("Invalid command.");
                }
            }
            catch (SecureShellException)
            {
                // If the send failed because the channel closed but received data is still
                // waiting, the error is suppressed so a later ReceiveMessage can read that data;
                // otherwise it is rethrown.
                if (this.sshSession.State == SecureShellChannelState.Closed && this.sshSession.Available > 0)
                    return;

                throw;
            }
        }


        /// <summary>
        /// Sends the contents of the source stream to the server in sections.
        /// </summary>
        /// <returns>The total number of bytes sent.</returns>
        internal long DoSendFileState(
            AsyncOperation state,
            string remoteFilename,
            string localFilename,
            Stream sourceStream,
            ProgressFileItem progressFile)
        {
            // The file is always announced with mode "0644" and progressFile.Length as its size.
            // The sequence is C line, OK, data, OK, OK, and each step depends on the previous
            // reply.
            long length = 0;

            // Create a temporary buffer
            byte[] localBuffer = new byte[8192];

            // Start the transfer
            this.SendCommand(new ScpMessage(ScpCommand.CreateFile, "0644", progressFile.Length, remoteFilename));

            // The server must accept the C line before data is streamed; warnings and fatal errors
            // are thrown inside ReceiveMessage.
            ScpMessage startTransferMessage = this.ReceiveMessage();
            if (startTransferMessage.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException(
                    "Unclassifiable SCP error.",
                    ScpExceptionStatus.ProtocolError);
            }

            scpClient.TraceInformation(
                TraceEventType.Information,
                ScpServiceTraceDataId.Info,
                "Uploading {0} bytes.",
                progressFile.Length);

            int chunkSize = 0;
            while (true)
            {
                FileSystemProgressEventArgs.RaiseEvent(
                    new FileSystemProgressEventArgs(
                        state,
                        TransferState.Downloading,
                        length,
                        chunkSize,
                        progressFile));

                // Read data from the buffer
                chunkSize = localBuffer.Length;


                // A negative Length removes the cap so reading continues until the stream ends.
                // Example: Length 10000 reads 8192, then 1808, then reaches a chunk size of 0 and
                // stops.
                if (progressFile.Length >= 0)
                {
                    chunkSize = (int)Math.Min(
                        progressFile.Length - length,
                        chunkSize);
                }

                // Cancellation is checked only before an actual read. Returning here leaves the
                // server without the closing OK.
                if (chunkSize > 0)
                {
                    // Check for cancellation
                    if (progressFile.CheckForCancellation())
                    {
                        return length;
                    }

                    chunkSize = sourceStream.Read(localBuffer, 0, chunkSize);
                    if (chunkSize == 0)
                        break;
                }

                // Stops when the length cap has been reached with no read, as well as when the
                // stream is exhausted.
                if (chunkSize == 0)
                    break;

                // Send the chunk
                this.SendData(localBuffer, 0, chunkSize);

                scpClient.TraceInformation(
                    TraceEventType.Verbose,
                    ScpServiceTraceDataId.Sent,
                    " {0} bytes",
                    chunkSize);

                // Counts only bytes handed to the channel.
                length += chunkSize;
            }

            // Flag the end of the data sent
            this.SendCommand(new ScpMessage(ScpCommand.SetSuccess));

            // Verify acceptance
            ScpMessage endTransferMessage = this.ReceiveMessage();
            // A second OK from the server confirms it accepted the complete file.
            if (endTransferMessage.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException(
                    "Unclassifiable SCP error.",
                    ScpExceptionStatus.ProtocolError);
            }

            return length;
        }
    }

    /// <summary>
    /// Immutable SCP control message. Each constructor accepts only certain commands and throws
    /// ArgumentException for any other.
    /// </summary>
    internal sealed class ScpMessage
    {
        readonly long modifiedTime;
        readonly long accessTime;
        readonly string filename;
        readonly string message;
        readonly string protection;
        readonly long length;
        readonly ScpCommand command;

        /// <summary>
        /// Used for status acknowledgements and the E line, which carry no fields.
        /// </summary>
        public ScpMessage(ScpCommand command)
        {
            switch (command)
            {
                case ScpCommand.SetSuccess:
                case ScpCommand.FinishDirectory:
                    this.command = command;
                    break;
                default:
                    throw new ArgumentException("Expected value is ScpCommand.SetSuccess or ScpCommand.FinishDirectory", "command");
            }
        }

        /// <summary>
        /// The text is kept for callers, but ToString and GetBytes produce "X" for these commands.
        /// </summary>
        public ScpMessage(ScpCommand command, string message)
        {
            if (command != ScpCommand.SetWarning && command != ScpCommand.SetFatalError)
            {
                throw new ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            this.command = command;
            this.message = message;
        }

        /// <summary>
        /// Both times are seconds since the Unix epoch, matching what the T line carries.
        /// </summary>
        public ScpMessage(ScpCommand command, long modifiedTime, long accessTime)
        {
            if (command != ScpCommand.SetTime)
            {
                throw new ArgumentException("Expected value is ScpCommand.SetTime", "command");
            }

            this.command = command;
            this.modifiedTime = modifiedTime;
            this.accessTime = accessTime;
        }

        /// <summary>
        /// Length is written as given for CreateFile; for CreateDirectory, ToString always writes
        /// 0.
        /// </summary>
        public ScpMessage(ScpCommand command, string protection, long length, string filename)
        {
            if (command != ScpCommand.CreateFile && command != ScpCommand.CreateDirectory)
            {
                throw new ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");
            }

            if (protection == null)
            {
                throw new ArgumentNullException("mode");
            }

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            this.command = command;
            this.protection = protection;
            this.filename = filename;
            this.length = length;
        }

        /// <summary>
        /// Yields the ToString text plus a newline, encoded with the caller's encoding.
        /// </summary>
        public byte[] GetBytes(Encoding encoding)
        {
            string cmd = this.ToString() + "\n";
            return encoding.GetBytes(cmd);
        }

        /// <summary>
        /// Treats rawTime as UTC seconds after the Unix epoch, so 86400 gives exactly one day after
        /// it.
        /// </summary>
        private static DateTime Time2DateTime(long rawTime)
        {
            var utcTimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return utcTimeBase.AddSeconds(rawTime);
        }

        public override string ToString()
        {
            switch (command)
            {
                case ScpCommand.CreateFile:
                    // Example: protection "0644", length 1234 and filename "a.txt" give "C0644
                    // 1234 a.txt".
                    return "C" + protection + " " + length + " " + filename;

                case ScpCommand.CreateDirectory:
                    return "D" + protection + " 0 " + filename;

                case ScpCommand.FinishDirectory:
                    return "E";

                case ScpCommand.SetTime:
                    // The sub-second fields are always written as 0.
                    return "T" + modifiedTime + " 0 " + accessTime + " 0";
            }

            // Reached for SetSuccess, SetWarning and SetFatalError, which have no text form here.
            return "X";
        }

        /// <summary>
        /// SetSuccess prints "OK", bytes 33 to 126 print as their character, and any other byte
        /// prints as two hex digits in parentheses, such as "(01)".
        /// </summary>
        public static string ScpCommandToString(ScpCommand command)
        {
            if (command == ScpCommand.SetSuccess)
            {
                return "OK";
            }

            if ((byte)command > 32 && (byte)command < 127)
            {
                return ((char)(byte)command).ToString();
            }

            return string.Format("({0:X2})", (byte)command);
        }

        public ScpCommand Command
        {
            get { return command; }
        }

        public long FileLength
        {
            get { return length; }
        }

        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// Built from the access-time field.
        /// </summary>
        public DateTime LastModifiedTimeUtc
        {
            get { return Time2DateTime(accessTime); }
        }

        /// <summary>
        /// Built from the modified-time field.
        /// </summary>
        public DateTime LastWriteTimeUtc
        {
            get { return Time2DateTime(modifiedTime); }
        }

        public string Message
        {
            get { return message; }
        }

        public string Mode
        {
            get { return protection; }
        }
    }

    /// <summary>
    /// Pairs an outgoing request with its upload state; Response stays null until a caller assigns
    /// the reply.
    /// </summary>
    internal sealed class SftpInitBuffers
    {
        public readonly ScpSendFileState State;
        public readonly SftpPacket Request;
        public SftpPacket Response;
        public SftpInitBuffers(SftpPacket request, ScpSendFileState state)
        {
            Request = request;
            State = state;
        }
    }
}
