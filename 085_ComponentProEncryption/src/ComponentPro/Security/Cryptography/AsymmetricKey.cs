using System;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// The algorithms an <see cref="AsymmetricKey"/> can hold.
	/// </summary>
	internal enum AsymmetricKeyAlgorithm
	{
		Rsa
	}

	/// <summary>
	/// RSA key values, big-endian as in PKCS#1. D and the CRT values are null for a public key.
	/// </summary>
	internal sealed class RsaParameters
	{
		public byte[] Modulus;
		public byte[] Exponent;
		public byte[] D;
		public byte[] P;
		public byte[] Q;
		public byte[] DP;
		public byte[] DQ;
		public byte[] InverseQ;
	}

	/// <summary>
	/// An RSA key that encrypts and decrypts with PKCS#1 v1.5 padding.
	/// </summary>
	internal sealed class AsymmetricKey : IDisposable
	{
		private RSACryptoServiceProvider rsa;
		private bool publicOnly;

		public void ImportKey(RSACryptoServiceProvider key)
		{
			publicOnly = key.PublicOnly;
			Import(key.ExportParameters(!publicOnly));
		}

		public void ImportKey(RsaParameters keyParams)
		{
			RSAParameters parameters = new RSAParameters();
			parameters.Modulus = keyParams.Modulus;
			parameters.Exponent = keyParams.Exponent;
			parameters.D = keyParams.D;
			parameters.P = keyParams.P;
			parameters.Q = keyParams.Q;
			parameters.DP = keyParams.DP;
			parameters.DQ = keyParams.DQ;
			parameters.InverseQ = keyParams.InverseQ;
			publicOnly = keyParams.D == null;
			Import(parameters);
		}

		private void Import(RSAParameters parameters)
		{
			RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
			provider.ImportParameters(parameters);
			Dispose();
			rsa = provider;
		}

		public AsymmetricKeyAlgorithm Algorithm
		{
			get { return AsymmetricKeyAlgorithm.Rsa; }
		}

		public int KeySize
		{
			get { return rsa.KeySize; }
		}

		/// <summary>
		/// Gets whether the key lacks its private part, so it can encrypt but not decrypt.
		/// </summary>
		public bool PublicOnly
		{
			get { return publicOnly; }
		}

		public byte[] Encrypt(byte[] rgb)
		{
			return rsa.Encrypt(rgb, false);
		}

		public byte[] Decrypt(byte[] rgb)
		{
			if (publicOnly)
				throw new CryptographicException("Private key is needed to decrypt.");
			return rsa.Decrypt(rgb, false);
		}

		public void Dispose()
		{
			if (rsa != null)
				rsa.Clear();
		}
	}
}
