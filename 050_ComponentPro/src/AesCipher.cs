using ComponentPro.Compression;
using ComponentPro.Zip;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// AES scheme. Keys are derived by PasswordKeyDerivation from the password and salt with 1000 iterations, data is
/// run through WinZipAesTransform, and an HMAC-SHA1 over the ciphertext is cut to 10 bytes.
/// </summary>
internal class AesCipher : EntryCipher
{
    /// <summary>
    /// Length of the stored authentication code. The HMAC-SHA1 hash is 20 bytes, and only its first
    /// 10 are kept.
    /// </summary>
    public const int AuthenticationCodeLength = 10;

    private PasswordKeyDerivation keyDerivation;

    private HMACSHA1 hmac;

    private WinZipAesTransform cipher;

    private ushort keyLength;

    private byte[] hmacKey;

    private byte[] encryptionKey;

    private byte[] passwordVerifier;

    private string password;

    private byte[] salt;

    private byte[] authenticationCode;

    private ushort version;

    private ushort compressionMethod;

    public AesCipher(int keyLengthBits, ushort version, ushort compressionMethod)
    {
        // The key length is stored in bytes, so 256 bits gives 32.
        this.keyLength = (ushort)(keyLengthBits / 8);
        this.version = version;
        this.compressionMethod = compressionMethod;
    }

    public static AesCipher FromExtraField(ZipExtraFieldAes extraField)
    {
        return new AesCipher(extraField.KeyLength, extraField.VendorVersion, extraField.CompressionMethod);
    }

    public override void SetPassword(string password)
    {
        this.password = password;
        // When decrypting with a salt already read from the file, that salt must be reused.
        // Otherwise a fresh salt of half the key length is made, for example 16 bytes for a
        // 32-byte key.
        if (this.TransformMode == EncryptMode.Decrypt && this.salt != null)
        {
            this.keyDerivation = new PasswordKeyDerivation(this.password, this.salt, 1000);
        }
        else
        {
            this.keyDerivation = new PasswordKeyDerivation(this.password, this.keyLength / 2, 1000);
            this.salt = this.keyDerivation.Salt;
        }
        this.DeriveKeys();
    }

    private void DeriveKeys()
    {
        // The three requests must stay in this order: cipher key, HMAC key, then the 2-byte
        // verifier. CheckPassword repeats the same sequence.
        this.keyDerivation = new PasswordKeyDerivation(this.password, this.salt, 1000);
        this.encryptionKey = this.keyDerivation.GetBytes(this.keyLength);
        this.hmacKey = this.keyDerivation.GetBytes(this.keyLength);
        this.hmac = new HMACSHA1(this.hmacKey);
        this.cipher = new WinZipAesTransform(this.encryptionKey);
        this.cipher.Mode = AesTransformMode.WinZipCounter;
        this.passwordVerifier = this.keyDerivation.GetBytes(2);
    }

    public override bool CheckPassword(string password, ZipEntry item)
    {
        PasswordKeyDerivation verifierDerivation = new PasswordKeyDerivation(password, this.salt, 1000);
        // The first two results are discarded so that the third lines up with the verifier.
        verifierDerivation.GetBytes(this.keyLength);
        verifierDerivation.GetBytes(this.keyLength);
        byte[] verifier = verifierDerivation.GetBytes(2);
        // A 2-byte verifier still lets a wrong password through about once in 65536 tries.
        if (this.passwordVerifier[0] == verifier[0] && this.passwordVerifier[1] == verifier[1])
        {
            return true;
        }
        return false;
    }

    public override bool IsCorrupted(ZipEntry item, uint crc)
    {
        if (this.TransformMode != EncryptMode.Decrypt)
        {
            throw new System.Exception("The directory item corruption test is only possible in the decryption mode");
        }
        // Version 1 items are checked by CRC, and the others by the stored code. Both return true
        // when the values differ.
        if (this.version == 1)
        {
            return crc != item.CRC32;
        }
        // Finishes the HMAC over all ciphertext seen, so this only gives a meaningful result after
        // the whole entry has passed through Decrypt.
        this.hmac.TransformFinalBlock(new byte[0], 0, 0);
        for (int i = 0; i < AuthenticationCodeLength; i++)
        {
            if (this.hmac.Hash[i] != this.authenticationCode[i])
            {
                return true;
            }
        }
        return false;
    }

