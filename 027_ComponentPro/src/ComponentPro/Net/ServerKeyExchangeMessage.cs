using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
namespace ComponentPro.Net
{
	/// <summary>
	/// (TLS/SSL) handshake message: SERVERKEYEXCHANGE - Server only
	/// </summary>
	internal class ServerKeyExchangeMessage : c_ZB
	{
		private byte[] modulus; // RSA Modulus
		private byte[] exponent; // RSA Exponent

		private byte[] hashedParams; // hashed parameters (MD5/SHA1 signature)
		private byte[] signature; // signature of the parameters

		public override int c_OKB // message length with handshake message header
		{
			get {
				if (signature == null) {
					// 10 is 4 bytes before the body plus three 2-byte length prefixes. A signature
					// adds its own 2-byte prefix, giving 12. A 128-byte modulus, 3-byte exponent
					// and 36-byte hashedParams with no signature give 10 + 167 = 177.
					return (10 + this.modulus.Length + this.exponent.Length + this.hashedParams.Length);
				}

				return (12 + this.modulus.Length + this.exponent.Length + this.hashedParams.Length + this.signature.Length);
			}
		}

		public override void c_PKB ( // pack the message
									 byte[] buffer,
									 int offset // starting position
									 ) {
			base.c_PKB (buffer, offset);
			offset += 4;

			// write modulus length
			buffer [ offset ] = (byte)((modulus.Length >> 8) & 0xFF);
			buffer [ offset + 1 ] = (byte)(modulus.Length & 0xFF);
			modulus.CopyTo (buffer, offset + 2);
			offset += (this.modulus.Length + 2);

			// write exponent length
			buffer [ offset ] = (byte)((exponent.Length >> 8) & 0xFF);
			buffer [ offset + 1 ] = (byte)(exponent.Length & 0xFF);
			exponent.CopyTo (buffer, offset + 2);
			offset += (this.exponent.Length + 2);

			// write md5sha1 length
			buffer [ offset ] = (byte)((hashedParams.Length >> 8) & 0xFF);
			buffer [ offset + 1 ] = (byte)(hashedParams.Length & 0xFF);
			hashedParams.CopyTo (buffer, offset + 2);
			offset += (this.hashedParams.Length + 2);
			// The signature field is written only when present, matching the 10 or 12 overhead in
			// c_OKB.
			if (signature != null) {
				// write signature length
				buffer [ offset ] = (byte)((signature.Length >> 8) & 0xFF);
				buffer [ offset + 1 ] = (byte)(signature.Length & 0xFF);
				signature.CopyTo (buffer, offset + 2);
				offset += (this.signature.Length + 2);
			}
		}

		/// <summary>
		/// Feeds the client random, then the server random, then each parameter with its 2-byte
		/// big-endian length. Signing and verifying both use this, so any change to the order or
		/// framing breaks the check. hashedParams is included only when it is not null.
		/// </summary>
		private void UpdateDigest ( c_KP digest, byte[] clientRandom, byte[] serverRandom ) {
			MemoryStream stream = new MemoryStream ();

			// write client and server random
			stream.Write (clientRandom, 0, clientRandom.Length);
			stream.Write (serverRandom, 0, serverRandom.Length);

			// write modulus length
			stream.WriteByte ((byte)(modulus.Length >> 8));
			stream.WriteByte ((byte)(modulus.Length & 0xFF));

			// write modulus value
			stream.Write (modulus, 0, modulus.Length);

			// write exponent length
			stream.WriteByte ((byte)(exponent.Length >> 8));
			stream.WriteByte ((byte)(exponent.Length & 0xFF));

			// write exponent value
			stream.Write (exponent, 0, exponent.Length);

			// write hashedparams length
			if (hashedParams != null) {
				stream.WriteByte ((byte)(hashedParams.Length >> 8));
				stream.WriteByte ((byte)(hashedParams.Length & 0xFF));

				// write hashedparams value
				stream.Write (hashedParams, 0, hashedParams.Length);
			}

			// update digest
			digest.c_CZA (stream.GetBuffer(), 0, (int)stream.Length);
			stream.Close();
		}

		/// <summary>
		/// verify signature of server ephemeral parameters
		/// </summary>
		/// <param name="certificate">server certificate</param>
		/// <param name="clientRandom">client random</param>
		/// <param name="serverRandom">server random</param>
		/// <returns>result of verification</returns>
		public bool VerifySignature ( c_KJ certificate, byte[] clientRandom, byte[] serverRandom ) {
			// For c_LJ.A certificates, the MD5SHA1 digest is checked against the signature field,
			// or against hashedParams when no signature field was received. Any other type must
			// carry a signature field, which is decoded with c_ZO.c_UOB before the SHA1 check.
			if (certificate.c_LJ == c_LJ.A) {
				byte[] sig;
				if (signature != null) {
					sig = signature;
				} else {
					sig = hashedParams;
					hashedParams = null;
				}
				c_KP md5Sha1 = new c_BJ();
				UpdateDigest (md5Sha1, clientRandom, serverRandom);
				if (signature == null) {
					hashedParams = sig;
				}
				return certificate.c_TOB (md5Sha1.c_BJB(), HashAlgorithmType.MD5SHA1, sig);
			}

			if (signature == null) {
				throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "ServerKeyExchange"));
			}

