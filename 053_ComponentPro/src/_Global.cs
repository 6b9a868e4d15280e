/// <summary>
/// Implements a 64-bit-block Feistel cipher in the Blowfish layout, along with small archive
/// helpers: a list whose entry removal can also close and delete a file, a holder of
/// compression-level, size and gzip constants, and a parser for the fixed 10-byte gzip header. The
/// cipher keeps all key material in the inherited byte array c_H8H. The four 256-word S-boxes come
/// first, and the round-key words follow them. c_PBC must run before c_UTC or c_ATC, because it
/// fills that array, and it calls c_UTC itself while the schedule is only partly built. Decryption
/// walks the same round keys in reverse order.
/// </summary>
internal class BlowfishCipher : c_G6 {
    public BlowfishCipher(byte[] key) : base(key) {
    }

    /// <summary>
    /// Reports an 8-byte block and a key of at most 56 bytes. The state size is in bytes: both
    /// constant tables counted as 4-byte words, which is the span of c_H8H that c_PBC copies them
    /// into.
    /// </summary>
    public override void c_N9K(ref int blockSize, ref int maxKeyLength, ref int stateLength) {
        blockSize = 8;
        maxKeyLength = 56;
        stateLength = c_G5.c_JFK.Length * 4 + c_G5.c_HFK.Length * 4;
    }

    /// <summary>
    /// Performs encryption by using a single block of data.
    /// </summary>
    /// <param name="data">Input data block, to be encrypted.</param>
    /// <param name="offset">Data offset in the input buffer.</param>
    protected override void c_UTC(byte[] data, int offset) {
        uint left, right;
        // keyIndex is a byte offset into c_H8H. Starting just past the S-box area makes it point
        // at round-key word 0, which whitens the left half before the rounds.
        int keyIndex = c_G5.c_HFK.Length * 4;
        left = c_J5.c_LMK(System.BitConverter.ToUInt32(data, offset)) ^ System.BitConverter.ToUInt32(c_H8H, keyIndex);
        keyIndex += 4;

        right = c_J5.c_LMK(System.BitConverter.ToUInt32(data, offset + 4));
        // Each pass runs two Feistel rounds, so 8 passes give 16 rounds using round keys 1 to 16.
        // The round function is ((S0[a] + S1[b]) ^ S2[c]) + S3[d] over the four bytes a..d of the
        // half, since + binds tighter than ^ in C#.
        for (uint round = 0; round <= 7; round++) {
            // A byte of the half selects an entry, the 256, 512 and 768 offsets pick the second,
            // third and fourth S-box, and the final *4 turns the word index into a byte offset.
            uint s0 = System.BitConverter.ToUInt32(c_H8H, ((byte)((left >> 24)) * 4));
            uint s1 = System.BitConverter.ToUInt32(
                c_H8H, ((256 + (byte)(left >> 16 & 255)) * 4));
            uint s2 = System.BitConverter.ToUInt32(
                c_H8H, ((512 + (byte)(left >> 8 & 255)) * 4));
            uint s3 = System.BitConverter.ToUInt32(
                c_H8H, ((768 + (byte)(left & 255)) * 4));
            right = right ^ System.BitConverter.ToUInt32(c_H8H, 
                keyIndex) ^ (s0 + s1 ^ s2) + s3;

            s0 = System.BitConverter.ToUInt32(c_H8H, (byte)((right >> 24)) * 4);
            s1 = System.BitConverter.ToUInt32(
                c_H8H, (256 + (byte)(right >> 16 & 255)) * 4);
            s2 = System.BitConverter.ToUInt32(c_H8H, 
                ((512 + (byte)(right >> 8 & 255)) * 4));
            s3 = System.BitConverter.ToUInt32(c_H8H, 
                ((768 + (byte)(right & 255)) * 4));
            left = left ^ System.BitConverter.ToUInt32(c_H8H, 
                keyIndex + 4) ^ (s0 + s1 ^ s2) + s3;
            keyIndex += 8;
        }

        // After the loop keyIndex sits on round-key word 17. The halves leave swapped, with that
        // last key folded into the first output word.
        byte[] leftBytes = System.BitConverter.GetBytes(c_J5.c_LMK(right ^ 
            System.BitConverter.ToUInt32(c_H8H, keyIndex)));
        leftBytes.CopyTo(data, offset);
        byte[] rightBytes = System.BitConverter.GetBytes(c_J5.c_LMK(left));
        rightBytes.CopyTo(data, offset + 4);
    }

