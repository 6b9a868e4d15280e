using System;
using System.IO;
using System.Security.Cryptography;
namespace ComponentPro.Security {
    // More of SecuritySettings: the helpers the certificate class calls.
    public static partial class SecuritySettings {
        /// <summary>
        /// Reads a stream to its end, in blocks of <paramref name="blockSize"/> bytes.
        /// </summary>
        internal static byte[] BufferToBytes(Stream stream, int blockSize) {
            MemoryStream result = new MemoryStream();
            byte[] buffer = new byte[blockSize];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) {
                result.Write(buffer, 0, read);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Tells whether a CryptoAPI key object holds only a public key.
        /// </summary>
        internal static bool PublicOnlyKey(AsymmetricAlgorithm key) {
            RSACryptoServiceProvider rsa = key as RSACryptoServiceProvider;
            if (rsa != null) {
                return rsa.PublicOnly;
            }
            DSACryptoServiceProvider dsa = key as DSACryptoServiceProvider;
            return dsa != null && dsa.PublicOnly;
        }

        /// <summary>
        /// Signs a hash with PKCS#1 v1.5 padding; "MD5SHA1" (TLS 1.0 and 1.1) is signed without a
        /// DigestInfo. <paramref name="silent"/> refuses a CryptoAPI key that would prompt;
        /// <paramref name="getPublicKey"/> (the certificate's public key) is not needed by the key
        /// objects handled here.
        /// </summary>
        internal static byte[] SignHash(RSA rsa, byte[] hash, string hashAlgorithm, bool silent, Func<RSAParameters> getPublicKey) {
            if (hashAlgorithm == "MD5SHA1") {
                return ComponentPro.Security.Cryptography.RSADSAKeyPair.SignMd5Sha1(rsa, hash);
            }
            RSACryptoServiceProvider csp = rsa as RSACryptoServiceProvider;
            if (csp != null) {
                if (silent && csp.CspKeyContainerInfo.Protected) {
                    throw new CryptographicException("CSP needs to display UI to operate.");
                }
                return csp.SignHash(hash, CryptoConfig.MapNameToOID(hashAlgorithm));
            }
            return rsa.SignHash(hash, new HashAlgorithmName(hashAlgorithm), RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// Turns a signature as the key objects make it into its encoded form: an RSA signature
        /// stays as it is, a DSA signature (r and s joined) becomes Dss-Sig-Value.
        /// </summary>
        internal static byte[] EncodeSignature(byte[] signature, ComponentPro.Security.Certificates.KeyAlgorithm keyAlgorithm) {
            if (keyAlgorithm != ComponentPro.Security.Certificates.KeyAlgorithm.DSA) {
                return signature;
            }
            int half = signature.Length / 2;
            Org.BouncyCastle.Math.BigInteger r = new Org.BouncyCastle.Math.BigInteger(1, signature, 0, half);
            Org.BouncyCastle.Math.BigInteger s = new Org.BouncyCastle.Math.BigInteger(1, signature, half, half);
            return new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(r), new Org.BouncyCastle.Asn1.DerInteger(s)).GetDerEncoded();
        }
    }
}
