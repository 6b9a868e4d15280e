/*
 * Presents a base stream as a seekable plaintext stream whose bytes are stored encrypted in
 * fixed-size blocks. When the base stream is empty, it writes 48 random prefix bytes, then an
 * RSA-encrypted random password when a key is used, then a 16-byte encrypted header holding a
 * signature, the length and the block size. Otherwise it reads and checks that layout. Keys come
 * from PBKDF2 over the password, salted with the prefix. Each data block is encrypted with its
 * block index as tweak, and the header with -1. All reads and writes go through one cached
 * plaintext block: SetPosition flushes it and loads the next block when a boundary is crossed, and
 * flushing the last block rewrites the stored length.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal partial class EncryptedStream : Stream {
	public const int DefaultBlockSize = 65536;
	private const int CipherBlockSize = 16;
	/// <summary>
	/// Expected first field of the decrypted header. ReadHeader uses a match to tell which key size
	/// was used.
	/// </summary>
	private const int HeaderSignature = 827544664;
	private const int PrefixLength = 48;
	internal const string BlockSizeMessage = "The block size must be a multiple of {0}.";
	internal const string KeySizeMessage = "The key size must be 128, 192, or 256.";
	internal const string InvalidKeyMessage = "Invalid key or corrupt stream.";
	internal const string PrivateKeyRequiredMessage = "Private key is needed to decrypt a stream.";
	internal const string EncryptPasswordFailedMessage = "Unable to encrypt password.";
	internal const string RsaOnlyMessage = "Only RSA keys are supported.";
	internal const string UnsupportedVersionMessage = "Unsupported file format version.";
	internal const string NegativePositionMessage = "Position cannot be negative.";
	internal const string OffsetCountSumMessage = "The sum of the offset and count argument is greater than the buffer length.";
	internal const string NegativeOffsetCountMessage = "The offset and count cannot be negative.";
	internal const string NegativeLengthMessage = "Length cannot be negative.";
	internal const string InvalidOriginMessage = "Invalid origin.";
	internal const string BaseStreamNotReadableMessage = "Invalid base stream specified. The underlying stream must be readable.";
	internal const string EmptyBaseStreamMessage = "Invalid base stream specified. The stream is empty and is not writeable or seekable.";
	internal const string NonEmptyNotReadableMessage = "Invalid base stream specified. The stream is non-empty and not readable.";
	internal const string NotSeekableWriteMessage = "Cannot write to the stream. The underlying stream is not seekable.";
	internal const string NotWriteableMessage = "Cannot write to the stream. The underlying stream is not writeable.";
	internal const string NotSeekableMessage = "Cannot set position or seek. The underlying stream is not seekable.";
	internal const string CorruptHeaderMessage = "The header is corrupt.";
	internal const string InvalidPasswordMessage = "Invalid password or corrupt stream.";
	private Stream baseStream;
	/// <summary>
	/// Base-stream offset of the encrypted header. It is 48 after the prefix, plus the RSA
	/// ciphertext length when a key is used.
	/// </summary>
	private int headerOffset;
	private byte[] dataKey;
	private byte[] tweakKey;
	private byte[] encryptedHeader;
	private byte[] header;
	/// <summary>
	/// Decrypted bytes of the current block. Only the first blockLength bytes are content.
	/// </summary>
	private byte[] plainBlock;
	private bool blockDirty;
	private long blockIndex;
	private bool isLastBlock;
	private int blockPosition;
	/// <summary>
	/// Number of valid plaintext bytes in the current block, at most blockSize.
	/// </summary>
	private int blockLength;
	private long blockOffset;
	private int dataOffset;
	private bool disposed;
	private byte[] cipherBlock;
	/// <summary>
	/// Plaintext length, or -1 when the stored header held -1 and the base stream could not be
	/// measured.
	/// </summary>
	private long length;
	private int blockSize;
	private long position;
	/// <summary>
	/// Length value last written into the header, so an unchanged value is not rewritten.
	/// </summary>
	private long writtenLength;
	private RandomNumberGenerator random;
	private c_h cipher;
	/// <summary>
	/// 48 random bytes at the start of the base stream; the first 40 are the key-derivation salt.
	/// </summary>
	private byte[] prefix;
	private c_b binary;
	private byte[] tweak;
	public EncryptedStream (Stream stream, string password) : this (stream, c_e.c_c3ea32ad (password), (c_i)null, (c_ej)null)
	{
	}
	public EncryptedStream (Stream stream, byte[] password) : this (stream, password, (c_i)null, (c_ej)null)
	{
	}
	public EncryptedStream (Stream stream, string password, c_i settings) : this (stream, c_e.c_c3ea32ad (password), settings, (c_ej)null)
	{
	}
	public EncryptedStream (Stream stream, byte[] password, c_i settings) : this (stream, password, settings, (c_ej)null)
	{
	}
	/// <summary>
	/// Key overloads pass a null password, so Initialize wraps or unwraps a random password with
	/// the RSA key instead.
	/// </summary>
	public EncryptedStream (Stream stream, c_pb key, c_i settings) : this (stream, (byte[])null, settings, ImportKey (key))
	{
	}
	public EncryptedStream (Stream stream, c_oz key, c_i settings) : this (stream, (byte[])null, settings, ImportKey (key))
	{
	}
	public EncryptedStream (Stream stream, c_ej key, c_i settings) : this (stream, (byte[])null, settings, CheckRsaKey (key))
	{
	}
	public EncryptedStream (Stream stream, string password, int blockSize) : this (stream, c_e.c_c3ea32ad (password), new c_i (blockSize), (c_ej)null)
	{
	}
	public EncryptedStream (Stream stream, byte[] password, int blockSize) : this (stream, password, new c_i (blockSize), (c_ej)null)
	{
	}
	public EncryptedStream (Stream stream, c_pb key, int blockSize) : this (stream, (byte[])null, new c_i (blockSize), ImportKey (key))
	{
	}
	public EncryptedStream (Stream stream, c_oz key, int blockSize) : this (stream, (byte[])null, new c_i (blockSize), ImportKey (key))
	{
	}
	public EncryptedStream (Stream stream, c_ej key, int blockSize) : this (stream, (byte[])null, new c_i (blockSize), CheckRsaKey (key))
	{
	}
	private void CheckDisposed ()
	{
		if (disposed)
			throw new ObjectDisposedException (((object)typeof (EncryptedStream)).ToString ());
	}
	private static c_ej CheckRsaKey (c_ej key)
	{
		if (key == null)
			throw new ArgumentNullException ("key");
		if (key.Algorithm != c_ek.c_7ec5315b)
			throw new InvalidOperationException ("Only RSA keys are supported.");
		return key;
	}
	/// <summary>
	/// Reads exactly KeySize/8 bytes, so a 2048-bit key takes 256 bytes, and moves headerOffset
	/// past them so the header is read from the right place.
	/// </summary>
	private byte[] ReadEncryptedPassword (c_ej key)
	{
		byte[] password = new byte[key.KeySize / 8];
		if (baseStream.Read (password, 0, password.Length) != password.Length)
			throw new InvalidOperationException ("Invalid key or corrupt stream.");
		headerOffset += password.Length;
		try
		{
			return key.c_56855106 (password);
		}
		catch (CryptographicException ex)
		{
			// Rewrapped so a wrong key gives the same message as a wrong password.
			throw new CryptographicException ("Invalid key or corrupt stream.", (Exception)ex);
		}
	}
	private byte[] WriteEncryptedPassword (c_ej key)
	{
		// Password length is min(128, KeySize/8 - 11): for a 2048-bit key 256-11=245, giving 128;
		// for a 1024-bit key, 117.
		byte[] password = new byte[Math.Min (128, key.KeySize / 8 - 11)];
		random.GetBytes (password);
		byte[] encrypted = key.c_578c5127 (password);
		// The ciphertext must be exactly key-size long, because the reader reads exactly KeySize/8
		// bytes before the header.
		if (encrypted.Length * 8 != key.KeySize)
			throw new InvalidOperationException ("Unable to encrypt password.");
		baseStream.Write (encrypted, 0, encrypted.Length);
		headerOffset += encrypted.Length;
		return password;
	}
	private void ReadHeader (byte[] password, c_ej key)
	{
		// Initialize has already consumed the 48-byte prefix.
		headerOffset = 48;
		if (password == null)
			password = ReadEncryptedPassword (key);
		header = new byte[16];
		encryptedHeader = new byte[16];
		if (baseStream.Read (encryptedHeader, 0, encryptedHeader.Length) != encryptedHeader.Length)
			throw new InvalidOperationException ("The header is corrupt.");
		bool found = false;
		// The key size is not stored, so 128, 192 and 256 are tried in turn. The first derived key
		// whose decrypted header starts with the signature supplies the length and block size.
		for (int keySize = 128; keySize <= 256; keySize = keySize + 64)
		{
			DeriveKeys (password, keySize);
			cipher.c_76ecb865 (-1L, encryptedHeader, 0, 16, header, 0);
			MemoryStream headerStream = new MemoryStream (header);
			if (binary.c_809cce65 (headerStream) == 827544664)
			{
				length = binary.c_22cbce63 (headerStream);
				blockSize = binary.c_809cce65 (headerStream);
				found = true;
				break;
			}
		}
		if (!found)
			throw new CryptographicException ("Invalid password or corrupt stream.");
		// A block size read from the header fails with InvalidOperationException, because no
		// parameter name is given.
		ValidateBlockSize (blockSize, null);
		dataOffset = headerOffset + 16;
		if (baseStream.CanSeek)
		{
			// A stored -1 means the length is recomputed from the base stream. For example, a
			// 70010-byte data area with 65536-byte blocks leaves 4474, whose padding is 6, giving
			// length 70004.
			if (length < 0L)
			{
				length = baseStream.Length - dataOffset;
				long rest = length % blockSize;
				int padding = GetPadding ((int)rest);
				length = length - padding;
			}
			if (baseStream.Seek ((long)dataOffset, SeekOrigin.Begin) != dataOffset)
				throw new InvalidOperationException ("The header is corrupt.");
		}
		else
		{
			int skip = dataOffset - headerOffset - 16;
			if (skip > 0)
			{
				byte[] skipBuffer = new byte[Math.Min (skip, 4096)];
				while (skip > 0)
				{
					int read = baseStream.Read (skipBuffer, 0, Math.Min (skip, 4096));
					if (read == 0)
						throw new InvalidOperationException ("The header is corrupt.");
					skip = skip - read;
				}
			}
		}
	}
	/// <summary>
	/// Order matters: prefix, then the optional encrypted password, then the header. This way
	/// headerOffset and dataOffset include everything written before the data.
	/// </summary>
	private void WriteHeader (byte[] password, int keySize, c_ej key)
	{
		WritePrefix ();
		if (password == null)
			password = WriteEncryptedPassword (key);
		DeriveKeys (password, keySize);
		MemoryStream headerStream = new MemoryStream (16);
		binary.c_33181914 (headerStream, 827544664);
		// A new stream stores length -1 until a last-block flush rewrites the field through
		// UpdateHeaderLength.
		binary.c_331e1919 (headerStream, -1L);
		binary.c_33181914 (headerStream, blockSize);
		dataOffset = headerOffset + 16;
		header = headerStream.ToArray ();
		encryptedHeader = new byte[16];
		cipher.c_bd36552c (-1L, header, 0, 16, encryptedHeader, 0);
		baseStream.Write (encryptedHeader, 0, encryptedHeader.Length);
		length = 0L;
	}
	/// <summary>
	/// Opens or creates depending on whether the first read of the prefix returns zero bytes.
	/// </summary>
	private void Initialize (byte[] password, int keySize, c_ej key)
	{
		int read;
		// An unreadable base stream is accepted only when empty, and only creation is then
		// possible.
		if (baseStream.CanRead)
			read = baseStream.Read (prefix, 0, prefix.Length);
		else if (baseStream.Length == 0L)
			read = 0;
		else
			throw new NotSupportedException ("Invalid base stream specified. The stream is non-empty and not readable.");
		if (read == 0)
		{
			if (baseStream.CanWrite && baseStream.CanSeek)
				WriteHeader (password, keySize, key);
			else
				throw new ArgumentException ("Invalid base stream specified. The stream is empty and is not writeable or seekable.");
		}
		else if (read != prefix.Length)
			throw new InvalidOperationException ("The header is corrupt.");
		else
		{
			// A public-only key can create a stream but cannot open one, since unwrapping the
			// password needs the private key.
			if (key != null && key.PublicOnly)
				throw new InvalidOperationException ("Private key is needed to decrypt a stream.");
			ReadHeader (password, key);
		}
	}
	private void WritePrefix ()
	{
		random.GetBytes (prefix);
		baseStream.Write (prefix, 0, prefix.Length);
		headerOffset += prefix.Length;
	}
	private void CheckSeekable ()
	{
		if (!CanSeek)
			throw new NotSupportedException ("Cannot set position or seek. The underlying stream is not seekable.");
	}
	private void CheckWritable ()
	{
		if (!CanWrite)
			throw new NotSupportedException ("Cannot write to the stream. The underlying stream is not writeable.");
		if (!CanSeek)
			throw new NotSupportedException ("Cannot write to the stream. The underlying stream is not seekable.");
	}
	/// <summary>
	/// Accepts multiples of 16 from 16 to 1048576; 65536 passes and 1000 fails. A caller argument
	/// gets ArgumentException; a header value gets InvalidOperationException.
	/// </summary>
	internal static void ValidateBlockSize (int size, string paramName)
	{
		if (size <= 0 || size % 16 != 0 || size > 1048576)
		{
			string message = string.Format ("The block size must be a multiple of {0}.", 16);
			if (paramName != null)
				throw new ArgumentException (message, paramName);
			throw new InvalidOperationException (message);
		}
	}
	/// <summary>
	/// Splits the position into block index and offset. With 65536-byte blocks, position 70000
	/// gives index 1 and offset 4464. A new block is loaded only when the index changes.
	/// </summary>
	private void SetPosition (long value)
	{
		if (value < 0L)
			throw new InvalidOperationException ("Position cannot be negative.");
		position = value;
		blockPosition = (int)(position % blockSize);
		long index = position / blockSize;
		if (index == blockIndex)
			return;
		// plainBlock is reused, so pending changes must be encrypted and written before another
		// block overwrites it.
		FlushBlock (false);
		LoadBlock (index);
	}
	private static c_ej ImportKey (c_oz key)
	{
		if (key == null)
			throw new ArgumentNullException ("key");
		c_ej rsaKey = new c_ej ();
		rsaKey.c_a1ef5b98 (key);
		return CheckRsaKey (rsaKey);
	}
	private static c_ej ImportKey (c_pb key)
	{
		if (key == null)
			throw new ArgumentNullException ("key");
		c_ej rsaKey = new c_ej ();
		rsaKey.c_a1ef5b98 (key);
		return CheckRsaKey (rsaKey);
	}
	/// <summary>
	/// Flushes before disposing the base stream so the pending block and header length reach it.
	/// The base stream is disposed along with this one.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if (disposed)
			return;
		if (disposing)
		{
			Flush ();
			if (baseStream != null)
				baseStream.Dispose ();
		}
		disposed = true;
	}
	public override void Flush ()
	{
		CheckDisposed ();
		if (!CanWrite)
			return;
		// final=true stores the real length even when it is block-aligned.
		FlushBlock (true);
		baseStream.Flush ();
	}
	/// <summary>
	/// Bytes needed to reach the next multiple of 16: 4474 gives 6, 32 gives 0.
	/// </summary>
	private int GetPadding (int size)
	{
		if (size < 0)
			throw new InvalidOperationException ("Invalid block size.");
		int rest = size % 16;
		if (rest == 0)
			return 0;
		return 16 - rest;
	}
	/// <summary>
	/// Uses 1000 iterations and two consecutive outputs of keySize/8 bytes each. A 256-bit size
	/// yields a 32-byte data key, then a 32-byte tweak key. The last 8 prefix bytes are not in the
	/// salt.
	/// </summary>
	private void DeriveKeys (byte[] password, int keySize)
	{
		byte[] salt = new byte[40];
		Array.Copy (prefix, 0, salt, 0, 40);
		Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes (password, salt, 1000);
		dataKey = deriveBytes.GetBytes (keySize / 8);
		tweakKey = deriveBytes.GetBytes (keySize / 8);
		cipher = new c_h (dataKey, tweakKey);
	}
	/// <summary>
	/// Caps blockLength at the remaining plaintext when the length is known, and flags that block
	/// as last.
	/// </summary>
	private void LoadBlock (long index)
	{
		long start = index * blockSize;
		blockIndex = index;
		blockOffset = dataOffset + start;
		blockLength = blockSize;
		isLastBlock = false;
		if (length >= 0L)
		{
			long remaining = length - start;
			if (remaining < blockSize)
			{
				blockLength = Math.Max (0, (int)remaining);
				isLastBlock = true;
			}
		}
		// An empty block is not read, and plainBlock keeps its old bytes.
		if (blockLength == 0)
			return;
		// Without seeking, blocks are read in sequence from the current base position.
		if (CanSeek)
			baseStream.Seek (blockOffset, SeekOrigin.Begin);
		int padding = GetPadding (blockLength);
		int total = blockLength + padding;
		int left = total;
		int offset = 0;
		while (left > 0)
		{
			int read = baseStream.Read (cipherBlock, offset, left);
			if (read == 0)
				break;
			offset = offset + read;
			left = left - read;
		}
		// A short read shrinks the block. Expecting 4480 bytes (4474 plus 6 padding) with 100
		// missing gives total 4480-(100+12)=4368. blockLength becomes 4368 and the length is cut
		// to match.
		if (left > 0)
		{
			total = total - (left + GetPadding (left));
			blockLength = Math.Min (blockLength, total);
			if (length >= 0L)
				length = start + blockLength;
			if (blockLength == 0)
			{
				isLastBlock = true;
				return;
			}
		}
		FillTweak (blockIndex, tweak);
		// Only whole 16-byte units are decrypted, because total includes the padding.
		cipher.c_76ecb865 (tweak, cipherBlock, 0, total, plainBlock, 0);
	}
	/// <summary>
	/// Writes the index little-endian and zero-fills the rest of the buffer; index 258 gives bytes
	/// 02 01 00 and so on.
	/// </summary>
	private void FillTweak (long index, byte[] buffer)
	{
		for (int i = 0; i != buffer.Length; ++i)
		{
			buffer[i] = (byte)index;
			index >>= 8;
		}
	}
	public override int Read (byte[] buffer, int offset, int count)
	{
		if (buffer == null)
			throw new ArgumentNullException ("buffer");
		if (offset + count > buffer.Length)
			throw new ArgumentException ("The sum of the offset and count argument is greater than the buffer length.");
		if (offset < 0)
			throw new ArgumentOutOfRangeException ("offset", "The offset and count cannot be negative.");
		if (count < 0)
			throw new ArgumentOutOfRangeException ("count", "The offset and count cannot be negative.");
		CheckDisposed ();
		int total = 0;
		// With an unknown length (-1), the end is found when the current block has no bytes left.
		while (count > 0 && (length < 0L || position < length))
		{
			int chunk = Math.Min (count, blockLength - blockPosition);
			if (chunk <= 0)
				break;
			Array.Copy (plainBlock, blockPosition, buffer, offset, chunk);
			total = total + chunk;
			count = count - chunk;
			offset = offset + chunk;
			// Advancing through SetPosition loads the next block once the current one is used up.
			SetPosition (position + chunk);
		}
		return total;
	}
	private void FlushBlock (bool final)
	{
		if (!blockDirty)
			return;
		blockDirty = false;
		if (blockLength > 0)
		{
			// The padding bytes are zeroed before encrypting, so the stored tail of a short block
			// holds encrypted zeros.
			int padding = GetPadding (blockLength);
			if (padding > 0)
				Array.Clear (plainBlock, blockLength, padding);
			int total = blockLength + padding;
			FillTweak (blockIndex, tweak);
			cipher.c_bd36552c (tweak, plainBlock, 0, total, cipherBlock, 0);
			baseStream.Seek (blockOffset, SeekOrigin.Begin);
			baseStream.Write (cipherBlock, 0, total);
		}
		// Only the last block's flush can change the stored length.
		if (isLastBlock)
			UpdateHeaderLength (final);
	}
	public override long Seek (long offset, SeekOrigin origin)
	{
		CheckDisposed ();
		CheckSeekable ();
		long newPosition;
		switch (origin)
		{
			case SeekOrigin.Begin:
				newPosition = offset;
				break;
			case SeekOrigin.Current:
				newPosition = position + offset;
				break;
			case SeekOrigin.End:
				// Seeking past the end is allowed; a later Write fills the gap with zeros.
				newPosition = length + offset;
				break;
			default:
				throw new ArgumentOutOfRangeException ("origin", "Invalid origin.");
		}
		SetPosition (newPosition);
		return newPosition;
	}
	public override void SetLength (long value)
	{
		CheckDisposed ();
		CheckWritable ();
		if (value < 0L)
			throw new ArgumentOutOfRangeException ("value", "Length cannot be negative.");
		if (value == length)
			return;
		long oldPosition = position;
		// Growing writes zeros from the current end, one block-bounded chunk at a time. Each chunk
		// passes through Write, which extends length.
		if (value > length)
		{
			SetPosition (Length);
			long remaining = value - length;
			byte[] zeros = new byte[blockSize];
			while (remaining > 0L)
			{
				int chunk = (int)Math.Min (remaining, (long)(blockSize - blockPosition));
				Write (zeros, 0, chunk);
				remaining = remaining - chunk;
			}
		}
		else
		{
			SetPosition (value);
			length = value;
			isLastBlock = true;
			// Shrinking keeps blockPosition bytes of the target block. The block is marked dirty
			// only if that drops bytes.
			blockDirty = blockLength != blockPosition;
			blockLength = blockPosition;
			FlushBlock (true);
			// Base length is the block start plus the kept bytes plus padding. With 65536-byte
			// blocks and value 70000, that is dataOffset+65536+4464+0.
			long baseLength = blockOffset + blockLength + GetPadding (blockLength);
			baseStream.SetLength (baseLength);
		}
		// Restores the earlier position, capped at the new length.
		SetPosition (Math.Min (oldPosition, Length));
		Flush ();
	}
	private void UpdateHeaderLength (bool final)
	{
		if (length < 0L)
			return;
		long storedLength;
		// A non-final flush at an exact block multiple stores -1 rather than the length.
		if (!final && length % blockSize == 0L)
			storedLength = -1L;
		else
			storedLength = length;
		if (storedLength == writtenLength)
			return;
		writtenLength = storedLength;
		// Bytes 4 to 11 of the header hold the length little-endian. The whole 16 bytes are then
		// re-encrypted with -1 and written back at headerOffset, and the base position is
		// restored.
		header[4] = (byte)storedLength;
		header[5] = (byte)(storedLength >> 8);
		header[6] = (byte)(storedLength >> 16);
		header[7] = (byte)(storedLength >> 24);
		header[8] = (byte)(storedLength >> 32);
		header[9] = (byte)(storedLength >> 40);
		header[10] = (byte)(storedLength >> 48);
		header[11] = (byte)(storedLength >> 56);
		cipher.c_bd36552c (-1L, header, 0, 16, encryptedHeader, 0);
		long current = baseStream.Position;
		baseStream.Seek ((long)headerOffset, SeekOrigin.Begin);
		baseStream.Write (encryptedHeader, 0, encryptedHeader.Length);
		baseStream.Seek (current, SeekOrigin.Begin);
	}
	public override void Write (byte[] buffer, int offset, int count)
	{
		if (buffer == null)
			throw new ArgumentNullException ("buffer");
		if (offset + count > buffer.Length)
			throw new ArgumentException ("The sum of the offset and count argument is greater than the buffer length.");
		if (offset < 0)
			throw new ArgumentOutOfRangeException ("offset", "The offset and count cannot be negative.");
		if (count < 0)
			throw new ArgumentOutOfRangeException ("count", "The offset and count cannot be negative.");
		CheckDisposed ();
		CheckWritable ();
		while (count > 0)
		{
			// Writing past the end first fills the gap with zeros via SetLength.
			if (length >= 0L && position > length)
				SetLength (position);
			// A chunk stops at the block end; with 65536-byte blocks, writing 10 bytes at 65530
			// puts 6 in one block and 4 in the next.
			int chunk = Math.Min (count, blockSize - blockPosition);
			Array.Copy (buffer, offset, plainBlock, blockPosition, chunk);
			blockDirty = true;
			count = count - chunk;
			offset = offset + chunk;
			if (length >= 0L)
				length = Math.Max (length, position + chunk);
			blockLength = Math.Max (blockLength, blockPosition + chunk);
			SetPosition (position + chunk);
		}
	}
	public int BlockSize => blockSize;
	public override bool CanRead => true;
	public override bool CanSeek {
		get {
			CheckDisposed ();
			return baseStream.CanSeek;
		}
	}
	public override bool CanWrite {
		get {
			CheckDisposed ();
			// Writing needs seeking too, because FlushBlock seeks to each block before writing it.
			return baseStream.CanWrite && baseStream.CanSeek;
		}
	}
	public override long Length {
		get {
			CheckDisposed ();
			CheckSeekable ();
			return length;
		}
	}
	public override long Position {
		get {
			return position;
		}
		set {
			CheckDisposed ();
			CheckSeekable ();
			if (value < 0L)
				throw new ArgumentOutOfRangeException ("value", "Position cannot be negative.");
			SetPosition (value);
		}
	}
}
