/*
 * Wraps SSH server connections as sessions, carries shell and tunnel events, stores and picks host
 * keys, negotiates algorithms, formats directory listings and runs the server side of
 * Diffie-Hellman key exchange. A ServerSession fronts one ServerConnection and can be bound to the
 * current thread through one thread-local slot that all sessions share. SshModuleHost keeps
 * subsystem modules by name and a session table under a lock. Its HandlerFactory answers the
 * transport's algorithm questions from the server's host key storage and SecureShellConfig. During
 * key exchange, the factory's signer for the negotiated host key algorithm signs the hash that
 * DiffieHellmanKeyExchange builds from the handshake data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// Public view of one server connection; every property reads through to the wrapped
	/// ServerConnection, so values change as the connection does.
	/// </summary>
	public class ServerSession
	{
		private object _context;
		private ServerConnection _connection;

		internal ServerSession(ServerConnection connection)
		{
			_connection = connection;
		}

		/// <summary>
		/// A thread may hold no session or this same session; only a different session already
		/// bound to the thread is an error, so Attach can be called again on the same thread.
		/// </summary>
		private void EnsureNoForeignSession()
		{
			ServerSession current = s_current.Value;
			if (current != null && !object.ReferenceEquals(current, this))
			{
				throw new Exception("Could not attach new session on this thread. Found existing and unexpected foreign session. This can be sign of the significant problems in the server (UserfileSystem class) logic.");
			}
		}

		/// <summary>
		/// Close asks the connection to close, while Release disposes it; only Release is internal.
		/// </summary>
		public void Close()
		{
			_connection.Close();
		}

		internal void Release()
		{
			_connection.Dispose();
		}

		/// <summary>
		/// Binds this session to the calling thread when the slot is empty. If this session is
		/// already current it returns null, and a using statement accepts null, so nested Attach
		/// calls leave the outer binding in place.
		/// </summary>
		internal IDisposable Attach()
		{
			EnsureNoForeignSession();
			if (s_current.Value == null)
			{
				return new ThreadLocalScope<ServerSession>(this, s_current);
			}
			return null;
		}

		public IPAddress ClientAddress
		{
			get
			{
				// Endpoints that are not IP endpoints give IPAddress.None rather than null.
				IPEndPoint endPoint = _connection.EndPoint as IPEndPoint;
				if (endPoint == null)
				{
					return IPAddress.None;
				}
				return endPoint.Address;
			}
		}

		public EndPoint ClientEndPoint
		{
			get { return _connection.EndPoint; }
		}

		public object Context
		{
			get { return _context; }
			internal set { _context = value; }
		}

		internal ServerConnection Connection
		{
			get { return _connection; }
		}

		internal string Description
		{
			get { return _connection.Description; }
		}

		/// <summary>
		/// Null on any thread that has no attached session.
		/// </summary>
		public static ServerSession Current
		{
			get { return s_current.Value; }
		}

		public TimeSpan Duration
		{
			// Measured against UtcNow, so StartTime is taken as a UTC value.
			get { return DateTime.UtcNow - _connection.StartTime; }
		}

		public int Id
		{
			get { return _connection.Index; }
		}

		public SessionState State
		{
			// The connection's numeric state is cast straight to SessionState, so both enums must
			// keep matching values.
			get { return (SessionState)_connection.State; }
		}

		public ServerUser User
		{
			// Null when the connection's user is not a ServerUser, for example before login;
			// UserName passes that null through.
			get { return _connection.User as ServerUser; }
		}

		public string UserName
		{
			get
			{
				ServerUser user = User;
				if (user == null)
				{
					return null;
				}
				return user.Name;
			}
		}

		/// <summary>
		/// One slot per thread, shared by every session; Attach and EnsureNoForeignSession are the
		/// only code shown that reads it.
		/// </summary>
		private static readonly ThreadLocal<ServerSession> s_current = new ThreadLocal<ServerSession>();
	}

	/// <summary>
	/// User list for the SSH server whose items are already ServerUser, so no conversion is needed.
	/// </summary>
	public class UserListCore : UserCollection<ServerUser>
	{
		internal UserListCore(IDictionary<string, ServerUser> users) : base(users)
		{
		}

		/// <summary>
		/// Creates the user from the name and password, adds it through the base collection and
		/// returns it so the caller can set more options.
		/// </summary>
		public ServerUser Add(string userName, string password)
		{
			ServerUser user = new ServerUser(userName, password);
			Add(user);
			return user;
		}

		/// <summary>
		/// Identity mapping, because the list stores ServerUser objects directly.
		/// </summary>
		internal override ServerUser GetServerUser(ServerUser user)
		{
			return user;
		}
	}

	/// <summary>
	/// Arguments for a shell command event. A handler can either write output through these methods
	/// or set Action to run the command against a console.
	/// </summary>
	public class ShellCommandEventArgs : EventArgs
	{
		private Func<string[], SshConsole, int> _action;
		private ServerUser _user;
		private ShellWriter _writer;
		private ServerSession _session;
		private string _command;
		private string[] _arguments;
		private int _exitCode;
		private bool _hasWritten;

		internal ShellCommandEventArgs(ServerUser user, string command, string[] arguments, ServerSession session, ShellWriter writer)
		{
			_user = user;
			_command = command;
			_arguments = arguments;
			_session = session;
			_writer = writer;
		}

		/// <summary>
		/// Each Write overload sets HasWritten before forwarding to the ShellWriter, so the server
		/// can tell whether the handler produced any output.
		/// </summary>
		public void Write(object value)
		{
			HasWritten = true;
			_writer.Write(value);
		}

		public void Write(string format, params object[] args)
		{
			HasWritten = true;
			_writer.Write(format, args);
		}

		public void WriteLine()
		{
			HasWritten = true;
			_writer.WriteLine();
		}

		public void WriteLine(object value)
		{
			HasWritten = true;
			_writer.WriteLine(value);
		}

		public void WriteLine(string format, params object[] args)
		{
			HasWritten = true;
			_writer.WriteLine(format, args);
		}

		/// <summary>
		/// Delegate that receives the arguments and the console and returns an exit code.
		/// </summary>
		public Func<string[], SshConsole, int> Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public string[] Arguments
		{
			get { return _arguments; }
		}

		public string Command
		{
			get { return _command; }
		}

		public int ExitCode
		{
			get { return _exitCode; }
			set { _exitCode = value; }
		}

		/// <summary>
		/// Set by the write methods only; callers outside this class can read it but not reset it.
		/// </summary>
		internal bool HasWritten
		{
			get { return _hasWritten; }
			private set { _hasWritten = value; }
		}

		public ServerSession Session
		{
			get { return _session; }
		}

		public ServerUser User
		{
			get { return _user; }
		}
	}

	/// <summary>
	/// Console handed to a command Action; every method forwards to the ShellTerminal, and the path
	/// and pseudo-terminal flag are fixed when it is built.
	/// </summary>
	public class SshConsole
	{
		private readonly ShellTerminal _terminal;
		private readonly string _currentPath;
		private readonly SessionInfo _sessionInfo;
		private readonly bool _hasPseudoTerminal;

		internal SshConsole(ShellTerminal terminal, SessionInfo sessionInfo, bool hasPseudoTerminal, string currentPath)
		{
			_terminal = terminal;
			_sessionInfo = sessionInfo;
			_hasPseudoTerminal = hasPseudoTerminal;
			_currentPath = currentPath;
		}

		public void Clear()
		{
			_terminal.Clear();
		}

		public Stream GetErrorStream()
		{
			return _terminal.ErrorStream;
		}

		public Stream GetInputStream()
		{
			return _terminal.InputStream;
		}

		public Stream GetOutputStream()
		{
			return _terminal.OutputStream;
		}

		public char? ReadChar()
		{
			return _terminal.ReadChar();
		}

		/// <summary>
		/// Same as ReadLine(false), so typed characters are not masked.
		/// </summary>
		public string ReadLine()
		{
			return _terminal.ReadLine(false);
		}

		public string ReadLine(bool passwordMode)
		{
			return _terminal.ReadLine(passwordMode);
		}

		public void Write(object value)
		{
			_terminal.Write(value);
		}

		public void Write(string format, params object[] args)
		{
			_terminal.Write(format, args);
		}

		public void WriteLine()
		{
			_terminal.WriteLine();
		}

		public void WriteLine(object value)
		{
			_terminal.WriteLine(value);
		}

		public void WriteLine(string format, params object[] args)
		{
			_terminal.WriteLine(format, args);
		}

		public string CurrentPath
		{
			get { return _currentPath; }
		}

		public bool HasPseudoTerminal
		{
			get { return _hasPseudoTerminal; }
		}

		public ServerUser User
		{
			// Null when the session's user is not a ServerUser.
			get { return _sessionInfo.User as ServerUser; }
		}
	}

	/// <summary>
	/// Arguments for a port-forwarding request that a handler can reject.
	/// </summary>
	public class TunnelRequestedEventArgs : EventArgs
	{
		private bool _accept;
		private string _remoteHostName;
		private int _remotePort;
		private ServerSession _session;
		private FileServerUser _user;

		internal TunnelRequestedEventArgs(ServerUser user, ServerSession session, string remoteHostName, int remotePort)
		{
			// User is null when the requesting user is not a FileServerUser.
			User = user as FileServerUser;
			Session = session;
			RemoteHostName = remoteHostName;
			RemotePort = remotePort;
			// Accept starts true, so the tunnel is opened unless a handler sets it to false.
			Accept = true;
		}

		public bool Accept
		{
			get { return _accept; }
			set { _accept = value; }
		}

		public string RemoteHostName
		{
			get { return _remoteHostName; }
			private set { _remoteHostName = value; }
		}

		public int RemotePort
		{
			get { return _remotePort; }
			private set { _remotePort = value; }
		}

		public ServerSession Session
		{
			get { return _session; }
			private set { _session = value; }
		}

		public FileServerUser User
		{
			get { return _user; }
			private set { _user = value; }
		}
	}
}

/// <summary>
/// Host key store keyed by the algorithm GetHostKeyAlgorithm computes, so it holds at most one key
/// per algorithm; Clear and Remove throw while IsReadOnly is set.
/// </summary>
internal class HostKeyCollection : ICollection<SecureShellPrivateKey>, IEnumerable<SecureShellPrivateKey>, IEnumerable
{
	private bool _readOnly;
	private readonly Dictionary<SecureShellHostKeyAlgorithm, SecureShellPrivateKey> _keys;

	internal HostKeyCollection()
	{
		_keys = new Dictionary<SecureShellHostKeyAlgorithm, SecureShellPrivateKey>();
	}

	public void Clear()
	{
		if (_readOnly)
		{
			throw new InvalidOperationException("Collection is read-only while the server is running.");
		}
		_keys.Clear();
	}

	public IEnumerator<SecureShellPrivateKey> GetEnumerator()
	{
		return _keys.Values.GetEnumerator();
	}

	public bool Contains(SecureShellPrivateKey sshPrivateKey)
	{
		if (sshPrivateKey == null)
		{
			throw new ArgumentNullException("sshPrivateKey");
		}
		return _keys.ContainsValue(sshPrivateKey);
	}

	/// <summary>
	/// Keys without a certificate use their own algorithm. Certificate keys get the Certificate
	/// flag plus RSA or DSS, and any other certificate type gets Certificate alone; for example an
	/// RSA key with a certificate becomes Certificate|RSA, a different slot from a plain RSA key.
	/// </summary>
	private static SecureShellHostKeyAlgorithm GetHostKeyAlgorithm(SecureShellPrivateKey sshPrivateKey)
	{
		HostCertificate certificate = sshPrivateKey.Certificate;
		if (certificate == null)
		{
			return ((SecureShellPublicKey)sshPrivateKey).KeyAlgorithm;
		}
		switch (certificate.KeyAlgorithm)
		{
			case KeyAlgorithm.RSA:
				return SecureShellHostKeyAlgorithm.Certificate | SecureShellHostKeyAlgorithm.RSA;
			case KeyAlgorithm.DSA:
				return SecureShellHostKeyAlgorithm.Certificate | SecureShellHostKeyAlgorithm.DSS;
			default:
				return SecureShellHostKeyAlgorithm.Certificate;
		}
	}

	public bool Remove(SecureShellPrivateKey sshPrivateKey)
	{
		if (sshPrivateKey == null)
		{
			throw new ArgumentNullException("sshPrivateKey");
		}
		if (_readOnly)
		{
			throw new InvalidOperationException("Collection is read-only while the server is running.");
		}
		SecureShellHostKeyAlgorithm algorithm = GetHostKeyAlgorithm(sshPrivateKey);
		SecureShellPrivateKey existing;
		// Removes only when the stored entry is this same instance; a different key stored under
		// the same algorithm is left alone and false is returned.
		return _keys.TryGetValue(algorithm, out existing) && object.ReferenceEquals(sshPrivateKey, existing) && _keys.Remove(algorithm);
	}

	void ICollection<SecureShellPrivateKey>.CopyTo(SecureShellPrivateKey[] array, int arrayIndex)
	{
		_keys.Values.CopyTo(array, arrayIndex);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public int Count
	{
		get { return _keys.Count; }
	}

	public bool IsReadOnly
	{
		get { return _readOnly; }
		internal set { _readOnly = value; }
	}
}

internal class SshModuleHost : ServerModuleHost
{
	private DiffieHellmanParametersCache _dhParametersCache;
	private readonly HandlerFactory _handlerFactory;
	private int _sessionCounter;
	private readonly int _instanceId;
	private readonly SshServerCore _server;
	private readonly Type _serverType;
	/// <summary>
	/// Session table keyed by integer id; every read shown here takes _syncRoot first.
	/// </summary>
	private readonly Dictionary<int, ServerSession> _sessions;
	private SecureShellConfig _config;
	private readonly Dictionary<string, SshSubsystemModule> _subsystems;
	private readonly object _syncRoot;

	public SshModuleHost(SshServerCore server) : base(server)
	{
		_syncRoot = new object();
		_server = server;
		_serverType = _server.GetType();
		_instanceId = _server.InstanceId;
		_sessions = new Dictionary<int, ServerSession>();
		_config = new SecureShellConfig();
		_handlerFactory = new HandlerFactory(server, this);
		_subsystems = new Dictionary<string, SshSubsystemModule>();
	}

	/// <summary>
	/// Accepts only SshSubsystemModule instances and one module per subsystem name; a second module
	/// with the same name throws before the base list is touched.
	/// </summary>
	protected internal override void Add(ServerModule module)
	{
		SshSubsystemModule subsystem = module as SshSubsystemModule;
		if (subsystem == null)
		{
			throw new NotSupportedException("This module cannot be hosted as an SSH subsystem.");
		}
		if (_subsystems.ContainsKey(subsystem.SubsystemName))
		{
			throw new InvalidOperationException("Module of same kind is already bound.");
		}
		_subsystems.Add(subsystem.SubsystemName, subsystem);
		base.Add(module);
	}

	/// <summary>
	/// Returns a copy taken under the lock, so callers can iterate it while sessions are added or
	/// removed.
	/// </summary>
	internal override IEnumerable<ServerSession> GetSessions()
	{
		List<ServerSession> sessions = new List<ServerSession>();
		lock (_syncRoot)
		{
			foreach (ServerSession session in _sessions.Values)
			{
				sessions.Add(session);
			}
		}
		return sessions;
	}

	/// <summary>
	/// Splits the Certificate flag off the request. Plain keys match only when no certificate is
	/// required and their algorithm is equal; certificate keys match only when one is required and
	/// the certificate is RSA or DSA for an RSA or DSS request. The first match in storage order
	/// wins, and null means none matched.
	/// </summary>
	private SecureShellPrivateKey FindHostKey(SecureShellHostKeyAlgorithm algorithm)
	{
		bool certificateRequired = (algorithm & SecureShellHostKeyAlgorithm.Certificate) == SecureShellHostKeyAlgorithm.Certificate;
		algorithm &= ~SecureShellHostKeyAlgorithm.Certificate;
		foreach (SecureShellPrivateKey key in _server.HostKeyStorage)
		{
			HostCertificate certificate = key.Certificate;
			if (certificate == null)
			{
				if (!certificateRequired && ((SecureShellPublicKey)key).KeyAlgorithm == algorithm)
				{
					return key;
				}
				continue;
			}
			if (certificateRequired)
			{
				if (certificate.KeyAlgorithm == KeyAlgorithm.RSA && algorithm == SecureShellHostKeyAlgorithm.RSA)
				{
					return key;
				}
				if (certificate.KeyAlgorithm == KeyAlgorithm.DSA && algorithm == SecureShellHostKeyAlgorithm.DSS)
				{
					return key;
				}
			}
		}
		return null;
	}

	protected internal override bool Remove(ServerModule module)
	{
		// The subsystem name is dropped only after the base list confirms removal; the cast holds
		// because Add accepts only SshSubsystemModule.
		bool removed = base.Remove(module);
		if (removed)
		{
			_subsystems.Remove(((SshSubsystemModule)module).SubsystemName);
		}
		return removed;
	}

	/// <summary>
	/// Works on the copy from GetSessions, so the lock is not held while each connection closes.
	/// </summary>
	internal override void CloseSessions()
	{
		foreach (ServerSession session in GetSessions())
		{
			session.Close();
		}
	}

	internal DiffieHellmanParametersCache DiffieHellmanParametersCache
	{
		get { return _dhParametersCache; }
		// Assigning null installs a fresh default instance; the field itself starts unset until
		// the setter runs.
		set { _dhParametersCache = value ?? new DiffieHellmanParametersCache(); }
	}

	internal SecureShellConfig SecureShellConfig
	{
		get { return _config; }
		set { _config = value ?? new SecureShellConfig(); }
	}

	/// <summary>
	/// Pairs a host key with the negotiated algorithm name, so signatures are made with that exact
	/// name, such as an RSA key signing as rsa-sha2-256.
	/// </summary>
	private class HostKeySigner : IHostKeySigner
	{
		private readonly string _algorithmName;
		private readonly SecureShellPrivateKey _key;

		public HostKeySigner(SecureShellPrivateKey key, string algorithmName)
		{
			_key = key;
			_algorithmName = algorithmName;
		}

		public byte[] GetPublicKey()
		{
			return ((SecureShellPublicKey)_key).GetPublicKey();
		}

		public byte[] Sign(byte[] hash)
		{
			return _key.CreateSignature(hash, _algorithmName, false);
		}
	}

	/// <summary>
	/// Serves both as the connection handler factory and as the algorithm provider the transport
	/// asks during negotiation.
	/// </summary>
	private class HandlerFactory : IAlgorithmProvider, IConnectionHandlerFactory
	{
		private readonly SshModuleHost _host;
		private readonly SshServerCore _server;

		public HandlerFactory(SshServerCore server, SshModuleHost host)
		{
			_server = server;
			_host = host;
		}

		/// <summary>
		/// Maps an SSH host key algorithm name to the key flags used by FindHostKey. All the RSA
		/// signature names share the plain RSA key, the x509v3 names need a certificate key, and
		/// unknown names give null.
		/// </summary>
		private SecureShellPrivateKey FindHostKeyForAlgorithm(string algorithmName)
		{
			switch (algorithmName)
			{
				case "rsa-sha2-512":
				case "rsa-sha2-256":
				case "ssh-rsa-sha256@ssh.com":
				case "ssh-rsa":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.RSA);
				case "ssh-dss":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.DSS);
				case "x509v3-sign-rsa-sha256@ssh.com":
				case "x509v3-sign-rsa":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.Certificate | SecureShellHostKeyAlgorithm.RSA);
				case "x509v3-sign-dss":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.Certificate | SecureShellHostKeyAlgorithm.DSS);
				case "ssh-ed25519":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.ED25519);
				case "ecdsa-sha2-nistp256":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.ECDsaNistP256);
				case "ecdsa-sha2-nistp384":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.ECDsaNistP384);
				case "ecdsa-sha2-nistp521":
					return _host.FindHostKey(SecureShellHostKeyAlgorithm.ECDsaNistP521);
				default:
					return null;
			}
		}

		/// <summary>
		/// Each handler reuses the ServerSession already attached to the connection.
		/// </summary>
		IConnectionHandler IConnectionHandlerFactory.CreateHandler(ServerConnection connection)
		{
			ServerSession session = (ServerSession)connection.Session;
			return new SshConnectionHandler(_server, _host, session);
		}

		IAlgorithmProvider IConnectionHandlerFactory.GetAlgorithmProvider()
		{
			return this;
		}

		int[] IAlgorithmProvider.GetSupportedKeySizes()
		{
			// Only key sizes at or above the configured minimum are offered.
			return _host.DiffieHellmanParametersCache.GetSupportedKeySizes(_host.SecureShellConfig.MinimumDiffieHellmanKeySize);
		}

		/// <summary>
		/// Only "zlib" gets a compressor, built with the configured level; "none" and other names
		/// give null.
		/// </summary>
		ICompression IAlgorithmProvider.CreateCompression(string algorithmName)
		{
			if (algorithmName != "zlib")
			{
				return null;
			}
			SecureShellConfig config = _host.SecureShellConfig;
			return new ZlibCompression(config.CompressionLevel);
		}

		IHostKeySigner IAlgorithmProvider.GetHostKeySigner(string algorithmName)
		{
			SecureShellPrivateKey key = FindHostKeyForAlgorithm(algorithmName);
			return new HostKeySigner(key, algorithmName);
		}

		string[] IAlgorithmProvider.GetKeyExchangeAlgorithms()
		{
			SecureShellConfig config = _host.SecureShellConfig;
			return config.GetKeyExchangeAlgorithms(false);
		}

		/// <summary>
		/// Collects flags for the plain key algorithms and the certificate algorithms present in
		/// storage, so only algorithms with a usable key are offered. For example, a plain ED25519
		/// key plus an RSA certificate key give plainKeys ED25519 and certificateKeys RSA.
		/// </summary>
		string[] IAlgorithmProvider.GetHostKeyAlgorithms()
		{
			SecureShellConfig config = _host.SecureShellConfig;
			SecureShellHostKeyAlgorithm plainKeys = SecureShellHostKeyAlgorithm.None;
			SecureShellHostKeyAlgorithm certificateKeys = SecureShellHostKeyAlgorithm.None;
			foreach (SecureShellPrivateKey key in _server.HostKeyStorage)
			{
				HostCertificate certificate = key.Certificate;
				if (certificate == null)
				{
					plainKeys |= ((SecureShellPublicKey)key).KeyAlgorithm;
				}
				else if (certificate.KeyAlgorithm == KeyAlgorithm.RSA)
				{
					certificateKeys |= SecureShellHostKeyAlgorithm.RSA;
				}
				else if (certificate.KeyAlgorithm == KeyAlgorithm.DSA)
				{
					certificateKeys |= SecureShellHostKeyAlgorithm.DSS;
				}
			}
			return config.GetHostKeyAlgorithms(false, plainKeys, certificateKeys);
		}

		/// <summary>
		/// Builds candidate cipher names from the enabled modes and cipher families, with CTR names
		/// before CBC names. When the config supplies an explicit list, that list's order wins and
		/// names not in the candidates are dropped: with AES in both modes and a list of aes128-cbc
		/// then aes256-ctr, the result is exactly those two in that order.
		/// </summary>
		string[] IAlgorithmProvider.GetEncryptionAlgorithms()
		{
			SecureShellConfig config = _host.SecureShellConfig;
			string[] allowed = config.GetEncryptionAlgorithms();
			List<string> names = new List<string>();
			if ((config.EncryptionModes & SecureShellEncryptionMode.CTR) != 0)
			{
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.AES) != 0)
				{
					names.AddRange(new string[] { "aes256-ctr", "aes192-ctr", "aes128-ctr" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.TripleDES) != 0)
				{
					names.AddRange(new string[] { "3des-ctr" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.Twofish) != 0)
				{
					names.AddRange(new string[] { "twofish256-ctr", "twofish192-ctr", "twofish128-ctr" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.Blowfish) != 0)
				{
					names.AddRange(new string[] { "blowfish-ctr" });
				}
			}
			if ((config.EncryptionModes & SecureShellEncryptionMode.CBC) != 0)
			{
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.AES) != 0)
				{
					names.AddRange(new string[] { "aes256-cbc", "aes192-cbc", "aes128-cbc" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.TripleDES) != 0)
				{
					names.AddRange(new string[] { "3des-cbc" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.Twofish) != 0)
				{
					names.AddRange(new string[] { "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc" });
				}
				if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.Blowfish) != 0)
				{
					names.AddRange(new string[] { "blowfish-cbc" });
				}
			}
			// RC4 names do not depend on the CTR or CBC mode flags; plain "arcfour" is added only
			// when the explicit list names it.
			if ((config.EncryptionAlgorithms & SecureShellEncryptionAlgorithm.RC4) != 0)
			{
				names.AddRange(new string[] { "arcfour256", "arcfour128" });
				if (allowed != null && Array.IndexOf<string>(allowed, "arcfour") >= 0)
				{
					names.Add("arcfour");
				}
			}
			// When no explicit list is given, the candidate list is returned in its built order.
			if (allowed != null)
			{
				List<string> filtered = new List<string>();
				foreach (string name in allowed)
				{
					if (names.Contains(name))
					{
						filtered.Add(name);
					}
				}
				names = filtered;
			}
			return names.ToArray();
		}

		string[] IAlgorithmProvider.GetMacAlgorithms()
		{
			SecureShellConfig config = _host.SecureShellConfig;
			return config.GetMacAlgorithms(false, true);
		}

		/// <summary>
		/// "none" is always offered first, and "zlib" is offered only when compression is enabled.
		/// </summary>
		string[] IAlgorithmProvider.GetCompressionAlgorithms()
		{
			SecureShellConfig config = _host.SecureShellConfig;
			List<string> names = new List<string>();
			names.Add("none");
			if (config.EnableCompression)
			{
				names.Add("zlib");
			}
			return names.ToArray();
		}

		/// <summary>
		/// No banner text means no banner is sent.
		/// </summary>
		SshBanner IAlgorithmProvider.CreateBanner(string text, bool flag)
		{
			if (text == null)
			{
				return null;
			}
			return new SshBanner(text, flag);
		}

		/// <summary>
		/// Sizes below the configured minimum are refused with default parameters; other sizes come
		/// from the cache.
		/// </summary>
		bool IAlgorithmProvider.TryGetDiffieHellmanParameters(int keySize, out DiffieHellmanParameters parameters)
		{
			SecureShellConfig config = _host.SecureShellConfig;
			if (keySize < config.MinimumDiffieHellmanKeySize)
			{
				parameters = default(DiffieHellmanParameters);
				return false;
			}
			parameters = _host.DiffieHellmanParametersCache.GetDiffieHellmanParameters(keySize);
			return true;
		}

		/// <summary>
		/// Compressor for the zlib method that stores the configured level and its own buffer.
		/// </summary>
		private class ZlibCompression : ICompression
		{
			private Deflater _deflater;
			private Inflater _inflater;
			private bool _initialized;
			private readonly SshBuffer _buffer;
			private readonly int _level;

			public ZlibCompression(int level)
			{
				_buffer = new SshBuffer();
				_level = level;
			}
		}
	}
}

internal class ServerListener
{
}

/// <summary>
/// Builds one Unix-style listing line per item: fixed permissions, link count, owner, group, size,
/// time and a cleaned name.
/// </summary>
internal static class ListingFormatter
{
	public static string FormatItem(FileItemInfo item, DateTime now, bool adjustDaylightSaving, string owner, int detailLevel)
	{
		StringBuilder builder = new StringBuilder();
		AppendItem(builder, item, now, adjustDaylightSaving, owner, detailLevel);
		return builder.ToString();
	}

	public static void AppendItem(StringBuilder builder, FileItemInfo item, DateTime now, bool adjustDaylightSaving, string owner, int detailLevel)
	{
		// Detail level 0 gives the bare name, level 1 a short date, and above 1 a full timestamp
		// with UTC offset.
		if (detailLevel > 0)
		{
			// Permissions are fixed per item type, directories report two links and all others
			// one, and the group is always "users".
			int links = 1;
			switch (item.ItemType)
			{
				case FileItemType.File:
					builder.Append("-rw------- ");
					break;
				case FileItemType.Directory:
					builder.Append("drwx------ ");
					links = 2;
					break;
				case FileItemType.Device:
					builder.Append("b--------- ");
					break;
				default:
					builder.Append("---------- ");
					break;
			}
			builder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", links, owner, "users");
			// Size is right-aligned in ten characters, so 512 becomes seven spaces followed by
			// 512.
			builder.Append(item.Length.ToString().PadLeft(10));
			builder.Append(" ");
			DateTime modified = item.LastWriteTime;
			DateTime local = modified.ToLocalTime();
			// When asked, one hour is taken off times that fall in daylight saving time.
			if (adjustDaylightSaving && local.IsDaylightSavingTime())
			{
				local = local.AddHours(-1d);
			}
			if (detailLevel > 1)
			{
				// A tick is 100 ns, so 600000000 ticks make one minute. The difference between the
				// converted and stored time gives the offset, so 330 minutes prints as +0530.
				long offsetMinutes = (local.Ticks - modified.Ticks) / 600000000L;
				bool positive = offsetMinutes >= 0L;
				offsetMinutes = Math.Abs(offsetMinutes);
				// The two trailing zeros are literal, so seven fractional digits are padded to
				// nine.
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff00} ", local);
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1:D2}{2:D2} ", positive ? '+' : '-', offsetMinutes / 60L, offsetMinutes % 60L);
			}
			else if (now.Year == local.Year && (now - local).Duration().TotalDays < 180d)
			{
				// Items from the current year and less than 180 days away show month, day and
				// time; others fall through to month, day and year.
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd HH:mm} ", local);
			}
			else
			{
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd  yyyy} ", local);
			}
		}
		// Control characters (below space and 127 to 159) become '?', no-break space (160) becomes
		// a plain space, and soft hyphen (173) is dropped, so names cannot inject terminal codes
		// or hide characters.
		foreach (char original in item.Name)
		{
			char ch = original;
			if (ch < ' ' || (ch >= 127 && ch < 160))
			{
				ch = '?';
			}
			else if (ch == 160)
			{
				ch = ' ';
			}
			else if (ch == 173)
			{
				continue;
			}
			builder.Append(ch);
		}
	}
}

/// <summary>
/// Key exchange reply with three length-prefixed fields in a fixed order: host key, server value
/// and signature.
/// </summary>
internal class KexDhReplyMessage : SshMessage
{
	private byte[] _hostKey;
	private byte[] _serverValue;
	private byte[] _signature;

	public KexDhReplyMessage(SshBuffer reader) : base(SshMessageType.KexDhReply)
	{
		try
		{
			_hostKey = reader.ReadBinary();
			_serverValue = reader.ReadBinary();
			_signature = reader.ReadBinary();
		}
		catch (Exception ex)
		{
			// Any read failure, such as a truncated packet, becomes a protocol error SshException.
			throw new SshException(false, SshDisconnectReason.ProtocolError, "Error while parsing packet.", ex);
		}
	}

	public KexDhReplyMessage(byte[] hostKey, byte[] serverValue, byte[] signature) : base(SshMessageType.KexDhReply)
	{
		_hostKey = hostKey;
		_serverValue = serverValue;
		_signature = signature;
	}

	public byte[] GetServerValue()
	{
		return _serverValue;
	}

	public byte[] GetSignature()
	{
		return _signature;
	}

	public byte[] GetHostKey()
	{
		return _hostKey;
	}

	/// <summary>
	/// Writes the fields in the same order the parsing constructor reads them.
	/// </summary>
	protected override void WritePayload(SshBuffer writer)
	{
		writer.WriteBinary(_hostKey);
		writer.WriteBinary(_serverValue);
		writer.WriteBinary(_signature);
	}
}

internal partial class DiffieHellmanKeyExchange : KeyExchange
{
	private readonly IAlgorithmProvider _provider;
	private readonly int _keySize;
	protected readonly SshTransport _transport;
	protected readonly IHostKeySigner _signer;
	private byte[] _sharedSecret;
	private byte[] _exchangeHash;
	private readonly string _algorithmName;

	public DiffieHellmanKeyExchange(SshTransport transport, IAlgorithmProvider provider, IHostKeySigner signer, string algorithmName, int keySize)
	{
		_transport = transport;
		_provider = provider;
		_signer = signer;
		_algorithmName = algorithmName;
		_keySize = keySize;
	}

	/// <summary>
	/// Handles the client's init message: derives both exchange values, hashes the handshake data
	/// with the host public key, signs that hash and sends the reply. The hash must be computed
	/// before signing, because Sign reads ExchangeHash.
	/// </summary>
	public override bool ProcessMessage(SshMessageType messageType, SshBuffer reader)
	{
		KexDhInitMessage request = new KexDhInitMessage(reader);
		byte[] clientValue, serverValue;
		ComputeKeys(request, out clientValue, out serverValue);
		byte[] hostKey = _signer.GetPublicKey();
		ComputeExchangeHash(hostKey, clientValue, serverValue);
		byte[] signature = _signer.Sign(ExchangeHash);
		KexDhReplyMessage reply = new KexDhReplyMessage(hostKey, serverValue, signature);
		_transport.Send(reply);
		return false;
	}

	/// <summary>
	/// Hashes the version strings, both KEXINIT payloads, host key and both exchange values as
	/// binary strings, then the shared secret as an mpint. The order must match the client's, or
	/// the host signature will not verify; _sharedSecret must be set before this runs.
	/// </summary>
	protected void ComputeExchangeHash(byte[] hostKey, byte[] clientValue, byte[] serverValue)
	{
		SshBuffer buffer = new SshBuffer();
		buffer.WriteBinary(ClientVersion);
		buffer.WriteBinary(ServerVersion);
		buffer.WriteBinary(ClientKexInit);
		buffer.WriteBinary(ServerKexInit);
		buffer.WriteBinary(hostKey);
		buffer.WriteBinary(clientValue);
		buffer.WriteBinary(serverValue);
		buffer.WriteMpint(_sharedSecret);
		_exchangeHash = HashFunction.ComputeHash(buffer.ToArray());
	}

	/// <summary>
	/// SharedSecret and ExchangeHash stay null until the exchange computes them.
	/// </summary>
	public override byte[] SharedSecret
	{
		get { return _sharedSecret; }
	}

	public override byte[] ExchangeHash
	{
		get { return _exchangeHash; }
	}
}
