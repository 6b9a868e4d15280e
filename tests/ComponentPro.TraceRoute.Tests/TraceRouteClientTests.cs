/*
 * Tests route tracing with the Routers fixture, which xunit builds once for the whole class and
 * disposes afterwards. Record turns the client's events into strings in the order they arrive, and
 * each test compares that list with the expected order. The tests cover the machine itself, a
 * route through the router, Stop during unanswered probes, and errors from an unknown host and a
 * silent address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.TraceRoute.Tests
{
    public class TraceRouteClientTests : IClassFixture<Routers>
    {
        /// <summary>
        /// Subscribes as 144 does and records the events in the order they come.
        /// </summary>
        static List<string> Record(TraceRouteClient client)
        {
            List<string> events = new List<string>();
            client.HopStarting += (sender, e) => events.Add("hop " + e.Hop);
            // A ReplyTime of -1 is recorded as an unanswered probe.
            client.ReplyPacketReceived += (sender, e) => events.Add(e.ReplyTime > -1 ? "time" : "*");
            // HostName is empty when names aren't resolved, which leaves a trailing space in the
            // string.
            client.ReplyReceived += (sender, e) => events.Add("reply " + e.Reply.Host + " " + e.Reply.HostName);
            return events;
        }

        static Task<ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection>> TracertCompleted(TraceRouteClient client)
        {
            TaskCompletionSource<ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection>> completed = new TaskCompletionSource<ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection>>();
            client.TracertCompleted += (sender, e) => completed.TrySetResult(e);
            return completed.Task;
        }

        // 144: Tracert with "Resolve Name" checked on this machine: one hop, three times, its name.
        [Fact]
        public void TraceToThisMachineListsOneHop()
        {
            using (TraceRouteClient client = new TraceRouteClient { Timeout = 5000, ResolveAddresses = true })
            {
                List<string> events = Record(client);
                TraceRouteReplyCollection replies = client.Tracert("127.0.0.1");
                // Loopback answers the first probe itself, so one hop holds all three times and
                // the resolved name.
                Assert.Equal(new[] { "hop 1", "time", "time", "time", "reply 127.0.0.1 localhost" }, events);
                Assert.Equal(1, replies.Count);
                // Each probe's time must be within the client's Timeout of 5000.
                Assert.All(replies[0].ReplyTimes, time => Assert.InRange(time, 0, 5000));
            }
        }

        // 144: TracertAsync through a router: the router's time exceeded answers, then the host's echo reply.
        [Fact]
        public void TraceThroughARouterListsEachHop()
        {
            using (TraceRouteClient client = new TraceRouteClient { Timeout = 3000 })
            {
                List<string> events = Record(client);
                Task<ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection>> completed = TracertCompleted(client);
                // Started from a thread without a synchronization context (xunit's runs posts out of
                // order), so the events come in order on the trace's thread, as a form's thread gets them.
                Task.Run(() => client.TracertAsync(Routers.Destination, "state"));
                // Two hops of three probes each fit well within this bound.
                Assert.True(completed.Wait(30000));
                ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection> e = completed.Result;
                Assert.Null(e.Error);
                Assert.Equal("state", e.UserState);
                Assert.Equal(2, e.Result.Count);
                Assert.Equal(IPAddress.Parse(Routers.Router), e.Result[0].Host);
                Assert.Equal(IPAddress.Parse(Routers.Destination), e.Result[1].Host);
                // Names aren't resolved here, so each reply string ends with an empty name.
                Assert.Equal(new[] { "hop 1", "time", "time", "time", "reply " + Routers.Router + " ",
                                     "hop 2", "time", "time", "time", "reply " + Routers.Destination + " " }, events);
            }
        }

        // 144: Stop during a trace whose probes get no answer ends it after the current probe.
        [Fact]
        public void StopEndsATraceWithoutAnswers()
        {
            // The short timeout keeps the unanswered probes quick.
            using (TraceRouteClient client = new TraceRouteClient { Timeout = 200 })
            {
                List<string> events = Record(client);
                // Added after Record, so "hop 2" is recorded before Stop runs, and the second hop
                // ends with no probes sent.
                client.HopStarting += (sender, e) => { if (e.Hop == 2) client.Stop(); };
                TraceRouteReplyCollection replies = client.Tracert(Routers.Silent);
                // Every hop-1 probe times out, and both hops report an empty host and name.
                Assert.Equal(new[] { "hop 1", "*", "*", "*", "reply  ", "hop 2", "reply  " }, events);
                Assert.Null(replies[1].Host);
                // An unanswered hop formats as its number, three stars and the timeout text.
                Assert.Equal("  2     *        *        *     Request timed out", replies[1].ToString());
            }
        }

        [Fact]
        public void UnknownHostGivesTheClientsError()
        {
            using (TraceRouteClient client = new TraceRouteClient())
            {
                Task<ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection>> completed = TracertCompleted(client);
                // Resolution fails for the unknown host, and the error arrives wrapped in a
                // TraceRouteException.
                client.TracertAsync(IcmpClientTests.UnknownHost, null);
                Assert.True(completed.Wait(15000));
                TraceRouteException error = Assert.IsType<TraceRouteException>(completed.Result.Error);
                Assert.IsAssignableFrom<SocketException>(error.InnerException);
            }
        }

        [Fact]
        public void PingWithoutAnswerTimesOut()
        {
            using (IcmpClient client = new IcmpClient { ServerAddress = Routers.Silent })
            {
                // The router blackholes Silent, so the echo can only time out.
                Assert.Equal(IcmpExceptionStatus.EchoReplyTimedOut, Assert.Throws<IcmpException>(() => client.Echo(1)).Status);
            }
        }
    }
}
