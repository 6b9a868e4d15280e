/*
 * Implements a 16-round Feistel cipher on 8-byte blocks. Its S-box words sit from offset 0 of the
 * get_User() buffer, and the P-array sits right after them. Initialize copies the constant tables
 * from CipherTables and mixes the key into the P-array. It then repeatedly encrypts a running
 * block to overwrite first the P-array and then the S-boxes, so EncryptBlock is already in use
 * during setup. EncryptBlock and DecryptBlock differ only in walking the P-array forward or
 * backward.
 */
using System;

class BlowfishCipher : BlockCipher
{
    public BlowfishCipher(byte[] key) : base(key) 
    {
    }

    public override void GetSizes(ref int blockSize, ref int keySize, ref int bufferSize)
    {
        blockSize = 8;
        keySize = 56;
        // Sized from the table lengths, at four bytes per S-box and P-array word.
        bufferSize = (CipherTables.BlowfishPArray.Length << 2) + (CipherTables.BlowfishSBoxes.Length << 2);
    }

    protected override void EncryptBlock(byte[] block, int offset)
    {
        uint left, right;
        // keyOffset starts at P-array word 0; the S-box words occupy the bytes before it.
        int keyOffset = CipherTables.BlowfishSBoxes.Length << 2;

        left = BitUtil.ReverseBytes(BitConverter.ToUInt32(block, offset)) 
            ^ BitConverter.ToUInt32(get_User(), keyOffset);
        keyOffset += 4;
        right = BitUtil.ReverseBytes(BitConverter.ToUInt32(block, offset + 4));
        
        // Eight passes of two half-rounds each make 16 rounds. right takes P[2i + 1] and left
        // takes P[2i + 2], so keyOffset reaches P[17] after the loop.
        for (uint round = 0; round <= 7; round++)
        {
            // Each byte of the half selects a word from one of four 256-word boxes, with the top
            // byte going to the first box. (box0 + box1 ^ box2) + box3 groups as ((box0 + box1) ^
            // box2) + box3 because + binds tighter than ^, and the uint sums wrap modulo 2^32.
            uint box0 = BitConverter.ToUInt32(get_User(), (((byte)(left >> 24)) << 2)),
                box1 = BitConverter.ToUInt32(get_User(), (256 + ((byte)((left >> 16) & 0xff))) << 2), 
                box2 = BitConverter.ToUInt32(get_User(), (512 + ((byte)((left >> 8) & 0xff))) << 2), 
                box3 = BitConverter.ToUInt32(get_User(), (768 + ((byte)(left & 0xff))) << 2);

            right = right ^ BitConverter.ToUInt32(get_User(), keyOffset) ^ ((box0 + box1 ^ box2) + box3);

            box0 = BitConverter.ToUInt32(get_User(), (((byte)(right >> 24)) << 2));
            box1 = BitConverter.ToUInt32(get_User(), (256 + ((byte)((right >> 16) & 0xff))) << 2);
            box2 = BitConverter.ToUInt32(get_User(), (512 + ((byte)((right >> 8) & 0xff))) << 2); 
            box3 = BitConverter.ToUInt32(get_User(), (768 + ((byte)(right & 0xff))) << 2);

            left = left ^ BitConverter.ToUInt32(get_User(), keyOffset + 4) ^ ((box0 + box1 ^ box2) + box3);

            keyOffset += 8;
        }

        // The halves swap on output: right, XORed with P[17], goes to the first four bytes and
        // left to the last four.
        BitConverter.GetBytes(BitUtil.ReverseBytes(right ^ BitConverter.ToUInt32(get_User(), keyOffset))).CopyTo(block, offset);
       
        BitConverter.GetBytes(BitUtil.ReverseBytes(left)).CopyTo(block, offset + 4);
    }

