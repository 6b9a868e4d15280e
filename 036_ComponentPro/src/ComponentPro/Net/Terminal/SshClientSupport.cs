using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;

// Written from their callers (036's SshClient, 042's ShellChannel.cs): the trace category, the async operation
// owner and runner, the transport stream SshClient hands to the SSH connection, and the shell options.
namespace ComponentPro.Net.Terminal
{
	internal enum TraceEventCode
	{
		SecureShell,
	}

	/// <summary>
	/// A component whose operations report to an AsyncOperation.
	/// </summary>
	internal interface IAsyncOperation
	{
		AsyncOperation AsyncOperation { get; set; }
	}

	/// <summary>
	/// Runs an SshClient method on the thread pool and reports its end to the callback on the caller's context.
	/// </summary>
	internal static class TaskFactory
	{
		public static Task<T> RunAsyncOperation<T>(IAsyncOperation owner, ExtendedAsyncCompletedEventHandler<T> callback, object userState, AsyncMethodInvoker method, int methodId, params object[] args)
		{
			TaskCompletionSource<T> completion = new TaskCompletionSource<T>(userState);
			AsyncOperation operation = AsyncOperationManager.CreateOperation(userState);
			ThreadPool.QueueUserWorkItem(state =>
			{
				T result = default(T);
				Exception error = null;
				try
				{
					result = (T)method(owner, operation, methodId, args);
				}
				catch (Exception e)
				{
					error = e;
				}
				if (error == null)
					completion.TrySetResult(result);
				else
					completion.TrySetException(error);
				ExtendedAsyncCompletedEventArgs<T> e2 = new ExtendedAsyncCompletedEventArgs<T>(result, error, false, userState);
				operation.PostOperationCompleted(s =>
				{
					if (callback != null)
						callback(owner, e2);
				}, null);
			});
			return completion.Task;
		}

		public static Task RunAsyncOperation(IAsyncOperation owner, AsyncCompletedEventHandler callback, object userState, AsyncMethodInvoker method, int methodId, params object[] args)
		{
			return RunAsyncOperation<object>(owner, callback == null ? null : new ExtendedAsyncCompletedEventHandler<object>((s, e) => callback(s, e)), userState, method, methodId, args);
		}
	}

	internal enum ProxyState
	{
		DoneOk,
		Failed,
	}

	/// <summary>
	/// The stream an SSH connection runs over: a socket made by the proxy settings (ISocketFactory).
	/// </summary>
	internal abstract class TerminalTransport : Stream
	{
		public abstract int Timeout { get; set; }

		public abstract void Connect(string host, int port);

		public abstract ProxyState GetState();

		public abstract System.Net.EndPoint LocalEndPoint { get; }

		public abstract System.Net.EndPoint RemoteEndPoint { get; }

		/// <summary>
		/// Closes the connection, ending a connect or read in progress on another thread.
		/// </summary>
		public void Disconnect()
		{
			Dispose();
		}
	}

	internal class ProxySocketStream : TerminalTransport
	{
		private readonly ISocket socket;
		private ProxyState state = ProxyState.Failed;

		public ProxySocketStream(ISocket socket)
		{
			this.socket = socket;
		}

		public static bool IsHostnameString(string name)
		{
			return ProxySocket.IsValidHostName(name);
		}

		/// <summary>
		/// The system socket under the proxy socket, or null.
		/// </summary>
		public Socket Socket
		{
			get { ProxySocket proxy = socket as ProxySocket; return proxy == null ? null : proxy.InnerSocket; }
		}

		public override int Timeout
		{
			get { return socket.Timeout; }
			set { socket.Timeout = value; }
		}

		public override void Connect(string host, int port)
		{
			socket.Connect(host, port);
			state = ProxyState.DoneOk;
		}

		public override System.Net.EndPoint LocalEndPoint { get { return socket.LocalEndPoint; } }

		public override System.Net.EndPoint RemoteEndPoint { get { return socket.RemoteEndPoint; } }

