/*
 * Gives a direct socket whose connect, listen and accept steps run asynchronously through one
 * shared wrapper. Each Begin method packs a delegate and its arguments into a c_ZD result and
 * starts it. The matching End method checks the result, waits through c_PUB and rethrows any
 * stored exception as ProxySocketException. Listen must come before accept, because DoListen
 * creates the listenSocket field that DoAccept uses and then closes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Globalization;
using ComponentPro;
using ComponentPro.Net.Mail;

internal class c_HD :
	/* base */c_ED, c_B
{
	#region Private fields

	/// <summary>
	/// Created by DoListen, used once by DoAccept, and closed by c_ZUB if it is still set.
	/// </summary>
	Socket listenSocket;
	#endregion

	#region Private property
	/// <summary>
	/// The getter always returns null and the setter discards its value.
	/// </summary>
	AsyncOperation c_B.c_KAA
	{
		get { return null; }
		set { }
	}
	#endregion

	#region Private delegates

	private delegate void ConnectDelegate(string host, IPAddress address, int port);
	private delegate void AcceptDelegate();
	private delegate IPEndPoint ListenDelegate(c_ED controlSocket);
	#endregion

	#region Private methods

	IAsyncResult BeginAsyncCall(
		AsyncCallback callback, object state, string methodName, Delegate method,
		params object[] args)
	{
		// An explicit null argument array is replaced by an array holding one null element.
		if (args == null)
		{
			args = new object[1];
		}
		c_ZD asyncResult = new c_ZD(
			methodName, method, callback, state, args);
		asyncResult.c_NWB();
		return asyncResult;
	}

	object EndAsyncCall(IAsyncResult asyncResult, string methodName)
	{
		c_ZD qRslt = asyncResult as c_ZD;
		// The name check rejects a result from another operation, such as passing a Connect result
		// to the Accept end method.
		if (qRslt == null || qRslt.c_RB != methodName)
		{
			throw new ArgumentException(
				String.Format(CultureInfo.InvariantCulture,
				"The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.",
				methodName), "asyncResult");
		}

		c_PUB(qRslt);

		Object rslt = qRslt.c_VSB();
		// A returned Exception counts as a failure. A ProxySocketException keeps its message,
		// status and error code, and any other exception becomes AsyncError.
		if (rslt is Exception)
		{
            Exception e = rslt as Exception;
            ProxySocketException proxyException = e as ProxySocketException;
			if (proxyException != null)
			{
                throw new ProxySocketException(proxyException.Message, proxyException.Status, proxyException.ErrorCode, proxyException);
			}
			throw new ProxySocketException("Asynchronous call exception.",
				ProxySocketExceptionStatus.AsyncError, e);
		}
		return rslt;
	}
	#endregion

	#region Base override methods

	public override IAsyncResult c_SUB(string host, int port,
		AsyncCallback callback, object state)
	{
		// IPAddress.None is only a filler here, because DoConnect ignores the address when a host
		// name is given.
		return BeginAsyncCall(
			callback, state, "Connect",
			new ConnectDelegate(DoConnect), host, IPAddress.None, port);
	}

	public override IAsyncResult c_SUB(IPEndPoint remoteEndPoint,
		AsyncCallback callback, object state)
	{
		// A null host makes DoConnect connect straight to the endpoint's address, with no DNS
		// lookup.
		return BeginAsyncCall(callback, state,
			"Connect", new ConnectDelegate(DoConnect), null, remoteEndPoint.Address, remoteEndPoint.Port);
	}

	public override IAsyncResult c_VUB(AsyncCallback callback, object state)
	{
		return BeginAsyncCall(callback, state, "Accept", new AcceptDelegate(DoAccept));
	}

	public override IAsyncResult c_UUB(c_ED controlSocket, AsyncCallback callback,
		object state)
	{
		return BeginAsyncCall(callback, state, "Listen", new ListenDelegate(DoListen), controlSocket);
	}

	public override void c_WUB(IAsyncResult asyncResult)
	{
		EndAsyncCall(asyncResult, "Connect");
	}

	public override void c_YUB(IAsyncResult asyncResult)
	{
		EndAsyncCall(asyncResult, "Accept");
	}

	public override IPEndPoint c_XUB(IAsyncResult asyncResult)
	{
		return (IPEndPoint)EndAsyncCall(asyncResult, "Listen");
	}

	internal void DoConnect(string host, IPAddress address, int port)
	{
		IPEndPoint endPoint;
		// A failure while adjusting the host through c_FVB or resolving it through DNS is reported
		// as UnknownHost.
		if (host != null)
		{
            IPHostEntry hostEntry;
			try
			{
				host = c_LD.c_FVB(host);
				hostEntry = Dns.GetHostEntry(host);
			}
			catch (Exception e)
			{
				throw new ProxySocketException(e.Message,
					ProxySocketExceptionStatus.UnknownHost, e);
			}
			endPoint = c_LD.c_RKB(hostEntry, port);
		}
		else
		{
			endPoint = new IPEndPoint(address, port);
		}
        // The socket is created for the resolved endpoint's address family, so an IPv6 endpoint
        // gets an IPv6 socket.
        c_TTB(c_RTB(endPoint.AddressFamily), true);
		try
		{
			c_NTB.Connect(endPoint);
		}
		catch (SocketException e)
		{
			throw new ProxySocketException(e, ProxySocketExceptionStatus.ConnectionFailed);
		}
		catch (Exception e)
		{
			throw new ProxySocketException(e.Message,
				ProxySocketExceptionStatus.ConnectionFailed, e);
		}
	}

	public IPEndPoint DoListen(c_ED controlSocket)
	{
		try
		{
			// The new socket takes the control connection's local address family and address, and
			// the endpoint it ends up with is returned.
			IPEndPoint localEndPoint = (IPEndPoint)controlSocket.c_NTB.LocalEndPoint;
			listenSocket = c_RTB(localEndPoint.AddressFamily);
			c_ETB.c_VTB(listenSocket, localEndPoint.Address);
			listenSocket.Listen(0);
			return (IPEndPoint)listenSocket.LocalEndPoint;
		}
		catch (SocketException e)
		{
			throw new ProxySocketException(e);
		}
	}

	public void DoAccept()
	{
		try
		{
			Socket acceptedSocket = listenSocket.Accept();
			c_TTB(acceptedSocket, false);
			// The listener is closed after the first connection, so every accept needs a fresh
			// listen.
			listenSocket.Close();
		}
		catch (SocketException e)
		{
			throw new ProxySocketException(e);
		}
	}

	public override void c_ZUB()
	{
		// Nothing is closed if listen was never called.
		if (listenSocket != null)
		{
			listenSocket.Close();
		}
	}
	#endregion
}
