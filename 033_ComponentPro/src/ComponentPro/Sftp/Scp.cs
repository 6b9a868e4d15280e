/*
 * Holds SCP transfer state and reads the server's side of an SCP exchange over a secure shell
 * channel. ScpChannel keeps a 2048-byte buffer of received bytes. ReadString fills that buffer
 * until it finds a delimiter, and Receive drains what is left before reading the channel again, so
 * bytes read past a delimiter are not lost. ScpTransfer pairs a stream with a side flag and a
 * transfer type. AsyncReadState bundles a transfer with its start offset, buffer size, checksum
 * and any exception for an asynchronous read.
 */
using System;
using System.Text;
using System.IO;
using System.ComponentModel;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Sftp
{
    class ScpTransfer
    {
        public readonly bool Side;
        public int TransferType;
        public readonly Stream Stream;
        public bool RepeatPacket;

        public ScpTransfer(Stream stream, bool side)
        {
            this.Stream = stream;
            this.Side = side;
            // TransferType starts at -1 rather than the default 0; RepeatPacket starts false.
            this.TransferType = -1;
        }
    }

    class AsyncReadState
    {
        public readonly int BufferSize;
        public readonly long TransferredBytes;
        public readonly ScpTransfer Transfer;
        public Exception Exception;
        public uint Checksum;

        public AsyncReadState(ScpTransfer transfer, long offset, int bufferSize)
        {
            this.Transfer = transfer;
            // The offset passed in is stored as TransferredBytes and, being readonly, stays fixed
            // for the life of this state object.
            this.TransferredBytes = offset;
            this.BufferSize = bufferSize;
        }
    }

    partial class ScpChannel
    {
        readonly SecureShellChannel channel;
        AsyncOperation m_asyncOperation;
        /// <summary>
        /// Holds received bytes that are not yet consumed; only the first savedMessageLength bytes
        /// are valid. Its fixed size caps how long one line read by ReadString can be.
        /// </summary>
        readonly byte[] savedMessage;
        int savedMessageLength;
        readonly Scp scp;

        public ScpChannel(Scp scp, SecureShellChannel channel, AsyncOperation asyncOperation)
        {
            this.scp = scp;
            this.channel = channel;
            this.m_asyncOperation = asyncOperation;
            this.savedMessage = new byte[2048];
        }

        public void Close()
        {
            this.channel.Shutdown();
        }

        public void CheckResponse(ScpResponse response)
        {
            HandleResponse(response, false);
        }

        void Send(byte[] message, int start, int count)
        {
            this.channel.Send(message, start, count);
        }

        int Receive(byte[] buffer, int offset, int count)
        {
            // Cancellation is checked on every call, before any byte is handed out.
            this.scp.ThrowOperationCanceledExceptionIfCancellationPending();
            // Saved bytes are served first and are never mixed with fresh channel data in one
            // call, so the result may be shorter than count. Example: with 5 saved and count 3, 3
            // bytes are returned and the remaining 2 move to the front.
            var fromSavedBuffer = Math.Min(this.savedMessageLength, count);
            if (fromSavedBuffer > 0)
            {
                Array.Copy(this.savedMessage, 0, buffer, offset, fromSavedBuffer);
                this.savedMessageLength -= fromSavedBuffer;

                Array.Copy(this.savedMessage, fromSavedBuffer, this.savedMessage, 0, this.savedMessageLength);
                return fromSavedBuffer;
            }

            return this.channel.Receive(buffer, offset, count);
        }

        internal ScpResponse ReadStatus()
        {
            return ReadStatus(false);
        }
        
        string ReadString(char endChar)
        {
            var savedBufferStart = 0;
            int messageLength;

            while (true)
            {
                // Each pass resumes where the previous scan stopped, so bytes already checked are
                // not searched again.
                messageLength = savedBufferStart;

                while (messageLength < this.savedMessageLength && (char)this.savedMessage[messageLength] != endChar)
                {
                    messageLength++;
                }

                if (messageLength < this.savedMessageLength)
                {
                    break;
                }

                // The buffer is full and holds no delimiter, so the line cannot fit in 2048 bytes
                // and is rejected.
                savedBufferStart = this.savedMessageLength;
                var readCount = this.savedMessage.Length - this.savedMessageLength;
                if (readCount == 0)
                {
                    throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
                }

                // New bytes are appended after the saved ones, read straight from the channel into
                // the free tail of the buffer.
                var received = this.channel.Receive(this.savedMessage, this.savedMessageLength, readCount);
                this.savedMessageLength += received;
            }

            // Only the bytes before the delimiter are decoded. The increment that follows counts
            // the delimiter, so it is removed along with the line.
            var result = this.scp.Encoding.GetString(this.savedMessage, 0, messageLength);
            messageLength++;

            // shift bytes in buffer
            this.savedMessageLength -= messageLength;
            Array.Copy(this.savedMessage, messageLength, this.savedMessage, 0, this.savedMessageLength);

            return result;
        }
    }
}
