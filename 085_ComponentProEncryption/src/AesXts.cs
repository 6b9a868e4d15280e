/*
 * Encrypts one data unit at a time in XTS style with two AES keys. The tweak key turns a 16-byte
 * tweak into a starting mask T, and the data key transforms each 16-byte block between two XORs
 * with that block's mask. FillTweaks writes a run of masks into the shared tweakBlock and advances
 * T in place, so each loop pass continues the sequence. A trailing partial block uses ciphertext
 * stealing, which is why at least one full block is required.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Encrypts and decrypts data units with AES in XTS mode.
	/// </summary>
	sealed class AesXts : IDisposable
	{
		/// <summary>
		/// AES block size in bytes; it is also the required tweak length and the smallest data
		/// length accepted.
		/// </summary>
		internal const int BlockSize = 16;

		/// <summary>The reduction constant of the tweak multiplication.</summary>
		const int Rb = 0x87;
		/// <summary>Size of the tweak buffer.</summary>
		private const int bufferSize = 4096;
		private readonly SymmetricCipher dataCipher;
		private readonly SymmetricCipher tweakCipher;
		private ICryptoTransform decryptor;
		private ICryptoTransform encryptor;
		/// <summary>
		/// Holds up to bufferSize / BlockSize = 256 consecutive masks, so one loop pass transforms
		/// at most 4096 bytes.
		/// </summary>
		private readonly byte[] tweakBlock;
		private readonly ICryptoTransform tweakEncryptor;

		/// <summary>Creates and instance of the <see cref="AesXts"/>.</summary>
		/// <param name="key">The key used for the data.</param>
		/// <param name="tweakKey">The key used for the tweak.</param>
		public AesXts(byte[] key, byte[] tweakKey)
		{
			tweakBlock = new byte[bufferSize];

			this.dataCipher = new SymmetricCipher(SymmetricCipherType.Aes);
			this.dataCipher.Mode = CipherMode.ECB;
			this.dataCipher.Padding = PaddingMode.None;
			this.dataCipher.SetKey(key);

			this.tweakCipher = new SymmetricCipher(SymmetricCipherType.Aes);
			this.tweakCipher.Mode = CipherMode.ECB;
			this.tweakCipher.Padding = PaddingMode.None;
			this.tweakCipher.SetKey(tweakKey);

			this.tweakEncryptor = tweakCipher.CreateEncryptor();
		}

		internal void Decrypt(byte[] tweak, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			if (tweak.Length != BlockSize)
				throw new InvalidOperationException();

			if (length < BlockSize)
				throw new InvalidOperationException();

			byte[] t = new byte[BlockSize];
			tweakEncryptor.TransformBlock(tweak, 0, BlockSize, t, 0);

			ICryptoTransform transform = GetDecryptor();
			bool isLastBlockIncomplete;

			// With a partial tail, the last full block is held back from the loop because it needs
			// the later mask. Example: length 36 leaves 20, so the loop handles one block and
			// stops with 4 bytes left.
			if (length % BlockSize != 0)
			{
				isLastBlockIncomplete = true;
				length -= BlockSize;
			}
			else
				isLastBlockIncomplete = false;

			while (length >= BlockSize)
			{
				int count = FillTweaks(t, length);

				ComputeXor(tweakBlock, input, inputOffset, count, output, outputOffset);
				transform.TransformBlock(output, outputOffset, count, output, outputOffset);
				ComputeXor(tweakBlock, output, outputOffset, count, output, outputOffset);

				inputOffset += count;
				outputOffset += count;
				length -= count;
			}

			if (isLastBlockIncomplete)
			{
				length += BlockSize;

				// Re-adds the held-back block (4 + 16 = 20). FillTweaks stores the current mask in
				// tweakBlock and advances t, and the stored block is decrypted with t because
				// Encrypt produced it with that later mask.
				FillTweaks(t, BlockSize);
				ComputeXor(t, input, inputOffset, BlockSize, output, outputOffset);
				transform.TransformBlock(output, outputOffset, BlockSize, output, outputOffset);
				ComputeXor(t, output, outputOffset, BlockSize, output, outputOffset);

				// The first length - 16 bytes of this result are the final partial plaintext and
				// move to the tail; the rest of the block is the stolen ciphertext.
				Buffer.BlockCopy(output, outputOffset,
					output, outputOffset + BlockSize, length - BlockSize);

				// Overlaying the partial ciphertext tail rebuilds the full block that Encrypt made
				// with the earlier mask, now held in tweakBlock.
				Buffer.BlockCopy(input, inputOffset + BlockSize,
					output, outputOffset, length - BlockSize);

				ComputeXor(tweakBlock, output, outputOffset, BlockSize, output, outputOffset);
				transform.TransformBlock(output, outputOffset, BlockSize, output, outputOffset);
				ComputeXor(tweakBlock, output, outputOffset, BlockSize, output, outputOffset);
			}
		}

		public void Decrypt(long dataUnit, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			Decrypt(Int64ToBytes(dataUnit), input, inputOffset, length, output, outputOffset);
		}

		public void Dispose()
		{
			if (decryptor != null)
				decryptor.Dispose();
			if (encryptor != null)
				encryptor.Dispose();
			if (dataCipher != null)
				dataCipher.Dispose();
			if (tweakEncryptor != null)
				tweakEncryptor.Dispose();
			if (tweakCipher != null)
				tweakCipher.Dispose();
		}

		internal void Encrypt(byte[] tweak, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			if (tweak.Length != BlockSize)
				throw new InvalidOperationException();

			if (length < BlockSize)
				throw new InvalidOperationException();

			byte[] t = new byte[BlockSize];
			tweakEncryptor.TransformBlock(tweak, 0, BlockSize, t, 0);

			ICryptoTransform transform = GetEncryptor();

			while (length >= BlockSize)
			{
				int count = FillTweaks(t, length);

				ComputeXor(tweakBlock, input, inputOffset, count, output, outputOffset);
				transform.TransformBlock(output, outputOffset, count, output, outputOffset);
				ComputeXor(tweakBlock, output, outputOffset, count, output, outputOffset);

				inputOffset += count;
				outputOffset += count;
				length -= count;
			}

			// Ciphertext stealing for 1 to 15 leftover bytes: the front of the previous ciphertext
			// block moves to the tail as final output, the leftover plaintext overwrites it, and
			// the merged block is encrypted with t, already advanced to the next mask.
			if (length > 0)
			{
				Buffer.BlockCopy(output, outputOffset - BlockSize, output, outputOffset, length);
				outputOffset -= BlockSize;
				Buffer.BlockCopy(input, inputOffset, output, outputOffset, length);

				ComputeXor(t, output, outputOffset, BlockSize, output, outputOffset);
				transform.TransformBlock(output, outputOffset, BlockSize, output, outputOffset);
				ComputeXor(t, output, outputOffset, BlockSize, output, outputOffset);
			}
		}

		public void Encrypt(long dataUnit, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			Encrypt(Int64ToBytes(dataUnit), input, inputOffset, length, output, outputOffset);
		}

		/// <summary>Gets or creates the block decryptor.</summary>
		/// <returns>An <see cref="ICryptoTransform"/> object.</returns>
		private ICryptoTransform GetDecryptor()
		{
			if (decryptor == null)
				decryptor = dataCipher.CreateDecryptor();

			return decryptor;
		}

		/// <summary>Gets or creates the block encryptor.</summary>
		/// <returns>An <see cref="ICryptoTransform"/> object.</returns>
		private ICryptoTransform GetEncryptor()
		{
			if (encryptor == null)
				encryptor = dataCipher.CreateEncryptor();

			return encryptor;
		}

		/// <summary>
		/// Stores consecutive tweak values in the tweak buffer, advancing
		/// the tweak after each block.
		/// </summary>
		/// <returns>Number of bytes filled.</returns>
		private int FillTweaks(byte[] tweak, int length)
		{
			int offset = 0;
			// Example: length 20 fills one mask and returns 16; length 10000 is capped at 4096 and
			// fills 256 masks.
			length = Math.Min(length, bufferSize);
			length /= BlockSize;

			for (int i = 0; i < length; i++)
			{
				Buffer.BlockCopy(tweak, 0, tweakBlock,
					offset, BlockSize);
				MultiplyByAlpha(tweak);

				offset += BlockSize;
			}

			return offset;
		}

		/// <summary>
		/// Multiplies the 128-bit mask by x in GF(2^128) with byte 0 least significant: a one-bit
		/// left shift across bytes, then 0x87 is XORed into byte 0 if byte 15's top bit fell out.
		/// Example: only byte 15 = 0x80 becomes only byte 0 = 0x87.
		/// </summary>
		private static void MultiplyByAlpha(byte[] rgb)
		{
			int carry = 0;
			int overflow = 0;

			for (int i = 0; i < BlockSize; i++)
			{
				overflow = (rgb[i] >> 7) & 1;
				rgb[i] = (byte)(((rgb[i] << 1) + carry) & 255);
				carry = overflow;
			}

			if (overflow != 0)
				rgb[0] = (byte)(rgb[0] ^ Rb);
		}

		/// <summary>
		/// Writes the value little-endian into bytes 0 to 7, and bytes 8 to 15 stay zero. Example:
		/// 1 gives 01 followed by fifteen zero bytes.
		/// </summary>
		private static byte[] Int64ToBytes(long i)
		{
			ulong ubi = (ulong)i;
			byte[] rgb = new byte[BlockSize];

			for (int x = 0; x < rgb.Length; x++)
			{
				rgb[x] = (byte)(ubi & byte.MaxValue);
				ubi >>= 8;
			}

			return rgb;
		}

		/// <summary>
		/// Computes x xor y.
		/// </summary>
		private static void ComputeXor(byte[] x, byte[] y, int yOffset,
			int length, byte[] result, int resultOffset)
		{
			// x is read from index 0, so it must be a mask buffer starting at its first byte.
			for (int i = 0; i < length; i++)
				result[resultOffset + i] = (byte)((int)y[yOffset + i] ^
					(int)x[i]);
		}
	}
}
