/// <summary>
/// Holds the TLS/SSL settings for a connection, a process-wide cache of resumable sessions, and a
/// socket wrapper that layers TLS over any ISocket. SecureSocket passes every call straight to its
/// wrapped transport until Secure is called. Secure then swaps its TlsParameters for a locked copy,
/// builds a TlsCore from it and negotiates; from then on sends, receives, polls and status queries
/// go through that core. Setters on a locked TlsParameters throw, so the settings the core uses
/// cannot change under it. TlsSession entries live in a static Hashtable guarded by its SyncRoot,
/// and Cleanup prunes idle or aged entries.
/// </summary>
internal class TlsParameters
{
	/// <summary>
	/// Set to true only by CreateLocked on a fresh clone; once true, every setter that calls
	/// CheckUnlocked throws. EventSink is the one setter that skips this check.
	/// </summary>
	private bool _locked;

	private ITlsEventSink _eventSink;

	private string _serverName;

	private Certificate _certificate;

	private TlsSession _session;

	private string _sessionId;

	private DistinguishedName[] _acceptedAuthorities;

	private CertificateRequestMode _clientCertificateRequest;

	private DHParameters _dhParameters;

	private System.Security.Cryptography.RSAParameters _rsaParameters;

	/// <summary>
	/// Flags enum, so several protocol versions can be enabled at once; the default enables both
	/// SSL 3.0 and TLS 1.0.
	/// </summary>
	private TlsVersion _version = TlsVersion.SSL30 | TlsVersion.TLS10;

	private TlsRole _role = TlsRole.Client;

	private TlsCipherSuite _allowedSuites = TlsCipherSuite.Default;

	private ICertificateVerifier _certificateVerifier = CertificateVerifier.Default;

	private ICertificateLocator _certificateLocator = CertificateLocator.Default;

	/// <summary>
	/// Copies every field except _locked, so the copy always starts editable. Reference fields such
	/// as the certificate, session and accepted-authorities array are shared with the source, not
	/// duplicated.
	/// </summary>
	public TlsParameters Clone()
	{
		TlsParameters parameters = new TlsParameters();
		parameters._version = _version;
		parameters._role = _role;
		parameters._eventSink = _eventSink;
		parameters._allowedSuites = _allowedSuites;
		parameters._serverName = _serverName;
		parameters._certificateVerifier = _certificateVerifier;
		parameters._certificate = _certificate;
		parameters._certificateLocator = _certificateLocator;
		parameters._session = _session;
		parameters._sessionId = _sessionId;
		parameters._acceptedAuthorities = _acceptedAuthorities;
		parameters._clientCertificateRequest = _clientCertificateRequest;
		parameters._rsaParameters = _rsaParameters;
		parameters._dhParameters = _dhParameters;
		return parameters;
	}

	/// <summary>
	/// SecureSocket.Secure uses this to freeze its settings while leaving the caller's original
	/// instance editable.
	/// </summary>
	internal TlsParameters CreateLocked()
	{
		TlsParameters clone = this.Clone();
		clone._locked = true;
		return clone;
	}

	private void CheckUnlocked()
	{
		if (_locked)
		{
			throw new System.InvalidOperationException("Cannot change parameters that are being used for a socket at the moment.");
		}
	}

	internal bool IsLocked
	{
		get
		{
			return _locked;
		}
	}

	public TlsVersion Version
	{
		get
		{
			return _version;
		}
		set
		{
			CheckUnlocked();
			// Zero means no version flag is set, which would leave nothing to negotiate.
			if (value == 0)
			{
				throw new System.ArgumentException("At least one of available TLS/SSL protocol versions must be specified.");
			}
			_version = value;
		}
	}

	/// <summary>
	/// In FIPS-only mode the configured flags are masked down to TLS10 and TLS11. For example,
	/// SSL30|TLS10 yields TLS10, while SSL30 alone yields zero.
	/// </summary>
	internal TlsVersion GetAllowedVersions()
	{
		if (!ComponentPro.Security.SecuritySettings.FipsAlgorithmsOnly)
		{
			return _version;
		}
		return _version & (TlsVersion.TLS10 | TlsVersion.TLS11);
	}

