/*
 * Encrypts and decrypts single 16-byte AES blocks in place, using a key schedule held in the base
 * class's get_User() buffer and table lookups for each round. Initialize picks 10, 12 or 14 rounds
 * from the key length. ExpandKey then fills the encryption round keys through CopyRoundKeys.
 * ComputeDecryptionKey copies those keys into the second half of the buffer and transforms the
 * inner ones. EncryptBlock walks the first half forward and DecryptBlock walks the second half
 * backward. Initialize must run before either block method, because both read the rounds field
 * that it sets.
 */
using System;

class AesCipher : BlockCipher
{
    /// <summary>
    /// Round count set by Initialize (10, 12 or 14). The key has rounds - 6 words, and the schedule
    /// holds rounds + 1 round keys of four words each.
    /// </summary>
    private int rounds;

    public AesCipher(byte[] key) : base(key)
    {
    }

    /// <summary>
    /// 480 bytes is two 240-byte schedules of 15 round keys × 16 bytes, which is what 14 rounds
    /// need.
    /// </summary>
    public override void GetSizes(ref int blockSize, ref int keySize, ref int bufferSize)
    {
        blockSize = 16;
        keySize = 32;
        bufferSize = 480;
    }

    /// <summary>
    /// Runs rounds - 1 full rounds, then a final round through AesSBox, then a last key XOR, so it
    /// consumes rounds + 1 round keys. With rounds = 10, keyOffset ends at 176.
    /// </summary>
    protected override void EncryptBlock(byte[] block, int offset)
    {
        int round, s0, s1, s2, s3;
        int keyOffset = 0;

        // Each pass reads all four state words before it writes any, which lets the block be
        // overwritten in place. offset climbs to word 3 while reading and steps back to word 0
        // while writing, so every pass starts where the previous one began.
        for (round = 2; round <= rounds; round++)
        {
            s0 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset += 4; offset += 4;

            s1 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset += 4; offset += 4;

            s2 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset += 4; offset += 4;

            s3 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset += 4;


            // Output words are written from last to first; this one is word 3. It combines byte 0
            // of s3, byte 1 of s0, byte 2 of s1 and byte 3 of s2, where byte k is bits 8k to 8k+7
            // of the host-order word. The rotating choice of source word is what moves bytes
            // between columns.
            BitConverter.GetBytes(
                CipherTables.AesRoundTables[0, (uint)(s3 >> 0) & 0xff] ^
                CipherTables.AesRoundTables[1, (uint)(s0 >> 8) & 0xff] ^
                CipherTables.AesRoundTables[2, (uint)(s1 >> 16) & 0xff] ^
                CipherTables.AesRoundTables[3, (uint)(s2 >> 24) & 0xff]).CopyTo(block, offset);
            offset -= 4;

            BitConverter.GetBytes(
                CipherTables.AesRoundTables[0, (uint)(s2 >> 0) & 0xff] ^
                CipherTables.AesRoundTables[1, (uint)(s3 >> 8) & 0xff] ^
                CipherTables.AesRoundTables[2, (uint)(s0 >> 16) & 0xff] ^
                CipherTables.AesRoundTables[3, (uint)(s1 >> 24) & 0xff]).CopyTo(block, offset);
            offset -= 4;

            BitConverter.GetBytes(
                CipherTables.AesRoundTables[0, (uint)(s1 >> 0) & 0xff] ^
                CipherTables.AesRoundTables[1, (uint)(s2 >> 8) & 0xff] ^
                CipherTables.AesRoundTables[2, (uint)(s3 >> 16) & 0xff] ^
                CipherTables.AesRoundTables[3, (uint)(s0 >> 24) & 0xff]).CopyTo(block, offset);
            offset -= 4;

            BitConverter.GetBytes(
                CipherTables.AesRoundTables[0, (uint)(s0 >> 0) & 0xff] ^
                CipherTables.AesRoundTables[1, (uint)(s1 >> 8) & 0xff] ^
                CipherTables.AesRoundTables[2, (uint)(s2 >> 16) & 0xff] ^
                CipherTables.AesRoundTables[3, (uint)(s3 >> 24) & 0xff]).CopyTo(block, offset);
        }

        // Final round: the same key XOR and byte selection, but each output byte comes straight
        // from AesSBox row 0 and is packed with shifts instead of going through the AesRoundTables
        // lookups.
        s0 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset += 4; offset += 4;

        s1 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset += 4; offset += 4;

        s2 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset += 4; offset += 4;

        s3 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset += 4;

        BitConverter.GetBytes(
            CipherTables.AesSBox[0, (uint)(s3 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[0, (uint)(s0 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[0, (uint)(s1 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[0, (uint)(s2 >> 24) & 0xff] << 24).CopyTo(block, offset);
        offset -= 4;

        BitConverter.GetBytes(
            CipherTables.AesSBox[0, (uint)(s2 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[0, (uint)(s3 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[0, (uint)(s0 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[0, (uint)(s1 >> 24) & 0xff] << 24).CopyTo(block, offset);
        offset -= 4;

        BitConverter.GetBytes(
            CipherTables.AesSBox[0, (uint)(s1 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[0, (uint)(s2 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[0, (uint)(s3 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[0, (uint)(s0 >> 24) & 0xff] << 24).CopyTo(block, offset);
        offset -= 4;

        BitConverter.GetBytes(
            CipherTables.AesSBox[0, (uint)(s0 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[0, (uint)(s1 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[0, (uint)(s2 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[0, (uint)(s3 >> 24) & 0xff] << 24).CopyTo(block, offset);

        // keyOffset now points at round key number rounds, and offset is back at word 0, so this
        // loop moves forward XORing all four words.
        for (int word = 0; word < 4; word++)
        {
			BitConverter.GetBytes(BitConverter.ToInt32(block, offset) ^ 
                                  BitConverter.ToInt32(get_User(), keyOffset)).CopyTo(block, offset);
            keyOffset += 4; offset += 4;
		}
	}

    /// <summary>
    /// Walks the decryption schedule from round key rounds down to round key 0. Each pass reads
    /// state words last to first and writes them first to last, which leaves offset on word 3; the
    /// final XOR loop then steps both offsets back down.
    /// </summary>
    protected override void DecryptBlock(byte[] block, int offset)
    {
        int keyOffset = 0;

        // Points keyOffset at the last word of round key rounds, measured from half of
        // get_UserSize(), and offset at word 3 of the block. With a 480-byte buffer and rounds =
        // 10 this is 240 + 43 × 4 = 412.
        keyOffset = get_UserSize() >> 1; keyOffset += (((rounds << 2) + 3) << 2); offset += (3 << 2);

        int round, s0, s1, s2, s3;

        // Runs rounds - 1 full rounds with table rows 4 to 7. After the four reads, keyOffset has
        // dropped 16 bytes onto the last word of the previous round key.
        for (round = 1; round < rounds; round++)
        {
            s3 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset -= 4; offset -= 4;

            s2 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset -= 4; offset -= 4;

            s1 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset -= 4; offset -= 4;

            s0 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
            keyOffset -= 4;

            BitConverter.GetBytes(CipherTables.AesRoundTables[4, (uint)(s0) & 0xff] ^
            CipherTables.AesRoundTables[5, (uint)(s3 >> 8) & 0xff] ^
            CipherTables.AesRoundTables[6, (uint)(s2 >> 16) & 0xff] ^
            CipherTables.AesRoundTables[7, (uint)(s1 >> 24) & 0xff]).CopyTo(block, offset);
			offset += 4;

            BitConverter.GetBytes(CipherTables.AesRoundTables[4, (uint)(s1) & 0xff] ^
            CipherTables.AesRoundTables[5, (uint)(s0 >> 8) & 0xff] ^
            CipherTables.AesRoundTables[6, (uint)(s3 >> 16) & 0xff] ^
            CipherTables.AesRoundTables[7, (uint)(s2 >> 24) & 0xff]).CopyTo(block, offset);
			offset += 4;

            BitConverter.GetBytes(CipherTables.AesRoundTables[4, (uint)(s2) & 0xff] ^
            CipherTables.AesRoundTables[5, (uint)(s1 >> 8) & 0xff] ^
            CipherTables.AesRoundTables[6, (uint)(s0 >> 16) & 0xff] ^
            CipherTables.AesRoundTables[7, (uint)(s3 >> 24) & 0xff]).CopyTo(block, offset);
			offset += 4;

            BitConverter.GetBytes(CipherTables.AesRoundTables[4, (uint)(s3) & 0xff] ^
            CipherTables.AesRoundTables[5, (uint)(s2 >> 8) & 0xff] ^
            CipherTables.AesRoundTables[6, (uint)(s1 >> 16) & 0xff] ^
            CipherTables.AesRoundTables[7, (uint)(s0 >> 24) & 0xff]).CopyTo(block, offset);
        }

        // Final inverse round uses AesSBox row 1 with round key 1, the last of the keys that
        // ComputeDecryptionKey transformed.
        s3 = BitConverter.ToInt32(block, offset) ^
                BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset -= 4; offset -= 4;

        s2 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset -= 4; offset -= 4;

        s1 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset -= 4; offset -= 4;

        s0 = BitConverter.ToInt32(block, offset) ^
            BitConverter.ToInt32(get_User(), keyOffset);
        keyOffset -= 4;

        BitConverter.GetBytes(CipherTables.AesSBox[1, (uint)(s0 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[1, (uint)(s3 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[1, (uint)(s2 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[1, (uint)(s1 >> 24) & 0xff] << 24).CopyTo(block, offset);
		
        offset += 4;
		
        BitConverter.GetBytes(CipherTables.AesSBox[1, (uint)(s1 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[1, (uint)(s0 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[1, (uint)(s3 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[1, (uint)(s2 >> 24) & 0xff] << 24).CopyTo(block, offset);
		
        offset += 4;
		
        BitConverter.GetBytes(CipherTables.AesSBox[1, (uint)(s2 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[1, (uint)(s1 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[1, (uint)(s0 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[1, (uint)(s3 >> 24) & 0xff] << 24).CopyTo(block, offset);
		
        offset += 4;
		
        BitConverter.GetBytes(CipherTables.AesSBox[1, (uint)(s3 >> 0) & 0xff] |
            (uint)CipherTables.AesSBox[1, (uint)(s2 >> 8) & 0xff] << 8 |
            (uint)CipherTables.AesSBox[1, (uint)(s1 >> 16) & 0xff] << 16 |
            (uint)CipherTables.AesSBox[1, (uint)(s0 >> 24) & 0xff] << 24).CopyTo(block, offset);

        // XORs round key 0, which ComputeDecryptionKey leaves as copied, moving from word 3 back
        // to word 0; round is reused here as a plain counter.
        for (round = 0; round < 4; round++)
        {
			BitConverter.GetBytes(BitConverter.ToInt32(block, offset) ^ 
                                  BitConverter.ToInt32(get_User(), keyOffset)).CopyTo(block, offset);
            offset -= 4; keyOffset -= 4;
		}

    }

    /// <summary>
    /// Appends up to rounds - 6 words from the key buffer into get_User(), where row is the round
    /// key and column is the word within it. row and column are passed by ref so that a batch
    /// ending partway through a round key resumes there on the next call. Example: with rounds = 12
    /// (6 words), the first call fills row 0 and columns 0–1 of row 1, leaving row = 1 and column =
    /// 2. Copying stops once row passes rounds, so the last batch can be cut short.
    /// </summary>
    public void CopyRoundKeys(byte[] key, ref int row, ref int column)    
    {
        int word = 0;

        while (word < rounds - 6 && row <= rounds)
        {
            while (word < rounds - 6 && column < 4)
            {
                // The shift binds after the addition, so the destination byte is (row × 4 +
                // column) × 4.
                Array.Copy(key, word << 2, 
                               get_User(), 
                               (row << 2) + column << 2, 
                               4);
                word++;
                column++;
            }

            if (column == 4)
            { 
                column = 0;
                row++;
            }
        }
    }

    /// <summary>
    /// Expands the key in place. key holds the latest rounds - 6 words, each pass derives the next
    /// batch from them, and CopyRoundKeys appends that batch until round keys 0 to rounds are
    /// filled. The first batch is the key itself. Because key is overwritten, Initialize passes a
    /// copy.
    /// </summary>
    public void ExpandKey(byte[] key)
    {
        // Indexed by constantIndex, which advances once per pass.
        byte[] roundConstants = { 0x01, 0x02, 0x04, 0x08, 0x10, 
                       0x20, 0x40, 0x80, 0x1b, 0x36, 
                       0x6c, 0xD8, 0xab, 0x4d, 0x9a, 
                       0x2f, 0x5e, 0xbc, 0x63, 0xc6, 
                       0x97, 0x35, 0x6a, 0xD4, 0xb3, 
                       0x7d, 0xfa, 0xef, 0xc5, 0x91 };

        int column, constantIndex, index, row = 0, word = 0;

        column = 0; constantIndex = 0;        

        CopyRoundKeys(key, ref row, ref column);

        while (row <= rounds)
        {
            index = 0;

            // temp is the last key word, at byte (rounds - 7) × 4: that is 12 for 10 rounds, 20
            // for 12 and 28 for 14.
            uint temp = BitConverter.ToUInt32(key, (rounds - 7) << 2);

            // Byte i of word 0 is XORed with the S-box value of byte i + 1 of temp, wrapping to
            // byte 0, which rotates the word by one byte before substitution. Only byte 0 also
            // takes the round constant.
            key[index] = (byte)(key[index] ^ CipherTables.AesSBox[0, (temp >> 8) & 0xff] ^ roundConstants[constantIndex]); index++;
            key[index] = (byte)(key[index] ^ CipherTables.AesSBox[0, (temp >> 16) & 0xff]); index++;
            key[index] = (byte)(key[index] ^ CipherTables.AesSBox[0, (temp >> 24) & 0xff]); index++;
            key[index] = (byte)(key[index] ^ CipherTables.AesSBox[0, temp & 0xff]); constantIndex++;
   
            // With 14 rounds the key has 8 words. Word 4 then takes a plain S-box substitution of
            // the updated word 3, with no rotation or constant, before words 5 to 7 are chained.
            // The other sizes only chain words 1 to rounds - 7.
            if (rounds == 14)
            {
                // Each word is XORed with the already-updated word before it, so the loop must run
                // upward.
                for (word = 1; word <= 3; word++)
                {
                    uint previous = (BitConverter.ToUInt32(key, (word - 1) << 2));
					BitConverter.GetBytes(BitConverter.ToUInt32(key, word << 2) ^ previous).CopyTo(key, word << 2);
				}
                index = 16;

                temp = (BitConverter.ToUInt32(key, 12));
                key[index] = (byte)(key[index] ^ (CipherTables.AesSBox[0, temp & 0xff])); index++;
                key[index] = (byte)(key[index] ^ (CipherTables.AesSBox[0, (temp >> 8) & 0xff])); index++;
                key[index] = (byte)(key[index] ^ (CipherTables.AesSBox[0, (temp >> 16) & 0xff])); index++;
                key[index] = (byte)(key[index] ^ (CipherTables.AesSBox[0, (temp >> 24)]));
                
                for (word = 5; word <= 7; word++)
                {
                    uint previous = (BitConverter.ToUInt32(key, (word - 1) << 2));
					BitConverter.GetBytes(BitConverter.ToUInt32(key, word << 2) ^ previous).CopyTo(key, word << 2);
				}
            }
            else
            {
                for (word = 1; word <= rounds - 7; word++)
                {
					uint previous = (BitConverter.ToUInt32(key, (word - 1) << 2));
					BitConverter.GetBytes(BitConverter.ToUInt32(key, word << 2) ^ previous).CopyTo(key, word << 2);
				}
            }      
            CopyRoundKeys(key, ref row, ref column);
        }
    }

    /// <summary>
    /// Copies the whole encryption schedule into the second half of the buffer, keeping its forward
    /// order, since DecryptBlock walks it backward. Every word of round keys 1 to rounds - 1 is
    /// then rewritten through AesInverseMixTable. Round keys 0 and rounds stay as copied, matching
    /// the plain XORs at the start and end of DecryptBlock.
    /// </summary>
    public void ComputeDecryptionKey()
    {
        int word;
        int offset = get_UserSize() >> 1;
        Array.Copy(get_User(), 0, get_User(), offset, offset); offset += 16;
        // Covers (rounds << 2) - 4 words starting 16 bytes in; for rounds = 10 that is words 0 to
        // 35, which are round keys 1 to 9.
        for (word = 0; word <= (rounds << 2) - 5; word++)
        {
            uint value = BitConverter.ToUInt32(get_User(), offset);
			// Each byte of the word is looked up separately. Bytes 1 to 3 are then passed through
			// BitUtil.RotateLeft by 8, 16 or 24 before the four results are XORed.
			BitConverter.GetBytes(CipherTables.AesInverseMixTable[value & 0xff] ^ 
                                  (uint)BitUtil.RotateLeft(CipherTables.AesInverseMixTable[(value >> 8) & 0xff], 8) ^ 
                                  (uint)BitUtil.RotateLeft(CipherTables.AesInverseMixTable[(value >> 16) & 0xff], 16) ^ 
                                  (uint)BitUtil.RotateLeft(CipherTables.AesInverseMixTable[(value >> 24)], 24)).CopyTo(get_User(), offset);
			offset += 4;
		}
    }

    /// <summary>
    /// Order matters: rounds must be set before ExpandKey, and ComputeDecryptionKey copies what
    /// ExpandKey wrote.
    /// </summary>
    public override void Initialize(byte[] key, int keyLength, byte[] iv)
    {
        byte[] keyBuffer = new byte[32];

        SetKeySize(keyLength);

        // Key lengths up to 16 get 10 rounds, 17 to 24 get 12, and anything longer gets 14.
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

        // The whole key array is copied into the 32-byte buffer. An array longer than 32 bytes
        // makes CopyTo throw, and any bytes past the end of a shorter array keep their zero value.
        key.CopyTo(keyBuffer, 0);
        ExpandKey(keyBuffer);
        ComputeDecryptionKey();
        keyBuffer.Initialize();
        SetInitializationVector(iv);
    }    
}
