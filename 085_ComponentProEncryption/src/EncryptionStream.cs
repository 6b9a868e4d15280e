/*
 * Presents a plaintext, randomly addressable view over a base stream that holds a random salt, an
 * optional RSA-encrypted random key, a 16-byte encrypted header and fixed-size encrypted data
 * blocks. Initialize reads an existing header or writes a new one, and the cipher keys are derived
 * from the salt plus either the password or that random key. Only one plaintext block is held at a
 * time, in blockBuffer. SetPosition swaps blocks: it first commits the changed block through
 * CommitBufferIfChanged, then decrypts the next one with LoadBufferAtPosition. Each block is
 * processed with its own index as the cipher vector and the header with -1, so any block can be
 * rewritten on its own.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Stream for encrypting and decrypting data.
	/// </summary>
	internal partial class EncryptionStream : Stream
	{
		/// <summary>
		/// 64 KiB, which passes ValidateBlockSize: it is a multiple of 16 and no more than 1 MiB.
		/// </summary>
		public const int DefaultBlockSize = 65536;
		/// <summary>
		/// Also serves as the header size and the cipher granularity. The header holds exactly 4 +
		/// 8 + 4 = 16 bytes, and every encrypted run is padded to a multiple of this value.
		/// </summary>
		private const int InitVectorSize = 16;
		/// <summary>
		/// ReadHeader compares the decrypted header against this value, so a match confirms both
		/// the key size and the password.
		/// </summary>
		private const int HeaderSignature = 827544664;
		/// <summary>
		/// ReadHeader uses this as the base-stream position right after the salt that Initialize
		/// has already read.
		/// </summary>
		private const int HeaderBaseOffset = 48;

		/// <summary>
		/// The block-size message is formatted with InitVectorSize; the other messages are used as
		/// they stand.
		/// </summary>
		internal const string BlockSizeMultipleOf = "The block size must be a multiple of {0}.";
		internal const string InvalidKeySize = "The key size must be 128, 192, or 256.";
		internal const string InvalidKeyOrCorruptStream = "Invalid key or corrupt stream.";
		internal const string PrivateKeyRequired = "Private key is needed to decrypt a stream.";
		internal const string UnableToEncryptPassword = "Unable to encrypt password.";
		internal const string OnlyRsaKeysAreSupported = "Only RSA keys are supported.";
		internal const string UnsupportedFormatVersion = "Unsupported file format version.";
		internal const string PositionNegative = "Position cannot be negative.";
		internal const string InvalidOffsetOrCount = "The sum of the offset and count argument is greater than the buffer length.";
		internal const string OffsetAndCountNegative = "The offset and count cannot be negative.";
		internal const string LengthNegative = "Length cannot be negative.";
		internal const string InvalidSeekOrigin = "Invalid origin.";
		internal const string BaseStreamNotReadable = "Invalid base stream specified. The underlying stream must be readable.";
		internal const string BaseStreamEmptyNotWriteable = "Invalid base stream specified. The stream is empty and is not writeable or seekable.";
		internal const string BaseStreamNonEmptyNotReadable = "Invalid base stream specified. The stream is non-empty and not readable.";
		internal const string WriteNotSupportedWithoutSeek = "Cannot write to the stream. The underlying stream is not seekable.";
		internal const string StreamQualityNotWrite = "Cannot write to the stream. The underlying stream is not writeable.";
		internal const string StreamQualityNotSeek = "Cannot set position or seek. The underlying stream is not seekable.";
		internal const string HeaderIsCorrupt = "The header is corrupt.";
		internal const string InvalidPasswordOrCorruptStream = "Invalid password or corrupt stream.";

		private Stream BaseStream;
		/// <summary>
		/// Base-stream position of the encrypted header. It grows by the lengths of the salt and of
		/// any RSA-encrypted key as they are written or read.
		/// </summary>
		private int headerOffset;

		private byte[] saltKey;
		private byte[] derivedInitVector;
		private byte[] encryptedHeader;
		private byte[] header;

		private byte[] blockBuffer;
		private bool bufferContentsChanged;
		/// <summary>
		/// Index of the block currently in blockBuffer, not a byte offset; the block's first
		/// plaintext byte is blockOffset * blockSize.
		/// </summary>
		private long blockOffset;
		/// <summary>
		/// Set when the buffered block is the final one, so committing it also rewrites the length
		/// stored in the header.
		/// </summary>
		private bool isLastBlock;
		private int blockSize;

		/// <summary>
		/// bufferPosition is position's offset inside the buffered block; bufferCount is how many
		/// plaintext bytes of that block are valid.
		/// </summary>
		private int bufferPosition, bufferCount;
		/// <summary>
		/// Where the buffered block's ciphertext starts in the base stream: dataOffset +
		/// blockOffset * blockSize.
		/// </summary>
		private long bufferLocationInBase;

		/// <summary>
		/// Base-stream position of block 0, directly after the encrypted header.
		/// </summary>
		private int dataOffset;

		private bool disposed;
		/// <summary>
		/// Holds the buffered block's ciphertext while it is loaded and committed.
		/// </summary>
		private byte[] tempBlockBuffer;

		/// <summary>
		/// -1 means the length is unknown; Read then stops only when a block comes up short.
		/// </summary>
		private long dataLength = -1;
		private long position;
		/// <summary>
		/// Last length value stored in the header, which lets WriteBufferDataLength skip rewriting
		/// the same value.
		/// </summary>
		private long writtenDataLength;

		private RandomNumberGenerator rng;
		private AesXts carrierCipher;

		private byte[] salt;
		private EndianBitConverter converter;
		private byte[] blockInitVector;

		/// <summary>
		/// Password overloads pass a null key and key overloads pass a null password. String
		/// passwords go through StringHelper first, and the int overloads wrap the block size in an
		/// EncryptionFormat.
		/// </summary>
		public EncryptionStream(Stream baseStream, string password)
			: this(baseStream, StringHelper.GetBytesFromString(password), null, null)
		{
		}

		public EncryptionStream(Stream baseStream, byte[] password)
			: this(baseStream, password, null, null)
		{
		}

		public EncryptionStream(Stream baseStream, string password, EncryptionFormat format)
			: this(baseStream, StringHelper.GetBytesFromString(password), format, null)
		{
		}

		public EncryptionStream(Stream baseStream, byte[] password, EncryptionFormat format)
			: this(baseStream, password, format, null)
		{
		}

		public EncryptionStream(Stream baseStream, RsaParameters keyParams, EncryptionFormat format)
			: this(baseStream, null, format, CreateRSA(keyParams))
		{
		}

		public EncryptionStream(Stream baseStream, RSACryptoServiceProvider key, EncryptionFormat format)
			: this(baseStream, null, format, CreateRSA(key))
		{
		}

		public EncryptionStream(Stream baseStream, AsymmetricKey key, EncryptionFormat format)
			: this(baseStream, null, format, GetRsaKey(key))
		{
		}

		public EncryptionStream(Stream baseStream, string password, int blockSize)
			: this(baseStream, StringHelper.GetBytesFromString(password), new EncryptionFormat(blockSize), null)
		{
		}

		public EncryptionStream(Stream baseStream, byte[] password, int blockSize)
			: this(baseStream, password, new EncryptionFormat(blockSize), null)
		{
		}

		public EncryptionStream(Stream baseStream, RsaParameters keyParams, int blockSize)
			: this(baseStream, null, new EncryptionFormat(blockSize), CreateRSA(keyParams))
		{
		}

		public EncryptionStream(Stream baseStream, RSACryptoServiceProvider key, int blockSize)
			: this(baseStream, null, new EncryptionFormat(blockSize), CreateRSA(key))
		{
		}

		public EncryptionStream(Stream baseStream, AsymmetricKey key, int blockSize)
			: this(baseStream, null, new EncryptionFormat(blockSize), GetRsaKey(key))
		{
		}

		private void ThrowIfDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(typeof(EncryptionStream).ToString());
		}

		private static AsymmetricKey GetRsaKey(AsymmetricKey key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			if (key.Algorithm != AsymmetricKeyAlgorithm.Rsa)
				throw new InvalidOperationException(OnlyRsaKeysAreSupported);

			return key;
		}

		private byte[] GetEncryptedSaltKey(AsymmetricKey key)
		{
			// The ciphertext is as long as the modulus, so a 2048-bit key reads 256 bytes.
			int saltLength = key.KeySize / 8;
			byte[] encryptedSaltKey = new byte[saltLength];

			if (BaseStream.Read(encryptedSaltKey, 0, encryptedSaltKey.Length) != encryptedSaltKey.Length)
				throw new InvalidOperationException(InvalidKeyOrCorruptStream);

			// Moves past the encrypted key so that the header is read from the next position.
			headerOffset += encryptedSaltKey.Length;

			try
			{
				return key.Decrypt(encryptedSaltKey);
			}
			catch (CryptographicException e)
			{
				throw new CryptographicException(InvalidKeyOrCorruptStream, e);
			}
		}

		private byte[] GetEncryptedSaltKeyAndWriteHeader(AsymmetricKey key)
		{
			// Keeps the random key 11 bytes below the modulus length, capped at 128 bytes. A
			// 2048-bit key gives min(128, 245) = 128 bytes; a 1024-bit key gives 117 bytes.
			int keyLength = Math.Min(128, key.KeySize / 8 - 11);
			byte[] saltKey = new byte[keyLength];

			rng.GetBytes(saltKey);
			byte[] encryptedSaltKey = key.Encrypt(saltKey);
			// The check rejects any ciphertext that is not exactly one modulus long, because the
			// reader reads exactly KeySize/8 bytes back.
			if (encryptedSaltKey.Length * 8 != key.KeySize)
				throw new InvalidOperationException(UnableToEncryptPassword);

			BaseStream.Write(encryptedSaltKey, 0, encryptedSaltKey.Length);

			headerOffset += encryptedSaltKey.Length;

			return saltKey;
		}

		private void ReadHeader(byte[] passwordKey, AsymmetricKey cKey)
		{
			headerOffset = HeaderBaseOffset;

			if (passwordKey == null)
				passwordKey = GetEncryptedSaltKey(cKey);

			header = new byte[InitVectorSize];
			encryptedHeader = new byte[InitVectorSize];
			if (BaseStream.Read(encryptedHeader, 0, encryptedHeader.Length) != encryptedHeader.Length)
				throw new InvalidOperationException(HeaderIsCorrupt);

			bool valid = false;
			// The header does not record the key size, so the code tries 128, 192 and 256. The
			// signature check then picks both the size and the correct password, and the loop
			// breaks with the matching carrierCipher left in place.
			for (int size = 128; size <= 256; size += 64)
			{
				InitCarrier(passwordKey, size);
				carrierCipher.Decrypt(-1L, encryptedHeader, 0, InitVectorSize, header, 0);

				MemoryStream headerBinaryReader = new MemoryStream(header);
				int signature = converter.ReadInt32(headerBinaryReader);
				if (signature == HeaderSignature)
				{
					dataLength = converter.ReadLong64(headerBinaryReader);
					blockSize = converter.ReadInt32(headerBinaryReader);
					valid = true;
					break;
				}
			}

			if (!valid)
				throw new CryptographicException(InvalidPasswordOrCorruptStream);

			// Passing a null argument makes a bad stored size throw InvalidOperationException
			// instead of ArgumentException.
			ValidateBlockSize(blockSize, null);

			dataOffset = headerOffset + InitVectorSize;
			if (BaseStream.CanSeek)
			{
				// The header stores -1 when the length is an exact multiple of the block size, so
				// the length is rebuilt from the base stream. For example, 131072 bytes after
				// dataOffset with 65536-byte blocks gives r = 0, no padding, and dataLength
				// 131072.
				if (dataLength < 0)
				{
					dataLength = BaseStream.Length - dataOffset;
					long r = dataLength % blockSize;
					int v = GetEnoughDataSize((int) r);
					dataLength -= v;
				}
				long pos = BaseStream.Seek(dataOffset, SeekOrigin.Begin);
				if (pos != dataOffset)
					throw new InvalidOperationException(HeaderIsCorrupt);
			}
			else
			{
				int n = dataOffset - headerOffset - InitVectorSize;
				if (n > 0)
				{
					byte[] headers = new byte[Math.Min(n, 4096)];

					while (n > 0)
					{
						int len = BaseStream.Read(headers, 0, Math.Min(n, 4096));
						if (len == 0)
							throw new InvalidOperationException(HeaderIsCorrupt);
						n -= len;
					}
				}
			}
		}

		private void WriteHeader(byte[] passwordKey, int keySize, AsymmetricKey cKey)
		{
			// The salt must be written first, because both key derivation and headerOffset depend
			// on it.
			RngHelper();

			if (passwordKey == null)
				passwordKey = GetEncryptedSaltKeyAndWriteHeader(cKey);

			InitCarrier(passwordKey, keySize);

			MemoryStream ms = new MemoryStream(InitVectorSize);
			converter.Write(ms, HeaderSignature);
			// A -1 placeholder; WriteBufferDataLength later overwrites bytes 4–11 with the real
			// length.
			converter.Write(ms, -1L);
			converter.Write(ms, blockSize);
			dataOffset = headerOffset + InitVectorSize;
			header = ms.ToArray();
			encryptedHeader = new byte[InitVectorSize];
			carrierCipher.Encrypt(-1L, header, 0, InitVectorSize, encryptedHeader,
				0);

			BaseStream.Write(encryptedHeader, 0, encryptedHeader.Length);
			// A new stream starts empty, with a known length.
			dataLength = 0;
		}

		private void Initialize(byte[] passwordKey, int keySize, AsymmetricKey cKey)
		{
			int read;
			// A base stream that cannot be read is accepted only when it is empty and can be
			// written.
			if (BaseStream.CanRead)
			{
				read = BaseStream.Read(salt, 0, salt.Length);
			}
			else
			{
				if (BaseStream.Length != 0)
					throw new NotSupportedException(BaseStreamNonEmptyNotReadable);
				read = 0;
			}

			// Reading no salt bytes means a new stream. That needs writing and seeking, because
			// the header and blocks are later rewritten in place.
			if (read == 0)
			{
				if (BaseStream.CanWrite && BaseStream.CanSeek)
				{
					WriteHeader(passwordKey, keySize, cKey);
					return;
				}
				throw new ArgumentException(BaseStreamEmptyNotWriteable);
			}

			// A partial salt cannot be recovered, so the stream is treated as corrupt.
			if (read != salt.Length)
				throw new InvalidOperationException(HeaderIsCorrupt);

			// This check runs only for existing streams: a public-only key can create a stream but
			// cannot decrypt the random key of an existing one.
			if (cKey != null && cKey.PublicOnly)
				throw new InvalidOperationException(PrivateKeyRequired);

			ReadHeader(passwordKey, cKey);
		}

		private void RngHelper()
		{
			rng.GetBytes(salt);
			BaseStream.Write(salt, 0, salt.Length);
			headerOffset += salt.Length;
		}

		private void ValidateDataLength()
		{
			if (!CanSeek)
				throw new NotSupportedException(StreamQualityNotSeek);
		}

		private void ValidateBlockSize()
		{
			if (!CanWrite)
				throw new NotSupportedException(StreamQualityNotWrite);
			if (!CanSeek)
				throw new NotSupportedException(WriteNotSupportedWithoutSeek);
		}

		internal static void ValidateBlockSize(int value, string argument)
		{
			// Accepts positive multiples of 16 up to 1 MiB (1048576).
			if ((value > 0) && ((value % InitVectorSize) == 0) && (value <= 1024 * 1024))
				return;

			// argument may be null
			string s = string.Format(BlockSizeMultipleOf, InitVectorSize);
			// Caller-supplied sizes throw ArgumentException, while sizes read from a header throw
			// InvalidOperationException.
			if (argument != null)
				throw new ArgumentException(s, argument);
			else
				throw new InvalidOperationException(s);
		}

		private void SetPosition(long value)
		{
			if (value < 0)
				throw new InvalidOperationException(PositionNegative);

			position = value;
			// For example, with 65536-byte blocks, position 70000 gives block 1 and bufferPosition
			// 4464.
			bufferPosition = (int) (position % blockSize);
			long number = position / blockSize;

			// Moving within the same block needs no I/O.
			if (number == blockOffset)
				return;

			// The changed block must be committed first, because loading the next one overwrites
			// blockBuffer.
			CommitBufferIfChanged(false);
			LoadBufferAtPosition(number);
		}

		private static AsymmetricKey CreateRSA(RSACryptoServiceProvider key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			AsymmetricKey rsaKey = new AsymmetricKey();
			rsaKey.ImportKey(key);
			return GetRsaKey(rsaKey);
		}

		private static AsymmetricKey CreateRSA(RsaParameters keyParams)
		{
			if (keyParams == null)
				throw new ArgumentNullException("key");
			AsymmetricKey rsaKey = new AsymmetricKey();
			rsaKey.ImportKey(keyParams);
			return GetRsaKey(rsaKey);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				// Flushing before disposing the base stream writes the pending block and the exact
				// length into the header.
				Flush();
				if (BaseStream != null)
					BaseStream.Dispose();
			}

			disposed = true;
		}

		public override void Flush()
		{
			ThrowIfDisposed();
			if (!CanWrite)
				return;

			// Passing true forces the exact length into the header even when it is a multiple of
			// the block size.
			CommitBufferIfChanged(true);
			BaseStream.Flush();
		}

		private int GetEnoughDataSize(int size)
		{
			if (size < 0)
				throw new InvalidOperationException("Invalid block size.");

			// Returns the padding needed to reach a multiple of 16; for example, 20 gives 12 and
			// 32 gives 0.
			int r = size % InitVectorSize;
			if (r == 0)
				return 0;
			else
				return InitVectorSize - r;
		}

		private void InitCarrier(byte[] key, int keySize)
		{
			// Key derivation uses only the first 40 bytes of the salt, with 1000 iterations.
			byte[] savedSalt = new byte[40];

			Array.Copy(salt, 0, savedSalt, 0, 40);

			ComponentPro.Security.Cryptography.Rfc2898DeriveBytes rfc =
				new ComponentPro.Security.Cryptography.Rfc2898DeriveBytes(key, savedSalt, 1000);
			// Two consecutive outputs of one derivation supply the two cipher keys; keySize 256
			// gives two 32-byte keys.
			saltKey = rfc.GetBytes(keySize / 8);
			derivedInitVector = rfc.GetBytes(keySize / 8);

			carrierCipher = new AesXts(saltKey, derivedInitVector);
		}

		private void LoadBufferAtPosition(long number)
		{
			long pos = number * blockSize;
			blockOffset = number;
			bufferLocationInBase = dataOffset + pos;
			bufferCount = blockSize;
			isLastBlock = false;

			if (dataLength >= 0)
			{
				long partialLength = dataLength - pos;
				if (partialLength < blockSize)
				{
					// Max(0) turns a block wholly past the end, which gives a negative remainder,
					// into an empty last block.
					bufferCount = Math.Max(0, (int) (partialLength));
					isLastBlock = true;
				}
			}

			// An empty block needs no read or decryption, so blockBuffer keeps its old bytes.
			if (bufferCount == 0)
				return;

			if (CanSeek)
				BaseStream.Seek(bufferLocationInBase, SeekOrigin.Begin);

			// The read covers the padded ciphertext; for example, a 20-byte tail reads 32 bytes.
			int k = GetEnoughDataSize(bufferCount);
			int normal = bufferCount + k;
			int read = normal;
			int off = 0;
			// The loop is needed because Read may return fewer bytes than asked for.
			while (read > 0)
			{
				int rLength = BaseStream.Read(tempBlockBuffer, off, read);
				if (rLength == 0)
					break;
				off += rLength;
				read -= rLength;
			}

			// On a short read, the missing padded amount is removed. For example, getting 12 of 32
			// bytes leaves read = 20, pad(20) = 12, so normal = 0 and nothing is decrypted. normal
			// stays a multiple of 16 in every case.
			if (read > 0)
			{
				normal -= read + GetEnoughDataSize(read);
				bufferCount = Math.Min(bufferCount, normal);
				if (dataLength >= 0)
					dataLength = pos + bufferCount;
				if (bufferCount == 0)
				{
					isLastBlock = true;
					return; // don't decode
				}
			}

			FillBufferBlockInitVector(blockOffset, blockInitVector);
			carrierCipher.Decrypt(blockInitVector, tempBlockBuffer, 0, normal, blockBuffer, 0);
		}

		private void FillBufferBlockInitVector(long blockOffset, byte[] baseInitVector)
		{
			// Writes the block index in little-endian order across the vector. Block 1 gives 01
			// followed by zeros, because a non-negative index shifts down to zero in the upper
			// bytes.
			for (int i = 0; i < baseInitVector.Length; i++)
			{
				baseInitVector[i] = (byte) blockOffset;
				blockOffset >>= 8; // little-endian
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if ((offset + count) > buffer.Length)
				throw new ArgumentException(InvalidOffsetOrCount);
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", OffsetAndCountNegative);
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", OffsetAndCountNegative);

			ThrowIfDisposed();

			int readBytes = 0;

			// Stops when the request is filled or the known length is reached. The next check also
			// stops at the end of a short final block.
			while (count > 0 && (dataLength < 0 || position < dataLength))
			{
				int readBufferCount = Math.Min(count, bufferCount - bufferPosition);
				if (readBufferCount <= 0)
					break;

				Array.Copy(blockBuffer, bufferPosition, buffer, offset, readBufferCount);

				readBytes += readBufferCount;
				count -= readBufferCount;
				offset += readBufferCount;

				// When the copy reaches the block's end, SetPosition loads the next block for the
				// following pass.
				SetPosition(position + readBufferCount);
			}

			return readBytes;
		}

		private void CommitBufferIfChanged(bool writeDataLength)
		{
			// The flag is cleared before the I/O, so a nested commit does not write the same block
			// twice.
			if (!bufferContentsChanged)
				return;
			bufferContentsChanged = false;
			if (bufferCount > 0)
			{
				// Zero-pads to a multiple of 16. A 20-byte block is padded with 12 zeros and
				// written as 32 bytes.
				int expansionByteCount = GetEnoughDataSize(bufferCount);
				if (expansionByteCount > 0)
				{
					Array.Clear(blockBuffer, bufferCount, expansionByteCount);
				}
				int tempBufferCount = bufferCount + expansionByteCount;

				FillBufferBlockInitVector(blockOffset, blockInitVector);
				// Uses the same block-index vector as LoadBufferAtPosition, so the block decrypts
				// back to the same plaintext.
				carrierCipher.Encrypt(blockInitVector, blockBuffer, 0, tempBufferCount, tempBlockBuffer, 0);
				BaseStream.Seek(bufferLocationInBase, SeekOrigin.Begin);
				BaseStream.Write(tempBlockBuffer, 0, tempBufferCount);
			}
			// The stored length is refreshed only through the final block.
			if (isLastBlock)
				WriteBufferDataLength(writeDataLength);
		}

		public override long Seek(long seek, SeekOrigin origin)
		{
			ThrowIfDisposed();
			ValidateDataLength();

			long destPos;

			switch (origin)
			{
				case SeekOrigin.Begin:

					destPos = seek;
					break;

				case SeekOrigin.Current:

					destPos = position + seek;
					break;

				case SeekOrigin.End:

					// End is measured from dataLength, the plaintext length, not the base-stream
					// length.
					destPos = dataLength + seek;
					break;

				default:
					throw new ArgumentOutOfRangeException("origin", InvalidSeekOrigin);
			}

			// A negative target throws InvalidOperationException from SetPosition.
			SetPosition(destPos);
			return destPos;
		}

		public override void SetLength(long value)
		{
			ThrowIfDisposed();
			ValidateBlockSize();

			if (value < 0)
				throw new ArgumentOutOfRangeException("value", LengthNegative);

			if (value == dataLength)
				return;

			long oldPosition = position;
			if (value > dataLength)
			{
				// Growing the stream writes zeros from the current end, so the new range is
				// encrypted like any other data.
				SetPosition(Length);
				long remaining = value - dataLength;
				byte[] zeros = new byte[blockSize];
				while (remaining > 0)
				{
					// Each chunk stops at a block boundary, matching how Write fills one block at
					// a time.
					int writeCount = (int) Math.Min(remaining, blockSize - bufferPosition);
					Write(zeros, 0, writeCount);
					remaining -= writeCount;
				}
			}
			else
			{
				SetPosition(value);
				dataLength = value;
				isLastBlock = true;
				// The block is marked as changed only if bytes are actually cut from it.
				bufferContentsChanged = bufferCount != bufferPosition;
				bufferCount = bufferPosition;
				CommitBufferIfChanged(true);
				// For example, truncating to 70000 with 65536-byte blocks ends the base stream at
				// dataOffset + 65536 + 4464 + 0.
				long baseLength = bufferLocationInBase + bufferCount + GetEnoughDataSize(bufferCount);
				BaseStream.SetLength(baseLength);
			}

			// Restores the earlier position, clamped to the new length.
			SetPosition(Math.Min(oldPosition, Length));
			Flush();
		}

		private void WriteBufferDataLength(bool calledForced)
		{
			if (dataLength < 0)
				return;
			long newBufferDataLength;
			// An unforced length that is a multiple of blockSize is stored as -1, which ReadHeader
			// rebuilds from the base length; a forced write always stores the exact value.
			if (!calledForced && (dataLength % blockSize) == 0)
				newBufferDataLength = -1;
			else
				newBufferDataLength = dataLength;

			if (newBufferDataLength == writtenDataLength)
				return;
			writtenDataLength = newBufferDataLength;
			// Writes the length in little-endian order into bytes 4–11, after the 4-byte
			// signature.
			header[4] = (byte) newBufferDataLength;
			header[5] = (byte) (newBufferDataLength >> 8);
			header[6] = (byte) (newBufferDataLength >> 16);
			header[7] = (byte) (newBufferDataLength >> 24);
			header[8] = (byte) (newBufferDataLength >> 32);
			header[9] = (byte) (newBufferDataLength >> 40);
			header[10] = (byte) (newBufferDataLength >> 48);
			header[11] = (byte) (newBufferDataLength >> 56);

			carrierCipher.Encrypt(-1L, header, 0, InitVectorSize,
				encryptedHeader, 0);

			// Saves and restores the base position, so the header rewrite does not move later
			// block I/O.
			long pos = BaseStream.Position;
			BaseStream.Seek(headerOffset, SeekOrigin.Begin);
			BaseStream.Write(encryptedHeader, 0, encryptedHeader.Length);

			BaseStream.Seek(pos, SeekOrigin.Begin);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if ((offset + count) > buffer.Length)
				throw new ArgumentException(InvalidOffsetOrCount);
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", OffsetAndCountNegative);
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", OffsetAndCountNegative);

			ThrowIfDisposed();
			ValidateBlockSize();

			while (count > 0)
			{
				// After a seek past the end, SetLength first fills the gap with zeros.
				if (dataLength >= 0 && position > dataLength)
					SetLength(position);

				// Each copy stops at the end of the current block.
				int writeBufferCount = Math.Min(count, blockSize - bufferPosition);

				Array.Copy(buffer, offset, blockBuffer, bufferPosition, writeBufferCount);

				// even if no changes, set mark
				bufferContentsChanged = true;
				count -= writeBufferCount;
				offset += writeBufferCount;
				if (dataLength >= 0)
					dataLength = Math.Max(dataLength, position + writeBufferCount);
				// bufferCount only grows here, so overwriting bytes in the middle keeps the
				// block's existing tail.
				bufferCount = Math.Max(bufferCount, bufferPosition + writeBufferCount);

				// Filling a block moves SetPosition into the next one, which commits this block.
				SetPosition(position + writeBufferCount);
			}
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { ThrowIfDisposed(); return BaseStream.CanSeek; }
		}

		public override bool CanWrite
		{
			// Writing also requires seeking, because each commit seeks back to the block and to
			// the header.
			get { ThrowIfDisposed(); return BaseStream.CanWrite && BaseStream.CanSeek; }
		}

		public override long Length
		{
			get
			{
				ThrowIfDisposed();
				ValidateDataLength();

				return dataLength;
			}
		}

		public override long Position
		{
			get { return position; }
			set
			{
				ThrowIfDisposed();
				ValidateDataLength();

				if (value < 0)
					throw new ArgumentOutOfRangeException("value", PositionNegative);

				SetPosition(value);
			}
		}

		public int BlockSize
		{
			get { return blockSize; }
		}
	}
}
