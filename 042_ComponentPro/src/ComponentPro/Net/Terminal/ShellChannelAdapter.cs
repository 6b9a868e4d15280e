/*
 * Wraps a ShellChannel so terminal code can poll, read characters or raw bytes, push bytes back
 * and send text, while the channel can be bound, replaced or dropped at any time. Reads and
 * channel changes lock syncRoot; sends, keep-alives, breaks and resizes lock sendBuffer instead,
 * so they never wait for syncRoot. Received text collects in textBuffer, with textPosition marking
 * the next unread character. Pushed-back bytes wait in putBackBuffer and are flagged by
 * hasPutBackData. Bind and Unbind clear these buffers, and Unbind also saves the exit code of a
 * remote-execute channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ComponentPro.Net.Terminal;
using System.IO;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Represents an adapter channel for shell.
    /// </summary>
    internal partial class ShellChannelAdapter : c_h, c_i, c_j, c_k
    {
        /// <summary>
        /// Holds bytes returned through c_29a694b6, up to 32768 bytes in total; putBackLength
        /// counts how many are in use.
        /// </summary>
        private readonly byte[] putBackBuffer = new byte[4096 * 8];
        private int putBackLength;
        private readonly char[] charBuffer = new char[256];
        private ShellChannel channel;
        private System.Text.Decoder decoder;
        private System.Text.Encoding encoding;
        private System.Nullable<int> exitCode;
        /// <summary>
        /// Set by c_29a694b6; once it is set, c_47a4a80e and c_i.IsConnected call c_210d955d on
        /// textBuffer before they check for unread text.
        /// </summary>
        private bool hasPutBackData;
        private c_bx channelOptions;
        private readonly StringBuilder textBuffer = new StringBuilder();
        /// <summary>
        /// Index of the next unread character in textBuffer; the unread count is textBuffer.Length
        /// minus textPosition.
        /// </summary>
        private int textPosition;
        /// <summary>
        /// Besides holding Pick-mode output in Send, this stream is the lock for every outgoing
        /// call, so sends, keep-alives, breaks and resize requests never overlap.
        /// </summary>
        private readonly MemoryStream sendBuffer = new MemoryStream(4);
        private readonly object syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellChannelAdapter"/> class.
        /// </summary>
        public ShellChannelAdapter()
        {
            ((c_i)this).c_32283498();
        }

        /// <summary>
        /// Unbinds from the channel.
        /// </summary>
        public void Unbind()
        {
            lock (this.syncRoot)
            {
                if ((this.channel != null))
                {
                    // The channel is closed before its ExitCode is read, and it is read before the
                    // reference is dropped; after that, unread text and pushed-back bytes are
                    // discarded.
                    this.channel.Close();
                    if ((this.channel.Options & ShellChannelOptions.RemoteExecute) != 0)
                    {
                        this.exitCode = new Nullable<int>(this.channel.ExitCode);
                    }

                    this.putBackLength = 0;
                    this.textBuffer.Length = 0;
                    this.textPosition = 0;
                    this.channel = null;
                }
            }
        }

        /// <summary>
        /// Dispose of this instance.
        /// </summary>
        public void Dispose()
        {
            lock (this.syncRoot)
            {
                if (channel != null)
                {
                    // Unlike Unbind, this disposes the channel instead of closing it and saves no
                    // exit code; a second call, or a call after Unbind, does nothing because the
                    // channel is already null.
                    channel.Dispose();
                    putBackLength = 0;
                    textBuffer.Length = 0;
                    textPosition = 0;
                    channel = null;
                }
            }
        }

        /// <exclude/>
        public int GetExitCode(int defaultValue)
        {
            // Returns the code Unbind saved for a remote-execute channel; after Bind, or for other
            // channels, it returns defaultValue, so GetExitCode(-1) gives -1 while a channel is
            // still bound.
            if (exitCode.HasValue)
            {
                return exitCode.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Keeps the remote side alive.
        /// </summary>
        public void KeepAlive()
        {
            // The field is copied to a local so that a concurrent Unbind cannot set it to null
            // between the check and the call.
            var innerchnl = channel;
            if (innerchnl != null)
            {
                lock (sendBuffer)
                {
                    innerchnl.KeepAlive();
                }
            }
        }

        /// <summary>
        /// Polls the terminal data.
        /// </summary>
        /// <param name="microSeconds">Timeout in microseconds.</param>
        public int Poll(int microSeconds)
        {
            // Maps the channel's result to 1 for data, 0 for no data within the timeout, and -1
            // when no channel is bound. Any other result unbinds and also returns -1; calling
            // Unbind inside this lock works because Monitor locks are reentrant.
            lock (syncRoot)
            {
                if (channel == null)
                {
                    return -1;
                }
                switch (channel.Poll(microSeconds))
                {
                    case PollResult.NoData:
                        return 0;
                    case PollResult.DataAvailable:
                        return 1;
                    default:
                        Unbind();
                        return -1;
                }
            }
        }

        int c_i.c_47a4a80e(int microSeconds)
        {
            lock (syncRoot)
            {

                // Pending pushed-back bytes are handled first. Unread text then answers 1 at once
                // without touching the channel, and only otherwise does the call wait up to
                // microSeconds in Poll.
                if (hasPutBackData)
                {
                    c_210d955d(this.textBuffer);
                }
                if (textBuffer.Length > this.textPosition)
                {
                    return 1;
                }
                return this.Poll(microSeconds);
            }
        }



        void c_i.c_29a694b6(byte[] buffer, int offset, int count)
        {
            lock (syncRoot)
            {
                // Available counts unread characters plus one while putBackLength is nonzero.
                // Pushing back therefore throws whenever text is unread, and also on a second
                // put-back while earlier bytes are still held.
                if (((c_i)this).Available > 0)
                {
                    throw new InvalidOperationException("PutBack method called in invalid state of the channel.");
                }
                // With no channel bound the bytes are dropped without error.
                if (channel != null)
                {
                    // Keeps the total within 32768 bytes; with 32000 bytes held, pushing 1000 more
                    // throws and leaves the existing bytes untouched.
                    if (putBackLength + count > putBackBuffer.Length)
                    {
                        throw new InvalidOperationException("Not enough space in buffer.");
                    }
                    Array.Copy(buffer, offset, putBackBuffer, putBackLength, count);
                    putBackLength += count;
                    hasPutBackData = true;
                }
            }
        }

        bool c_i.c_a7c6a539(out char ch, out int remaining)
        {
            lock (syncRoot)
            {
                // When every character has been read, the buffer is reset and c_210d955d is called
                // on it; a zero result makes the method return false with ch set to '\0'.
                int num = this.textBuffer.Length - this.textPosition;
                if (num == 0)
                {
                    this.textPosition = 0;
                    this.textBuffer.Length = 0;
                    if (this.c_210d955d(this.textBuffer) == 0)
                    {
                        ch = '\0';
                        remaining = 0;
                        return false;
                    }
                }
                else if (num < 32
                    && this.channel.Poll(0) == ComponentPro.Net.Terminal.PollResult.DataAvailable)
                {
                    // With fewer than 32 unread characters and more data waiting, the consumed
                    // prefix is removed before more text is appended; 10 unread characters at
                    // position 200 move to positions 0 to 9.
                    textBuffer.Remove(0, textPosition);
                    this.textPosition = 0;
                    c_210d955d(textBuffer);
                }
                // remaining tells the caller how many characters can still be read without another
                // refill; it is 0 after the last one.
                ch = this.textBuffer[this.textPosition++];
                remaining = this.textBuffer.Length - this.textPosition;
                return true;
            }
        }

        int c_i.c_210d955d(byte[] buffer, int offset, int count)
        {
            lock (syncRoot)
            {
                // Raw byte reads are refused while Available is above zero, that is, while unread
                // text or pushed-back bytes exist.
                if (((c_i)this).Available > 0)
                {
                    throw new InvalidOperationException("Receive method called in invalid state of the channel.");
                }
                if (channel == null)
                {
                    return 0;
                }
                else
                {
                    // A zero-byte read is treated as the end of the channel and unbinds it, so
                    // later calls return 0 without reaching the channel.
                    int received = channel.Receive(buffer, offset, count);
                    if (received == 0)
                        Unbind();
                    return received;
                }
            }
        }

        void c_h.c_31c59141(string data)
        {
            // Null and empty strings are ignored here, whereas the public Send throws on null.
            if (data == null || data.Length == 0)
            {
                return;
            }
            Send(data);
        }

        void c_h.c_31c59141(byte[] data, int offset, int dataLength)
        {
            // Zero-length sends are skipped; a null array with a nonzero length reaches Send and
            // throws ArgumentNullException.
            if (dataLength == 0)
            {
                return;
            }
            Send(data, offset, dataLength);
        }

        /// <summary>
        /// Sends the specified data to remote side.
        /// </summary>
        /// <param name="data">The string to send.</param>
        public void Send(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var innerchnl = this.channel;
            if (innerchnl == null)
            {
                return;
            }
            lock (sendBuffer)
            {
                // channelOptions.k picks the path. In Pick mode characters are handled one at a
                // time; otherwise the whole string is encoded in one call with channelOptions.i.
                switch (channelOptions.k)
                {
                    case TerminalKeysMode.Pick:
                        {
                            // The stream is reused across calls, so it is emptied first; GetBuffer
                            // then hands over its array without copying, limited to Length bytes.
                            sendBuffer.SetLength(0);
                            byte[] buffer = new byte[4];
                            for (int i = 0; i < data.Length; i++)
                            {
                                char ch = data[i];
                                // Characters from 57344 to 57599 (0xE000 to 0xE0FF) are sent as
                                // their low byte without encoding, so 57371 becomes byte 27; every
                                // other character is encoded on its own into the 4-byte buffer.
                                if ((ch >= 57344) && (ch <= 57599))
                                {
                                    sendBuffer.WriteByte((byte)(ch & 0xff));
                                }
                                else
                                {
                                    int count = this.channelOptions.i.GetBytes(data, i, 1, buffer, 0);
                                    sendBuffer.Write(buffer, 0, count);
                                }
                            }
                            innerchnl.Send(sendBuffer.GetBuffer(), 0, (int)sendBuffer.Length);
                        }
                        break;
                    default:
                        {
                            byte[] bytes = this.channelOptions.i.GetBytes(data);
                            innerchnl.Send(bytes, 0, bytes.Length);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the specified data to remote side.
        /// </summary>
        /// <param name="data">The data to send.</param>
        public void Send(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var innerchnl = this.channel;
            if (innerchnl == null)
            {
                return;
            }
            lock (sendBuffer)
            {
                innerchnl.Send(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Sends the specified data to remote side.
        /// </summary>
        /// <param name="data">The data to send.</param>
        /// <param name="offset">The start offset of data.</param>
        /// <param name="dataLength">The number of bytes to send.</param>
        public void Send(byte[] data, int offset, int dataLength)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var innerchnl = this.channel;
            if (innerchnl == null)
            {
                return;
            }
            lock (sendBuffer)
            {
                innerchnl.Send(data, offset, dataLength);
            }
        }

        /// <summary>
        /// Send a BREAK request to the remote sshd server.
        /// </summary>
        /// <param name="duration">The duration in milliseconds.</param>
        public void SendBreak(int duration)
        {
            var innerchnl = this.channel;
            if (innerchnl != null)
            {
                lock (sendBuffer)
                {
                    innerchnl.SendBreak(duration);
                }
            }
        }

        /// <summary>
        /// Binds to the specified channel.
        /// </summary>
        /// <param name="innerChannel">The inner channel.</param>
        public void Bind(ShellChannel innerChannel)
        {
            // Binding does not close or dispose the previous channel. The buffers are reset and
            // the saved exit code is cleared, so GetExitCode returns its default until the next
            // Unbind.
            lock (syncRoot)
            {
                putBackLength = 0;
                textBuffer.Length = 0;
                textPosition = 0;
                channel = innerChannel;
                exitCode = null;
            }
        }

        /// <summary>
        /// Updates the channel options this channel adapter uses.
        /// </summary>
        /// <param name="options">The options.</param>
        public void UpdateOptions(c_bx options)
        {
            // The options decide how Send encodes text; c_32283498 is then called again, as the
            // constructor does.
            channelOptions = options;
            ((c_i)this).c_32283498();
        }

        /// <exclude/>
        /// <summary>
        /// Sets the size of the terminal.
        /// </summary>
        /// <param name="width">Width of the terminal.</param>
        /// <param name="height">Height of the terminal.</param>
        public void SetTerminalSize(int width, int height)
        {
            var innerchnl = this.channel;
            if (innerchnl != null)
            {
                lock (sendBuffer)
                {
                    innerchnl.SetTerminalSize(width, height);
                }
            }
        }

        int c_i.Available
        {
            get
            {
                // Unread characters plus one when any pushed-back bytes exist, so 5 unread
                // characters and 100 pushed-back bytes give 6; this getter does not take the lock.
                return (textBuffer.Length - textPosition) + (putBackLength == 0 ? 0 : 1);
            }
        }

        /// <exclude/>
        /// <summary>
        /// Gets the <see cref="SeldaniaTerminalPutBackMode"/>.
        /// </summary>
        public c_ca SeldaniaTerminalPutBackMode
        {
            get
            {
                // Falls back to c_ca.a while no channel is bound.
                var innerchnl = channel;
                if (innerchnl == null)
                {
                    return c_ca.a;
                }
                return innerchnl.SeldaniaTerminalPutBackMode;
            }
        }

        System.Text.Encoding c_i.Encoding
        {
            get
            {
                return this.encoding;
            }
        }

        ///<exclude/>
        public int? ExitCode
        {
            get
            {
                return exitCode;
            }
        }

        bool c_k.ForceTelnetSendEscapeCr
        {
            get
            {
                var innerchnl = channel;
                // Reads false and ignores writes while unbound, so a value set before Bind is not
                // kept.
                return innerchnl != null && innerchnl.ForceTelnetSendEscapeCr;
            }
            set
            {
                var innerchnl = channel;
                if (innerchnl != null)
                {
                    innerchnl.ForceTelnetSendEscapeCr = value;
                }
            }
        }

        /// <exclude/>
        public ShellChannel Inner
        {
            get { return this.channel; }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is bound.
        /// </summary>
        /// <value><c>true</c> if this instance is bound; otherwise, <c>false</c>.</value>
        public bool IsBound
        {
            get { return this.channel != null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get
            {
                var innerchnl = channel;
                return innerchnl != null && innerchnl.Connected;
            }
        }

        bool c_i.IsConnected
        {
            get
            {
                // Counts as connected while unread text remains, even if the channel has closed,
                // so buffered output can still be read; otherwise the channel's Connected state
                // decides.
                lock (syncRoot)
                {
                    if (hasPutBackData)
                    {
                        c_210d955d(textBuffer);
                    }
                    if (textBuffer.Length > textPosition)
                    {
                        return true;
                    }
                    return this.IsConnected;
                }
            }
        }

        public c_bx Options
        {
            get { return this.channelOptions; }
        }

        bool c_j.IsClosed
        {
            get
            {
                var innerchnl = channel;
                // Like the other pass-through properties, this reads false and ignores writes
                // while unbound.
                return innerchnl != null && innerchnl.SeldaniaBoolean1;
            }
            set
            {
                var innerchnl = channel;
                if (innerchnl != null)
                {
                    innerchnl.SeldaniaBoolean1 = value;
                }
            }
        }

        /// <exclude/>
        public int TerminalHeight
        {
            get
            {
                var innerchnl = channel;
                // Zero means no channel is bound.
                if (innerchnl != null)
                {
                    return innerchnl.TerminalHeight;
                }
                return 0;
            }
        }

        /// <exclude/>
        public int TerminalWidth
        {
            get
            {
                var innerchnl = channel;
                if (innerchnl != null)
                {
                    return innerchnl.TerminalWidth;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether extended output is to be treated as normal.
        /// </summary>
        /// <value><c>true</c> if extended output is to be treated as normal; otherwise, <c>false</c>.</value>
        public bool TreatExtendedDataAsNormal
        {
            get
            {
                var innerchnl = channel;
                return innerchnl != null && innerchnl.TreatExtendedDataAsNormal;
            }
            // A value set while unbound is lost, and Bind does not reapply it.
            set
            {
                var innerchnl = channel;
                if (innerchnl == null)
                {
                    return;
                }

                innerchnl.TreatExtendedDataAsNormal = value;
            }
        }
    }
}