		public override ProxyState GetState()
		{
			return socket.Connected ? state : ProxyState.Failed;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return socket.Receive(buffer, offset, count, SocketFlags.None);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int sent = socket.Send(buffer, offset, count, SocketFlags.None);
				offset += sent;
				count -= sent;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				socket.Close();
			base.Dispose(disposing);
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}

	internal static class ProxyTransports
	{
		/// <summary>
		/// A transport over a socket of these proxy settings.
		/// </summary>
		public static TerminalTransport CreateTransport(this WebProxyEx proxy)
		{
			return new ProxySocketStream(((ISocketFactory)proxy).CreateSocket());
		}
	}

	/// <summary>
	/// Settings of one SSH shell (the break its channel sends).
	/// </summary>
	internal class SshClientShellOptions
	{
		public BreakSequence BreakSequence { get; set; }
	}

	public partial class SshClient : IShellChannelFactory
	{
		// the names SshTerminalControl calls: the client's async operation, the one sync calls run with, the server
		// name check and the connect and authenticate cores
		internal AsyncOperation AsyncOperation
		{
			get { return ((IAsyncOperation)this).AsyncOperation; }
			set { ((IAsyncOperation)this).AsyncOperation = value; }
		}

		internal AsyncOperation TimeoutOperation { get { return _asyncOperation; } }

		/// <summary>
		/// The channel a terminal (VirtualTerminal, TerminalControl) is bound to: a shell on a pseudo-terminal of the
		/// settings' terminal name and the terminal's size (after the v6.3 factory, CreateTerminalShell).
		/// </summary>
		ShellChannel IShellChannelFactory.CreateChannel(TerminalSettings settings, int columns, int rows)
		{
			try
			{
				CheckAuthenticated();
				SecureShellChannel channel = _connection.OpenSession();
				channel.RequestPseudoTerminal(settings.TerminalName, columns, rows);
				channel.RequestShell();
				return new ShellChannelImp2(this, channel, ShellChannelOptions.Shell | ShellChannelOptions.Terminal | ShellChannelOptions.AwaitingPrompt);
			}
			catch (SocketException exc)
			{
				throw NormalizeException(exc);
			}
			catch (Exception exc)
			{
				NormalizeException(exc);
				throw;
			}
		}

		internal static void NormalizeServerName(ref string serverName, int serverPort) { InitStaticProperties(ref serverName, serverPort); }

		internal void ConnectInternal(string serverName, int serverPort, SecureShellConfig serverConfig, AsyncOperation asyncOperation)
		{
			ConnectCoreCore(serverName, serverPort, serverConfig, asyncOperation);
		}

		internal void AuthenticateInternal(string userName, string password, SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler handler, AsyncOperation asyncOperation)
		{
			AuthenticateCore(userName, password, privateKey, handler, asyncOperation);
		}

		internal void TraceEvent(TraceEventType type, int id, string format, params object[] args)
		{
			Trace(type, TraceEventCode.SecureShell, format, args);
		}

		internal void TraceEvent(TraceEventType type, int id, string message, byte[] data, int offset, int size)
		{
			Trace(type, TraceEventCode.SecureShell, message, data, offset, size);
		}
	}
}

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// The connection behaviours SshConfig turns its switches into.
	/// </summary>
	[Flags]
	internal enum SshOptions
	{
		WaitForServerWelcomeMessage = 1,
		TryPasswordFirst = 2,
		PostponeChannelClose = 4,
		EnableSignaturePadding = 8,
		EnsureKeyAcceptable = 16,
	}
}

namespace ComponentPro.Net.Terminal
{
	internal static class EncodingTools
	{
		/// <summary>
		/// The encoding an SshClient starts with (UTF-8 without a byte order mark).
		/// </summary>
		public static readonly System.Text.Encoding DefaultEncoding = new System.Text.UTF8Encoding(false);
	}

	/// <summary>
	/// SshClient's resource set up (036's TerminalResources.Init): this part ships no resources, so there is nothing
	/// to load.
	/// </summary>
	internal static class TerminalResources
	{
		internal static void Init()
		{
		}
	}
}
