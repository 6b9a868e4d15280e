/*
 * Builds and reads the CertificateRequest handshake body. It holds a 1-byte count of certificate
 * types and the type bytes, then a 2-byte total length of a list of authority names. Each name is
 * a 2-byte length plus the bytes from c_GCC. The outgoing constructor always offers a single type
 * byte 0x01. The parsing constructor collects names in an ArrayList and turns it into a c_OE
 * array. As in the other messages, the first four bytes belong to the base class.
 */
using System;
using System.Collections;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.NetworkSecure
{
	/*
	 * CertificateRequest handshake message content structure
	 *
	 * CertificateRequest
	 * Client_certificate_type length (1)
	 * Client_certificate_type
	 * Length of certificate_authorities (2)
	 * 2*n DN length of each certificate_authorities (each is 2 bytes)
	 * n certificate_authorities
	 */

	internal class CertificateRequestMessage : c_XI
	{
		private byte[] certificateTypes;
		private c_OE[] authorities;

		public c_OE[] Authorities
		{
			get
			{
				return this.authorities;
			}
		}

		public override int c_ACC
		{
			get
			{
				// The 7 covers the 4 prefix bytes, the 1-byte type count and the 2-byte list
				// length. For example, one type and names of 10 and 20 bytes give 7 + 1 + 12 + 22
				// = 42.
				int size = 7 + certificateTypes.Length;
				for (int i = 0; i < this.authorities.Length; i++)
				{
					size += authorities[i].c_GCC().Length + 2;
				}
				return size;
			}
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);

			offset += 4;

			buffer[offset] = (byte)this.certificateTypes.Length;
			offset += 1;

			this.certificateTypes.CopyTo(buffer, offset);
			offset += this.certificateTypes.Length;

			// Reserves the 2-byte list length. It is filled in after all names are written and
			// their total is known.
			offset += 2;
			int start = offset;
			for (int i = 0; i < this.authorities.Length; i++)
			{
				byte[] name = authorities[i].c_GCC();

				buffer[offset] = (byte)((name.Length >> 8) & 0xff);
				buffer[offset + 1] = (byte)((name.Length) & 0xff);
				offset += 2;

				name.CopyTo(buffer, offset);
				offset += name.Length;
			}
			// offset now holds the number of bytes written since start, so in the example above 12
			// + 22 = 34 goes into the reserved field.
			offset -= start;
			buffer[start - 2] = (byte)((offset >> 8) & 0xff);
			buffer[start - 1] = (byte)((offset) & 0xff);
		}

		public CertificateRequestMessage(c_OE[] authorities) : base(c_KJ.F)
		{
			this.authorities = authorities;

			this.certificateTypes = new byte[1]{0x01};
		}
		public CertificateRequestMessage(byte[] data, int offset, int length) : base(c_KJ.F)
		{
			int position = offset + 4;

			if (offset + length < position + 1)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateRequest"));
			}

			// The type count is a single byte, so at most 255 types are read. Each read is checked
			// against offset + length before anything is copied.
			int size = data[position];
			position += 1;

			if (offset + length < position + size)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateRequest"));
			}

			certificateTypes = new byte[size];
			Array.Copy(data, position, certificateTypes, 0, size);
			position += size;

			if (offset + length < position + 2)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateRequest"));
			}

			size = (data[position] * 0x100 + data[position + 1]);
			position += 2;

			// Names are read until position reaches end. Each name needs its 2-byte length and its
			// bytes to lie inside the message.
			int end = position + size;

			ArrayList list = new ArrayList();
			while (position < end)
			{
				if (offset + length < position + 2)
				{
					throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateRequest"));
				}

				size = (data[position] * 0x100 + data[position + 1]);

				if (offset + length < position + 2 + size)
				{
					throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateRequest"));
				}

				byte[] raw = new byte[size];
				Array.Copy(data, position + 2, raw, 0, size);
				c_OE name = new c_OE(raw);
				list.Add(name);

				position += 2 + size;
			}

			this.authorities = (c_OE[])list.ToArray(typeof(c_OE));
		}
	}
}
