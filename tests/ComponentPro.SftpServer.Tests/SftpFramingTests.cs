using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ComponentPro.Net.Secure.Ssh.Internal;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The SFTP engine reads its requests from channel data however the client splits it (PacketChannelHandler's framing) and
    // answers them in order; a path above the virtual root stays at the root.
    public class SftpFramingTests
    {
        private class Channel : IChannel
        {
            public readonly MemoryStream Sent = new MemoryStream();
            public string ClientName { get { return "SSH-2.0-Test"; } }
            public bool IsClosed { get { return false; } }
            public int ChannelId { get { return 0; } }
            public int Send(byte[] buffer, int offset, int count) { lock (Sent) Sent.Write(buffer, offset, count); return count; }
            public int SendExtended(int dataType, byte[] buffer, int offset, int count) { return Send(buffer, offset, count); }
            public void Exit(int? exitStatus) { }
            public void AdjustWindow() { }
            public void SendEof() { }
        }

        private static byte[] Request(params object[] fields)
        {
            SshDataBuffer body = new SshDataBuffer();
            foreach (object field in fields)
            {
                if (field is byte)
                    body.WriteByte((byte)field);
                else if (field is int)
                    body.Write((int)field);
                else
                    body.Write((string)field);
            }
            SshDataBuffer framed = new SshDataBuffer();
            framed.Write(body.Count);
            framed.Write(body.GetUnreadBytes());
            return framed.GetUnreadBytes();
        }

        [Fact]
        public void RequestsSplitAcrossChunksOrSharingOneAreAnsweredInOrder()
        {
            string root = Path.Combine(Path.GetTempPath(), "sftpframing-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                IChannelHandler engine = new ComponentPro.Net.Secure.Ssh.Internal.SftpServer(
                    new SecureShellParameters("test", System.Text.Encoding.UTF8, null), new FilesystemHandler(root, null, null, null));
                Channel channel = new Channel();
                engine.Initialize(channel, null);
                engine.Start();
                byte[] init = Request((byte)1, 3);
                byte[] realpath = Request((byte)16, 7, "../../a/./b");
                byte[] data = new byte[init.Length + realpath.Length];
                Buffer.BlockCopy(init, 0, data, 0, init.Length);
                Buffer.BlockCopy(realpath, 0, data, init.Length, realpath.Length);
                // The INIT is split inside its length; its tail and the whole REALPATH come in one chunk.
                engine.OnData(data, 0, 2);
                engine.OnData(data, 2, data.Length - 2);

                byte[] sent = null;
                for (int i = 0; i < 100 && (sent == null || sent.Length < 30); i++)
                {
                    Thread.Sleep(50);
                    lock (channel.Sent)
                        sent = channel.Sent.ToArray();
                }
                SshDataBuffer replies = new SshDataBuffer(sent);
                replies.Count = sent.Length;
                replies.ReadInt32();
                Assert.Equal(2, replies.ReadByte());
                Assert.Equal(3, replies.ReadInt32());
                replies.ReadInt32();
                Assert.Equal(104, replies.ReadByte());
                Assert.Equal(7, replies.ReadInt32());
                Assert.Equal(1, replies.ReadInt32());
                Assert.Equal("/a/b", replies.ReadString());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
