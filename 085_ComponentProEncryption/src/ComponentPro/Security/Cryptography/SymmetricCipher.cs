using System;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// The block ciphers a <see cref="SymmetricCipher"/> can be created for.
	/// </summary>
	internal enum SymmetricCipherType
	{
		Aes,
		TripleDes,
		Twofish
	}

	/// <summary>
	/// A symmetric block cipher of the given type, whose key and IV are set explicitly before
	/// transforms are created.
	/// </summary>
	internal sealed class SymmetricCipher : IDisposable
	{
		private readonly SymmetricAlgorithm algorithm;

		/// <summary>
		/// The default key size is 128 bits for AES and Twofish and 192 bits for Triple DES.
		/// </summary>
		public SymmetricCipher(SymmetricCipherType type)
		{
			switch (type)
			{
				case SymmetricCipherType.Aes:
					algorithm = Aes.Create();
					algorithm.KeySize = 128;
					break;
				case SymmetricCipherType.TripleDes:
					algorithm = TripleDES.Create();
					break;
				case SymmetricCipherType.Twofish:
					algorithm = new Twofish();
					break;
				default:
					throw new NotSupportedException(String.Format("Symmetric algorithm '{0}' is not supported.", type));
			}
		}

		public CipherMode Mode
		{
			get { return algorithm.Mode; }
			set { algorithm.Mode = value; }
		}

		public PaddingMode Padding
		{
			get { return algorithm.Padding; }
			set { algorithm.Padding = value; }
		}

		/// <summary>
		/// Gets the key size in bits.
		/// </summary>
		public int KeySize
		{
			get { return algorithm.KeySize; }
		}

		/// <summary>
		/// Gets the block size in bits.
		/// </summary>
		public int BlockSize
		{
			get { return algorithm.BlockSize; }
		}

		/// <summary>
		/// Sets the key; a length the cipher does not support throws a CryptographicException.
		/// </summary>
		public void SetKey(byte[] key)
		{
			algorithm.Key = key;
		}

		public void SetIV(byte[] iv)
		{
			algorithm.IV = iv;
		}

		public ICryptoTransform CreateEncryptor()
		{
			return algorithm.CreateEncryptor();
		}

		public ICryptoTransform CreateDecryptor()
		{
			return algorithm.CreateDecryptor();
		}

		public void Dispose()
		{
			((IDisposable)algorithm).Dispose();
		}
	}
}