	public TlsRole Role
	{
		get
		{
			return _role;
		}
		set
		{
			CheckUnlocked();
			_role = value;
		}
	}

	public ITlsEventSink EventSink
	{
		get
		{
			return _eventSink;
		}
		set
		{
			_eventSink = value;
		}
	}

	/// <summary>
	/// Outside FIPS mode the configured set is returned as is. In FIPS mode only the listed AES and
	/// Triple-DES suites survive, and AES is dropped too when no AES implementation can be created.
	/// The result can be None if no configured suite passes the mask.
	/// </summary>
	internal TlsCipherSuite GetAllowedSuites()
	{
		if (!ComponentPro.Security.SecuritySettings.FipsAlgorithmsOnly)
		{
			return _allowedSuites;
		}
		TlsCipherSuite suites = _allowedSuites;
		TlsCipherSuite aesSuites = TlsCipherSuite.RsaAes128CbcSha | TlsCipherSuite.RsaAes256CbcSha | TlsCipherSuite.DheDssAes128CbcSha | TlsCipherSuite.DheDssAes256CbcSha | TlsCipherSuite.DheRsaAes128CbcSha | TlsCipherSuite.DheRsaAes256CbcSha;
		TlsCipherSuite tripleDesSuites = TlsCipherSuite.RsaTripleDesCbcSha | TlsCipherSuite.DheDssTripleDesCbcSha | TlsCipherSuite.DheRsaTripleDesCbcSha | TlsCipherSuite.DhAnonTripleDesCbcSha;
		if (CryptoHelper.CreateSymmetricAlgorithm("AES") == null)
		{
			return suites & tripleDesSuites;
		}
		return suites & (tripleDesSuites | aesSuites);
	}

	public TlsCipherSuite AllowedSuites
	{
		get
		{
			return _allowedSuites;
		}
		set
		{
			CheckUnlocked();
			if (value == TlsCipherSuite.None)
			{
				throw new System.ArgumentException("At least one of available TLS/SSL cipher suites must be specified.");
			}
			_allowedSuites = value;
		}
	}

	public string ServerName
	{
		get
		{
			return _serverName;
		}
		set
		{
			CheckUnlocked();
			_serverName = value;
		}
	}

	public ICertificateVerifier CertificateVerifier
	{
		get
		{
			return _certificateVerifier;
		}
		set
		{
			CheckUnlocked();
			// Null falls back to the shared default, so the field is never null.
			if (value == null)
			{
				value = global::CertificateVerifier.Default;
			}
			_certificateVerifier = value;
		}
	}

	public Certificate Certificate
	{
		get
		{
			return _certificate;
		}
		set
		{
			CheckUnlocked();
			_certificate = value;
		}
	}

	public ICertificateLocator CertificateLocator
	{
		get
		{
			return _certificateLocator;
		}
		set
		{
			CheckUnlocked();
			// As with the verifier, null restores the default locator so callers never see null.
			if (value == null)
			{
				value = global::CertificateLocator.Default;
			}
			_certificateLocator = value;
		}
	}

	[System.Obsolete("The SessionID property is deprecated. Please use the Session property instead.", false)]
	public string SessionId
	{
		get
		{
			return _sessionId;
		}
		set
		{
			CheckUnlocked();
			if (value == null)
			{
				_sessionId = null;
			}
			else
			{
				_sessionId = value;
			}
		}
	}

	/// <summary>
	/// An explicitly set session takes priority. Otherwise the legacy string id is looked up in the
	/// static cache, and a hit also Touches that entry. Returns null when neither is set or the id
	/// is not cached.
	/// </summary>
	public TlsSession Session
	{
		get
		{
			if (_session != null)
			{
				return _session;
			}
			if (_sessionId != null)
			{
				return TlsSession.Get(_sessionId);
			}
			return null;
		}
		set
		{
			CheckUnlocked();
			if (value == null)
			{
				_session = null;
			}
			else
			{
				_session = value;
			}
		}
	}

	public DistinguishedName[] AcceptedAuthorities
	{
		get
		{
			return _acceptedAuthorities;
		}
		set
		{
			CheckUnlocked();
			_acceptedAuthorities = value;
		}
	}

