using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace ComponentPro.Net
{
	/// <summary>
	/// AES in counter mode (RFC 4344) on .NET's AES: the keystream is the encrypted counter block.
	/// </summary>
	internal class SshCtrCipher
	{
		private readonly ICryptoTransform aes;
		private readonly byte[] counter;
		private readonly byte[] keystream = new byte[16];
		private int used = 16;

		public SshCtrCipher(byte[] key, byte[] iv)
		{
			Aes algorithm = Aes.Create();
			algorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
			algorithm.Padding = PaddingMode.None;
			aes = algorithm.CreateEncryptor(key, null);
			counter = (byte[])iv.Clone();
		}

		public void Transform(byte[] buffer, int offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (used == 16)
				{
					aes.TransformBlock(counter, 0, 16, keystream, 0);
					for (int j = 15; j >= 0 && ++counter[j] == 0; j--) { }
					used = 0;
				}
				buffer[offset + i] ^= keystream[used++];
			}
		}
	}

	/// <summary>
	/// AES-GCM as OpenSSH uses it (aes128-gcm@openssh.com, aes256-gcm@openssh.com, RFC 5647): the packet length is
	/// sent in clear as the additional data, a 16-byte tag follows, and the nonce's last 8 bytes count the packets.
	/// </summary>
	internal class SshGcmCipher
	{
		private readonly KeyParameter key;
		private readonly byte[] nonce;

		public SshGcmCipher(byte[] key, byte[] iv)
		{
			this.key = new KeyParameter(key);
			nonce = SshDirection.Truncate(iv, 12);
		}

		/// <summary>Encrypts (or decrypts and checks) the packet after its 4 length bytes; the tag is at the end.</summary>
		public byte[] Process(bool encrypt, byte[] packet, int count)
		{
			var gcm = new Org.BouncyCastle.Crypto.Modes.GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
			byte[] lengthBytes = new byte[4];
			Buffer.BlockCopy(packet, 0, lengthBytes, 0, 4);
			gcm.Init(encrypt, new AeadParameters(key, 128, (byte[])nonce.Clone(), lengthBytes));
			byte[] output = new byte[4 + gcm.GetOutputSize(count - 4)];
			Buffer.BlockCopy(lengthBytes, 0, output, 0, 4);
			int n = gcm.ProcessBytes(packet, 4, count - 4, output, 4);
			try
			{
				gcm.DoFinal(output, 4 + n);
			}
			catch (Org.BouncyCastle.Crypto.InvalidCipherTextException ex)
			{
				throw new SecureShellException("The packet's authentication tag is invalid.", ex, SecureShellExceptionStatus.ProtocolError);
			}
			for (int i = 11; i >= 4 && ++nonce[i] == 0; i--) { }
			return output;
		}
	}

	/// <summary>
	/// The cipher, MAC and sequence number of one direction of the transport.
	/// </summary>
	internal class SshDirection
	{
		public SshCtrCipher Cipher;
		public SshGcmCipher Gcm;
		public HMAC Mac;
		public int BlockSize = 8;
		public uint Sequence;

		public static int CipherKeySize(string name)
		{
			switch (name)
			{
				case "aes128-ctr": return 16;
				case "aes192-ctr": return 24;
				case "aes256-ctr": return 32;
				case "aes128-gcm@openssh.com": return 16;
				case "aes256-gcm@openssh.com": return 32;
			}
			return -1;
		}

		public static HMAC CreateMac(string name, byte[] key)
		{
			switch (name)
			{
				case "hmac-sha2-256": return new HMACSHA256(Truncate(key, 32));
				case "hmac-sha2-512": return new HMACSHA512(Truncate(key, 64));
				case "hmac-sha1": return new HMACSHA1(Truncate(key, 20));
			}
			return null;
		}

		public static int MacKeySize(string name)
		{
			switch (name)
			{
				case "hmac-sha2-256": return 32;
				case "hmac-sha2-512": return 64;
				case "hmac-sha1": return 20;
			}
			return -1;
		}

		internal static byte[] Truncate(byte[] data, int length)
		{
			if (data.Length == length)
				return data;
			byte[] result = new byte[length];
			Buffer.BlockCopy(data, 0, result, 0, length);
			return result;
		}
	}

	/// <summary>
	/// One side of a key exchange: the client's public value, the shared secret from the server's value, and the
	/// exchange hash (RFC 4253 section 8, RFC 5656, RFC 8731).
	/// </summary>
	internal abstract class SshKeyExchange
	{
		public abstract string HashName { get; }

		/// <summary>The client's public value as the init message carries it.</summary>
		public abstract void WriteClientValue(SshDataWriter writer);

		/// <summary>Reads the server's value from the reply and returns the shared secret's magnitude.</summary>
		public abstract byte[] ReadServerValue(SshDataReader reader, SshDataWriter hashInput);

		public byte[] Hash(byte[] data)
		{
			using (HashAlgorithm hash = HashName == "SHA512" ? (HashAlgorithm)SHA512.Create() : SHA256.Create())
				return hash.ComputeHash(data);
		}

		public static SshKeyExchange Create(string name)
		{
			switch (name)
			{
				case "curve25519-sha256":
				case "curve25519-sha256@libssh.org":
					return new Curve25519Exchange();
				case "ecdh-sha2-nistp256":
					return new EcdhExchange();
				case "diffie-hellman-group14-sha256":
					return new DiffieHellmanExchange();
			}
			return null;
		}

		private class Curve25519Exchange : SshKeyExchange
		{
			private readonly X25519PrivateKeyParameters key = new X25519PrivateKeyParameters(new SecureRandom());

			public override string HashName { get { return "SHA256"; } }

			public override void WriteClientValue(SshDataWriter writer)
			{
				writer.WriteString(key.GeneratePublicKey().GetEncoded());
			}

			public override byte[] ReadServerValue(SshDataReader reader, SshDataWriter hashInput)
			{
				byte[] server = reader.ReadBinary();
				hashInput.WriteString(key.GeneratePublicKey().GetEncoded()).WriteString(server);
				X25519Agreement agreement = new X25519Agreement();
				agreement.Init(key);
				byte[] secret = new byte[agreement.AgreementSize];
				agreement.CalculateAgreement(new X25519PublicKeyParameters(server, 0), secret, 0);
				return secret;
			}
		}

		private class EcdhExchange : SshKeyExchange
		{
			private readonly ECPrivateKeyParameters key;
			private readonly ECDomainParameters domain;

			public EcdhExchange()
			{
				var curve = NistNamedCurves.GetByName("P-256");
				domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
				BigInteger d = new BigInteger(256, new SecureRandom()).Mod(curve.N.Subtract(BigInteger.One)).Add(BigInteger.One);
				key = new ECPrivateKeyParameters(d, domain);
			}

			public override string HashName { get { return "SHA256"; } }

			private byte[] PublicValue { get { return domain.G.Multiply(key.D).Normalize().GetEncoded(false); } }

			public override void WriteClientValue(SshDataWriter writer)
			{
				writer.WriteString(PublicValue);
			}

			public override byte[] ReadServerValue(SshDataReader reader, SshDataWriter hashInput)
			{
				byte[] server = reader.ReadBinary();
				hashInput.WriteString(PublicValue).WriteString(server);
				ECDHBasicAgreement agreement = new ECDHBasicAgreement();
				agreement.Init(key);
				BigInteger secret = agreement.CalculateAgreement(new ECPublicKeyParameters(domain.Curve.DecodePoint(server), domain));
				return secret.ToByteArrayUnsigned();
			}
		}

		private class DiffieHellmanExchange : SshKeyExchange
		{
			private readonly BigInteger prime = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc3526_2048.P;
			private readonly BigInteger x;
			private readonly BigInteger e;

			public DiffieHellmanExchange()
			{
				x = new BigInteger(512, new SecureRandom()).Add(BigInteger.Two);
				e = BigInteger.Two.ModPow(x, prime);
			}

			public override string HashName { get { return "SHA256"; } }

			public override void WriteClientValue(SshDataWriter writer)
			{
				writer.WriteMpint(e.ToByteArrayUnsigned());
			}

			public override byte[] ReadServerValue(SshDataReader reader, SshDataWriter hashInput)
			{
				BigInteger f = new BigInteger(1, reader.ReadMpint());
				if (f.CompareTo(BigInteger.One) <= 0 || f.CompareTo(prime.Subtract(BigInteger.One)) >= 0)
					throw new SecureShellException("Invalid Diffie-Hellman value from the server.", SecureShellExceptionStatus.NegotiationFailed);
				hashInput.WriteMpint(e.ToByteArrayUnsigned()).WriteMpint(f.ToByteArrayUnsigned());
				return f.ModPow(x, prime).ToByteArrayUnsigned();
			}
		}
	}

	/// <summary>
	/// Verifies a server's signature of the exchange hash with its host key blob.
	/// </summary>
	internal static class SshHostKey
	{
		public static bool Verify(string algorithm, byte[] keyBlob, byte[] signatureBlob, byte[] data)
		{
			SshDataReader key = new SshDataReader(keyBlob);
			SshDataReader signature = new SshDataReader(signatureBlob);
			string keyType = key.ReadString();
			string signatureType = signature.ReadString();
			byte[] sig = signature.ReadBinary();
			switch (algorithm)
			{
				case "ssh-ed25519":
				{
					if (keyType != "ssh-ed25519" || signatureType != algorithm)
						return false;
					Ed25519Signer signer = new Ed25519Signer();
					signer.Init(false, new Ed25519PublicKeyParameters(key.ReadBinary(), 0));
					signer.BlockUpdate(data, 0, data.Length);
					return signer.VerifySignature(sig);
				}
				case "rsa-sha2-256":
				case "rsa-sha2-512":
				{
					if (keyType != "ssh-rsa" || signatureType != algorithm)
						return false;
					byte[] exponent = key.ReadMpint();
					byte[] modulus = key.ReadMpint();
					using (RSA rsa = RSA.Create())
					{
						rsa.ImportParameters(new RSAParameters { Exponent = exponent, Modulus = modulus });
						HashAlgorithmName hash = algorithm == "rsa-sha2-256" ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA512;
						return rsa.VerifyData(data, sig, hash, RSASignaturePadding.Pkcs1);
					}
				}
				case "ecdsa-sha2-nistp256":
				{
					if (keyType != algorithm || signatureType != algorithm)
						return false;
					key.ReadString();
					var curve = NistNamedCurves.GetByName("P-256");
					ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
					ECPublicKeyParameters publicKey = new ECPublicKeyParameters(curve.Curve.DecodePoint(key.ReadBinary()), domain);
					SshDataReader rs = new SshDataReader(sig);
					ECDsaSigner signer = new ECDsaSigner();
					signer.Init(false, publicKey);
					byte[] hash;
					using (SHA256 sha = SHA256.Create())
						hash = sha.ComputeHash(data);
					return signer.VerifySignature(hash, new BigInteger(1, rs.ReadMpint()), new BigInteger(1, rs.ReadMpint()));
				}
			}
			return false;
		}
	}
}
