/*
 * Implements the AES block cipher on 16-byte blocks in place, using the lookup tables in c_BZCA
 * for each round. c_G8 picks 10, 12 or 14 rounds from the key length. c_XTDA then expands a copy
 * of the key into the first half of the c_YRZ schedule, with c_VTDA writing each batch of key
 * words. c_YTDA copies that half into the second half and transforms the inner round keys of the
 * copy. c_WQA encrypts by reading the first half front to back, and c_LEA decrypts by reading the
 * second half back to front, so c_G8 must run before either block method.
 */
using System;

namespace ComponentPro.Compression
{
    /// <summary>
    /// The rounds field is set only by c_G8, to 10, 12 or 14; rounds - 6 is the key length in
    /// 4-byte words, and each schedule half holds rounds + 1 round keys of 16 bytes.
    /// </summary>
    internal class c_UTDA : c_GTDA
    {
        // Number of rounds
        private int rounds;

        public c_UTDA(byte[] key)
            : base(key)
        {
        }

        /// <summary>
        /// Returns block size, maximum key length and key schedule size for the Aes Rijndael algorithm.
        /// </summary>
        public override void c_HTDA(ref int blockSize, ref int keyLength, ref int keyScheduleSize)
        {
            blockSize = 16;
            keyLength = 32;
            // 480 is twice 240, the bytes of 15 round keys of 16 bytes at 14 rounds, leaving room
            // for the two schedule halves that c_WQA and c_LEA read.
            keyScheduleSize = 480;
        }

