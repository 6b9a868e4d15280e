/*
 * Pairs a signature hash choice with a key source and produces signatures over raw data. The
 * private constructor maps the hash and the key algorithm to a signature algorithm OID and a hash
 * name, and for DSA it refuses every hash except SHA1. The public constructors then attach either
 * an external KeyProvider or a newly generated RSA or DSA key of the requested size. Sign prefers
 * the provider, which receives a digest computed here; otherwise it signs with the local key using
 * the same hash.
 */
using System;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;

/// <summary>
/// Holds key pair and signature hash algorithm.
/// </summary>
internal class SigningKey {
    private readonly HashAlgorithmType hashAlgorithm;
    private readonly ObjectIdentifier signatureAlgorithm;
    private readonly string hashName;
    private readonly KeyAlgorithm keyAlgorithm;
    private readonly KeyProvider keyProvider;
    private readonly DSACryptoServiceProvider dsa;
    private readonly RSACryptoServiceProvider rsa;

    /// <summary>
    /// Gets the signature algorithm associated with the key pair.
    /// </summary>
    public ObjectIdentifier SignatureAlgorithm {
        get {
            return signatureAlgorithm;
        }
    }

    public KeyAlgorithm KeyAlgorithm {
        get {
            return keyAlgorithm;
        }
    }


    private SigningKey(HashAlgorithmType signatureHashAlgorithm, KeyAlgorithm algorithm) {
        // Every accepted case sets both signatureAlgorithm and hashName, and both public
        // constructors chain here. For example, (SHA256, Dsa) throws before any key is created or
        // stored.
        switch (signatureHashAlgorithm) {
            case HashAlgorithmType.MD5:
                if (algorithm == KeyAlgorithm.Dsa) {
                    throw new CryptographicException("MD5 cannot be used with DSA.");
                }
                signatureAlgorithm = new ObjectIdentifier("1.2.840.113549.1.1.4");
                hashName = "MD5";
                break;
            // SHA1 is the only hash with two OIDs, one for DSA and one for any other key
            // algorithm.
            case HashAlgorithmType.SHA1:
                if (algorithm == KeyAlgorithm.Dsa) {
                    signatureAlgorithm = new ObjectIdentifier("1.2.840.10040.4.3");
                }
                else {
                    signatureAlgorithm = new ObjectIdentifier("1.2.840.113549.1.1.5");
                }
                hashName = "SHA1";
                break;
            case HashAlgorithmType.SHA256:
                if (algorithm == KeyAlgorithm.Dsa) {
                    throw new CryptographicException("SHA-256 cannot be used with DSA.");
                }
                signatureAlgorithm = new ObjectIdentifier("1.2.840.113549.1.1.11");
                hashName = "SHA256";
                break;
            case HashAlgorithmType.SHA384:
                if (algorithm == KeyAlgorithm.Dsa) {
                    throw new CryptographicException("SHA-384 cannot be used with DSA.");
                }
                signatureAlgorithm = new ObjectIdentifier("1.2.840.113549.1.1.12");
                hashName = "SHA384";
                break;
            case HashAlgorithmType.SHA512:
                if (algorithm == KeyAlgorithm.Dsa) {
                    throw new CryptographicException("SHA-512 cannot be used with DSA.");
                }
                signatureAlgorithm = new ObjectIdentifier("1.2.840.113549.1.1.13");
                hashName = "SHA512";
                break;
            default:
                throw new ArgumentException("Unsupported signature hash algorithm.", "signatureHashAlgorithm");
        }
        keyAlgorithm = algorithm;
        hashAlgorithm = signatureHashAlgorithm;
    }

    public SigningKey(HashAlgorithmType signatureHashAlgorithm, KeyProvider provider)
        : this(signatureHashAlgorithm, provider.KeyAlgorithm) {
        // The key algorithm comes from the provider, so the DSA hash limits apply to provider keys
        // too. No local rsa or dsa is created, so GetPrivateKeyInfo and GetPublicKeyInfo throw for
        // an instance built this way.
        keyProvider = provider;
    }

    public SigningKey(HashAlgorithmType signatureHashAlgorithm, KeyAlgorithm algorithm, int keySize)
        : this(signatureHashAlgorithm, algorithm) {
        // The hash check in the chained constructor has already run, so an unsupported pair fails
        // before any key is generated. The new key has keySize bits.
        switch (algorithm) {
            case KeyAlgorithm.Dsa:
                dsa = new DSACryptoServiceProvider(keySize);
                break;
            case KeyAlgorithm.Rsa:
                rsa = new RSACryptoServiceProvider(keySize);
                break;
            default:
                throw new CryptographicException("Unsupported key algorithm.");
        }
    }

    public PrivateKeyInfo GetPrivateKeyInfo() {
        if (rsa != null) {
            // ExportParameters(true) includes the private parts of the key. At most one of rsa and
            // dsa is ever set, so the order of these checks does not change the result.
            RSAParameters rsaParameters = rsa.ExportParameters(true);
            return new PrivateKeyInfo(rsaParameters);
        }
        if (dsa != null) {
            DSAParameters dsaParameters = dsa.ExportParameters(true);
            return new PrivateKeyInfo(dsaParameters);
        }
        throw new CryptographicException("Unable to construct private key info.");
    }

    public PublicKeyInfo GetPublicKeyInfo() {
        if (rsa != null) {
            RSAParameters rsaParameters = rsa.ExportParameters(false);
            return new PublicKeyInfo(rsaParameters);
        }
        if (dsa != null) {
            DSAParameters dsaParameters = dsa.ExportParameters(false);
            return new PublicKeyInfo(dsaParameters);
        }
        throw new CryptographicException("Unable to construct public key info.");
    }

    public byte[] Sign(byte[] data) {
        if (keyProvider != null) {
            // With a provider, the data is hashed here under hashName and only the digest is
            // passed on, together with the hash type.
            HashAlgorithm hash = (HashAlgorithm)CryptoHelper.CreateFromName(hashName, true);
            byte[] digest = hash.ComputeHash(data);
            return keyProvider.SignHash(digest, hashAlgorithm, true);
        }
        if (rsa != null) {
            return rsa.SignData(data, hashName);
        }
        if (dsa != null) {
            // DSACryptoServiceProvider.SignData takes no hash name and uses SHA1, which is the
            // only hash the constructor allows for DSA.
            return dsa.SignData(data);
        }
        throw new CryptographicException("Unable to sign hash.");
    }
}
