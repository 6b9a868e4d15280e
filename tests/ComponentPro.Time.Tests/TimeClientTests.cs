/*
 * Tests the NTP, daytime and time clients against local servers and against small in-process
 * servers that send crafted or broken replies, checking the TimeException status each failure maps
 * to. The constructor puts the licence manager into the licensed state before every test. Tests
 * run one at a time, so the refused state set by one test can't reach another running beside it.
 * The NTP checks compare the message's timestamps and derived offset and delay with the local
 * clock.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Time.Tests
{
    // The servers started by tests/hosts/chrony and tests/hosts/xinetd-time (.ci/run), on 127.0.0.1.
    public class TimeClientTests
    {
        /// <summary>
        /// These must match the ports the local servers are set to listen on.
        /// </summary>
        const int NtpPort = 11123, DaytimePort = 11013, TimePort = 11037;
        /// <summary>
        /// Allowed difference between a server's time and DateTime.UtcNow read a moment later.
        /// </summary>
        static readonly TimeSpan Tolerance = TimeSpan.FromSeconds(2);

        // The tests begin behind the licence check: they put the manager into its licensed state themselves.
        public TimeClientTests()
        {
            SetManagerState(1);
        }

        static void SetManagerState(int isValid)
        {
            ComponentPro.Tests.CommonLicence.SetState(null, isValid);
        }

        [Fact]
        public void RefusedLicenceStopsTheClients()
        {
            // The next test's constructor sets the state back to 1, so this refusal lasts only for
            // this test.
            SetManagerState(0);
            Assert.Throws<UltimateLicenseException>(() => new NtpTimeClient());
            Assert.Throws<UltimateLicenseException>(() => new DaytimeClient());
        }

        static NtpTimeClient Ntp(int port)
        {
            // The short timeout keeps the failing cases quick.
            return new NtpTimeClient { ServerName = "127.0.0.1", ServerPort = port, Timeout = 1000 };
        }

        // chronyd serves this machine's own clock, so the offset is about zero.
        static void AssertSameClock(NtpMessage msg)
        {
            // In NTP, mode 4 is a server reply.
            Assert.Equal(4, msg.Mode);
            Assert.Equal(4, msg.ProtocolVersion);
            Assert.Equal(8, msg.Stratum);
            Assert.InRange(msg.TimeOffset.ToTimeSpan().Duration(), TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
            Assert.InRange(msg.RoundTripDelay.ToTimeSpan(), TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
            // Destination minus originate is the whole exchange seen from this side, so it must be
            // non-negative and short.
            Assert.InRange(msg.DestinationTimestamp - msg.OriginateTimestamp, TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
            Assert.InRange(DateTime.UtcNow - msg.DestinationTimestamp, TimeSpan.Zero, Tolerance);
        }

        [Fact]
        public void NtpServerTimeOffsetAndRoundTrip()
        {
            AssertSameClock(Ntp(NtpPort).GetTime());
        }

        [Fact]
        public void DaytimeAndTimeServers()
        {
            DateTime daytime = new DaytimeClient { ServerName = "127.0.0.1", ServerPort = DaytimePort }.GetTime();
            Assert.Equal(DateTimeKind.Utc, daytime.Kind);
            Assert.InRange(daytime - DateTime.UtcNow, -Tolerance, Tolerance);
            DateTime time = new TimeClient { ServerName = "127.0.0.1", ServerPort = TimePort }.GetTime();
            Assert.InRange(time - DateTime.UtcNow, -Tolerance, Tolerance);
        }

        [Fact]
        public async Task AsyncRequestRaisesCompleted()
        {
            NtpTimeClient client = Ntp(NtpPort);
            var completed = new TaskCompletionSource<ExtendedAsyncCompletedEventArgs<NtpMessage>>();
            // TrySetResult makes a second raising of the event harmless.
            client.GetTimeCompleted += (sender, e) => completed.TrySetResult(e);
            NtpMessage result = await client.GetTimeAsync("token");
            // The event must carry the same message object the task returned.
            ExtendedAsyncCompletedEventArgs<NtpMessage> args = await completed.Task;
            Assert.Null(args.Error);
            Assert.Equal("token", args.UserState);
            Assert.Same(result, args.Result);
            AssertSameClock(result);
        }

        [Fact]
        public async Task AsyncErrorReachesCompleted()
        {
            // Nothing listens on this port, so the request can't be answered.
            NtpTimeClient client = Ntp(ClosedUdpPort());
            var completed = new TaskCompletionSource<ExtendedAsyncCompletedEventArgs<NtpMessage>>();
            client.GetTimeCompleted += (sender, e) => completed.TrySetResult(e);
            // The failure must both fault the task and reach the event.
            await Assert.ThrowsAsync<TimeException>(() => client.GetTimeAsync());
            Assert.IsType<TimeException>((await completed.Task).Error);
        }

        // Sets the clock to the value it has (offset about zero from the local server), where the machine lets it.
        [Fact]
        public void AdjustTimeKeepsTheClockRight()
        {
            try
            {
                // Where the process may not set the clock, the only failure accepted is
                // CannotSetSystemTime. Otherwise the clock is checked against the server again
                // afterwards.
                SystemTimeHelper.AdjustTime(Ntp(NtpPort).GetTime());
            }
            catch (TimeException ex)
            {
                Assert.Equal(TimeExceptionStatus.CannotSetSystemTime, ex.Status);
                return;
            }
            AssertSameClock(Ntp(NtpPort).GetTime());
        }

        static int ClosedUdpPort()
        {
            // Binding to port 0 lets the system pick a free port; the socket closes on return,
            // leaving that port with no listener.
            using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
        }

        // An in-process NTP responder answering one request with a reply made from it.
        static int Responder(Func<byte[], byte[]> answer)
        {
            // The socket is bound before the task starts, so the port is known at once and an
            // early request is queued until Receive runs.
            var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Task.Run(() =>
            {
                using (server)
                {
                    IPEndPoint client = null;
                    // Receive fills client with the sender's endpoint, and the reply goes back
                    // there.
                    byte[] reply = answer(server.Receive(ref client));
                    // A null answer sends nothing, which is the silent case.
                    if (reply != null) server.Send(reply, reply.Length, client);
                    // Keeping the socket open past the client's 1000 ms timeout makes the silent
                    // case end in a timeout rather than on a closed port.
                    Thread.Sleep(1500);
                }
            });
            return ((IPEndPoint)server.Client.LocalEndPoint).Port;
        }

        static byte[] ServerReply(byte[] request, byte first, bool echoOriginate)
        {
            // 48 bytes is the NTP header size; one byte fewer gives the short case.
            byte[] reply = new byte[48];
            // The first byte packs leap indicator, version and mode: 0x24 is 00 100 100 (no
            // warning, version 4, server), 0x23 ends in 011 (client), 0xE4 starts with 11
            // (unsynchronized).
            reply[0] = first;
            reply[1] = 2;
            // Bytes 40 to 47 are the request's transmit timestamp. They become the reply's
            // originate (24), receive (32) and transmit (40) fields. Without the echo, originate
            // stays zero and the reply doesn't match the request.
            if (echoOriginate) Array.Copy(request, 40, reply, 24, 8);
            Array.Copy(request, 40, reply, 32, 8);
            Array.Copy(request, 40, reply, 40, 8);
            return reply;
        }

        [Theory]
        [InlineData("closed", TimeExceptionStatus.NoTimeServer)]
        [InlineData("silent", TimeExceptionStatus.TimedOut)]
        [InlineData("short", TimeExceptionStatus.InvalidNtpMessageSize)]
        [InlineData("client mode", TimeExceptionStatus.InvalidNtpMode)]
        [InlineData("other originate", TimeExceptionStatus.InvalidTimestamp)]
        [InlineData("unsynchronized", TimeExceptionStatus.NoTimeServer)]
        public void BadOrMissingNtpReply(string reply, TimeExceptionStatus status)
        {
            int port;
            switch (reply)
            {
                case "closed": port = ClosedUdpPort(); break;
                case "silent": port = Responder(request => null); break;
                case "short": port = Responder(request => new byte[47]); break;
                case "client mode": port = Responder(request => ServerReply(request, 0x23, true)); break;
                case "other originate": port = Responder(request => ServerReply(request, 0x24, false)); break;
                // The default branch serves the unsynchronized row.
                default: port = Responder(request => ServerReply(request, 0xE4, true)); break;
            }
            Assert.Equal(status, Assert.Throws<TimeException>(() => Ntp(port).GetTime()).Status);
        }

        // An in-process TCP time service sending one reply and closing.
        static int StreamServer(byte[] reply)
        {
            // Port 0 lets the system choose; the task accepts only one connection.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                // Closing the socket after the send marks the end of the reply for the client.
                using (Socket socket = listener.AcceptSocket())
                    socket.Send(reply);
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void TimeProtocolEraAndLength()
        {
            // RFC 868 seconds wrap in 2036: 0 is 2036-02-07 06:28:16 UTC, 0xE0000000 is 2019-02-02 11:39:44 UTC.
            Assert.Equal(new DateTime(2036, 2, 7, 6, 28, 16, DateTimeKind.Utc),
                new TimeClient { ServerName = "127.0.0.1", ServerPort = StreamServer(new byte[4]) }.GetTime());
            Assert.Equal(new DateTime(2019, 2, 2, 11, 39, 44, DateTimeKind.Utc),
                new TimeClient { ServerName = "127.0.0.1", ServerPort = StreamServer(new byte[] { 0xE0, 0, 0, 0 }) }.GetTime());
            // Three bytes fall short of the four-byte time value.
            Assert.Equal(TimeExceptionStatus.InvalidDateTime, Assert.Throws<TimeException>(() =>
                new TimeClient { ServerName = "127.0.0.1", ServerPort = StreamServer(new byte[3]) }.GetTime()).Status);
        }

        [Theory]
        [InlineData("Mon Dec  7 09:05:03 2026\r\n", "2026-12-07 09:05:03", DateTimeKind.Local)]
        [InlineData("14 DEC 2026 14:16:39 UTC\r\n", "2026-12-14 14:16:39", DateTimeKind.Utc)]
        [InlineData("not a time\r\n", null, DateTimeKind.Utc)]
        public void DaytimeFormats(string reply, string expected, DateTimeKind zone)
        {
            DaytimeClient client = new DaytimeClient { ServerName = "127.0.0.1", ServerPort = StreamServer(Encoding.ASCII.GetBytes(reply)) };
            // A null expected value marks the reply that can't be parsed. Otherwise the expected
            // text is read in the row's kind and converted to UTC, so the Local row checks that
            // the reply is taken as local time.
            if (expected == null)
                Assert.Equal(TimeExceptionStatus.InvalidDateTime, Assert.Throws<TimeException>(() => client.GetTime()).Status);
            else
                Assert.Equal(DateTime.SpecifyKind(DateTime.Parse(expected), zone).ToUniversalTime(), client.GetTime());
        }
    }
}
