/*
 * Computes an MD5 digest in steps. Update copies input into a 64-byte buffer and, whenever the
 * buffer fills, packs it into sixteen little-endian words for Transform, which folds them into the
 * four-word state. Finish pads the message, appends the bit count taken before padding and runs a
 * last Transform. StoreDigest then writes the state out as 16 bytes. Counter, buffer and state
 * persist in the instance between calls, so one message is hashed by any number of Update calls
 * followed by a single Finish.
 */
using System;

[System.CLSCompliantAttribute(false)]
internal class Md5Digest
{
    /// <summary>
    /// A 0x80 byte followed by zeros; 64 bytes covers the longest pad Finish requests.
    /// </summary>
    private static byte[] Padding;
    static Md5Digest()
    {
        byte[] padding = new byte[64];
        padding[0] = 0x80;
        Padding = padding;
    }
    /// <summary>
    /// Bit length of all input so far as a 64-bit count, low word first and high word second.
    /// </summary>
    private uint[] _count = new uint[2];
    private uint[] _state = new uint[] { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0X10325476 };
    /// <summary>
    /// Current partial block; how full it is gets recomputed from the bit count rather than stored.
    /// </summary>
    private byte[] _buffer = new byte[64];
    private byte[] _digest = new byte[16];
    internal uint[] c_S1M
    {
        get
        {
            return _count;
        }
    }
    internal uint[] c_XW6
    {
        get
        {
            return _state;
        }
    }
    internal byte[] c_B37
    {
        get
        {
            return _buffer;
        }
    }
    internal byte[] c_QLA
    {
        get
        {
            return _digest;
        }
    }
    public Md5Digest()
    {
    }
    /// <summary>
    /// Appends the first length bytes of input; input must hold at least that many.
    /// </summary>
    internal void Update(byte[] input, uint length)
    {
        uint[] block = new uint[16];
        // Bytes already buffered: bits divided by 8, modulo 64. After 100 bytes the low word is
        // 800, 800 >> 3 = 100, and 100 & 63 = 36.
        int index = (int)(_count[0] >> 3) & 0x3f;
        // If adding the new bits wraps the low word, the unsigned sum is smaller than before, so
        // one is carried into the high word.
        if (_count[0] + (length << 3) < _count[0]) _count[1]++;
        _count[0] += (length << 3);
        // length << 3 dropped the top three bits of length; shifting right by 29 adds them to the
        // high word.
        _count[1] += (length >> 29);
        for (uint i = 0; i < length; i++)
        {
            _buffer[index++] = input[i];
            if (index == 64)
            {
                uint word = 0, offset = 0;
                while (word < 16)
                {
                    // Least significant byte first: buffer bytes 01 02 03 04 form the word
                    // 0x04030201.
                    block[word] = (((uint)_buffer[offset + 3]) << 24) |
                                  (((uint)_buffer[offset + 2]) << 16) |
                                  (((uint)_buffer[offset + 1]) << 8) |
                                  ((uint)_buffer[offset]);
                    word++;
                    offset += 4;
                }
                Transform(block);
                index = 0;
            }
        }
    }
    /// <summary>
    /// Pads with 0x80 and zeros until 56 bytes of a block are filled, puts the 64-bit bit count in
    /// the block's last 8 bytes and runs the final Transform.
    /// </summary>
    internal void Finish()
    {
        uint[] block = new uint[16];
        // The count is captured before padding because the Update call below adds the pad bytes to
        // the counter.
        block[14] = _count[0];
        block[15] = _count[1];
        uint index = ((_count[0] >> 3) & 0x3F);
        // Pads to 56 bytes, spilling into a new block when fewer than 9 bytes are left. At index
        // 36 the pad is 20 bytes; at index 60 it is 60 bytes, and the first 4 of them close the
        // current block inside Update.
        uint padLength = (index < 56) ? (56 - index) : (120 - index);
        Update(Padding, padLength);
        uint word = 0, offset = 0;
        // The buffer now holds exactly 56 bytes, so only words 0 to 13 come from it; words 14 and
        // 15 already hold the length.
        while (word < 14)
        {
            block[word] = (((uint)_buffer[offset + 3]) << 24) |
                          (((uint)_buffer[offset + 2]) << 16) |
                          (((uint)_buffer[offset + 1]) << 8) |
                          ((uint)_buffer[offset]);
            word++;
            offset += 4;
        }
        Transform(block);
        StoreDigest();
    }
    internal void StoreDigest()
    {
        uint word = 0, offset = 0;
        while (word < 4)
        {
            _digest[offset] = (byte)(_state[word] & 0xFF);
            _digest[offset + 1] = (byte)((_state[word] >> 8) & 0xFF);
            _digest[offset + 2] = (byte)((_state[word] >> 16) & 0xFF);
            _digest[offset + 3] = (byte)((_state[word] >> 24) & 0xFF);
            word++;
            offset += 4;
        }
    }
    private uint F(uint x, uint y, uint z)
    {
        return (x & y) | ((~x) & z);
    }
    private uint G(uint x, uint y, uint z)
    {
        return (x & z) | (y & (~z));
    }
    private uint H(uint x, uint y, uint z)
    {
        return (x ^ y ^ z);
    }
    private uint I(uint x, uint y, uint z)
    {
        return (y ^ (x | (~z)));
    }
    private uint RotateLeft(uint x, byte count)
    {
        return ((x << count) | (x >> (32 - count)));
    }
    /// <summary>
    /// One step: adds the mixing result, a message word and a constant to a, rotates by s, then
    /// adds b; a is updated in place through ref.
    /// </summary>
    private void FF(ref uint a, uint b, uint c, uint d, uint x, byte s, uint t)
    {
        a += F(b, c, d) + x + t;
        a = RotateLeft(a, s);
        a += b;
    }
    private void GG(ref uint a, uint b, uint c, uint d, uint x, byte s, uint t)
    {
        a += G(b, c, d) + x + t;
        a = RotateLeft(a, s);
        a += b;
    }
    private void HH(ref uint a, uint b, uint c, uint d, uint x, byte s, uint t)
    {
        a += H(b, c, d) + x + t;
        a = RotateLeft(a, s);
        a += b;
    }
    private void II(ref uint a, uint b, uint c, uint d, uint x, byte s, uint t)
    {
        a += I(b, c, d) + x + t;
        a = RotateLeft(a, s);
        a += b;
    }
    /// <summary>
    /// Runs four rounds of 16 steps, each round with its own mixing function, word order and
    /// rotations. Changing the argument order from step to step rotates the roles of a, b, c and d.
    /// </summary>
    private void Transform(uint[] block)
    {
        uint a = _state[0], b = _state[1], c = _state[2], d = _state[3];
        FF(ref a, b, c, d, block[0], 7, 0xd76aa478);
        FF(ref d, a, b, c, block[1], 12, 0xe8c7b756);
        FF(ref c, d, a, b, block[2], 17, 0x242070db);
        FF(ref b, c, d, a, block[3], 22, 0xc1bdceee);
        FF(ref a, b, c, d, block[4], 7, 0xf57c0faf);
        FF(ref d, a, b, c, block[5], 12, 0x4787c62a);
        FF(ref c, d, a, b, block[6], 17, 0xa8304613);
        FF(ref b, c, d, a, block[7], 22, 0xfd469501);
        FF(ref a, b, c, d, block[8], 7, 0x698098d8);
        FF(ref d, a, b, c, block[9], 12, 0x8b44f7af);
        FF(ref c, d, a, b, block[10], 17, 0xffff5bb1);
        FF(ref b, c, d, a, block[11], 22, 0x895cd7be);
        FF(ref a, b, c, d, block[12], 7, 0x6b901122);
        FF(ref d, a, b, c, block[13], 12, 0xfd987193);
        FF(ref c, d, a, b, block[14], 17, 0xa679438e);
        FF(ref b, c, d, a, block[15], 22, 0x49b40821);
        GG(ref a, b, c, d, block[1], 5, 0xf61e2562);
        GG(ref d, a, b, c, block[6], 9, 0xc040b340);
        GG(ref c, d, a, b, block[11], 14, 0x265e5a51);
        GG(ref b, c, d, a, block[0], 20, 0xe9b6c7aa);
        GG(ref a, b, c, d, block[5], 5, 0xd62f105d);
        GG(ref d, a, b, c, block[10], 9, 0x02441453);
        GG(ref c, d, a, b, block[15], 14, 0xd8a1e681);
        GG(ref b, c, d, a, block[4], 20, 0xe7d3fbc8);
        GG(ref a, b, c, d, block[9], 5, 0x21e1cde6);
        GG(ref d, a, b, c, block[14], 9, 0xc33707d6);
        GG(ref c, d, a, b, block[3], 14, 0xf4d50d87);
        GG(ref b, c, d, a, block[8], 20, 0x455a14ed);
        GG(ref a, b, c, d, block[13], 5, 0xa9e3e905);
        GG(ref d, a, b, c, block[2], 9, 0xfcefa3f8);
        GG(ref c, d, a, b, block[7], 14, 0x676f02d9);
        GG(ref b, c, d, a, block[12], 20, 0x8d2a4c8a);
        HH(ref a, b, c, d, block[5], 4, 0xfffa3942);
        HH(ref d, a, b, c, block[8], 11, 0x8771f681);
        HH(ref c, d, a, b, block[11], 16, 0x6d9d6122);
        HH(ref b, c, d, a, block[14], 23, 0xfde5380c);
        HH(ref a, b, c, d, block[1], 4, 0xa4beea44);
        HH(ref d, a, b, c, block[4], 11, 0x4bdecfa9);
        HH(ref c, d, a, b, block[7], 16, 0xf6bb4b60);
        HH(ref b, c, d, a, block[10], 23, 0xbebfbc70);
        HH(ref a, b, c, d, block[13], 4, 0x289b7ec6);
        HH(ref d, a, b, c, block[0], 11, 0xeaa127fa);
        HH(ref c, d, a, b, block[3], 16, 0xd4ef3085);
        HH(ref b, c, d, a, block[6], 23, 0x04881d05);
        HH(ref a, b, c, d, block[9], 4, 0xd9d4d039);
        HH(ref d, a, b, c, block[12], 11, 0xe6db99e5);
        HH(ref c, d, a, b, block[15], 16, 0x1fa27cf8);
        HH(ref b, c, d, a, block[2], 23, 0xc4ac5665);
        II(ref a, b, c, d, block[0], 6, 0xf4292244);
        II(ref d, a, b, c, block[7], 10, 0x432aff97);
        II(ref c, d, a, b, block[14], 15, 0xab9423a7);
        II(ref b, c, d, a, block[5], 21, 0xfc93a039);
        II(ref a, b, c, d, block[12], 6, 0x655b59c3);
        II(ref d, a, b, c, block[3], 10, 0x8f0ccc92);
        II(ref c, d, a, b, block[10], 15, 0xffeff47d);
        II(ref b, c, d, a, block[1], 21, 0x85845dd1);
        II(ref a, b, c, d, block[8], 6, 0x6fa87e4f);
        II(ref d, a, b, c, block[15], 10, 0xfe2ce6e0);
        II(ref c, d, a, b, block[6], 15, 0xa3014314);
        II(ref b, c, d, a, block[13], 21, 0x4e0811a1);
        II(ref a, b, c, d, block[4], 6, 0xf7537e82);
        II(ref d, a, b, c, block[11], 10, 0xbd3af235);
        II(ref c, d, a, b, block[2], 15, 0x2ad7d2bb);
        II(ref b, c, d, a, block[9], 21, 0xeb86d391);
        // Adding the mixed values back into the state chains each block onto every earlier one.
        _state[0] += a;
        _state[1] += b;
        _state[2] += c;
        _state[3] += d;
    }
}