    /// <summary>
    /// Performs the decryption over data block.
    /// </summary>
    /// <param name="data">Input, encrypted data block.</param>
    /// <param name="offset">Data offset in the input buffer.</param>
    protected override void c_ATC(byte[] data, int offset) {
        int round;

        uint left, right;
        // Starts at the last word of c_H8H. That word is round-key word 17 only when the round-key
        // table holds exactly the 18 words that c_PBC keys, which is what lets this walk mirror
        // c_UTC.
        int keyIndex = c_G5.c_HFK.Length * 4 + c_G5.c_JFK.Length * 4 - 4;

        uint s0 = System.BitConverter.ToUInt32(data, offset);
        uint s1 = System.BitConverter.ToUInt32(c_H8H, keyIndex);
        left = c_J5.c_LMK(s0) ^ s1;
        s0 = System.BitConverter.ToUInt32(data, offset + 4);
        right = c_J5.c_LMK(s0);

        for (round = 0; round <= 7; round++) {
            // Stepping back 8 bytes before each pass makes the passes use keys 16 and 15, then 14
            // and 13, and so on down to 2 and 1.
            keyIndex -= 8;
            s0 = System.BitConverter.ToUInt32(c_H8H, (byte)(left >> 24) * 4);
            s1 = System.BitConverter.ToUInt32(
                c_H8H, (256 + (byte)(left >> 16 & 255)) * 4);
            uint s2 = System.BitConverter.ToUInt32(c_H8H, 
                (512 + (byte)(left >> 8 & 255)) * 4);
            uint s3 = System.BitConverter.ToUInt32(c_H8H, 
                (768 + (byte)(left & 255)) * 4);
            right = right ^ System.BitConverter.ToUInt32(c_H8H, 
                keyIndex + 4) ^ (s0 + s1 ^ s2) + s3;

            s0 = System.BitConverter.ToUInt32(
                c_H8H, (byte)((right >> 24)) * 4);
            s1 = System.BitConverter.ToUInt32(
                c_H8H, (256 + (byte)(right >> 16 & 255)) * 4);
            s2 = System.BitConverter.ToUInt32(
                c_H8H, (512 + (byte)(right >> 8 & 255)) * 4);
            s3 = System.BitConverter.ToUInt32(
                c_H8H, (768 + (byte)(right & 255)) * 4);

            left = left ^ System.BitConverter.ToUInt32(
                c_H8H, keyIndex) ^ (s0 + s1 ^ s2) + s3;
        }
        // Moves from word 1 to word 0, the key c_UTC applied first, so the final XOR undoes the
        // initial whitening.
        keyIndex -= 4;

        s0 = c_J5.c_LMK(right ^ System.BitConverter.ToUInt32(c_H8H, keyIndex));
        byte[] leftBytes = System.BitConverter.GetBytes(s0);
        leftBytes.CopyTo(data, offset);
        s1 = c_J5.c_LMK(left);
        byte[] rightBytes = System.BitConverter.GetBytes(s1);
        rightBytes.CopyTo(data, offset + 4);
    }

