using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// Twofish (128-bit block; 128, 192 or 256-bit key) in ECB or CBC mode with PKCS7 or no
	/// padding. The block work is done by the BouncyCastle Twofish engine.
	/// </summary>
	internal sealed class Twofish : SymmetricAlgorithm
	{
		public Twofish()
		{
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 128;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new TwofishTransform(true, rgbKey, rgbIV, Mode, Padding);
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new TwofishTransform(false, rgbKey, rgbIV, Mode, Padding);
		}

		public override void GenerateKey()
		{
			KeyValue = new byte[KeySizeValue / 8];
			SecuritySettings.CreateRandomNumberGenerator().GetBytes(KeyValue);
		}

		public override void GenerateIV()
		{
			IVValue = new byte[BlockSizeValue / 8];
			SecuritySettings.CreateRandomNumberGenerator().GetBytes(IVValue);
		}

		/// <summary>
		/// A buffered Twofish cipher seen as an <see cref="ICryptoTransform"/>. When decrypting with
		/// padding, the last block is held back until the final call.
		/// </summary>
		private sealed class TwofishTransform : ICryptoTransform
		{
			private readonly BufferedBlockCipher cipher;

			internal TwofishTransform(bool encrypting, byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
			{
				IBlockCipher engine = new TwofishEngine();
				ICipherParameters parameters = new KeyParameter(key);

				if (mode == CipherMode.CBC)
				{
					engine = new CbcBlockCipher(engine);
					parameters = new ParametersWithIV(parameters, iv);
				}
				else if (mode != CipherMode.ECB)
					throw new CryptographicException(String.Format("Cipher mode '{0}' is not supported.", mode));

				if (padding == PaddingMode.PKCS7)
					cipher = new PaddedBufferedBlockCipher(engine, new Pkcs7Padding());
				else if (padding == PaddingMode.None)
					cipher = new BufferedBlockCipher(engine);
				else
					throw new CryptographicException(String.Format("Padding mode '{0}' is not supported.", padding));

				cipher.Init(encrypting, parameters);
			}

			public int InputBlockSize
			{
				get { return cipher.GetBlockSize(); }
			}

			public int OutputBlockSize
			{
				get { return cipher.GetBlockSize(); }
			}

			public bool CanTransformMultipleBlocks
			{
				get { return true; }
			}

			public bool CanReuseTransform
			{
				get { return false; }
			}

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
			{
				return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				try
				{
					return cipher.DoFinal(inputBuffer, inputOffset, inputCount);
				}
				catch (CryptoException e)
				{
					// Bad padding or a partial block, reported as the framework ciphers report it.
					throw new CryptographicException(e.Message, e);
				}
			}

			public void Dispose()
			{
			}
		}
	}
}