        /// <summary>
        /// Encrypts block[offset] to block[offset + 15] in place, reading round keys forward from
        /// the start of c_YRZ; block must hold 16 bytes from offset.
        /// </summary>
        protected override void c_WQA(byte[] block, int offset)
        {
            int round, t0, t1, t2, t3;
            int keyOffset = 0;
            int data, roundKey;
            uint value;
            byte[] bytes = new byte[4];

            // Each pass is one full round, so the loop runs rounds - 1 times (9 at 10 rounds), and
            // the final round follows without the mixing tables. All four columns are key-XORed
            // into t0..t3 before any is written, because every output column takes one byte from
            // each input column; writing earlier would feed changed bytes into later columns.
            for (round = 2; round <= rounds; round++)
            {
                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t0 = data ^ roundKey;
                keyOffset = keyOffset + 4;
                offset = offset + 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t1 = data ^ roundKey;
                keyOffset = keyOffset + 4;
                offset = offset + 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t2 = data ^ roundKey;
                keyOffset = keyOffset + 4;
                offset = offset + 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t3 = data ^ roundKey;
                // keyOffset has now moved 16 bytes, one round key, for this pass.
                keyOffset = keyOffset + 4;

                // Columns are written from offset + 12 back down to offset, so offset ends at the
                // block start, ready for the next pass. Output column j takes the low byte of t_j,
                // the second byte of t_(j+1), the third of t_(j+2) and the top byte of t_(j+3),
                // indices mod 4, each through its own row of c_TZCA; for column 3 that is t3, t0,
                // t1, t2.
                value = c_BZCA.c_TZCA[0, (t3) & 0xff] ^
                             c_BZCA.c_TZCA[1, (t0 >> 8) & 0xff] ^
                             c_BZCA.c_TZCA[2, (t1 >> 16) & 0xff] ^
                             c_BZCA.c_TZCA[3, (t2 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset - 4;

                value = c_BZCA.c_TZCA[0, (t2) & 0xff] ^
                             c_BZCA.c_TZCA[1, (t3 >> 8) & 0xff] ^
                             c_BZCA.c_TZCA[2, (t0 >> 16) & 0xff] ^
                             c_BZCA.c_TZCA[3, (t1 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset - 4;

                value = c_BZCA.c_TZCA[0, (t1) & 0xff] ^
                             c_BZCA.c_TZCA[1, (t2 >> 8) & 0xff] ^
                             c_BZCA.c_TZCA[2, (t3 >> 16) & 0xff] ^
                             c_BZCA.c_TZCA[3, (t0 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset - 4;

                value = c_BZCA.c_TZCA[0, (t0) & 0xff] ^
                             c_BZCA.c_TZCA[1, (t1 >> 8) & 0xff] ^
                             c_BZCA.c_TZCA[2, (t2 >> 16) & 0xff] ^
                             c_BZCA.c_TZCA[3, (t3 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
            }

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t0 = data ^ roundKey;
            keyOffset = keyOffset + 4;
            offset = offset + 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t1 = data ^ roundKey;
            keyOffset = keyOffset + 4;
            offset = offset + 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t2 = data ^ roundKey;
            keyOffset = keyOffset + 4;
            offset = offset + 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t3 = data ^ roundKey;
            keyOffset = keyOffset + 4;

            // The last round uses row 0 of c_SZCA instead of the mixing tables and packs the four
            // substituted bytes into one word by shifting, with the same byte selection as the
            // loop.
            value = (uint)c_BZCA.c_SZCA[0, (t3) & 0xff] |
                   ((uint)c_BZCA.c_SZCA[0, (t0 >> 8) & 0xff] << 8) |
                   ((uint)c_BZCA.c_SZCA[0, (t1 >> 16) & 0xff] << 16) |
                   ((uint)c_BZCA.c_SZCA[0, (t2 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset - 4;

            value = (uint)c_BZCA.c_SZCA[0, (t2) & 0xff] |
                   ((uint)c_BZCA.c_SZCA[0, (t3 >> 8) & 0xff] << 8) |
                   ((uint)c_BZCA.c_SZCA[0, (t0 >> 16) & 0xff] << 16) |
                   ((uint)c_BZCA.c_SZCA[0, (t1 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset - 4;

            value = (uint)c_BZCA.c_SZCA[0, (t1) & 0xff] |
                   ((uint)c_BZCA.c_SZCA[0, (t2 >> 8) & 0xff] << 8) |
                   ((uint)c_BZCA.c_SZCA[0, (t3 >> 16) & 0xff] << 16) |
                   ((uint)c_BZCA.c_SZCA[0, (t0 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset - 4;

            value = (uint)c_BZCA.c_SZCA[0, (t0) & 0xff] |
                   ((uint)c_BZCA.c_SZCA[0, (t1 >> 8) & 0xff] << 8) |
                   ((uint)c_BZCA.c_SZCA[0, (t2 >> 16) & 0xff] << 16) |
                   ((uint)c_BZCA.c_SZCA[0, (t3 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);

            // Adds the last round key to the columns front to back; the whole encryption reads
            // (rounds + 1) * 16 key bytes, e.g. 176 at 10 rounds.
            for (int i = 0; i < 4; i++)
            {
                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                bytes = BitConverter.GetBytes((data ^ roundKey));
                bytes.CopyTo(block, offset);
                keyOffset = keyOffset + 4;
                offset = offset + 4;
            }
        }

        /// <summary>
        /// Decrypts the 16 bytes at offset in place, walking the transformed schedule in the second
        /// half of c_YRZ from its last word down to its first.
        /// </summary>
        protected override void c_LEA(byte[] block, int offset)
        {
            int keyOffset = 0;
            int round, t0, t1, t2, t3, data, roundKey;
            uint value;
            byte[] bytes = new byte[4];

            // keyOffset starts at c_LVDA >> 1, the same start c_YTDA copies to, then moves to the
            // last word of the last round key: at 10 rounds it adds (40 + 3) * 4 = 172 bytes, word
            // 43 of 44. offset moves to the last column because columns are read from 3 down to 0.
            keyOffset = c_LVDA >> 1;
            keyOffset += ((rounds * 4) + 3) * 4;
            offset = offset + 12;
            round = 1;

            // Runs rounds - 1 inverse rounds with rows 4 to 7 of c_TZCA. Columns are read downward
            // and written upward, so offset is back at the last column for the next pass. Output
            // column j takes bytes of t_j, t_(j-1), t_(j-2) and t_(j-3), mod 4, the opposite
            // rotation from c_WQA.
            for (; round < rounds; round++)
            {
                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t3 = data ^ roundKey;
                keyOffset = keyOffset - 4;
                offset = offset - 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t2 = data ^ roundKey;
                keyOffset = keyOffset - 4;
                offset = offset - 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t1 = data ^ roundKey;
                keyOffset = keyOffset - 4;
                offset = offset - 4;

                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                t0 = data ^ roundKey;
                keyOffset = keyOffset - 4;

                value = c_BZCA.c_TZCA[(4), (t0) & 0xff] ^
                        c_BZCA.c_TZCA[(5), (t3 >> 8) & 0xff] ^
                        c_BZCA.c_TZCA[(6), (t2 >> 16) & 0xff] ^
                        c_BZCA.c_TZCA[(7), (t1 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset + 4;

                value = c_BZCA.c_TZCA[(4), (t1) & 0xff] ^
                        c_BZCA.c_TZCA[(5), (t0 >> 8) & 0xff] ^
                        c_BZCA.c_TZCA[(6), (t3 >> 16) & 0xff] ^
                        c_BZCA.c_TZCA[(7), (t2 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset + 4;

                value = c_BZCA.c_TZCA[(4), (t2) & 0xff] ^
                        c_BZCA.c_TZCA[(5), (t1 >> 8) & 0xff] ^
                        c_BZCA.c_TZCA[(6), (t0 >> 16) & 0xff] ^
                        c_BZCA.c_TZCA[(7), (t3 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
                offset = offset + 4;

                value = c_BZCA.c_TZCA[(4), (t3) & 0xff] ^
                        c_BZCA.c_TZCA[(5), (t2 >> 8) & 0xff] ^
                        c_BZCA.c_TZCA[(6), (t1 >> 16) & 0xff] ^
                        c_BZCA.c_TZCA[(7), (t0 >> 24) & 0xff];
                bytes = BitConverter.GetBytes(value);
                bytes.CopyTo(block, offset);
            }

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t3 = data ^ roundKey;
            keyOffset = keyOffset - 4;
            offset = offset - 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t2 = data ^ roundKey;
            keyOffset = keyOffset - 4;
            offset = offset - 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t1 = data ^ roundKey;
            keyOffset = keyOffset - 4;
            offset = offset - 4;

            data = BitConverter.ToInt32(block, offset);
            roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
            t0 = data ^ roundKey;
            keyOffset = keyOffset - 4;

            // The final inverse round uses row 1 of c_SZCA with the same byte selection and leaves
            // offset at the last column.
            value = (uint)c_BZCA.c_SZCA[(1), (t0) & 0xff] |
                    ((uint)c_BZCA.c_SZCA[(1), (t3 >> 8) & 0xff] << 8) |
                    ((uint)c_BZCA.c_SZCA[(1), (t2 >> 16) & 0xff] << 16) |
                    ((uint)c_BZCA.c_SZCA[(1), (t1 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset + 4;

            value = (uint)c_BZCA.c_SZCA[(1), (t1) & 0xff] |
                    ((uint)c_BZCA.c_SZCA[(1), (t0 >> 8) & 0xff] << 8) |
                    ((uint)c_BZCA.c_SZCA[(1), (t3 >> 16) & 0xff] << 16) |
                    ((uint)c_BZCA.c_SZCA[(1), (t2 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset + 4;

            value = (uint)c_BZCA.c_SZCA[(1), (t2) & 0xff] |
                    ((uint)c_BZCA.c_SZCA[(1), (t1 >> 8) & 0xff] << 8) |
                    ((uint)c_BZCA.c_SZCA[(1), (t0 >> 16) & 0xff] << 16) |
                    ((uint)c_BZCA.c_SZCA[(1), (t3 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);
            offset = offset + 4;

            value = (uint)c_BZCA.c_SZCA[(1), (t3) & 0xff] |
                    ((uint)c_BZCA.c_SZCA[(1), (t2 >> 8) & 0xff] << 8) |
                    ((uint)c_BZCA.c_SZCA[(1), (t1 >> 16) & 0xff] << 16) |
                    ((uint)c_BZCA.c_SZCA[(1), (t0 >> 24) & 0xff] << 24);
            bytes = BitConverter.GetBytes(value);
            bytes.CopyTo(block, offset);

            // round is reused as a counter: the last four key words, the untransformed first round
            // key of the copy, are XORed into the columns from the last down to the first.
            round = 0;

            for (; round < 4; round++)
            {
                data = BitConverter.ToInt32(block, offset);
                roundKey = BitConverter.ToInt32(c_YRZ, keyOffset);
                bytes = BitConverter.GetBytes((data ^ roundKey));
                bytes.CopyTo(block, offset);
                offset = offset - 4;
                keyOffset = keyOffset - 4;
            }
        }

        /// <summary>
        /// Copies up to rounds - 6 key words (4, 6 or 8) into the schedule at word position row * 4
        /// + column, carrying row and column by reference so that successive calls append. At 12
        /// rounds, starting from 0,0, it fills row 0 and columns 0 and 1 of row 1, returning row 1,
        /// column 2. It stops once row passes rounds, so the last batch may be copied only in part.
        /// </summary>
        public void c_VTDA(byte[] key, ref int row, ref int column)
        {
            int word = 0;

            while (word < (rounds - 6) && row <= rounds)
            {
                while (word < (rounds - 6) && column < 4)
                {
                    Array.Copy(key, (word * 4), c_YRZ, (((row * 4) + column) * 4), 4);
                    word++;
                    column = column + 1;
                }

                // Only a full row advances row; a partial row keeps its column for the next call.
                if (column == 4)
                {
                    column = 0;
                    row = row + 1;
                }
            }
        }

        /// <summary>
        /// Expands the key in place in key, which always holds the current batch of rounds - 6
        /// words. Each pass derives the next batch from the previous one and c_VTDA appends it,
        /// until rounds + 1 round keys are written: 10 passes at 10 rounds, 8 at 12, 7 at 14. The
        /// caller's array is overwritten.
        /// </summary>
        public void c_XTDA(byte[] key)
        {
            // One rcon byte is used per pass, in order, so at most the first 10 are read.
            byte[] rcon = new byte[] {0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80, 0x1B, 0x36, 0x6c, 0xd8,
	                                    0xab, 0x4d, 0x9a, 0x2f, 0x5e, 0xbc, 0x63, 0xc6, 0x97, 0x35, 0x6a, 0xd4,
	                                    0xb3, 0x7d, 0xfa, 0xef, 0xc5, 0x91};
            int column, row, rconIndex, index, word;
            uint temp, previous, current;
            byte[] bytes = new byte[4];

            row = 0;
            column = 0;
            rconIndex = 0;

            // The first call stores the key words themselves as the opening round keys.
            c_VTDA(key, ref row, ref column);

            while (row <= rounds)
            {
                index = 0;
                // temp is the last word of the batch, at byte (rounds - 7) * 4, e.g. byte 12 at 10
                // rounds. Key byte 0 gets the substituted second byte of temp plus the pass's rcon
                // byte, byte 1 the third, byte 2 the fourth and byte 3 the first, all through row
                // 0 of c_SZCA.
                temp = BitConverter.ToUInt32(key, (rounds - 7) * 4);
                key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 8) & 0xff] ^ rcon[rconIndex]);
                index++;
                key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 16) & 0xff]);
                index++;
                key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 24)]);
                index++;
                key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp) & 0xff]);
                rconIndex++;

                // With 8 key words, word 4 also gets a substitution of word 3, with no rotation or
                // rcon, before words 5 to 7 chain on. Every other word is XORed with its
                // already-updated predecessor, which is why the order is ascending.
                if (rounds == 14)
                {
                    word = 1;

                    for (; word <= 3; word++)
                    {
                        previous = BitConverter.ToUInt32(key, (word - 1) * 4);
                        current = BitConverter.ToUInt32(key, word * 4);
                        bytes = BitConverter.GetBytes((current ^ previous));
                        bytes.CopyTo(key, word * 4);
                    }

                    index = 4 * 4;
                    temp = BitConverter.ToUInt32(key, 3 * 4);
                    key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp) & 0xff]);
                    index++;
                    key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 8) & 0xff]);
                    index++;
                    key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 16) & 0xff]);
                    index++;
                    key[index] ^= (byte)(c_BZCA.c_SZCA[0, (temp >> 24)]);

                    word = (4 + 1);

                    for (; word <= (4 + 3); word++)
                    {
                        previous = BitConverter.ToUInt32(key, (word - 1) * 4);
                        current = BitConverter.ToUInt32(key, word * 4);
                        bytes = BitConverter.GetBytes((current ^ previous));
                        bytes.CopyTo(key, word * 4);
                    }
                }
                else
                {
                    word = 1;

                    for (; word <= (rounds - 7); word++)
                    {
                        previous = BitConverter.ToUInt32(key, (word - 1) * 4);
                        current = BitConverter.ToUInt32(key, word * 4);
                        bytes = BitConverter.GetBytes((current ^ previous));
                        bytes.CopyTo(key, word * 4);
                    }
                }

                // Appends this batch; the loop ends once row passes rounds.
                c_VTDA(key, ref row, ref column);
            }                
        }

        /// <summary>
        /// Builds the decryption schedule. The first half of c_YRZ is copied into the second half,
        /// then each word from the copy's second round key through its second-to-last one is
        /// replaced by four c_UZCA lookups combined by XOR, three of them passed through
        /// c_P2CA.c_GWA with 8, 16 and 24. The copy's first and last round keys stay as they are,
        /// and c_LEA uses them for its first and last key additions.
        /// </summary>
        public void c_YTDA()
        {
            int i;
            int keyOffset = c_LVDA >> 1;
            Array.Copy(c_YRZ, 0, c_YRZ, keyOffset, keyOffset);
            keyOffset += 16;

            // Covers rounds * 4 - 4 words, e.g. 36 at 10 rounds, i.e. round keys 1 to 9; c_XTDA
            // must already have filled the first half.
            for (i = 0; i <= (rounds * 4) - 5; i++)
            {
                uint word = BitConverter.ToUInt32(c_YRZ, keyOffset);
                uint mixed = (c_BZCA.c_UZCA[(word) & 0xff]) ^
                        ((uint)c_P2CA.c_GWA((c_BZCA.c_UZCA[(word >> 8) & 0xff]), 8)) ^
                        ((uint)c_P2CA.c_GWA((c_BZCA.c_UZCA[(word >> 16) & 0xff]), 16)) ^
                        ((uint)c_P2CA.c_GWA((c_BZCA.c_UZCA[(word >> 24)]), 24));
                byte[] bytes = BitConverter.GetBytes(mixed);
                bytes.CopyTo(c_YRZ, keyOffset);
                keyOffset += 4;
            }
        }

        /// <summary>
        /// Order matters: rounds must be known before expansion, and c_YTDA copies what c_XTDA
        /// wrote.
        /// </summary>
        public override void c_G8(byte[] key, int keyLength, byte[] initializationVector)
        {
            byte[] keyBuffer = new byte[32];

            c_WTDA(keyLength);

            // keyLength up to 16 gives 10 rounds, up to 24 gives 12, and anything larger gives 14.
            // For example, 20 gives 12 rounds and 6 key words, so bytes 20 to 23 of the buffer
            // stay zero.
            if (keyLength <= 16)
            {
                rounds = 10;
            }
            else if (keyLength <= 24)
            {
                rounds = 12;
            }
            else
            {
                rounds = 14;
            }

            // Expansion runs on this 32-byte copy, so the caller's key array is not changed; a key
            // array longer than 32 bytes makes CopyTo throw.
            key.CopyTo(keyBuffer, 0);
            c_XTDA(keyBuffer);
            c_YTDA();
            keyBuffer.Initialize();
            c_ZTDA(initializationVector);
        }
    }
}