    /// <summary>
    /// Initializes the crypto key in defined mode (encryption or decryption).
    /// </summary>
    /// <param name="key">Crypto key.</param>
    /// <param name="keyLength">Key length in bytes.</param>
    /// <param name="initData">Data passed on once the key schedule is built.</param>
    public override void c_PBC(byte[] key, int keyLength, byte[] initData) {
        int i, j;
        byte[] block = new byte[8];
        byte[] keyBytes = key;
        c_U9K(keyLength);
        int pOffset, value;
        // S-box constants go at offset 0 and round-key constants right after them, so every call
        // rebuilds the schedule from the same starting tables rather than from a previous key.
        byte[] sBoxes = c_J5.c_SMK(c_G5.c_HFK);

        pOffset = c_G5.c_HFK.Length;
        sBoxes.CopyTo(c_H8H, 0);
        c_J5.c_TMK(c_G5.c_JFK).CopyTo(c_H8H, pOffset * 4);

        j = 0;
        // XORs each of the 18 round-key words with 4 key bytes taken big-endian, cycling through
        // the first keyLength bytes. With keyLength 5 the words take bytes 0-3, then 4,0,1,2, then
        // 3,4,0,1. keyLength must be positive and no larger than key.Length, or the modulo or the
        // indexing throws.
        for (i = 0; i <= 17; i++) {
            int keyWord = (keyBytes[j % keyLength] << 24) + (keyBytes[
                (j + 1) % keyLength] << 16) + (keyBytes[(j + 2) % keyLength] << 8) + keyBytes[(j + 3) % keyLength];
            int mixed = System.BitConverter.ToInt32(c_H8H, pOffset * 4 + i * 4) ^ keyWord;
            byte[] bytes = System.BitConverter.GetBytes(mixed);
            bytes.CopyTo(c_H8H, pOffset * 4 + i * 4);
            j = (j + 4) % keyLength;
        }

        // The all-zero block is encrypted in place and never reset, so each output feeds the next
        // encryption. The 9 passes replace round-key words two at a time, and later passes already
        // use the keys written by earlier ones.
        for (i = 0; i <= 8; i++) {
            c_UTC(block, 0);
            value = c_J5.c_LMK(System.BitConverter.ToInt32(block, 0));
            byte[] bytes = System.BitConverter.GetBytes(value);
            bytes.CopyTo(c_H8H, (pOffset + i * 2) * 4);
            value = c_J5.c_LMK(System.BitConverter.ToInt32(block, 4));
            bytes = System.BitConverter.GetBytes(value);
            bytes.CopyTo(c_H8H, (pOffset + i * 2 + 1) * 4);
        }

        // The same chain then replaces all four S-boxes, with 128 encryptions each filling two
        // words, for 521 encryptions in total counting the 9 above.
        for (i = 0; i <= 3; i++) {
            for (j = 0; j <= 127; j++) {
                c_UTC(block, 0);
                value = c_J5.c_LMK(System.BitConverter.ToInt32(block, 0));
                byte[] bytes = System.BitConverter.GetBytes(value);
                bytes.CopyTo(c_H8H, (i * 256 + j * 2) * 4);
                value = c_J5.c_LMK(System.BitConverter.ToInt32(block, 4));
                bytes = System.BitConverter.GetBytes(value);
                bytes.CopyTo(c_H8H, (i * 256 + j * 2 + 1) * 4);
            }
        }
        block.Initialize();
        c_V9K(initData);
    }
}
internal class DefaultTransform : c_F6 {

}
internal class ArchiveException : System.Exception {

}
internal class ArchiveOperationException : System.Exception {

}
internal class StreamList : c_P5  {
    /// <summary>
    /// Before the base removal, an entry of type c_U6 whose c_QCM is set has its stream closed and,
    /// if that stream is a FileStream, its file deleted. Other entries pass straight to the base.
    /// </summary>
    public override void c_EPD(int index) {
        c_U6 entry = this[index] as c_U6;
        if (entry != null && entry.c_QCM) {
            string fileName = null;
            // The name is taken before the stream is closed, and the close comes before the delete
            // so that this stream's open handle does not hold the file.
            System.IO.FileStream fileStream = entry.c_JBM as System.IO.FileStream;
            if (fileStream != null) {
                fileName = fileStream.Name;
            }
            if (entry.c_JBM != null) {
                entry.c_JBM.Close();
            }
            if (!string.IsNullOrEmpty(fileName)) {
                if (System.IO.File.Exists(fileName)) {
                    // A failed delete is ignored, so removal from the list still goes ahead and
                    // the file may stay on disk.
                    try {
                        System.IO.File.Delete(fileName);
                    } catch {
                    }
                }
            }
        }
        base.c_EPD(index);
    }

}
internal class CompressionHelper {
    /// <summary>
    /// No compression at all.
    /// </summary>
    public const int CompressionNone = 0;
    /// <summary>
    /// The fastest possible compression method.
    /// </summary>
    public const int CompressionFastest = 1;
    public const int CompressionFast = 2;
    /// <summary>
    /// The compression method that should be slower and more effective
    /// </summary>
    public const int CompressionHigh = 3;
    /// <summary>
    /// Very high compression rate, but the compression speed is extremely slow.
    /// </summary>
    public const int CompressionMaximum = 4;
    /// <summary>
    /// Byte counts: 1024*1024, one and a half times that, and half of it.
    /// </summary>
    public const int OneMegabyte = 1048576;
    public const int OneAndHalfMegabytes = 1572864;
    public const int HalfMegabyte = 524288;
    
