/*
 * Makes direct socket connections for the c_DA operations: connecting, listening and accepting.
 * Each Begin method wraps a private delegate and its arguments in a c_YA result tagged with a
 * request-type string. Each End method checks that tag, passes the result to c_ASA, and rethrows
 * any stored exception as a ProxySocketException. A listen must come before an accept: c_CVA opens
 * listenerSocket on the control socket's local address, and c_BVA takes one connection from it.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

using ComponentPro;
using ComponentPro.Net;

internal class c_GA: c_DA, c_B {
    /// <summary>
    /// Set by c_CVA and read by c_BVA; it stays null until a listen has run.
    /// </summary>
    private Socket listenerSocket;
    #region (delegates)
    private delegate void ConnectDelegate(string host, IPAddress address, int port);
    private delegate void AcceptDelegate();
    private delegate IPEndPoint ListenDelegate(c_DA controlSocket);
    #endregion
    #region (interface c_B) AsyncOperation	[read/write][property] Member
    /// <summary>
	/// Gets or sets the status of an asynchronous operation.
	/// </summary>
	AsyncOperation c_B.c_ABA {
        // The getter always returns null and the setter discards its value, so no operation state
        // is kept here.
        get {
            return null;
		}
		set {	// do nothing.
		}
	}
	#endregion
	#region Begin-End pattern
	private IAsyncResult BeginInvoke(AsyncCallback callback, object state,
            string requestType, Delegate dlgt, params object[] args) {
		// A null params array becomes a one-element array holding null, so the delegate still
		// receives a single argument.
		if (args == null) {
		    object[] o = new object[1];
		    args = o;
		}
		// The requestType string tags the result so EndInvoke can reject a result from a different
		// Begin method.
		c_YA result = new c_YA(requestType, dlgt, callback, state, args);
		result.c_WUA();
		return result;
	}
	private object EndInvoke(IAsyncResult asyncResult, string requestType) {
	    c_YA result = asyncResult as c_YA;
	    // For example, passing a Connect result to c_PSA throws, because "Connect" does not equal
	    // "Accept".
	    if (result == null || result.c_R3 != requestType) {
	        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                    "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", requestType),
                        "asyncResult");
	    }
	    c_ASA(result);
	    // c_EQA returns either the delegate's return value or an Exception. A ProxySocketException
	    // is rewrapped with its Message, Status and ErrorCode and the original as inner exception;
	    // any other exception becomes AsyncError.
	    object o = result.c_EQA();
	    Exception exception = o as Exception;
	    if (exception != null) {
	        ProxySocketException proxySocketException = exception as ProxySocketException;
	        if (proxySocketException != null) {
	            throw new ProxySocketException(proxySocketException.Message, proxySocketException.Status, proxySocketException.ErrorCode, proxySocketException);
	        }
	        throw new ProxySocketException("Asynchronous call exception.", ProxySocketExceptionStatus.AsyncError, exception);
	    }
	    return o;
	}
	#endregion
    #region (interface c_DA adapter) methods for client
    public override IAsyncResult c_GSA(string host, int port, AsyncCallback callback, object state) {
        // IPAddress.None is ignored here because c_AVA uses the host whenever it is non-null; the
        // endpoint overload passes a null host so its address is used directly.
        return BeginInvoke(callback, state, "Connect", new ConnectDelegate(c_AVA), host, IPAddress.None, port);
    }
    public override IAsyncResult c_GSA(IPEndPoint endPoint, AsyncCallback callback, object state) {
        return BeginInvoke(callback, state, "Connect", new ConnectDelegate(c_AVA), null, endPoint.Address, endPoint.Port);
    }
    public override void c_NSA(IAsyncResult asyncResult) {
        EndInvoke(asyncResult, "Connect");
    }
    #endregion
    #region (interface c_DA adapter) methods for server
    public override IAsyncResult c_LSA(AsyncCallback callback, object state) {
        return BeginInvoke(callback, state, "Accept", new AcceptDelegate(c_BVA));
    }
    public override IAsyncResult c_MSA(c_DA controlSocket, AsyncCallback callback, object state) {
        return BeginInvoke(callback, state, "Listen", new ListenDelegate(c_CVA), controlSocket);
    }
    public override void c_PSA(IAsyncResult asyncResult) {
        EndInvoke(asyncResult, "Accept");
    }
    public override IPEndPoint c_OSA(IAsyncResult asyncResult) {
        return (IPEndPoint)EndInvoke(asyncResult, "Listen");
    }
    #endregion
    #region (internal methods) connect, listen, accept
    internal void c_AVA(string host, IPAddress address, int port) {
        IPEndPoint ipe;
        // A failed DNS lookup becomes UnknownHost; c_MA.c_WSA picks the endpoint from the host
        // entry and port.
        if (host != null) {
            IPHostEntry hostEntry;
            try {
                hostEntry = Dns.GetHostEntry(host);
            } catch (Exception e) {
                throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.UnknownHost, e);
            }
            ipe = c_MA.c_WSA(hostEntry, port);
        } else {
            ipe = new IPEndPoint(address, port);
        }
        
        // c_ZQA is given the endpoint's address family, so the socket passed to c_BRA matches the
        // target before c_XQA connects.
        c_BRA(c_ZQA(ipe.AddressFamily), true);
        try {
            c_XQA.Connect(ipe);
        } catch (SocketException e) {
            throw new ProxySocketException(e, ProxySocketExceptionStatus.ConnectionFailed);
        } catch (Exception e) {
            throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectionFailed, e);
        }
    }
    public IPEndPoint c_CVA(c_DA controlSocket) {
        try {
            // The listener takes the control socket's local address, and the bound LocalEndPoint
            // is returned so the caller learns the actual port.
            IPEndPoint ep = (IPEndPoint)controlSocket.c_XQA.LocalEndPoint;
            listenerSocket = c_ZQA(ep.AddressFamily);
            c_PQA.c_DRA(listenerSocket, ep.Address);
            listenerSocket.Listen(0);
            return (IPEndPoint)listenerSocket.LocalEndPoint;
        } catch (SocketException e) {
            throw new ProxySocketException(e);
        }
    }
    public void c_BVA() {
        try {
            // Only one connection is accepted; the listener is then closed, so a further accept
            // needs a new listen.
            Socket listener = listenerSocket.Accept();
            c_BRA(listener, false);
            listenerSocket.Close();
        } catch (SocketException e) {
            throw new ProxySocketException(e);
        }
    }
    #endregion
    #region Close
    public override void c_QSA() {
        // The null check covers a close before any listen has run.
        if (listenerSocket != null) {
            listenerSocket.Close();
        }
    }
    #endregion
}
