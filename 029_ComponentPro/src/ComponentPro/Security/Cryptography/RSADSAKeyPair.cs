namespace ComponentPro.Security.Cryptography {
   using System;
   using System.Security.Cryptography;
   using ComponentPro.Security.Certificates;
   using Org.BouncyCastle.Crypto;
   using Org.BouncyCastle.Crypto.Encodings;
   using Org.BouncyCastle.Crypto.Engines;
   using Org.BouncyCastle.Crypto.Parameters;
   using Org.BouncyCastle.Crypto.Signers;
   using Org.BouncyCastle.Math;
   using Org.BouncyCastle.Security;

   /// <summary>
   /// An RSA or DSA key held by a runtime key object, with the raw operations the certificate and
   /// protocol code use.
   /// </summary>
   internal sealed class RSADSAKeyPair : IDisposable {
      private AsymmetricAlgorithm innerKey;
      private bool ownsKey;
      private DSAParameters? dsaParameters;

      /// <summary>
      /// Wraps a runtime key; with <paramref name="ownsKey"/> the pair disposes it.
      /// </summary>
      public static RSADSAKeyPair GetKeyPair(AsymmetricAlgorithm key, bool ownsKey) {
         if (key == null) {
            throw new ArgumentNullException("key");
         }
         if (!(key is RSA) && !(key is DSA)) {
            throw new CryptographicException("Only RSA and DSA keys are supported.");
         }
         RSADSAKeyPair pair = new RSADSAKeyPair();
         pair.innerKey = key;
         pair.ownsKey = ownsKey;
         return pair;
      }

      public AsymmetricAlgorithm InnerKey {
         get { return innerKey; }
      }

      public void SetKey(RSADSAPrivateKey key) {
         if (key == null) {
            throw new ArgumentNullException("key");
         }
         if (key.AlgorithmParameters.Oid.Value == RSADSAPrivateKey.RsaOid) {
            SetKey(key.GetRSAParameters());
         }
         else {
            SetKey(key.GetDSAParameters());
         }
      }

      public void SetKey(RSAParameters parameters) {
         RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
         rsa.ImportParameters(parameters);
         Replace(rsa);
      }

      public void SetKey(DSAParameters parameters) {
         DSACryptoServiceProvider dsa = new DSACryptoServiceProvider();
         dsa.ImportParameters(parameters);
         Replace(dsa);
         dsaParameters = parameters;
      }

      /// <summary>
      /// Makes a new key of the kind and size.
      /// </summary>
      public void Generate(KeyAlgorithmKind kind, int keySize) {
         if (kind == KeyAlgorithmKind.Rsa) {
            Replace(new RSACryptoServiceProvider(keySize));
         }
         else {
            Replace(new DSACryptoServiceProvider(keySize));
         }
      }

      /// <summary>
      /// The kind of the key.
      /// </summary>
      public KeyAlgorithmKind Kind {
         get { return innerKey is DSA ? KeyAlgorithmKind.Dsa : KeyAlgorithmKind.Rsa; }
      }

      /// <summary>
      /// The private key.
      /// </summary>
      public RSADSAPrivateKey GetPrivateKey() {
         DSA dsa = innerKey as DSA;
         if (dsa != null) {
            return new RSADSAPrivateKey(dsa.ExportParameters(true));
         }
         return new RSADSAPrivateKey(GetRsa().ExportParameters(true));
      }

      /// <summary>
      /// Takes the public key of a SubjectPublicKeyInfo.
      /// </summary>
      public void SetKey(Asn1SubjectPublicKeyInfo publicKey) {
         AsymmetricKeyParameter key = publicKey.GetKey();
         Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters dsa = key as Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters;
         if (dsa != null) {
            DSAParameters parameters = new DSAParameters();
            parameters.P = dsa.Parameters.P.ToByteArrayUnsigned();
            parameters.Q = dsa.Parameters.Q.ToByteArrayUnsigned();
            parameters.G = dsa.Parameters.G.ToByteArrayUnsigned();
            parameters.Y = dsa.Y.ToByteArrayUnsigned();
            SetKey(parameters);
            return;
         }
         SetKey(DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters) key));
      }

      /// <summary>
      /// The SubjectPublicKeyInfo of the key.
      /// </summary>
      public Asn1SubjectPublicKeyInfo GetPublicKeyInfo() {
         AsymmetricKeyParameter key;
         DSA dsa = innerKey as DSA;
         if (dsa != null) {
            key = DotNetUtilities.GetDsaPublicKey(dsa.ExportParameters(false));
         }
         else {
            key = DotNetUtilities.GetRsaPublicKey(GetRsa().ExportParameters(false));
         }
         return new Asn1SubjectPublicKeyInfo(Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key).GetDerEncoded());
      }

      /// <summary>
      /// Signs a hash: PKCS#1 v1.5 for RSA, the DER sequence of r and s (as X.509 and PKCS#10 hold it) for DSA.
      /// </summary>
      public byte[] SignHash(byte[] hash, HashAlgorithmType hashAlgorithm) {
         DSA dsa = innerKey as DSA;
         if (dsa != null) { // signed here: Mono's DSA takes SHA-1 hashes only and exports only a 20-byte X
            DSAParameters parameters = dsaParameters ?? dsa.ExportParameters(true);
            BigInteger q = new BigInteger(1, parameters.Q);
            DsaSigner signer = new DsaSigner();
            signer.Init(true, new DsaPrivateKeyParameters(new BigInteger(1, parameters.X), new DsaParameters(new BigInteger(1, parameters.P), q, new BigInteger(1, parameters.G))));
            BigInteger[] rs = signer.GenerateSignature(hash);
            return StandardDsaEncoding.Instance.Encode(q, rs[0], rs[1]);
         }
         return ComponentPro.Security.SecuritySettings.SignHash(GetRsa(), hash, hashAlgorithm.ToString(), false, null);
      }

      private void Replace(AsymmetricAlgorithm key) {
         Dispose();
         innerKey = key;
         dsaParameters = null;
         ownsKey = true;
      }

      /// <summary>
      /// RSA encryption with PKCS#1 v1.5 padding.
      /// </summary>
      public byte[] EncryptRawData(byte[] data) {
         RSACryptoServiceProvider csp = innerKey as RSACryptoServiceProvider;
         if (csp != null) {
            return csp.Encrypt(data, false);
         }
         return GetRsa().Encrypt(data, RSAEncryptionPadding.Pkcs1);
      }

      /// <summary>
      /// RSA decryption of a PKCS#1 v1.5 block.
      /// </summary>
      public byte[] DecryptRawData(byte[] data) {
         RSACryptoServiceProvider csp = innerKey as RSACryptoServiceProvider;
         if (csp != null) {
            return csp.Decrypt(data, false);
         }
         return GetRsa().Decrypt(data, RSAEncryptionPadding.Pkcs1);
      }

      /// <summary>
      /// Verifies a signature of the hash. RSA signatures are PKCS#1 v1.5 (MD5SHA1 without a
      /// DigestInfo, as TLS 1.0 and 1.1 sign); DSA signatures are r and s joined.
      /// </summary>
      public bool VerifySignatureData(byte[] hash, HashAlgorithmType hashAlgorithm, byte[] signature) {
         DSA dsa = innerKey as DSA;
         if (dsa != null) {
            return dsa.VerifySignature(hash, signature);
         }
         RSA rsa = GetRsa();
         if (hashAlgorithm == HashAlgorithmType.MD5SHA1) {
            IAsymmetricBlockCipher cipher = new Pkcs1Encoding(new RsaEngine());
            cipher.Init(false, DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false)));
            byte[] recovered;
            try {
               recovered = cipher.ProcessBlock(signature, 0, signature.Length);
            }
            catch (InvalidCipherTextException) {
               return false;
            }
            return DerInteger.ArrayEquals(recovered, hash);
         }
         RSACryptoServiceProvider csp = rsa as RSACryptoServiceProvider;
         if (csp != null) {
            return csp.VerifyHash(hash, CryptoConfig.MapNameToOID(hashAlgorithm.ToString()), signature);
         }
         return rsa.VerifyHash(hash, signature, new HashAlgorithmName(hashAlgorithm.ToString()), RSASignaturePadding.Pkcs1);
      }

      /// <summary>
      /// Signs an MD5SHA1 hash: PKCS#1 v1.5 type 1 padding without a DigestInfo.
      /// </summary>
      internal static byte[] SignMd5Sha1(RSA rsa, byte[] hash) {
         IAsymmetricBlockCipher cipher = new Pkcs1Encoding(new RsaEngine());
         cipher.Init(true, DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private);
         return cipher.ProcessBlock(hash, 0, hash.Length);
      }

      private RSA GetRsa() {
         RSA rsa = innerKey as RSA;
         if (rsa == null) {
            throw new CryptographicException("The key is not an RSA key.");
         }
         return rsa;
      }

      public void Dispose() {
         if (ownsKey && innerKey != null) {
            innerKey.Clear();
         }
         innerKey = null;
      }
   }
}
