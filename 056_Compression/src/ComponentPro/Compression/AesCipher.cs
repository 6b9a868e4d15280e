/*
 * Implements the AES variant of EntryCipher. A key length in bytes, a version and a compression
 * method set the layout, and a password becomes key material through PasswordKeyDerivation with
 * 1000 iterations and a salt. SetPassword or ReadHeader must run before GetHeader, GetKey or
 * CheckPassword, because they fill salt, key, macKey and passwordVerifier through GenerateKeys.
 * The header is the salt followed by two verifier bytes, and the trailer is ten authentication
 * bytes that exist only when version is not 1.
 */
using System;
using System.IO;
using c_x = ComponentPro.Compression.c_x;
namespace ComponentPro.Compression
{
    internal class AesCipher : EntryCipher
    {
        /// <summary>
        /// Size in bytes of the trailer used when version is not 1; ReadTrailer and GetTrailerSize
        /// use the literal 10 rather than this constant.
        /// </summary>
        public const int AuthenticationCodeSize = 10;

        private PasswordKeyDerivation keyGenerator;

        private c_gq aes;

        /// <summary>
        /// Key length in bytes, not bits, and the salt is half of it; e.g. 256 bits gives 32 key
        /// bytes and a 16-byte salt.
        /// </summary>
        private ushort keyLength;

        private byte[] macKey;

        private byte[] key;

        private byte[] passwordVerifier;

        private string password;

        private byte[] salt;

        private byte[] authenticationCode;

        /// <summary>
        /// Only version 1 enables the CRC test in IsCorrupted, and any other value adds a 10-byte
        /// trailer.
        /// </summary>
        private ushort version;

        private ushort compressionMethod;

        public AesCipher(int keyBits, ushort version, ushort compressionMethod)
        {
            // Integer division: 128, 192 and 256 bits give 16, 24 and 32 bytes, which
            // CreateExtraField maps to strengths 1, 2 and 3.
            keyLength = (ushort)(keyBits / 8);
            this.version = version;
            this.compressionMethod = compressionMethod;
        }

        /// <summary>
        /// Takes key bits, version and compression method from a parsed c_ex field, so the cipher
        /// matches the settings stored with the entry.
        /// </summary>
        public static AesCipher FromExtraField(c_ex field)
        {
            return new AesCipher(field.KeyLengthBits, field.VersionNumber, field.CompressionMethod);
        }

        public override void SetPassword(string password)
        {
            this.password = password;
            // When TransformMode equals c_be.b and ReadHeader has already stored a salt, that salt
            // is kept; otherwise a salt of keyLength / 2 bytes is taken from a generator built
            // with that size.
            if (this.TransformMode == c_be.b && salt != null)
            {
                keyGenerator = new PasswordKeyDerivation(this.password, salt, 1000);
            }
            else
            {
                keyGenerator = new PasswordKeyDerivation(this.password, keyLength / 2, 1000);
                salt = keyGenerator.Salt;
            }

            // GenerateKeys builds its own generator from the stored salt, so the generator made
            // above only serves to supply the salt.
            GenerateKeys();
        }

        /// <summary>
        /// Draws from one generator in a fixed order: keyLength bytes of key, keyLength bytes of
        /// MAC key, then two verifier bytes; CheckPassword relies on this same order to reach the
        /// verifier.
        /// </summary>
        private void GenerateKeys()
        {
            keyGenerator = new PasswordKeyDerivation(password, salt, 1000);
            key = keyGenerator.GetBytes(keyLength);
            macKey = keyGenerator.GetBytes(keyLength);
            aes = new c_gq(key);
            aes.Mode = c_dz.b;
            passwordVerifier = keyGenerator.GetBytes(2);
        }

        public override bool CheckPassword(string password, c_et entry)
        {
            // Rederives from the candidate password and the stored salt, discarding 2 * keyLength
            // bytes so the next two line up with passwordVerifier.
            PasswordKeyDerivation generator = new PasswordKeyDerivation(password, salt, 1000);
            generator.GetBytes(keyLength);
            generator.GetBytes(keyLength);
            byte[] verifier = generator.GetBytes(2);
            //  Password verification code matches
            if (passwordVerifier[0] == verifier[0] && passwordVerifier[0] == verifier[0])
            {
                return true;
            }

            return false;
        }

