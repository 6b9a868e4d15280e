using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
    /// <summary>
    /// Gets the time, the clock offset and the round-trip delay from an NTP/SNTP server (RFC 5905, RFC 4330) over UDP.
    /// </summary>
    public class NtpTimeClient : TimeClientBase, IAsyncOperationOwner
    {
        /// <summary>
        /// The NTP port.
        /// </summary>
        public const int DefaultPort = 123;

        private const int ProtocolVersion = 4;

        private AsyncOperation _currentOperation;

        /// <summary>
        /// Initializes a new instance of the <see cref="NtpTimeClient"/> class.
        /// </summary>
        public NtpTimeClient()
            : base(DefaultPort)
        { }

        AsyncOperation IAsyncOperationOwner.CurrentOperation
        {
            get { return _currentOperation; }
            set { _currentOperation = value; }
        }

        /// <summary>
        /// Sends a client request to the server and returns its checked reply.
        /// </summary>
        public NtpMessage GetTime()
        {
            IPEndPoint server = GetServerEndPoint();
            NtpMessage request;
            byte[] buffer = new byte[1024];
            int count;
            DateTime arrival;
            try
            {
                using (Socket socket = new Socket(server.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    // A connected socket takes datagrams from the server only and reports an ICMP port unreachable.
                    socket.Connect(server);
                    socket.ReceiveTimeout = Timeout;
                    request = new NtpMessage(ProtocolVersion, DateTime.UtcNow);
                    socket.Send(request.ToBytes());
                    count = socket.Receive(buffer);
                    arrival = DateTime.UtcNow;
                }
            }
            catch (SocketException ex)
            {
                throw CreateException(ex);
            }

            NtpMessage reply = new NtpMessage(buffer, count);
            if (reply.Mode != NtpMessage.ServerMode)
                throw new TimeException(TimeExceptionStatus.InvalidNtpMode, reply.Mode);
            // RFC 4330, section 5: the reply must carry the request's transmit time back, and a time of its own.
            if (reply.OriginateValue != request.TransmitValue || reply.TransmitValue == 0)
                throw new TimeException(TimeExceptionStatus.InvalidTimestamp);
            // A kiss-o'-death (stratum 0) or an unsynchronized server (leap indicator 3) gives no time.
            if (reply.Stratum == 0 || reply.LeapIndicator == 3)
                throw new TimeException(TimeExceptionStatus.NoTimeServer, ServerName);
            reply.DestinationValue = NtpMessage.ToTimestamp(arrival);
            return reply;
        }

        /// <summary>
        /// Occurs when an asynchronous <see cref="GetTimeAsync"/> request completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<NtpMessage> GetTimeCompleted;

        /// <summary>
        /// Raises the <see cref="GetTimeCompleted"/> event.
        /// </summary>
        protected virtual void OnGetTimeCompleted(object sender, ExtendedAsyncCompletedEventArgs<NtpMessage> e)
        {
            GetTimeCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// Runs <see cref="GetTime"/> on another thread; the <see cref="GetTimeCompleted"/> event reports the result.
        /// </summary>
        /// <param name="userToken">A user-defined object passed to the completion event.</param>
        public Task<NtpMessage> GetTimeAsync(object userToken = null)
        {
            return AsyncHelper.RunAsync<NtpMessage>(this, OnGetTimeCompleted, userToken, GetTimeRoutine, 0);
        }

        private static object GetTimeRoutine(object owner, AsyncOperation asyncOperation, int methodId, params object[] args)
        {
            return ((NtpTimeClient)owner).GetTime();
        }
    }
}
