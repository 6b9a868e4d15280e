using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
    /// <summary>
    /// Sends ICMP messages to ServerAddress over a raw IPv4 socket (root or CAP_NET_RAW) and receives
    /// the replies. Echo pings the server; EchoAsync runs Echo on a pool thread and raises EchoCompleted.
    /// </summary>
    public class IcmpClient : Component, IAsyncOperationOwner
    {
        /// <summary>
        /// The 32-byte payload of the echo requests that Echo(int) builds.
        /// </summary>
        internal static readonly byte[] EchoData = System.Text.Encoding.ASCII.GetBytes("abcdefghijklmnopqrstuvwabcdefghi");

        private Socket socket;

        private int identifier;

        private int sequenceNumber = 1;

        private string serverAddress;

        /// <summary>
        /// The name ServerAddress held when it was last resolved, and the address it gave.
        /// </summary>
        private string resolvedName;

        private IPAddress resolvedAddress;

        AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }

        /// <summary>
        /// The identifier of the echo requests that Echo(int) sends.
        /// </summary>
        public int Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = ByteOrder.LowWord(value);
            }
        }

        /// <summary>
        /// The sequence number of the next echo request that Echo(int) sends; each request increments it.
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
            set
            {
                sequenceNumber = ByteOrder.LowWord(value);
            }
        }

        /// <summary>
        /// The host name or IPv4 address the messages are sent to.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return serverAddress;
            }
            set
            {
                serverAddress = value;
            }
        }

        /// <summary>
        /// Occurs when an asynchronous echo completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<EchoReplyMessage> EchoCompleted;

        private Socket Socket
        {
            get
            {
                if (socket == null)
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);
                }
                return socket;
            }
        }

        /// <summary>
        /// The time to live of the datagrams sent from now on.
        /// </summary>
        internal int TimeToLive
        {
            set
            {
                Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, value);
            }
        }

        /// <summary>
        /// Returns the first IPv4 address of a host name or address text; throws SocketException when
        /// the name does not resolve to one.
        /// </summary>
        internal static IPAddress GetIPv4Address(string hostNameOrAddress)
        {
            IPAddress address;
            if (IPAddress.TryParse(hostNameOrAddress, out address) && address.AddressFamily == AddressFamily.InterNetwork)
            {
                return address;
            }
            foreach (IPAddress hostAddress in Dns.GetHostAddresses(hostNameOrAddress))
            {
                if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    return hostAddress;
                }
            }
            throw new SocketException((int)SocketError.HostNotFound);
        }

        private IPAddress ResolveServerAddress()
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new IcmpException(IcmpExceptionStatus.ServerAddressIsNotSpecified);
            }
            if (serverAddress != resolvedName)
            {
                try
                {
                    resolvedAddress = GetIPv4Address(serverAddress);
                }
                catch (SocketException ex)
                {
                    throw new IcmpException(ex.Message, ex);
                }
                resolvedName = serverAddress;
            }
            return resolvedAddress;
        }

        /// <summary>
        /// Sends an ICMP message to ServerAddress.
        /// </summary>
        public void Send(IcmpMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            IPAddress address = ResolveServerAddress();
            Socket.SendTo(message.ToByteArray(), new IPEndPoint(address, 0));
        }

        /// <summary>
        /// Waits for the next ICMP datagram and returns its message.
        /// </summary>
        public IcmpMessage Receive()
        {
            byte[] buffer = new byte[65536];
            int count = Socket.Receive(buffer);
            int index = 0;
            return IcmpMessage.Create(buffer, ref index, ref count);
        }

        /// <summary>
        /// Receives until a message answers the request and returns it, or null when none came within
        /// timeout milliseconds. Datagrams that answer other requests or that cannot be parsed (a raw
        /// socket sees every ICMP datagram of the machine) are skipped.
        /// </summary>
        internal IcmpMessage ReceiveResponse(IcmpMessage request, int timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                long remaining = timeout - watch.ElapsedMilliseconds;
                if (remaining <= 0 || !Socket.Poll((int)(remaining * 1000), SelectMode.SelectRead))
                {
                    return null;
                }
                IcmpMessage response;
                try
                {
                    response = Receive();
                }
                catch (IcmpException)
                {
                    continue;
                }
                if (request.IsMessage(response))
                {
                    return response;
                }
            }
        }

        /// <summary>
        /// Sends the echo message to ServerAddress and returns its echo reply.
        /// </summary>
        /// <param name="timeout">The seconds to wait for the reply.</param>
        /// <param name="message">The echo request.</param>
        public EchoReplyMessage Echo(int timeout, EchoMessage message)
        {
            ResolveServerAddress();
            Stopwatch watch = Stopwatch.StartNew();
            Send(message);
            IcmpMessage response = ReceiveResponse(message, timeout * 1000);
            if (response == null)
            {
                throw new IcmpException(IcmpExceptionStatus.EchoReplyTimedOut);
            }
            EchoReplyMessage reply = response as EchoReplyMessage;
            if (reply == null)
            {
                throw new IcmpException(IcmpExceptionStatus.UnexpectedReplyMessage, (IcmpMessageType)response.MessageType);
            }
            reply.responseTime = watch.Elapsed;
            return reply;
        }

        /// <summary>
        /// Sends an echo request with Identifier, SequenceNumber and a 32-byte payload to ServerAddress
        /// and returns its echo reply.
        /// </summary>
        /// <param name="timeout">The seconds to wait for the reply.</param>
        public EchoReplyMessage Echo(int timeout)
        {
            EchoMessage message = new EchoMessage(EchoData);
            message.Identifier = identifier;
            message.SequenceNumber = sequenceNumber;
            SequenceNumber = sequenceNumber + 1;
            return Echo(timeout, message);
        }

        /// <summary>
        /// Runs Echo(timeout) on a pool thread and raises EchoCompleted with its reply or error.
        /// </summary>
        public Task<EchoReplyMessage> EchoAsync(int timeout, object userState)
        {
            return AsyncHelper.RunAsync<EchoReplyMessage>(this, OnEchoCompleted, userState, InvokeMethod, 0, timeout);
        }

        /// <summary>
        /// Calls Echo(int) through its cached MethodInfo, throwing its own exception rather than the
        /// reflection wrapper.
        /// </summary>
        private static object InvokeMethod(object owner, AsyncOperation operation, int methodId, params object[] args)
        {
            try
            {
                return IcmpClientMethods.Echo.Invoke(owner, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Raises the EchoCompleted event.
        /// </summary>
        protected virtual void OnEchoCompleted(object sender, ExtendedAsyncCompletedEventArgs<EchoReplyMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<EchoReplyMessage> handler = EchoCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && socket != null)
            {
                socket.Close();
                socket = null;
            }
            base.Dispose(disposing);
        }
    }
}