    /// <summary>
    /// 8 is the compression-method code for deflate in a gzip header, and 0x4 is the flag bit
    /// announcing an extra field.
    /// </summary>
    public const byte DeflateMethod = 0x8;
    
    public const byte FlagExtra = 0x4;
    
    /// <summary>
    /// The two identification bytes that every gzip member starts with.
    /// </summary>
    public const byte GzipId1 = 0x1F;
    
    public const byte GzipId2 = 0x8B;
   
    private static CompressionHelper instance;	
	
    private CompressionHelper() {
    }

    /// <summary>
    /// Creates the single instance on the first call and returns that same object after that.
    /// </summary>
    public static CompressionHelper GetInstance() {
        if (instance == null) {
            instance = new CompressionHelper();
        }
        return instance;
    }
}
/// <summary>
/// GZIP header structure.
/// </summary>
internal class GzipHeader {
    /// <summary>
    /// Identification 1.
    /// </summary>
    public byte Id1;
    /// <summary>
    /// Identification 2.
    /// </summary>
    public byte Id2;
    /// <summary>
    /// Compression method.
    /// </summary>
    public byte CompressionMethod;
    /// <summary>
    /// Additional packing flags.
    /// </summary>
    public byte Flags;
    /// <summary>
    /// The file modification time.
    /// </summary>
    public uint ModificationTime;
    /// <summary>
    /// Extra flags.
    /// </summary>
    public byte ExtraFlags;
    /// <summary>
    /// Operating system flag.
    /// </summary>
    public byte OperatingSystem;
	
    /// <summary>
    /// Reads the fields in header order: four single bytes, a 4-byte modification time that
    /// BinaryReader decodes little-endian as gzip stores it, then two more bytes. The values are
    /// not checked against the gzip constants. Input shorter than 10 bytes throws
    /// EndOfStreamException, and bytes past the tenth are ignored.
    /// </summary>
    public void Read(byte[] data) {
        System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        Id1 = reader.ReadByte();
        Id2 = reader.ReadByte();
        CompressionMethod = reader.ReadByte();
        Flags = reader.ReadByte();
        ModificationTime = reader.ReadUInt32();
        ExtraFlags = reader.ReadByte();
        OperatingSystem = reader.ReadByte();
    }
    /// <summary>
    /// 10 is the sum of the field sizes Read consumes: six single bytes and one 4-byte time.
    /// </summary>
    public static int GetLength() {
        return 10;
    }
}