	public CertificateRequestMode ClientCertificateRequest
	{
		get
		{
			return _clientCertificateRequest;
		}
		set
		{
			CheckUnlocked();
			_clientCertificateRequest = value;
		}
	}

	public DHParameters DHParameters
	{
		get
		{
			return _dhParameters;
		}
		set
		{
			CheckUnlocked();
			_dhParameters = value;
		}
	}

	public System.Security.Cryptography.RSAParameters RsaParameters
	{
		get
		{
			return _rsaParameters;
		}
		set
		{
			CheckUnlocked();
			_rsaParameters = value;
		}
	}
}
/// <summary>
/// Record of one negotiated session (id, master secret, both certificate chains, cipher suite) plus
/// the timing and use counts that Cleanup reads. The static members manage the shared cache.
/// </summary>
internal class TlsSession
{
	/// <summary>
	/// Maps a string key to a TlsSession. Reserve stores placeholder sessions whose fields are all
	/// null.
	/// </summary>
	private static System.Collections.Hashtable _cache = new System.Collections.Hashtable();

	/// <summary>
	/// Tick count that Cleanup measures its minimum interval from.
	/// </summary>
	private static int _lastCleanup = System.Environment.TickCount;

	private string _key;

	private int _lastAccessTime;

	private int _creationTime;

	private byte[] _sessionId;

	private byte[] _masterSecret;

	private CertificateChain _clientChain;

	private CertificateChain _serverChain;

	private int _cipherSuite;

	private int _useCount;

	internal string Key => _key;

	internal int LastAccessTime => _lastAccessTime;

	internal int CreationTime => _creationTime;

	/// <summary>
	/// The cap stops the counter from wrapping negative. The access time refreshed here is what
	/// Cleanup uses to compute idleness.
	/// </summary>
	internal void Touch()
	{
		if (_useCount < int.MaxValue)
		{
			_useCount++;
		}
		_lastAccessTime = System.Environment.TickCount;
	}

	internal static object SyncRoot => _cache.SyncRoot;

