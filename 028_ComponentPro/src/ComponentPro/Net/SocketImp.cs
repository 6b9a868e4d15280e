namespace ComponentPro.Net
{
    // Summary:
    //     Represents a standard socket object on the .NET Compact Framework or .NET Framework     
    //     and provides complete encapsulation on the Socket class in the .NET Framework.
    //     With this class, you can use the synchronous or asynchronous data exchange 
    //     methods provided by the .NET Framework.
    // 
    internal class SocketImp : ProxyTcpImp, IAsyncOperationImp
    {
        private delegate void ConnectDelegate(string hostName, System.Net.IPAddress ipAddress, int port);
        private delegate void AcceptDelegate();
        private delegate System.Net.IPEndPoint ListenDelegate(ProxyTcpImp parent);

        private System.Net.Sockets.Socket bindedSocket;

        ComponentPro.AsyncOperation IAsyncOperationImp.AsyncOperation
        {
            get { return null; }
            set { }
        }

        private System.IAsyncResult BeginOperation(
            System.AsyncCallback callback, object state, string methodName, System.Delegate innerMethod, params object[] methodArguments)
        {
            //
            // Implement asynchronous function using delegates to 
            // encapsulate methods
            //
            if (methodArguments == null) methodArguments = new object[1];
            
            AsyncOperationAsyncResult asyncResult = new AsyncOperationAsyncResult(
                methodName, innerMethod, callback, state, methodArguments);
            
            // Start operation
            asyncResult.StartOperation();

            // Return
            return asyncResult;

        }

        private object EndOperation(System.IAsyncResult asyncResult, string methodName)
        {
            AsyncOperationAsyncResult outerResult = asyncResult as AsyncOperationAsyncResult;
            // Matching the stored method name stops a result from one operation, such as Connect,
            // from being ended through another End method, such as EndAccept.
            if (outerResult == null || outerResult.MethodName != methodName)
            {
                throw new System.ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName),
                    "asyncResult");
               
            }

            OnEndOperation(outerResult);
            // A failed operation comes back here as the exception object itself, not thrown, so
            // the result has to be type-tested before it is returned.
            object result = outerResult.HandleEnd();

            // Exception info
            System.Exception ex = result as System.Exception;

            // Extract exception information
            if (ex != null)
            {
                ProxySocketException socketException = ex as ProxySocketException;
                if (socketException != null)
                {
                    // Rethrowing a new ProxySocketException keeps the Status and ErrorCode and
                    // chains the original as the inner exception.
                    throw new ProxySocketException(
                        socketException.Message, socketException.Status, socketException.ErrorCode, socketException);
                }
                else
                {
                    // Any other failure is reported under the single AsyncError status, with the
                    // original kept as the inner exception.
                    throw new ProxySocketException("Asynchronous call exception.", ProxySocketExceptionStatus.AsyncError, ex);
                }
            }

            // Success
            return result;
        }

        /// <summary>
        /// Begin an asynchronous request for a remote host return.
        /// </summary>
        /// <param name="hostName">hostName</param>
        /// <param name="port">port</param>
        /// <returns>IAsyncResult</returns>
        public override System.IAsyncResult BeginConnect(string hostName, int port, System.AsyncCallback callback, object state)
        {
            // IConnect resolves hostName whenever it is not null, so the address argument plays no
            // part on this path.
            return BeginOperation(callback, state, "Connect", new ConnectDelegate(IConnect),
                hostName, System.Net.IPAddress.None, port);
        }

        /// <summary>
        /// Begin an asynchronous request for a remote host return.
        /// </summary>
        /// <param name="remoteEP">The System.Net.IPEndPoint of the remote host</param>
        /// <returns>IAsyncResult</returns>
        public override System.IAsyncResult BeginConnect(System.Net.IPEndPoint remoteEP, System.AsyncCallback callback, object state)
        {
            // A null hostName makes IConnect connect straight to this address with no DNS lookup.
            return BeginOperation(callback, state, "Connect", new ConnectDelegate(IConnect),
                null, remoteEP.Address, remoteEP.Port);
        }

        /// <summary>
        /// Begin an asynchronous request for client-socket sent
        /// </summary>
        /// <returns>IAsyncResult</returns>
        public override System.IAsyncResult BeginAccept(System.AsyncCallback callback, object state)
        {
            return BeginOperation(callback, state, "Accept", new AcceptDelegate(IAccept));
        }

        /// <summary>
        /// Begin an asynchronous operation that creates a listen socket
        /// </summary>
        /// <param name="parent">
        /// A Socket object whose local address the listen socket binds to.
        /// </param>
        /// <returns>IAsyncResult</returns>
        public override System.IAsyncResult BeginListen(ProxyTcpImp parent, System.AsyncCallback callback, object state)
        {
            return BeginOperation(callback, state, "Listen", new ListenDelegate(IListen), parent);
        }

        /// <summary>
        /// Return a destination host after ending the operation
        /// </summary>
        /// <param name="asyncResult"></param>
        public override void EndConnect(System.IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, "Connect");
        }

        /// <summary>
        /// Return a client-socket after ending the operation
        /// </summary>
        /// <param name="asyncResult"></param>
        public override void EndAccept(System.IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, "Accept");
        }

        /// <summary>
        /// Return an IP address after ending the operation
        /// </summary>
        /// <param name="asyncResult"></param>
        public override System.Net.IPEndPoint EndListen(System.IAsyncResult asyncResult)
        {
            return (System.Net.IPEndPoint)this.EndOperation(asyncResult, "Listen");
        }

        internal void IConnect(string hostName, System.Net.IPAddress ipAddress, int port)
        {
            System.Net.IPEndPoint remoteEP;
            // If the client provided a host name, search for an associated address
            if (hostName != null)
            {
                System.Net.IPHostEntry remoteHost;
                try
                {
                    remoteHost = System.Net.Dns.GetHostEntry(hostName);
                }
                catch (System.Exception ex)
                {
                    // Lookup failures get UnknownHost rather than ConnectionFailed, so callers can
                    // tell a bad name from an unreachable host.
                    throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.UnknownHost, ex);
                }
                remoteEP = ConvertHelper.ParseHostAddress(remoteHost, port);
            }
            else remoteEP = new System.Net.IPEndPoint(ipAddress, port);

            // Execute connect
            ExpireSocketImp();
            // The socket is created for the resolved endpoint's address family, so an IPv6 result
            // gets an IPv6 socket.
            this.SetSocket(CreateSocket(remoteEP.AddressFamily), true);
            try
            {
                m_Socket.Connect(remoteEP);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // The socket that failed to connect is expired so that it does not stay attached
                // to this object.
                ExpireSocketImp();
                throw new ProxySocketException(ex, ProxySocketExceptionStatus.ConnectionFailed);
            }
            catch (System.Exception ex)
            {
                throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.ConnectionFailed, ex);
            }
        }

        public System.Net.IPEndPoint IListen(ProxyTcpImp parent)
        {
            try
            {
                // The parent must already have a bound socket, because its LocalEndPoint supplies
                // the address to listen on.
                System.Net.IPEndPoint bindIP = (System.Net.IPEndPoint)parent.m_Socket.LocalEndPoint;
                this.bindedSocket = CreateSocket(bindIP.AddressFamily);
                UtilityHelper.Bind(bindedSocket, bindIP.Address);
                // A backlog of 0 is enough because only one incoming connection is ever accepted.
                bindedSocket.Listen(0);
                // The endpoint is read back after binding so that the caller receives the port
                // that was actually bound.
                return (System.Net.IPEndPoint)bindedSocket.LocalEndPoint;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw new ProxySocketException(ex);
            }
        }

        public void IAccept()
        {
            try
            {
                // This blocks until a peer connects; the asynchronous path runs it through
                // BeginOperation.
                System.Net.Sockets.Socket tempSocket = this.bindedSocket.Accept();

                this.SetSocket(tempSocket, false);
                // The listener is closed after the first accept, so a later accept needs a new
                // IListen.
                this.bindedSocket.Close();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw new ProxySocketException(ex);
            }
        }

        public override void Close()
        {
            base.Close();

            // Either socket may never have been created, for example a connect-only object has no
            // listener, hence the null checks.
            if (this.bindedSocket != null) this.bindedSocket.Close();
            if (this.m_Socket != null) this.m_Socket.Close();
        }
    }
}