			byte[] decodedSignature;
			try {
				decodedSignature = c_ZO.c_UOB (signature, c_LJ.C);
			} catch (System.Security.Cryptography.CryptographicException ex) {
				// A decode failure is reported as a fatal DecodeError alert rather than leaving as
				// a CryptographicException.
				throw new c_WC (c_OC.Fatal, AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "ServerKeyExchange"), ex);
			}
			c_KP sha1 = new c_FP (c_HP.A).c_POB ();
			UpdateDigest (sha1, clientRandom, serverRandom);
			return certificate.c_TOB (sha1.c_BJB(), HashAlgorithmType.SHA1, decodedSignature);
		}

		/// <summary>
		/// gets RSA parameters for key exchange
		/// </summary>
		/// <returns>RSA key</returns>
		public c_DP GetRsaKey() {
			return new c_DP () { c_VLB = modulus, c_ULB = exponent, c_JOB = hashedParams };
		}

		public RSAParameters GetRsaParameters() {
			RSAParameters param = new RSAParameters () { Modulus = modulus, Exponent = exponent };
			return param;
		}


		/// <summary>
		/// No signature is set here, so c_OKB uses the 10-byte overhead and c_PKB writes three
		/// fields.
		/// </summary>
		public ServerKeyExchangeMessage(c_DP key) : base(c_NC.E) {
			modulus = key.c_VLB;
			exponent = key.c_ULB;
			hashedParams = key.c_JOB;
		}

		/// <summary>
		/// construct message by initializing fields (with certificate)
		/// </summary>
		/// <param name="certificate">signing certificate</param>
		/// <param name="key"></param>
		/// <param name="clientRandom">client random</param>
		/// <param name="serverRandom">server random</param>
		public ServerKeyExchangeMessage ( c_KJ certificate, c_DP key, byte[] clientRandom, byte[] serverRandom ) : this (key)
		{
			// this(key) has already set hashedParams, so the digest covers key.c_JOB whenever it
			// is set. The verifier must see the same value. The branches mirror VerifySignature:
			// c_LJ.A signs MD5SHA1, and other types sign SHA1 and pass the result through
			// c_ZO.c_QOB.
			if (certificate.c_LJ == c_LJ.A) {
				c_KP md5Sha1 = new c_BJ();
				UpdateDigest (md5Sha1, clientRandom, serverRandom);
				this.signature = certificate.c_OOB (md5Sha1.c_BJB(), HashAlgorithmType.MD5SHA1, true);
			} else {
				c_KP sha1 = new c_FP (c_HP.A).c_POB ();
				UpdateDigest (sha1, clientRandom, serverRandom);
				byte[] value = certificate.c_OOB (sha1.c_BJB(), HashAlgorithmType.SHA1, true);
				this.signature = c_ZO.c_QOB (value, c_LJ.C);
			}
		}

		/// <summary>
		/// construct message by initializing fields (with certificate)
		/// </summary>
		/// <param name="certificate"></param>
		/// <param name="parameters"></param>
		/// <param name="clientRandom"></param>
		/// <param name="serverRandom"></param>
		public ServerKeyExchangeMessage ( c_KJ certificate, RSAParameters parameters, byte[] clientRandom, byte[] serverRandom ) : base (c_NC.E)
		{
			modulus = parameters.Modulus;
			exponent = parameters.Exponent;
			// hashedParams is still null here, so the digest covers only the randoms, modulus and
			// exponent. The result is stored in hashedParams and signature stays null, which is
			// where the c_LJ.A branch of VerifySignature looks.
			c_KP md5Sha1 = new c_BJ();
			UpdateDigest (md5Sha1, clientRandom, serverRandom);
			this.hashedParams = certificate.c_OOB (md5Sha1.c_BJB(), HashAlgorithmType.MD5SHA1, true);
		}

		/// <summary>
		/// constructs the message by wrapping received data bytes
		/// </summary>
		/// <param name="data">buffer containing the message</param>
		/// <param name="start">position where message starts</param>
		/// <param name="messageLength">message length</param>
		public ServerKeyExchangeMessage ( byte[] data, int start, int messageLength ) : base (c_NC.E)
		{
			// Modulus, exponent and hashedParams are required in that order. Any one that is
			// missing or overruns the message falls through to the DecodeError below.
			int pos = start + 4;

			// read modulus value length and value
			if (((start + messageLength) >= (pos + 2))) {
				int length = ((data [ pos ] * 256) + data [ pos + 1 ]);
				if (((start + messageLength) >= (pos + 2 + length))) {
					this.modulus = new byte [ length ];
					Array.Copy (data, (pos + 2), modulus, 0, length);
					pos += (2 + length);

					// read exponent value length and value
					if (((start + messageLength) >= (pos + 2))) {
						length = ((data [ pos ] * 256) + data [ pos + 1 ]);
						if (((start + messageLength) >= (pos + 2 + length))) {
							this.exponent = new byte [ length ];
							Array.Copy (data, (pos + 2), exponent, 0, length);
							pos += (2 + length);

							// read hashedparams value length and value
							if (((start + messageLength) >= (pos + 2))) {
								length = ((data [ pos ] * 256) + data [ pos + 1 ]);
								if (((start + messageLength) >= ((pos + 2) + length))) {
									this.hashedParams = new byte [ length ];
									Array.Copy (data, (pos + 2), hashedParams, 0, length);
									pos += (2 + length);

									// optional signature
									if (((start + messageLength) < (pos + 2))) {
										return;
									}
									length = ((data [ pos ] * 256) + data [ pos + 1 ]);
									// A signature length that runs past the message end falls
									// through to the error.
									if (((start + messageLength) >= ((pos + 2) + length))) {
										this.signature = new byte [ length ];
										Array.Copy (data, (pos + 2), signature, 0, length);
										pos += (2 + length);

										return;
									}
								}
							}
						}
					}
				}
			}

			throw new c_WC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "ServerKeyExchange"));
		}
	}
}
