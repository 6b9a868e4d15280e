/// <summary>
/// Runs the AES block cipher for the block-cipher base class, with a 16-byte block, keys of up to
/// 32 bytes and a 480-byte schedule. The first half of the schedule holds the encryption round keys
/// and the second half holds the decryption round keys. Initialize picks 10, 12 or 14 rounds from
/// the key length. ExpandKey then fills the first half through StoreKeyWords, and
/// BuildDecryptionSchedule derives the second half from it. EncryptBlock reads the first half
/// forward and DecryptBlock reads the second half backward, both changing one block in place with
/// the AesTables lookups.
/// </summary>
internal class AesTransformModule : BlockCipherTransformModule {
	/// <summary>
	/// Round count of 10, 12 or 14, set by Initialize. StoreKeyWords, ExpandKey and both block
	/// methods take their word counts and loop bounds from it, so it must be set before the
	/// schedule is built.
	/// </summary>
	private int _rounds;
	public AesTransformModule(byte[] key) : base(key) {
	}
	/// <summary>
	/// The base constructor calls this before this class's constructor body runs, so the sizes are
	/// constants and must not depend on instance state. 480 bytes holds two schedules of 15 round
	/// keys of 16 bytes each, enough for 14 rounds.
	/// </summary>
	public override void GetSizes(ref int blockSize, ref int keySize, ref int scheduleSize) {
		blockSize = 16;
		keySize = 32;
		scheduleSize = 480;
	}
	/// <summary>
	/// Encrypts the 16 bytes at block[offset] in place, reading words in the platform's byte order.
	/// Each loop pass xors the four words with the next round key, then writes four combined
	/// RoundTables lookups back from the last word to the first, so offset returns to its start.
	/// The loop runs _rounds - 1 times (13 for 14 rounds); with the last round and the final key
	/// addition, (_rounds + 1) * 16 bytes of key are used, 240 for 14 rounds.
	/// </summary>
	protected override void EncryptBlock(byte[] block, int offset) {
		int round;
		int word0;
		int word1;
		int word2;
		int word3;
		int keyOffset = 0;
		int blockWord;
		int keyWord;
		uint result;
		byte[] bytes = new byte[4];
		for (round = 2; round <= _rounds; round++) {
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word0 = blockWord ^ keyWord;
			keyOffset += 4;
			offset += 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word1 = blockWord ^ keyWord;
			keyOffset += 4;
			offset += 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word2 = blockWord ^ keyWord;
			keyOffset += 4;
			offset += 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word3 = blockWord ^ keyWord;
			keyOffset += 4;
			// Each output word takes one byte from each of the four words, rotating one word per
			// byte position: the word written at offset + 12 uses word3's low byte, then bytes 1,
			// 2 and 3 of word0, word1 and word2.
			result = AesTables.RoundTables[0, word3 & 255] ^ AesTables.RoundTables[1, word0 >> 8 & 255] ^ AesTables.RoundTables[2, word1 >> 16 & 255] ^ AesTables.RoundTables[3, word2 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset -= 4;
			result = AesTables.RoundTables[0, word2 & 255] ^ AesTables.RoundTables[1, word3 >> 8 & 255] ^ AesTables.RoundTables[2, word0 >> 16 & 255] ^ AesTables.RoundTables[3, word1 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset -= 4;
			result = AesTables.RoundTables[0, word1 & 255] ^ AesTables.RoundTables[1, word2 >> 8 & 255] ^ AesTables.RoundTables[2, word3 >> 16 & 255] ^ AesTables.RoundTables[3, word0 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset -= 4;
			result = AesTables.RoundTables[0, word0 & 255] ^ AesTables.RoundTables[1, word1 >> 8 & 255] ^ AesTables.RoundTables[2, word2 >> 16 & 255] ^ AesTables.RoundTables[3, word3 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
		}
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word0 = blockWord ^ keyWord;
		keyOffset += 4;
		offset += 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word1 = blockWord ^ keyWord;
		keyOffset += 4;
		offset += 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word2 = blockWord ^ keyWord;
		keyOffset += 4;
		offset += 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word3 = blockWord ^ keyWord;
		keyOffset += 4;
		// Last round: only the SBoxes row 0 substitution, reassembled with the same byte selection
		// as the loop but with no table mixing.
		result = AesTables.SBoxes[0, word3 & 255] | (uint)AesTables.SBoxes[0, word0 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[0, word1 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[0, word2 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset -= 4;
		result = AesTables.SBoxes[0, word2 & 255] | (uint)AesTables.SBoxes[0, word3 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[0, word0 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[0, word1 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset -= 4;
		result = AesTables.SBoxes[0, word1 & 255] | (uint)AesTables.SBoxes[0, word2 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[0, word3 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[0, word0 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset -= 4;
		result = AesTables.SBoxes[0, word0 & 255] | (uint)AesTables.SBoxes[0, word1 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[0, word2 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[0, word3 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		for (int i = 0; i < 4; i++) {
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			bytes = System.BitConverter.GetBytes(blockWord ^ keyWord);
			bytes.CopyTo(block, offset);
			keyOffset += 4;
			offset += 4;
		}
	}
	/// <summary>
	/// Undoes EncryptBlock by reading the second half of KeySchedule backward. keyOffset starts at
	/// that half's last word and offset at the block's last word, and words are read from last to
	/// first but written from first to last. The loop runs _rounds - 1 times with RoundTables rows
	/// 4 to 7. The last round then uses SBoxes row 1, and the final key words are added while
	/// walking back down the block.
	/// </summary>
	protected override void DecryptBlock(byte[] block, int offset) {
		int keyOffset = 0;
		int round;
		int word0;
		int word1;
		int word2;
		int word3;
		int blockWord;
		int keyWord;
		uint result;
		byte[] bytes = new byte[4];
		keyOffset = ScheduleSize >> 1;
		// Moves to the last round-key word: for 10 rounds, 240 + (43 * 4) = 412; for 14 rounds,
		// 240 + 236 = 476.
		keyOffset += (_rounds * 4 + 3) * 4;
		offset += 12;
		round = 1;
		for (; round < _rounds; round++) {
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word3 = blockWord ^ keyWord;
			keyOffset -= 4;
			offset -= 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word2 = blockWord ^ keyWord;
			keyOffset -= 4;
			offset -= 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word1 = blockWord ^ keyWord;
			keyOffset -= 4;
			offset -= 4;
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			word0 = blockWord ^ keyWord;
			keyOffset -= 4;
			// Each output word draws its bytes from the input words in the opposite rotation to
			// EncryptBlock.
			result = AesTables.RoundTables[4, word0 & 255] ^ AesTables.RoundTables[5, word3 >> 8 & 255] ^ AesTables.RoundTables[6, word2 >> 16 & 255] ^ AesTables.RoundTables[7, word1 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset += 4;
			result = AesTables.RoundTables[4, word1 & 255] ^ AesTables.RoundTables[5, word0 >> 8 & 255] ^ AesTables.RoundTables[6, word3 >> 16 & 255] ^ AesTables.RoundTables[7, word2 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset += 4;
			result = AesTables.RoundTables[4, word2 & 255] ^ AesTables.RoundTables[5, word1 >> 8 & 255] ^ AesTables.RoundTables[6, word0 >> 16 & 255] ^ AesTables.RoundTables[7, word3 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
			offset += 4;
			result = AesTables.RoundTables[4, word3 & 255] ^ AesTables.RoundTables[5, word2 >> 8 & 255] ^ AesTables.RoundTables[6, word1 >> 16 & 255] ^ AesTables.RoundTables[7, word0 >> 24 & 255];
			bytes = System.BitConverter.GetBytes(result);
			bytes.CopyTo(block, offset);
		}
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word3 = blockWord ^ keyWord;
		keyOffset -= 4;
		offset -= 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word2 = blockWord ^ keyWord;
		keyOffset -= 4;
		offset -= 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word1 = blockWord ^ keyWord;
		keyOffset -= 4;
		offset -= 4;
		blockWord = System.BitConverter.ToInt32(block, offset);
		keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
		word0 = blockWord ^ keyWord;
		keyOffset -= 4;
		result = AesTables.SBoxes[1, word0 & 255] | (uint)AesTables.SBoxes[1, word3 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[1, word2 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[1, word1 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset += 4;
		result = AesTables.SBoxes[1, word1 & 255] | (uint)AesTables.SBoxes[1, word0 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[1, word3 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[1, word2 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset += 4;
		result = AesTables.SBoxes[1, word2 & 255] | (uint)AesTables.SBoxes[1, word1 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[1, word0 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[1, word3 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		offset += 4;
		result = AesTables.SBoxes[1, word3 & 255] | (uint)AesTables.SBoxes[1, word2 >> 8 & 255] << 8 | (uint)AesTables.SBoxes[1, word1 >> 16 & 255] << 16 | (uint)AesTables.SBoxes[1, word0 >> 24 & 255] << 24;
		bytes = System.BitConverter.GetBytes(result);
		bytes.CopyTo(block, offset);
		// offset now points at the block's last word, so the final key addition walks backward in
		// step with keyOffset.
		round = 0;
		for (; round < 4; round++) {
			blockWord = System.BitConverter.ToInt32(block, offset);
			keyWord = System.BitConverter.ToInt32(KeySchedule, keyOffset);
			bytes = System.BitConverter.GetBytes(blockWord ^ keyWord);
			bytes.CopyTo(block, offset);
			offset -= 4;
			keyOffset -= 4;
		}
	}
	/// <summary>
	/// Appends _rounds - 6 words (4, 6 or 8) from the start of key into KeySchedule at word
	/// position row * 4 + column, wrapping column at 4 and advancing row. row and column are passed
	/// by ref, so each call from ExpandKey continues where the last one stopped. Copying stops once
	/// row passes _rounds, so the last call may store only part of key. Example: with 12 rounds,
	/// the first call stores 6 words and leaves row 1, column 2.
	/// </summary>
	public void StoreKeyWords(byte[] key, ref int row, ref int column) {
		int index = 0;
		while (index < _rounds - 6 && row <= _rounds) {
			while (index < _rounds - 6 && column < 4) {
				System.Array.Copy(key, index * 4, KeySchedule, (row * 4 + column) * 4, 4);
				index++;
				column = column + 1;
			}
			if (column == 4) {
				column = 0;
				row = row + 1;
			}
		}
	}
	/// <summary>
	/// Fills the encryption half of KeySchedule by rolling a window of _rounds - 6 words over key,
	/// overwriting key in place, so callers pass a scratch copy. Each pass turns the window into
	/// the next schedule words. Word 0 is xored with the S-box of the last word rotated by one
	/// byte, plus a round constant. Each later word is xored with the word before it. StoreKeyWords
	/// appends the window until row passes _rounds.
	/// </summary>
	public void ExpandKey(byte[] key) {
		// One entry is used per pass of the loop below, xored into byte 0 only: 10 rounds use 10
		// entries, 12 rounds use 8 and 14 rounds use 7.
		byte[] roundConstants = new byte[]{
			1,
			2,
			4,
			8,
			16,
			32,
			64,
			128,
			27,
			54,
			108,
			216,
			171,
			77,
			154,
			47,
			94,
			188,
			99,
			198,
			151,
			53,
			106,
			212,
			179,
			125,
			250,
			239,
			197,
			145
		};
		int column;
		int row;
		int constantIndex;
		int index;
		int word;
		uint lastWord;
		uint previous;
		uint current;
		byte[] bytes = new byte[4];
		row = 0;
		column = 0;
		constantIndex = 0;
		StoreKeyWords(key, ref row, ref column);
		while (row <= _rounds) {
			index = 0;
			// Byte offset of the window's last word: 12, 20 or 28 for 10, 12 or 14 rounds.
			lastWord = System.BitConverter.ToUInt32(key, (_rounds - 7) * 4);
			key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 8 & 255] ^ roundConstants[constantIndex]);
			index++;
			key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 16 & 255]);
			index++;
			key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 24]);
			index++;
			key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord & 255]);
			constantIndex++;
			// For 8-word keys only, word 4 is first xored with the unrotated S-box of word 3 and
			// gets no round constant; words 5 to 7 then each take in the word before.
			if (_rounds == 14) {
				word = 1;
				for (; word <= 3; word++) {
					previous = System.BitConverter.ToUInt32(key, (word - 1) * 4);
					current = System.BitConverter.ToUInt32(key, word * 4);
					bytes = System.BitConverter.GetBytes(current ^ previous);
					bytes.CopyTo(key, word * 4);
				}
				index = 16;
				lastWord = System.BitConverter.ToUInt32(key, 12);
				key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord & 255]);
				index++;
				key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 8 & 255]);
				index++;
				key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 16 & 255]);
				index++;
				key[index] = (byte)(key[index] ^ AesTables.SBoxes[0, lastWord >> 24]);
				word = 5;
				for (; word <= 7; word++) {
					previous = System.BitConverter.ToUInt32(key, (word - 1) * 4);
					current = System.BitConverter.ToUInt32(key, word * 4);
					bytes = System.BitConverter.GetBytes(current ^ previous);
					bytes.CopyTo(key, word * 4);
				}
			} else {
				word = 1;
				// For 4- and 6-word keys, each word after the first takes in the one before it;
				// for 10 rounds these are words 1 to 3.
				for (; word <= _rounds - 7; word++) {
					previous = System.BitConverter.ToUInt32(key, (word - 1) * 4);
					current = System.BitConverter.ToUInt32(key, word * 4);
					bytes = System.BitConverter.GetBytes(current ^ previous);
					bytes.CopyTo(key, word * 4);
				}
			}
			StoreKeyWords(key, ref row, ref column);
		}
	}
	/// <summary>
	/// Must run after ExpandKey. Copies the encryption half into the second half, then runs each
	/// round-key word except the first and last four through InverseMixTable, so DecryptBlock can
	/// use RoundTables rows 4 to 7 directly. The loop covers _rounds * 4 - 4 words starting 16
	/// bytes into the half: words 4 to 55 for 14 rounds, or 4 to 39 for 10 rounds.
	/// </summary>
	public void BuildDecryptionSchedule() {
		int index;
		int offset = ScheduleSize >> 1;
		System.Array.Copy(KeySchedule, 0, KeySchedule, offset, offset);
		offset += 16;
		for (index = 0; index <= _rounds * 4 - 5; index++) {
			uint word = System.BitConverter.ToUInt32(KeySchedule, offset);
			uint mixed = AesTables.InverseMixTable[word & 255] ^ (uint)ByteUtils.RotateLeft(AesTables.InverseMixTable[word >> 8 & 255], 8) ^ (uint)ByteUtils.RotateLeft(AesTables.InverseMixTable[word >> 16 & 255], 16) ^ (uint)ByteUtils.RotateLeft(AesTables.InverseMixTable[word >> 24], 24);
			System.BitConverter.GetBytes(mixed).CopyTo(KeySchedule, offset);
			offset += 4;
		}
	}
	/// <summary>
	/// A keyLength of up to 16 gives 10 rounds, up to 24 gives 12, and anything longer gives 14. A
	/// 20-byte key gets 12 rounds and is expanded as 24 bytes, the last 4 being the zeros
	/// expandedKey starts with. The scratch copy protects the caller's key from ExpandKey and is
	/// cleared once both schedules are built. SetInitialVector comes last because with a null iv it
	/// calls EncryptBlock, which needs the schedule.
	/// </summary>
	public override void Initialize(byte[] key, int keyLength, byte[] iv) {
		byte[] expandedKey = new byte[32];
		PrepareKey(keyLength);
		if (keyLength <= 16) {
			_rounds = 10;
		} else if (keyLength <= 24) {
			_rounds = 12;
		} else {
			_rounds = 14;
		}
		key.CopyTo(expandedKey, 0);
		ExpandKey(expandedKey);
		BuildDecryptionSchedule();
		System.Array.Clear(expandedKey, 0, expandedKey.Length);
		SetInitialVector(iv);
	}
}
