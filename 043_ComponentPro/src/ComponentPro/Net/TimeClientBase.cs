using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    /// <summary>
    /// The server settings shared by <see cref="NtpTimeClient"/>, <see cref="DaytimeClient"/> and <see cref="TimeClient"/>.
    /// </summary>
    public abstract class TimeClientBase : Component
    {
        private string _serverName;
        private int _serverPort;
        private int _timeout = 10000;

        /// <summary>
        /// Checks the licence and sets the protocol's default port.
        /// </summary>
        protected TimeClientBase(int defaultPort)
        {
            ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Netkit");
            _serverPort = defaultPort;
        }

        /// <summary>
        /// Gets or sets the host name or IP address of the time server.
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        /// <summary>
        /// Gets or sets the port of the time server.
        /// </summary>
        public int ServerPort
        {
            get { return _serverPort; }
            set
            {
                if (value <= IPEndPoint.MinPort || value > IPEndPoint.MaxPort)
                    throw new ArgumentOutOfRangeException("value", value, ErrorMessages.InvalidPort);
                _serverPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the time, in milliseconds, to wait for the server's answer.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", value, string.Format(ErrorMessages.InvalidTimeout, value));
                _timeout = value;
            }
        }

        internal IPEndPoint GetServerEndPoint()
        {
            if (string.IsNullOrEmpty(_serverName))
                throw new ArgumentException(string.Format(ErrorMessages.ParameterEmpty, "ServerName"));
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(_serverName);
            }
            catch (SocketException ex)
            {
                throw new TimeException(ex, TimeExceptionStatus.HostHasNoIP, _serverName);
            }
            if (addresses.Length == 0)
                throw new TimeException(TimeExceptionStatus.HostHasNoIP, _serverName);
            return new IPEndPoint(addresses[0], _serverPort);
        }

        internal TimeException CreateException(SocketException ex)
        {
            switch (ex.SocketErrorCode)
            {
                case SocketError.TimedOut:
                case SocketError.WouldBlock:
                    return new TimeException(ex, TimeExceptionStatus.TimedOut, _timeout);
                case SocketError.ConnectionRefused:
                case SocketError.ConnectionReset:
                    return new TimeException(ex, TimeExceptionStatus.NoTimeServer, _serverName);
            }
            return new TimeException(ex, TimeExceptionStatus.SocketError, ex.ErrorCode);
        }

        /// <summary>
        /// Connects to a TCP time service (RFC 867, RFC 868) and returns all it sends until it closes the connection.
        /// </summary>
        internal byte[] ReceiveFromStreamServer()
        {
            IPEndPoint server = GetServerEndPoint();
            try
            {
                using (Socket socket = new Socket(server.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    IAsyncResult connecting = socket.BeginConnect(server, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(_timeout))
                        throw new SocketException((int)SocketError.TimedOut);
                    socket.EndConnect(connecting);
                    socket.ReceiveTimeout = _timeout;

                    MemoryStream data = new MemoryStream();
                    byte[] buffer = new byte[256];
                    int read;
                    while ((read = socket.Receive(buffer)) > 0)
                        data.Write(buffer, 0, read);
                    return data.ToArray();
                }
            }
            catch (SocketException ex)
            {
                throw CreateException(ex);
            }
        }
    }
}
