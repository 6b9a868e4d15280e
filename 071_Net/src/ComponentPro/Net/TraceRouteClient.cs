using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
    delegate bool TracertDelegate(string hostNameOrNetworkAddress);

    /// <summary>
    /// Traces the route to a host: echo requests go out with a time to live of 1, 2, 3... (three per
    /// hop) until the host answers, and each router on the way answers with a time exceeded message.
    /// </summary>
    public class TraceRouteClient : Component, IAsyncOperationOwner
    {
        private const int MaximumHops = 30;

        private const int ProbesPerHop = 3;

        private readonly IcmpClient icmpClient = new IcmpClient();

        private int timeout = 5000;

        private bool resolveAddresses;

        private volatile bool stopRequested;

        public TraceRouteClient()
        {
        }

        public TraceRouteClient(IContainer container)
        {
            container.Add(this);
        }

        AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }

        /// <summary>
        /// The milliseconds to wait for the answer to each probe.
        /// </summary>
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        /// <summary>
        /// Whether the host names of the hops are looked up.
        /// </summary>
        public bool ResolveAddresses
        {
            get
            {
                return resolveAddresses;
            }
            set
            {
                resolveAddresses = value;
            }
        }

        /// <summary>
        /// Occurs before the probes of a hop are sent.
        /// </summary>
        public event TraceRouteHopStartingEventHandler HopStarting;

        /// <summary>
        /// Occurs for each probe, with its reply time in milliseconds or -1 when it got no answer.
        /// </summary>
        public event TraceRouteReplyPacketReceivedEventHandler ReplyPacketReceived;

        /// <summary>
        /// Occurs when all probes of a hop are done.
        /// </summary>
        public event TraceRouteReplyReceivedEventHandler ReplyReceived;

        /// <summary>
        /// Occurs when an asynchronous trace completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<TraceRouteReplyCollection> TracertCompleted;

        /// <summary>
        /// Traces the route to the host and returns one reply per hop. Stop ends it after the current probe.
        /// </summary>
        public TraceRouteReplyCollection Tracert(string hostNameOrNetworkAddress)
        {
            stopRequested = false;
            IPAddress address;
            try
            {
                address = IcmpClient.GetIPv4Address(hostNameOrNetworkAddress);
            }
            catch (SocketException ex)
            {
                throw new TraceRouteException(ex.Message, ex);
            }
            icmpClient.ServerAddress = address.ToString();
            AsyncOperation asyncOp = ((IAsyncOperationOwner)this).CurrentOperation;
            TraceRouteReplyCollection replies = new TraceRouteReplyCollection();
            EchoMessage request = new EchoMessage(IcmpClient.EchoData);
            bool reached = false;
            bool unreachable = false;
            for (int hop = 1; hop <= MaximumHops && !reached && !unreachable && !stopRequested; hop++)
            {
                Raise(asyncOp, OnHopStarting, new TraceRouteHopStartingEventArgs(hop, asyncOp));
                TraceRouteReply reply = new TraceRouteReply(hop);
                icmpClient.TimeToLive = hop;
                for (int probe = 0; probe < ProbesPerHop && !stopRequested; probe++)
                {
                    request.IncrementSequenceNumber();
                    Stopwatch watch = Stopwatch.StartNew();
                    icmpClient.Send(request);
                    IcmpMessage response = icmpClient.ReceiveResponse(request, timeout);
                    int replyTime = -1;
                    if (response != null)
                    {
                        replyTime = (int)watch.ElapsedMilliseconds;
                        reply.ReplyTimes[probe] = replyTime;
                        IcmpMessageType type = (IcmpMessageType)response.MessageType;
                        IPAddress source = new IPAddress(response.IpHeader.SourceAddress);
                        reached |= reply.Update(type, response.Code, source, resolveAddresses && reply.Host == null);
                        unreachable |= type == IcmpMessageType.DestinationUnreachable;
                    }
                    Raise(asyncOp, OnReplyPacketReceived, new TraceRouteReplyPacketReceivedEventArgs(replyTime, asyncOp));
                }
                replies.Add(reply);
                Raise(asyncOp, OnReplyReceived, new TraceRouteReplyReceivedEventArgs(reply, asyncOp));
            }
            return replies;
        }

        /// <summary>
        /// Runs Tracert on a pool thread and raises TracertCompleted with its replies or error.
        /// </summary>
        public Task<TraceRouteReplyCollection> TracertAsync(string hostNameOrNetworkAddress, object userState)
        {
            return AsyncHelper.RunAsync<TraceRouteReplyCollection>(this, OnTracertCompleted, userState, InvokeMethod, 0, hostNameOrNetworkAddress);
        }

        /// <summary>
        /// Ends a running trace after its current probe.
        /// </summary>
        public void Stop()
        {
            stopRequested = true;
        }

        /// <summary>
        /// Calls Tracert through its cached MethodInfo, throwing its own exception rather than the
        /// reflection wrapper.
        /// </summary>
        private static object InvokeMethod(object owner, AsyncOperation operation, int methodId, params object[] args)
        {
            try
            {
                return TraceRouteMethods.Tracert.Invoke(owner, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Raises an event on the caller's context (a form's thread) in an asynchronous call; at once,
        /// in order, when the call is synchronous or its caller has no such context.
        /// </summary>
        private static void Raise<TEventArgs>(AsyncOperation asyncOp, Action<TEventArgs> raise, TEventArgs e)
        {
            if (asyncOp == null || asyncOp.SynchronizationContext.GetType() == typeof(SynchronizationContext))
            {
                raise(e);
            }
            else
            {
                asyncOp.Post(state => raise((TEventArgs)state), e);
            }
        }

        protected virtual void OnHopStarting(TraceRouteHopStartingEventArgs e)
        {
            TraceRouteHopStartingEventHandler handler = HopStarting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnReplyPacketReceived(TraceRouteReplyPacketReceivedEventArgs e)
        {
            TraceRouteReplyPacketReceivedEventHandler handler = ReplyPacketReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnReplyReceived(TraceRouteReplyReceivedEventArgs e)
        {
            TraceRouteReplyReceivedEventHandler handler = ReplyReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTracertCompleted(object sender, ExtendedAsyncCompletedEventArgs<TraceRouteReplyCollection> e)
        {
            ExtendedAsyncCompletedEventHandler<TraceRouteReplyCollection> handler = TracertCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                icmpClient.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

internal static class TraceRouteMethods
{
    public static readonly MethodInfo Tracert;

    /// <summary>
    /// Looks up TraceRouteClient.Tracert(string) by reflection once, when the class is first used.
    /// If no such overload exists, Tracert stays null.
    /// </summary>
    static TraceRouteMethods()
    {
        Type type = typeof(ComponentPro.Net.TraceRouteClient);
        Tracert = type.GetMethod("Tracert", new Type[] { typeof(string) });
    }
}
