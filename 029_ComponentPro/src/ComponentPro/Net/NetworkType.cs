/*
 * Defines TLS codes, a TLS exception type, a session cache, a proxy-aware TCP client and several
 * SSH event-argument classes. TlsException keeps its alert, remote flag and extra data in
 * Exception.Data, so copying those entries from an inner TlsException carries them through
 * wrapping. TlsSession keeps one static Hashtable shared by all callers, guarded by the table's
 * SyncRoot and pruned by Cleanup according to idle time, use and age. ProxyClient builds a new
 * ProxySocket from its stored proxy settings on each connect, refuses changes to those settings
 * while a socket exists, and runs its async connects through AsyncHelper using a numeric method
 * id. The event-argument classes carry values between the SSH code and its event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Globalization;
using System.Runtime.CompilerServices;
using ComponentPro;
using ComponentPro.Diagnostics;

enum StageKind
{
	Initial = 1,
	Intermediate = 2,
	Final = 3
}

enum OperationCode
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6
}

// Cipher suite identifiers.
enum CipherSuiteCode : int
{
	TlsNullWithNullNull = 0,
	TlsRsaWithNullMd5 = 0x01,

	TlsRsaWithRc4128Md5 = 0x04,
	TlsRsaWithRc4128Sha = 0x05,
	TlsRsaExportWithRc2Cbc40Md5 = 0x06,
	TlsRsaExportWithDes40CbcSha = 0x08,
	TlsRsaWithDesCbcSha = 0x09,
	TlsRsaWith3DesEdeCbcSha = 0xA,
	TlsRsaWithAes128CbcSha = (0x2F),

	TlsRsaWithAes256CbcSha = (0x35),
	TlsRsaExport1024WithDesCbcSha = 0x62,
	TlsRsaExport1024WithRc456Sha = 0x64,
	TlsRsaWithAes128CbcSha256 = (0x3C),
	TlsRsaWithAes256CbcSha256 = (0x3D),
	TlsDheRsaExportWithDes40CbcSha = (0x14),
	TlsDheRsaWithDesCbcSha = (0x15),
	TlsDheRsaWith3DesEdeCbcSha = (0x16),
	TlsDheRsaWithAes128CbcSha = (0x33),
	TlsDheRsaWithAes256CbcSha = (0x39),
	TlsDheRsaWithAes128CbcSha256 = 0x67,
	TlsDheRsaWithAes256CbcSha256 = 0x6B,
	TlsDheDssExportWithDes40CbcSha = (0x11),
	TlsDheDssWithDesCbcSha = (0x12),
	TlsDheDssWith3DesEdeCbcSha = (0x13),
	TlsDheDssWithAes128CbcSha = (0x32),
	TlsDheDssWithAes256CbcSha = (0x38),
	TlsDheDssExport1024WithDesCbcSha = 0x63,
	TlsDheDssExport1024WithRc456Sha = 0x65,
	TlsDheDssWithRc4128Sha = 0x66,
	TlsDheDssWithAes128CbcSha256 = (0x40),
	TlsDheDssWithAes256CbcSha256 = 0x6A,
	TlsDhAnonExportWithRc440Md5 = (0x17),
	TlsDhAnonWithRc4128Md5 = (0x18),
	TlsDhAnonExportWithDes40CbcSha = (0x19),
	TlsDhAnonWithDesCbcSha = (0x1A),
	TlsDhAnonWith3DesEdeCbcSha = (0x1B),
	TlsDhAnonWithAes128CbcSha = (0x34),
	TlsDhAnonWithAes256CbcSha = (0x3A),
	TlsDhAnonWithAes128CbcSha256 = 0x6C,
	TlsDhAnonWithAes256CbcSha256 = 0x6D,

	PrivateSuite = 0xF372,
}

/// <summary>
/// Unknown is 0, so it is the value a field of this type holds before anything is assigned.
/// </summary>
enum ConnectionSide
{
	Unknown = 0,
	Client = 1,
	Server = 2
}

// TLS record content type.
enum TlsContentType : byte
{
	ChangeCipherSpec = 20,
	Alert = 21,
	Handshake = 22,
	ApplicationData = 23,
}

/// <summary>
/// Bit7 to Bit0 are the single-bit masks of one byte, from 0x80 down to 0x01; Bit15 is the top bit
/// of a 16-bit value.
/// </summary>
[Flags]
enum BitFlags : int
{
	Bit7 = 0x80,
	Bit6 = 0x40,
	Bit5 = 0x20,
	Bit4 = 0x10,
	Bit3 = 0x08,
	Bit2 = 0x04,
	Bit1 = 0x02,
	Bit0 = 0x01,
	Bit15 = 0x8000,
}

[Flags]
enum OptionFlags : int
{
	None = 0x0000,
	Option1 = 0x0001,
	Option3 = 0x0003,
	Option5 = 0x0005,
}

struct IntQuad
{
	public int First;

	public int Second;
	public int Third;
	public int Fourth;
}

namespace ComponentPro.Net
{
	// TLS exception
	public class TlsException : NetworkException
	{
		/// <summary>
		/// Each internal constructor that takes an AlertDescription builds its message through
		/// FormatMessage with the local-end wording, and most of them default the level to Fatal.
		/// </summary>
		internal TlsException(AlertDescription description, Exception inner) : this(AlertLevel.Fatal, description, TlsException.FormatMessage(description), inner) { }
		public TlsException(string message) : this(message, null) { }
		internal TlsException(AlertDescription description) : this(AlertLevel.Fatal, description, TlsException.FormatMessage(description), null) { } 
		internal TlsException(AlertLevel level, AlertDescription description) : this(level, description, TlsException.FormatMessage(description), null) { }
		internal TlsException(AlertDescription description, string message) : this(AlertLevel.Fatal, description, message, null) { }
		/// <summary>
		/// IsRemote is assigned after the chained constructor, so this overrides the remote flag
		/// and Status that the inner-exception branch set.
		/// </summary>
		internal TlsException(bool isRemote, string message) : this(message, null) { this.IsRemote = isRemote; }
		/// <summary>
		/// When inner is a TlsException, its alert, remote flag and DataKey entry are copied, so
		/// wrapping keeps the protocol details; any other inner exception leaves the alert empty
		/// and the error counted as local.
		/// </summary>
		public TlsException(string message, Exception inner) : base(message, inner)
		{
			// Try to clone from inner exception.
			TlsException tlsException = inner as TlsException;
			if (tlsException != null)
			{
				this.Alert = tlsException.Alert;
				this.IsRemote = tlsException.IsRemote;

				// Clone side information.
				Object o = tlsException.Data[DataKey];
				if (o != null)
				{
					this.Data[DataKey] = o;
				}
			}
			else
			{
				this.Alert = null;
				this.IsRemote = false;
			}
		}

		/// <summary>
		/// Assigning Alert fills ProtocolCode and ProtocolMessage, and assigning IsRemote = false
		/// sets Status to OperationFailed.
		/// </summary>
		internal TlsException(AlertLevel level, AlertDescription description, string message, Exception inner)
			: base(message, inner)
		{
			// Set protocol error information.
			this.Alert = new TlsAlertInfo(level, description);

			// Test whether the exception has been caused by the remote end.
			this.IsRemote = false;
		}

		// Description and protocol messages.
		private static string FormatMessage(AlertDescription description)
		{
			return FormatMessage(description, false);
		}
		/// <summary>
		/// Both wordings begin with "Fatal error", whatever the alert level, and insert the name
		/// returned by GetAlertName.
		/// </summary>
		internal static string FormatMessage(AlertDescription description, bool isRemote)
		{
			if (isRemote)
			{
				return String.Format("Fatal error '{0}' has been reported by the remote connection end.", TlsException.GetAlertName(description));
			}

			return String.Format("Fatal error '{0}' has been encountered on the local connection end.", TlsException.GetAlertName(description));
		}

		/// <summary>
		/// Maps each listed AlertDescription to its name; any value not listed, including a code
		/// cast from the wire, yields "UnknownError".
		/// </summary>
		private static string GetAlertName(AlertDescription description)
		{
			switch (description)
			{
				case AlertDescription.CloseNotify:
					return "CloseNotify";

				case AlertDescription.UnexpectedMessage:
					return "UnexpectedMessage";

				case AlertDescription.BadRecordMac:
					return "BadRecordMac";

				case AlertDescription.DecryptionFailed:
					return "DecryptionFailed";

				case AlertDescription.RecordOverflow:
					return "RecordOverflow";

				case AlertDescription.DecompressionFailure:
					return "DecompressionFailure";

				case AlertDescription.HandshakeFailure:
					return "HandshakeFailure";

				case AlertDescription.NoCertificate:
					return "NoCertificate";

				case AlertDescription.BadCertificate:
					return "BadCertificate";

				case AlertDescription.UnsupportedCertificate:
					return "UnsupportedCertificate";

				case AlertDescription.CertificateRevoked:
					return "CertificateRevoked";

				case AlertDescription.CertificateExpired:
					return "CertificateExpired";

				case AlertDescription.CertificateUnknown:
					return "CertificateUnknown";

				case AlertDescription.IllegalParameter:
					return "IllegalParameter";

				case AlertDescription.UnknownCa:
					return "UnknownCa";

				case AlertDescription.AccessDenied:
					return "AccessDenied";

				case AlertDescription.DecodeError:
					return "DecodeError";

				case AlertDescription.DecryptError:
					return "DecryptError";

				case AlertDescription.ExportRestriction:
					return "ExportRestriction";

				case AlertDescription.ProtocolVersion:
					return "ProtocolVersion";

				case AlertDescription.InsufficientSecurity:
					return "InsufficientSecurity";

				case AlertDescription.InternalError:
					return "InternalError";

				case AlertDescription.UserCanceled:
					return "UserCanceled";

				case AlertDescription.NoRenegotiation:
					return "NoRenegotiation";

				default:
					return "UnknownError";
			}
		}

		// Protocol information.
		internal TlsAlertInfo Alert
		{
			get
			{
				// Returns null when no alert was stored or the Data entry holds another type.
				return this.Data[AlertKey] as TlsAlertInfo;
			}

			set
			{
				// Stores the alert and its IsFatal flag, sets ProtocolCode to the description code
				// as invariant-culture decimal text so it does not vary with locale, and sets
				// ProtocolMessage to the alert name.
				if (value != null)
				{
					this.Data[AlertKey] = value;
					this.Data[IsFatalKey] = value.IsFatal;

					this.ProtocolCode = value.DescriptionCode.ToString(CultureInfo.InvariantCulture);
					this.ProtocolMessage = TlsException.GetAlertName((AlertDescription)value.DescriptionCode);
				}
				else
				{
					// A null value clears only ProtocolCode and ProtocolMessage; the Data entries
					// stay as they were.
					this.ProtocolCode = null;
					this.ProtocolMessage = null;
				}
			}
		}
		internal bool IsRemote
		{
			get
			{
				// Returns false when the entry is missing or holds something other than a bool.
				Object o = this.Data[IsRemoteKey];
				return (o is bool && ((bool)o));
			}

			set
			{
				// The setter also sets Status: true gives ProtocolError and false gives
				// OperationFailed, so a later IsRemote assignment replaces a status set earlier
				// through SetStatus.
				this.Data[IsRemoteKey] = value;
				if (value)
				{
					this.Status = NetworkExceptionStatus.ProtocolError;
				}
				else
				{
					this.Status = NetworkExceptionStatus.OperationFailed;
				}
			}
		}
		internal void SetStatus(NetworkExceptionStatus status)
		{
			this.Status = status;
		}

		// Names for keys in Exception.Data.
		private const string AlertKey = "TlsAlert";
		private const string DataKey = "TlsData";
		private const string IsFatalKey = "TlsIsFatal";
		private const string IsRemoteKey = "TlsIsRemote";
	}

	// TLS session state.
	public class TlsSession
	{
		// Instance members

		private TlsSessionParameters secondParameters;
		/// <summary>
		/// creationTime and lastAccessTime are Environment.TickCount values in milliseconds; the
		/// counter wraps, so Cleanup compares them only by subtraction.
		/// </summary>
		private int creationTime;
		private string key;
		private byte[] id;
		private int lastAccessTime;
		private byte[] secret;
		private int code;
		private TlsSessionParameters firstParameters;
		private int useCount = 0;
		/// <summary>
		/// Both timestamps start at the same tick and useCount starts at zero, which Cleanup treats
		/// as a session never resumed.
		/// </summary>
		internal TlsSession(string key, byte[] id, byte[] secret, TlsSessionParameters first, TlsSessionParameters second, int code)
		{
			this.key = key;
			this.lastAccessTime = this.creationTime = Environment.TickCount;

			this.id = id;
			this.secret = secret;
			this.firstParameters = first;
			this.secondParameters = second;
			this.code = code;
			this.useCount = 0;
		}

		// Static members

		internal static void Add(string key, TlsSession session)
		{
			// Throws only when the key maps to a session whose Key is non-null; a placeholder from
			// AddEmpty has a null Key and is silently replaced.
			lock (SyncRoot)
			{
				TlsSession existing = (TlsSession)(sessions[key]);
				if (existing != null && existing.Key != null)
				{
					throw new ArgumentException("This session was already added into session cache.");
				}

				sessions[key] = session;
			}
		}
		/// <summary>
		/// Hashtable.Add throws ArgumentException if the key is present, including when it holds a
		/// placeholder, so AddEmpty cannot overwrite anything.
		/// </summary>
		internal static void AddEmpty(string key)
		{
			lock (SyncRoot)
			{
				sessions.Add(key, new TlsSession(null, null, null, null, null, 0));
			}
		}

		internal static bool Contains(string key)
		{
			lock (SyncRoot)
			{
				return sessions.ContainsKey(key);
			}
		}
		internal static TlsSession Find(string key)
		{
			// The Hashtable indexer returns null for a missing key, and in that case nothing is
			// touched.
			TlsSession session = (TlsSession)(sessions[key]);
			if (session != null)
			{
				session.Touch();
			}
			return session;
		}
		internal void Touch()
		{
			// The count stops at int.MaxValue instead of wrapping to a negative number, which
			// would make the session look unused to Cleanup.
			if (this.useCount < int.MaxValue)
				this.useCount++;

			this.lastAccessTime = Environment.TickCount;
		}

		/// <summary>
		/// Called without arguments; the decision to prune and the choice of entries come entirely
		/// from the tick counter and the static table.
		/// </summary>
		internal static void Cleanup()
		{
			lock (SyncRoot)
			{
				int tickCount = Environment.TickCount;
				// A sweep runs only when at least 60000 ms (one minute) have passed since
				// lastCleanup (a difference wrapped negative counts as passed) and the cache holds
				// 100 or more entries. A smaller cache is never pruned here.
				if (((tickCount - lastCleanup) >= 60000 || (tickCount - lastCleanup) < 0) && sessions.Count >= 100)
				{
					ArrayList removals = new ArrayList();
					IDictionaryEnumerator it = sessions.GetEnumerator();
					while (it.MoveNext())
					{
						TlsSession session = (TlsSession)it.Value;

						int lastAccessSpan = tickCount - session.LastAccessTime;
						// A session never resumed is dropped after more than 300000 ms (5 minutes)
						// idle; a resumed one after more than 1800000 ms (30 minutes) idle, or
						// once more than 86400000 ms (24 hours) old. A never-resumed session idle
						// 4 minutes stays even when older than a day, because the age test sits
						// only in the else chain.
						if (session.UseCount == 0)
						{
							if (lastAccessSpan > 300000)
							{
								removals.Add(it.Key);
							}
						}
						else if (lastAccessSpan > 1800000)
						{
							removals.Add(it.Key);
						}
						else if ((tickCount - session.CreationTime) > 86400000)
						{
							removals.Add(it.Key);
						}
					}

					// Keys are collected first and removed after the loop because changing a
					// Hashtable while enumerating it invalidates the enumerator; the cast works
					// because Add and AddEmpty take string keys.
					string[] ids = (String[])removals.ToArray(typeof(String));
					for (int i = 0; i < ids.Length; i++)
					{
						sessions.Remove(ids[i]);
					}
				}
			}
		}

		/// <summary>
		/// Returns null for a null or empty id; otherwise Base64 with the trailing '=' padding
		/// stripped, e.g. the one-byte id {0x00} encodes to "AA==" and yields the key "AA".
		/// </summary>
		internal static string GetKey(byte[] id)
		{
			if (id == null || id.Length == 0)
				return null;

			return Convert.ToBase64String(id, 0, id.Length).TrimEnd('=');
		}

		internal TlsSessionParameters SecondParameters
		{
			get
			{
				return this.secondParameters;
			}
		}
		internal int CreationTime
		{
			get
			{
				return this.creationTime;
			}
		}
		internal string Key
		{
			get
			{
				return this.key;
			}
		}
		internal int LastAccessTime
		{
			get
			{
				return this.lastAccessTime;
			}
		}
		internal byte[] Secret
		{
			get
			{
				return this.secret;
			}
		}
		internal int Code
		{
			get
			{
				return this.code;
			}
		}
		internal TlsSessionParameters FirstParameters
		{
			get
			{
				return this.firstParameters;
			}
		}
		internal byte[] Id
		{
			get
			{
				return this.id;
			}
		}

		// Static variablles
		internal static object SyncRoot
		{
			get
			{
				return sessions.SyncRoot;
			}
		}
		internal int UseCount
		{
			get
			{
				return this.useCount;
			}
		}
		/// <summary>
		/// One table for the whole process, mapping string keys to TlsSession objects.
		/// </summary>
		private static Hashtable sessions = new Hashtable();
		/// <summary>
		/// Set once when the type initializes; Cleanup measures its one-minute interval from it.
		/// </summary>
		private static int lastCleanup = Environment.TickCount;
	}

	public class ProxyClient : IDisposable, IThreadInvoker, IAsyncOperationOwner
	{
		System.ComponentModel.AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }
		bool active;
		ProxySocket socket;
		NetworkStream stream;
		AddressFamily family;
		ProxyType proxyType;
		ProxyHttpConnectAuthMethod authenticationMethod;
		string proxyHost;
		int proxyPort;
		string userName;
		string password;
		string domain;
		/// <summary>
		/// Int32.MaxValue marks that no timeout was set; the Timeout getter reports it as -1.
		/// </summary>
		int timeout = Int32.MaxValue;

		/// <summary>
		/// Defaults to IPv4, no proxy, Basic authentication and proxy port 80.
		/// </summary>
		public ProxyClient() : this(AddressFamily.InterNetwork)
		{
		}

		/// <summary>
		/// Passes no domain, and a null proxy throws NullReferenceException when its properties are
		/// read.
		/// </summary>
		public ProxyClient(WebProxyEx proxy)
			: this(proxy.ProxyType, proxy.AuthenticationMethod, proxy.Server, proxy.Port, proxy.UserName, proxy.Password, null)
		{
		}

		public ProxyClient(AddressFamily family)
		{
			// Only IPv4 and IPv6 families are accepted; anything else throws before a field is
			// set.
			if (family != AddressFamily.InterNetwork && family != AddressFamily.InterNetworkV6)
				throw new ArgumentException("Invalid TCP Address Family.", "family");

			this.family = family;
			this.proxyType = ProxyType.None;
			this.authenticationMethod = ProxyHttpConnectAuthMethod.Basic;
			this.proxyPort = 80;
		}

		public ProxyClient(ProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string proxyHost, int proxyPort, string userName, string password, string domain)
			: this(AddressFamily.InterNetwork, proxyType, authenticationMethod, proxyHost, proxyPort, userName, password, domain)
		{
		}

		public ProxyClient(AddressFamily family, ProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string proxyHost, int proxyPort, string userName, string password, string domain)
		{
			if (family != AddressFamily.InterNetwork && family != AddressFamily.InterNetworkV6)
				throw new ArgumentException("Invalid TCP Address Family.", "family");

			this.family = family;
			this.proxyType = proxyType;
			this.authenticationMethod = authenticationMethod;
			this.proxyHost = proxyHost;
			this.proxyPort = proxyPort;
			this.userName = userName;
			this.password = password;
			this.domain = domain;
		}

		/// <summary>
		/// Fields are set before Connect runs because CreateSocket reads them; if connecting fails,
		/// any socket created is closed and the original exception is rethrown.
		/// </summary>
		public ProxyClient(string hostname, int port, ProxyType proxyType, ProxyHttpConnectAuthMethod authenticationMethod, string proxyHost, int proxyPort, string userName, string password, string domain)
		{
			this.family = AddressFamily.InterNetwork;
			this.proxyType = proxyType;
			this.authenticationMethod = authenticationMethod;
			this.proxyHost = proxyHost;
			this.proxyPort = proxyPort;
			this.userName = userName;
			this.password = password;
			this.domain = domain;

			if (hostname == null)
				throw new ArgumentNullException("hostname");

			if (port < 0 || port > 65535)
				throw new ArgumentOutOfRangeException("port");

			try
			{
				this.Connect(hostname, port);
			}
			catch (Exception ex)
			{
				// Thread abort, stack overflow and out-of-memory exceptions are rethrown at once,
				// without closing the socket.
				if (ex is System.Threading.ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException)
					throw;

				if (socket != null)
				{
					socket.Close();
					socket = null;
				}
				throw;
			}
		}

		public void Close()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Unlike Connect(string, int), this overload does not throw when already connected; it
		/// drops the current connection and opens a new one.
		/// </summary>
		public void Connect(IPEndPoint remoteEndPoint)
		{
			if (remoteEndPoint == null)
				throw new ArgumentNullException("remoteEndPoint");

			this.Disconnect();

			CreateSocket();
			socket.Connect(remoteEndPoint);
			active = true;
		}

		public void Connect(IPAddress address, int port)
		{
			if (address == null)
				throw new ArgumentNullException("address");

			if (port < 0 || port > 65535)
				throw new ArgumentOutOfRangeException("port");

			IPEndPoint remoteEP = new IPEndPoint(address, port);
			this.Connect(remoteEP);
		}

		public void Connect(string hostname, int port)
		{
			if (hostname == null)
				throw new ArgumentNullException("hostname");

			if (port < 0 || port > 65535)
				throw new ArgumentOutOfRangeException("port");

			// A connected client must be disconnected before connecting to a host name again; the
			// endpoint and address overloads reconnect instead.
			if (active)
				throw new SocketException((int)SocketError.IsConnected);

			Exception lastException = null;
			try
			{
				Disconnect();

				CreateSocket();
				socket.Connect(hostname, port);
				active = true;
			}
			catch (Exception ex)
			{
				if (ex is System.Threading.ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException)
					throw;

				lastException = ex;
			}
			finally
			{
				// On success active is true and nothing is thrown; on failure the exception caught
				// above is thrown from here, or NotConnected when there is none.
				if (!active)
				{
					if (lastException != null)
						throw lastException;
					else
						throw new SocketException((int)SocketError.NotConnected);
				}
			}
		}

		public void Disconnect()
		{
			// The stream is closed first; GetStream creates it owning the inner socket, so closing
			// it also closes that socket before the ProxySocket is closed. Fields are nulled, so a
			// second call does nothing more than reset active.
			if (stream != null)
			{
				stream.Close();
				stream = null;
			}
			if (socket != null)
			{
				socket.Close();
				socket = null;
			}
			active = false;
		}

		/// <summary>
		/// Only the disposing path touches the socket and stream; the finalizer passes false and
		/// releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Disconnect();
		}

		void IDisposable.Dispose()
		{
			this.Dispose(true);
		}

		~ProxyClient()
		{
			this.Dispose(false);
		}

		public NetworkStream GetStream()
		{
			// Both a created socket and a live connection are required, and the two checks give
			// the same message.
			if (socket == null)
				throw new InvalidOperationException("ProxyClient is not connected to a remote host.");

			if (!socket.Connected)
				throw new InvalidOperationException("ProxyClient is not connected to a remote host.");

			// The stream is created once and reused; it owns the inner socket, so closing it ends
			// the connection.
			if (stream == null)
			{
				stream = new NetworkStream(socket.InnerSocket, true);
			}

			return stream;
		}

		void CreateSocket()
		{
			// Each connect builds a fresh ProxySocket from the current settings and copies the
			// stored timeout, which is Int32.MaxValue when none was set.
			socket = new ProxySocket(proxyType, authenticationMethod, proxyHost, proxyPort, userName, password, domain);
			socket.Timeout = timeout;
		}

		#region Async

		bool invokeFromCurrentThreads;

		/// <summary>
		/// The members are passed to AsyncHelper as ints and turned back here, so each id must
		/// match the argument array built by its ConnectAsync overload.
		/// </summary>
		enum AsyncMethod
		{
			ConnectHost,
			ConnectAddress,
			ConnectEndPoint,
		}

		/// <summary>
		/// Casts the arguments by position to the types the matching Connect overload expects; an
		/// id outside the enum throws ArgumentException.
		/// </summary>
		static object InvokeAsyncMethod(object target, System.ComponentModel.AsyncOperation asyncOperation, int methodId, params object[] args)
		{
			ProxyClient proxyClient = (ProxyClient)target;
			switch ((AsyncMethod)methodId)
			{
				case AsyncMethod.ConnectHost:
					proxyClient.Connect((string)args[0], (int)args[1]);
					return null;

				case AsyncMethod.ConnectAddress:
					proxyClient.Connect((IPAddress)args[0], (int)args[1]);
					return null;

				case AsyncMethod.ConnectEndPoint:
					proxyClient.Connect((IPEndPoint)args[0]);
					return null;

				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "ProxyClient"));
			}
		}

		public event System.ComponentModel.AsyncCompletedEventHandler ConnectCompleted;

		protected virtual void OnConnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave a null handler to invoke.
			var handler = ConnectCompleted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public Task ConnectAsync(IPAddress address, int port, System.ComponentModel.AsyncCompletedEventHandler callback, object userState = null)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int)AsyncMethod.ConnectAddress, new object[] { address, port });
		}

		/// <summary>
		/// The overloads without a callback route completion to OnConnectCompleted, which raises
		/// ConnectCompleted.
		/// </summary>
		public Task ConnectAsync(IPAddress address, int port, object userState = null)
		{
			return this.ConnectAsync(address, port, OnConnectCompleted, userState);
		}

		public Task ConnectAsync(string host, int port, System.ComponentModel.AsyncCompletedEventHandler callback, object userState = null)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int)AsyncMethod.ConnectHost, new object[] { host, port });
		}

		public Task ConnectAsync(string host, int port, object userState = null)
		{
			return this.ConnectAsync(host, port, OnConnectCompleted, userState);
		}

		public Task ConnectAsync(IPEndPoint remoteEndPoint, System.ComponentModel.AsyncCompletedEventHandler callback, object userState = null)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int)AsyncMethod.ConnectEndPoint, new object[] { remoteEndPoint });
		}

		public Task ConnectAsync(IPEndPoint remoteEndPoint, object userState = null)
		{
			return this.ConnectAsync(remoteEndPoint, OnConnectCompleted, userState);
		}

		public bool InvokeFromCurrentThreads
		{
			get
			{
				return this.invokeFromCurrentThreads;
			}
			set
			{
				this.invokeFromCurrentThreads = value;
			}
		}

		protected bool Active
		{
			get
			{
				return this.active;
			}
			set
			{
				this.active = value;
			}
		}
		#endregion

		public int Available
		{
			get
			{
				// Returns 0 instead of throwing when no socket exists.
				if (socket == null)
					return 0;

				return socket.Available;
			}
		}

		public Socket ClientSocket
		{
			get
			{
				if (socket == null)
					return null;

				return socket.InnerSocket;
			}
		}

		internal ProxySocket InnerSocket
		{
			get
			{
				return this.socket;
			}

			set
			{
				this.socket = value;
			}
		}

		public bool Connected
		{
			get
			{
				if (socket == null)
					return false;

				return socket.Connected;
			}
		}

		public int Timeout
		{
			get
			{
				// Int32.MaxValue, the value before any assignment, reads back as -1, the same as
				// an explicit "no timeout".
				if (timeout == Int32.MaxValue)
					return -1;

				return timeout;
			}
			set
			{
				// Below -1 throws; -1 and 0 are stored as -1, 1 to 499 are raised to 500, and
				// larger values are kept, e.g. 200 is stored as 500 and 0 as -1.
				if (value < -1)
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");

				if (value < 1)
					timeout = -1;
				else if (value < 500)
					timeout = 500;
				else
					timeout = value;

				if (socket != null)
				{
					socket.Timeout = value;
				}
			}
		}

		public AddressFamily Family
		{
			get
			{
				return family;
			}
			set
			{
				// Changing the family is refused while a socket exists, from a connect until
				// Disconnect or Close.
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				family = value;
			}
		}

		public ProxyType ProxyType
		{
			get
			{
				return proxyType;
			}
			set
			{
				// The same guard protects every proxy setting below, because CreateSocket reads
				// them only when building the next socket.
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				proxyType = value;
			}
		}

		public ProxyHttpConnectAuthMethod AuthenticationMethod
		{
			get
			{
				return authenticationMethod;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				authenticationMethod = value;
			}
		}

		public string ProxyHost
		{
			get
			{
				return proxyHost;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				proxyHost = value;
			}
		}

		public int ProxyPort
		{
			get
			{
				return proxyPort;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				proxyPort = value;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				userName = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				password = value;
			}
		}

		public string Domain
		{
			get
			{
				return domain;
			}
			set
			{
				if (socket != null)
					throw new InvalidOperationException("ProxyClient is already connected to a remote host. You should close the connection before setting the property.");

				domain = value;
			}
		}
	}

	public class BannerEventArgs : AsyncEventArgs
	{
		private readonly string banner;
		/// <summary>
		/// The banner text is fixed when the arguments are created and cannot be changed by a
		/// handler.
		/// </summary>
		public string Banner
		{
			get
			{
				return banner;
			}
		}
		internal BannerEventArgs(System.ComponentModel.AsyncOperation asyncOperation, string banner)
		  : base(asyncOperation)
		{
			this.banner = banner;
		}
	}

	public class HostKeyVerifyingEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Accept starts false, so a handler that does not set it leaves the host key rejected.
		/// </summary>
		private bool accept;
		private readonly string host;

		private readonly SecureShellPublicKey serverKey; private string hostKeyAlgorithm;

		internal HostKeyVerifyingEventArgs(System.ComponentModel.AsyncOperation asyncOperation, SecureShellPublicKey serverKey, string host, string hostKeyAlgorithm)
		  : base(asyncOperation)
		{
			this.serverKey = serverKey;

			this.host = host;

			this.hostKeyAlgorithm = hostKeyAlgorithm;
		}

		public bool Accept
		{
			get
			{
				return this.accept;
			}
			set
			{
				this.accept = value;
			}
		}

		public SecureShellFingerprint Fingerprint
		{
			// Read through serverKey on each access, so a null key throws here and in HostKey.
			get
			{
				return serverKey.Fingerprint;
			}
		}

		public SecureShellPublicKey ServerKey
		{
			get
			{
				return serverKey;
			}
		}

		public string HostKey
		{
			get
			{
				// The fingerprint's string form, computed again on every read.
				return serverKey.Fingerprint.ToString();
			}
		}

		public string HostKeyAlgorithm
		{
			get
			{
				return hostKeyAlgorithm;
			}
		}

		internal string Host
		{
			get
			{
				return host;
			}
		}
	}

	public class KeyboardInteractiveAuthenticationEventArgs : AsyncEventArgs
	{
		private readonly string name;
		private readonly string instructions;
		/// <summary>
		/// Three states: false at creation, true when a handler cancels, and null after Ignore,
		/// which IsIgnored reports.
		/// </summary>
		private bool? cancel;

		private KeyboardInteractiveRequestCollection requests;

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public string Instructions
		{
			get
			{
				return this.instructions;
			}
		}

		public bool Cancel
		{
			get
			{
				bool? d = this.cancel;
				bool t = true;
				// True only when the value is present and true; both false and the ignored null
				// state read as false.
				return (d.GetValueOrDefault() == t & d.HasValue);
			}
			set
			{
				this.cancel = value;
			}
		}

		internal bool IsIgnored
		{
			get
			{
				return !this.cancel.HasValue;
			}
		}

		/// <summary>
		/// Setting Cancel afterwards replaces the null, so the ignored state ends with any later
		/// assignment.
		/// </summary>
		public void Ignore()
		{
			this.cancel = null;
		}

		public KeyboardInteractiveRequestCollection Requests
		{
			get
			{
				return requests;
			}
		}

		internal KeyboardInteractiveAuthenticationEventArgs(System.ComponentModel.AsyncOperation asyncOperation, string name, string instructions, string[] prompts, bool[] echoes)
		  : base(asyncOperation)
		{
			cancel = false;

			this.name = name;

			this.instructions = instructions;

			// The request collection is built from the prompts and echo flags given by the caller.
			requests = new KeyboardInteractiveRequestCollection(prompts, echoes);
		}
	}

	public class PasswordChangeRequestEventArgs : AsyncEventArgs
	{
		private readonly string prompt;
		private readonly bool lastAttemptFailed;
		private readonly string language;
		/// <summary>
		/// newPassword stays null and cancel false until a handler sets them.
		/// </summary>
		private string newPassword;
		private bool cancel;
		internal PasswordChangeRequestEventArgs(System.ComponentModel.AsyncOperation asyncOperation, string prompt, string language, bool lastAttemptFailed)
		  : base(asyncOperation)
		{
			this.prompt = prompt;

			this.language = language;

			this.lastAttemptFailed = lastAttemptFailed;
		}

		public bool LastAttemptFailed
		{
			get
			{
				return this.lastAttemptFailed;
			}
		}

		public string Prompt
		{
			get
			{
				return this.prompt;
			}
		}

		public string Language
		{
			get
			{
				return this.language;
			}
		}

		public string NewPassword
		{
			get
			{
				return this.newPassword;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// Null and whitespace-only strings are refused, but an accepted value is stored
				// untrimmed, e.g. " a " keeps its spaces.
				if (value.Trim().Length == 0)
					throw new ArgumentException("Argument cannot be empty.", "value");

				this.newPassword = value;
			}
		}

		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}
	}

	public class SshExtendedDataReceivedEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// The arrays are the caller's, kept by reference together with the offset and length of
		/// the data.
		/// </summary>
		private readonly byte[] buffer;
		private readonly int offset;
		private readonly int length;

		private readonly int typeCode;

		public int Length
		{
			get
			{
				return this.length;
			}
		}

		public int TypeCode
		{
			get
			{
				return this.typeCode;
			}
		}

		public byte[] GetData()
		{
			// Each call returns a new array holding the data range; Array.Copy throws when offset
			// plus length exceeds the buffer.
			byte[] data = new byte[this.length];
			Array.Copy(this.buffer, this.offset, data, 0, this.length);
			return data;
		}

		internal SshExtendedDataReceivedEventArgs(System.ComponentModel.AsyncOperation asyncOperation, int typeCode, byte[] buffer, int offset, int count)
		   : base(asyncOperation)
		{
			this.typeCode = typeCode;
			this.buffer = buffer;
			this.offset = offset;
			this.length = count;
		}
	}
}
