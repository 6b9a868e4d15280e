/*
 * Implements the Blowfish block cipher on 8-byte blocks in place. c_YRZ holds four 256-word tables
 * at word offsets 0, 256, 512 and 768, then the 18 subkey words starting at c_BZCA.c_VZCA.Length
 * words. c_G8 loads both from constant tables and mixes the key into the subkeys. It then rewrites
 * the subkeys and tables with chained outputs of c_WQA on a block that starts at zero, so c_G8
 * must finish before data passes through c_WQA or c_LEA.
 */
using System;

namespace ComponentPro.Compression
{
    internal class c_AUDA : c_GTDA
    {
        public c_AUDA(byte[] key)
            : base(key)
        {
        }

        /// <summary>
        /// Returns block size, maximum key length and key schedule size for the Blowfish algorithm.
        /// These values are constant and do not depend on the key.
        /// </summary>
        public override void c_HTDA(ref int blockSize, ref int keyLength, ref int keyScheduleSize)
        {
            blockSize = 8;
            keyLength = 8 * 7; // 56
            // The schedule size is the byte size of both constant tables, since c_G8 copies both
            // into c_YRZ.
            keyScheduleSize = (c_BZCA.c_WZCA.Length * 4) + (c_BZCA.c_VZCA.Length * 4);
        }

        /// <summary>
        /// Runs 16 Feistel rounds, two per loop pass, over two 32-bit halves, reading subkeys
        /// forward; the words pass through c_P2CA.c_G4CA on the way in and out.
        /// </summary>
        protected override void c_WQA(byte[] block, int offset)
        {
            uint left, right;
            int keyOffset = c_BZCA.c_VZCA.Length * 4;

            left = c_P2CA.c_G4CA(BitConverter.ToUInt32(block, offset)) ^ BitConverter.ToUInt32(c_YRZ, keyOffset);
            keyOffset = keyOffset + 4;
            right = c_P2CA.c_G4CA(BitConverter.ToUInt32(block, offset + 4));

            // Each half-round XORs one subkey and F(other half) into a half, where F adds and XORs
            // four table entries chosen by that half's bytes, top byte into the first table; uint
            // addition wraps. keyOffset moves 8 bytes per pass, covering subkeys 1 to 16.
            for (uint round = 0; round <= 7; round++)
            {
                uint w0 = BitConverter.ToUInt32(c_YRZ, ((byte)(left >> 24)) * 4);
                uint w1 = BitConverter.ToUInt32(c_YRZ, (256 + (byte)((left >> 16) & 0xff)) * 4);
                uint w2 = BitConverter.ToUInt32(c_YRZ, (512 + (byte)((left >> 8) & 0xff)) * 4);
                uint w3 = BitConverter.ToUInt32(c_YRZ, (768 + (byte)((left) & 0xff)) * 4);
                right = right ^ BitConverter.ToUInt32(c_YRZ, keyOffset) ^ (((w0 + w1) ^ w2) + w3);

                w0 = BitConverter.ToUInt32(c_YRZ, ((byte)(right >> 24)) * 4);
                w1 = BitConverter.ToUInt32(c_YRZ, (256 + (byte)((right >> 16) & 0xff)) * 4);
                w2 = BitConverter.ToUInt32(c_YRZ, (512 + (byte)((right >> 8) & 0xff)) * 4);
                w3 = BitConverter.ToUInt32(c_YRZ, (768 + (byte)((right) & 0xff)) * 4);
                left = left ^ BitConverter.ToUInt32(c_YRZ, keyOffset + 4) ^ (((w0 + w1) ^ w2) + w3);
                keyOffset = keyOffset + 8;
            }

            // After the loop keyOffset is at subkey 17, which is applied to right, and the halves
            // are written back swapped.
            BitConverter.GetBytes(c_P2CA.c_G4CA(right ^ BitConverter.ToUInt32(c_YRZ, keyOffset))).CopyTo(block, offset);
            BitConverter.GetBytes(c_P2CA.c_G4CA(left)).CopyTo(block, offset + 4);
        }