    /// <summary>
    /// Undoes EncryptBlock by walking the P-array from P[17] down. P[17] whitens the first word,
    /// pass i uses P[16 - 2i] for right and P[15 - 2i] for left, and P[0] whitens the output.
    /// </summary>
    protected override void DecryptBlock(byte[] block, int offset)
    {
        int round;
        uint left, right;
        int keyOffset = (CipherTables.BlowfishSBoxes.Length << 2) + (CipherTables.BlowfishPArray.Length << 2) - 4;

        uint box0, box1, box2, box3;
        uint input = BitConverter.ToUInt32(block, offset), 
             subkey = BitConverter.ToUInt32(get_User(), keyOffset);

        left = BitUtil.ReverseBytes(input) ^ subkey; input = BitConverter.ToUInt32(block, offset + 4);
        right = BitUtil.ReverseBytes(input);

        for (round = 0; round <= 7; round++)
        {
            keyOffset -= 8;

            box0 = BitConverter.ToUInt32(get_User(), (((byte)(left >> 24)) << 2));
            box1 = BitConverter.ToUInt32(get_User(), (256 + ((byte)((left >> 16) & 0xff))) << 2);
            box2 = BitConverter.ToUInt32(get_User(), (512 + ((byte)((left >> 8) & 0xff))) << 2); 
            box3 = BitConverter.ToUInt32(get_User(), (768 + ((byte)(left & 0xff))) << 2);

            right = (((right ^ BitConverter.ToUInt32(get_User(), keyOffset + 4)) ^ ((box0 + box1 ^ box2) + box3)));

            box0 = BitConverter.ToUInt32(get_User(), (((byte)(right >> 24)) << 2));
            box1 = BitConverter.ToUInt32(get_User(), (256 + ((byte)((right >> 16) & 0xff))) << 2); 
            box2 = BitConverter.ToUInt32(get_User(), (512 + ((byte)((right >> 8) & 0xff))) << 2); 
            box3 = BitConverter.ToUInt32(get_User(), (768 + ((byte)(right & 0xff))) << 2);

            left = ((left ^ BitConverter.ToUInt32(get_User(), keyOffset)) ^ ((box0 + box1 ^ box2 ) + box3));            
        }

        keyOffset -= 4; input = BitUtil.ReverseBytes(right ^ BitConverter.ToUInt32(get_User(), keyOffset));
        BitConverter.GetBytes(input).CopyTo(block, offset);

        subkey = BitUtil.ReverseBytes(left);
        BitConverter.GetBytes(subkey).CopyTo(block, offset + 4);        
    }

    /// <summary>
    /// keyLength is used as a modulus below, so it must be positive; zero makes % throw
    /// DivideByZeroException.
    /// </summary>
    public override void Initialize(byte[] key, int keyLength, byte[] iv)
    {
        int index, keyIndex;
        byte[] data = new byte[8];
        
        byte[] keyBytes = key;

        SetKeySize(keyLength);

        byte[] sBoxes = BitUtil.ToBytes(CipherTables.BlowfishSBoxes);
        int sBoxCount = CipherTables.BlowfishSBoxes.Length; sBoxes.CopyTo(get_User(), 0);
        BitUtil.ToBytes(CipherTables.BlowfishPArray).CopyTo(get_User(), sBoxCount << 2);

        keyIndex = 0;

        // Each of the 18 P-array words is XORed with four key bytes packed most significant first,
        // wrapping around the key. With keyLength = 5, P[0] takes bytes 0–3, P[1] takes bytes 4,
        // 0, 1, 2, and keyIndex moves on to 3.
        for (index = 0; index <= 17; index++)
        {
            int value = (keyBytes[keyIndex % keyLength] << 24) + (keyBytes[(keyIndex + 1) % keyLength] << 16) +
                        (keyBytes[(keyIndex + 2) % keyLength] << 8) + keyBytes[(keyIndex + 3) % keyLength];
            BitConverter.GetBytes(BitConverter.ToInt32(get_User(), (sBoxCount << 2) + (index << 2)) ^ value).CopyTo(get_User(), (sBoxCount << 2) + (index << 2));
            keyIndex = (keyIndex + 4) % keyLength;
        }

        // data starts as a new 8-byte array, and each encryption works on the previous output. The
        // 9 passes replace P[0] to P[17] in pairs, and each pass already uses the words replaced
        // before it.
        for (index = 0; index <= 8; index++)
        {
            EncryptBlock(data, 0);
            BitConverter.GetBytes(BitUtil.ReverseBytes(BitConverter.ToInt32(data, 0))).CopyTo(get_User(), (sBoxCount + index * 2) << 2);
            BitConverter.GetBytes(BitUtil.ReverseBytes(BitConverter.ToInt32(data, 4))).CopyTo(get_User(), (sBoxCount + index * 2 + 1) << 2);
        }

        // Continues the same chain through the boxes: 4 boxes × 128 passes × 2 words gives 1024
        // words, written at box × 256 + 2 × keyIndex.
        for (index = 0; index <= 3; index++)
        {
            for (keyIndex = 0; keyIndex <= 127; keyIndex++)
            {
                EncryptBlock(data, 0);
                BitConverter.GetBytes(BitUtil.ReverseBytes(BitConverter.ToInt32(data, 0))).CopyTo(get_User(), ((index << 8) + keyIndex * 2) << 2);
                BitConverter.GetBytes(BitUtil.
  ReverseBytes(BitConverter.ToInt32(data, 4))).
CopyTo(get_User(), ((index << 8) + keyIndex * 2 + 1) << 2);
            }
        }
        data.Initialize();
        SetInitializationVector(iv);
    }
}
