using System;
using System.ComponentModel;
using System.Text;
using ComponentPro;
using ComponentPro.IO;

// Types the Sftp client's files name and no part holds, written from their callers.
namespace ComponentPro.Net
{
	/// <summary>Trace event ids of the log calls.</summary>
	public enum TraceId { General }

	/// <summary>The options of the SSH connection that SftpConfig and ScpConfig set.</summary>
	[Flags]
	internal enum SshOptions
	{
		WaitForServerWelcomeMessage = 1, PasswordAuthenticationFirst = 2, PostponeChannelClose = 4,
		EnableSignaturePadding = 8, EnsureKeyAcceptable = 16,
	}

	/// <summary>The SFTP open flags (SSH_FXF_*), as they go on the wire.</summary>
	[Flags]
	internal enum SftpOpenFlags : uint { Read = 1, Write = 2, Append = 4, Create = 8, Truncate = 16, Exclude = 32 }

	/// <summary>How a file handle is opened, before it is turned into SFTP open flags.</summary>
	[Flags]
	internal enum SshFileHandleOpenFlags
	{
		Read = 1, Write = 2, ReadWrite = Read | Write, CreateNew = 4, Truncate = 8, Append = 16, EnableSftpV5OpenParameters = 32,
	}

	/// <summary>How a stat request is made.</summary>
	internal enum SftpRequestFlag { Normal }

	/// <summary>What a caller knows of an item before asking its attributes.</summary>
	[Flags]
	internal enum SftpFileArguments
	{
		FileFgAttributesBits = 1, FileFgDirectory = 2, FileFgFile = 4, FileFgLink = 8, FileFgSizeKnown = 16,
		FileFgStatExistsResolved = 32, FileFgFileKnown = 64,
	}

	/// <summary>Called when a packet that carries attributes is written for a file about to be closed.</summary>
	internal delegate void FileCloseHandler(SftpFileAttributes attributes);

	/// <summary>The state of a finished authentication (the client is authenticated while it has one).</summary>
	internal class SecureShellAuthentication
	{
	}

	/// <summary>GSSAPI credentials; the SSH core has no GSSAPI, so authenticating with them is refused.</summary>
	public class SecureShellGssApiCredentials
	{
		public string TargetName { get; set; }

		public SecureShellGssApiCredentials Clone() { return (SecureShellGssApiCredentials)MemberwiseClone(); }
	}

	/// <summary>The message of a socket error.</summary>
	internal static class SocketErrors
	{
		public static string GetMessage(System.Net.Sockets.SocketException error)
		{
			return string.Format("{0} (socket error {1}).", error.Message, (int)error.SocketErrorCode);
		}
	}

	internal enum SocketState { Available, Closed }

	/// <summary>Whether a socket the client was handed is still open.</summary>
	internal static class SocketHelper
	{
		public static SocketState GetState(ISocket socket)
		{
			return socket.RemoteEndPoint != null ? SocketState.Available : SocketState.Closed;
		}
	}

	/// <summary>The encoding of file names when none is set.</summary>
	internal static class EncodingHelper
	{
		public static readonly Encoding Default = new UTF8Encoding(false);
	}

	internal enum HashingAlgorithmId { SHA1 }

	/// <summary>Makes the running hash that a transfer writes to the log (LogChecksums).</summary>
	internal class HashProvider
	{
		private readonly HashingAlgorithmId id;

		public HashProvider(HashingAlgorithmId id) { this.id = id; }

		public HashTransform CreateTransform() { return new HashTransform(System.Security.Cryptography.SHA1.Create()); }
	}

	internal class HashTransform
	{
		private readonly System.Security.Cryptography.HashAlgorithm algorithm;

		public HashTransform(System.Security.Cryptography.HashAlgorithm algorithm) { this.algorithm = algorithm; }

		public void Process(byte[] buffer, int offset, int count) { algorithm.TransformBlock(buffer, offset, count, null, 0); }

		public byte[] GetHash()
		{
			algorithm.TransformFinalBlock(new byte[0], 0, 0);
			return algorithm.Hash;
		}
	}

	/// <summary>The SFTP session state (the engine is SftpServerSession).</summary>
	internal class SftpSession { }

	/// <summary>Asks the handler whether an error calls for a reconnection.</summary>
	public class ReconnectionErrorCheckingEventArgs : AsyncEventArgs
	{
		internal ReconnectionErrorCheckingEventArgs(AsyncOperation asyncOp, Exception error) : base(asyncOp) { Error = error; }
		public Exception Error { get; private set; }
		public OptionValue ReconnectionRequired { get; set; }
	}

	/// <summary>Raised before a reconnection attempt; Cancel stops it.</summary>
	public class ReconnectingEventArgs : AsyncEventArgs
	{
		internal ReconnectingEventArgs(AsyncOperation asyncOp, Exception error, int retryCount, bool waiting, int elapsed) : base(asyncOp) {
			Error = error; RetryCount = retryCount; Waiting = waiting; Elapsed = elapsed;
		}
		public Exception Error { get; private set; }
		public int RetryCount { get; private set; }
		public bool Waiting { get; private set; }
		public int Elapsed { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>Raised after a reconnection.</summary>
	public class ReconnectedEventArgs : AsyncEventArgs
	{
		internal ReconnectedEventArgs(AsyncOperation asyncOp, Exception error, int retryCount) : base(asyncOp) { Error = error; RetryCount = retryCount; }
		public Exception Error { get; private set; }
		public int RetryCount { get; private set; }
	}

	/// <summary>The result of a multipart download: the bytes written and the errors of the parts that failed.</summary>
	public class MultiPartDownloadResult
	{
		public MultiPartDownloadResult(long length, Exception[] exceptions) { Length = length; Exceptions = exceptions; }
		public long Length { get; private set; }
		public Exception[] Exceptions { get; private set; }
	}

	public enum MultiPartDownloadErrorType { OperationError, CommunicationFail, DataFail, OpenLocalStreamFailed }

	public class MultiPartDownloadErrorEventArgs : EventArgs
	{
		public MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType type, Exception error, Sftp client, int part)
		{
			ErrorType = type; Error = error; Client = client; Part = part;
		}
		public MultiPartDownloadErrorType ErrorType { get; private set; }
		public Exception Error { get; private set; }
		public Sftp Client { get; private set; }
		public int Part { get; private set; }
		public bool Retry { get; set; }
	}

	public delegate void MultiPartDownloadErrorEventHandler(MultiPartDownloadErrorEventArgs e);

	public delegate void MultiPartDownloadCompletedEventHandler(MultiPartDownloadResult result);
	/// <summary>The attribute set as the Fxp request packets write it: in the layout of the session's version (3 before it is known).</summary>
	public partial class SftpFileAttributes
	{
		private static readonly SftpVersionResponse Version3 = new SftpVersionResponse(new byte[] { 2, 0, 0, 0, 3 }, 0, 5, Encoding.UTF8);

		internal void Send(FxpEncoder encoder, FileCloseHandler fileClose)
		{
			if (fileClose != null)
				fileClose(this);
			Write(encoder, encoder.Version ?? Version3);
		}
	}
}

// Sftp.FileSystem.cs names these namespaces; nothing it calls stands in them.
namespace ComponentPro.Resources { }
namespace ComponentPro.Globalization { }
