/*
 * Implements the traditional PKZIP stream cipher as an EntryCipher. Three running key values are
 * seeded from the password and then advanced by every plaintext byte, in both directions. A
 * 12-byte encrypted header of random bytes and check bytes precedes the entry; GetHeader writes
 * it, ReadHeader decrypts it, and CheckPassword compares its last byte with the entry's CRC or
 * modification time. Because the key state moves with each byte, SetPassword must come first, and
 * the header and data must pass through the same instance in stream order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Zip;
namespace ComponentPro.Compression
{
    internal class PkzipClassicCipher : EntryCipher
    {
        private string password;

        private PkzipClassicCipher.Keys keys = new PkzipClassicCipher.Keys();

        private PkzipClassicCipher.Header header;

        /// <summary>
        /// Set only in Encrypt mode by Initialize, and its top two bytes become the last two header
        /// bytes.
        /// </summary>
        private uint crc;

        public override void SetPassword(string password)
        {
            this.password = password;
            // Password text is converted to bytes with code page 850 before being mixed in, so the
            // mapping of non-ASCII characters follows that code page.
            byte[] passwordBytes = System.Text.Encoding.GetEncoding(850).GetBytes(password);
            // Every call restarts from the same fixed seed values, so setting a password twice
            // does not build on the earlier state; each password byte then advances the keys.
            keys[0] = 305419896L;
            keys[1] = 591751049L;
            keys[2] = 878082192L;
            for (int i = 0; i < passwordBytes.Length; i++)
            {
                UpdateKeys(passwordBytes[i]);
            }
        }

        public override bool CheckPassword(string password, ZipEntry entry)
        {
            if (header == null)
            {
                throw new Exception("The file storage start block is empty");
            }

            byte check;
            //  There is no password validation information available
            //  so we have use either a CRC or Last Mod time depending
            //  on whether bit 3 of the general-purpose bit flag is set
            if ((entry.DecodeBit(3)))
            {
                check = ZipIntUtil.GetHighByte((entry.LastModificationTime));
            }
            else
            {
                check = ZipIntUtil.GetHighByte(ZipIntUtil.GetHighWord(entry.CRC32));
            }
            // Only header[11] is compared, so ReadHeader must already have decrypted the header
            // with the keys of the password being tested.
            if (header[11] != check)
            {
                return false;  //  Bad password
            }
            return true;
        }

        public override byte[] GetKey()
        {
            // Writes the three key values as 8-byte longs in order, giving 24 bytes that reflect
            // the current, already advanced state.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            for (int i = 0; i < keys.values.Length; i++)
            {
                writer.Write(keys.values[i]);
            }

            return stream.ToArray();
        }

        public override string GetPassword()
        {
            return password;
        }

        public override void Initialize(EncryptMode mode, ZipEntry entry)
        {
            base.Initialize(mode, entry);
            // Only encryption needs the CRC up front, because GetHeader writes it into the header
            // before any data.
            if (mode == EncryptMode.Encrypt)
            {
                crc = entry.CRC32;
            }
        }

        public override void Reset()
        {
            // Leaves all three keys at zero, the password empty and the header blank, so
            // SetPassword must run again before the keys are usable.
            keys = new PkzipClassicCipher.Keys();
            password = "";
            crc = (uint)0;
            header = new PkzipClassicCipher.Header();
        }

        /// <summary>
        /// Encrypts byte by byte through EncryptByte into a MemoryStream and copies count bytes to
        /// output only after the loop, so input and output may be the same array.
        /// </summary>
        public override int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            for (long i = (long)inputOffset; i < (long)inputOffset + (long)count; i++)
            {
                writer.Write(EncryptByte(input[i]));
            }

            Array.Copy(stream.ToArray(), 0, output, outputOffset, count);
            return count;
        }

        public override int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            for (long i = (long)inputOffset; i < (long)inputOffset + (long)count; i++)
            {
                // Decryption XORs first and then advances the keys with the recovered plaintext,
                // mirroring EncryptByte so both directions stay in step.
                byte plain = (byte)(input[i] ^ GetKeyStreamByte(keys));
                UpdateKeys(plain);
                writer.Write(plain);
            }

            Array.Copy(stream.ToArray(), 0, output, outputOffset, count);
            return count;
        }

        public override byte[] GetHeader()
        {
            if (header == null)
            {
                header = new PkzipClassicCipher.Header();
            }

            MemoryStream stream;
            byte encrypted;
            int last;
            stream = new MemoryStream();
            // last is 12 - 3 = 9, so bytes 0 to 9 are random and bytes 10 and 11 take bits 16 to
            // 23 and 24 to 31 of crc.
            last = PkzipClassicCipher.Header.GetSize() - 3;
            if (header == null)
            {
                throw new Exception("The file storage start block is empty");
            }

            byte[] randomBytes = new byte[last + 1];
            // A cryptographic generator supplies the ten random bytes, so headers differ even when
            // the password and CRC are the same.
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(randomBytes);
            }

            for (int i = 0; i <= last; i++)
            {
                header[i] = randomBytes[i];
            }

            header[last + 1] = (byte)(crc >> 16);
            header[last + 2] = (byte)(crc >> 24);
            // The header is encrypted with the same running keys as the data that follows, so it
            // must be requested once, before Encrypt is called on the entry's data.
            for (int i = 0; i <= last + 2; i++)
            {
                // Encrypt block
                encrypted = EncryptByte(header[i]);
                stream.WriteByte(encrypted);
            }

            // write out start block
            return stream.ToArray();
        }

        public override void ReadHeader(Stream stream, long position)
        {
            // Reads GetSize() bytes at position, decrypts a copy byte by byte while advancing the
            // keys as Decrypt does, and stores the plaintext back, leaving the keys positioned for
            // the first data byte.
            stream.Position = position;
            header = new PkzipClassicCipher.Header();
            stream.Read(header.data, 0, PkzipClassicCipher.Header.GetSize());
            byte plain;
            byte[] data;
            data = header.GetData();
            for (int i = 0; i < data.Length; i++)
            {
                // Decrypt block
                plain = (byte)(data[i] ^ GetKeyStreamByte(keys));
                UpdateKeys(plain);
                data[i] = plain;
            }

            header.SetData(data, (uint)0);
        }

        public override int GetHeaderSize()
        {
            return PkzipClassicCipher.Header.GetSize();
        }

        public override byte[] GetTrailer()
        {
            return new byte[0];
        }

        public override ExtraField CreateExtraField()
        {
            return null;
        }

        public override void ReadTrailer(Stream stream, long position)
        {
        }

        public override int GetTrailerSize()
        {
            return 0;
        }

        public override bool IsCorrupted(ZipEntry entry, uint computedCrc)
        {
            // Compares the CRC computed over the decrypted data with the one recorded in the
            // entry; unlike AesCipher, this works in either mode.
            return computedCrc != entry.CRC32;
        }

        private byte EncryptByte(byte value)
        {
            byte keyByte = GetKeyStreamByte(keys);
            UpdateKeys(value);
            return (byte)(keyByte ^ value);
        }

        /// <summary>
        /// Advances the keys with one plaintext byte: key 0 through a CRC-32 step, key 1 by adding
        /// key 0's low byte and then multiplying and adding 1, and key 2 through a CRC-32 step on
        /// bits 24 to 31 of key 1.
        /// </summary>
        private void UpdateKeys(byte value)
        {
            keys[0] = ZipIntUtil.UpdateCrc32(value, (uint)keys[0]);
            // keys[1] is never cut back to 32 bits, but only its bits 24 to 31 are read, and the
            // low bits of a sum or product do not depend on higher bits, so the result is
            // unaffected.
            keys[1] = keys[1] + (keys[0] & (long)0xff);
            keys[1] = keys[1] * 134775813L + 1L;
            keys[2] = ZipIntUtil.UpdateCrc32((byte)(keys[1] >> 24), (uint)keys[2]);
        }

        /// <summary>
        /// Takes bits 8 to 15 of the product of (keys[2] | 2) and that value XOR 1 as the
        /// key-stream byte; e.g. keys[2] = 0 gives 2 * 3 = 6, and 6 &gt;&gt; 8 is 0.
        /// </summary>
        private byte GetKeyStreamByte(PkzipClassicCipher.Keys keyState)
        {
            long temp;
            temp = keys[2] | 2;
            temp = (ushort)(temp * (temp ^ 1) >> 8);
            return (byte)temp;
        }

        /// <summary>
        /// Wraps the three running key values; an index outside 0 to 2 throws from the underlying
        /// array.
        /// </summary>
        internal class Keys
        {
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
        /// Holds the 12-byte start block. GetData returns a copy, so ReadHeader decrypts that copy
        /// and writes it back with SetData.
        /// </summary>
        internal class Header
        {
            internal byte[] data = new byte[12];

            public byte this[int index]
            {
                get
                {
                    return this.data[index];
                }

                set
                {
                    this.data[index] = value;
                }
            }

            public static int GetSize()
            {
                return 12;
            }

            public void SetData(byte[] source, uint offset)
            {
                // Copies exactly 12 bytes starting at offset, so source must hold at least offset
                // + 12 bytes.
                Array.Copy(source, (int)offset, this.data, 0, 12);
            }

            public byte[] GetData()
            {
                byte[] copy = new byte[12];
                Array.Copy(this.data, 0, copy, 0, 12);
                return copy;
            }

            public void Clear()
            {
                this.data = new byte[12];
            }
        }
    }
}
