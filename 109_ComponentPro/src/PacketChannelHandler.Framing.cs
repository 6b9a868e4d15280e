using System;
using System.Threading;

/// <summary>
/// The other half of PacketChannelHandler: incoming channel data is split into the length-prefixed packets of the subsystem (SFTP)
/// and handed on in order; sends are queued and written one after another.
/// </summary>
internal abstract partial class PacketChannelHandler
{
    void IChannelHandler.OnData(byte[] buffer, int offset, int count)
    {
        lock (receiveLock)
        {
            while (count > 0)
            {
                if (receivedCount < 4)
                {
                    lengthBuffer[receivedCount++] = buffer[offset++];
                    count--;
                    if (receivedCount == 4)
                    {
                        packetLength = (lengthBuffer[0] << 24) | (lengthBuffer[1] << 16) | (lengthBuffer[2] << 8) | lengthBuffer[3];
                        packetOffset = 0;
                        if (packetLength <= 0 || packetLength > 0x20000)
                        {
                            throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Invalid subsystem packet length.");
                        }
                    }
                    continue;
                }
                int take = Math.Min(packetLength - packetOffset, count);
                receiveBuffer.EnsureCapacity(bufferedLength + take);
                Buffer.BlockCopy(buffer, offset, receiveBuffer.GetBuffer(), bufferedLength, take);
                bufferedLength += take;
                packetOffset += take;
                offset += take;
                count -= take;
                if (packetOffset == packetLength)
                {
                    pendingLengths.Enqueue(packetLength);
                    receivedCount = 0;
                }
            }
            if (!processing && pendingLengths.Count > 0)
            {
                processing = true;
                ThreadPool.QueueUserWorkItem(ProcessReceived);
            }
        }
    }

    /// <summary>Queues data to send; the callback gets null once it is sent, or the error.</summary>
    protected void Send(ArraySegment<byte> segment, Action<Exception> callback)
    {
        lock (sendLock)
        {
            if (sending)
            {
                pendingBuffers.Enqueue(Tuple.Create(segment, callback));
                return;
            }
            sending = true;
        }
        Sender sender = new Sender();
        sender.owner = this;
        sender.segment = segment;
        sender.callback = callback;
        sender.buffer = segment.Array;
        sender.offset = segment.Offset;
        sender.remaining = segment.Count;
        ThreadPool.QueueUserWorkItem(delegate { sender.Run(); });
    }
}

/// <summary>A subsystem send that did not finish in time.</summary>
internal class SendTimeoutException : Exception
{
    public SendTimeoutException(string message) : base(message)
    {
    }
}
