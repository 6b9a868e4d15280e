/*
 * Signs data with a fixed signature algorithm chosen from a hash type and a key algorithm. The key
 * comes from a given key pair, from a certificate, or from a key pair generated to a given size.
 * Sign hashes the data with the digest algorithm derived from that signature algorithm. It then
 * signs the digest with the certificate if one is set, and otherwise with the key pair.
 */
using ComponentPro.Security.Cryptography;

internal class Signer
{
    private readonly ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier algorithm;

    private readonly RSADSAKeyPair key;

    private readonly ComponentPro.Security.Certificates.X509Certificate certificate;

    private Signer(ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm, ComponentPro.Security.Certificates.KeyAlgorithm keyAlgorithm)
    {
        this.algorithm = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier.ForSignature(hashAlgorithm, keyAlgorithm);
    }

    /// <summary>
    /// The key algorithm is read from the key before the private constructor runs, so a null key
    /// throws ArgumentNullException there.
    /// </summary>
    public Signer(ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm, RSADSAKeyPair key) : this(hashAlgorithm, GetKeyAlgorithm(key))
    {
        this.key = key;
    }

    public Signer(ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm, ComponentPro.Security.Certificates.X509Certificate certificate) : this(hashAlgorithm, certificate.KeyAlgorithm)
    {
        this.certificate = certificate;
    }

    /// <summary>
    /// Only RSA and DSA keys can be generated. The signature algorithm is already set by the time
    /// an unsupported algorithm throws.
    /// </summary>
    public Signer(ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm, ComponentPro.Security.Certificates.KeyAlgorithm keyAlgorithm, int keySize) : this(hashAlgorithm, keyAlgorithm)
    {
        this.key = new RSADSAKeyPair();
        KeyAlgorithmKind algorithmKind;
        switch (keyAlgorithm)
        {
            case ComponentPro.Security.Certificates.KeyAlgorithm.RSA:
                algorithmKind = KeyAlgorithmKind.Rsa;
                break;
            case ComponentPro.Security.Certificates.KeyAlgorithm.DSA:
                algorithmKind = KeyAlgorithmKind.Dsa;
                break;
            default:
                throw new System.ArgumentOutOfRangeException("keyAlgorithm", "Unsupported key algorithm.");
        }
        this.key.Generate(algorithmKind, keySize);
    }

    /// <summary>
    /// Maps the key pair's kind to a key algorithm; any kind other than RSA or DSA throws.
    /// </summary>
    private static ComponentPro.Security.Certificates.KeyAlgorithm GetKeyAlgorithm(RSADSAKeyPair key)
    {
        if (key == null)
        {
            throw new System.ArgumentNullException("key");
        }
        switch (key.Kind)
        {
            case KeyAlgorithmKind.Rsa:
                return ComponentPro.Security.Certificates.KeyAlgorithm.RSA;
            case KeyAlgorithmKind.Dsa:
                return ComponentPro.Security.Certificates.KeyAlgorithm.DSA;
            default:
                throw new System.ArgumentOutOfRangeException("keyAlgorithm", "Unsupported key algorithm.");
        }
    }

    public byte[] Sign(byte[] data)
    {
        // The hash is computed here, so the certificate or key only signs a finished digest under
        // the hash type of the signature algorithm.
        byte[] hash = this.algorithm.GetDigestAlgorithm().CreateHashAlgorithm().ComputeHash(data);
        ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm = this.algorithm.GetHashAlgorithm();
        if (this.certificate != null)
        {
            return this.certificate.SignDigest(hash, hashAlgorithm, true);
        }
        return this.key.SignHash(hash, hashAlgorithm);
    }

    public RSADSAPrivateKey GetPrivateKey()
    {
        return this.key.GetPrivateKey();
    }

    public Asn1SubjectPublicKeyInfo GetPublicKey()
    {
        return this.key.GetPublicKeyInfo();
    }

    public ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier Algorithm
    {
        get
        {
            return this.algorithm;
        }
    }
}
