/*
 * Gives TcpSocket Begin/End pairs for connecting, accepting and listening by running the matching
 * synchronous method inside an ApmAsyncResult tagged with a method name. Each End call must
 * receive the IAsyncResult returned by the Begin call with the same name, otherwise it throws
 * ArgumentException. When the operation failed, the stored exception comes back as the result, and
 * End turns it into a thrown ProxySocketException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Sockets;
using System.Net;


namespace ComponentPro.Net.WhoIs
{
    internal partial class TcpSocket : SocketBase, ISocketAsync
    {
        /// <summary>
        /// The getter always yields null and the setter discards any value.
        /// </summary>
        AsyncOperation ISocketAsync.AsyncOperation
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Packs the delegate and its arguments into an ApmAsyncResult, starts it with RunAsync and
        /// returns it at once; methodName is the tag End later checks.
        /// </summary>
        private IAsyncResult BeginAsyncOperation(AsyncCallback callback, object state, string methodName, Delegate syncMethod, params object[] parameters)
        {
            if (parameters == null)
                parameters = new object[1];
            ApmAsyncResult asyncResult = new ApmAsyncResult(methodName, syncMethod, callback, state, parameters);
            asyncResult.RunAsync();
            return asyncResult;
        }

        /// <summary>
        /// The name check rejects both foreign IAsyncResult objects and results from a different
        /// operation, such as passing a Listen result to EndConnect.
        /// </summary>
        private object EndAsyncOperation(IAsyncResult asyncResult, string methodName)
        {
            ApmAsyncResult apmAsyncResult = asyncResult as ApmAsyncResult;
            if (apmAsyncResult == null || apmAsyncResult.MethodName != methodName)
            {
                string message = String.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName);
                throw new ArgumentException(message, "asyncResult");
            }

            ClearAsyncResult(apmAsyncResult);

            // A failed operation stores its exception as the result instead of a return value.
            object result = apmAsyncResult.GetResult();
            Exception exception = result as Exception;
            if (exception != null)
            {
                ProxySocketException proxySocketException = exception as ProxySocketException;
                if (proxySocketException != null)
                {
                    // An existing ProxySocketException is rethrown as a new one with the same
                    // message, status and error code, keeping the original as the inner exception.
                    throw new ProxySocketException(proxySocketException.Message, proxySocketException.Status, proxySocketException.ErrorCode, proxySocketException);
                }
                // Any other exception is wrapped with status AsyncError.
                throw new ProxySocketException("Asynchronous call exception.", ProxySocketExceptionStatus.AsyncError, exception);
            }
            return result;
        }

        #region ISocketAsync Members

        public override IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state)
        {
            // A non-null host makes Connect resolve it by DNS and ignore the IPAddress.None
            // argument.
            return BeginAsyncOperation(callback, state, "Connect", (ConnectCallback)Connect, new object[] { host, IPAddress.None, port });
        }

        public override IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
        {
            // A null host makes Connect use the endpoint's address and port directly.
            return BeginAsyncOperation(callback, state, "Connect", (ConnectCallback)Connect, new object[] { null, endPoint.Address, endPoint.Port });
        }

        public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
        {
            return BeginAsyncOperation(callback, state, "Accept", (AcceptCallback)Accept);
        }

        public override IAsyncResult BeginListen(SocketBase localSocket, AsyncCallback callback, object state)
        {
            return BeginAsyncOperation(callback, state, "Listen", (ListenCallback)Listen, new object[] { localSocket });
        }

        public override void EndConnect(IAsyncResult asyncResult)
        {
            EndAsyncOperation(asyncResult, "Connect");
        }

        public override void EndAccept(IAsyncResult asyncResult)
        {
            EndAsyncOperation(asyncResult, "Accept");
        }

        public override IPEndPoint EndListen(IAsyncResult asyncResult)
        {
            // The result is the listener endpoint that Listen returned.
            return (IPEndPoint)EndAsyncOperation(asyncResult, "Listen");
        }

        #endregion
    }
}