        /// <summary>
        /// Undoes c_WQA by reading subkeys backward: 17 first, then pairs 16 and 15 down to 2 and
        /// 1, and 0 last; keyOffset starts at the last word of the subkey area.
        /// </summary>
        protected override void c_LEA(byte[] block, int offset)
        {
            int round;
            uint left, right;
            int keyOffset = (c_BZCA.c_VZCA.Length * 4) + (c_BZCA.c_WZCA.Length * 4) - 4;
            uint w0 = BitConverter.ToUInt32(block, offset);
            uint w1 = BitConverter.ToUInt32(c_YRZ, keyOffset);
            left = c_P2CA.c_G4CA(w0) ^ w1;
            w0 = BitConverter.ToUInt32(block, offset+4);

            right = c_P2CA.c_G4CA(w0);

            for (round = 0; round <= 7; round++)
            {
                // Decrementing before use leaves keyOffset on the lower subkey of each pair: 15 in
                // the first pass, 1 in the eighth.
                keyOffset = keyOffset - 8;
                w0 = BitConverter.ToUInt32(c_YRZ, ((byte)(left >> 24)) * 4);
                w1 = BitConverter.ToUInt32(c_YRZ, (256 + (byte)((left >> 16) & 0xff)) * 4);
                uint w2 = BitConverter.ToUInt32(c_YRZ, (512 + (byte)((left >> 8) & 0xff)) * 4);
                uint w3 = BitConverter.ToUInt32(c_YRZ, (768 + (byte)((left) & 0xff)) * 4);
                right = right ^ BitConverter.ToUInt32(c_YRZ, keyOffset+4) ^ (((w0 + w1) ^ w2) + w3);

                w0 = BitConverter.ToUInt32(c_YRZ, ((byte)(right >> 24)) * 4);
                w1 = BitConverter.ToUInt32(c_YRZ, (256 + (byte)((right >> 16) & 0xff)) * 4);
                w2 = BitConverter.ToUInt32(c_YRZ, (512 + (byte)((right >> 8) & 0xff)) * 4);
                w3 = BitConverter.ToUInt32(c_YRZ, (768 + (byte)((right) & 0xff)) * 4);
                left = left ^ BitConverter.ToUInt32(c_YRZ, keyOffset) ^ (((w0 + w1) ^ w2) + w3);
            }

            keyOffset = keyOffset - 4;
            w0 = c_P2CA.c_G4CA(right ^ BitConverter.ToUInt32(c_YRZ, keyOffset));
            BitConverter.GetBytes(w0).CopyTo(block, offset);
            w1 = c_P2CA.c_G4CA(left);
	        BitConverter.GetBytes(w1).CopyTo(block, offset+4);
        }

        public override void c_G8(byte[] key, int keyLength, byte[] initializationVector)
        {
            int i, j;
            byte[] blockData = new byte[8];
            byte[] keyBytes = key;

            c_WTDA(keyLength);

            int boxOffset, word;
            byte[] initialBytes = c_P2CA.c_K4CA(c_BZCA.c_VZCA);
            boxOffset = c_BZCA.c_VZCA.Length;
            initialBytes.CopyTo(c_YRZ, 0);
            c_P2CA.c_M4CA(c_BZCA.c_WZCA).CopyTo(c_YRZ, boxOffset * 4);
            j = 0;

            for (i = 0; i <= 17; i++)
            {
                // Key bytes are taken four at a time, first byte highest, wrapping modulo
                // keyLength; with keyLength 5 the words use bytes 0-3, then 4,0,1,2, then 3,4,0,1.
                // keyLength 0 throws DivideByZeroException, and key must hold at least keyLength
                // bytes.
                int keyWord = (keyBytes[j % keyLength] << 24) +
                                (keyBytes[(j + 1) % keyLength] << 16) +
                                (keyBytes[(j + 2) % keyLength] << 8) +
                                keyBytes[(j + 3) % keyLength];
                int mixed = BitConverter.ToInt32(c_YRZ,(boxOffset * 4) + (i * 4)) ^ keyWord;
                BitConverter.GetBytes(mixed).CopyTo(c_YRZ,(boxOffset * 4) + (i * 4));
                j = (j + 4) % keyLength;
            }

            i = 0;
            // Each c_WQA call encrypts the previous output in place, starting from the all-zero
            // blockData, and its halves replace subkeys 2i and 2i+1; later calls already use the
            // subkeys replaced before them.
            for (i = 0; i <= 8; i++)
            {
                c_WQA(blockData, 0);
                word = c_P2CA.c_G4CA(BitConverter.ToInt32(blockData, 0));
                BitConverter.GetBytes(word).CopyTo(c_YRZ, (boxOffset + (i * 2)) * 4);
                word = c_P2CA.c_G4CA(BitConverter.ToInt32(blockData, 4));
                BitConverter.GetBytes(word).CopyTo(c_YRZ, (boxOffset + (i * 2) + 1) * 4);
            }

            i = 0;
            // The same chain continues for 512 more encryptions, filling the four tables two words
            // at a time, 1024 words in all.
            for (i = 0; i <= 3; i++)
            {
                j = 0;
                for (j = 0; j <= 127; j++)
                {
                    c_WQA(blockData, 0);
                    word = c_P2CA.c_G4CA(BitConverter.ToInt32(blockData, 0));
                    BitConverter.GetBytes(word).CopyTo(c_YRZ, ((i * 256) + (j * 2)) * 4);
                    word = c_P2CA.c_G4CA(BitConverter.ToInt32(blockData, 4));
                    BitConverter.GetBytes(word).CopyTo(c_YRZ, ((i * 256) + (j * 2) + 1) * 4);
                }
            }

            blockData.Initialize();
            c_ZTDA(initializationVector);
        }
    }
}
