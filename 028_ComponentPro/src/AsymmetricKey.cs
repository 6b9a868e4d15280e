/*
 * Wraps one RSA, DSA or Diffie-Hellman key behind a single object that can import, generate, sign,
 * verify, encrypt, decrypt and export it. Each Import overload releases the current algorithm and
 * builds a new one through CreateAlgorithm, which tries the platform CSP first and falls back to a
 * managed implementation unless FIPS-only mode is set. Whether each CSP works is cached in static
 * nullable flags shared by all instances and guarded by SyncRoot. Operations check state through
 * EnsureUsable, and Dispose clears the algorithm only when this instance owns it.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
internal class AsymmetricKey : IDisposable {
    // Fields
    private static readonly object SyncRoot = new object();
    private AsymmetricAlgorithm algorithm;
    /// <summary>
    /// True when the held key has no private part; GetPrivateKeyInfo refuses to export in that
    /// case.
    /// </summary>
    private bool publicOnly;
    /// <summary>
    /// Cached answer to whether the Diffie-Hellman CSP can be used: null means not yet known, false
    /// sends every later import straight to the managed implementation.
    /// </summary>
    private static bool? dhCspAvailable;
    private bool disposed;
    private static bool? dsaCspAvailable;
    /// <summary>
    /// Last seen value of DSACryptoServiceProvider.UseMachineKeyStore; when it changes, the DSA
    /// availability cache is reset to unknown.
    /// </summary>
    private static bool dsaMachineKeyStore;
    /// <summary>
    /// Decides whether ReleaseAlgorithm calls Clear on the algorithm; keys wrapped with
    /// FromAlgorithm(..., false) leave that to the caller.
    /// </summary>
    private bool ownsAlgorithm;
    private static bool? rsaCspAvailable;
    private static bool rsaMachineKeyStore;
    private AsymmetricKeyType keyType;

    // Methods
    public AsymmetricKey() {
    }

    /// <summary>
    /// Throws after Dispose, and also throws when requireKey is set and nothing has been imported
    /// or generated; Import and Generate pass false so they can run on an empty key.
    /// </summary>
    private void EnsureUsable(bool requireKey) {
        if (disposed) {
            throw new ObjectDisposedException(GetType().Name);
        }
        if (requireKey && algorithm == null) {
            throw new CryptographicException("No key has been generated yet.");
        }
    }

    private static bool HasPrivateKey(DiffieHellmanParameters parameters) {
        return parameters.X != null && parameters.X.Length > 0;
    }

    private static bool HasPrivateKey(DSAParameters parameters) {
        return parameters.X != null && parameters.X.Length > 0;
    }

    /// <summary>
    /// An RSA key counts as private only when D, P and Q are all present and non-empty; D alone is
    /// not enough.
    /// </summary>
    private static bool HasPrivateKey(RSAParameters parameters) {
        bool hasExponent = parameters.D != null && parameters.D.Length > 0;
        bool hasP = parameters.P != null && parameters.P.Length > 0;
        bool hasQ = parameters.Q != null && parameters.Q.Length > 0;
        return hasP && hasQ && hasExponent;
    }

    /// <summary>
    /// Builds an RSA instance from the parameters, trying the CSP unless it is already known to be
    /// unusable, otherwise falling back to RSAManaged.
    /// </summary>
    private static RSA CreateAlgorithm(RSAParameters parameters) {
        RSA rsa = null;
        bool? cspAvailable;
        lock (SyncRoot) {
            bool machineKeyStore = RSACryptoServiceProvider.UseMachineKeyStore;
            // A change to the machine-key-store setting could change whether the CSP works, so the
            // cached result is dropped and probed again.
            if (rsaMachineKeyStore != machineKeyStore) {
                rsaCspAvailable = null;
            }
            rsaMachineKeyStore = machineKeyStore;
            cspAvailable = rsaCspAvailable;
        }
        // Both null (unknown) and true try the CSP; only a cached false skips it.
        if (cspAvailable != false) {
            bool imported = false;
            try {
                rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(parameters);
                cspAvailable = true;
                imported = true;
            } catch (CryptographicException) {
                cspAvailable = true;
            } catch (SecurityException) {
                cspAvailable = false;
            }
            if (cspAvailable.HasValue) {
                lock (SyncRoot) {
                    rsaCspAvailable = cspAvailable;
                }
            }
            if (imported) {
                return rsa;
            }
        }
        // Reached when the CSP is unavailable or refused the key; the managed implementation is
        // not allowed under FIPS-only mode.
        if (SecuritySettings.FipsAlgorithmsOnly) {
            throw new CryptographicException("RSA CSP not available or doesn't support this key size, and managed RSA forbidden in FIPS-only mode.");
        }
        rsa = new RSAManaged();
        rsa.ImportParameters(parameters);
        return rsa;
    }

    private static DSA CreateAlgorithm(DSAParameters parameters) {
        DSA dsa = null;
        bool? cspAvailable;
        lock (SyncRoot) {
            bool machineKeyStore = DSACryptoServiceProvider.UseMachineKeyStore;
            if (dsaMachineKeyStore != machineKeyStore) {
                dsaCspAvailable = null;
            }
            dsaMachineKeyStore = machineKeyStore;
            cspAvailable = dsaCspAvailable;
            // When nothing is cached yet, Mono is assumed to support the DSA CSP, and a missing
            // CryptoApi marks it unavailable without trying; otherwise the value stays null and
            // the import attempt below decides.
            if (!cspAvailable.HasValue) {
                if (RuntimeInfo.IsMono) {
                    cspAvailable = dsaCspAvailable = true;
                } else if (!CryptoApi.IsAvailable()) {
                    cspAvailable = dsaCspAvailable = false;
                }
            }
        }
        if (cspAvailable != false) {
            // Normalizing first means the key size below comes from the prime as the CSP will see
            // it.
            parameters = DSAManaged.NormalizeParameters(parameters);
            int keySize = BigIntegerBytes.GetLength(parameters.P) * 8;
            dsa = new DSACryptoServiceProvider();
            bool sizeSupported = true;
            if (!SecuritySettings.IsLegalKeySize(dsa.LegalKeySizes, keySize)) {
                sizeSupported = false;
                // Sizes above 1024 up to 2048 in steps of 64 are accepted even if LegalKeySizes
                // does not list them; for example a 2048-bit P gives 2048 % 64 = 0 and is tried,
                // while 1100 bits is sent to DSAManaged.
                if (keySize > 1024 && keySize <= 2048 && keySize % 64 == 0) {
                    sizeSupported = true;
                }
            }
            // An unsupported size skips the CSP without changing the cached availability.
            if (sizeSupported) {
                bool imported = false;
                try {
                    dsa.ImportParameters(parameters);
                    cspAvailable = true;
                    imported = true;
                } catch (CryptographicException) {
                    cspAvailable = true;
                } catch (SecurityException) {
                    cspAvailable = false;
                }
                if (cspAvailable.HasValue) {
                    lock (SyncRoot) {
                        dsaCspAvailable = cspAvailable;
                    }
                }
                if (imported) {
                    return dsa;
                }
            }
        }
        if (SecuritySettings.FipsAlgorithmsOnly) {
            throw new CryptographicException("DSA CSP not available or doesn't support this key size, and managed DSA forbidden in FIPS-only mode.");
        }
        dsa = new DSAManaged();
        dsa.ImportParameters(parameters);
        return dsa;
    }

    private static DiffieHellmanAlgorithm CreateAlgorithm(DiffieHellmanParameters parameters) {
        DiffieHellmanAlgorithm dh = null;
        bool? cspAvailable;
        lock (SyncRoot) {
            cspAvailable = dhCspAvailable;
            if (!cspAvailable.HasValue) {
                // Unlike DSA, Mono is treated as having no Diffie-Hellman CSP.
                if (RuntimeInfo.IsMono || !CryptoApi.IsAvailable()) {
                    cspAvailable = dhCspAvailable = false;
                }
            }
        }
        // Checked before any provider is chosen, so a missing prime fails even where only the
        // managed path would be used.
        if (parameters.P == null) {
            throw new CryptographicException("Missing prime modulus.");
        }
        if (cspAvailable != false) {
            // Leading zero bytes are trimmed so that keySize reflects the prime's real length in
            // bytes.
            byte[] prime = BigIntegerBytes.TrimLeadingZeros(parameters.P);
            int keySize = prime.Length * 8;
            int generatorLength = 0;
            if (parameters.G != null) {
                generatorLength = BigIntegerBytes.GetLength(parameters.G);
            }
            bool useManaged = false;
            int maxKeySize;
            // The CSP limit is 4096 bits when large keys are supported and 1024 bits otherwise.
            if (CryptoApi.SupportsLargeDiffieHellmanKeys()) {
                maxKeySize = 4096;
            } else {
                maxKeySize = 1024;
            }
            // Any of these sends the key to the managed class: too large, not a multiple of 64
            // bits, top bit of the first byte clear (so the bit length is below prime.Length * 8),
            // or a generator longer than the prime; for example a 1024-bit prime starting with
            // 0xC5 and G = 2 passes every test.
            if (keySize > maxKeySize) {
                useManaged = true;
            } else if (keySize % 64 != 0) {
                useManaged = true;
            } else if ((prime[0] & 0x80) == 0) {
                useManaged = true;
            } else if (generatorLength > prime.Length) {
                useManaged = true;
            }
            if (!useManaged) {
                bool imported = false;
                try {
                    dh = new DiffieHellmanCryptoServiceProvider();
                    dh.ImportParameters(parameters);
                    cspAvailable = true;
                    imported = true;
                } catch (CryptographicException) {
                    cspAvailable = true;
                } catch (SecurityException) {
                    cspAvailable = false;
                }
                if (cspAvailable.HasValue) {
                    lock (SyncRoot) {
                        dhCspAvailable = cspAvailable;
                    }
                }
                if (imported) {
                    return dh;
                }
            }
        }
        if (SecuritySettings.FipsAlgorithmsOnly) {
            throw new CryptographicException("Diffie-Hellman CSP not available or doesn't support this key size, and managed Diffie-Hellman forbidden in FIPS-only mode.");
        }
        dh = new DiffieHellmanManaged();
        dh.ImportParameters(parameters);
        return dh;
    }

    /// <summary>
    /// Wraps an existing algorithm without copying it; the type is taken from the runtime class,
    /// checked as RSA, then DSA, then DiffieHellmanAlgorithm, and anything else is rejected.
    /// </summary>
    public static AsymmetricKey FromAlgorithm(AsymmetricAlgorithm algorithm, bool ownsAlgorithm) {
        if (algorithm == null) {
            throw new ArgumentNullException("algorithm");
        }
        AsymmetricKeyType type;
        if (algorithm is RSA) {
            type = AsymmetricKeyType.RSA;
        } else if (algorithm is DSA) {
            type = AsymmetricKeyType.DSA;
        } else {
            if (!(algorithm is DiffieHellmanAlgorithm)) {
                throw new CryptographicException("Unsupported key algorithm.");
            }
            type = AsymmetricKeyType.DiffieHellman;
        }
        AsymmetricKey key = new AsymmetricKey();
        key.keyType = type;
        key.algorithm = algorithm;
        key.ownsAlgorithm = ownsAlgorithm;
        return key;
    }

    /// <summary>
    /// RSA signing goes through SecuritySettings with the hash name taken from the enum's name; DSA
    /// signs only SHA-1 hashes and Diffie-Hellman keys cannot sign.
    /// </summary>
    public byte[] SignHash(byte[] hash, SignatureHashAlgorithm hashAlgorithm) {
        if (hash == null) {
            throw new ArgumentNullException("hash");
        }
        EnsureUsable(true);
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            return SecuritySettings.SignHash(rsa, hash, hashAlgorithm.ToString(), true, null);
        }
        DSA dsa = algorithm as DSA;
        if (dsa == null) {
            throw new CryptographicException("Signature creation is not supported for this algorithm.");
        }
        if (hashAlgorithm != SignatureHashAlgorithm.SHA1) {
            throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");
        }
        return dsa.CreateSignature(hash);
    }

    /// <summary>
    /// RSA decrypts with PKCS#1 v1.5 padging (the false argument selects it instead of OAEP) on the
    /// CSP, or through RSAManaged for other RSA classes; Diffie-Hellman delegates to its own
    /// Decrypt.
    /// </summary>
    public byte[] Decrypt(byte[] rgb) {
        if (rgb == null) {
            throw new ArgumentNullException("rgb");
        }
        EnsureUsable(true);
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            RSACryptoServiceProvider provider = rsa as RSACryptoServiceProvider;
            if (provider != null) {
                return provider.Decrypt(rgb, false);
            }
            return RSAManaged.Decrypt(rsa, rgb);
        }
        DiffieHellmanAlgorithm dh = algorithm as DiffieHellmanAlgorithm;
        if (dh == null) {
            throw new CryptographicException("Decryption is not supported for this algorithm.");
        }
        return dh.Decrypt(rgb, false);
    }

    /// <summary>
    /// Can be called more than once; the second call does nothing.
    /// </summary>
    public void Dispose() {
        if (!disposed) {
            ReleaseAlgorithm();
            disposed = true;
        }
    }

    /// <summary>
    /// Mirrors SignHash: RSA verifies through SecuritySettings, DSA accepts only SHA-1, and any
    /// other algorithm throws.
    /// </summary>
    public bool VerifyHash(byte[] hash, SignatureHashAlgorithm hashAlgorithm, byte[] signature) {
        if (hash == null) {
            throw new ArgumentNullException("hash");
        }
        if (signature == null) {
            throw new ArgumentNullException("signature");
        }
        EnsureUsable(true);
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            return SecuritySettings.VerifyHash(rsa, hash, hashAlgorithm.ToString(), signature);
        }
        DSA dsa = algorithm as DSA;
        if (dsa == null) {
            throw new CryptographicException("Signature verification is not supported for this algorithm.");
        }
        if (hashAlgorithm != SignatureHashAlgorithm.SHA1) {
            throw new CryptographicException("Only SHA-1 hash algorithm is supported by DSA certificates.");
        }
        return dsa.VerifySignature(hash, signature);
    }

    /// <summary>
    /// For RSA this encrypts with PKCS#1 v1.5 padding; for Diffie-Hellman it takes no data and
    /// returns the key's public value instead.
    /// </summary>
    public byte[] Encrypt(byte[] rgb) {
        if (rgb == null) {
            throw new ArgumentNullException("rgb");
        }
        EnsureUsable(true);
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            RSACryptoServiceProvider provider = rsa as RSACryptoServiceProvider;
            if (provider != null) {
                return provider.Encrypt(rgb, false);
            }
            return RSAManaged.Encrypt(rsa, rgb);
        }
        DiffieHellmanAlgorithm dh = algorithm as DiffieHellmanAlgorithm;
        if (dh == null) {
            throw new CryptographicException("Encryption is not supported for this algorithm.");
        }
        if (rgb.Length != 0) {
            throw new CryptographicException("This algorithm only accepts empty data.");
        }
        return dh.GetPublicValue();
    }

    /// <summary>
    /// Clears only an owned algorithm, and always drops the reference, so a borrowed algorithm
    /// stays usable by its owner.
    /// </summary>
    private void ReleaseAlgorithm() {
        if (algorithm != null && ownsAlgorithm) {
            algorithm.Clear();
        }
        ownsAlgorithm = false;
        algorithm = null;
    }

    /// <summary>
    /// Returns only the public domain values of a freshly generated CSP key of the given size.
    /// </summary>
    public static DiffieHellmanParameters GenerateDiffieHellmanParameters(int keySize) {
        DiffieHellmanAlgorithm dh = new DiffieHellmanCryptoServiceProvider(keySize);
        return dh.ExportParameters(false);
    }

    /// <summary>
    /// Replaces any current key with a new one; RSA and DSA use CSP classes directly, while
    /// Diffie-Hellman accepts only 1024 or 2048 bits and imports a fixed prime with generator 2.
    /// </summary>
    public void Generate(AsymmetricKeyType type, int keySize) {
        EnsureUsable(false);
        ReleaseAlgorithm();
        switch (type) {
        case AsymmetricKeyType.RSA:
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);
            // Exporting the private parameters makes the provider create its key pair now rather
            // than on first use.
            rsa.ExportParameters(true);
            algorithm = rsa;
            ownsAlgorithm = true;
            keyType = type;
            return;
        case AsymmetricKeyType.DSA:
            DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(keySize);
            dsa.ExportParameters(true);
            algorithm = dsa;
            ownsAlgorithm = true;
            keyType = type;
            return;
        case AsymmetricKeyType.DiffieHellman:
            DiffieHellmanParameters parameters = default(DiffieHellmanParameters);
            switch (keySize) {
            case 2048:
                parameters.G = new byte[] { 2 };
                parameters.P = DiffieHellmanAlgorithm.GetPrime2048();
                break;
            case 1024:
                parameters.G = new byte[] { 2 };
                parameters.P = DiffieHellmanAlgorithm.GetPrime1024();
                break;
            default:
                throw new CryptographicException("Unsupported key size.");
            }
            // Import sets ownership and publicOnly; keyType is set again here though Import
            // already sets it to DiffieHellman.
            Import(parameters);
            keyType = type;
            return;
        default:
            throw new CryptographicException("Key generation for this algorithm is not supported.");
        }
    }

    /// <summary>
    /// Returns null for RSA or DSA CSP keys that are not persisted in the container, and leaves
    /// every other case to CspHelper.
    /// </summary>
    public CspParameters GetCspParameters() {
        RSACryptoServiceProvider rsa = algorithm as RSACryptoServiceProvider;
        if (rsa != null && !rsa.PersistKeyInCsp) {
            return null;
        }
        DSACryptoServiceProvider dsa = algorithm as DSACryptoServiceProvider;
        if (dsa != null && !dsa.PersistKeyInCsp) {
            return null;
        }
        return CspHelper.GetCspParameters(algorithm);
    }

    /// <summary>
    /// Only RSA and DSA keys can be exported; a Diffie-Hellman key throws even when it holds a
    /// private value.
    /// </summary>
    public PrivateKeyInfo GetPrivateKeyInfo() {
        EnsureUsable(true);
        if (publicOnly) {
            throw new CryptographicException("Private key is not available.");
        }
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            return new PrivateKeyInfo(rsa.ExportParameters(true));
        }
        DSA dsa = algorithm as DSA;
        if (dsa == null) {
            throw new CryptographicException("Not supported for this key algorithm.");
        }
        return new PrivateKeyInfo(dsa.ExportParameters(true));
    }

    public PublicKeyInfo GetPublicKeyInfo() {
        EnsureUsable(true);
        RSA rsa = algorithm as RSA;
        if (rsa != null) {
            return new PublicKeyInfo(rsa.ExportParameters(false));
        }
        DSA dsa = algorithm as DSA;
        if (dsa == null) {
            throw new CryptographicException("Not supported for this key algorithm.");
        }
        return new PublicKeyInfo(dsa.ExportParameters(false));
    }

    /// <summary>
    /// Delegates to the RSA or DSA overload, then forces publicOnly to true whatever that overload
    /// computed.
    /// </summary>
    public void Import(PublicKeyInfo key) {
        EnsureUsable(false);
        switch (key.AlgorithmIdentifier.GetKeyAlgorithm()) {
        case KeyAlgorithm.RSA:
            Import(key.GetRSAParameters());
            break;
        case KeyAlgorithm.DSA:
            Import(key.GetDSAParameters());
            break;
        default:
            throw new CryptographicException("Unsupported key algorithm.");
        }
        publicOnly = true;
    }

    /// <summary>
    /// Forces publicOnly to false after the inner import, so the key is treated as private even if
    /// its parameters lacked a private part.
    /// </summary>
    public void Import(PrivateKeyInfo key) {
        EnsureUsable(false);
        switch (key.AlgorithmIdentifier.GetKeyAlgorithm()) {
        case KeyAlgorithm.RSA:
            Import(key.GetRSAParameters());
            break;
        case KeyAlgorithm.DSA:
            Import(key.GetDSAParameters());
            break;
        default:
            throw new CryptographicException("Unsupported key algorithm.");
        }
        publicOnly = false;
    }

    /// <summary>
    /// The previous key is released before the new one is built, so if CreateAlgorithm throws, the
    /// object is left holding no key.
    /// </summary>
    public void Import(RSAParameters parameters) {
        EnsureUsable(false);
        ReleaseAlgorithm();
        algorithm = CreateAlgorithm(parameters);
        ownsAlgorithm = true;
        keyType = AsymmetricKeyType.RSA;
        publicOnly = !HasPrivateKey(parameters);
    }

    public void Import(DSAParameters parameters) {
        EnsureUsable(false);
        ReleaseAlgorithm();
        algorithm = CreateAlgorithm(parameters);
        ownsAlgorithm = true;
        keyType = AsymmetricKeyType.DSA;
        publicOnly = !HasPrivateKey(parameters);
    }

    public void Import(DiffieHellmanParameters parameters) {
        EnsureUsable(false);
        ReleaseAlgorithm();
        algorithm = CreateAlgorithm(parameters);
        ownsAlgorithm = true;
        keyType = AsymmetricKeyType.DiffieHellman;
        publicOnly = !HasPrivateKey(parameters);
    }

    // Properties
    public AsymmetricKeyType KeyType {
        get {
            return keyType;
        }
    }

    internal AsymmetricAlgorithm Algorithm {
        get {
            return algorithm;
        }
    }

    /// <summary>
    /// Reports 0 when no key is held, including after Dispose, instead of throwing.
    /// </summary>
    public int KeySize {
        get {
            if (algorithm == null) {
                return 0;
            }
            return algorithm.KeySize;
        }
    }

    public bool IsPublicKeyOnly {
        get {
            return publicOnly;
        }
    }
}
