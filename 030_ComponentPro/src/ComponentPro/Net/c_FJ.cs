/*
 * Holds a ServerKeyExchange message as length-prefixed P, G and Y byte fields plus an optional
 * signature, and both reads and writes its wire form. It is built in one of three ways: by parsing
 * received bytes, from c_VD values signed with a certificate, or from RSA parameters whose modulus
 * and exponent fill the P and G slots while the signature goes into Y. ComputeHash gives signing
 * and verification the same input: the two randoms followed by the prefixed fields. c_ACC must
 * agree with what c_G8B writes, and c_SWD decides whether the signature sits in its own field or
 * in Y.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Security.Cryptography;

using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
	internal class c_FJ : c_XI
	{
		private byte[] _p;
		private byte[] _g;
		private byte[] _y;
		private byte[] _signature;

		/// <summary>
		/// Four header bytes plus a two-byte length per field: with P, G and Y that is 4 + 3*2 =
		/// 10, and a signature adds one more prefix for 12. Example: a 128-byte P, a 1-byte G, a
		/// 128-byte Y and no signature give 10 + 128 + 1 + 128 = 267.
		/// </summary>
		public override int c_ACC
		{
			get
			{
				if (_signature == null)
					return 10 + 
						_p.Length 
						+ _g.Length 
						+ _y.Length;
				else
					return 12 + 
						_p.Length 
						+ _g.Length 
						+ _y.Length 
						+ _signature.Length;
			}
		}

		/// <summary>
		/// The base call fills the first four bytes, so the fields start at offset + 4; the buffer
		/// must hold c_ACC bytes from offset.
		/// </summary>
		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);

			// P
			offset += 4;
			// High byte then low byte, so a 256-byte P is prefixed 0x01 0x00; the prefix can
			// express lengths up to 65535.
			buffer[offset] = (byte)((_p.Length >> 8) & 0xFF);
			buffer[offset + 1] = (byte)(_p.Length & 0xFF);
			_p.CopyTo(buffer, offset + 2);
			offset += 2 + _p.Length;

			// G
			buffer[offset] = (byte)((_g.Length >> 8) & 0xFF);
			buffer[offset + 1] = (byte)(_g.Length & 0xFF);
			_g.CopyTo(buffer, offset + 2);
			offset += 2 + _g.Length;

			// Y
			buffer[offset] = (byte)((_y.Length >> 8) & 0xFF);
			buffer[offset + 1] = (byte)(_y.Length & 0xFF);
			_y.CopyTo(buffer, offset + 2);
			offset += 2 + _y.Length;

			// Sig
			if (_signature != null)
			{
				buffer[offset] = (byte)((_signature.Length >> 8) & 0xFF);
				buffer[offset + 1] = (byte)(_signature.Length & 0xFF);

				_signature.CopyTo(buffer, offset + 2);
				offset += 2 + _signature.Length;
			}
		}

		/// <summary>
		/// Leaves the digest in hash.Hash for the caller to read; Y is included only when non-null,
		/// which lets c_SWD hash the data without it.
		/// </summary>
		private void ComputeHash(HashAlgorithm hash, byte[] clientRandom, byte[] serverRandom)
		{
			MemoryStream stream = new MemoryStream();
			stream.Write(clientRandom, 0, clientRandom.Length);
			stream.Write(serverRandom, 0, serverRandom.Length);
			stream.WriteByte((byte)(_p.Length >> 8));
			stream.WriteByte((byte)(_p.Length & 0xFF));
			stream.Write(_p, 0, _p.Length);
			stream.WriteByte((byte)(_g.Length >> 8));
			stream.WriteByte((byte)(_g.Length & 0xFF));
			stream.Write(_g, 0, _g.Length);
			if (_y != null)
			{
				stream.WriteByte((byte)(_y.Length >> 8));
				stream.WriteByte((byte)(_y.Length & 0xFF));
				stream.Write(_y, 0, _y.Length);
			}
			// GetBuffer can return more bytes than were written, so only stream.Length bytes are
			// hashed.
			hash.TransformBlock(stream.GetBuffer(), 0, (int)stream.Length, stream.GetBuffer(), 0);
			// Finishing with an empty block completes the digest so that hash.Hash can be read.
			hash.TransformFinalBlock(new byte[] {}, 0, 0);
			stream.Close();
		}

		/// <summary>
		/// Checks the server's signature with the certificate's public key and returns the result;
		/// a message without a separate signature field is taken to carry its signature in Y.
		/// </summary>
		public bool c_SWD(
			c_XB certificate,
			byte[] clientRandom, byte[] serverRandom)
		{
			// prepare data
			byte[] signature;
			if (_signature != null)
				signature = _signature;
			else
				signature = _y;

			// verify signature
			if (certificate.c_ZB == c_ZB.RSA)
			{
				// In the RSA branch the digest comes from c_AE.c_Y1B and is checked under the
				// MD5SHA1 label, the same pairing the RSA signing constructors use.
				c_KE rsa = new c_KE();
				RSAParameters keyParameters = certificate.c_XDC();
				rsa.ImportParameters(keyParameters);
				HashAlgorithm hash = c_AE.c_Y1B();
				// When Y carries the signature it was not part of the signed data.
				byte[] y = _y;
				if (_signature == null)
					_y = null;
				// The finally block puts Y back even if hashing throws, so the message keeps its
				// field after verification.
				try
				{
					ComputeHash(hash, clientRandom, serverRandom);
				}
				finally
				{
					_y = y;
				}
				return rsa.c_CHC(hash.Hash, "MD5SHA1", signature);
			}
			else
			{
				// Non-RSA keys need a separate signature field; without one the message is
				// rejected with an exception instead of returning false.
				if (_signature == null)
					throw new TlsSslException(c_LJ.c_B5, string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Invalid {0} message.", new object[] { "ServerKeyExchange" }));
				c_WD dsa = new c_WD();
				DSAParameters keyParameters = certificate.c_AEC();
				dsa.ImportParameters(keyParameters);
				return VerifyDsaSignature(dsa, clientRandom, serverRandom);
			}
		}

		/// <summary>
		/// Passes the received signature through c_WD.c_R4C, hashes the ComputeHash data with SHA-1
		/// and checks it. A CryptographicException from c_R4C is reported as an invalid
		/// ServerKeyExchange.
		/// </summary>
		private bool VerifyDsaSignature(
			c_WD dsa,
			byte[] clientRandom, byte[] serverRandom)
		{
			if (_signature == null)
				throw new TlsSslException(c_LJ.c_B5, string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Invalid {0} message.", new object[] { "ServerKeyExchange" }));

			// prepare data
			byte[] signature = _signature;
			try
			{
				signature = c_WD.c_R4C(signature);
			}
			catch (CryptographicException ex)
			{
				throw new TlsSslException(
					c_MJ.c_F4B, c_LJ.c_B5,
						string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Invalid {0} message.", new object[] { "ServerKeyExchange" }), ex);
			}

			// verify signature
			HashAlgorithm hash = new SHA1CryptoServiceProvider();
			ComputeHash(hash, clientRandom, serverRandom);
			return dsa.VerifySignature(hash.Hash, signature);
		}

		/// <summary>
		/// Gives P, G and Y back as a c_VD, the same form the c_VD constructor takes.
		/// </summary>
		public c_VD c_VWD()
		{
			c_VD result = new c_VD();
			result.P = _p;
			result.G = _g;
			result.Y = _y;
			return result;
		}

		/// <summary>
		/// Reverses the RSAParameters constructor: P comes back as the modulus and G as the
		/// exponent.
		/// </summary>
		public RSAParameters c_XDC()
		{
			RSAParameters result = new RSAParameters();

			result.Modulus = _p;
			result.Exponent = _g;

			return result;
		}

		public c_FJ(c_VD parameters)
			: base(c_KJ.E)
		{
			_p = parameters.P;
			_g = parameters.G;
			_y = parameters.Y;
		}

		/// <summary>
		/// Signs the two randoms together with the P, G and Y fields. RSA keys sign the digest as
		/// MD5SHA1; other keys sign a SHA-1 digest, and the result is then passed through
		/// c_WD.c_P4C, while verification passes received signatures through c_R4C.
		/// </summary>
		public c_FJ(
			c_XB certificate,
			c_VD parameters,
			byte[] clientRandom, byte[] serverRandom)
			: this(parameters)
		{
			if (certificate.c_ZB == c_ZB.RSA)
			{
				HashAlgorithm hash = c_AE.c_Y1B();
				ComputeHash(hash, clientRandom, serverRandom);
				_signature = certificate.c_OHC(hash.Hash, HashAlgorithmType.MD5SHA1, true);
			}
			else
			{
				HashAlgorithm hash = HashAlgorithm.Create("SHA1");
				ComputeHash(hash, clientRandom, serverRandom);
				byte[] signature = certificate.c_OHC(hash.Hash, HashAlgorithmType.SHA1, true);
				_signature = c_WD.c_P4C(signature);
			}
		}

		/// <summary>
		/// Y is still null when ComputeHash runs, so the randoms, modulus and exponent are hashed
		/// without Y. The signature is then stored in Y and _signature stays null, which matches
		/// the data c_SWD rebuilds.
		/// </summary>
		public c_FJ(
			c_XB certificate,
			RSAParameters parameters,
			byte[] clientRandom, byte[] serverRandom)
			: base(c_KJ.E)
		{
			_p = parameters.Modulus;
			_g = parameters.Exponent;

			HashAlgorithm hash = c_AE.c_Y1B();
			ComputeHash(hash, clientRandom, serverRandom);
			_y = certificate.c_OHC(hash.Hash, HashAlgorithmType.MD5SHA1, true);
		}

		/// <summary>
		/// Parses the body after the four header bytes. P, G and Y must each have a two-byte length
		/// and all of their bytes inside offset + length, or the message is rejected.
		/// </summary>
		public c_FJ(byte[] data, int offset, int length)
			: base(c_KJ.E)
		{
			int position = offset + 4;
			if (offset + length >= position + 2)
			{
				// Big-endian length: the bytes 0x00 0x80 give 128.
				int size = (int)data[position] * 0x100 + (int)data[position + 1];
				if (offset + length >= position + 2 + size)
				{
					_p = new byte[size];
					Array.Copy(data, position + 2, _p, 0, size);
					position += 2 + size;

					if (offset + length >= position + 2)
					{
						size = (int)data[position] * 0x100 + (int)data[position + 1];
						if (offset + length >= position + 2 + size)
						{
							_g = new byte[size];
							Array.Copy(data, position + 2, _g, 0, size);
							position += 2 + size;

							if (offset + length >= position + 2)
							{
								size = (int)data[position] * 0x100 + (int)data[position + 1];
								if (offset + length >= position + 2 + size)
								{
									_y = new byte[size];
									Array.Copy(data, position + 2, _y, 0, size);
									position += 2 + size;

									// Fewer than two bytes left after Y means there is no
									// signature field, and c_SWD then treats Y as the signature.
									if (offset + length < position + 2)
										return;

									size = (int)data[position] * 0x100 + (int)data[position + 1];
									// A signature length that runs past the end falls through to
									// the exception below.
									if (offset + length >= position + 2 + size)
									{
										_signature = new byte[size];
										Array.Copy(data, position + 2, _signature, 0, size);
										position += 2 + size;

										return;
									}
								}
							}
						}
					}
				}
			}
			throw new TlsSslException(c_LJ.c_B5, string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Invalid {0} message.", new object[] { "ServerKeyExchange" }));
		}

	}

}
