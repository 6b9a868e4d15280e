/*
 * Implements byte-at-a-time password encryption driven by three key registers. c_9694bbf resets
 * the registers to fixed starting values and feeds each password byte through UpdateKeys. Every
 * later encrypted or decrypted byte advances the registers again, so calls must follow stream
 * order: password, then the 12-byte header (c_fb64121b when writing, c_23e70a00 when reading),
 * then the data. The header's last byte, derived from the CRC or from the modification time, lets
 * c_7b3f636a test a password without decrypting any data. Integrity is checked only by comparing
 * CRCs, and there is no trailer or extra field.
 */
using System.IO;
using System.Security.Cryptography;

internal class c_fa : c_bx
{
    internal class KeyRegisters
    {
        /// <summary>
        /// keys[1] is never masked to 32 bits. Long arithmetic wraps modulo 2^64, and UpdateKeys
        /// reads only bits 24 to 31 of keys[1], which depend only on its low 32 bits.
        /// </summary>
        internal long[] values = new long[3];

        public long this[int index]
        {
            get
            {
                return this.values[index];
            }
            set
            {
                this.values[index] = value;
            }
        }
    }

    /// <summary>
    /// Holds the 12 header bytes that precede the encrypted data; after c_23e70a00 they are in
    /// decrypted form.
    /// </summary>
    internal class EncryptionHeader
    {
        internal byte[] bytes = new byte[12];

        public byte this[int index]
        {
            get
            {
                return this.bytes[index];
            }
            set
            {
                this.bytes[index] = value;
            }
        }

        public static int GetLength()
        {
            return 12;
        }

        public void CopyFrom(byte[] source, uint offset)
        {
            System.Array.Copy(source, (int)offset, this.bytes, 0, 12);
        }

        public byte[] ToArray()
        {
            byte[] destinationArray = new byte[12];
            System.Array.Copy(this.bytes, 0, destinationArray, 0, 12);
            return destinationArray;
        }

        public void Clear()
        {
            this.bytes = new byte[12];
        }
    }

    private string password;

    private EncryptionHeader header;

    private uint crc;

    private KeyRegisters keys = new KeyRegisters();

    public override void c_9694bbf(string password)
    {
        this.password = password;
        // Password bytes come from the code page in ArchiverBase.du, so the same password under a
        // different code page gives different keys.
        int codePage = ComponentPro.Compression.ArchiverBase.du;
        byte[] bytes = System.Text.Encoding.GetEncoding(codePage).GetBytes(password);
        this.keys[0] = 305419896L;
        this.keys[1] = 591751049L;
        this.keys[2] = 878082192L;
        for (int i = 0; i < bytes.Length; i++)
        {
            this.UpdateKeys(bytes[i]);
        }
    }

    public override bool c_7b3f636a(string password, c_ey item)
    {
        if (this.header == null)
        {
            throw new System.Exception("The file storage start block is empty");
        }
        byte value;
        // Picks the source of the check byte: the modification time when item.c_dbfb1e48(3) is
        // true, otherwise the entry CRC. Either value goes through c_fg.c_45798dea before being
        // compared with decrypted header byte 11.
        if (item.c_dbfb1e48(3))
        {
            value = c_fg.c_45798dea(c_fg.c_4cd48ac3(item.LastModificationTime));
        }
        else
        {
            value = c_fg.c_45798dea(c_fg.c_4d9a8b47(item.CRC32));
        }
        return this.header[11] == value;
    }

    /// <summary>
    /// Returns the current register state as 3 longs of 8 bytes each, 24 bytes in all, reflecting
    /// every byte processed so far.
    /// </summary>
    public override byte[] c_e305bef2()
    {
        MemoryStream output = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(output);
        for (int i = 0; i < this.keys.values.Length; i++)
        {
            binaryWriter.Write(this.keys.values[i]);
        }
        return output.ToArray();
    }

    public override string c_47d64447()
    {
        return this.password;
    }

    public override void c_97690b88(c_bu mode, c_ey item)
    {
        base.c_97690b88(mode, item);
        // The CRC is captured only in mode c_bu.a; c_fb64121b later places its top two bytes in
        // the header.
        if (mode == c_bu.a)
        {
            this.crc = item.CRC32;
        }
    }

    /// <summary>
    /// Leaves all three registers at zero, so c_9694bbf must be called again before any encryption.
    /// </summary>
    public override void c_61854da3()
    {
        this.keys = new KeyRegisters();
        this.password = "";
        this.crc = 0u;
        this.header = new EncryptionHeader();
    }

