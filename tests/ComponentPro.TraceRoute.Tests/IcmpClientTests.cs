using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.TraceRoute.Tests
{
    public class IcmpClientTests
    {
        /// <summary>
        /// A name whose label is longer than DNS allows: the resolver refuses it before any query
        /// leaves the machine, so the unknown-host path runs without traffic.
        /// </summary>
        internal static readonly string UnknownHost = "no-such-host-" + new string('x', 64) + ".invalid";

        static Task<ExtendedAsyncCompletedEventArgs<EchoReplyMessage>> EchoCompleted(IcmpClient client)
        {
            TaskCompletionSource<ExtendedAsyncCompletedEventArgs<EchoReplyMessage>> completed = new TaskCompletionSource<ExtendedAsyncCompletedEventArgs<EchoReplyMessage>>();
            client.EchoCompleted += (sender, e) => completed.TrySetResult(e);
            return completed.Task;
        }

        // 142: Ping sets ServerAddress and calls EchoAsync(10, null); EchoCompleted lists bytes, time and TTL.
        [Fact]
        public void PingRaisesEchoCompletedWithTheReply()
        {
            using (IcmpClient client = new IcmpClient { ServerAddress = "127.0.0.1", Identifier = 0x5101, SequenceNumber = 1 })
            {
                Task<ExtendedAsyncCompletedEventArgs<EchoReplyMessage>> completed = EchoCompleted(client);
                client.EchoAsync(10, "state");
                Assert.True(completed.Wait(15000));
                ExtendedAsyncCompletedEventArgs<EchoReplyMessage> e = completed.Result;
                Assert.Null(e.Error);
                Assert.Equal("state", e.UserState);
                Assert.Equal(32, e.Result.Data.Length);
                Assert.Equal(0x5101, e.Result.Identifier);
                Assert.Equal(1, e.Result.SequenceNumber);
                Assert.Equal(64, e.Result.IpHeader.TimeToLive);
                Assert.InRange(e.Result.ResponseTime.TotalMilliseconds, 0.0001, 10000);
                // The next ping of the loop goes out with the next sequence number.
                Assert.Equal(2, client.SequenceNumber);
                Assert.Equal(2, client.Echo(10).SequenceNumber);
            }
        }

        [Fact]
        public void UnknownHostOrNoAddressGivesTheClientsError()
        {
            using (IcmpClient client = new IcmpClient { ServerAddress = UnknownHost })
            {
                Task<ExtendedAsyncCompletedEventArgs<EchoReplyMessage>> completed = EchoCompleted(client);
                client.EchoAsync(10, null);
                Assert.True(completed.Wait(15000));
                IcmpException error = Assert.IsType<IcmpException>(completed.Result.Error);
                Assert.IsAssignableFrom<SocketException>(error.InnerException);

                client.ServerAddress = null;
                Assert.Equal(IcmpExceptionStatus.ServerAddressIsNotSpecified, Assert.Throws<IcmpException>(() => client.Echo(1)).Status);
            }
        }

        [Fact]
        public void ReceivedMessagesAreChecked()
        {
            EchoReplyMessage reply = new EchoReplyMessage { Identifier = 7, SequenceNumber = 9, Data = new byte[] { 1, 2, 3 } };
            byte[] icmp = reply.ToByteArray();
            byte[] datagram = new byte[20 + icmp.Length];
            datagram[0] = 0x45;
            datagram[8] = 33;
            icmp.CopyTo(datagram, 20);

            int index = 0, count = datagram.Length;
            EchoReplyMessage parsed = Assert.IsType<EchoReplyMessage>(IcmpMessage.Create(datagram, ref index, ref count));
            Assert.Equal(new byte[] { 1, 2, 3 }, parsed.Data);
            Assert.Equal(33, parsed.IpHeader.TimeToLive);

            datagram[datagram.Length - 1] ^= 0xFF;
            index = 0; count = datagram.Length;
            Assert.Equal(IcmpExceptionStatus.EchoReplyMessageChecksumIsInvalid, Assert.Throws<IcmpException>(() => IcmpMessage.Create(datagram, ref index, ref count)).Status);

            datagram[20] = 42;
            index = 0; count = datagram.Length;
            Assert.Equal(IcmpExceptionStatus.UnknowIcmpType, Assert.Throws<IcmpException>(() => IcmpMessage.Create(datagram, ref index, ref count)).Status);

            index = 0; count = 19;
            Assert.Equal(IcmpExceptionStatus.MessageIsTooSmallForIpHeader, Assert.Throws<IcmpException>(() => IcmpMessage.Create(datagram, ref index, ref count)).Status);
        }

        [Fact]
        public void AnEchoRequestSentTwiceIsReadBack()
        {
            EchoMessage request = new EchoMessage(new byte[] { 1, 2, 3 });
            request.ToByteArray();
            byte[] icmp = request.ToByteArray();
            byte[] datagram = new byte[20 + icmp.Length];
            datagram[0] = 0x45;
            icmp.CopyTo(datagram, 20);

            int index = 0, count = datagram.Length;
            Assert.Equal(request.Identifier, Assert.IsType<EchoMessage>(IcmpMessage.Create(datagram, ref index, ref count)).Identifier);
        }
    }
}
