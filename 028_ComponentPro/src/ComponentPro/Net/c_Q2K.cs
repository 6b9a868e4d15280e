/*
 * Presents an SSH channel through the socket-like c_UNC interface. Connecting opens a TCP/IP
 * tunnel channel on the existing SSH connection to the given host and port; send, receive, poll
 * and close then go to that channel. Asynchronous connect hands the operation to c_L8, and ending
 * it wraps any failure in a SecureShellException. Listening, accepting and asynchronous send and
 * receive throw NotSupportedException. _channel is set by the channel constructor or a connect
 * call; until then, sends and receives throw InvalidOperationException.
 */
using System;
using System.Net.Sockets;
using System.Net;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    /// <summary>
    /// SSH channel converted to socket-alike interface.
    /// See comments on 'c_UNC' abstract class.
    /// </summary>
    internal class c_Q2K : c_UNC, c_M
    {
        /// <summary>
        /// The SSH connection tunnels are opened on; closing this wrapper leaves it open.
        /// </summary>
        private readonly SecureShellConnection _connection;
        /// <summary>
        /// Null until a connect call or the channel constructor sets it.
        /// </summary>
        private SecureShellChannel _channel;

        #region constructors
        internal c_Q2K(SecureShellConnection connection)
        {
            _connection = connection;
        }


        internal c_Q2K(SecureShellChannel channel)
        {
            // Takes the connection from the channel itself, so both fields refer to the same
            // session.
            _connection = channel.c_YSC;
            _channel = channel;
        }
        #endregion

        #region properties
        AsyncOperation c_M.c_FA
        {
            // No async operation is exposed; assignments are discarded.
            get { return null; }
            set { }
        }

        public override c_MWC c_FQH
        {
            // Delegates to the connection.
            get { return _connection.c_R9K(); }
        }

        private static readonly System.Reflection.MethodInfo ConnectEndPointMethod = typeof(c_Q2K).GetMethod("Connect", new Type[] { typeof(EndPoint) });
        private static readonly System.Reflection.MethodInfo ConnectHostPortMethod = typeof(c_Q2K).GetMethod("Connect", new Type[] { typeof(string), typeof(int) });

        /// <summary>
        /// Gets or sets the length of time the connection attempt should be continued before a 'c_OXN'
        /// exception is thrown.
        /// We just ignore the specified timeout.
        /// </summary>
        public override int c_D5
        {
            // Reports the connection's timeout rather than a per-socket value.
            get { return _connection.Timeout; }
            set { }
        }

        /// <summary>
        /// Gets the number of bytes received is available for reading.
        /// </summary>
        public override int c_W5
        {
            get
            {
                // Loops until there is data or a reason to stop, so reading c_W5 can block.
                while (true)
                {
                    // Buffered data is reported first, so bytes received before the channel closed
                    // are still returned.
                    int available = _channel.Available;
                    if (available > 0)
                    {
                        return available;
                    }

                    // A channel that is no longer connected and holds no data reports 0 instead of
                    // waiting.
                    if (_channel.State != SecureShellChannelState.Connected)
                    {
                        return 0;
                    }

                    // Also stops when the connection's c_T9K flag is false.
                    if (!_connection.c_T9K)
                    {
                        return 0;
                    }

                    // blocking
                    _channel.c_ZMC();
                    // After c_ZMC and c_QAM(false), the loop re-checks Available and State.
                    _channel.c_QAM(false);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the channel is connected or still has data available for reading.
        /// </summary>
        public override bool c_ZAA
        {
            get
            {
                if (_channel == null)
                {
                    return false;
                }

                // Uses c_W5, which may wait: a connected but idle channel makes this property
                // block until data arrives or the channel or connection stops.
                if (c_W5 > 0)
                {
                    return true;
                }

                return _channel.State == SecureShellChannelState.Connected;
            }
        }

        /// <summary>
        /// For compatibility with anothers socket wrappers.
        /// </summary>
        public override EndPoint c_YAA
        {
            get { return null; }
        }


        /// <summary>
        /// For compatibility with anothers socket wrappers.
        /// </summary>
        public override EndPoint c_XAA
        {
            get { return null; }
        }
        #endregion

        public override c_XWC c_WWC()
        {
            // Unlike c_ZAA, this reads Available directly and never waits: no channel gives c_WJA,
            // while buffered data or a connected state gives c_ZAA.
            if (_channel == null)
            {
                return c_XWC.c_WJA;
            }

            if (_channel.Available > 0)
            {
                return c_XWC.c_ZAA;
            }

            if (_channel.State == SecureShellChannelState.Connected)
            {
                return c_XWC.c_ZAA;
            }

            return c_XWC.c_WJA;
        }

        public override bool c_YWC(int microSeconds, System.Net.Sockets.SelectMode mode)
        {
            // Passes straight to the channel's Poll.
            return _channel.Poll(microSeconds, mode);
        }

        #region c_Q8 Connect
        /// <summary>
        /// Establishes a connection to a endPoint and opens channel.
        /// </summary>
        /// <param name="endPoint"></param>
        public override void c_W8(EndPoint endPoint)
        {
            // Other endpoint types are rejected; the address goes to the tunnel in its text form.
            IPEndPoint ipEndPoint = endPoint as IPEndPoint;
            if (ipEndPoint == null)
            {
                throw new ArgumentException("Only IPEndPoint is supported at the moment.");
            }

            // Replaces _channel with the newly opened tunnel channel.
            _channel = _connection.OpenTcpIpTunnel(ipEndPoint.Address.ToString(), ipEndPoint.Port);
        }

        /// <summary>
        /// Establishes a connection to a remote host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public override void c_W8(string host, int port)
        {
            _channel = _connection.OpenTcpIpTunnel(host, port);
        }

        /// <summary>
        /// Begins an asynchronous request for a remote host connection.
        /// </summary>
        public override IAsyncResult c_J5(EndPoint endPoint, AsyncCallback callback, object state)
        {
            IPEndPoint ipEndPoint = endPoint as IPEndPoint;
            if (ipEndPoint == null)
            {
                throw new ArgumentException("Only IPEndPoint is supported at the moment.");
            }

#pragma warning disable 618
            c_L8 asyncResult = new c_L8(this, ConnectEndPointMethod, callback, state, endPoint);
            asyncResult.c_N8();
#pragma warning restore 618
            return asyncResult;
        }

        /// <summary>
        /// Async version of 'Connect' method.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public override IAsyncResult c_J5(string host, int port, AsyncCallback callback, object state)
        {
#pragma warning disable 618
            // Same pattern as the endpoint overload, with host and port as the arguments.
            c_L8 asyncResult = new c_L8(this, ConnectHostPortMethod, callback, state, host, port);
            asyncResult.c_N8();
#pragma warning restore 618
            return asyncResult;
        }

        public override void c_P5(System.IAsyncResult asyncResult)
        {
            // Passes ConnectEndPointMethod to EndOperation for either connect overload.
            EndOperation(this, asyncResult, ConnectEndPointMethod);
        }
        #endregion


        /// <summary>
        /// This member and the ones after it up to c_X8 throw NotSupportedException; c_J6 and c_HAA
        /// use the "not supported" wording.
        /// </summary>
        public override System.IAsyncResult c_N5(c_UNC socket, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }


        public override EndPoint c_Q5(System.IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }


        public override IAsyncResult c_O5(AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public override c_UNC c_R5(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public override IAsyncResult c_J6(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        public override int c_HAA(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method or operation is not supported.");
        }

        public override IAsyncResult c_KAA(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public override int c_MAA(System.IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public override EndPoint c_Y8(c_UNC socket)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public override c_UNC c_X8()
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        #region send & receive
        /// <summary>
        /// Sends data to a connected socket.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="socketFlags"></param>
        /// <returns></returns>
        public override int c_E9(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            // Sending before a channel exists throws instead of reaching the connection.
            if (_channel == null)
            {
                throw new InvalidOperationException("Socket is not connected.");
            }

            // Returns whatever count the channel's Send reports.
            return _channel.Send(buffer, offset, size);
        }

        /// <summary>
        /// Receives data from a bound socket.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="socketFlags"></param>
        /// <returns></returns>
        public override int c_JAA(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            if (_channel == null)
            {
                throw new InvalidOperationException("Socket is not connected.");
            }

            // Returns the count the channel's Receive reports.
            return _channel.Receive(buffer, offset, size);
        }
        #endregion

        /// <summary>
        /// Disables sends and receives on a c_UNC.
        /// </summary>
        /// <param name="how"></param>
        public override void c_LAA(SocketShutdown how)
        {
            // do nothing
        }

        /// <summary>
        /// Closes only the channel; the SSH connection stays open.
        /// </summary>
        public override void c_S5()
        {
            if (_channel != null)
            {
                _channel.Close();
            }
        }

        static object EndOperation(object target, IAsyncResult asyncResult, System.Reflection.MethodInfo method)
        {
            // Expects the c_L8 instance that c_J5 returned.
            c_L8  result = asyncResult as c_L8 ;

#pragma warning disable 618
            // c_HV returns either the operation's result or the exception it raised, as an object.
            object returnValue = result.c_HV(target, method);
#pragma warning restore 618

            Exception exception = returnValue as Exception;
            if (exception != null)
            {
                SecureShellException sshException = exception as SecureShellException;
                if (sshException != null)
                {
                    // An SSH error keeps its c_JYK and c_D6K values and becomes the inner
                    // exception of a new SecureShellException.
                    throw new SecureShellException(sshException.c_JYK, sshException.c_D6K, exception.Message, exception);
                }

                // Any other exception is wrapped with c_OTK.c_Y2K and false, keeping the original
                // as the inner exception.
                throw new SecureShellException(c_OTK.c_Y2K, false, exception.Message, exception);
            }

            // With no exception, the operation's result is returned.
            return returnValue;
        }
    }
}
