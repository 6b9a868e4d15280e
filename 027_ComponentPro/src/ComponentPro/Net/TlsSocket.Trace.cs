using System;
using System.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	/// <summary>
	/// The handshake trace of a TlsSocket: each message TlsSslHandshakeProtocol sends or receives
	/// goes to the trace log.
	/// </summary>
	internal partial class TlsSocket
	{
		internal void TraceHandshake(HandshakeTraceType type, TraceDirection direction, MessageTraceLevel level)
		{
			XTrace.WriteLine(null, level == MessageTraceLevel.Info ? TraceEventType.Information : TraceEventType.Verbose,
				"TLS", FormatHandshake(type, direction));
		}

		internal void TraceHandshake(HandshakeTraceType type, TraceDirection direction, MessageTraceLevel level, TlsMessage message)
		{
			byte[] data = message.CreatePackage();
			TraceHandshake(type, direction, level, data, 0, data.Length);
		}

		internal void TraceHandshake(HandshakeTraceType type, TraceDirection direction, MessageTraceLevel level, byte[] data, int offset, int count)
		{
			XTrace.WriteLine(null, level == MessageTraceLevel.Info ? TraceEventType.Information : TraceEventType.Verbose,
				"TLS", FormatHandshake(type, direction), data, offset, count);
		}

		IStreamSocketFactory IStreamSocket.Factory
		{
			get { return this.Factory; }
		}

		int IStreamSocket.Timeout
		{
			get { return this.Timeout; }
			set { this.Timeout = value; }
		}

		/// <summary>Bytes ready to read: decrypted data once secured, else the inner socket's.</summary>
		int IStreamSocket.Available
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				return core == null ? this._inner.Available : core.Available;
			}
		}

		EndPoint IStreamSocket.Listen(IStreamSocket controlSocket)
		{
			return this._inner.Listen(controlSocket);
		}

		/// <summary>An accepted connection, as a TlsSocket with the same parameters (not yet secured).</summary>
		IStreamSocket IStreamSocket.Accept()
		{
			TlsSocket accepted = new TlsSocket(this._inner.Accept());
			accepted.Parameters = this._parameters;
			return accepted;
		}

		private static string FormatHandshake(HandshakeTraceType type, TraceDirection direction)
		{
			switch (direction)
			{
				case TraceDirection.Send:
					return type + " was sent.";
				case TraceDirection.Receive:
					return type + " was received.";
				default:
					return type.ToString();
			}
		}
	}
}
