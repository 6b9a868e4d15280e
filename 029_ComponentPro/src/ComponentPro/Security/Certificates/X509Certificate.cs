namespace ComponentPro.Security.Certificates {
   using System;
   using System.IO;
   using System.Text;
   using System.Collections;
   using System.ComponentModel;
   using System.Reflection;
   using System.Security.Cryptography.X509Certificates;
   using System.Runtime.InteropServices;
   using System.Security.Permissions;
   using System.Security.Cryptography;
   using ComponentPro.Net;
   using ComponentPro.Util;
   using ComponentPro.IO;
   using ComponentPro.Security.Cryptography;
   using ComponentPro.Security.Cryptography.Pkcs;

   /// <summary>
   /// Represents an X.509 digital certificate.
   /// </summary>
   internal sealed class X509Certificate : IDisposable, ICertificate, IAsn1Node, IAsn1RawNode {
      #region - Initialization section -

      /// <summary>
      /// Creates an empty instance of the <see cref="X509Certificate"/> class.
      /// </summary>
      internal X509Certificate() {
      }

      #endregion

      #region - Construction section [private] -

      /// <summary>
      /// Set from specified file.
      /// </summary>
      /// <param name="path">The file path either absolute or relative to the input file.</param>
      /// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      private void SetFromFile(string path) {
         if (null == path) {
            throw new ArgumentNullException("path");
         }

         // The file is closed whether SetFromStream returns or throws.
         using (Stream stream = FileHandlingLayer.OpenForReading(path)) {
            SetFromStream(stream);
         }
      }

      /// <summary>
      /// Set from specified stream.
      /// </summary>
      /// <param name="stream">Input stream</param>
      /// <exception cref="ArgumentNullException">Input stream is null.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      private void SetFromStream(Stream stream) {
         if (null == stream) {
            throw new ArgumentNullException("stream");
         }
         byte[] data = SecuritySettings.BufferToBytes(stream, 32767);
         SetFromBlob(data);
      }

      /// <summary>
      /// Set from specified certificate blob.
      /// </summary>
      /// <param name="data">Raw certificate blob.</param>
      /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
      /// <exception cref="ArgumentException"><paramref name="data"/> is empty.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      private void SetFromBlob(byte[] data) {
         if (data == null) {
            throw new ArgumentNullException("data");
         }
         if (data.Length == 0) {
            throw new ArgumentException("No data.", "data");
         }
         // 0x30 is the DER tag of a SEQUENCE, which is the first byte of every binary certificate.
         // Any other first byte is taken as PEM text and must carry the BEGIN and END CERTIFICATE
         // markers.
         if (data[0] != 0x30) {
            data = ReadBase64Encoding(data);
         }
         // The runtime certificate created here is owned, so Dispose resets it.
         SetX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(data), true);
      }

      /// <summary>
      /// Set from specified certificate.
      /// </summary>
      /// <param name="certificate">Certificate to wrap.</param>
      /// <param name="ownsCertificate">The object <paramref name="certificate"/> will be disposed when this instance disposes must be true.</param>
      private void SetX509Certificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, bool ownsCertificate) {
         this.x509cert = certificate;
         // ownsCertificate decides whether Dispose resets the inner certificate, so pass false
         // when the caller keeps using it.
         this.ownsCertificate = ownsCertificate;
         // Outside Mono the inner certificate is also kept in nativeCertificate; on Mono its raw
         // bytes are stored instead.
         if (!TypeHelper.IsRunningOnMono) {
            nativeCertificate = certificate;
         }
         else {
            keyRawData = certificate.GetRawCertData();
         }
         // The key algorithm is fixed here from the public key OID. Any other algorithm becomes
         // Unsupported, and the RSA and DSA operations of this class then throw.
         switch (x509cert.GetKeyAlgorithm()) {
            case "1.2.840.113549.1.1.1":
               keyAlgorithm = KeyAlgorithm.RSA;
               break;
            case "1.2.840.10040.4.1":
               keyAlgorithm = KeyAlgorithm.DSA;
               break;
            default:
               keyAlgorithm = KeyAlgorithm.Unsupported;
               break;
         }
      }

      #endregion

      #region - Construction section [public] -

      /// <summary>
      /// Creates an instance of the <see cref="X509Certificate"/> class.
      /// </summary>
      /// <param name="path">The file path either absolute or relative to the input file.</param>
      /// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      private X509Certificate(string path) {
         SetFromFile(path);
      }

      /// <summary>
      /// Creates an instance of the <see cref="X509Certificate"/> class.
      /// </summary>
      /// <param name="stream">Input stream</param>
      /// <exception cref="ArgumentNullException">Input stream is null.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      private X509Certificate(Stream stream) {
         SetFromStream(stream);
      }

      /// <summary>
      /// Creates an instance of the <see cref="X509Certificate"/> class.
      /// </summary>
      /// <param name="data">Raw certificate blob.</param>
      /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
      /// <exception cref="ArgumentException"><paramref name="data"/> is empty.</exception>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      public X509Certificate(byte[] data) {
         SetFromBlob(data);
      }

      /// <summary>
      /// Creates an instance of the <see cref="X509Certificate"/> class from its handle.
      /// </summary>
      /// <param name="handle">Pointer to a certificate context of CERT_CONTEXT structure.</param>
      /// <exception cref="ArgumentException"><paramref name="handle"/> is invalid.</exception>
      [System.Security.SecurityCritical]
      public X509Certificate(IntPtr handle) {
         // A zero handle is rejected before it reaches the runtime constructor.
         if (handle == IntPtr.Zero) {
            throw new ArgumentException("Handle is IntPtr.Zero", "handle");
         }
         SetX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(handle), true);
      }

      /// <summary>
      /// Creates an instance of the <see cref="X509Certificate"/> class from a .NET certificate.
      /// </summary>
      /// <param name="certificate">Certificate to use as a source</param>
      public X509Certificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate) {
         if (certificate == null) {
            throw new ArgumentNullException("certificate");
         }
         // The wrapper owns the new X509Certificate2 it creates, and Dispose resets that object
         // rather than the one passed in.
         SetX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate), true);
      }

      #endregion

      #region - Protected section -

      /// <summary>
      /// Acquires the private key of this certificate using CryptAcquireCertificatePrivateKey.
      /// </summary>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <param name="containerHandle">Returns the provider handle.</param>
      /// <param name="keySpec">Returns the key specification.</param>
      /// <param name="callerFree">Returns whether the caller must release the provider.</param>
      /// <exception cref="CertificateException">Private key is not available</exception>
      private void AcquireCertificatePrivateKeyUsingApi(bool cacheKeys, out IntPtr containerHandle, out int keySpec, out int callerFree) {
         IntPtr encryptLocaltion = IntPtr.Zero;
         int dwPublicKeyParamType;
         int pdwKeySpec;
         uint dwFlags = 0;
         // With the silent flag, a key that needs UI fails with NTE_SILENT_CONTEXT instead of
         // prompting, and that code maps to the first message below.
         if (cacheKeys) {
            dwFlags |= AcquireSilentFlag;
         }

         if (CryptOuterInteropLayer.CryptAcquireCertificatePrivateKey(
                    x509cert.Handle,
                    dwFlags,
                    IntPtr.Zero,
                    out encryptLocaltion,
                    out dwPublicKeyParamType,
                    out pdwKeySpec) == 0) {
            int hr2 = Marshal.GetLastWin32Error();
            switch (hr2) {
               case NteSilentContext:
                  throw new CertificateException("CSP needs to display UI to operate.");
               case CryptENoKeyProperty:
                  throw new CertificateException("Certificate does not have a private key.");
               default:
                  throw new CertificateException(string.Format("Unable to acquire private key for this certificate ({0:X8}).", hr2));
            }
         }
         // The API returns the key spec and the caller-free flag in that order. Callers must
         // release containerHandle with CryptReleaseContext when callerFree is nonzero.
         keySpec = dwPublicKeyParamType;
         callerFree = pdwKeySpec;
         containerHandle = encryptLocaltion;
      }

      /// <summary>
      /// Set private key of this certificate using AsymmetricAlgorithm
      /// </summary>
      /// <param name="privateKey">Private keys on Windows are: RSACryptoServiceProvider or DSACryptoServiceProvider</param>
      /// <exception cref="ArgumentNullException">privateKey is null</exception>
      public void SetPrivateKey(System.Security.Cryptography.AsymmetricAlgorithm privateKey) {
         if (privateKey == null) {
            throw new ArgumentNullException("privateKey");
         }

         // The match check runs before key is replaced, so a mismatched key leaves any earlier key
         // in place.
         CheckPrivateKeyMatchesPublicKeyStore(privateKey);
         key = RSADSAKeyPair.GetKeyPair(privateKey, false);
      }

      /// <summary>
      /// Set private key of this certificate using RSADSAPrivateKey
      /// </summary>
      /// <param name="privateKey">RSADSAPrivateKey</param>
      /// <exception cref="ArgumentNullException">privateKey is null</exception>
      public void SetPrivateKey(RSADSAPrivateKey privateKey) {
         if (privateKey == null) {
            throw new ArgumentNullException("privateKey");
         }
         RSADSAKeyPair keyPair = new RSADSAKeyPair();
         keyPair.SetKey(privateKey);
         // The key pair is built first because the check needs the runtime key object it wraps.
         CheckPrivateKeyMatchesPublicKeyStore(keyPair.InnerKey);
         key = keyPair;
      }

      /// <summary>
      /// Set private key of this certificate using RSADSAKeyPair
      /// </summary>
      /// <param name="privateKey">RSADSAKeyPair</param>
      /// <exception cref="ArgumentNullException">privateKey is null</exception>
      /// <exception cref="CryptographicException">The supplied CSP can only perform public key operations.</exception>
      /// <exception cref="CryptographicException">The key used by the CSP does not correspond to the certificate's public key.</exception>
      public void SetPrivateKey(RSADSAKeyPair privateKey) {
         if (privateKey == null) {
            throw new ArgumentNullException("privateKey");
         }

         CheckPrivateKeyMatchesPublicKeyStore(privateKey.InnerKey);
         key = privateKey;
      }

      /// <summary>
      /// Set private key of this certificate using AsymmetricAlgorithm and force its permanent bind to the certificate
      /// </summary>
      /// <param name="privateKey">AsymmetricAlgorithm</param>
      /// <param name="bind">Force private key permanent bind to this certificate</param>
      /// <exception cref="CryptographicException">privateKey doesn't match the public key store in the certificate</exception>
      public void SetPrivateKey(System.Security.Cryptography.AsymmetricAlgorithm privateKey, bool bind) {
         // The key is set and checked first, so nothing is persisted for a key that does not
         // match.
         SetPrivateKey(privateKey);
         if (!bind) {
            return;
         }

         // On Mono the key goes to the thumbprint-named container. Elsewhere the certificate is
         // linked to the key's own CryptoAPI container, which must already be persisted.
         if (TypeHelper.IsRunningOnMono) {
            Bind(privateKey);
         }
         else {
            BindUsingCapi(privateKey);
         }
      }

      /// <summary>
      /// Set private key of this certificate using RSADSAKeyPair and force its permanent bind to the certificate
      /// </summary>
      /// <param name="privateKey">RSA or DSA private key to set.</param>
      /// <param name="bind">Force private key permanent bind to this certificate</param>
      /// <exception cref="CryptographicException">The supplied CSP can only perform public key operations.</exception>
      /// <exception cref="CryptographicException">The key used by the CSP does not correspond to the certificate's public key.</exception>
      public void SetPrivateKey(RSADSAKeyPair privateKey, bool bind) {
         SetPrivateKey(privateKey);
         if (!bind) {
            return;
         }

         if (TypeHelper.IsRunningOnMono) {
            Bind(privateKey.InnerKey);
         } else {
            BindUsingCapi(privateKey.InnerKey);
         }
      }

      /// <summary>
      /// Set private key of this certificate using RSADSAPrivateKey and force its permanent bind to the certificate
      /// </summary>
      /// <param name="privateKey">RSADSAPrivateKey</param>
      /// <param name="bind">Force private key permanent bind to this certificate</param>
      /// <exception cref="CryptographicException">The supplied CSP can only perform public key operations.</exception>
      /// <exception cref="CryptographicException">The key used by the CSP does not correspond to the certificate's public key.</exception>
      public void SetPrivateKey(RSADSAPrivateKey privateKey, bool bind) {
         if (privateKey == null) {
            throw new ArgumentNullException("key");
         }
         // Without bind the key is kept only in memory.
         if (!bind) {
            SetPrivateKey(privateKey);
            return;
         }

         // On Mono the key is stored under the certificate's thumbprint-derived container name.
         if (TypeHelper.IsRunningOnMono) {
            RSADSAKeyPair keyPair = new RSADSAKeyPair();
            keyPair.SetKey(privateKey);
            SetPrivateKey(keyPair);
            Bind(keyPair.InnerKey);
            return;
         }

         if (!CryptOuterInteropLayer.IsSupported) {
            throw new CryptographicException("Access to CryptoAPI is not available.");
         }

         CspParameters parameters = new CspParameters();
         // A fresh GUID gives the imported key its own container, so binding does not reuse a
         // container that already holds another key.
         parameters.KeyContainerName = Guid.NewGuid().ToString();
         string algorithm = privateKey.AlgorithmParameters.Oid.Value;
         switch (algorithm) {
            case "1.2.840.113549.1.1.1":
               {
                  RSAParameters rsaParameters = privateKey.GetRSAParameters();
                  // The key is checked before the provider is created, so a mismatched key is
                  // never written into a persistent container.
                  CheckPrivateKeyMatchesPublicKeyStore(rsaParameters);
                  System.Security.Cryptography.RSACryptoServiceProvider provider = new System.Security.Cryptography.RSACryptoServiceProvider(parameters);
                  // Persistence is switched on before the import, so the key stays in the
                  // container after the provider object is gone. The certificate property set by
                  // BindUsingCapi then points to that container.
                  provider.PersistKeyInCsp = true;
                  provider.ImportParameters(rsaParameters);
                  key = RSADSAKeyPair.GetKeyPair(provider, true);
                  BindUsingCapi(provider);
               }
               break;
            case "1.2.840.10040.4.1":
               {
                  parameters.KeyNumber = 2; // AT_SIGNATURE
                  parameters.ProviderType = /*PROV_DSS_DH*/13;
                  // DSA keys need a DSS provider, so the provider type, name and key number are
                  // set explicitly. The RSA case uses the default provider.
                  parameters.ProviderName = "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";
                  parameters.Flags = CspProviderFlags.NoFlags;
                  DSAParameters dsaParameters = privateKey.GetDSAParameters();
                  CheckPrivateKeyMatchesPublicKeyStore(dsaParameters);
                  System.Security.Cryptography.DSACryptoServiceProvider provider = new System.Security.Cryptography.DSACryptoServiceProvider(parameters);
                  provider.PersistKeyInCsp = true;
                  provider.ImportParameters(dsaParameters);
                  key = RSADSAKeyPair.GetKeyPair(provider, true);
                  BindUsingCapi(provider);
               }
               break;
            default:
               throw new CryptographicException("Unsupported key algorithm.");
         }
      }

      /// <summary>
      /// Associates the provided key with the certificate through CryptoAPI.
      /// <para>Note: Keys must be created with CryptoAPI, otherwise a CryptographicException will be thrown.</para>
      /// </summary>
      /// <exception cref="CryptographicException">Access to CryptoAPI is not available.</exception>
      /// <exception cref="CryptographicException">Permanent bind is only supported for keys associated with DSACryptoServiceProvider or RSACryptoServiceProvider objects.</exception>
      /// <exception cref="CryptographicException">Permanent bind is only supported for keys stored into the cryptographic service provider (CSP).</exception>
      private void BindUsingCapi(System.Security.Cryptography.AsymmetricAlgorithm privateKey) {
         if (!CryptOuterInteropLayer.IsSupported) {
            throw new CryptographicException("Access to CryptoAPI is not available.");
         }
         System.Security.Cryptography.RSACryptoServiceProvider rsa = privateKey as System.Security.Cryptography.RSACryptoServiceProvider;
         System.Security.Cryptography.DSACryptoServiceProvider dsa = privateKey as System.Security.Cryptography.DSACryptoServiceProvider;
         bool isCryptoServiceProvider = false;
         bool persistKeyInCsp = false;
         if (rsa != null) {
            isCryptoServiceProvider = true;
            persistKeyInCsp = rsa.PersistKeyInCsp;
         }
         else if (dsa != null) {
            isCryptoServiceProvider = true;
            persistKeyInCsp = dsa.PersistKeyInCsp;
         }
         // Only CryptoAPI providers have a container that the certificate property can name. A key
         // that is not persisted would vanish when its provider is disposed, leaving the property
         // pointing at nothing.
         if (!isCryptoServiceProvider) {
            throw new CryptographicException("Permanent bind is only supported for RSACryptoServiceProvider or DSACryptoServiceProvider objects.");
         }
         if (!persistKeyInCsp) {
            throw new CryptographicException("Permanent bind is only supported for keys stored in the cryptographic service provider (CSP).");
         }
         CspParameters parameters = GetCspParameters(privateKey); // use the same csp as the private key was generated with
         // A key without a container name gives the property nothing to point to. The method then
         // returns without binding, and hasPersistedKey keeps its earlier value.
         if (parameters.KeyContainerName == null) {
            return;
         }

         CryptOuterInteropLayer.CRYPT_KEY_PROV_INFO info = new CryptOuterInteropLayer.CRYPT_KEY_PROV_INFO();
         info.providerName = parameters.ProviderName;
         info.containerName = parameters.KeyContainerName;
         info.providerType = parameters.ProviderType;
         info.keySpec = parameters.KeyNumber;
         info.flags = 0;
         // The machine key store flag must travel with the container name; without it, CryptoAPI
         // looks for the container in the user store.
         if ((parameters.Flags & CspProviderFlags.UseMachineKeyStore) == CspProviderFlags.UseMachineKeyStore) {
            info.flags |= CryptMachineKeySet;
         }

         // Writing CERT_KEY_PROV_INFO links the certificate context to the container. Only after
         // this succeeds is the key marked as permanently bound, which Save requires for PKCS#12.
         if (CryptOuterInteropLayer.CertSetCertificateContextProperty(Handle, CertKeyProvInfoPropId, 0, ref info) == 0) {
            throw new CertificateException(string.Format("Unable to associate private key (0x{0:X8}).", Marshal.GetLastWin32Error()));
         }
         hasPersistedKey = true;
      }

      /// <summary>
      /// Checks whether an acquired private key may be used.
      /// </summary>
      /// <param name="failIfKeyUnavailable">Whether only the public part of the key is available.</param>
      /// <param name="container">Container that contains the key</param>
      /// <param name="doNotDirectlyAcquire">Whether a protected key must be reported as an error.</param>
      private static void CheckPrivateKeyAcquisitionResult(bool failIfKeyUnavailable, System.Security.Cryptography.CspKeyContainerInfo container, bool doNotDirectlyAcquire) {
         // failIfKeyUnavailable receives the provider's PublicOnly flag, so a public-only key is
         // rejected before any export is tried.
         if (failIfKeyUnavailable) {
            throw new CertificateException("Unable to acquire private key.");
         }
         if (doNotDirectlyAcquire) {
            // In silent mode a key protected by a UI prompt cannot be used, so it is reported
            // instead of prompting.
            if (container.Protected) {
               throw new CertificateException("CSP needs to display UI to operate.");
            }
         }

         bool isExportable;
         try {
            // Some providers throw when asked about exportability. The key is then treated as
            // exportable, and the later ExportParameters call decides.
            isExportable = container.Exportable;
         }
         catch (CryptographicException) {
            isExportable = true;
         }

         if (!isExportable) {
            throw new CertificateException("Private key is not exportable.");
         }
      }

      #endregion

      #region - Validation section [private] -

      /// <summary>
      /// Check if the private key is not null and corresponds to the public key
      /// </summary>
      /// <param name="algorithm">Raw key distiled from algorithm class.</param>
      private void CheckPrivateKeyMatchesPublicKeyStore(System.Security.Cryptography.RSA algorithm) {
         if (keyAlgorithm != KeyAlgorithm.RSA) {
            throw new CryptographicException("Certificate is not using RSA keys.");
         }
         // A public-only provider would pass the comparison, so it is rejected first.
         if (SecuritySettings.PublicOnlyKey(algorithm)) {
            throw new CryptographicException("The supplied CSP can only perform public key operations.");
         }
         // Exporting only the public part is enough for the comparison, and it works even for keys
         // whose private part cannot be exported.
         RSAParameters parameters = algorithm.ExportParameters(false);
         CheckPrivateKeyMatchesPublicKeyStore(parameters);
      }

      /// <summary>
      /// Check if the private key corresponds to the public key
      /// </summary>
      /// <param name="privateParameters">Parameters of the key to check.</param>
      private void CheckPrivateKeyMatchesPublicKeyStore(RSAParameters privateParameters) {
         RSAParameters publicParameters = GetRSAPublicKey();
         bool match = false;
         // The public exponent and modulus identify an RSA key, so the private fields need not be
         // compared.
         if (DerInteger.ArrayEquals(publicParameters.Exponent, privateParameters.Exponent) && 
             DerInteger.ArrayEquals( publicParameters.Modulus, privateParameters.Modulus ) ) {
            match = true;
         }

         if (!match) {
            throw new CryptographicException("The key used by the CSP does not correspond to the certificate's public key.");
         }
      }

      /// <summary>
      /// Check if the private key is not null and corresponds to the public key
      /// </summary>
      /// <param name="algorithm">Raw key distiled from algorithm class.</param>
      private void CheckPrivateKeyMatchesPublicKeyStore(System.Security.Cryptography.DSA algorithm) {
         if (keyAlgorithm != KeyAlgorithm.DSA) {
            throw new CryptographicException("Certificate is not using DSA keys.");
         }
         if (SecuritySettings.PublicOnlyKey(algorithm)) {
            throw new CryptographicException("The supplied CSP can only perform public key operations.");
         }
         DSAParameters parameters = algorithm.ExportParameters(false);
         CheckPrivateKeyMatchesPublicKeyStore(parameters);
      }

      /// <summary>
      /// Check if the private key corresponds to the public key
      /// </summary>
      /// <param name="privateParameters">Parameters of the key to check.</param>
      private void CheckPrivateKeyMatchesPublicKeyStore(DSAParameters privateParameters) {
         DSAParameters publicParameters = GetDSAPublicKey();
         bool match = false;
         if (DerInteger.ArrayEquals(publicParameters.P, privateParameters.P) &&
          DerInteger.ArrayEquals(publicParameters.Q, privateParameters.Q) &&
             DerInteger.ArrayEquals(publicParameters.G, privateParameters.G)) {
            // DSAParameters.J is optional, so it is compared only when both sides carry it. P, Q,
            // G and Y must always match.
            if ((publicParameters.J == null || privateParameters.J == null) || DerInteger.ArrayEquals(publicParameters.J, privateParameters.J)) {
               if (DerInteger.ArrayEquals(publicParameters.Y, privateParameters.Y)) {
                  match = true;
               }
            }
         }
         if (!match) {
            throw new CryptographicException("The key used by the CSP does not correspond to the certificate's public key.");
         }
      }

      /// <summary>
      /// Check if the private key is not null and corresponds to the public key
      /// </summary>
      /// <param name="privateKey">RSA or DSA key to check.</param>
      private void CheckPrivateKeyMatchesPublicKeyStore(System.Security.Cryptography.AsymmetricAlgorithm privateKey) {
         System.Security.Cryptography.RSA rsa = privateKey as System.Security.Cryptography.RSA;
         System.Security.Cryptography.DSA dsa = privateKey as System.Security.Cryptography.DSA;
         if (rsa != null) {
            CheckPrivateKeyMatchesPublicKeyStore(rsa);
         } else if (dsa != null) {
            CheckPrivateKeyMatchesPublicKeyStore(dsa);
         } else {
            throw new CryptographicException("Only RSA and DSA private keys are supported.");
         }
      }

      #endregion

      #region - Export section [internal] -

      /// <summary>
      /// Creates a certificate wrapping the given .NET certificate.
      /// </summary>
      /// <param name="certificate">Input .NET certificate</param>
      /// <param name="ownsCertificate">The object <paramref name="certificate"/> will be disposed when this instance disposes must be true.</param>
      static internal X509Certificate CreateNetworkCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, bool ownsCertificate) {
         X509Certificate newCertificate = new X509Certificate();
         // With ownsCertificate false, Dispose leaves the given certificate untouched, and the
         // caller must keep it usable for the wrapper's lifetime.
         newCertificate.SetX509Certificate(certificate, ownsCertificate);
         return newCertificate;
      }

      /// <summary>
      /// Returns a new certificate wrapping a copy of the given one (ownsCertificate = true).
      /// </summary>
      static internal X509Certificate CreateNetworkCertificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate) {
         X509Certificate newCertificate = new X509Certificate();
         newCertificate.SetX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate), true);
         return newCertificate;
      }

      /// <summary>
      /// Read the Base-64 encoding of a certificate (CER).
      /// </summary>
      /// <param name="base64CertificateEncoding">Input data.</param>
      /// <returns>Binary certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate.</exception>
      static private byte[] ReadBase64Encoding(byte[] base64CertificateEncoding) {
         // Any byte at or above 0x7f means the input cannot be PEM text, so it is rejected before
         // it is turned into a string.
         for (int i = 0; i < base64CertificateEncoding.Length; ++i) {
            if (base64CertificateEncoding[i] >= 0x7f) {
               throw new CertificateException("Invalid certificate format.");
            }
         }
         // Trailing NUL padding is dropped before the outer white space. A zero-filled buffer tail
         // or a final newline therefore does not break the EndsWith check.
         string base64 = IdentificationBlocks.SecurityEncoding.GetString(base64CertificateEncoding, 0, base64CertificateEncoding.Length).TrimEnd('\0').Trim();
         if (!base64.StartsWith("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal)) {
            throw new CertificateException("Invalid certificate format.");
         }

         if (!base64.EndsWith("-----END CERTIFICATE-----", StringComparison.Ordinal)) {
            throw new CertificateException("Invalid certificate format.");
         }

         // The PEM markers have fixed lengths, so the body is cut out by count. "-----BEGIN
         // CERTIFICATE-----" is 27 characters and "-----END CERTIFICATE-----" is 25. For a trimmed
         // text of 1,000 characters, the body is the 948 characters starting at index 27. Line
         // breaks left inside the body are accepted, because Convert.FromBase64String skips white
         // space.
         base64 = base64.Substring(27, base64.Length - 27 - 25);

         try {
            return Convert.FromBase64String(base64);
         }
         catch (FormatException e) {
            throw new CertificateException("Invalid Base-64 encoding of a certificate.", e);
         }
      }
      #endregion

      #region - Encryption section [private] -

      /// <summary>
      /// Decrypts raw data with the certificate's private key.
      /// </summary>
      /// <param name="rgb">Encrypted data.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <returns>Decrypted data.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="rgb"/> is null.</exception>
      /// <exception cref="NotSupportedException">The key algorithm does not support encryption.</exception>
      /// <exception cref="CertificateException">Private key for this certificate not available.</exception>
      public byte[] DecryptRawData(byte[] rgb, bool cacheKeys) {
         if (rgb == null) {
            throw new ArgumentNullException("rgb");
         }

         // RSA decryption prefers an in-memory key pair and falls back to CryptoAPI. DSA keys
         // cannot decrypt.
         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
               RSADSAKeyPair keyPair = GetRSAKeyPair();
               if (keyPair != null) {
                  return keyPair.DecryptRawData(rgb);
               }
               if (!CryptOuterInteropLayer.IsSupported) {
                  throw new CertificateException("Private key for this certificate not available.");
               }
               return DecryptRawDataUsingCapi(rgb, cacheKeys);
            case KeyAlgorithm.DSA:
               throw new NotSupportedException("This certificate does not support encryption.");
            default:
               throw new NotSupportedException("The key algorithm of this certificate is not supported.");
         }
      }

      /// <summary>
      /// Decrypt raw data with current certificate's key using CryptoAPI.
      /// </summary>
      /// <param name="buffer">Input data blob.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      private byte[] DecryptRawDataUsingCapi(byte[] buffer, bool cacheKeys) {
         IntPtr encryptLocaltion = IntPtr.Zero;
         ProtectedMemoryBuffer dataBuffer = null;
         IntPtr hKey = IntPtr.Zero;
         int callerFree = 0;
         byte[] result;
         try {
            int pdwKeySpec;
            AcquireCertificatePrivateKeyUsingApi(cacheKeys, out encryptLocaltion, out pdwKeySpec, out callerFree);
            if (CryptOuterInteropLayer.CryptGetUserKey(encryptLocaltion, 1, out hKey) == 0) {
               throw new CertificateException(String.Format("Unable to get the key ({0:X8}).", Marshal.GetLastWin32Error()));
            }

            // encrSize goes in as the ciphertext length and comes back as the plaintext length,
            // which is never larger. For example, a 256-byte block may come back as 32 bytes.
            int encrSize = buffer.Length;
            byte[] data = (byte[])buffer.Clone();
            // CryptDecrypt works on little-endian data while the ciphertext arrives big-endian, so
            // the bytes are reversed. The reversal is done on a clone, so the caller's array is
            // not changed.
            Array.Reverse(data, 0, data.Length);
            dataBuffer = ProtectedMemoryBuffer.CreateFrom(data);
            if (CryptOuterInteropLayer.CryptDecrypt(hKey, IntPtr.Zero, 1, 0, dataBuffer.GetHandle(), ref encrSize) == 0) {
               int hr2 = Marshal.GetLastWin32Error();
               throw new CertificateException(String.Format("Unable to decrypt data ({0:X8}).", hr2));
            }
            data = new byte[encrSize];
            // Only the first encrSize bytes of the protected buffer are plaintext, so only those
            // are copied out.
            dataBuffer.Decrypt(0, encrSize, data, 0);
            result = data;
         }
         finally {
            if (hKey != IntPtr.Zero) {
               CryptOuterInteropLayer.CryptDestroyKey(hKey);
            }
            if (dataBuffer != null) {
               dataBuffer.Dispose();
            }
            // The provider context is released only when CryptAcquireCertificatePrivateKey
            // reported that the caller owns it; otherwise it is left alone.
            if (encryptLocaltion != IntPtr.Zero && (callerFree != 0)) {
               CryptOuterInteropLayer.CryptReleaseContext(encryptLocaltion, 0);
            }
         }
         return result;
      }

      /// <summary>
      /// Releases the resources used by this certificate.
      /// </summary>
      public void Dispose() {
         Dispose(true);
      }

      /// <summary>
      /// Releases the resources used by this certificate.
      /// </summary>
      private void Dispose(bool disposing) {
         // Managed objects are touched only on explicit disposal, and the finalizer path skips
         // them. A certificate this wrapper does not own is left for its owner to release.
         if (disposing) {
            if (ownsCertificate) {
               x509cert.Reset();
            }
            if (bag != null) {
               bag.Dispose();
            }
         }
         if (privateKeyContainer != null && CryptOuterInteropLayer.IsSupported) {
            IntPtr placeHolder;
            // Deleting the key set yields no usable handle, so placeHolder is ignored. This step
            // also runs from the finalizer, because it needs only the stored strings and numbers.
            // The name is cleared so a second call does not repeat the deletion.
            CryptOuterInteropLayer.CryptAcquireContextW(out placeHolder, privateKeyContainer, providerName, keyNumber, flags | CryptSilent | CryptDeleteKeySet);
            privateKeyContainer = null;
         }
      }

      /// <summary>
      /// Encrypt raw data using current certificate's public key.
      /// </summary>
      /// <param name="rgb">Raw data blob</param>
      /// <returns>Encrypted data</returns>
      /// <exception cref="ArgumentNullException"><paramref name="rgb"/> is null.</exception>
      /// <exception cref="NotSupportedException">The key algorithm is unknown.</exception>
      public byte[] EncryptRawData(byte[] rgb) {
         if (rgb == null) {
            throw new ArgumentNullException("rgb");
         }

         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA: {
               // A temporary key pair holds only the public key and is disposed after use, so
               // encryption needs no private key.
               using (RSADSAKeyPair keyPair = new RSADSAKeyPair()) {
                  RSAParameters parameters = GetRSAPublicKey();
                  keyPair.SetKey(parameters);
                  return keyPair.EncryptRawData(rgb);
               }
            }
            case KeyAlgorithm.DSA:
               throw new NotSupportedException("This certificate does not support encryption.");
            default:
               throw new NotSupportedException("The key algorithm of this certificate is not supported.");
         }
      }

      #endregion

      #region - Destruction section [private, finalizing] -

      /// <summary>
      /// The finalizer for the class.
      /// </summary>
      ~X509Certificate() {
         Dispose(false);
      }

      #endregion

      #region - Extensions access section [private] -

      /// <summary>
      /// Get an extension.
      /// </summary>
      /// <param name="oid">An OID</param>
      /// <returns>The extension, or null if it does not exist or has no data.</returns>
      internal CertificateExtension GetExtension(string oid) {
         CertificateExtension extension = this.Extensions[oid];
         // An extension that is present but has no data is treated as absent, so callers only test
         // for null.
         if (extension != null && extension.RawData != null) {
            return extension;
         }
         return null;
      }

      #endregion

      #region - Information section [public] -

      /// <summary>
      /// Returns the certificate's issuer key identifier from certificate extension.
      /// </summary>
      /// <returns>Byte array, null if the extension does not exist.</returns>
      public byte[] GetAuthorityKeyIdentifier() {
         CertificateExtension authorityKeyIdentifier = GetExtension("2.5.29.35");
         if (authorityKeyIdentifier == null) {
            return null;
         }
         AuthorityKeyIdentifier der = new AuthorityKeyIdentifier();
         Asn1Decoder.Decode(der, authorityKeyIdentifier.RawData);
         return der.KeyIdentifier;
      }

      /// <summary>
      ///   Returns the SHA-1 of the raw-encoded version of the certificate.
      /// </summary>
      /// <returns>The SHA-1 of the raw-encoded version of the certificate.</returns>
      public byte[] GetCertHash() {
         return x509cert.GetCertHash();
      }

      /// <summary>
      ///   Obtains the certificate info pointer from the CERT_CONTEXT of the underlying .NET certificate.
      /// </summary>
      /// <returns>Certificate info handle.</returns>
      internal IntPtr GetCertificateInfo() {
         if (!CryptOuterInteropLayer.IsSupported) {
            return IntPtr.Zero;
         }
         // pCertInfo is the fourth field of CERT_CONTEXT. It follows the encoding type, the
         // encoded pointer and its length, and alignment keeps each field pointer-sized. The
         // offset is therefore 3 * 8 = 24 bytes on 64-bit and 3 * 4 = 12 bytes on 32-bit.
         IntPtr info = ProtectedMemoryBuffer.ReadIntPtr(x509cert.Handle, IntPtr.Size*3);
         if (info == IntPtr.Zero) {
            throw new CertificateException("Unable to get certificate info.");
         }
         return info;
      }

      /// <summary>
      /// Returns the portion of the X.509 certificate's subject distinguished 
      /// name that represents the common name (CN).
      /// </summary>
      /// <returns>The subject distinguished name CN component for this certificate.</returns>
      public string GetCommonName() {
         return GetSubjectName().GetCommonName();
      }

      /// <summary>
      /// Returns the CN and SubjectAlternativeName:DNS of the certificate.
      /// </summary>
      /// <returns>A string array containing all the DNS names of the certificate.</returns>
      public string[] GetDnsNames() {
         string[] subject = GetNames(AlternativeNameType.Dns);
         // A non-null array ends the search even when it is empty. A critical alternative name
         // without DNS entries therefore hides the common name.
         if (subject != null) {
            return subject;
         }
         // When no common name is found, the result is an empty array, never null.
         string commonName = GetCommonName();
         if (commonName != null) {
            return new string[] {commonName};
         }
         return new string[] { };
      }

      /// <summary>
      /// Returns the certificate's CRL distribution points.
      /// </summary>
      /// <returns>The CRL distribution points or null.</returns>
      public CrlDistributionPoints GetCrlDistributionPoints() {
         CertificateExtension crlDistributionPoints = GetExtension("2.5.29.31");
         if (crlDistributionPoints == null) {
            return null;
         }
         CrlDistributionPoints der = new CrlDistributionPoints();
         Asn1Decoder.Decode(der, crlDistributionPoints.RawData);
         der.Initialize();
         return der;
      }

      /// <summary>
      /// <para>
      /// Returns the key pair of the certificate's private key if one was set or can be obtained.
      /// </para>
      /// </summary>
      /// <returns>An <see cref="RSADSAKeyPair"/> or null.</returns>
      private RSADSAKeyPair GetRSAKeyPair() {
         // A key found once is cached in key and returned on every later call; SetPrivateKey fills
         // the same field.
         if (key != null) {
            return key;
         }

         // x509cert.PrivateKey is read only when CryptoAPI is not available. A SecurityException
         // clears hasPhysicalAccessToPrivateKey and a CryptographicException sets it; in both
         // cases the method goes on.
         if (!CryptOuterInteropLayer.IsSupported && x509cert.HasPrivateKey) {
            try {
               key = RSADSAKeyPair.GetKeyPair(x509cert.PrivateKey, false);
               return key;
            }
            catch (System.Security.SecurityException ) {
               hasPhysicalAccessToPrivateKey = false;
            }
            catch (CryptographicException) {
               hasPhysicalAccessToPrivateKey = true;
            }
         }
         // On Mono the key may live in the container named after the certificate, as written by
         // Bind.
         if (TypeHelper.IsRunningOnMono) {
            AcquireKeyCryptoApiCapi();
            return key;
         }
         return null;
      }

      /// <summary>
      /// Obtain public part of DSS key from X.509 
      /// </summary>
      /// <returns><see cref="System.Security.Cryptography.DSAParameters"/></returns>
      /// <exception cref="CertificateException">Certificate does not contain DSA parameters.</exception>
      /// <exception cref="CertificateException">Certificates with inherited DSA parameters are not supported.</exception>
      public System.Security.Cryptography.DSAParameters GetDSAPublicKey() {
         if (keyAlgorithm != KeyAlgorithm.DSA) {
            throw new CertificateException("Certificate does not contain DSA parameters.");
         }
         byte[] parameters = GetKeyAlgorithmParameters();
         // An empty parameter block means P, Q and G are inherited from the issuer's certificate,
         // which this class does not resolve.
         if (parameters.Length == 0) {
            throw new CertificateException("Certificates with inherited DSA parameters are not supported.");
         }
         return GetDSAPublicKey(parameters);
      }

      /// <summary>
      /// Obtain the public part of the DSS key from X.509 
      /// </summary>
      /// <param name="parameters">DER-coding of the parameters</param>
      /// <returns><see cref="System.Security.Cryptography.DSAParameters"/></returns>
      internal System.Security.Cryptography.DSAParameters GetDSAPublicKey(byte[] parameters) {
         DssParameters dssParameters = new DssParameters();
         Asn1Decoder.Decode(dssParameters, parameters);

         System.Security.Cryptography.DSAParameters result = dssParameters.GetParameters();
         // calculate J = (P-1)/Q
         GmpPrimeInteger P = new GmpPrimeInteger(result.P, false);
         GmpPrimeInteger Q = new GmpPrimeInteger(result.Q, false);
         // Integer division gives J = (P - 1) / Q; for example, P = 23 and Q = 11 give J = 2. It
         // is filled in so the key match check can compare it when the other key carries J as
         // well.
         GmpPrimeInteger J = (P - (GmpPrimeInteger) 1) / Q;
         result.J = J.GetBytes(false);

         byte[] publicKey = GetPublicKey();
         if (publicKey == null || publicKey.Length == 0) {
            throw new CertificateException("Certificate does not contain DSA parameters.");
         }
         result.Y = DerInteger.ToUnsignedBytes(DerInteger.Decode(publicKey).Value);
         return result;
      }

      /// <summary>
      /// Returns the DSA key parameters.
      /// <para>
      /// If provideCurrentInfo is true, the parameters of the private key are returned.
      /// </para>
      /// </summary>
      /// <param name="provideCurrentInfo">Whether to provide information based on the private key.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <returns>Key parameters</returns>
      /// <exception cref="CertificateException">Certificate does not contain DSA parameters.</exception>
      public System.Security.Cryptography.DSAParameters GetDSAPublicKey(bool provideCurrentInfo, bool cacheKeys) {
         if (keyAlgorithm != KeyAlgorithm.DSA) {
            throw new CertificateException("Certificate does not contain DSA parameters.");
         }
         if (!provideCurrentInfo) {
            return GetDSAPublicKey();
         }

         RSAParameters ignore;
         DSAParameters result;
         // For a DSA key, ignore receives zeroed RSA parameters.
         GetPrivateKey(out ignore, out result, cacheKeys);
         return result;
      }
      /// <summary>
      /// Returns the expiration date.
      /// </summary>
      /// <returns>The expiration date.</returns>
      public DateTime GetExpirationDate() {
         return x509cert.NotAfter;
      }

      /// <summary>
      /// Returns the purpose of the certificate.
      /// </summary>
      /// <returns>Whether the certificate can sign, encrypt, etc..</returns>
      public KeyUsageFlags GetKeyUsage() {
         KeyUsage der = new KeyUsage();
         CertificateExtension keyUsage = GetExtension("2.5.29.15");
         // Without a KeyUsage extension the key is not restricted, so every usage flag is
         // returned. An extension with no bits set returns 0, which permits nothing.
         if (keyUsage == null) {
            const KeyUsageFlags allUsages = KeyUsageFlags.DigitalSignature | KeyUsageFlags.NonRepudiation | KeyUsageFlags.KeyEncipherment | KeyUsageFlags.DataEncipherment | KeyUsageFlags.KeyAgreement | KeyUsageFlags.KeyCertSign |
                                KeyUsageFlags.CrlSign | KeyUsageFlags.EncipherOnly | KeyUsageFlags.DecipherOnly;
            return allUsages;
         }
         Asn1Decoder.Decode(der, keyUsage.RawData);
         if (der.Value.Length == 0) {
            return 0;
         }
         if (der.Value.Length == 1) {
            return (KeyUsageFlags) der.Value[0];
         }
         // The second content byte holds decipherOnly (0x8000), so it becomes the high eight bits:
         // A0 80 gives 0x80A0. A single byte is returned as is, so A0 gives 0xA0. Bytes beyond the
         // second are not read.
         return (KeyUsageFlags) (der.Value[0] + (der.Value[1] << 8));
      }

      /// <summary>
      /// Obtain public part of RSA key from X.509
      /// </summary>
      /// <returns><see cref="System.Security.Cryptography.RSAParameters"/></returns>
      /// <exception cref="CertificateException">Certificate does not contain RSA parameters.</exception>
      public System.Security.Cryptography.RSAParameters GetRSAPublicKey() {
         if (keyAlgorithm != KeyAlgorithm.RSA) {
            throw new CertificateException("Certificate does not contain RSA parameters.");
         }
         byte[] publicKey = GetPublicKey();
         if (publicKey == null || publicKey.Length == 0) {
            throw new CertificateException("Certificate does not contain RSA parameters.");
         }
      
         RsaKey rsa = new RsaKey();
         Asn1Decoder.Decode(rsa, publicKey);
         return rsa.GetKey();
      }

      /// <summary>
      /// Returns the RSA key parameters.
      /// <para>
      /// If provideCurrentInfo is true, the parameters of the private key are returned.
      /// </para>
      /// </summary>
      /// <param name="provideCurrentInfo">Whether to provide information based on the private key.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <returns>Key parameters</returns>
      /// <exception cref="CertificateException">Certificate does not contain RSA parameters.</exception>
      public System.Security.Cryptography.RSAParameters GetRSAPublicKey(bool provideCurrentInfo, bool cacheKeys) {
         if (keyAlgorithm != KeyAlgorithm.RSA) {
            throw new CertificateException("Certificate does not contain RSA parameters.");
         }
         if (!provideCurrentInfo) {
            return GetRSAPublicKey();
         }
         RSAParameters result;
         DSAParameters ignore;
         GetPrivateKey(out result, out ignore, cacheKeys);
         return result;
      }

      /// <summary>
      /// The signature value of the certificate (its hash encrypted by issuer's private key).
      /// </summary>
      /// <returns>The signature value of the certificate.</returns>
      public byte[] GetSignatureValue() {
         return CertificateHelper.GetSignatureValue(x509cert);
      }

      /// <summary>
      /// Returns the hash algorithm used to create the signature.
      /// </summary>
      /// <returns>The hash algorithm used to create the signature.</returns>
      public HashAlgorithmType GetSignatureHashAlgorithm() {
         return CertificateHelper.GetSignatureHashAlgorithm(x509cert);
      }

      /// <summary>
      /// Returns the distinguished name of the subject.
      /// </summary>
      /// <returns>The subject.</returns>
      public DistinguishedName GetSubjectName() {
         return CertificateHelper.GetSubjectName(x509cert);
      }

      /// <summary>
      /// Returns the distinguished name of the issuer (CA).
      /// </summary>
      /// <returns>The issuer.</returns>
      public DistinguishedName GetIssuerName() {
         return CertificateHelper.GetIssuerName(x509cert);
      }

      /// <summary>
      /// Returns the distinguished name of the issuer as a string.
      /// </summary>
      /// <returns>The issuer.</returns>
      public string GetIssuerString() {
         return GetIssuerName().ToString();
      }

      /// <summary>
      /// Returns the names of the given type from the certificate's subject alternative name.
      /// </summary>
      /// <param name="type">A Dns or Email value from <see cref="AlternativeNameType"/>.</param>
      /// <returns>A string array containing all the names in the certificate.</returns>
      private string[] GetNames(AlternativeNameType type) {
         CertificateExtension altSubject = GetExtension("2.5.29.17");
         if (altSubject != null) {
            AlternativeName names = new AlternativeName();
            Asn1Decoder.Decode(names, altSubject.RawData);
            ArrayList values = new ArrayList();
            foreach (string value in names.GetNames(type)) {
               values.Add(value);
            }
            // An empty result falls through, so the critical flag decides between an empty array
            // and null.
            if (values.Count > 0) {
               return (string[]) values.ToArray(typeof (string));
            }

            if (altSubject.Critical) { // a critical alternative subject replaces the subject name
               return new string[0];
            }
         }
         // null lets callers fall back to the subject name; an empty array does not.
         return null;
      }

      /// <summary>
      /// Returns the certificate's subject key identifier from certificate extension.
      /// </summary>
      /// <returns>Byte array if the extension exists or null.</returns>
      public byte[] GetSubjectKeyIdentifier() {
         CertificateExtension subjectKeyIdentifier = GetExtension("2.5.29.14");
         if (subjectKeyIdentifier == null) {
            return null;
         }
         // The extension value is a DER OCTET STRING whose content is the identifier.
         return DerOctetString.Decode(subjectKeyIdentifier.RawData).Value;
      }
      /// <summary>
      /// Returns the distinguished name of the subject as a string.
      /// </summary>
      /// <returns>The subject.</returns>
      public string GetSubjectString() {
         return this.GetSubjectName().ToString();
      }

      /// <summary>
      /// Returns whether the certificate was issued for the given e-mail address.
      /// </summary>
      /// <param name="email">E-mail address to look for.</param>
      /// <returns>True if the address is found.</returns>
      internal bool ContainsEmailAddress(string email) {
         CertificateExtension altSubject = GetExtension("2.5.29.17");
         if (altSubject != null) {
            AlternativeName names = new AlternativeName();
            Asn1Decoder.Decode(names, altSubject.RawData);
            foreach (string value in names.GetNames(AlternativeNameType.Email)) {
               // Alternative-name addresses are compared ordinally and without regard to case.
               if (string.Compare(value, email, StringComparison.OrdinalIgnoreCase) == 0) {
                  return true;
               }
            }
            // A critical alternative name replaces the subject, so the subject's addresses are not
            // searched.
            if (altSubject.Critical) {
               return false;
            }
         }
         return GetSubjectName().HasEmailAddress(email);
      }

      /// <summary>
      /// Returns whether a private key is available for this certificate.
      /// </summary>
      /// <returns>Whether the certificate has a private key.</returns>
      public bool HasPrivateKey() {
         // A key pair found in memory settles the question. Otherwise the key provider property
         // decides, but only when CryptoAPI is available and hasPhysicalAccessToPrivateKey is
         // false.
         return GetRSAKeyPair() != null || !hasPhysicalAccessToPrivateKey && CryptOuterInteropLayer.IsSupported && HasKeyProviderInfo();
      }

      /// <summary>
      /// Returns whether the certificate has key provider information.
      /// </summary>
      private bool HasKeyProviderInfo() {
         // A missing key provider property gives false here instead of throwing.
         return GetCspParameters(x509cert, false, false) != null;
      }

      /// <summary>
      ///   Returns the public key algorithm parameters for a certificate.
      /// </summary>
      /// <returns>Parameters encoded as ASN.1 value.</returns>
      public byte[] GetKeyAlgorithmParameters() {
         // On Mono the DSA parameters are read from the parsed certificate structure instead of
         // the runtime certificate object.
         if ((keyAlgorithm == KeyAlgorithm.DSA) && (TypeHelper.IsRunningOnMono)) {
            X509CertificateStructure structure = new X509CertificateStructure(GetRawCertData());
            return structure.PublicKeyAlgorithm.Parameters;
         } else {
            return x509cert.GetKeyAlgorithmParameters();
         }
      }

      /// <summary>
      /// Returns the strength of the public key of this certificate in bits.
      /// </summary>
      /// <returns>Length of the modulus in bits</returns>
      public int GetSignatureKeyLength() {
         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
               // The bit count is the byte length times eight, so a 256-byte modulus reports 2048.
               // For DSA the length of P is used the same way.
               return GetRSAPublicKey().Modulus.Length * 8;
            case KeyAlgorithm.DSA:
               return GetDSAPublicKey().P.Length * 8;
            default:
               throw new NotSupportedException("The key algorithm of this certificate is not supported.");
         }
      }

      /// <summary>
      /// Get the list of associated e-mails with this certificate.
      /// </summary>
      /// <returns>List of associated e-mail addresses.</returns>
      public string[] GetEmailAddresses() {
         string[] result = GetNames(AlternativeNameType.Email);
         // null from GetNames allows the subject name to be used. An empty array from a critical
         // extension is returned as is.
         if (result != null) {
            return result;
         }
         // get from subject name
         return GetSubjectName().GetEmailAddresses();
      }

      #endregion

      #region - Composed members [private] -

      /// <summary>
      /// Get the key container name derived from the certificate.
      /// </summary>
      /// <returns>A key.</returns>
      private string GetKeyThumbprint() {
         X509CertificateStructure pub = new X509CertificateStructure(GetRawCertData());
         // BitConverter writes bytes as "0A-1B-2C"; removing the dashes gives "0A1B2C", which
         // serves as a stable container name.
         return BitConverter.ToString(pub.ComputeKeyIdentifier()).Replace("-", "");
      }

      /// <summary>
      /// Get the private key parameters.
      /// </summary>
      /// <param name="algorithm">RSA parameters if the key is RSA.</param>
      /// <param name="parameters">DSA parameters if the key is DSA.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <exception cref="CertificateException">Private key is not available.</exception>
      private void GetPrivateKey(out RSAParameters algorithm, out DSAParameters parameters, bool cacheKeys) {
         if (GetKeyPairAlgorithmParameters(GetRSAKeyPair(), out algorithm, out parameters, cacheKeys)) {
            return;
         }
         // With CryptoAPI the key is looked up through the certificate context; without it, a
         // missing in-memory key ends the search here.
         if (!CryptOuterInteropLayer.IsSupported || !GetPrivateKeyCryptoApiCapi(out algorithm, out parameters, cacheKeys)) {
            throw new CertificateException("Private key for this certificate not available.");
         }
      }

      /// <summary>
      /// Exports private parameters from an in-memory key pair, trying RSA before DSA and zeroing
      /// the output that does not apply. Returns false, with both outputs zeroed, when there is no
      /// usable pair.
      /// </summary>
      private static bool GetKeyPairAlgorithmParameters(RSADSAKeyPair keyPair, out RSAParameters algorithm, out DSAParameters parameters, bool cacheKeys) {
         try {
            if (keyPair != null) {
               System.Security.Cryptography.RSA rsa = keyPair.InnerKey as System.Security.Cryptography.RSA;
               if (rsa != null) {
                  System.Security.Cryptography.RSACryptoServiceProvider csp = rsa as System.Security.Cryptography.RSACryptoServiceProvider;
                  if (csp != null) { // can read the container even if does not have access permissions
                     CheckPrivateKeyAcquisitionResult(csp.PublicOnly, csp.CspKeyContainerInfo, cacheKeys);
                  }
                  // Exporting private parameters fails for non-exportable keys, and that
                  // CryptographicException becomes a CertificateException below.
                  algorithm = rsa.ExportParameters(true);
                  parameters = new DSAParameters();
                  return true;
               }
               System.Security.Cryptography.DSA dsa = keyPair.InnerKey as System.Security.Cryptography.DSA;
               if (dsa != null) {
                  System.Security.Cryptography.DSACryptoServiceProvider csp = dsa as System.Security.Cryptography.DSACryptoServiceProvider;
                  if (csp != null) { // can read the container even if does not have access permissions
                     CheckPrivateKeyAcquisitionResult(csp.PublicOnly, csp.CspKeyContainerInfo, cacheKeys);
                  }
                  parameters = dsa.ExportParameters(true);
                  algorithm = new RSAParameters();
                  return true;
               }
            }
         }
         catch (CryptographicException e) {
            throw new CertificateException("Unable to export private key.", e);
         }

         // false tells GetPrivateKey to try CryptoAPI next.
         parameters = new DSAParameters();
         algorithm = new RSAParameters();
         return false;
      }

      /// <summary>
      /// Gets the private key parameters through CryptoAPI.
      /// </summary>
      /// <returns>True if key is available and false otherwise.</returns>
      private bool GetPrivateKeyCryptoApiCapi(out RSAParameters rsaAlgorithm, out DSAParameters dsaAlgorithm, bool cacheKeys) {
         IntPtr containerHandle = IntPtr.Zero;
         int callerFree = 0;
         System.Security.Cryptography.AsymmetricAlgorithm csp = null;
         bool result;
         try {
            int dwKeySpec;
            AcquireCertificatePrivateKeyUsingApi(cacheKeys, out containerHandle, out dwKeySpec, out callerFree);

            // This searches for the key matching the certificate and stores the key provider
            // property on the context. GetCspParameters below reads that property and requires it.
            if (CryptOuterInteropLayer.CryptFindCertificateKeyProvInfo(x509cert.Handle, cacheKeys ? AcquireSilentFlag : 0, IntPtr.Zero) == 0 ) {
               int hr2 = Marshal.GetLastWin32Error();
               if (hr2 == NteSilentContext) {
                  throw new CertificateException("CSP needs to display UI to operate.");
               }
               throw new CertificateException(string.Format("Unable to find the private key for this certificate. ({0:X8}).", hr2));
            }

            // failIfPrivateKeyIsNotThere is true here, so a missing property throws instead of
            // returning null.
            CspParameters parameters = GetCspParameters(x509cert, cacheKeys, true);

            switch (keyAlgorithm) {
               case KeyAlgorithm.RSA:
                  csp = new System.Security.Cryptography.RSACryptoServiceProvider(parameters);
                  break;
               case KeyAlgorithm.DSA:
                  csp = new System.Security.Cryptography.DSACryptoServiceProvider(parameters);
                  break;
               default:
                  throw new CryptographicException(keyAlgorithm + " private keys are not supported on this platform.");
            }
            result = GetKeyPairAlgorithmParameters(RSADSAKeyPair.GetKeyPair(csp, true), out rsaAlgorithm, out dsaAlgorithm, cacheKeys);
         }
         finally {
            if (csp != null) {
               // Clear runs in finally after the parameters have been exported. The exported
               // values survive, while the provider is released on every path.
               csp.Clear();
            }
            if (containerHandle != IntPtr.Zero && (callerFree != 0)) {
               CryptOuterInteropLayer.CryptReleaseContext(containerHandle, 0);
            }
         }
         return result;
      }

      /// <summary>
      /// Builds parameters that reopen an existing container with the same provider, name, key
      /// number and key store.
      /// </summary>
      static private CspParameters GetCspParameters(System.Security.Cryptography.CspKeyContainerInfo container) {
         CspParameters cspParameters = new CspParameters();
         cspParameters.ProviderName = container.ProviderName;
         cspParameters.ProviderType = container.ProviderType;
         cspParameters.KeyContainerName = container.KeyContainerName;
         cspParameters.KeyNumber = (int) container.KeyNumber;
         // UseExistingKey makes provider construction fail instead of creating an empty container
         // under that name.
         cspParameters.Flags = CspProviderFlags.UseExistingKey;                        
         if (container.MachineKeyStore) {
            cspParameters.Flags |= CspProviderFlags.UseMachineKeyStore;
         }
         return cspParameters;
      }

      /// <summary>
      /// Returns null for keys that are not CryptoAPI providers, since only those have a container
      /// to describe.
      /// </summary>
      static internal CspParameters GetCspParameters(System.Security.Cryptography.AsymmetricAlgorithm csp) {
         System.Security.Cryptography.CspKeyContainerInfo containerInfo = null;
         System.Security.Cryptography.RSACryptoServiceProvider rsa = csp as System.Security.Cryptography.RSACryptoServiceProvider;
         if (rsa != null) {
            containerInfo = rsa.CspKeyContainerInfo;
         } else {
            System.Security.Cryptography.DSACryptoServiceProvider dsa = csp as System.Security.Cryptography.DSACryptoServiceProvider;
            if (dsa != null) {
               containerInfo = dsa.CspKeyContainerInfo;
            }
         }
         if (containerInfo == null) {
            return null;
         }
         return GetCspParameters(containerInfo);
      }

      /// <summary>
      /// Reads the certificate's key provider property. Returns null when the property is missing
      /// or unreadable, unless failIfPrivateKeyIsNotThere asks for an exception. Setting silent
      /// adds NoPrompt, so the provider fails instead of showing UI.
      /// </summary>
      static private CspParameters GetCspParameters(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, bool silent, bool failIfPrivateKeyIsNotThere) {
         IntPtr localHandle = cert.Handle;
         int propertyIdBufferSize = 0;
         // The first call, with a null buffer, returns the size, and the second fills a buffer of
         // that size. A zero return from the first call means the certificate has no key provider
         // property.
         if (CryptOuterInteropLayer.CertGetCertificateContextProperty(localHandle, CertKeyProvInfoPropId, IntPtr.Zero, out propertyIdBufferSize) != 0) {
            using (ProtectedMemoryBuffer providerBuffer = new ProtectedMemoryBuffer(propertyIdBufferSize)) {
               if (CryptOuterInteropLayer.CertGetCertificateContextProperty(localHandle, CertKeyProvInfoPropId, providerBuffer.GetHandle(), out propertyIdBufferSize) == 0) {
                  if (failIfPrivateKeyIsNotThere) {
                     throw new CertificateException(String.Format("Unable to access the private key info (0x{0:X8}).", Marshal.GetLastWin32Error()));
                  }
                  return null;
               }
               // The strings in the structure are marshalled while providerBuffer is still alive
               // inside the using block.
               CryptOuterInteropLayer.CRYPT_KEY_PROV_INFO certInfo = (CryptOuterInteropLayer.CRYPT_KEY_PROV_INFO) Marshal.PtrToStructure(providerBuffer.GetHandle(), typeof(CryptOuterInteropLayer.CRYPT_KEY_PROV_INFO));
               CspParameters parameters = new CspParameters();
               parameters.ProviderName = certInfo.providerName;
               parameters.KeyContainerName = certInfo.containerName;
               parameters.ProviderType = certInfo.providerType;
               parameters.KeyNumber = certInfo.keySpec;
               parameters.Flags = CspProviderFlags.UseExistingKey;
               if ((certInfo.flags & CryptMachineKeySet) == CryptMachineKeySet) {
                  parameters.Flags |= CspProviderFlags.UseMachineKeyStore;
               }
               if (silent) {
                  parameters.Flags |= CspProviderFlags.NoPrompt;
               }
               return parameters;
            }
         }
         if (failIfPrivateKeyIsNotThere) {
            throw new CertificateException(string.Format("Unable to access the private key info (0x{0:X8}).", Marshal.GetLastWin32Error()));
         }
         return null;
      }

      /// <summary>
      /// Get the public key
      /// </summary>
      public byte[] GetPublicKey() {
         return x509cert.GetPublicKey();
      }

      /// <summary>
      /// Get the raw certificate data.
      /// </summary>
      internal byte[] GetSerialNumber() {
         // The runtime gives the serial number little-endian; the encoded form is big-endian.
         byte[] serial = x509cert.GetSerialNumber();
         Array.Reverse(serial);
         return serial;
      }

      public byte[] GetRawCertData() {
         return x509cert.GetRawCertData();
      }

      #endregion

      #region - Private inline section -

      /// <summary>
      /// Returns whether the certificate is within the appropriate times as specified in the certificate.
      /// </summary>
      /// <returns>Whether the certificate is still valid.</returns>
      public bool IsValidTime() {
         // DateTime.Now is compared with NotBefore and NotAfter, which the runtime reports in
         // local time. The start is inclusive and the end exclusive.
         DateTime now = DateTime.Now;
         DateTime notBefore = GetEffectiveDate();
         DateTime notAfter = GetExpirationDate();
         return (notBefore <= now) && (now < notAfter);
      }

      /// <summary>
      /// Returns the effective date.
      /// </summary>
      /// <returns>The effective date.</returns>
      public DateTime GetEffectiveDate() {
         return x509cert.NotBefore;
      }

      /// <summary>
      /// Gets the OIDs of the certificate's enhanced key usage extension.
      /// </summary>
      /// <returns>The usage OIDs or null if the extension doesn't exist.</returns>
      public string[] GetEnhancedKeyUsage() {
         EnhancedKeyUsage der = new EnhancedKeyUsage();
         CertificateExtension enhancedKeyUsage = GetExtension("2.5.29.37");
         if (enhancedKeyUsage == null) {
            return null;
         }
         Asn1Decoder.Decode(der, enhancedKeyUsage.RawData);
         // An extension that is present but holds no OIDs yields an empty array, while a missing
         // one yields null.
         string[] result = new string[der.Count];
         for (int i = 0; i < result.Length; ++i) {
            result[i] = der[i].Value;
         }
         return result;
      }


      /// <summary>
      /// Creates an X509Certificate from the CER data in a stream.
      /// </summary>
      /// <param name="stream">Input certificate.</param>
      /// <returns>Created certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      static public X509Certificate FromCER(Stream stream) {
         return new X509Certificate(stream);
      }

      /// <summary>
      /// Creates an X509Certificate from a CER file.
      /// </summary>
      /// <param name="path">Input file.</param>
      /// <returns>Created certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate file or content.</exception>
      static public X509Certificate FromCER(string path) {
         return new X509Certificate(path);
      }

      /// <summary>
      /// Create X509 certificate from a CER file and a private key file.
      /// </summary>
      /// <param name="certificatePath">X509.CER file path.</param>
      /// <param name="privateKeyPath">Private key file path.</param>
      /// <param name="password">The password to decrypt the private key.</param>
      /// <returns>Created certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate or private key file or content.</exception>
      static public X509Certificate FromCER(string certificatePath, string privateKeyPath, string password) {
         if (certificatePath == null) {
            throw new ArgumentNullException("certificatePath");
         }
         if (privateKeyPath == null) {
            throw new ArgumentNullException("privateKeyPath");
         }
         // Both files stay open until the certificate and key have been read, and they close even
         // on failure.
         using (Stream cer = FileHandlingLayer.OpenForReading(certificatePath)) {
            using (Stream privateKey = FileHandlingLayer.OpenForReading(privateKeyPath)) {
               return FromCER(cer, privateKey, password);
            }
         }
      }

      /// <summary>
      /// Create X509 certificate from a CER stream and a private key stream.
      /// </summary>
      /// <param name="certificateStream">X509.CER stream.</param>
      /// <param name="privateKeyStream">Private key stream.</param>
      /// <param name="password">The password to decrypt the private key.</param>
      /// <returns>Created certificate.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="privateKeyStream"/> or <paramref name="certificateStream"/> is null.</exception>
      /// <exception cref="CertificateException">Invalid certificate or private key file or content.</exception>
      static public X509Certificate FromCER(Stream certificateStream, Stream privateKeyStream, string password) {
         if (null == privateKeyStream) {
            throw new ArgumentNullException("privateKeyStream");
         }
         if (null == certificateStream) {
            throw new ArgumentNullException("certificateStream");
         }
         // The certificate is loaded before the key file is read, and SetPrivateKey then rejects a
         // key that does not match it.
         X509Certificate cert = new X509Certificate(certificateStream);
         RSADSAPrivateKey key = new RSADSAPrivateKey();
         key.Read(privateKeyStream, password);
         cert.SetPrivateKey(key);
         return cert;
      }

      /// <summary>
      /// Looks up a persisted key container derived from the certificate (for RSA or DSA certificate).
      /// </summary>
      private void AcquireKeyCryptoApiCapi() {
         if (key != null) {
            return;
         }

         CspParameters parameters = new CspParameters();
         parameters.KeyContainerName = GetKeyThumbprint();
         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
               {
                  System.Security.Cryptography.RSACryptoServiceProvider csp = new System.Security.Cryptography.RSACryptoServiceProvider(parameters);
                  // Creating a provider with a container name opens or creates that container, so
                  // the non-public "persisted" field is read to tell whether a key was already
                  // stored there. The name is the same one Bind writes to, so a key bound earlier
                  // is found again.
                  object property = csp.GetType().InvokeMember("persisted", BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, csp, null);
                  if (property is bool && (bool) property) {
                     key = RSADSAKeyPair.GetKeyPair(csp, true);
                  } else {
                     // When no key was stored under that name, the container just created is
                     // dropped so the lookup leaves nothing behind.
                     csp.PersistKeyInCsp = false;
                     csp.Clear();
                  }
               }
               break;
            case KeyAlgorithm.DSA:
               {
                  System.Security.Cryptography.DSACryptoServiceProvider csp = new System.Security.Cryptography.DSACryptoServiceProvider(parameters);
                  object property = csp.GetType().InvokeMember("persisted", BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, csp, null);
                  if (property is bool && (bool) property) {
                     key = RSADSAKeyPair.GetKeyPair(csp, true);
                  } else {
                     csp.PersistKeyInCsp = false;
                     csp.Clear();
                  }
               }
               break;
            default:
               return;
         }
      }

      #endregion

      #region - Reading, PFX & PKCS#12 section [public, static] -

      /// <summary>
      /// Read X.509 certificate and private key from a PFX/P12 file.
      /// </summary>
      /// <param name="path">PFX/P12 file path.</param>
      /// <param name="password">PFX/P12 password.</param>
      /// <returns>Loaded certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate.</exception>
      static public X509Certificate FromPFX(string path, string password) {
         // The default options make the key exportable and place it in the user key set.
         return FromPFX(path, password, PfxOptions.Exportable | PfxOptions.UseKeySet);
      }

      /// <summary>
      /// Read X.509 certificate and private key from a PFX/P12 blob.
      /// </summary>
      /// <param name="data">Data blob with both certificate and key.</param>
      /// <param name="password">PFX/P12 password.</param>
      /// <returns>Loaded certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate.</exception>
      static public X509Certificate FromPFX(byte[] data, string password) {
         return FromPFX(data, password, PfxOptions.Exportable | PfxOptions.UseKeySet);
      }

      /// <summary>
      /// Read X.509 certificate and private key from a PFX/P12 file.
      /// </summary>
      /// <param name="path">PFX/P12 file path.</param>
      /// <param name="password">PFX/P12 password.</param>
      /// <param name="options">One or more values from <see cref="PfxOptions"/> enumeration.</param>
      /// <returns>Loaded certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate.</exception>
      static public X509Certificate FromPFX(string path, string password, PfxOptions options) {
         if (path == null) {
            throw new ArgumentNullException("path");
         }
         if (password == null) {
            throw new ArgumentNullException("password");
         }
         Stream stream = FileHandlingLayer.OpenForReading(path);
         byte[] data = new byte[stream.Length];
         stream.Read(data, 0, data.Length);
         stream.Close();
         return FromPFX(data, password, options);
      }

      /// <summary>
      /// Read X.509 certificate and private key from a PFX/P12 blob.
      /// </summary>
      /// <param name="data">Data blob with both certificate and key.</param>
      /// <param name="password">PFX/P12 password.</param>
      /// <param name="options">One or more values from <see cref="PfxOptions"/> enumeration.</param>
      /// <returns>Loaded certificate.</returns>
      /// <exception cref="CertificateException">Invalid certificate.</exception>
      static public X509Certificate FromPFX(byte[] data, string password, PfxOptions options) {
         if (data == null) {
            throw new ArgumentNullException("data");
         }
         if (password == null) {
            throw new ArgumentNullException("password");
         }

         if (!CryptOuterInteropLayer.IsSupported) {
            // Without CryptoAPI the runtime loads the PFX itself, and the options become key
            // storage flags.
            return CreateNetworkCertificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(data, password, PfxOptionsToX509KeyStorageFlags(options)), true);
         }

         PfxCertStore certStore = PfxCertStore.FromPFX(data, password, options);
         // Only certificates that carry a private key qualify, and the first one is returned.
         X509Certificate[] certificates = certStore.GetCertificates(CertificateFindType.HasPrivateKey);
         if (certificates != null && certificates.Length > 0) {
            // Without PersistKeys, BindWithCertificateStore records the imported key container so
            // Dispose deletes it. The store is kept in bag until disposal in either case.
            bool doNotDirectlyAcquire = (options & PfxOptions.PersistKeys) == 0;
            certificates[0].BindWithCertificateStore(certStore, doNotDirectlyAcquire);
            return certificates[0];
         }
         throw new CertificateException("No certificate with private key found in PFX.");
      }

      #endregion

      #region - Private key Acquire section [internal] -

      /// <summary>
      /// Forget the key so that it would be re-acquired.
      /// </summary>
      internal void FlushKeyCache() {
         // Clearing the container name also means Dispose no longer deletes that container.
         privateKeyContainer = null;
      }

      #endregion

      #region - Interoperability section [public, static] -

      /// <summary>
      /// Converts the certificate into X509Certificate.
      /// </summary>
      /// <param name="certificate">The value to convert.</param>
      /// <returns>A X509Certificate instance that is equivalent to the value of certificate.</returns>
      static public implicit operator ComponentPro.Security.Certificates.X509Certificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate) {
         if (certificate == null) {
            throw new ArgumentNullException("certificate");
         }
         // The conversion always creates an owned inner certificate, so the source object stays
         // the caller's.
         return CreateNetworkCertificate(certificate);
      }
      /// <summary>
      /// Converts the certificate into X509Certificate2.
      /// </summary>
      /// <param name="certificate">The value to convert.</param>
      /// <returns>A X509Certificate2 instance that is equivalent to the value of certificate.</returns>
      static public implicit operator System.Security.Cryptography.X509Certificates.X509Certificate2(X509Certificate certificate) {
         if (certificate == null) {
            throw new ArgumentNullException("certificate");
         }

         // The caller receives a separate X509Certificate2 object, not the inner one.
         return new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate.x509cert);
      }

      #endregion

      #region - ICodable interface -

      void IAsn1Node.BeginElement(Asn1ElementTag codec, bool implicitly, int tag) {
         // Encode creates the blob that Decode, ReadFromDerBlob and TerminateRead use, so it must
         // be called first.
         decodingBlob = new Asn1RawElement();
         decodingBlob.BeginElement(codec, implicitly, tag);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag codec, bool implicitly, int tag) {
         return decodingBlob.GetChild(codec, implicitly, tag);
      }

      void IAsn1Node.SetContent(byte[] buf, int offset, int len) {
         decodingBlob.SetContent(buf, offset, len);
      }

      void IAsn1Node.EndElement() {
         decodingBlob.EndElement();
         byte[] buf = decodingBlob.Encoded;
         // A first byte with bit 0x80 set is a context-specific or private tag, never the
         // universal SEQUENCE that starts a certificate. An empty blob is refused as well.
         if (buf.Length == 0 || (buf[0] & 0x80) != 0) {
            throw new CryptographicException("Invalid certificate data in ASN.1 blob.");
         }
         SetFromBlob(buf);
         // The blob is cleared only after SetFromBlob succeeds; if loading throws, it is kept.
         decodingBlob = null;
      }

      /// <summary>
      /// Write encoded value of this object.
      /// </summary>
      /// <param name="writer">Output writer.</param>
      void IAsn1Node.WriteTo(Asn1Writer writer) {
         // Only the raw DER certificate is written; the private key is not saved.
         IAsn1Node blob = new Asn1RawElement(GetRawCertData());
         blob.WriteTo(writer);
      }
      #endregion

      #region - Export section [public] -

      /// <summary>
      /// Save certificate to output file.
      /// </summary>
      /// <param name="path">Output file path.</param>
      /// <exception cref="CertificateException">Unable to get cert blob from windows certificate.</exception>
      public void Save(string path) {
         Save(path, CertificateFormat.X509Cer, null);
      }

      /// <summary>
      /// Save certificate to output stream.
      /// </summary>
      /// <param name="stream">Output I/O stream.</param>
      /// <exception cref="CertificateException">Unable to get cert blob from windows certificate.</exception>
      public void Save(Stream stream) {
         Save(stream, CertificateFormat.X509Cer, null);
      }

      /// <summary>
      /// Save certificate to output file.
      /// </summary>
      /// <param name="path">Output file path.</param>
      /// <param name="format">Output format, see <see cref="CertificateFormat"/></param>
      /// <exception cref="NotSupportedException">Unsupported certificate format.</exception>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="format"/> is invalid.</exception>
      public void Save(string path, CertificateFormat format) {
         Save(path, format, null);
      }

      /// <summary>
      /// Save certificate to output stream.
      /// </summary>
      /// <param name="stream">Output I/O stream.</param>
      /// <param name="format">Output format, see <see cref="CertificateFormat"/></param>
      /// <exception cref="NotSupportedException">Unsupported certificate format.</exception>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="format"/> is invalid.</exception>
      public void Save(Stream stream, CertificateFormat format) {
         Save(stream, format, null);
      }

      /// <summary>
      /// Save certificate to output file.
      /// </summary>
      /// <param name="path">Output file path.</param>
      /// <param name="format">Output format, see <see cref="CertificateFormat"/></param>
      /// <param name="password">Certificate store password for PFX/P12. Pass null for CER.</param>
      /// <exception cref="NotSupportedException">Unsupported certificate format.</exception>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="format"/> is invalid.</exception>
      /// <exception cref="CryptographicException">PFX/P12 internal error.</exception>
      public void Save(string path, CertificateFormat format, string password) {
         using (Stream stream = FileHandlingLayer.OpenForWriting(path)) {
            Save(stream, format, password);
         }
      }

      /// <summary>
      /// Save certificate to output stream.
      /// </summary>
      /// <param name="stream">Output I/O stream.</param>
      /// <param name="format">Output format, see <see cref="CertificateFormat"/></param>
      /// <param name="password">Certificate store password for PFX/P12. Pass null for CER.</param>
      /// <exception cref="NotSupportedException">Unsupported certificate format.</exception>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="format"/> is invalid.</exception>
      /// <exception cref="CryptographicException">PFX/P12 internal error.</exception>
      /// <exception cref="CertificateException">This certificate did not get its private key permanently bound.</exception>
      public void Save(Stream stream, CertificateFormat format, string password) {
         byte[] data;
         switch (format) {
            case CertificateFormat.X509Cer:
            case CertificateFormat.Base64Cer:
               data = GetRawCertData();
               break;
            case CertificateFormat.Pkcs12:
               // hasPersistedKey is nullable, and null counts as not bound. Either a permanent
               // bind or a private key held by the runtime certificate allows PKCS#12 export.
               if (hasPersistedKey != true && !x509cert.HasPrivateKey) {
                  throw new CertificateException("This certificate has not been permanently bound to a private key.");
               }
               try {
                  data = x509cert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12, password);
               }
               catch (NotSupportedException e) {
                  throw new NotSupportedException("PFX/P12 saving is not supported on this platform.", e);
               }
               break;
            default:
               throw new ArgumentOutOfRangeException("format", format, "Unsupported format.");
         }

         // The markers written here are the ones ReadBase64Encoding expects, so a Base64Cer file
         // loads back through SetFromBlob.
         if (format == CertificateFormat.Base64Cer) {
            MemoryStream binary = new MemoryStream();
            StreamWriter output = new StreamWriter(binary, IdentificationBlocks.SecurityEncoding);
            output.WriteLine("-----BEGIN CERTIFICATE-----");
            RSADSAPrivateKey.WriteBase64Lines(output, data);
            output.WriteLine("-----END CERTIFICATE-----");
            // Closing the writer flushes it into the memory stream, and ToArray still works on a
            // closed MemoryStream.
            output.Close();
            data = binary.ToArray();
         }
         stream.Write(data, 0, data.Length);
      }

      #endregion

      #region - Bind with CAPI section [private] -

      /// <summary>
      /// Persists the certificate's private key, if one is available, into the key container
      /// derived from the certificate.
      /// </summary>
      internal void Bind() {
         RSADSAKeyPair keyPair = GetRSAKeyPair();
         if (keyPair != null) {
            Bind(keyPair.InnerKey);
         }
      }

      /// <summary>
      /// Persists the given private key into the key container derived from the certificate.
      /// </summary>
      /// <param name="privateKey">RSA or DSA private key.</param>
      /// <exception cref="CryptographicException">The key is neither RSA nor DSA.</exception>
      private void Bind(System.Security.Cryptography.AsymmetricAlgorithm privateKey) {
         CspParameters parameters = new CspParameters();
         // The container name comes from the certificate's key identifier, the same name
         // AcquireKeyCryptoApiCapi looks up. A later instance of the same certificate therefore
         // finds the key.
         parameters.KeyContainerName = GetKeyThumbprint();
         System.Security.Cryptography.RSA rsa = privateKey as System.Security.Cryptography.RSA;
         System.Security.Cryptography.DSA dsa = privateKey as System.Security.Cryptography.DSA;
         if (rsa != null) {
            RSAParameters rsaParameters = rsa.ExportParameters(true);
            using (System.Security.Cryptography.RSACryptoServiceProvider csp = new System.Security.Cryptography.RSACryptoServiceProvider(parameters)) {
               // Persistence is off during the import and switched on afterwards, so the key stays
               // in the thumbprint-named container when the provider is disposed at the end of the
               // using block.
               csp.PersistKeyInCsp = false;
               csp.ImportParameters(rsaParameters);
               csp.PersistKeyInCsp = true;
            }
            hasPersistedKey = true;
            return;
         }
         if (dsa != null) {
            DSAParameters dsaParameters = dsa.ExportParameters(true);
            using (System.Security.Cryptography.DSACryptoServiceProvider csp = new System.Security.Cryptography.DSACryptoServiceProvider(parameters)) {
               csp.PersistKeyInCsp = false;
               csp.ImportParameters(dsaParameters);
               csp.PersistKeyInCsp = true;
               // This non-public method is called by reflection. InvokeMember throws if the
               // runtime's provider type has no such member.
               csp.GetType().InvokeMember("OnKeyGenerated", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, csp, new object[] { csp, EventArgs.Empty });
            }
            hasPersistedKey = true;
            return;
         }
         throw new CryptographicException("Permanent bind is only supported for RSA or DSA objects.");
      }

      /// <summary>
      /// Sign a digest.
      /// </summary>
      /// <param name="hash">Result of hash over the data to be signed.</param>
      /// <param name="hashAlgorithm">Hashing algorithm.</param>
      /// <param name="dontDirectlyAcquire">Whether to acquire the key silently.</param>
      /// <returns>Signed digest</returns>
      /// <exception cref="ArgumentNullException"><paramref name="hash"/> is null.</exception>
      /// <exception cref="NotSupportedException">The key algorithm is unknown.</exception>
      /// <exception cref="CertificateException">Invalid hash or unsupported hash algorithm.</exception>
      /// <exception cref="CertificateException">Private key for this certificate not available.</exception>
      public byte[] SignDigest(byte[] hash, HashAlgorithmType hashAlgorithm, bool dontDirectlyAcquire) {
         if (hash == null) {
            throw new ArgumentNullException("hash");
         }
         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
               break;
            case KeyAlgorithm.DSA:
               // DSA signing accepts only SHA-1 digests, and other algorithms are refused before
               // any key lookup.
               if (hashAlgorithm != HashAlgorithmType.SHA1) {
                  throw new CertificateException("Only SHA-1 hash algorithm is supported by DSA certificates.");
               }
               break;
            default:
               throw new NotSupportedException("The key algorithm of this certificate is not supported.");
         }
         // Each digest must have its algorithm's exact length: 16 for MD5, 20 for SHA-1, 36 for
         // MD5SHA1 (16 + 20), and 32, 48 and 64 for SHA-256, SHA-384 and SHA-512.
         switch (hashAlgorithm) {
            case HashAlgorithmType.MD5:
               if (hash.Length != 16) {
                  throw new CertificateException("Invalid MD5 hash.");
               }
               break;
            case HashAlgorithmType.SHA1:
               if (hash.Length != 20) {
                  throw new CertificateException("Invalid SHA-1 hash.");
               }
               break;
            case HashAlgorithmType.MD5SHA1:
               if (hash.Length != 36) {
                  throw new CertificateException("Invalid MD5SHA1 hash.");    
               }
               break;
            case HashAlgorithmType.SHA256:
               if (hash.Length != 32) {
                  throw new CertificateException("Invalid SHA-256 hash.");
               }
               break;
            case HashAlgorithmType.SHA384:
               if (hash.Length != 48) {
                  throw new CertificateException("Invalid SHA-384 hash.");
               }
               break;
            case HashAlgorithmType.SHA512:
               if (hash.Length != 64) {
                  throw new CertificateException("Invalid SHA-512 hash.");
               }
               break;
            default:
               throw new CertificateException("Unsupported signature hash algorithm.");
         }

         RSADSAKeyPair keyPair = GetRSAKeyPair();
         if (keyPair != null) {
            System.Security.Cryptography.RSA rsa = keyPair.InnerKey as System.Security.Cryptography.RSA;
            if (rsa != null) {
               // GetRSAPublicKey is passed as a callback, so the public key is read only if
               // SignHash asks for it.
               return SecuritySettings.SignHash(rsa, hash, hashAlgorithm.ToString(), dontDirectlyAcquire, GetRSAPublicKey);
            }
            System.Security.Cryptography.DSA dsa = keyPair.InnerKey as System.Security.Cryptography.DSA;
            if (dsa != null) {
               return dsa.CreateSignature(hash);
            }
         }
         // Signing uses only a key pair that GetRSAKeyPair can supply.
         throw new CertificateException("Private key for this certificate not available.");
      }
      /// <summary>
      /// Converts <see cref="PfxOptions"/> to the matching key storage flags.
      /// </summary>
      /// <param name="options">PFX options.</param>
      /// <returns>Key storage flags.</returns>
      static internal System.Security.Cryptography.X509Certificates.X509KeyStorageFlags PfxOptionsToX509KeyStorageFlags(PfxOptions options) {
         // Each option maps to one key storage flag, with UseKeySet mapping to UserKeySet. No
         // options yields 0, the default key set.
         System.Security.Cryptography.X509Certificates.X509KeyStorageFlags keyStorageFlags = 0;
         if ((options & PfxOptions.PersistKeys) != 0) {
            keyStorageFlags |= System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet;
         }
         if ((options & PfxOptions.MachineKeyset) != 0) {
            keyStorageFlags |= System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet;
         }
         if ((options & PfxOptions.UseKeySet) != 0) {
            keyStorageFlags |= System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet;
         }
         if ((options & PfxOptions.UserProtected) != 0) {
            keyStorageFlags |= System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserProtected;
         }
         if ((options & PfxOptions.Exportable) != 0) {
            keyStorageFlags |= System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable;
         }
         return keyStorageFlags;
      }

      /// <summary>
      /// Returns whether a private key is available, acquiring it through CryptoAPI when needed.
      /// </summary>
      /// <param name="dontDirectlyAcquire">Whether to acquire the key silently.</param>
      /// <returns>Whether the certificate does have a private key.</returns>
      internal bool HasPrivateKey(bool dontDirectlyAcquire) {
         if (GetRSAKeyPair() != null) {
            return true;
         }
         if (HasPrivateKey()) {
            return true;
         }
         if (CryptOuterInteropLayer.IsSupported) {
            // The acquisition result is not checked; HasPrivateKey is asked again afterwards to
            // decide.
            AcquireCertificatePrivateKey(dontDirectlyAcquire);
            return HasPrivateKey();
         }
         return false;
      }

      /// <summary>
      /// Access a private key using CryptAPI.
      /// </summary>
      /// <param name="dontDirectlyAcquire">Whether to acquire the key silently.</param>
      private void AcquireCertificatePrivateKey(bool dontDirectlyAcquire) {
         IntPtr certificateHandle = x509cert.Handle;
         IntPtr containerHandle = IntPtr.Zero;
         int keyType = 0;
         try {
            uint flags = 0;
            if (dontDirectlyAcquire) {
               flags |= AcquireSilentFlag;
            }
            int algorithmId;
            CryptOuterInteropLayer.CryptAcquireCertificatePrivateKey(certificateHandle, flags, IntPtr.Zero, out containerHandle, out algorithmId, out keyType);
         }
         finally {
            // The last out value is the caller-free flag, in the same position as in
            // AcquireCertificatePrivateKeyUsingApi. The context is released only when that flag is
            // set.
            if (containerHandle != IntPtr.Zero && (keyType != 0)) {
               CryptOuterInteropLayer.CryptReleaseContext(containerHandle, 0);
            }
         }
      }
      #endregion

      #region - Private key export -

      /// <summary>
      /// Saves the private key of the certificate to a file.
      /// </summary>
      /// <param name="path">Output file path.</param>
      /// <param name="password">Password to protect the key.</param>
      /// <param name="format">Private key format.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      public void SavePrivateKey(string path, string password, PrivateKeyFormat format, bool cacheKeys) {
         using (Stream stream = FileHandlingLayer.OpenForWriting(path)) {
            SavePrivateKey(stream, password, format, cacheKeys);
         }
      }

      /// <summary>
      /// Saves the private key of the certificate to a stream.
      /// </summary>
      /// <param name="stream">Output stream.</param>
      /// <param name="password">Password to protect the key.</param>
      /// <param name="format">Private key format.</param>
      /// <param name="cacheKeys">Whether to acquire the key silently.</param>
      /// <exception cref="InvalidOperationException">The key algorithm is not supported.</exception>
      public void SavePrivateKey(Stream stream, string password, PrivateKeyFormat format, bool cacheKeys) {
         RSADSAPrivateKey privateKey;
         switch (keyAlgorithm) {
            case KeyAlgorithm.RSA:
               // With provideCurrentInfo true, the getters return the private parameters, which
               // RSADSAPrivateKey then writes in the requested format.
               privateKey = new RSADSAPrivateKey(GetRSAPublicKey(true, cacheKeys));
               break;
            case KeyAlgorithm.DSA:
               privateKey = new RSADSAPrivateKey(GetDSAPublicKey(true, cacheKeys));
               break;
            default:
               throw new InvalidOperationException(string.Format("Unsuported key algorithm '{0}'.", keyAlgorithm));
         }
         privateKey.Save(stream, password, format);
      }
      #endregion

      #region - Key set while signature reading -

      /// <summary>
      /// Remembers the store the certificate was loaded from and, if requested, the key container
      /// of its private key so that it can be removed on disposal.
      /// </summary>
      /// <param name="bag">Certificate store that was used to import the key.</param>
      /// <param name="keyCsp">Whether the key container shall be remembered.</param>
      internal void BindWithCertificateStore(PfxCertStore bag, bool keyCsp) {
         this.bag = bag;
         // The container is recorded only when CryptoAPI is available. The key provider property
         // must then exist, or GetCspParameters throws.
         if (keyCsp && CryptOuterInteropLayer.IsSupported) {
            CspParameters parameters = GetCspParameters(x509cert, true, true);
            privateKeyContainer = parameters.KeyContainerName;
            providerName = parameters.ProviderName;
            keyNumber = parameters.KeyNumber;
            if ((parameters.Flags & CspProviderFlags.UseMachineKeyStore) == CspProviderFlags.UseMachineKeyStore) {
               // Only the machine key set flag is kept here; Dispose adds the silent and delete
               // flags when it removes the container.
               flags = CryptMachineKeySet;
            } else {
               flags = 0;
            }
         }
      }
      #endregion

      #region - Certificate Validation -

      /// <summary>
      /// Validates the certificate chain with the default chain engine.
      /// </summary>
      /// <returns>The validation result.</returns>
      public ValidationResult ValidateCertificateChain() {
         return CertificateValidator.ValidateCertificateChain(CertificateValidator.DefaultEngine, this, null, null, ChainPolicyFlags.None);
      }

      /// <summary>
      /// Validates the certificate chain with the default chain engine.
      /// </summary>
      /// <param name="verificationFlags">See <see cref="ChainPolicyFlags"/>.</param>
      /// <returns>The validation result.</returns>
      public ValidationResult ValidateCertificateChain(ChainPolicyFlags verificationFlags) {
         return CertificateValidator.ValidateCertificateChain(CertificateValidator.DefaultEngine, this, null, null, verificationFlags);
      }

      /// <summary>
      /// Validates the certificate chain with the default chain engine.
      /// </summary>
      /// <param name="applicationPolicyOid">Required application policy OID.</param>
      /// <param name="verificationFlags">See <see cref="ChainPolicyFlags"/>.</param>
      /// <returns>The validation result.</returns>
      public ValidationResult ValidateCertificateChain(string applicationPolicyOid, ChainPolicyFlags verificationFlags) {
         return CertificateValidator.ValidateCertificateChain(CertificateValidator.DefaultEngine, this, null, applicationPolicyOid, verificationFlags);
      }

      /// <summary>
      /// Validates the certificate chain with the given chain engine.
      /// </summary>
      /// <param name="applicationPolicyOid">Required application policy OID.</param>
      /// <param name="verificationFlags">See <see cref="ChainPolicyFlags"/>.</param>
      /// <param name="chainEngine">See <see cref="CertificateChainEngine"/>.</param>
      /// <returns>The validation result.</returns>
      public ValidationResult ValidateCertificateChain(string applicationPolicyOid, ChainPolicyFlags verificationFlags, CertificateChainEngine chainEngine) {
         return CertificateValidator.ValidateCertificateChain(chainEngine, this, null, applicationPolicyOid, verificationFlags);
      }

      /// <summary>
      /// Checks whether a signature of data digest is valid for this certificate and signature.
      /// </summary>
      /// <param name="hash">Data digest.</param>
      /// <param name="hashAlgorithm">Digest algorithm.</param>
      /// <param name="signature">Signature to check.</param>
      /// <returns>True if signature is valid, false otherwise.</returns>
      /// <exception cref="ArgumentNullException"><paramref name="hash"/> or <paramref name="signature"/> is null.</exception>
      public bool VerifySignature(byte[] hash, HashAlgorithmType hashAlgorithm, byte[] signature) {
         if (hash == null) {
            throw new ArgumentNullException("hash");
         }

         if (signature == null) {
            throw new ArgumentNullException("signature");
         }

         bool result;
         // Verification loads only the public key into a temporary pair, which is disposed before
         // returning.
         using (RSADSAKeyPair keyPair = new RSADSAKeyPair()) {
            switch (keyAlgorithm) {
               case KeyAlgorithm.RSA:
                  RSAParameters privKey = GetRSAPublicKey();
                  keyPair.SetKey(privKey);
                  break;
               case KeyAlgorithm.DSA:
                  if (hashAlgorithm != HashAlgorithmType.SHA1) {
                     throw new CertificateException("Only SHA-1 hash algorithm is supported by DSA certificates.");
                  }
                  DSAParameters pK = GetDSAPublicKey();
                  keyPair.SetKey(pK);
                  break;
               default:
                  throw new NotSupportedException("The key algorithm of this certificate is not supported.");
            }
            result = keyPair.VerifySignatureData(hash, hashAlgorithm, signature);
         }
         return result;
      }
      #endregion

      #region - Properties section -

      /// <summary>
      /// Returns the certificate extensions.
      /// </summary>
      /// <value><see cref="CertificateExtensionCollection"/>.</value>
      public CertificateExtensionCollection Extensions {
         get {
            // Extensions are built on first access and cached, so the inner certificate is not
            // read again. Initialize runs once, after every extension has been added.
            if (certificateExtensions == null) {
               certificateExtensions = new CertificateExtensionCollection();
               System.Collections.IEnumerator enumerator = x509cert.Extensions.GetEnumerator();
               while (enumerator.MoveNext()) {
                  System.Security.Cryptography.X509Certificates.X509Extension extension = (System.Security.Cryptography.X509Certificates.X509Extension) enumerator.Current;
                  CertificateExtension certExtension = new CertificateExtension(extension.Oid.Value, extension.Critical, extension.RawData);
                  certificateExtensions.AddItem(certExtension);
               }

               certificateExtensions.Complete();
            }

            return certificateExtensions;
         }
      }

      /// <summary>
      /// The friendly name of the certificate.
      /// </summary>
      /// <exception cref="NotSupportedException">The friendly name cannot be set.</exception>
      public string FriendlyName {
         get {
            // On Mono the subject string stands in for the friendly name, and setting it throws.
            if (TypeHelper.IsRunningOnMono) {
               return GetSubjectString();
            }
            return x509cert.FriendlyName;
         }
         set {
            if (TypeHelper.IsRunningOnMono) {
               throw new NotSupportedException("Friendly names are not supported on Mono.");
            }
            x509cert.FriendlyName = value;
         }
      }

      /// <summary>
      /// The native handle of the certificate.
      /// </summary>
      public IntPtr Handle {
         get {
            // This is the handle the CryptoAPI calls in this class pass as the certificate
            // context.
            return ((System.Security.Cryptography.X509Certificates.X509Certificate) x509cert).Handle;
         }
      }

      /// <summary>
      /// The underlying .NET certificate.
      /// </summary>
      internal System.Security.Cryptography.X509Certificates.X509Certificate2 InnerX509Certificate {
         get {
            return x509cert;
         }
      }

      /// <summary>
      /// Whether the issuer and the subject of the certificate are the same.
      /// </summary>
      /// <returns>Whether this is a self-signed certificate.</returns>
      internal bool IsSelfSigned {
         get {
            // Only the names are compared; no signature is verified.
            return GetIssuerName().Equals(GetSubjectName());
         }
      }

      /// <summary>
      /// Returns the certificate key algorithm.
      /// </summary>
      /// <value><see cref="KeyAlgorithm"/>.</value>
      public KeyAlgorithm KeyAlgorithm {
         get {
            return keyAlgorithm;
         }
      }

      /// <summary>
      /// Returns the PFX store of the certificate.
      /// </summary>
      internal PfxCertStore PfxBag {
         get {
            return null;
         }
      }

      /// <summary>
      /// Returns the CryptoAPI hash, serves as a key identifier.
      /// </summary>
      /// <value>The CryptoAPI hash, serves as a key identifier.</value>
      public string Thumbprint {
         get {
            return x509cert.Thumbprint;
         }
      }

      #endregion

      #region - Fields section [private] -

      /// <summary>CRYPT_ACQUIRE_SILENT_FLAG.</summary>
      private const uint AcquireSilentFlag = 0x40;

      /// <summary>CRYPT_SILENT.</summary>
      private const uint CryptSilent = 0x40;

      /// <summary>CRYPT_DELETEKEYSET.</summary>
      private const uint CryptDeleteKeySet = 0x10;

      /// <summary>CRYPT_MACHINE_KEYSET.</summary>
      private const uint CryptMachineKeySet = 0x20;

      /// <summary>CERT_KEY_PROV_INFO_PROP_ID.</summary>
      private const int CertKeyProvInfoPropId = 2;

      /// <summary>NTE_SILENT_CONTEXT.</summary>
      private const int NteSilentContext = unchecked((int) 0x80090022);

      /// <summary>CRYPT_E_NO_KEY_PROPERTY.</summary>
      private const int CryptENoKeyProperty = unchecked((int) 0x8009200B);

      /// <summary>
      /// Name of the private key container.
      /// </summary>
      [NonSerialized] private string privateKeyContainer;

      /// <summary>
      /// Provider name used to access the private key.
      /// </summary>
      [NonSerialized] private string providerName;

      /// <summary>
      /// Key number used to access the private key.
      /// </summary>
      [NonSerialized] private int keyNumber;

      /// <summary>
      /// Flags used to acquire the private key.
      /// </summary>
      [NonSerialized] private uint flags;

      /// <summary>
      /// The store the certificate was loaded from.
      /// </summary>
      [NonSerialized] private PfxCertStore bag;
      /// <summary>
      /// Holds the inner X.509 certificate.
      /// </summary>
      [NonSerialized] private System.Security.Cryptography.X509Certificates.X509Certificate2 x509cert;

      /// <summary>
      /// Private key, may be null.
      /// </summary>
      [NonSerialized] private RSADSAKeyPair key;

      /// <summary>
      /// The inner certificate when not running on Mono.
      /// </summary>
      private object nativeCertificate;

      /// <summary>
      /// Whether to clean up when disposing.
      /// </summary>
      [NonSerialized] private bool ownsCertificate;

      /// <summary>
      /// Whether the private key container has physical access to key.
      /// </summary>
      [NonSerialized] private bool hasPhysicalAccessToPrivateKey;

      /// <summary>
      /// Raw certificate data when running on Mono.
      /// </summary>
      private byte[] keyRawData;

      /// <summary>
      /// Certificate key algorithm.
      /// </summary>
      [NonSerialized] private KeyAlgorithm keyAlgorithm;

      /// <summary>
      /// Whether the key has been permanently bound to the certificate.
      /// </summary>
      [NonSerialized] private bool? hasPersistedKey;

      /// <summary>
      /// Certificate extensions.
      /// </summary>
      [NonSerialized] private CertificateExtensionCollection certificateExtensions;
      /// <summary>
      /// Blob used while decoding.
      /// </summary>
      [NonSerialized]
      private Asn1RawElement decodingBlob;

      #endregion

   }
}
