using System;

/// <summary>
/// Shared core for MD4 and MD5: 64-byte blocks, four 32-bit state words and little-endian word
/// order. Subclasses supply only ProcessChunk.
/// </summary>
internal abstract class AbstractHash : IHashTransform, System.IDisposable
{
    #region Vars
    protected uint mA; // State word
    protected uint mB; // State word
    protected uint mC; // State word
    protected uint mD; // State word

    protected uint[] mChunk; // data processed in 32-bit words
    protected byte[] mBuffer; // byte stream used on hashing

    protected int mPointer; // pointer to position in the buffer
    protected long mLength; // length of the buffer in bits
    #endregion

    protected abstract void ProcessChunk(byte[] chunk, int pos);

    public AbstractHash()
    {
        mChunk = new uint[16];
        mBuffer = new byte[64];
        Initialize();
    }

    public void Initialize()
    {
        // The initial chaining values that MD4 and MD5 both start from. Dispose also resets to
        // these values.
        mA = 0x67452301;
        mB = 0xEFCDAB89;
        mC = 0x98BADCFE;
        mD = 0x10325476;
        mPointer = 0;
        mLength = 0;
    }

    public void Update(byte[] buffer, int offset, int count)
    {
        if (count == 0)
        {
            return;
        }
        // Length is kept in bits, e.g. a 3-byte update adds 24.
        mLength += count << 3;

        // A partially filled block is completed first so bytes reach ProcessChunk in input order.
        if (mPointer > 0)
        {
            int runLenToBuffer = mBuffer.Length - mPointer;
            if (count < runLenToBuffer)
            { // not enough bytes to fill block
                Array.Copy(buffer, offset, mBuffer, mPointer, count); // copy available bytes into buffer
                mPointer += count; // update pointer
                return;
            }

            // Fill out the current block...
            Array.Copy(buffer, offset, mBuffer, mPointer, runLenToBuffer); // fill buffer to block boundary
            offset += runLenToBuffer; // update ofset
            count -= runLenToBuffer; // update count

            // Process...
            ProcessChunk(mBuffer, 0);
            mPointer = 0;

        }

        // Process any remaining whole blocks
        while (count >= mBuffer.Length)
        { // while at least a single block remains
            // Whole blocks are read straight from the caller's array without copying into the
            // buffer.
            ProcessChunk(buffer, offset); // process block
            offset += 64; //    update register offset
            count -= 64; //      update remaining count
        }

        // Save any remaining partial block bytes in the register
        if (count > 0)
        {
            Array.Copy(buffer, offset, mBuffer, 0, count);
            mPointer += count;
        }
    }

    public byte[] Finalize()
    {
        // Terminate and pad input (not optional)
        mBuffer[mPointer++] = 128;

        // After the 0x80 marker there must be 8 free bytes for the length. Past byte 56 they no
        // longer fit, so this block is zero-filled and processed and a fresh zero block follows.
        // For example, 60 buffered bytes need two final blocks. Finalize leaves the state changed,
        // so Initialize must run before new input.
        if (mPointer > 56)
        {
            Array.Clear(mBuffer, mPointer, mBuffer.Length - mPointer);
            ProcessChunk(mBuffer, 0);
            Array.Clear(mBuffer, 0, 56);
        }
        else if (mPointer < 56)
        {
            Array.Clear(mBuffer, mPointer, 56 - mPointer);
        }

        // Write length computed in Update:
        PlaceUInt(mBuffer, 56, (uint)mLength);
        // The bit length is written low word first, matching the little-endian layout.
        PlaceUInt(mBuffer, 60, (uint)(mLength >> 32));

        // Process final block
        ProcessChunk(mBuffer, 0);

        // output buffer
        byte[] output = new byte[16];
        PlaceUInt(output, 0, mA);
        PlaceUInt(output, 4, mB);
        PlaceUInt(output, 8, mC);
        PlaceUInt(output, 12, mD);

        return output;
    }

    protected static void PlaceUInt(byte[] target, int offset, uint word)
    {
        target[offset + 0] = (byte)(word >> 0);
        target[offset + 1] = (byte)(word >> 8);
        target[offset + 2] = (byte)(word >> 16);
        target[offset + 3] = (byte)(word >> 24);
    }

    protected static uint GetUInt(byte[] target, int offset)
    {
        if (BitConverter.IsLittleEndian)
        {
            return BitConverter.ToUInt32(target, offset);
        }
        else
        {
            // Reads little-endian on every platform, matching the order PlaceUInt writes.
            return (uint)(target[offset + 0] + (target[offset + 1] << 8) + (target[offset + 2] << 16) + (target[offset + 3] << 24));
        }
    }

    /// <summary>
    /// Preforms bit rotation on the input number.
    /// </summary>
    /// <param name="n">
    /// An unsigned integer to rotate.
    /// </param>
    /// <param name="x">
    /// The number of places to rotate.
    /// </param>
    public static uint RotateLeft(uint n, int x)
    {
        // For example, RotateLeft(0x80000000, 1) gives 1.
        return (n << x) | (n >> (32 - x));
    }

    public int InputBlockSize
    {
        get { return 128; }
    }

    public void Dispose()
    {
        Initialize();
    }
} // class AbstractHash
