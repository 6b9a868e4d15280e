using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace ComponentPro.Net
{
	/// <summary>
	/// A private key for SSH public-key authentication, loaded from a PEM file (PKCS#1 RSA, SEC1 EC, PKCS#8, plain or
	/// with a passphrase) or an unencrypted OpenSSH key file ("openssh-key-v1"): RSA, ECDSA P-256 or Ed25519.
	/// </summary>
	public class SecureShellPrivateKey
	{
		private readonly AsymmetricKeyParameter key;

		public SecureShellPrivateKey(string path, string passphrase)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			key = Load(File.ReadAllText(path), passphrase);
		}

		public SecureShellPrivateKey(Stream stream, string passphrase)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			key = Load(new StreamReader(stream).ReadToEnd(), passphrase);
		}

		private SecureShellPrivateKey(AsymmetricKeyParameter key)
		{
			this.key = key;
		}

		/// <summary>Generates a key (an RSA host key of the given size, as the SSH server's program 135 asks).</summary>
		public static SecureShellPrivateKey Create(SecureShellHostKeyAlgorithm algorithm, int keySize)
		{
			var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			generator.Init(new KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), keySize));
			return new SecureShellPrivateKey(generator.GenerateKeyPair().Private);
		}

		/// <summary>Saves the key as a PEM file, encrypted with the passphrase (AES-256-CBC) unless it is null.</summary>
		public void Save(string path, string passphrase, SecureShellPrivateKeyFormat format)
		{
			using (StreamWriter writer = new StreamWriter(path))
			{
				PemWriter pem = new PemWriter(writer);
				if (passphrase == null)
					pem.WriteObject(key);
				else
					pem.WriteObject(new Org.BouncyCastle.OpenSsl.MiscPemGenerator(key, "AES-256-CBC", passphrase.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom()));
			}
		}

		/// <summary>The key's type as SSH names it: ssh-rsa, ecdsa-sha2-nistp256 or ssh-ed25519.</summary>
		public string KeyAlgorithm
		{
			get
			{
				if (key is RsaKeyParameters)
					return "ssh-rsa";
				if (key is ECPrivateKeyParameters)
					return "ecdsa-sha2-nistp256";
				return "ssh-ed25519";
			}
		}

		internal string SignatureAlgorithm
		{
			get { return key is RsaKeyParameters ? "rsa-sha2-256" : KeyAlgorithm; }
		}

		public SecureShellPublicKey PublicKey
		{
			get { return new SecureShellPublicKey(GetPublicKeyBlob()); }
		}

		private static AsymmetricKeyParameter Load(string text, string passphrase)
		{
			if (text.Contains("-----BEGIN OPENSSH PRIVATE KEY-----"))
				return LoadOpenSsh(text, passphrase);
			object value;
			try
			{
				value = new PemReader(new StringReader(text), new Passphrase(passphrase)).ReadObject();
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidCipherTextException || ex is PasswordException)
			{
				throw new SecureShellException("Cannot read the private key: " + ex.Message, ex, SecureShellExceptionStatus.Unknown);
			}
			AsymmetricCipherKeyPair pair = value as AsymmetricCipherKeyPair;
			AsymmetricKeyParameter key = pair != null ? pair.Private : value as AsymmetricKeyParameter;
			if (key == null || !key.IsPrivate)
				throw new SecureShellException("The file holds no private key.", SecureShellExceptionStatus.Unknown);
			return Check(key);
		}

		private static AsymmetricKeyParameter Check(AsymmetricKeyParameter key)
		{
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (ec != null && ec.Parameters.Curve.FieldSize != 256)
				throw new SecureShellException("Only P-256 ECDSA keys are supported.", SecureShellExceptionStatus.Unknown);
			if (!(key is RsaPrivateCrtKeyParameters || ec != null || key is Ed25519PrivateKeyParameters))
				throw new SecureShellException("Unsupported private key type.", SecureShellExceptionStatus.Unknown);
			return key;
		}

		/// <summary>
		/// The OpenSSH key format (PROTOCOL.key): magic, cipher, KDF, one public key, and the private section.
		/// </summary>
		private static AsymmetricKeyParameter LoadOpenSsh(string text, string passphrase)
		{
			StringBuilder base64 = new StringBuilder();
			foreach (string line in text.Split('\n'))
				if (!line.StartsWith("-----", StringComparison.Ordinal))
					base64.Append(line.Trim());
			byte[] data = Convert.FromBase64String(base64.ToString());
			byte[] magic = Encoding.ASCII.GetBytes("openssh-key-v1\0");
			for (int i = 0; i < magic.Length; i++)
				if (data[i] != magic[i])
					throw new SecureShellException("Not an OpenSSH private key.", SecureShellExceptionStatus.Unknown);
			SshDataReader r = new SshDataReader(data, magic.Length, data.Length - magic.Length);
			string cipher = r.ReadString();
			r.ReadString();
			r.ReadBinary();
			if (cipher != "none")
				throw new SecureShellException("Passphrase-protected OpenSSH key files are not supported; use a PEM key.", SecureShellExceptionStatus.Unknown);
			if (r.ReadUInt32() != 1)
				throw new SecureShellException("The key file must hold one key.", SecureShellExceptionStatus.Unknown);
			r.ReadBinary();
			SshDataReader p = new SshDataReader(r.ReadBinary());
			if (p.ReadUInt32() != p.ReadUInt32())
				throw new SecureShellException("The key file is damaged.", SecureShellExceptionStatus.Unknown);
			string type = p.ReadString();
			switch (type)
			{
				case "ssh-ed25519":
					p.ReadBinary();
					return new Ed25519PrivateKeyParameters(p.ReadBinary(), 0);
				case "ssh-rsa":
				{
					BigInteger n = Mpint(p), e = Mpint(p), d = Mpint(p), iqmp = Mpint(p), prime1 = Mpint(p), prime2 = Mpint(p);
					return new RsaPrivateCrtKeyParameters(n, e, d, prime1, prime2, d.Mod(prime1.Subtract(BigInteger.One)),
						d.Mod(prime2.Subtract(BigInteger.One)), iqmp);
				}
				case "ecdsa-sha2-nistp256":
				{
					p.ReadString();
					p.ReadBinary();
					return new ECPrivateKeyParameters(Mpint(p), Domain());
				}
			}
			throw new SecureShellException("Unsupported key type " + type + ".", SecureShellExceptionStatus.Unknown);
		}

		private static BigInteger Mpint(SshDataReader r)
		{
			return new BigInteger(1, r.ReadMpint());
		}

		private static ECDomainParameters Domain()
		{
			var curve = NistNamedCurves.GetByName("P-256");
			return new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
		}

		internal byte[] GetPublicKeyBlob()
		{
			SshDataWriter w = new SshDataWriter().WriteString(KeyAlgorithm);
			RsaPrivateCrtKeyParameters rsa = key as RsaPrivateCrtKeyParameters;
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (rsa != null)
				w.WriteMpint(rsa.PublicExponent.ToByteArrayUnsigned()).WriteMpint(rsa.Modulus.ToByteArrayUnsigned());
			else if (ec != null)
				w.WriteString("nistp256").WriteString(ec.Parameters.G.Multiply(ec.D).Normalize().GetEncoded(false));
			else
				w.WriteString(((Ed25519PrivateKeyParameters)key).GeneratePublicKey().GetEncoded());
			return w.ToArray();
		}

		/// <summary>
		/// Signs the data and returns the SSH signature blob.
		/// </summary>
		internal byte[] Sign(byte[] data)
		{
			SshDataWriter w = new SshDataWriter().WriteString(SignatureAlgorithm);
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (ec != null)
			{
				ECDsaSigner signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
				signer.Init(true, ec);
				byte[] hash = new byte[32];
				Sha256Digest digest = new Sha256Digest();
				digest.BlockUpdate(data, 0, data.Length);
				digest.DoFinal(hash, 0);
				BigInteger[] rs = signer.GenerateSignature(hash);
				return w.WriteString(new SshDataWriter().WriteMpint(rs[0].ToByteArrayUnsigned()).WriteMpint(rs[1].ToByteArrayUnsigned()).ToArray()).ToArray();
			}
			ISigner rsaOrEd = key is RsaKeyParameters ? (ISigner)new RsaDigestSigner(new Sha256Digest()) : new Ed25519Signer();
			rsaOrEd.Init(true, key);
			rsaOrEd.BlockUpdate(data, 0, data.Length);
			return w.WriteString(rsaOrEd.GenerateSignature()).ToArray();
		}

		private class Passphrase : IPasswordFinder
		{
			private readonly string value;

			public Passphrase(string value)
			{
				this.value = value;
			}

			public char[] GetPassword()
			{
				return (value ?? "").ToCharArray();
			}
		}
	}

	/// <summary>The kind of key SecureShellPrivateKey.Create makes.</summary>
	public enum SecureShellHostKeyAlgorithm
	{
		SSH2_RSA = 1
	}

	/// <summary>The file format SecureShellPrivateKey.Save writes: a PEM private key.</summary>
	public enum SecureShellPrivateKeyFormat
	{
		FileSsh2 = 1
	}
}
