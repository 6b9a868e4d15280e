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

		c_RA c_SA.c_AEB
		{
			get { return this.Factory; }
		}

		int c_SA.c_Q7A
		{
			get { return this.Timeout; }
			set { this.Timeout = value; }
		}

		/// <summary>Bytes ready to read: decrypted data once secured, else the inner socket's.</summary>
		int c_SA.c_SUB
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				return core == null ? this._inner.c_SUB : core.Available;
			}
		}

		EndPoint c_SA.c_AKC(c_SA controlSocket)
		{
			return this._inner.c_AKC(controlSocket);
		}

		/// <summary>An accepted connection, as a TlsSocket with the same parameters (not yet secured).</summary>
		c_SA c_SA.c_CKC()
		{
			TlsSocket accepted = new TlsSocket(this._inner.c_CKC());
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