    public override byte[] GetKey()
    {
        return (byte[])this.encryptionKey.Clone();
    }

    public override string GetPassword()
    {
        return this.password;
    }

    public override void Initialize(EncryptMode mode, ZipEntry item)
    {
        base.Initialize(mode, item);
    }

    public override void Reset()
    {
        this.password = null;
        this.keyLength = 0;
        this.encryptionKey = null;
        this.hmacKey = null;
        this.keyDerivation = null;
        this.passwordVerifier = null;
        this.salt = null;
        this.cipher = null;
    }

    public override int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        byte[] array = new byte[count];
        System.Array.Copy(input, inputOffset, array, 0, count);
        // Encrypt first, then feed the ciphertext to the HMAC, so the code covers the stored
        // bytes.
        this.cipher.Encrypt(array, array, count);
        System.Array.Copy(array, 0, output, outputOffset, count);
        this.hmac.TransformBlock(array, 0, count, output, outputOffset);
        return count;
    }

    public override int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        // The HMAC runs on the ciphertext before decryption. Its copy of input into output is what
        // the next lines decrypt.
        this.hmac.TransformBlock(input, inputOffset, count, output, outputOffset);
        byte[] array = new byte[count];
        System.Array.Copy(output, outputOffset, array, 0, count);
        this.cipher.Decrypt(array, array, count);
        System.Array.Copy(array, 0, output, outputOffset, count);
        return count;
    }

    public override ExtraField CreateExtraField()
    {
        byte keyStrength = 0;
        // Key length in bytes maps to strength code 1, 2 or 3; any other length gives 0.
        switch (this.keyLength)
        {
        case 16:
            keyStrength = 1;
            break;
        case 24:
            keyStrength = 2;
            break;
        case 32:
            keyStrength = 3;
            break;
        }
        return new ZipExtraFieldAes(this.version, keyStrength, this.compressionMethod);
    }

    public override byte[] GetHeader()
    {
        if (this.salt == null || this.passwordVerifier == null)
        {
            throw new System.Exception("The encryption key hasn'newDirItem been generated yet");
        }
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        // Header is the salt followed by the 2-byte verifier, for example 16 + 2 = 18 bytes for a
        // 32-byte key, matching GetHeaderSize.
        binaryWriter.Write(this.salt);
        binaryWriter.Write(this.passwordVerifier);
        return memoryStream.ToArray();
    }

    public override void ReadHeader(Stream stream, long position)
    {
        int num = this.keyLength / 2;
        stream.Position = position;
        BinaryReader binaryReader = new BinaryReader(stream);
        this.salt = binaryReader.ReadBytes(num);
        // Needs the password to be set already. The keys come from the read salt, and the derived
        // verifier is then replaced by the stored one that CheckPassword compares against.
        this.DeriveKeys();
        this.passwordVerifier = binaryReader.ReadBytes(2);
    }

    public override int GetHeaderSize()
    {
        return this.keyLength / 2 + 2;
    }

    public override byte[] GetTrailer()
    {
        // Version 1 has no trailer. Otherwise the first 10 HMAC bytes are kept for IsCorrupted, and
        // a copy is returned.
        if (this.version != 1)
        {
            this.hmac.TransformFinalBlock(new byte[0], 0, 0);
            this.authenticationCode = new byte[AuthenticationCodeLength];
            System.Array.Copy(this.hmac.Hash, 0, this.authenticationCode, 0, AuthenticationCodeLength);
            return (byte[])this.authenticationCode.Clone();
        }
        return new byte[0];
    }

    public override void ReadTrailer(Stream stream, long position)
    {
        if (this.version != 1)
        {
            stream.Position = position;
            BinaryReader binaryReader = new BinaryReader(stream);
            this.authenticationCode = binaryReader.ReadBytes(AuthenticationCodeLength);
        }
    }

    public override int GetTrailerSize()
    {
        // Trailer length, kept consistent with GetTrailer and ReadTrailer.
        if (this.version != 1)
        {
            return AuthenticationCodeLength;
        }
        return 0;
    }
}
