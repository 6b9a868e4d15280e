/*
 * Holds cipher setup and key-derivation helpers. SshCipherInfo maps names such as aes128-ctr to a
 * configured SymmetricCipher, takes a key and an IV, and CreateTransform returns a CBC, RC4 or
 * counter-mode transform. Ssl3DeriveBytes, TlsPrfDeriveBytes and PHashDeriveBytes each produce
 * bytes in whole hash-sized rounds, queue them in a ByteBufferStream and hand out count bytes at a
 * time. Successive GetBytes calls therefore continue one stream until Reset restarts it.
 */
using System;
using System.Security.Cryptography;
internal class SshCipherInfo {
    private readonly SymmetricCipher cipher;
    private readonly SshCipherInfo.CipherKind kind;
    private readonly string name;
    private readonly ComponentPro.Net.SecureShellEncryptionAlgorithm algorithm;
    private readonly int keyStrength;
    private readonly bool encrypt;
    private byte[] iv;
    public string Name {
        get {
            return name;
        }
    }
    public ComponentPro.Net.SecureShellEncryptionAlgorithm Algorithm {
        get {
            return algorithm;
        }
    }
    public int KeyStrength {
        get {
            return keyStrength;
        }
    }
    public int BlockSize {
        get {
            return cipher.BlockSize;
        }
    }
    public int KeySize {
        get {
            return cipher.KeySize;
        }
    }
    public void SetKey(byte[] key) {
        cipher.SetKey(key);
    }
    public void SetIV(byte[] iv) {
        // The array is kept by reference; in counter mode it is the counter and the transform
        // advances it in place.
        this.iv = iv;
    }
    public ICryptoTransform CreateTransform() {
        // Call SetKey and SetIV first. Counter mode always uses the encryptor, whatever encrypt
        // says, because XOR with the keystream both encrypts and decrypts; the IV is the starting
        // counter.
        if (kind == SshCipherInfo.CipherKind.Counter) {
            return new CtrModeCryptoTransform(cipher.CreateEncryptor(), iv);
        }
        // RC4 takes no IV, so the IV is set only for block ciphers.
        if (cipher.Algorithm != SymmetricAlgorithmKind.Rc4) {
            cipher.SetIV(iv);
        }
        ICryptoTransform transform;
        if (encrypt) {
            transform = cipher.CreateEncryptor();
        }
        else {
            transform = cipher.CreateDecryptor();
        }
        if (kind == SshCipherInfo.CipherKind.DiscardKeystream) {
            // The first 1536 keystream bytes are generated and thrown away before the transform is
            // returned.
            var discard = new byte[1536];
            transform.TransformBlock(discard, 0, discard.Length, discard, 0);
        }
        return transform;
    }
    public SshCipherInfo(string name, bool encrypt) {
        this.name = name;
        this.encrypt = encrypt;
        int keyLength, blockLength;
        // The name fixes key and block lengths in bytes. An unknown name returns early and leaves
        // cipher null, so BlockSize, KeySize, SetKey and CreateTransform cannot be used on that
        // instance.
        switch (name) {
            case "3des-ctr":
            case "3des-cbc":
                keyStrength = 168;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.TripleDES;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.TripleDes);
                keyLength = 24;
                blockLength = 8;
                break;
            case "aes256-ctr":
            case "aes256-cbc":
                keyStrength = 256;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.AES;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Aes);
                keyLength = 32;
                blockLength = 16;
                break;
            case "aes192-ctr":
            case "aes192-cbc":
                keyStrength = 192;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.AES;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Aes);
                keyLength = 24;
                blockLength = 16;
                break;
            case "aes128-ctr":
            case "aes128-cbc":
                keyStrength = 128;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.AES;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Aes);
                keyLength = 16;
                blockLength = 16;
                break;
            case "arcfour":
                keyStrength = 128;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Rc4);
                keyLength = 16;
                blockLength = 1;
                break;
            case "arcfour128":
                keyStrength = 128;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Rc4);
                // Same key length as arcfour, but marked to discard the start of the keystream in
                // CreateTransform.
                kind = SshCipherInfo.CipherKind.DiscardKeystream;
                keyLength = 16;
                blockLength = 1;
                break;
            case "arcfour256":
                keyStrength = 256;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.RC4;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Rc4);
                kind = SshCipherInfo.CipherKind.DiscardKeystream;
                keyLength = 32;
                blockLength = 1;
                break;
            case "blowfish-ctr":
            case "blowfish-cbc":
                keyStrength = 128;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.Blowfish;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Blowfish);
                keyLength = 16;
                blockLength = 8;
                break;
            case "twofish256-ctr":
            case "twofish-cbc":
            case "twofish256-cbc":
                keyStrength = 256;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Twofish);
                keyLength = 32;
                blockLength = 16;
                break;
            case "twofish192-ctr":
            case "twofish192-cbc":
                keyStrength = 192;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Twofish);
                keyLength = 24;
                blockLength = 16;
                break;
            case "twofish128-ctr":
            case "twofish128-cbc":
                keyStrength = 128;
                algorithm = ComponentPro.Net.SecureShellEncryptionAlgorithm.Twofish;
                cipher = new SymmetricCipher(SymmetricAlgorithmKind.Twofish);
                keyLength = 16;
                blockLength = 16;
                break;
            default:
                return;
        }
        // Sizes go to the cipher in bits, so aes192 gives 192 key bits and 128 block bits.
        cipher.BlockSize = blockLength * 8;
        cipher.KeySize = keyLength * 8;
        // With no padding, each TransformBlock call must cover whole blocks.
        cipher.Padding = PaddingMode.None;
        // Counter names use ECB because CtrModeCryptoTransform builds the counter blocks itself
        // and needs only single-block encryption; other block ciphers use CBC.
        if (name.EndsWith("-ctr")) {
            kind = SshCipherInfo.CipherKind.Counter;
            cipher.Mode = CipherMode.ECB;
        }
        else if (cipher.Algorithm == SymmetricAlgorithmKind.Rc4) {
            cipher.Mode = CipherMode.ECB;
        }
        else {
            cipher.Mode = CipherMode.CBC;
        }
    }
    private enum CipherKind {
        Standard,
        DiscardKeystream,
        Counter,
    }
}
/// <summary>
/// Generates bytes in rounds. Round n hashes n copies of byte 64 + n, then the secret, then random
/// with SHA-1. It then hashes the secret and that SHA-1 result with MD5 and queues the 16 bytes.
/// </summary>
internal class Ssl3DeriveBytes:
    DeriveBytes {
    private readonly byte[] random;
    private readonly byte[] secret;
    private readonly IHash md5;
    private readonly IHash sha1;
    private int round;
    private readonly byte[] salt;
    private readonly ByteBufferStream buffer = new ByteBufferStream();
    public Ssl3DeriveBytes(byte[] secret, byte[] random) {
        this.secret = secret;
        this.random = random;
        md5 = new HashAlgorithmFactory(HashAlgorithmKind.Md5).Create();
        sha1 = new HashAlgorithmFactory(HashAlgorithmKind.Sha1).Create();
        // salt holds 26 bytes, so round can reach 26 at most, which bounds output to 416 bytes
        // between Reset calls.
        salt = new byte[26];
        Reset();
    }
    public override void Reset() {
        buffer.Clear();
        round = 1;
    }
    public override byte[] GetBytes(int count) {
        int i;
        while (buffer.Length < count) {
            // Round 1 uses one byte of 65, round 2 two bytes of 66, round 3 three bytes of 67.
            for (i = 0; i < round; i++) {
                salt[i] = (byte)(64 + round);
            }
            sha1.Reset();
            sha1.Update(salt, 0, round);
            sha1.Update(secret, 0, secret.Length);
            sha1.Update(random, 0, random.Length);
            md5.Reset();
            md5.Update(secret, 0, secret.Length);
            md5.Update(sha1.Finish(), 0, 20);
            buffer.Write(md5.Finish(), 0, 16);
            round++;
        }
        // Example: GetBytes(20) runs rounds 1 and 2 for 32 bytes, returns 20 and keeps 12, so a
        // following GetBytes(10) is served without hashing.
        var result = buffer.GetRange(0, count);
        buffer.Remove(count);
        return result;
    }
    public void Clear() {
    }
}
/// <summary>
/// XORs an MD5-based and a SHA-1-based PHashDeriveBytes stream, each keyed with one half of the
/// secret and fed the label followed by the seed.
/// </summary>
internal class TlsPrfDeriveBytes:
    DeriveBytes {
    private PHashDeriveBytes md5Hash;
    private PHashDeriveBytes sha1Hash;
    /// <summary>
    /// The label string is encoded with StringUtils.DefaultEncoding before use.
    /// </summary>
    public TlsPrfDeriveBytes(byte[] secret, string label, byte[] seed)
    :this(secret, StringUtils.DefaultEncoding.GetBytes(label), seed)
    {
    }
    public TlsPrfDeriveBytes(byte[] secret, byte[] label, byte[] seed) {
        Initialize(secret, label, seed);
    }
    public override void Reset() {
        md5Hash.Reset();
        sha1Hash.Reset();
    }
    public override byte[] GetBytes(int count) {
        // Both streams are always asked for the same count, so their buffered leftovers stay
        // aligned across calls.
        var md5Bytes = md5Hash.GetBytes(count);
        var sha1Bytes = sha1Hash.GetBytes(count);
        var result = new byte[count];
        for (var i = 0; i < count; i ++) {
            result[i] = (byte)(md5Bytes[i] ^ sha1Bytes[i]);
        }
        return result;
    }
    private void Initialize(byte[] secret, byte[] label, byte[] seed) {
        // Halves overlap by one byte for odd lengths: a 5-byte secret gives halves of bytes 0 to 2
        // and bytes 2 to 4.
        var halfLength = (secret.Length + 1) / 2;
        var labelAndSeed = new byte[label.Length + seed.Length];
        Array.Copy(label, 0, labelAndSeed, 0, label.Length);
        Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
        var firstHalf = new byte[halfLength];
        var secondHalf = new byte[halfLength];
        Array.Copy(secret, 0, firstHalf, 0, halfLength);
        Array.Copy(secret, secret.Length - halfLength, secondHalf, 0, halfLength);
        md5Hash = new PHashDeriveBytes(HashAlgorithmKind.Md5Managed, firstHalf, labelAndSeed);
        sha1Hash = new PHashDeriveBytes(HashAlgorithmKind.Sha1, secondHalf, labelAndSeed);
    }
    public void Clear() {
    }
}
/// <summary>
/// Chains HMAC rounds. A starts as seed, and each round sets A to the HMAC of the previous A. It
/// then appends the HMAC of A followed by seed, which is one hash length per round: 16 bytes for
/// MD5, 20 for SHA-1.
/// </summary>
internal class PHashDeriveBytes:
    DeriveBytes {
    private byte[] currentA;
    private byte[] seed;
    private byte[] hashInput;
    private IHash hmac;
    private readonly ByteBufferStream buffer = new ByteBufferStream();
    public PHashDeriveBytes(HashAlgorithmKind algorithm, byte[] secret, byte[] seed) {
        this.seed = seed;
        var factory = new HashAlgorithmFactory(algorithm);
        factory.Mode = HashMode.Hmac;
        factory.SetKey(secret);
        hmac = factory.Create();
        // hashInput is sized for one hash output plus the seed and is reused by every round.
        hashInput = new byte[hmac.HashSize / 8 + seed.Length];
        Reset();
    }
    public override void Reset() {
        buffer.Clear();
        // Restarting A from seed makes the next GetBytes repeat the stream from its beginning.
        currentA = seed;
    }
    public override byte[] GetBytes(int count) {
        byte[] output;
        while (buffer.Length < count) {
            hmac.Update(currentA, 0, currentA.Length);
            currentA = hmac.Finish();
            // Reset after each Finish so the next Update starts a new HMAC with the same key.
            hmac.Reset();
            Array.Copy(currentA, 0, hashInput, 0, currentA.Length);
            Array.Copy(seed, 0, hashInput, currentA.Length, seed.Length);
            hmac.Update(hashInput, 0, hashInput.Length);
            output = hmac.Finish();
            hmac.Reset();
            buffer.Write(output, 0, output.Length);
        }
        var result = buffer.GetRange(0, count);
        buffer.Remove(count);
        return result;
    }
    public void Clear() {
        // With these fields null, GetBytes has nothing to work with, so the instance must not be
        // used afterwards.
        currentA = null;
        seed = null;
        hashInput = null;
    }
}
