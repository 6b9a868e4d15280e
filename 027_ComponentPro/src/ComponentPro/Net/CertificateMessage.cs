using System;
using System.Collections.Generic;
using ComponentPro.Security.Certificates;
namespace ComponentPro.Net
{
	/// <summary>
	/// TLS/SSL handshake message: CERTIFICATE - Client/Server
	/// </summary>
	internal class CertificateMessage : c_ZB
	{
		private c_QJ certificates; // certificate chain

		private int certificatesLength;

		public override int c_OKB // message length with handshake message header
		{
			get {
				// 7 is the 4 bytes before the body plus the 3-byte chain length;
				// certificatesLength already counts each certificate's own 3-byte prefix. One
				// 1000-byte certificate gives 1003 + 7 = 1010.
				return this.certificatesLength + 7;
			}
		}

		public override void c_PKB ( // pack the message
									 byte[] buffer,
									 int offset // starting position
									 ) {
			base.c_PKB (buffer, offset);
			// The body starts 4 bytes after offset. The certificates are written as a 3-byte
			// big-endian chain length, then one 3-byte length plus bytes for each certificate.
			offset += 4;

			// length of all certificate data
			buffer [ offset ] = (byte)((this.certificatesLength >> 16) & 0xFF);
			buffer [ offset + 1 ] = (byte)((this.certificatesLength >> 8) & 0xFF);
			buffer [ offset + 2 ] = (byte)(this.certificatesLength & 0xFF);
			offset += 3;

			// write all certificates
			for ( int i = 0; i < this.certificates.c_YJB; i++ ) {
				byte[] buf = this.certificates [ i ].c_UNB ();

				// certificate length
				buffer [ offset ] = (byte)((buf.Length >> 16) & 0xFF);
				buffer [ offset + 1 ] = (byte)((buf.Length >> 8) & 0xFF);
				buffer [ offset + 2 ] = (byte)(buf.Length & 0xFF);
				offset += 3;

				// certificate
				buf.CopyTo (buffer, offset);
				offset += buf.Length;
			}
		}

		/// <summary>
		/// gets certificate chain
		/// </summary>
		public c_QJ Certificates
		{
			get {
				return this.certificates;
			}
		}

		/// <summary>
		/// constructs the message by wrapping received data bytes
		/// </summary>
		/// <param name="data">buffer containing the message</param>
		/// <param name="start">position where message starts</param>
		/// <param name="messageLength">message length</param>
		public CertificateMessage ( byte[] data, int start, int messageLength ) : base (c_NC.D)
		{
			int pos = start + 4;

			// The 3-byte chain length must lie inside the message before it is read.
			if (((start + messageLength) < (pos + 3))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "Certificate"));
			}

			// certificate chain length
			int length = (((data [ pos ] * 65536) + (data [ pos + 1 ] * 256)) + data [ pos + 2 ]);
			this.certificatesLength = length;
			pos += 3; // entering certificates block

			// The loop end comes from the declared chain length. Each entry is still checked
			// against the message end, so a chain length that overstates the data cannot cause a
			// read past the message. A zero length gives an empty chain.
			int end = (pos + length);

			this.certificates = new c_QJ ();
			while ((pos < end)) {
				if (((start + messageLength) < (pos + 3))) {
					throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "Certificate"));
				}

				// certificate length
				length = (((data [ pos ] * 65536) + (data [ pos + 1 ] * 256)) + data [ pos + 2 ]);
				if (((start + messageLength) < (pos + 3 + length))) {
					throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "Certificate"));
				}

				// certificate
				byte[] cert = new byte [ length ];
				Array.Copy (data, (pos + 3), cert, 0, length);
				c_KJ certificate = new c_KJ (cert);
				this.certificates.c_TNB (certificate);

				pos += (3 + length);
			}
		}

		/// <summary>
		/// construct message by initializing certificate fields
		/// </summary>
		/// <param name="certificates"></param>
		public CertificateMessage ( c_QJ certificates ) : base (c_NC.D)
		{
			this.certificates = certificates;
			this.certificatesLength = 0;
			for ( int i = 0; i < this.certificates.c_YJB; i++ ) {
				// Each entry costs 3 length bytes plus its encoded size. c_PKB calls c_UNB again,
				// so both calls must return the same length or the packed size will not match
				// c_OKB.
				this.certificatesLength += (3 + this.certificates [ i ].c_UNB ().Length);
			}
		}
	}
}