	/// <summary>
	/// The lockTaken pattern makes sure Monitor.Exit runs only if the lock was actually acquired,
	/// even if Enter is interrupted.
	/// </summary>
	internal static bool Contains(string key)
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
			return _cache.ContainsKey(key);
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(SyncRoot);
			}
		}
	}

	/// <summary>
	/// The Hashtable indexer returns null for a missing key, so only absent keys are inserted. A
	/// key already holding a session, including a Reserve placeholder, throws ArgumentException.
	/// </summary>
	internal static void Add(string key, TlsSession session)
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
			object obj = _cache[key];
			if (obj == null)
			{
				_cache.Add(key, session);
				return;
			}
			if (obj is TlsSession)
			{
				throw new System.ArgumentException("This session was already added into session cache.");
			}
			throw new System.InvalidOperationException("The session cache contains an invalid object.");
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(SyncRoot);
			}
		}
	}

	/// <summary>
	/// Inserts an empty placeholder under the key. Hashtable.Add throws if the key is already
	/// present, so reserving an existing key fails.
	/// </summary>
	internal static void Reserve(string key)
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
			_cache.Add(key, new TlsSession(null, null, null, null, null, 0));
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(SyncRoot);
			}
		}
	}

	/// <summary>
	/// The as-cast yields null both for a missing key and for a non-session value. A hit is
	/// Touched, which counts as a use and resets its idle time.
	/// </summary>
	internal static TlsSession Get(string key)
	{
		TlsSession session = _cache[key] as TlsSession;
		if (session != null)
		{
			session.Touch();
		}
		return session;
	}

	/// <summary>
	/// Null or empty input gives null. Otherwise the result is Base64 with the '=' padding removed;
	/// a 32-byte id encodes to 44 characters, one of them padding, giving 43.
	/// </summary>
	internal static string ToKey(byte[] key)
	{
		if (key == null || key.Length == 0)
		{
			return null;
		}
		return System.Convert.ToBase64String(key, 0, key.Length).TrimEnd('=');
	}

	/// <summary>
	/// Does nothing until at least 60000 ms have passed since _lastCleanup and the cache holds 100
	/// or more entries. A never-used session expires after 300000 ms idle. A used one expires after
	/// 1800000 ms idle or 86400000 ms since creation, whichever comes first.
	/// </summary>
	internal static void Cleanup()
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
			int tickCount = System.Environment.TickCount;
			int sinceLastCleanup = tickCount - _lastCleanup;
			// A negative difference means Environment.TickCount wrapped past int.MaxValue; that
			// case is treated as enough time having passed.
			if (sinceLastCleanup >= 0 && sinceLastCleanup < 60000)
			{
				return;
			}
			if (_cache.Count < 100)
			{
				return;
			}
			System.Collections.ArrayList expired = new System.Collections.ArrayList();
			System.Collections.IEnumerator enumerator = _cache.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TlsSession session = (TlsSession)enumerator.Current;
				// Integer subtraction wraps the same way TickCount does, so idle and age stay
				// correct across a rollover as long as the real gap fits in an int.
				int idle = tickCount - session.LastAccessTime;
				if (session.UseCount == 0)
				{
					if (idle > 300000)
					{
						// Placeholders from Reserve have a null Key, so they are queued here as
						// null.
						expired.Add(session.Key);
					}
					continue;
				}
				if (idle > 1800000)
				{
					expired.Add(session.Key);
					continue;
				}
				int age = tickCount - session.CreationTime;
				if (age > 86400000)
				{
					expired.Add(session.Key);
				}
			}
			// Keys are gathered first and removed afterwards, because changing a Hashtable while
			// enumerating it invalidates the enumerator.
			string[] keys = (string[])expired.ToArray(typeof(string));
			for (int i = 0; i < keys.Length; i++)
			{
				// Null keys, such as those of placeholder entries, are skipped, so those entries
				// stay in the cache.
				if (keys[i] != null)
				{
					_cache.Remove(keys[i]);
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(SyncRoot);
			}
		}
	}

	internal byte[] SessionId => _sessionId;

	internal byte[] MasterSecret => _masterSecret;

	internal CertificateChain ClientChain => _clientChain;

	internal CertificateChain ServerChain => _serverChain;

	internal int CipherSuite => _cipherSuite;

	internal int UseCount => _useCount;

	internal TlsSession(string key, byte[] sessionId, byte[] masterSecret, CertificateChain serverChain, CertificateChain clientChain, int cipherSuite)
	{
		_key = key;
		// Creation and last access start at the same tick and the use count starts at zero, so an
		// entry never fetched through Get falls under Cleanup's shorter unused-entry rule.
		_lastAccessTime = (_creationTime = System.Environment.TickCount);
		_sessionId = sessionId;
		_masterSecret = masterSecret;
		_serverChain = serverChain;
		_clientChain = clientChain;
		_cipherSuite = cipherSuite;
		_useCount = 0;
	}
}
/// <summary>
/// ISocket that acts as a plain pass-through until Secure attaches a TlsCore, and again after
/// Unsecure or Close detach it.
/// </summary>
internal class SecureSocket : ISocket
{
	private ISocket _socket;

	/// <summary>
	/// Null when unsecured. Members copy it to a local before testing it, so a concurrent reset to
	/// null cannot break a call halfway through.
	/// </summary>
	private TlsCore _core;

	private bool _closed;

	private TlsParameters _parameters;

	private TlsDebugEventHandler _debug;

	/// <summary>
	/// Milliseconds; int.MaxValue stands for no limit and is reported as -1.
	/// </summary>
	private int _timeout = 60000;

	private TlsDebugLevel _logLevel = TlsDebugLevel.Important;

	private static SecureSocketFactory _factory;

	/// <summary>
	/// Reflection handles for the four-argument Send and Receive overloads. AsyncMethodResult uses
	/// them to run the synchronous calls for Begin/End while secured.
	/// </summary>
	private static readonly System.Reflection.MethodInfo _sendMethod;

	private static readonly System.Reflection.MethodInfo _receiveMethod;

	static SecureSocket()
	{
		_factory = new SecureSocketFactory();
		// Matching the exact argument types selects the (byte[], int, int, SocketFlags) overloads
		// among the several Send and Receive overloads.
		System.Type[] argumentTypes = new System.Type[] { typeof(byte[]), typeof(int), typeof(int), typeof(System.Net.Sockets.SocketFlags) };
		_sendMethod = typeof(SecureSocket).GetMethod("Send", argumentTypes);
		_receiveMethod = typeof(SecureSocket).GetMethod("Receive", argumentTypes);
	}

