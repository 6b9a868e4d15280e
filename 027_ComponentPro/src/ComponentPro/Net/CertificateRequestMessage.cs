using System;
using System.Collections.Generic;
namespace ComponentPro.Net
{
	/// <summary>
	/// (TLS/SSL) handshake message: CERTIFICATEREQUEST - Server only
	/// </summary>
	internal class CertificateRequestMessage : c_ZB
	{
		private byte[] certificateTypes; // type of client certificate the client is expected to send

		private c_HK[] authorities; // acceptable certificate authorities

		/// <summary>
		/// gets acceptable certificate authorities
		/// </summary>
		public c_HK[] Authorities
		{
			get {
				return this.authorities;
			}
		}

		public override int c_OKB // message length with handshake message header
		{
			get {
				// 7 is 4 bytes before the body, 1 byte for the type count and 2 bytes for the
				// authorities block length. Each authority adds a 2-byte prefix. One type and one
				// 50-byte authority give 7 + 1 + 52 = 60.
				int length = (7 + certificateTypes.Length);
				for ( int pos = 0; (pos < this.authorities.Length); pos++ ) {
					length += (this.authorities [ pos ].c_QKB ().Length + 2);
				}

				return length;
			}
		}

		public override void c_PKB ( // pack the message
									 byte[] buffer,
									 int offset // starting position
									 ) {
			base.c_PKB (buffer, offset);
			offset += 4;

			// client certificate types length
			buffer [ offset ] = (byte)certificateTypes.Length;
			offset++;

			// write client certificate types
			certificateTypes.CopyTo (buffer, offset);
			offset += certificateTypes.Length;

			// The block length is not known until the entries are written. These 2 bytes are
			// filled in after the loop.
			offset += 2; // skip 2 bytes for length of authorities
			// Despite its name, this holds the position where the first authority entry begins.
			int endOfAuthorities = offset;

			for ( int pos = 0; (pos < this.authorities.Length); pos++ ) {
				byte[] buf = this.authorities [ pos ].c_QKB ();

				// write length
				buffer [ offset ] = (byte)((buf.Length >> 8) & 0xFF);
				buffer [ (offset + 1) ] = (byte)(buf.Length & 0xFF);
				offset += 2;

				// write authority
				buf.CopyTo (buffer, offset);
				offset += buf.Length;
			}

			// now we know the size of certificate authorities block
			offset -= endOfAuthorities;

			// write length of certificate authorities block
			buffer [ (endOfAuthorities - 2) ] = (byte)((offset >> 8) & 0xFF);
			buffer [ (endOfAuthorities - 1) ] = (byte)(offset & 0xFF);
		}

		/// <summary>
		/// constructs message by initializing acceptable certificate authorities
		/// </summary>
		/// <param name="authorities"></param>
		public CertificateRequestMessage ( c_HK[] authorities ) : base (c_NC.F)
		{
			// acceptable certificate authorities
			this.authorities = authorities;

			// accept only RSA_SIGN client certificate
			this.certificateTypes = new byte[] {
				1
			};
		}

		/// <summary>
		/// constructs the message by wrapping received data bytes
		/// </summary>
		/// <param name="data">buffer containing the message</param>
		/// <param name="start">position where message starts</param>
		/// <param name="messageLength">message length</param>
		public CertificateRequestMessage ( byte[] data, int start, int messageLength ) : base (c_NC.F)
		{
			int pos = start + 4;

			// read client certificate types
			if (((start + messageLength) < (pos + 1))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateRequest"));
			}
			int length = data [ pos ];
			pos++;
			if (((start + messageLength) < (pos + length))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateRequest"));
			}
			this.certificateTypes = new byte [ length ];
			Array.Copy (data, pos, this.certificateTypes, 0, length);
			pos += length;

			// read certificate authorities
			if (((start + messageLength) < (pos + 2))) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateRequest"));
			}
			length = ((data [ pos ] * 256) + data [ pos + 1 ]);
			pos += 2;
			// The loop end comes from the declared block length, and each entry is checked on its
			// own against the message end. A zero length yields an empty array, not null.
			int end = (pos + length);
			List<c_HK> list = new List<c_HK>();
			while ((pos < end)) {
				if (((start + messageLength) < (pos + 2))) {
					throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateRequest"));
				}

				// length of authority
				length = ((data [ pos ] * 256) + data [ pos + 1 ]);
				if (((start + messageLength) < (pos + 2 + length))) {
					throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "CertificateRequest"));
				}

				// authority
				byte[] auth = new byte [ length ];
				Array.Copy (data, pos + 2, auth, 0, length);
				c_HK authority = new c_HK (auth);
				list.Add (authority);

				pos += (2 + length);
			}
			this.authorities = list.ToArray ();
		}
	}
}
