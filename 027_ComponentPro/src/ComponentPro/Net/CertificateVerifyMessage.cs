using System;
using System.Security.Cryptography;
using System.Collections.Generic;
namespace ComponentPro.Net
{
	/// <summary>
	/// (TLS/SSL) handshake message: CERTIFICATEVERIFY - Client only
	/// </summary>
	internal class CertificateVerifyMessage : c_ZB
	{
		private byte[] signature; // signature of handshake messages

		public override int c_OKB // message length with handshake message header
		{
			get {
				// 6 is the 4 bytes before the body plus the 2-byte signature length. A 128-byte
				// signature gives 134.
				return (signature.Length + 6);
			}
		}

		/// <summary>
		/// gets the signature of the handshake messages
		/// </summary>
		public byte[] Signature
		{
			get {
				return signature;
			}
		}

		public override void c_PKB ( // pack the message
									 byte[] buffer,
									 int offset // starting position
									 ) {
			base.c_PKB (buffer, offset);

			// hash length
			buffer [ offset + 4 ] = (byte)((signature.Length >> 8) & 0xFF);
			buffer [ offset + 5 ] = (byte)(signature.Length & 0xFF);

			// hash
			signature.CopyTo (buffer, (offset + 6));
		}

		/// <summary>
		/// construct message by initializing signature
		/// </summary>
		/// <param name="signature"></param>
		public CertificateVerifyMessage ( byte[] signature ) : base (c_NC.H)
		{
			this.signature = signature;
		}

		/// <summary>
		/// constructs the message by wrapping received data bytes
		/// </summary>
		/// <param name="data">buffer containing the message</param>
		/// <param name="start">position where message starts</param>
		/// <param name="messageLength">message length</param>
		public CertificateVerifyMessage ( byte[] data, int start, int messageLength ) : base (c_NC.H)
		{
			int pos = start + 4;

			// Both length bytes must lie inside the message before they are read.
			if (((start + messageLength) < (pos + 2))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateVerify"));
			}

			// hash length
			int length = ((data [ pos ] * 256) + data [ pos + 1 ]);
			pos += 2;
			// A declared length that runs past the message end is rejected before anything is
			// copied.
			if (((start + messageLength) < (pos + length))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateVerify"));
			}

			// hash
			this.signature = new byte [ length ];
			Array.Copy (data, pos, this.signature, 0, length);
		}
	}
}
