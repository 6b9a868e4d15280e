/*
 * Builds and reads the Certificate handshake body, which is a 3-byte list length followed by
 * entries that each hold a 3-byte length and the raw certificate bytes. One constructor parses a
 * received buffer into a c_CC. The other takes a c_CC and precomputes listLength, so that c_ACC
 * can size the output buffer before c_G8B fills it. In both directions the first four bytes belong
 * to the base class: parsing starts at offset + 4, and c_G8B skips those bytes after calling the
 * base.
 */
using System;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.NetworkSecure
{
	/*
	 * Certificate handshake message content structure:
	 *
	 * Certificate
	 * Length of certificate list
	 * 3*n certificate length (each is 3 bytes)
	 * n certificates
	 */

	internal class CertificateMessage : c_XI
	{
		private c_CC certificates;
		/// <summary>
		/// Total byte count of all entries, including each entry's 3-byte length prefix; this exact
		/// value goes into the 3-byte list length field.
		/// </summary>
		private int listLength;

		public override int c_ACC
		{
			get
			{
				// This is 4 prefix bytes plus 3 list-length bytes plus the list. For example,
				// certificates of 100 and 200 bytes give listLength 3+100+3+200 = 306 and a total
				// of 313.
				return this.listLength + 7;
			}
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);

			offset += 4;

			buffer[offset] = (byte)((this.listLength >> 16) & 0xff);
			buffer[offset + 1] = (byte)((this.listLength >> 8) & 0xff);
			buffer[offset + 2] = (byte)((this.listLength) & 0xff);

			offset += 3;

			for (int i = 0; i < this.certificates.c_HJC; ++i)
			{
				byte[] raw = this.certificates[i].c_MDC();
				buffer[offset] = (byte)((raw.Length >> 16) & 0xff);
				buffer[offset + 1] = (byte)((raw.Length >> 8) & 0xff);
				buffer[offset + 2] = (byte)((raw.Length) & 0xff);
				offset += 3;

				raw.CopyTo(buffer, offset);
				offset += raw.Length;
			}
		}

		public c_CC Certificates
		{
			get
			{
				return this.certificates;
			}
		}

		public CertificateMessage(byte[] data, int offset, int length) : base(c_KJ.D)
		{
			int position = offset + 4;

			if (offset + length < position + 3)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "Certificate"));
			}

			// The list length is read as a big-endian 24-bit value. Each entry then moves position
			// forward by 3 plus its own length until end is reached.
			int size = (data[position] * 0x10000 + data[position + 1] * 0x100 + data[position + 2]);

			this.listLength = size;
						
			position += 3;

			int end = position + size;

			this.certificates = new c_CC();
			while (position < end)
			{
				if (offset + length < position + 3)
				{
					throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "Certificate"));
				}

				size = (data[position] * 0x10000 + data[position + 1] * 0x100 + data[position + 2]);

				// An entry is rejected if its declared size would reach past offset + length. The
				// bytes are copied out, so the resulting c_XB does not share data.
				if (offset + length < position + 3 + size)
				{
					throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "Certificate"));
				}

				byte[] raw = new byte[size];
				Array.Copy(data, position + 3, raw, 0, size);
				c_XB certificate = new c_XB(raw);
				this.certificates.c_UEC(certificate);

				position += 3 + size;
			}
		}
		public CertificateMessage(c_CC certificates) : base(c_KJ.D)
		{
			this.certificates = certificates;
			this.listLength = 0;

			for (int i = 0; i < this.certificates.c_HJC; ++i)
			{
				this.listLength += 3 + this.certificates[i].c_MDC().Length;
			}
		}
	}
}
