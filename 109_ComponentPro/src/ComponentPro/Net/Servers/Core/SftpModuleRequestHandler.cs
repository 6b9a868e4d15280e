/*
 * Adapts an SSH server's channel callbacks and channel traffic to .NET types.
 * SshModuleRequestHandler answers a channel's requests for exec, encoding, home directory, path
 * mapping, exceptions and subsystem. Most of these go to an SftpSshServer when the server core is
 * one, and use fixed fallbacks when it is not. SshTunnelStream presents a channel as a Stream.
 * Writes go straight to the channel, while each read parks its buffer in an AsyncStreamWriter
 * until a data callback fills it. Only one read may be outstanding at a time, and closing, EOF or
 * channel close end a waiting read with zero bytes.
 */
using System;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Servers.Core {
	class SshModuleRequestHandler : ISshChannelData {
		#region Fields
		private readonly string _userName;
		private readonly ServerSession _session;
		private readonly Encoding _sftpEncoding;
		private readonly SftpSshServer _sshServer;
		private readonly int _localId;
		private readonly SshSubsystemModule _module;
		private readonly SshModuleHost _owner;
		/// <summary>
		/// Shared by all handler instances and advanced atomically by GetNextLocalId, so local ids
		/// start at 1 and never repeat within the process until the counter wraps.
		/// </summary>
		private static int s_ctorCount;
		private readonly FileServerUser _user;
		#endregion

		#region Constructors

		public SshModuleRequestHandler(SshServerCore serverCore, SshSubsystemModule module, SshModuleHost owner, ServerSession session, ServerUser user)
			: base() {
			_localId = GetNextLocalId();
			// The cast gives null for other server cores, and most callbacks below check for null
			// and fall back to a neutral answer instead of throwing.
			_sshServer = (serverCore as SftpSshServer);
			_module = module;
			_owner = owner;
			_session = session;
			_user = FileServerUser.GetUser(user);
			_userName = user.Name;
			if (_sshServer != null) {
				// The encoding is chosen per module protocol; without an SftpSshServer it is
				// UTF-8.
				_sftpEncoding = _sshServer.GetEncoding(module.Protocol);
			} else {
				_sftpEncoding = Encoding.UTF8;
			}
		}
		#endregion
		#region Methods
		public static int GetNextLocalId() {
			return System.Threading.Interlocked.Increment(ref s_ctorCount);
		}

		bool ISshChannelData.OnExec(ShellChannel channel, Command cmd, string commandLine, CommandArguments @params, out int exitCode, out IShellCommand processCommand) {
			exitCode = 0;

			processCommand = null;
			if (_sshServer == null) {
				return false;
			}
			string[] args;
			// Null parameters become an empty argument array, so the event handler never sees null
			// args.
			if (@params == null) {
				args = new string[0];
			} else {
				args = @params.CproListG12.ToArray();
			}
			var eventArgs = new ShellCommandEventArgs(_user.GetPath(), commandLine, args, _session, cmd);
			_sshServer.OnExec(_session, eventArgs);
			// The exit code is copied even when the command is reported as unhandled.
			exitCode = eventArgs.ExitCode;
			// A handler-supplied action is wrapped to run as the channel's command and counts as
			// handled. Otherwise the exec is handled only if the handler wrote output.
			if (eventArgs.Action != null) {
				processCommand = new ShellCommandAction(channel, commandLine, args, eventArgs.Action);
				return true;
			}
			return eventArgs.HasWritten;
		}

		Encoding ISshChannelData.OnGetEncoding() {
			return _sftpEncoding;
		}

		string ISshChannelData.OnGetHomeDirectory() {
			return _user.GetHomeDirectory();
		}

		string ISshChannelData.OnMapPath(Source source, string path) {
			if (_sshServer == null) {
				return path;
			}
			// A non-null mapping from the server wins, and a null mapping keeps the requested
			// path.
			string subPath = (_sshServer.MapPath(source) ?? path);
			return subPath;
		}

		void ISshChannelData.OnException(ISshChannelHandle handle, Exception exc) {
			if (_sshServer == null) {
				return;
			}
			_sshServer.OnRaiseExceptionEvent(_session, _module.GetType(), exc);
		}

		ISshSubsystem ISshChannelData.GetSubsystem() {
			if (_sshServer == null) {
				return null;
			}
			return _user.GetSubsystem(_sshServer, _session, this);
		}

		public int LocalId {
			get { return _localId; }
		}

		object ISshChannelData.CproObject {
			get { return _user.GetPath(); }
		}

		string ISshChannelData.User {
			get { return _userName; }
		}
		#endregion

	}

	/// <summary>
	/// Hands data from a producer (WriteBytes) to a single waiting reader (BeginSend/EndSend),
	/// which is exposed as the read's IAsyncResult.
	/// </summary>
	class AsyncStreamWriter : IAsyncResult {
		#region Fields
		private int _count;
		private int _bytes;
		private byte[] _buffer;
		private AsyncCallback _callback;
		private bool _completed;
		private int _offset;
		private bool _pending;
		private readonly System.Threading.ManualResetEvent __resetEvent;
		private object _state;
		private readonly object _syncObject;
		#endregion
		#region Constructors

		public AsyncStreamWriter() {
			// Starting in the completed state lets the first BeginSend succeed and makes an early
			// EndSend throw.
			_completed = true;
			_syncObject = new object();
			__resetEvent = new System.Threading.ManualResetEvent(false);
		}
		#endregion
		#region Methods
		public int EndSend() {
			if (_completed) {
				throw new InvalidOperationException("EndReceive already called.");
			}
			// Blocks until WriteBytes signals that data, possibly zero bytes, arrived.
			__resetEvent.WaitOne();
			_completed = true;
			return _bytes;
		}

		public int WriteBytes(byte[] buffer, int offset, int count) {
			lock (_syncObject) {
				// With no read pending, nothing is consumed and 0 is returned, so the caller still
				// owns the data.
				if (!_pending) {
					return 0;
				}
			}
			// A single delivery completes the read. For a 100-byte read, an offer of 250 copies
			// 100 and returns 100, and an offer of 40 makes EndSend return 40.
			int bytesCount = Math.Min(_count, count);
			Array.Copy(buffer, offset, _buffer, _offset, bytesCount);
			_offset += bytesCount;
			_count -= bytesCount;
			_bytes += bytesCount;
			// Clearing the flag makes later WriteBytes calls return 0 until the next BeginSend.
			_pending = false;
			__resetEvent.Set();
			if (_callback != null) {
				_callback(this);
			}
			return bytesCount;
		}

		public void BeginSend(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			lock (_syncObject) {
				if (!_completed) {
					throw new InvalidOperationException("Another read operation is pending.");
				}
				// The event is reset before the read is published, so EndSend waits for this
				// read's data and not for an earlier signal.
				__resetEvent.Reset();
				_completed = false;
				_buffer = buffer;
				_offset = offset;
				_count = count;
				_bytes = 0;
				_callback = callback;
				_state = state;
				_pending = true;
			}
		}
		#endregion
		#region IAsyncResult Members
		object IAsyncResult.AsyncState {
			get { return _state; }
		}

		System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle {
			get { return __resetEvent; }
		}

		bool IAsyncResult.CompletedSynchronously {
			get { return false; }
		}

		bool IAsyncResult.IsCompleted {
			get { return _completed; }
		}
		#endregion
	}

	class SshTunnelStream : Stream, ISshChannelHandle {
		#region Fields
		private readonly string _clientName;
		private bool _disposed;
		private AsyncStreamWriter _receiveResult;
		private readonly SshChannel _sshChannel;
		#endregion

		#region Constructors

		public SshTunnelStream(SshChannel sshChannel, string clientName) {
			_sshChannel = sshChannel;
			// A null client name is stored as an empty string.
			_clientName = (clientName ?? String.Empty);
			_receiveResult = new AsyncStreamWriter();
		}
		#endregion

		#region Properties

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override bool CanWrite {
			get { return true; }
		}

		string ISshChannelHandle.ClientName {
			get { return _clientName; }
		}

		bool ISshChannelHandle.CproBoolean {
			get { return _disposed; }
		}

		int ISshChannelHandle.CproInt321 {
			get {
				return 0;
			}
		}

		public override long Length {
			get { throw new NotSupportedException(); }
		}

		public override long Position {
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		#endregion
		#region Methods
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			_receiveResult.BeginSend(buffer, offset, count, callback, state);
			return _receiveResult;
		}

		public override void Close() {
			_sshChannel.Close();
			MarkDisposed();
		}

		public override int EndRead(IAsyncResult ar) {
			// Only the instance that BeginRead returned is accepted.
			if (ar != _receiveResult) {
				throw new InvalidOperationException("Invalid asynchronous request.");
			}
			return _receiveResult.EndSend();
		}

		public override void Flush() {
		}

		/// <summary>
		/// A synchronous read is BeginRead followed by a blocking EndRead.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			BeginRead(buffer, offset, count, null, null);
			return EndRead(_receiveResult);
		}

		int ISshChannelHandle.OnDataReceived(byte[] data, int offset, int count) {
			if (_disposed) {
				throw new InvalidOperationException("Unable to send data over a closed channel.");
			}
			return _receiveResult.WriteBytes(data, offset, count);
		}

		int ISshChannelHandle.OnExtendedDataReceived(int type, byte[] data, int offset, int count) {
			// Only extended data of type -1 is accepted, and it is delivered exactly like normal
			// data.
			if (type != -1) {
				throw new InvalidOperationException("Unable to send this data type.");
			}
			if (_disposed) {
				throw new InvalidOperationException("Unable to send data over a closed channel.");
			}
			return _receiveResult.WriteBytes(data, offset, count);
		}

		void ISshChannelHandle.OnEof(int? remainingDataSize) {
			MarkDisposed();
		}

		void ISshChannelHandle.OnData() {
		}

		void ISshChannelHandle.OnClosed() {
			MarkDisposed();
		}

		private void MarkDisposed() {
			_disposed = true;
			// A zero-byte delivery wakes a pending read with a result of 0, which Stream readers
			// treat as end of stream.
			_receiveResult.WriteBytes(new byte[0], 0, 0);
			base.Close();
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException();
		}

		public override void SetLength(long value) {
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count) {
			// Data goes directly to the channel, and nothing is buffered here, which is why Flush
			// does nothing.
			_sshChannel.Send(buffer, offset, count);
		}
		#endregion
	}
}
