/*
 * Builds and reads the CertificateVerify handshake body: a signature preceded by its 2-byte
 * big-endian length, placed after the four bytes handled by the base class.
 */
using System;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;

namespace ComponentPro.NetworkSecure
{
	/*
	 * CertificateVerify handshake message content structure:
	 *
	 * CertificateVerify
	 * Length of signature (2)
	 * Signature
	 */

	internal class CertificateVerifyMessage : c_XI
	{
		private byte[] signature;

		public override int c_ACC
		{
			get
			{
				// This is 4 prefix bytes plus 2 length bytes plus the signature; a 128-byte
				// signature gives 134.
				return signature.Length + 6;
			}
		}

		public byte[] Signature
		{
			get
			{
				return this.signature;
			}
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);

			buffer[offset + 4] = (byte)((this.signature.Length >> 8) & 0xff);
			buffer[offset + 5] = (byte)((this.signature.Length) & 0xff);

			this.signature.CopyTo(buffer, offset + 6);
		}

		public CertificateVerifyMessage(byte[] signature) : base(c_KJ.H)
		{
			this.signature = signature;
		}
		public CertificateVerifyMessage(byte[] data, int offset, int length) : base(c_KJ.H)
		{
			int position = offset + 4;

			if (offset + length < position + 2)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateVerify"));
			}

			int size = (data[position] * 0x100 + data[position + 1]);
			position += 2;

			// Rejects a declared signature length that would run past offset + length. The
			// signature is then copied into a new array instead of pointing into data.
			if (offset + length < position + size)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "CertificateVerify"));
			}

			this.signature = new byte[size];
			Array.Copy(data, position, this.signature, 0, size);
		}
	}
}