    public override int c_e21e2436(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        // The output is built in a buffer and then copied, so input and output may be the same
        // array.
        for (long num = inputOffset; num < inputOffset + count; num += 1L)
        {
            binaryWriter.Write(this.EncryptByte(input[num]));
        }
        System.Array.Copy(memoryStream.ToArray(), 0, output, outputOffset, count);
        return count;
    }

    public override int c_9c16876f(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        for (long num = inputOffset; num < inputOffset + count; num += 1L)
        {
            byte value = input[num];
            // Decryption advances the registers with the recovered plaintext byte, mirroring
            // EncryptByte, which also updates with the plaintext.
            byte b = (byte)(value ^ this.StreamByte(this.keys));
            this.UpdateKeys(b);
            binaryWriter.Write(b);
        }
        System.Array.Copy(memoryStream.ToArray(), 0, output, outputOffset, count);
        return count;
    }

    public override byte[] c_fb64121b()
    {
        if (this.header == null)
        {
            this.header = new EncryptionHeader();
        }
        MemoryStream memoryStream = new MemoryStream();
        // num is 9: bytes 0 to 9 are random, byte 10 holds CRC bits 16 to 23 and byte 11 holds CRC
        // bits 24 to 31.
        int num = EncryptionHeader.GetLength() - 3;
        byte[] randomBytes = new byte[num + 1];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            random.GetBytes(randomBytes);
        }
        for (int i = 0; i <= num; i++)
        {
            this.header[i] = randomBytes[i];
        }
        this.header[num + 1] = (byte)(this.crc >> 16);
        this.header[num + 2] = (byte)(this.crc >> 24);
        // Encrypting the header advances the registers, so data encrypted afterwards depends on
        // this header; it must be produced exactly once, before the data.
        for (int i = 0; i <= num + 2; i++)
        {
            byte value = this.EncryptByte(this.header[i]);
            memoryStream.WriteByte(value);
        }
        return memoryStream.ToArray();
    }

    public override void c_23e70a00(Stream stream, long position)
    {
        stream.Position = position;
        this.header = new EncryptionHeader();
        // Reads 12 bytes at the given position and decrypts them in place, leaving the registers
        // ready for the first data byte.
        stream.Read(this.header.bytes, 0, EncryptionHeader.GetLength());
        byte[] array = this.header.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            byte b = (byte)(array[i] ^ this.StreamByte(this.keys));
            this.UpdateKeys(b);
            array[i] = b;
        }
        this.header.CopyFrom(array, 0u);
    }

    public override int c_fe6923b8()
    {
        return EncryptionHeader.GetLength();
    }

    public override byte[] c_1a37c9a1()
    {
        return new byte[0];
    }

    public override c_cc c_1dc46322()
    {
        return null;
    }

    public override void c_7d2acdb9(Stream stream, long position)
    {
    }

    public override int c_82287cfe()
    {
        return 0;
    }

    /// <summary>
    /// With no authentication code, corruption is judged only by comparing the computed CRC with
    /// the entry's CRC.
    /// </summary>
    public override bool c_1d88c96(c_ey item, uint crc)
    {
        return crc != item.CRC32;
    }

    private byte EncryptByte(byte value)
    {
        // The key stream byte is taken before the registers absorb the plaintext byte.
        byte b = this.StreamByte(this.keys);
        this.UpdateKeys(value);
        return (byte)(b ^ value);
    }

    private void UpdateKeys(byte value)
    {
        this.keys[0] = c_fg.c_b4820b69(value, (uint)this.keys[0]);
        // keys[1] adds the low byte of keys[0], then takes a linear congruential step (times
        // 134775813, plus 1); its bits 24 to 31 then feed keys[2].
        this.keys[1] = this.keys[1] + (this.keys[0] & 255L);
        this.keys[1] = this.keys[1] * 134775813L + 1L;
        this.keys[2] = c_fg.c_b4820b69((byte)(this.keys[1] >> 24), (uint)this.keys[2]);
    }

    private byte StreamByte(KeyRegisters state)
    {
        // Computed from keys[2]: with t = keys[2] | 2, the result is bits 8 to 15 of the low 16
        // bits of t * (t ^ 1).
        long num = this.keys[2] | 2L;
        num = (ushort)(num * (num ^ 1L));
        return (byte)(num >> 8);
    }
}