	/// <summary>
	/// Lock-free subscribe and unsubscribe. CompareExchange publishes the combined delegate only if
	/// _debug still equals the value read; otherwise the loop retries with the newer value.
	/// </summary>
	public event TlsDebugEventHandler Debug
	{
		add
		{
			TlsDebugEventHandler current = _debug;
			TlsDebugEventHandler previous;
			do
			{
				previous = current;
				TlsDebugEventHandler combined = (TlsDebugEventHandler)System.Delegate.Combine(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref _debug, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			TlsDebugEventHandler current = _debug;
			TlsDebugEventHandler previous;
			do
			{
				previous = current;
				TlsDebugEventHandler remaining = (TlsDebugEventHandler)System.Delegate.Remove(previous, value);
				current = System.Threading.Interlocked.CompareExchange(ref _debug, remaining, previous);
			}
			while (current != previous);
		}
	}

	public System.Net.Sockets.Socket Socket
	{
		get
		{
			// Only a PlainSocket transport exposes a System.Net socket; any other ISocket gives
			// null.
			if (!(_socket is PlainSocket plainSocket))
			{
				return null;
			}
			return plainSocket.Socket;
		}
	}

	public int Timeout
	{
		get
		{
			if (_timeout == int.MaxValue)
			{
				return -1;
			}
			return _timeout;
		}
		// Below -1 throws. -1 and 0 mean no limit (stored as int.MaxValue), and 1 to 999 are
		// raised to 1000. For example, 250 is stored as 1000, and 0 is stored as int.MaxValue and
		// read back as -1. The new value is pushed to an active core at once.
		set
		{
			if (value < -1)
			{
				throw new System.ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
			}
			if (value < 1)
			{
				value = int.MaxValue;
			}
			else if (value < 1000)
			{
				value = 1000;
			}
			_timeout = value;
			TlsCore core = _core;
			if (core != null)
			{
				core.Timeout = _timeout;
			}
		}
	}

	public System.Net.EndPoint LocalEndPoint => _socket.LocalEndPoint;

	public System.Net.EndPoint RemoteEndPoint => _socket.RemoteEndPoint;

	public bool Connected
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.Connected;
			}
			return _socket.Connected;
		}
	}

	/// <summary>
	/// While secured, records are received and processed until decrypted bytes are available or
	/// none are pending, in which case it returns 0. The transport's raw count is used only when
	/// unsecured.
	/// </summary>
	public int Available
	{
		get
		{
			while (true)
			{
				TlsCore core = _core;
				if (core == null)
				{
					break;
				}
				int available = core.Available;
				if (available > 0)
				{
					return available;
				}
				if (!core.IsReceivePending)
				{
					return 0;
				}
				core.ReceiveRecord();
				core.ProcessRecord();
			}
			return _socket.Available;
		}
	}

	/// <summary>
	/// Active if the transport is active, or if the core still has a pending record or buffered
	/// plaintext that the transport alone would not show.
	/// </summary>
	public SocketState GetState()
	{
		if (_socket.GetState() == SocketState.Active)
		{
			return SocketState.Active;
		}
		TlsCore core = _core;
		if (core != null)
		{
			if (core.IsReceivePending)
			{
				return SocketState.Active;
			}
			if (core.Available > 0)
			{
				return SocketState.Active;
			}
		}
		return SocketState.Inactive;
	}

	/// <summary>
	/// When secured, buffered plaintext counts as ready. A dropped transport also returns true, so
	/// the caller's next read sees the closure. Otherwise it waits on the transport, processes one
	/// record and loops, because a record may leave no application data available.
	/// </summary>
	public bool Poll(int microSeconds, PollMode mode)
	{
		TlsCore core = _core;
		if (core != null)
		{
			while (true)
			{
				if (core.Available > 0)
				{
					return true;
				}
				if (!core.IsReceivePending)
				{
					if (!_socket.Connected)
					{
						return true;
					}
					if (!_socket.Poll(microSeconds, mode))
					{
						return false;
					}
				}
				core.ReceiveRecord();
				core.ProcessRecord();
			}
		}
		if (!_socket.Connected)
		{
			return true;
		}
		return _socket.Poll(microSeconds, mode);
	}

	[System.Obsolete("The SessionID property is deprecated. Please use the Session property instead.", false)]
	public string SessionId
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.SessionId;
			}
			return null;
		}
	}

	public TlsSession Session
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.GetSession();
			}
			return null;
		}
	}

	public TlsCipherInfo Cipher
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.Cipher;
			}
			return TlsCipherInfo.None;
		}
	}

	public Certificate ServerCertificate
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.ServerCertificate;
			}
			return null;
		}
	}

	public Certificate ClientCertificate
	{
		get
		{
			TlsCore core = _core;
			if (core != null)
			{
				return core.ClientCertificate;
			}
			return null;
		}
	}

	/// <summary>
	/// True exactly while a TlsCore is attached.
	/// </summary>
	public bool IsSecure
	{
		get
		{
			if (_core == null)
			{
				return false;
			}
			return true;
		}
	}

	public TlsRole Role => _parameters.Role;

	public TlsCompression Compression => TlsCompression.None;

	public TlsParameters Parameters
	{
		get
		{
			return _parameters;
		}
		set
		{
			// After Secure, _parameters is the locked copy, so changes are refused while the core
			// is using it.
			if (_parameters.IsLocked)
			{
				throw new System.InvalidOperationException("Cannot change parameters that are being used for a socket at the moment.");
			}
			if (value == null)
			{
				value = new TlsParameters();
			}
			// Null becomes fresh defaults. A locked instance is cloned so the stored parameters
			// stay editable.
			if (value.IsLocked)
			{
				_parameters = value.Clone();
			}
			else
			{
				_parameters = value;
			}
		}
	}

	private void TraceDebug(TlsDebugGroup group, TlsDebugEventType eventType, TlsDebugLevel level)
	{
	}

	private void WriteTrace(System.Diagnostics.TraceEventType eventType, string message)
	{
		ComponentPro.Diagnostics.XTrace.WriteLine(null, this, eventType, 0, message, "TLS/SSL");
	}

	public TlsDebugLevel LogLevel
	{
		get
		{
			return _logLevel;
		}
		set
		{
			_logLevel = value;
		}
	}

	protected virtual void OnDebug(TlsDebugEventArgs e)
	{
		TlsDebugEventHandler handler = _debug;
		if (handler != null)
		{
			handler(this, e);
		}
	}

	/// <summary>
	/// The event fires only when level is at or below LogLevel. The handler is copied to a local so
	/// a concurrent unsubscribe cannot null it between the check and the call.
	/// </summary>
	internal void OnDebug(TlsDebugGroup group, TlsDebugEventType eventType, TlsDebugLevel level)
	{
		TraceDebug(group, eventType, level);
		if (level <= _logLevel)
		{
			TlsDebugEventHandler handler = _debug;
			if (handler != null)
			{
				handler(this, new TlsDebugEventArgs(group, eventType, level));
			}
		}
	}

	internal void OnDebug(TlsDebugGroup group, TlsDebugEventType eventType, TlsDebugLevel level, TlsDebugValue value)
	{
		TraceDebug(group, eventType, level);
		if (level <= _logLevel)
		{
			TlsDebugEventHandler handler = _debug;
			if (handler != null)
			{
				handler(this, new TlsDebugEventArgs(group, eventType, level, value));
			}
		}
	}

	internal void OnDebug(TlsDebugGroup group, TlsDebugEventType eventType, TlsDebugLevel level, byte[] buffer, int offset, int count)
	{
		TraceDebug(group, eventType, level);
		if (level <= _logLevel)
		{
			TlsDebugEventHandler handler = _debug;
			if (handler != null)
			{
				handler(this, new TlsDebugEventArgs(group, eventType, level, buffer, offset, count));
			}
		}
	}

	public SecureSocket()
		: this(System.Net.Sockets.AddressFamily.InterNetwork)
	{
	}

	public SecureSocket(System.Net.Sockets.AddressFamily addressFamily)
		: this(new System.Net.Sockets.Socket(addressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
	{
	}

	public SecureSocket(System.Net.Sockets.Socket socket)
		: this(new PlainSocket(socket))
	{
		// These checks run after the chained constructor has already wrapped the socket; a stream,
		// blocking, TCP socket is required.
		if (socket.SocketType != System.Net.Sockets.SocketType.Stream)
		{
			throw new System.ArgumentException("Only stream sockets are supported.", "socket");
		}
		if (!socket.Blocking)
		{
			throw new System.ArgumentException("Non-blocking sockets are not supported.", "socket");
		}
		if (socket.ProtocolType != System.Net.Sockets.ProtocolType.Tcp)
		{
			throw new System.ArgumentException("Only TCP sockets are supported.", "socket");
		}
	}

	/// <summary>
	/// Starts unsecured with default, unlocked parameters.
	/// </summary>
	public SecureSocket(ISocket socket)
	{
		_socket = socket;
		_parameters = new TlsParameters();
	}

	public int Send(byte[] buffer)
	{
		return Send(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None);
	}

	public int Send(byte[] buffer, System.Net.Sockets.SocketFlags socketFlags)
	{
		return Send(buffer, 0, buffer.Length, socketFlags);
	}

	public int Send(byte[] buffer, int size, System.Net.Sockets.SocketFlags socketFlags)
	{
		return Send(buffer, 0, size, socketFlags);
	}

	public int Receive(byte[] buffer)
	{
		return Receive(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None);
	}

	public int Receive(byte[] buffer, System.Net.Sockets.SocketFlags socketFlags)
	{
		return Receive(buffer, 0, buffer.Length, socketFlags);
	}

	public int Receive(byte[] buffer, int size, System.Net.Sockets.SocketFlags socketFlags)
	{
		return Receive(buffer, 0, size, socketFlags);
	}

	/// <summary>
	/// Calling Secure a second time throws. The parameters are locked before anything else so later
	/// edits through the Parameters setter are refused. A server that requests client certificates
	/// must list accepted authorities. _core is assigned before Negotiate, so the core is already
	/// visible through this socket's members during negotiation.
	/// </summary>
	public void Secure()
	{
		if (_core != null)
		{
			throw new System.InvalidOperationException("Socket is already secured.");
		}
		_parameters = _parameters.CreateLocked();
		if (_parameters.Role == TlsRole.Server && _parameters.ClientCertificateRequest != 0 && (_parameters.AcceptedAuthorities == null || _parameters.AcceptedAuthorities.Length == 0))
		{
			throw new System.InvalidOperationException("Certificate policy set to request client certificate, but no accepted certificate authorities were specified.");
		}
		TlsCore core = (_core = new TlsCore(this, _socket, _parameters));
		core.Timeout = _timeout;
		core.Negotiate();
	}

	public void Unsecure()
	{
		// _core is cleared before core.Unsecure runs, so the socket falls back to pass-through
		// even if that call throws. A second call throws because _core is already null.
		TlsCore core = _core;
		_core = null;
		if (core == null)
		{
			throw new System.InvalidOperationException("Socket has not been secured yet.");
		}
		core.Unsecure();
	}

	public ISocketFactory Factory => _factory;

	public void Connect(System.Net.EndPoint remoteEP)
	{
		_socket.Connect(remoteEP);
	}

	public void Connect(string host, int port)
	{
		_socket.Connect(host, port);
	}

	public System.IAsyncResult BeginConnect(System.Net.EndPoint remoteEP, System.AsyncCallback callback, object state)
	{
		return _socket.BeginConnect(remoteEP, callback, state);
	}

	public System.IAsyncResult BeginConnect(string host, int port, System.AsyncCallback callback, object state)
	{
		return _socket.BeginConnect(host, port, callback, state);
	}

	public void EndConnect(System.IAsyncResult asyncResult)
	{
		_socket.EndConnect(asyncResult);
	}

	public System.Net.EndPoint Listen(ISocket controlSocket)
	{
		// A SecureSocket control socket is unwrapped so the transport receives its own underlying
		// ISocket rather than the wrapper.
		if (controlSocket is SecureSocket secureSocket)
		{
			controlSocket = secureSocket._socket;
		}
		return _socket.Listen(controlSocket);
	}

	public System.IAsyncResult BeginListen(ISocket controlSocket, System.AsyncCallback callback, object state)
	{
		if (controlSocket is SecureSocket secureSocket)
		{
			controlSocket = secureSocket._socket;
		}
		return _socket.BeginListen(controlSocket, callback, state);
	}

	public System.Net.EndPoint EndListen(System.IAsyncResult asyncResult)
	{
		return _socket.EndListen(asyncResult);
	}

	/// <summary>
	/// The accepted connection is wrapped unsecured with default parameters; it does not inherit
	/// this socket's settings, and Secure must be called on it separately.
	/// </summary>
	public ISocket Accept()
	{
		ISocket socket = _socket.Accept();
		return new SecureSocket(socket);
	}

	public System.IAsyncResult BeginAccept(System.AsyncCallback callback, object state)
	{
		return _socket.BeginAccept(callback, state);
	}

	public ISocket EndAccept(System.IAsyncResult asyncResult)
	{
		ISocket socket = _socket.EndAccept(asyncResult);
		return new SecureSocket(socket);
	}

	public int Send(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags)
	{
		TlsCore core = _core;
		if (core == null)
		{
			return _socket.Send(buffer, offset, size, socketFlags);
		}
		// When secured, the full size is reported because core.Send is handed the whole range.
		core.Send(buffer, offset, size);
		return size;
	}

	public System.IAsyncResult BeginSend(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags, System.AsyncCallback callback, object state)
	{
		if (_core == null)
		{
			return _socket.BeginSend(buffer, offset, size, socketFlags, callback, state);
		}
		// While secured, the synchronous Send runs through AsyncMethodResult. EndSend picks its
		// path by result type, so an operation begun before Secure still ends on the transport.
		return new AsyncMethodResult(this, _sendMethod, callback, state, new object[] { buffer, offset, size, socketFlags });
	}

	public int EndSend(System.IAsyncResult asyncResult)
	{
		if (asyncResult is AsyncMethodResult result)
		{
			return (int)result.End(this, _sendMethod);
		}
		return _socket.EndSend(asyncResult);
	}

	public int Receive(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags)
	{
		TlsCore core = _core;
		if (core == null)
		{
			return _socket.Receive(buffer, offset, size, socketFlags);
		}
		return core.Receive(buffer, offset, size);
	}

	public System.IAsyncResult BeginReceive(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags, System.AsyncCallback callback, object state)
	{
		if (_core == null)
		{
			return _socket.BeginReceive(buffer, offset, size, socketFlags, callback, state);
		}
		return new AsyncMethodResult(this, _receiveMethod, callback, state, new object[] { buffer, offset, size, socketFlags });
	}

	public int EndReceive(System.IAsyncResult asyncResult)
	{
		if (asyncResult is AsyncMethodResult result)
		{
			return (int)result.End(this, _receiveMethod);
		}
		return _socket.EndReceive(asyncResult);
	}

	/// <summary>
	/// Returns null when unsecured or for any key other than the two cipher-state names below.
	/// </summary>
	public object GetValue(object key)
	{
		TlsCore core = _core;
		if (core == null)
		{
			return null;
		}
		string name;
		if ((name = key as string) != null)
		{
			switch (name)
			{
			case "ReadStateCipher":
				return core.ReadState.Cipher;
			case "WriteStateCipher":
				return core.WriteState.Cipher;
			}
		}
		return null;
	}

	public void Shutdown(System.Net.Sockets.SocketShutdown how)
	{
		_socket.Shutdown(how);
	}

	public void Close()
	{
		// Repeat calls do nothing. When secured, closing goes through the core instead of calling
		// the transport directly.
		if (_closed)
		{
			return;
		}
		_closed = true;
		TlsCore core = _core;
		_core = null;
		if (core != null)
		{
			core.Close();
		}
		else
		{
			_socket.Close();
		}
	}

	/// <summary>
	/// Hands out new unsecured SecureSockets on the default IPv4 TCP constructor.
	/// </summary>
	private class SecureSocketFactory : ISocketFactory
	{
		public ISocket CreateSocket()
		{
			return new SecureSocket();
		}
	}
}
