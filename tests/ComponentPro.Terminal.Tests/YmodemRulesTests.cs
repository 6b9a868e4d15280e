using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // The YMODEM block and CRC rules (YmodemPacket) and the error paths of the transfers, against a scripted peer.
    public class YmodemRulesTests
    {
        private const byte Ack = 6, Nak = 21, Can = 24, C = 67;

        public YmodemRulesTests()
        {
            Licence.Set(1);
        }

        private static byte[] Block(YmodemPacket packet)
        {
            return packet.ToArray();
        }

        private static YmodemPacket Received(byte[] bytes, out bool error)
        {
            YmodemPacket packet = new YmodemPacket();
            Assert.True(packet.Receive(new ScriptedPeer(null, bytes), null, out error));
            return packet;
        }

        [Fact]
        public void DataBlocksCarryTheirNumberPaddingAndCrc()
        {
            Crc16Calculator crc = new Crc16Calculator();
            crc.Update(Encoding.ASCII.GetBytes("123456789"), 0, 9);
            Assert.Equal(0x31C3, crc.Value);

            YmodemPacket packet = new YmodemPacket();
            bool end;
            Assert.Equal(9, packet.BuildData(new MemoryStream(Encoding.ASCII.GetBytes("123456789")), 7, false, out end));
            Assert.True(end);
            byte[] block = Block(packet);
            Assert.Equal(133, block.Length);
            Assert.Equal(new byte[] { 1, 7, 248 }, block.Take(3).ToArray());
            Assert.All(block.Skip(12).Take(119), b => Assert.Equal(26, b));

            bool error;
            YmodemPacket received = Received(block, out error);
            Assert.False(error);
            Assert.Equal(7, received.Id);
            MemoryStream data = new MemoryStream();
            Assert.Equal(9, received.WriteData(data, received.LenType, received.DataLength));
            Assert.Equal("123456789", Encoding.ASCII.GetString(data.ToArray()));

            block[50] ^= 1;
            Received(block, out error);
            Assert.True(error);
            block[50] ^= 1;
            block[2] = 7;
            Received(block, out error);
            Assert.True(error);
        }

        [Fact]
        public void LargeBlocksEndWithAShortBlock()
        {
            MemoryStream source = new MemoryStream(new byte[1124]);
            YmodemPacket packet = new YmodemPacket();
            bool end;
            Assert.Equal(1024, packet.BuildData(source, 1, true, out end));
            Assert.False(end);
            Assert.Equal(2, Block(packet)[0]);
            Assert.Equal(1029, Block(packet).Length);
            Assert.Equal(100, packet.BuildData(source, 2, true, out end));
            Assert.True(end);
            Assert.Equal(1, Block(packet)[0]);
            Assert.Equal(133, Block(packet).Length);
        }

        [Fact]
        public void HeadersCarryNameLengthAndOctalTimeAndAnEmptyOneEndsTheBatch()
        {
            YmodemPacket packet = new YmodemPacket();
            DateTime time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            packet.BuildHeader("a b.txt", 3000, time);
            byte[] block = Block(packet);
            Assert.Equal("a b.txt\u00003000 " + Convert.ToString(1577934245L, 8) + "\u0000", Encoding.ASCII.GetString(block, 3, 25));

            bool error;
            string name;
            long? length;
            DateTime? modified;
            YmodemPacket received = Received(block, out error);
            received.ParseHeader(out name, out length, out modified);
            Assert.Equal("a b.txt", name);
            Assert.Equal(3000, length);
            Assert.Equal(time, modified);
            Assert.False(received.LastIdKOP);

            packet.BuildEndOfBatch();
            received = Received(Block(packet), out error);
            Assert.False(error);
            Assert.True(received.LastIdKOP);
            received.ParseHeader(out name, out length, out modified);
            Assert.Null(name);
        }

        [Fact]
        public void TwoCancelBytesCancelAndTenBadBlocksFail()
        {
            bool error;
            YmodemPacket packet = Received(new byte[] { Can, Can, 8, 8, C }, out error);
            Assert.True(error);
            int cancels = 0, bells = 0;
            Assert.True(packet.CheckCancel(ref cancels, ref bells));
            Assert.Equal(2, cancels);
            Assert.Equal(new byte[] { C }, packet.ToArray());

            packet = new YmodemPacket();
            ScriptedPeer peer = new ScriptedPeer(null);
            for (int i = 0; i < 10; i++)
            {
                peer.Queue(0x55);
                Assert.True(packet.Receive(peer, null, out error));
                Assert.True(error);
                packet.Consume();
            }
            peer.Queue(0x55);
            TerminalException failure = Assert.Throws<TerminalException>(() => packet.Receive(peer, null, out error));
            Assert.Contains("Invalid packet header", failure.Message);
        }

        // The receiver's answers to a header, then to each data block.
        private static Func<byte[], byte[]> Receiver(Func<int, byte[]> onData)
        {
            int blocks = 0;
            return sent => sent.Length > 1 && sent[1] == 0 && sent[0] == 1 ? new byte[] { Ack, C } : sent.Length > 1 ? onData(++blocks) : null;
        }

        [Fact]
        public void SenderFailsAfterTenUnacknowledgedBlocksAndStopsOnCancel()
        {
            ScriptedPeer peer = new ScriptedPeer(Receiver(n => new byte[] { Nak }), C);
            FileTransfers transfers = new FileTransfers(peer, peer, peer, peer);
            FileSender sender = transfers.StartSender();
            TerminalException failed = Assert.Throws<TerminalException>(() => sender.Send(new MemoryStream(new byte[300]), "f.bin"));
            Assert.Contains("10 consecutive attempts", failed.InnerException.Message);
            Assert.Equal(10, peer.Sent.Count(s => s.Length == 133 && s[1] == 1));
            Assert.True(sender.IsFinished);

            peer = new ScriptedPeer(Receiver(n => n < 2 ? new byte[] { Ack } : new byte[] { Can, Can }), C);
            sender = new FileTransfers(peer, peer, peer, peer).StartSender();
            TerminalException cancelled = Assert.Throws<TerminalException>(() => sender.Send(new MemoryStream(new byte[300]), "f.bin"));
            Assert.Equal("The file transfer was cancelled.", cancelled.Message);
            Assert.False(peer.Sent.Any(s => s.Contains(Can)));
        }

        [Fact]
        public void SenderClosesWhenTheInputEndsAfterAHeaderAck()
        {
            // the header's ACK comes with the next request byte, then the input ends
            ScriptedPeer peer = null;
            peer = new ScriptedPeer(sent =>
            {
                if (sent.Length > 1 && sent[1] == 0 && sent[0] == 1)
                {
                    peer.Ended = true;
                    return new byte[] { Ack, C };
                }
                return null;
            }, C);
            FileSender sender = new FileTransfers(peer, peer, peer, peer).StartSender();
            System.Threading.Tasks.Task close = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    sender.Send(new MemoryStream(new byte[300]), "f.bin");
                }
                catch (TerminalException)
                {
                }
                sender.Close();
            });
            Assert.True(close.Wait(10000));
            Assert.True(sender.IsFinished);
        }

        [Fact]
        public void OneTransferAtATimeAndNoneWithUnreadData()
        {
            ScriptedPeer peer = new ScriptedPeer(null);
            FileTransfers transfers = new FileTransfers(peer, peer, peer, peer);
            using (transfers.StartReceiver())
            {
                TerminalException busy = Assert.Throws<TerminalException>(() => transfers.StartSender());
                Assert.Contains("another file transfer is still in progress", busy.Message);
            }
            ((ITransferInput)peer).PutBack(new byte[] { 1 }, 0, 1);
            TerminalException unread = Assert.Throws<TerminalException>(() => transfers.StartReceiver());
            Assert.Contains("processed all incoming data", unread.Message);
            peer = new ScriptedPeer(null);
            Assert.Throws<ArgumentException>(() => new FileTransfers(peer, peer, peer, peer).StartSender().Send(new MemoryStream(), new string('n', 128)));
        }

        [Fact]
        public void ReceiverNaksABadBlockAndTakesItsResend()
        {
            YmodemPacket header = new YmodemPacket();
            header.BuildHeader("r.bin", 5, null);
            YmodemPacket data = new YmodemPacket();
            bool end;
            data.BuildData(new MemoryStream(Encoding.ASCII.GetBytes("hello")), 1, false, out end);
            byte[] bad = data.ToArray();
            bad[10] ^= 0xFF;
            YmodemPacket last = new YmodemPacket();
            last.BuildEndOfBatch();
            int requests = 0, naks = 0, acks = 0;
            ScriptedPeer peer = new ScriptedPeer(sent =>
            {
                // header, a corrupted block; after its NAK the block; end of file (NAKed once, sent again); the empty header
                if (sent[0] == C)
                    return ++requests == 1 ? header.ToArray() : requests == 2 ? bad : last.ToArray();
                if (sent[0] == Nak)
                    return ++naks == 1 ? data.ToArray() : new byte[] { 4 };
                return sent[0] == Ack && ++acks == 2 ? new byte[] { 4 } : null;
            });
            FileTransfers transfers = new FileTransfers(peer, peer, peer, peer);
            List<string> progress = new List<string>();
            transfers.TransferProgressChanged += (sender, e) => progress.Add(e.State + " " + e.FileName + " " + e.ProgressPercentage);
            FileReceiver receiver = transfers.StartReceiver();
            Assert.True(receiver.ReadNext());
            MemoryStream file = new MemoryStream();
            receiver.Receive(file);
            Assert.Equal("hello", Encoding.ASCII.GetString(file.ToArray()));
            Assert.False(receiver.ReadNext());
            Assert.Equal(2, naks);
            Assert.Equal(new[] { "FileTransferring r.bin 0", "DataBlockTransferred r.bin 100", "FileTransferred r.bin 100", "TransferCompleted  0" }, progress);
        }

        [Fact]
        public void ASilentSenderTimesOut()
        {
            ScriptedPeer peer = new ScriptedPeer(null);
            FileTransfers transfers = new FileTransfers(peer, peer, peer, peer) { Timeout = 1000 };
            FileReceiver receiver = transfers.StartReceiver();
            int started = Environment.TickCount;
            TerminalException timeout = Assert.Throws<TerminalException>(() => receiver.ReadNext());
            Assert.Equal(TerminalExceptionStatus.Timeout, timeout.Status);
            Assert.InRange(Environment.TickCount - started, 900, 5000);
            Assert.Equal(new byte[] { C }, peer.Sent[0]);
        }
    }

    // A peer that answers what the transfer writes with what the script gives (queued as the transfer's input).
    internal sealed class ScriptedPeer : ITerminal, ITransferShell, IOutputChannel, ITransferInput, ITransferChannel, ITransferReporter
    {
        private readonly List<byte> input = new List<byte>();
        private readonly Func<byte[], byte[]> answer;
        private int putBack;
        public readonly List<byte[]> Sent = new List<byte[]>();
        public bool Ended;

        public ScriptedPeer(Func<byte[], byte[]> answer, params byte[] first)
        {
            this.answer = answer;
            input.AddRange(first);
        }

        public void Queue(params byte[] bytes)
        {
            input.AddRange(bytes);
        }

        object ITerminal.ShellObject { get { return this; } }

        bool ITerminal.IsDisposed { get { return false; } }

        TextWriter ITerminal.Recorder { get; set; }

        void IOutputChannel.Flush() { }

        void IOutputChannel.Send(string text) { }

        void IOutputChannel.SendBreak(int breakLength) { }

        bool IOutputChannel.IsBound { get { return true; } }

        bool IOutputChannel.IsConnected { get { return true; } }

        void ITransferShell.EnsureCanSend() { }

        IDisposable ITransferShell.AcquireDataLock(bool checkConnection) { return new MemoryStream(); }

        void IOutputChannel.Send(byte[] data, int offset, int dataLength)
        {
            byte[] sent = new byte[dataLength];
            Buffer.BlockCopy(data, offset, sent, 0, dataLength);
            Sent.Add(sent);
            byte[] reply = answer == null ? null : answer(sent);
            if (reply != null)
                input.AddRange(reply);
        }

        int ITransferInput.Available { get { return putBack; } }

        int ITransferInput.Poll(int microSeconds) { return input.Count > 0 ? 1 : Ended ? -1 : 0; }

        int ITransferInput.Read(byte[] buffer, int offset, int count)
        {
            count = Math.Min(count, input.Count);
            input.CopyTo(0, buffer, offset, count);
            input.RemoveRange(0, count);
            putBack = Math.Max(0, putBack - count);
            return count;
        }

        void ITransferInput.PutBack(byte[] buffer, int offset, int count)
        {
            input.InsertRange(0, buffer.Skip(offset).Take(count));
            putBack += count;
        }

        bool ITransferChannel.IsClosed { get; set; }

        bool ITransferReporter.ForceTelnetSendEscapeCr { get; set; }

        public PutBackMode SeldaniaTerminalPutBackMode { get { return PutBackMode.None; } }
    }
}
