/*
 * Turns algorithm names into cryptographic algorithm objects and adds helpers for key and IV
 * checks, random bytes, 32-bit byte-order conversion, signature encoding and RSA hash signing and
 * verification. The typed factories all go through the name-based CreateAlgorithm, cast its result
 * and decide whether a null or wrong kind should throw. Name lookup reads SecuritySettings on
 * every call, so changing the FIPS-only flag affects later calls. Random key material comes from a
 * replaceable static generator, or from a freshly created one when none is set. RSA signing and
 * verification send CSP-backed keys through the managed RSA code whenever the hash is the combined
 * MD5SHA1, by copying key parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Security.Cryptography;
using ComponentPro.Security;



internal static class CryptographyHelper
{
    /// <summary>
    /// Stripped from incoming names so that, for example, "System.Security.Cryptography.SHA1" is
    /// looked up as "SHA1".
    /// </summary>
    private const string CryptographyNamespacePrefix = "System.Security.Cryptography.";



    public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algorithmName)
    {
        // An unknown name throws "not available" inside CreateAlgorithm; a known name of another
        // kind, such as "SHA1", passes that check but fails this cast and throws "not asymmetric".
        AsymmetricAlgorithm algorithm = CreateAlgorithm(algorithmName, true) as AsymmetricAlgorithm;

        if (algorithm == null)
        {
            throw new CryptographicException(String.Format("Algorithm '{0}' is not asymmetric cipher.", algorithmName));
        }

        return algorithm;
    }

    public static HashAlgorithm CreateHashAlgorithm(string algorithmName)
    {
        return CreateHashAlgorithm(algorithmName, true);
    }

    public static HashAlgorithm CreateHashAlgorithm(string algorithmName, bool throwOnError)
    {
        // With throwOnError false, an unknown name and a name of the wrong kind both come back as
        // null.
        HashAlgorithm algorithm = CreateAlgorithm(algorithmName, throwOnError) as HashAlgorithm;

        if (algorithm == null)
        {
            if (throwOnError)
                throw new CryptographicException(String.Format("Algorithm '{0}' is not hash algorithm.", algorithmName));
        }

        return algorithm;
    }

    public static SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithmName, CipherMode mode, PaddingMode padding)
    {
        return CreateSymmetricAlgorithm(algorithmName, mode, padding, true);
    }

    public static SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithmName, CipherMode mode, PaddingMode padding, bool throwOnError)
    {
        SymmetricAlgorithm algorithm = CreateAlgorithm(algorithmName, throwOnError) as SymmetricAlgorithm;

        if (algorithm == null)
        {
            if (throwOnError)
                throw new CryptographicException(String.Format("Algorithm '{0}' is not symmetric cipher.", algorithmName));

            return null;
        }

        // Neither CipherMode nor PaddingMode defines zero, so passing 0 keeps the algorithm's own
        // default mode or padding.
        if (mode != 0)
            algorithm.Mode = mode;

        if (padding != 0)
            algorithm.Padding = padding;

        return algorithm;
    }

    public static object CreateAlgorithm(string algorithmName, bool throwOnError)
    {
        object obj = null;

        obj = CreateAlgorithm(algorithmName);

        if (obj == null)
        {
            if (throwOnError)
                throw new CryptographicException(String.Format("Algorithm '{0}' is not available.", algorithmName));
        }

        return obj;
    }

    /// <summary>
    /// Suffixes are stripped in a fixed order: namespace prefix, then trailing "!" (allow
    /// non-FIPS), then trailing "#" (prefer managed). "MD5#!" sets both flags, but "MD5!#" strips
    /// only "#", leaves "MD5!" and matches no case, so it returns null. Names are matched
    /// case-sensitively.
    /// </summary>
    public static object CreateAlgorithm(string algorithmName)
    {
        if (algorithmName.StartsWith(CryptographyNamespacePrefix, StringComparison.Ordinal))
            algorithmName = algorithmName.Substring(CryptographyNamespacePrefix.Length);

        bool allowNonFips = algorithmName.EndsWith("!", StringComparison.OrdinalIgnoreCase);

        if (allowNonFips)
            algorithmName = algorithmName.TrimEnd('!');

        bool preferManaged = algorithmName.EndsWith("#", StringComparison.OrdinalIgnoreCase);

        if (preferManaged)
            algorithmName = algorithmName.TrimEnd('#');

        // This snapshot is read only by the AES case; the other cases read the setting again.
        bool fipsOnly = SecuritySettings.FipsAlgorithmsOnly;

        switch (algorithmName)
        {
            // SHA1, DES and TripleDES are returned whatever the FIPS setting is.
            case "SHA":
            case "SHA1":
            case "HashAlgorithm":
                return SHA1.Create();

            // Under FIPS-only without "!" this returns null; when MD4 is allowed, the managed
            // class is always used.
            case "MD4":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                return new Md4Managed(true);

            // With FIPS-only and "!", MD5 comes from the managed class instead of MD5.Create; with
            // FIPS-only off, the platform factory is used.
            case "MD5":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                else if (SecuritySettings.FipsAlgorithmsOnly)
                    return new Md5Managed(true);
                else
                    return MD5.Create();

            case "DES":
                return DES.Create();

            case "3DES":
            case "TripleDES":
            case "Triple DES":
            // The base type names act as defaults: "SymmetricAlgorithm" gives TripleDES,
            // "HashAlgorithm" gives SHA1 and "AsymmetricAlgorithm" gives RSA.
            case "SymmetricAlgorithm":
                return TripleDES.Create();

            case "RC2":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                else if (SecuritySettings.FipsAlgorithmsOnly)
                    return new Rc2Managed(true);
                else
                    return RC2.Create();

            case "RC4":
            case "ArcFour":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                return new ArcFourManaged(true);

            case "Blowfish":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                return new BlowfishManaged(true);

            case "Twofish":
                if (SecuritySettings.FipsAlgorithmsOnly && !allowNonFips)
                    return null;
                return new TwofishManaged(true);

            case "AsymmetricAlgorithm":
            case "RSA":
                // && binds tighter than ||, so FIPS-only forces the CSP even when "#" is given.
                // For example, "RSA#" yields RsaManaged with FIPS-only off and
                // RSACryptoServiceProvider with it on.
                if (!preferManaged && SecuritySettings.UseCryptoServiceProvider || SecuritySettings.FipsAlgorithmsOnly)
                    return new RSACryptoServiceProvider();

                return new RsaManaged();

            case "DSA":
                if (!preferManaged && SecuritySettings.UseCryptoServiceProvider || SecuritySettings.FipsAlgorithmsOnly)
                    return new DSACryptoServiceProvider();

                return new DsaManaged();

            case "DH":
                // The CSP is chosen only when CspHelper reports Diffie-Hellman support and "#" is
                // absent, or when FIPS-only is set.
                if (!preferManaged && CspHelper.IsDiffieHellmanSupported() || SecuritySettings.FipsAlgorithmsOnly)
                    return new DiffieHellmanCryptoServiceProvider();

                return new DiffieHellmanManaged();

            // Under FIPS-only, AES and Rijndael break out to the final null, and "!" does not
            // change this.
            case "AES":
            case "Rijndael":
                if (!fipsOnly)
                    return new RijndaelManaged();

                break;
        }

        return null;
    }

    /// <summary>
    /// Fills only P and G, imports them into a disposable key holder, then reads the private value
    /// X and public value Y from the parameters the key exports with private data included.
    /// </summary>
    [Obsolete("This method has been deprecated. Please use DiffieHellmanManaged or DiffieHellmanCryptoServiceProvider instead.", false)]
    public static void GenerateDiffieHellmanKeys(byte[] prime, byte[] generator, out byte[] privateKey, out byte[] publicKey)
    {
#pragma warning disable CS0618 // Type or member is obsolete
        DHParameters keyInfo = new DHParameters();

        keyInfo.P = prime;
        keyInfo.G = generator;

        using (DiffieHellmanKeyHolder cache = new DiffieHellmanKeyHolder())
        {
            cache.ImportParameters(keyInfo);
            // The cast goes through object, so it is checked only at run time.
            DiffieHellman key = (DiffieHellman)(object)cache.Key;
            keyInfo = key.ExportParameters(true);

            privateKey = keyInfo.X;
            publicKey = keyInfo.Y;
        }
#pragma warning restore CS0618 // Type or member is obsolete
    }

    /// <summary>
    /// Fills only G and the caller's private X, imports them, then derives the secret from the
    /// other party's public key with DecryptKeyExchange.
    /// </summary>
    [Obsolete("This method has been deprecated. Please use DiffieHellmanManaged or DiffieHellmanCryptoServiceProvider instead.", false)]
    public static byte[] ComputeDiffieHellmanSharedSecret(byte[] generator, byte[] privateKey, byte[] otherPublicKey)
    {
#pragma warning disable CS0618 // Type or member is obsolete
        DHParameters keyInfo = new DHParameters();

        keyInfo.G = generator;
        keyInfo.X = privateKey;

        using (DiffieHellmanKeyHolder cache = new DiffieHellmanKeyHolder())
        {
            cache.ImportParameters(keyInfo);
            DiffieHellman key = (DiffieHellman)(object)cache.Key;
            return key.DecryptKeyExchange(otherPublicKey, true);
        }
#pragma warning restore CS0618 // Type or member is obsolete
    }

    /// <summary>
    /// A size is legal when it lies in [MinSize, MaxSize] and is a whole number of SkipSize steps
    /// above MinSize. With 128..256 step 64, 192 gives a difference of 64 and remainder 0, so it is
    /// legal, while 160 gives remainder 32 and is not. SkipSize 0 allows only MinSize.
    /// </summary>
    private static bool IsValidKeySize(KeySizes keySizes, int size)
    {
        if (size < keySizes.MinSize || size > keySizes.MaxSize)
            return false;

        int difference = size - keySizes.MinSize;

        if (keySizes.SkipSize == 0)
            return difference == 0;

        int remainder = difference % keySizes.SkipSize;

        return remainder == 0;
    }

    /// <summary>
    /// Returns true if any range accepts the size; an empty array gives false.
    /// </summary>
    internal static bool IsValidKeySize(KeySizes[] keySizes, int size)
    {
        for (int i = 0; i < keySizes.Length; i++)
        {
            if (IsValidKeySize(keySizes[i], size))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The length is in bytes and is filled from the shared generator.
    /// </summary>
    internal static byte[] GenerateKey(int length)
    {
        RandomNumberGenerator rng = CryptographyHelper.GetRandomNumberGenerator();
        byte[] key = new byte[length];
        rng.GetBytes(key);
        return key;
    }

    /// <summary>
    /// A null key is generated as keySize/8 bytes (256 gives 32), while a given key is checked in
    /// bits against the legal sizes. Non-ECB modes get an IV of exactly blockSize/8 bytes (128
    /// gives 16). ECB always sets the IV to null, even when one was passed in.
    /// </summary>
    internal static void ValidateKeyAndIV(ref byte[] key, ref byte[] iv, int keySize, int blockSize, CipherMode mode, KeySizes[] legalKeySizes)
    {
        if (key == null)
            key = CryptographyHelper.GenerateKey(keySize / 8);
        else
        {
            if (!CryptographyHelper.IsValidKeySize(legalKeySizes, key.Length * 8))
                throw new CryptographicException("Invalid key size.");
        }

        if (mode != CipherMode.ECB)
        {
            if (iv == null)
                iv = CryptographyHelper.GenerateKey(blockSize / 8);
            else
            {
                if (iv.Length * 8 != blockSize)
                    throw new CryptographicException("Invalid IV size.");
            }
        }
        else
            iv = null;
    }

    /// <summary>
    /// Most significant byte first: bytes 01 02 03 04 give 0x01020304. There is no bounds check, so
    /// offset+3 must lie inside the buffer.
    /// </summary>
    internal static uint ReadUInt32BigEndian(byte[] buffer, int offset)
    {
        return ((uint)buffer[offset] << 24) + ((uint)buffer[offset + 1] << 16) + ((uint)buffer[offset + 2] << 8) + buffer[offset + 3];
    }

    /// <summary>
    /// Fills from offset+3 back to offset, writing the low byte last in the buffer, which reverses
    /// the read above.
    /// </summary>
    internal static void WriteUInt32BigEndian(uint value, byte[] output, int offset)
    {
        for (int i = 3; i >= 0; i--)
        {
            output[offset + i] = (byte)(value & 0xff);
            value >>= 8;
        }
    }

    /// <summary>
    /// Least significant byte first: bytes 01 02 03 04 give 0x04030201.
    /// </summary>
    internal static uint ReadUInt32LittleEndian(byte[] buffer, int offset)
    {
        return buffer[offset] + ((uint)buffer[offset + 1] << 8) + ((uint)buffer[offset + 2] << 16) + ((uint)buffer[offset + 3] << 24);
    }

    internal static void WriteUInt32LittleEndian(uint value, byte[] output, int offset)
    {
        for (int i = 0; i < 4; i++)
        {
            output[offset + i] = (byte)(value & 0xff);
            value >>= 8;
        }
    }

    /// <summary>
    /// Stays null until set, and setting it to null again brings back a fresh
    /// RandomNumberGenerator.Create() on each request.
    /// </summary>
    private static RandomNumberGenerator _randomNumberGenerator;

    internal static void SetRandomNumberGenerator(RandomNumberGenerator generator)
    {
        _randomNumberGenerator = generator;
    }

    public static RandomNumberGenerator GetRandomNumberGenerator()
    {
        return _randomNumberGenerator ?? RandomNumberGenerator.Create();
    }

    public static byte[] GetRandomBytes(int count)
    {
        byte[] bytesMsg = new byte[count];

        GetRandomNumberGenerator().GetBytes(bytesMsg);

        return bytesMsg;
    }

    /// <summary>
    /// Raw returns the same array instance. Asn1 loads the raw bytes into a DsaSignatureSequence
    /// and returns its encoding. Any other format throws.
    /// </summary>
    public static byte[] EncodeSignature(byte[] rawSignature, SignatureFormat format)
    {
        switch (format)
        {
            case SignatureFormat.Raw:
                return rawSignature;

            case SignatureFormat.Asn1:
                DsaSignatureSequence sequence = new DsaSignatureSequence();
                SignatureEncoder.Load(sequence, rawSignature);
                return sequence.GetEncoded();

            default:
                throw new CryptographicException("Unsupported signature algorithm.");
        }
    }

    /// <summary>
    /// The reverse of EncodeSignature: Asn1 input is parsed into a sequence and turned back into
    /// raw bytes, and Raw is returned as given.
    /// </summary>
    public static byte[] DecodeSignature(byte[] signature, SignatureFormat format)
    {
        switch (format)
        {
            case SignatureFormat.Raw:
                return signature;

            case SignatureFormat.Asn1:
                DsaSignatureSequence sequence = new DsaSignatureSequence(signature);
                return SignatureDecoder.ToRawSignature(sequence);

            default:
                throw new CryptographicException("Unsupported signature algorithm.");
        }
    }

    /// <summary>
    /// Only the RSA and DSA CSP types can report public-only; any other algorithm, including
    /// managed ones or null, gives false.
    /// </summary>
    internal static bool IsPublicOnly(AsymmetricAlgorithm algorithm)
    {
        RSACryptoServiceProvider rsaCsp = algorithm as RSACryptoServiceProvider;

        if (rsaCsp != null)
            return rsaCsp.PublicOnly;

        DSACryptoServiceProvider dsaCsp = algorithm as DSACryptoServiceProvider;

        return dsaCsp != null && dsaCsp.PublicOnly;
    }

    internal static bool VerifyRsaHash(RSA rsa, byte[] hash, string hashAlgorithm, byte[] signature)
    {
        if (rsa == null)
            throw new ArgumentNullException("rsa");

        if (hash == null)
            throw new ArgumentNullException("hash");

        if (signature == null)
            throw new ArgumentNullException("signature");

        // A name that RsaManaged.GetHashInfo recognises is replaced by its OID; otherwise the
        // string is used as given.
        HashAlgorithmInfo h;

        if ((h = RsaManaged.GetHashInfo(hashAlgorithm)) != null)
            hashAlgorithm = h.Oid;

        RSACryptoServiceProvider rsaCsp = rsa as RSACryptoServiceProvider;

        if (rsaCsp != null)
        {
            // For MD5SHA1, only the public parameters are copied into a new RsaManaged and
            // verification falls through to the managed path. Every other hash is verified by the
            // CSP itself.
            if (hashAlgorithm == "MD5SHA1")
            {
                RSAParameters rsaParams = rsa.ExportParameters(false);

                rsa = new RsaManaged();
                rsa.ImportParameters(rsaParams);
            }
            else
                return rsaCsp.VerifyHash(hash, hashAlgorithm, signature);
        }

        // Non-CSP RSA objects come straight here without copying anything.
        return RsaManaged.VerifyHash(rsa, hash, hashAlgorithm, signature);
    }

    /// <summary>
    /// Checks the arguments, then calls the overload below without an exporter, so
    /// rsa.ExportParameters supplies the key when copying is needed.
    /// </summary>
    internal static byte[] SignRsaHash(RSA rsa, byte[] hash, string hashAlgorithm, bool includePrivate)
    {
        if (rsa == null)
            throw new ArgumentNullException("rsa");

        if (hash == null)
            throw new ArgumentNullException("hash");

        return SignRsaHash(rsa, hash, hashAlgorithm, includePrivate, null);
    }

    /// <summary>
    /// Lets a caller supply the RSA parameters itself in place of rsa.ExportParameters; the signing
    /// path calls it with (true, true).
    /// </summary>
    internal delegate RSAParameters RsaParametersExporter(bool exportPrivate, bool includePrivate);

    internal static byte[] SignRsaHash(RSA rsa, byte[] hash, string hashAlgorithm, bool includePrivate, RsaParametersExporter exporter)
    {
        HashAlgorithmInfo h;

        if ((h = RsaManaged.GetHashInfo(hashAlgorithm)) != null)
            hashAlgorithm = h.Oid;

        RSACryptoServiceProvider rsaCsp = rsa as RSACryptoServiceProvider;

        if (rsaCsp != null)
        {
            // The CSP signs directly unless the hash is MD5SHA1, which is re-signed through a
            // managed copy of the full key.
            if (hashAlgorithm != "MD5SHA1")
                return rsaCsp.SignHash(hash, hashAlgorithm);
            else
            {
                RSAParameters rsaParams;

                // A supplied exporter takes priority; otherwise ExportParameters(true) is used,
                // which needs the private key to be present.
                if (exporter != null)
                    rsaParams = exporter(true, true);
                else
                    rsaParams = rsa.ExportParameters(true);

                rsa = new RsaManaged();
                rsa.ImportParameters(rsaParams);
            }
        }

        // Reached by non-CSP keys and by the managed copy made for MD5SHA1.
        return RsaManaged.SignHash(rsa, hash, hashAlgorithm);
    }
}
