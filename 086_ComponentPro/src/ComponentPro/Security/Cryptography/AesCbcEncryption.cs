/*
 * Encrypts and decrypts byte ranges with AES under a per-call tweak. The tweak is first encrypted
 * under tweakKey. Each 16-byte block is then XORed with the current tweak, passed through an ECB
 * transform under the data key, and XORed again. Between blocks the tweak is doubled in GF(2^128).
 * Tweaks for up to 256 blocks are staged in a shared 4096-byte buffer, so one instance serves one
 * call at a time. When a length is not a multiple of 16, its final partial block borrows bytes
 * from the block before it, so the output length always equals the input length.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// Performs tweakable Aes block encryption.
	/// </summary>
	internal sealed class AesCbcEncryption : IDisposable
	{
		internal const int AesBlockSizeInBytes = 16;
		/// <summary>
		/// XORed into byte 0 when doubling the tweak carries out of the top bit.
		/// </summary>
		const int GfPolynomial = 0x87;
		/// <summary>
		/// Size of the tweak staging buffer, which limits each pass to 256 blocks.
		/// </summary>
		const int BufferSizeInBytes = 4096;

		/// <summary>
		/// Keyed with the data key; its ECB transforms process the data blocks.
		/// </summary>
		readonly BlockCipherAlgorithm aesEcb;
		/// <summary>
		/// Keyed with tweakKey; it is used only to encrypt the starting tweak.
		/// </summary>
		readonly BlockCipherAlgorithm dataAesEcb;
		ICryptoTransform encryptor;
		ICryptoTransform encryptorEcb;
		readonly byte[] buffer;
		readonly ICryptoTransform zeroTweakTransform;

		/// <summary>
		/// Constructs an instance of <see cref="AesCbcEncryption"/>.
		/// </summary>
		/// <param name="key">Key for encryption and decryption</param>
		/// <param name="tweakKey">Key for tweak initialization</param>
		public AesCbcEncryption ( byte[] key, byte[] tweakKey ) {
			buffer = new byte[BufferSizeInBytes];

			aesEcb = new BlockCipherAlgorithm ( AlgorithmType.Aes );
			aesEcb.Mode = CipherMode.ECB;
			aesEcb.Padding = PaddingMode.None;
			aesEcb.SetKey ( key );

			dataAesEcb = new BlockCipherAlgorithm ( AlgorithmType.Aes );
			dataAesEcb.Mode = CipherMode.ECB;
			dataAesEcb.Padding = PaddingMode.None;
			dataAesEcb.SetKey ( tweakKey );
			zeroTweakTransform = dataAesEcb.CreateEncryptor ();
		}

		/// <summary>
		/// Encrypts arbitrary length of buffer.
		/// </summary>
		/// <param name="tweak">Tweak for encrypting current data</param>
		/// <param name="plaintext">Pain text to encrypt</param>
		/// <param name="offset">Offset in plaintext buffer</param>
		/// <param name="length">Length of plaintext to encrypt</param>
		/// <param name="ciphertext">Buffer to store encrypted plaintext</param>
		/// <param name="position">Offset in buffer to store encrypted plaintext</param>
		internal void Encrypt ( byte[] tweak, byte[] plaintext, int offset, int length, byte[] ciphertext, int position ) {
			// Preconditions: the tweak must be exactly 16 bytes, and at least one full block is
			// required.
			if ( tweak.Length != AesBlockSizeInBytes )
				throw new InvalidOperationException ();
			else if ( length < AesBlockSizeInBytes )
				throw new InvalidOperationException (); // Unable to encrypt a partial block.

			byte[] nextTweakBuffer = new byte[AesBlockSizeInBytes];
			zeroTweakTransform.TransformBlock ( tweak, 0, AesBlockSizeInBytes, nextTweakBuffer, 0 );

			var encryptor = GetEncryptor ();
			bool hasLeftOvers = false;
			// Holds back one full block for the stealing step. Example: length 40 gives remainder
			// 8, so the loop handles 24 bytes, which is one block, and the last 24 bytes are left
			// over.
			if ( length % AesBlockSizeInBytes != 0 ) {
				hasLeftOvers = true;
				length -= AesBlockSizeInBytes;
			}

			while ( length >= AesBlockSizeInBytes ) {
				// Stages tweaks for as many whole blocks as fit, up to 4096 bytes, and advances
				// nextTweakBuffer past them.
				int blockSize = GetBlockSize ( nextTweakBuffer, length );
				XorBuffer ( buffer, plaintext, offset, blockSize, ciphertext, position );

				encryptor.TransformBlock ( ciphertext, position, blockSize, ciphertext, position );
				XorBuffer ( buffer, ciphertext, position, blockSize, ciphertext, position );

				offset += blockSize;
				position += blockSize;
				length -= blockSize;
			}

			// Length becomes 16 plus the partial size. The staged call puts the current tweak in
			// buffer and advances nextTweakBuffer, so the two passes below use successive tweaks.
			if ( hasLeftOvers ) {
				length += AesBlockSizeInBytes;
				GetBlockSize ( nextTweakBuffer, AesBlockSizeInBytes );
				XorBuffer ( nextTweakBuffer, plaintext, offset, AesBlockSizeInBytes, ciphertext, position );
				encryptor.TransformBlock ( ciphertext, position, AesBlockSizeInBytes, ciphertext, position );
				XorBuffer ( nextTweakBuffer, ciphertext, position, AesBlockSizeInBytes, ciphertext, position );

				// Moves the head of the just-encrypted block to the tail as the short final
				// output, then overwrites that head with the remaining plaintext; the rest of the
				// block is kept as borrowed bytes.
				Array.Copy ( ciphertext, position, ciphertext, position + AesBlockSizeInBytes, length - AesBlockSizeInBytes );
				Array.Copy ( plaintext, offset + AesBlockSizeInBytes, ciphertext, position, length - AesBlockSizeInBytes );

				XorBuffer ( buffer, ciphertext, position, AesBlockSizeInBytes, ciphertext, position );
				encryptor.TransformBlock ( ciphertext, position, AesBlockSizeInBytes, ciphertext, position );
				XorBuffer ( buffer, ciphertext, position, AesBlockSizeInBytes, ciphertext, position );
			}
		}

		/// <summary>
		/// Expands a 64-bit tweak into the 16-byte form.
		/// </summary>
		public void Encrypt ( long tweak64, byte[] plaintext, int offset, int length, byte[] ciphertext, int position ) {
			Encrypt ( GetTweakBytes ( tweak64 ), plaintext, offset, length, ciphertext, position );
		}

		/// <summary>
		/// Decrypts arbitrary length of buffer.
		/// </summary>
		/// <param name="tweak">Tweak for encrypting current data</param>
		/// <param name="ciphertext">Ciphered text to decrypt</param>
		/// <param name="offset">Offset in plaintext buffer</param>
		/// <param name="length">Length of ciphertext to decrypt</param>
		/// <param name="plaintext">Buffer to store decrypted ciphertext</param>
		/// <param name="position">Offset in buffer to store decrypted ciphertext</param>
		internal void Decrypt ( byte[] tweak, byte[] ciphertext, int offset, int length, byte[] plaintext, int position ) {
			if ( tweak.Length != AesBlockSizeInBytes ) {
				throw new InvalidOperationException ();
			} else if ( length < AesBlockSizeInBytes ) {
				throw new InvalidOperationException ();
			}

			byte[] nextTweakBuffer = new byte[AesBlockSizeInBytes];
			zeroTweakTransform.TransformBlock ( tweak, 0, AesBlockSizeInBytes, nextTweakBuffer, 0 );

			var decryptor = GetDecryptor ();
			// All whole blocks are processed here, including the one that Encrypt finished last.
			// For 40 bytes that means two blocks, with tweaks lining up with Encrypt's order.
			while ( length >= AesBlockSizeInBytes ) {
				int blockSize = GetBlockSize ( nextTweakBuffer, length );
				XorBuffer ( buffer, ciphertext, offset, blockSize, plaintext, position );
				decryptor.TransformBlock ( plaintext, position, blockSize, plaintext, position );
				XorBuffer ( buffer, plaintext, position, blockSize, plaintext, position );

				offset += blockSize;
				position += blockSize;
				length -= blockSize;
			}

			// Rebuilds the block that was encrypted with the advanced tweak: the head of the last
			// output block moves to the tail, and the short ciphertext tail refills the head
			// before that block is decrypted.
			if ( length > 0 ) {
				Array.Copy ( plaintext, position - AesBlockSizeInBytes, plaintext, position, length ); // Partial copy
				position -= AesBlockSizeInBytes;
				Array.Copy ( ciphertext, offset, plaintext, position, length );

				XorBuffer ( nextTweakBuffer, plaintext, position, AesBlockSizeInBytes, plaintext, position );
				decryptor.TransformBlock ( plaintext, position, AesBlockSizeInBytes, plaintext, position );
				XorBuffer ( nextTweakBuffer, plaintext, position, AesBlockSizeInBytes, plaintext, position );
			}
		}

		public void Decrypt ( long tweak64, byte[] ciphertext, int offset, int length, byte[] plaintext, int position ) {
			Decrypt ( GetTweakBytes ( tweak64 ), ciphertext, offset, length, plaintext, position );
		}

		public void Dispose () {
			if ( encryptor != null )
				encryptor.Dispose ();
			if ( encryptorEcb != null )
				encryptorEcb.Dispose ();
			if ( aesEcb != null )
				aesEcb.Dispose ();
			if ( zeroTweakTransform != null )
				zeroTweakTransform.Dispose ();
			if ( dataAesEcb != null )
				dataAesEcb.Dispose ();
		}

		/// <summary>
		/// Created once on first use and reused for later calls.
		/// </summary>
		private ICryptoTransform GetEncryptor () {
			if ( encryptor == null )
				encryptor = aesEcb.CreateDecryptor ();
			return encryptor;
		}

		/// <summary>
		/// Created once on first use and reused for later calls.
		/// </summary>
		private ICryptoTransform GetDecryptor () {
			if ( encryptorEcb == null )
				encryptorEcb = aesEcb.CreateEncryptor ();
			return encryptorEcb;
		}

		/// <summary>
		/// Calculates number of bytes needed to process current buffer.
		/// </summary>
		/// <param name="tweakBuffer">Storage for tweak</param>
		/// <param name="length">Length of buffer</param>
		/// <returns>Number of bytes needed</returns>
		private int GetBlockSize ( byte[] tweakBuffer, int length ) {
			// Example: length 5000 is capped at 4096, giving 256 blocks, so 256 tweaks are staged,
			// the tweak is doubled 256 times, and 4096 is returned; length 40 gives 2 blocks and
			// returns 32.
			int num = 0;

			// Determine the maximum number of bytes we can work with at one time
			length = Math.Min ( length, BufferSizeInBytes );
			length = (length / AesBlockSizeInBytes);
			for ( int i = 0; i < length; i++ ) {
				Array.Copy ( tweakBuffer, 0, buffer, num, AesBlockSizeInBytes );
				AddBit ( tweakBuffer );
				num += 16;
			}

			return num;
		}

		/// <summary>
		/// Add bit to current tweak buffer.
		/// </summary>
		/// <param name="tweak">Storage for tweak</param>
		private static void AddBit ( byte[] tweak ) {
			// Shifts the 128-bit value left by one with byte 0 as the least significant byte,
			// carrying bit 7 of each byte into the next. Example: only byte 15 = 0x80 becomes all
			// zeros, and then byte 0 = 0x87.
			int bit1 = 0;
			int bit2 = 0;
			for ( int i = 0; i < AesBlockSizeInBytes; i++ ) {
				bit2 = (tweak[i] >> 7) & 0x01;
				tweak[i] = (byte)(((tweak[i] << 1) + bit1) & 0xFF);
				bit1 = bit2;
			}

			if ( bit2 != 0 ) {
				int index = 0;
				tweak[index] ^= GfPolynomial;
			}
		}

		/// <summary>
		/// Bytes are stored low byte first; bytes 8 to 15 are always zero. Example: 1 gives 01
		/// followed by fifteen 00 bytes.
		/// </summary>
		private static byte[] GetTweakBytes ( long tweak64 ) {
			ulong lTweak = (ulong)tweak64;
			byte[] tweak = new byte[AesBlockSizeInBytes];
			for ( int i = 0; i < tweak.Length; i++ ) {
				tweak[i] = (byte)(lTweak & 0xFF);
				lTweak >>= 8;
			}

			return tweak;
		}

		/// <summary>
		/// Exclusive or buffer operation with a buffer-length limit.
		/// </summary>
		/// <param name="buffer">Base buffer</param>
		/// <param name="data">Data to combine with the base buffer</param>
		/// <param name="offset">Starting offset of <paramref name="data"/> buffer</param>
		/// <param name="length">Exclusive or bytes</param>
		/// <param name="output">Output</param>
		/// <param name="position">Output offset</param>
		private static void XorBuffer ( byte[] buffer, byte[] data, int offset, int length, byte[] output, int position ) {
			// buffer is indexed from 0 while data and output use their offsets; output may be the
			// same range as data because each byte is read before it is written.
			for ( int i = 0; i < length; i++ ) {
				output[position + i] = (byte)(data[offset + i] ^ buffer[i]);
			}
		}
	}
}
