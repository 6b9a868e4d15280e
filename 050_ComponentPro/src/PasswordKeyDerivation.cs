/// <summary>
/// Derives key bytes from a password with PBKDF2 over HMAC-SHA1, using the password's UTF-8 bytes
/// as the HMAC key. Each 20-byte block is the HMAC of the salt followed by a big-endian block
/// index, XORed with every later HMAC in a chain of IterationCount rounds. GetBytes continues one
/// output stream across calls and keeps the unused tail of the last block in buffer, between
/// bufferStart and bufferEnd. Setting Salt or IterationCount, or calling Reset, discards that tail
/// and restarts at block 1, so the same settings yield the same bytes again.
/// </summary>
internal class PasswordKeyDerivation {
    /// <summary>
    /// This is the HMAC-SHA1 output length. The XOR loop and the leftover arithmetic both assume
    /// each block is exactly this long.
    /// </summary>
    private const int BlockSize = 20;
    private System.Security.Cryptography.HMACSHA1 hmac;
    private int iterations;
    private byte[] salt;
    private uint blockIndex;
    private byte[] buffer;
    private int bufferEnd;
    private int bufferStart;
    private System.Security.Cryptography.RNGCryptoServiceProvider random;

    /// <summary>
    /// A negative saltSize throws and zero gives an empty salt. The random salt is kept and can be
    /// read back through Salt.
    /// </summary>
    public PasswordKeyDerivation(string password, int saltSize, int iterationCount) {
        if (saltSize < 0) {
            throw new System.ArgumentOutOfRangeException("saltSize");
        }
        random = new System.Security.Cryptography.RNGCryptoServiceProvider();
        byte[] newSalt = new byte[saltSize];
        random.GetBytes(newSalt);
        Salt = newSalt;
        IterationCount = iterationCount;
        hmac = new System.Security.Cryptography.HMACSHA1(new System.Text.UTF8Encoding(false).GetBytes(password));
        Initialize();
    }

    public PasswordKeyDerivation(string password, byte[] saltBytes, int iterationCount) {
        Salt = saltBytes;
        IterationCount = iterationCount;
        hmac = new System.Security.Cryptography.HMACSHA1(new System.Text.UTF8Encoding(false).GetBytes(password));
        Initialize();
    }

    /// <summary>
    /// Returns the index most significant byte first on either byte order, as PBKDF2 requires; for
    /// example 1 becomes 00 00 00 01.
    /// </summary>
    private byte[] GetBigEndianBytes(uint value) {
        byte[] bytes = System.BitConverter.GetBytes(value);
        byte[] reversed = new byte[4];
        reversed[0] = bytes[3];
        reversed[1] = bytes[2];
        reversed[2] = bytes[1];
        reversed[3] = bytes[0];
        if (!System.BitConverter.IsLittleEndian) {
            return bytes;
        }
        return reversed;
    }

    /// <summary>
    /// Leftover bytes are served first. For example, count 30 on a fresh instance takes all 20
    /// bytes of block 1 and 10 bytes of block 2, and the last 10 bytes of block 2 wait in buffer,
    /// so a following GetBytes(5) is served from them without hashing.
    /// </summary>
    public byte[] GetBytes(int count) {
        if (count <= 0) {
            throw new System.ArgumentOutOfRangeException("cb");
        }
        byte[] result = new byte[count];
        int offset = 0;
        int available = bufferEnd - bufferStart;
        if (available > 0) {
            // When count equals the buffered amount, the buffer is emptied and offset already
            // equals count, so the loop below is skipped.
            if (count < available) {
                System.Buffer.BlockCopy(buffer, bufferStart, result, 0, count);
                bufferStart += count;
                return result;
            }
            System.Buffer.BlockCopy(buffer, bufferStart, result, 0, available);
            bufferStart = bufferEnd = 0;
            offset += available;
        }
        while (offset < count) {
            byte[] indexBytes = GetBigEndianBytes(blockIndex);
            hmac.TransformBlock(salt, 0, salt.Length, salt, 0);
            hmac.TransformFinalBlock(indexBytes, 0, indexBytes.Length);
            byte[] hash = hmac.Hash;
            // Resets the HMAC before the chained ComputeHash rounds begin.
            hmac.Initialize();
            byte[] block = hash;
            // With IterationCount 1 this loop does not run, and the block is the first HMAC alone.
            for (int i = 2; i <= iterations; i++) {
                hash = hmac.ComputeHash(hash);
                for (int j = 0; j < BlockSize; j++) {
                    block[j] = (byte)(block[j] ^ hash[j]);
                }
            }
            blockIndex++;
            int remaining = count - offset;
            // A remaining count equal to BlockSize takes the else path and buffers zero bytes.
            if (remaining > BlockSize) {
                System.Buffer.BlockCopy(block, 0, result, offset, BlockSize);
                offset += BlockSize;
            } else {
                System.Buffer.BlockCopy(block, 0, result, offset, remaining);
                offset += remaining;
                System.Buffer.BlockCopy(block, remaining, buffer, bufferStart, BlockSize - remaining);
                bufferEnd += BlockSize - remaining;
                return result;
            }
        }
        return result;
    }

    private void Initialize() {
        if (buffer != null) {
            System.Array.Clear(buffer, 0, buffer.Length);
        }
        // Block numbering starts at 1, and the previous buffer is zeroed before it is replaced.
        buffer = new byte[BlockSize];
        blockIndex = 1u;
        bufferStart = bufferEnd = 0;
    }

    public void Reset() {
        Initialize();
    }

    public int IterationCount {
        get {
            return iterations;
        }
        set {
            if (value <= 0) {
                throw new System.ArgumentOutOfRangeException("value");
            }
            iterations = value;
            Initialize();
        }
    }

    /// <summary>
    /// Both the getter and the setter clone, so callers never share the stored array; a null value
    /// throws.
    /// </summary>
    public byte[] Salt {
        get {
            return (byte[])salt.Clone();
        }
        set {
            if (value == null) {
                throw new System.ArgumentNullException("value");
            }
            salt = (byte[])value.Clone();
            Initialize();
        }
    }
}
