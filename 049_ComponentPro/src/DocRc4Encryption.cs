// Written from its callers (the .doc reader c_GCB, which opens an encrypted document with its password, and the .doc
// writer DocFileWriter, which encrypts the document it wrote): the RC4 encryption of the .doc binary format.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// RC4 encryption of a .doc file's streams. The table stream starts with the 52-byte encryption header (version 1.1,
/// salt, encrypted verifier and its encrypted MD5 hash); the key of each 512-byte block comes from the password and
/// salt (MD5 of the UTF-16 password, its first 5 bytes and the salt 16 times, MD5; then MD5 of its first 5 bytes and
/// the block number). Each stream is encrypted from its start, block by block; the first 68 bytes of the WordDocument
/// stream (the FIB's base) and the header of the table stream stay plain.
/// </summary>
internal class DocRc4Encryption
{
    private const int HeaderLength = 52;
    private const int PlainMainLength = 68;
    private const int BlockLength = 512;

    private readonly Stream table;
    private readonly Stream main;
    private readonly Stream data;
    private readonly Fib fib;
    private byte[] keyBase;

    internal DocRc4Encryption(Stream tableStream, Stream mainStream, Stream dataStream, Fib fib)
    {
        table = tableStream;
        main = mainStream;
        data = dataStream;
        this.fib = fib;
    }

    // The streams decrypted (Decrypt) or encrypted (Encrypt).
    internal MemoryStream c_C57 { get; private set; }
    internal MemoryStream c_D57 { get; private set; }
    internal MemoryStream c_ZCG { get; private set; }

    /// <summary>
    /// Checks the password against the verifier of the table stream's header; when it fits, Decrypt decrypts with it.
    /// </summary>
    internal bool CheckPassword(string password)
    {
        byte[] header = ReadAll(table);
        if (header.Length < HeaderLength || BitConverter.ToUInt16(header, 0) != 1 || BitConverter.ToUInt16(header, 2) != 1)
            return false;
        byte[] salt = new byte[16];
        Buffer.BlockCopy(header, 4, salt, 0, 16);
        byte[] verifier = new byte[32];
        Buffer.BlockCopy(header, 20, verifier, 0, 32);

        byte[] candidate = DeriveKeyBase(password, salt);
        new Rc4(BlockKey(candidate, 0)).Apply(verifier, 0, 32);
        byte[] hash;
        using (MD5 md5 = MD5.Create())
            hash = md5.ComputeHash(verifier, 0, 16);
        for (int i = 0; i < 16; i++)
        {
            if (hash[i] != verifier[16 + i])
                return false;
        }
        keyBase = candidate;
        return true;
    }

    // Decrypts the three streams with the key CheckPassword accepted; the FIB, read while its part past the first 68 bytes
    // was still encrypted, is read again from the decrypted WordDocument stream.
    internal void Decrypt()
    {
        if (keyBase == null)
            throw new InvalidOperationException("The password has not been verified");
        c_D57 = Crypt(main, PlainMainLength);
        fib.c_TYB(c_D57);
        c_D57.Position = 0;
        c_C57 = Crypt(table, HeaderLength);
        c_ZCG = data == null ? null : Crypt(data, 0);
    }

    /// <summary>
    /// Encrypts the three streams with the password: the writer left the first 52 bytes of the table stream free,
    /// and the header goes there.
    /// </summary>
    internal void Encrypt(string password)
    {
        byte[] salt = new byte[16];
        byte[] verifier = new byte[32];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            random.GetBytes(salt);
            random.GetBytes(verifier);
        }
        using (MD5 md5 = MD5.Create())
            Buffer.BlockCopy(md5.ComputeHash(verifier, 0, 16), 0, verifier, 16, 16);
        keyBase = DeriveKeyBase(password, salt);
        new Rc4(BlockKey(keyBase, 0)).Apply(verifier, 0, 32);

        c_D57 = Crypt(main, PlainMainLength);
        c_C57 = Crypt(table, HeaderLength);
        c_ZCG = data == null ? null : Crypt(data, 0);

        byte[] header = new byte[HeaderLength];
        header[0] = 1;
        header[2] = 1;
        Buffer.BlockCopy(salt, 0, header, 4, 16);
        Buffer.BlockCopy(verifier, 0, header, 20, 32);
        c_C57.Position = 0;
        c_C57.Write(header, 0, HeaderLength);
        c_C57.Position = 0;
    }

    // RC4 over the stream, a new key every 512 bytes from its start; the first plainLength bytes are kept as they are.
    private MemoryStream Crypt(Stream stream, int plainLength)
    {
        byte[] bytes = ReadAll(stream);
        byte[] plain = new byte[Math.Min(plainLength, bytes.Length)];
        Buffer.BlockCopy(bytes, 0, plain, 0, plain.Length);
        for (int offset = 0, block = 0; offset < bytes.Length; offset += BlockLength, block++)
            new Rc4(BlockKey(keyBase, block)).Apply(bytes, offset, Math.Min(BlockLength, bytes.Length - offset));
        Buffer.BlockCopy(plain, 0, bytes, 0, plain.Length);
        return new MemoryStream(bytes);
    }

    private static byte[] ReadAll(Stream stream)
    {
        MemoryStream copy = new MemoryStream();
        stream.Position = 0;
        stream.CopyTo(copy);
        stream.Position = 0;
        return copy.ToArray();
    }

    // The password counts up to 15 characters.
    private static byte[] DeriveKeyBase(string password, byte[] salt)
    {
        if (password.Length > 15)
            password = password.Substring(0, 15);
        using (MD5 md5 = MD5.Create())
        {
            byte[] passwordHash = md5.ComputeHash(Encoding.Unicode.GetBytes(password));
            byte[] buffer = new byte[16 * 21];
            for (int i = 0; i < 16; i++)
            {
                Buffer.BlockCopy(passwordHash, 0, buffer, i * 21, 5);
                Buffer.BlockCopy(salt, 0, buffer, i * 21 + 5, 16);
            }
            return md5.ComputeHash(buffer);
        }
    }

    private static byte[] BlockKey(byte[] keyBase, int block)
    {
        byte[] buffer = new byte[9];
        Buffer.BlockCopy(keyBase, 0, buffer, 0, 5);
        Buffer.BlockCopy(BitConverter.GetBytes(block), 0, buffer, 5, 4);
        using (MD5 md5 = MD5.Create())
            return md5.ComputeHash(buffer);
    }

    private class Rc4
    {
        private readonly byte[] state = new byte[256];
        private int x;
        private int y;

        internal Rc4(byte[] key)
        {
            for (int i = 0; i < 256; i++)
                state[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + state[i] + key[i % key.Length]) & 0xFF;
                byte t = state[i]; state[i] = state[j]; state[j] = t;
            }
        }

        internal void Apply(byte[] buffer, int offset, int count)
        {
            for (int k = offset; k < offset + count; k++)
            {
                x = (x + 1) & 0xFF;
                y = (y + state[x]) & 0xFF;
                byte t = state[x]; state[x] = state[y]; state[y] = t;
                buffer[k] ^= state[(state[x] + state[y]) & 0xFF];
            }
        }
    }
}