        public override bool IsCorrupted(c_et entry, uint crc)
        {
            // The corruption test is only allowed in c_be.b mode. For version 1 a CRC mismatch
            // means corruption, and for any other version the result is always false.
            if (this.TransformMode != c_be.b)
            {
                throw new Exception("The directory item corruption test is only possible in the decryption mode");
            }

            return version == 1 && crc != entry.CRC32;
        }

        public override byte[] GetKey()
        {
            // Returns a copy, so callers cannot change the key that aes was built with.
            return (byte[])key.Clone();
        }

        public override string GetPassword()
        {
            return password;
        }

        public override void Initialize(c_be mode, c_et entry)
        {
            base.Initialize(mode, entry);
        }

        /// <summary>
        /// Also zeroes keyLength, so afterwards GetHeaderSize returns 2 and ReadHeader reads an
        /// empty salt until a new cipher is constructed; version and compressionMethod are kept.
        /// </summary>
        public override void Reset()
        {
            password = null;
            keyLength = (ushort)0;
            key = null;
            macKey = null;
            keyGenerator = null;
            passwordVerifier = null;
            salt = null;
            aes = null;
        }

        public override int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            byte[] block;
            block = new byte[count];
            Array.Copy(input, inputOffset, block, 0, count);
            aes.c_b698cbcf(block, block, count);
            Array.Copy(block, 0, output, outputOffset, count);
            throw new NotSupportedException("Not yet supported");
        }

        public override int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            throw new NotSupportedException("Not yet supported");
        }

        public override c_x CreateExtraField()
        {
            byte strength;
            strength = (byte)0;
            // Key lengths other than 16, 24 or 32 bytes leave strength at 0.
            switch (keyLength)
            {
            case 16:
            {
                strength = 1;
                break;
            }

            case 24:
            {
                strength = 2;
                break;
            }

            case 32:
            {
                strength = 3;
                break;
            }
            }

            return new c_ex(version, strength, compressionMethod);
        }

        public override byte[] GetHeader()
        {
            MemoryStream stream;
            BinaryWriter writer;
            // Both fields are filled only by SetPassword or ReadHeader, so one of them must run
            // first.
            if (salt == null || passwordVerifier == null)
            {
                throw new Exception("The encryption key hasn't been generated yet");
            }

            stream = new MemoryStream();
            writer = new BinaryWriter(stream);
            // Writes the salt (keyLength / 2 bytes) and then the two verifier bytes, so the result
            // length equals GetHeaderSize().
            writer.Write(salt);
            writer.Write(passwordVerifier);
            return stream.ToArray();
        }

        public override void ReadHeader(Stream stream, long position)
        {
            int saltLength;
            // The salt length follows keyLength, so the cipher must be built with the entry's key
            // size; e.g. a 192-bit cipher reads 12 salt bytes.
            saltLength = keyLength / 2;
            stream.Position = position;
            BinaryReader reader = new BinaryReader(stream);
            salt = reader.ReadBytes(saltLength);
            // Keys are regenerated from the stored password and the salt just read. The verifier
            // that GenerateKeys computed is then replaced by the two stored bytes, which
            // CheckPassword compares against.
            GenerateKeys();
            passwordVerifier = reader.ReadBytes(2);
        }

        public override int GetHeaderSize()
        {
            // Salt plus two verifier bytes: 16 + 2 = 18 for AES-256 and 8 + 2 = 10 for AES-128.
            return keyLength / 2 + 2;
        }

        public override byte[] GetTrailer()
        {
            if (version != 1)
            {
                throw new NotSupportedException("Not yet supported");
            }

            return new byte[0];
        }

        public override void ReadTrailer(Stream stream, long position)
        {
            // Only versions other than 1 carry the 10-byte authentication code; it is stored in
            // authenticationCode and is not compared in this class.
            if (version != 1)
            {
                stream.Position = position;
                BinaryReader reader = new BinaryReader(stream);
                authenticationCode = reader.ReadBytes(10);
            }
        }

        public override int GetTrailerSize()
        {
            if (version != 1)
            {
                return 10;
            }

            return 0;
        }
    }
}
