namespace ComponentPro.Security.Certificates {
   using System;
   using System.Collections.Generic;
   using System.Runtime.InteropServices;
   using System.Security.Cryptography;
   using System.Security.Cryptography.X509Certificates;
   using ComponentPro.Security.Cryptography;

   /// <summary>
   /// A certificate that cannot be read or used.
   /// </summary>
   [Serializable]
   internal class CertificateException : CryptographicException {
      public CertificateException(string message) : base(message) {
      }

      public CertificateException(string message, Exception innerException) : base(message, innerException) {
      }
   }

   /// <summary>
   /// A certificate as the protocol and CRL code see it.
   /// </summary>
   internal interface ICertificate {
   }

   /// <summary>
   /// The public key algorithm of a certificate.
   /// </summary>
   internal enum KeyAlgorithm {
      Unsupported,
      RSA,
      DSA,
   }

   /// <summary>
   /// The formats a certificate is saved in.
   /// </summary>
   internal enum CertificateFormat {
      /// <summary>DER.</summary>
      X509Cer,
      /// <summary>PEM: base-64 DER between the CERTIFICATE markers.</summary>
      Base64Cer,
      /// <summary>PKCS#12 (PFX) with the private key.</summary>
      Pkcs12,
   }

   /// <summary>
   /// How the keys of a PFX are imported.
   /// </summary>
   [Flags]
   internal enum PfxOptions {
      None = 0,
      Exportable = 1,
      UserProtected = 2,
      UseKeySet = 4,
      MachineKeyset = 8,
      PersistKeys = 16,
   }

   /// <summary>
   /// What the certificates of a store are searched for.
   /// </summary>
   internal enum CertificateFindType {
      HasPrivateKey,
   }

   /// <summary>
   /// One extension of a certificate, request or CRL: Extension ::= SEQUENCE { extnID, critical
   /// BOOLEAN DEFAULT FALSE, extnValue OCTET STRING }.
   /// </summary>
   internal sealed class CertificateExtension : IAsn1Node {
      private Asn1Oid oid;
      private bool critical;
      private DerOctetString value;

      internal CertificateExtension() {
      }

      public CertificateExtension(string oid, bool critical, byte[] rawData) : this(new ObjectIdentifier(oid), critical, rawData) {
      }

      public CertificateExtension(ObjectIdentifier oid, bool critical, byte[] rawData) {
         this.oid = new Asn1Oid(oid);
         this.critical = critical;
         value = new DerOctetString(rawData);
      }

      public string Oid {
         get { return oid.Value.Value; }
      }

      public bool Critical {
         get { return critical; }
      }

      /// <summary>DER of the extension value.</summary>
      public byte[] RawData {
         get { return value.Value; }
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         if (index == 0) {
            oid = new Asn1Oid();
            return oid;
         }
         if (tag == Asn1ElementTag.Boolean) {
            return new CriticalFlag(this);
         }
         value = new DerOctetString();
         return value;
      }

      void IAsn1Node.SetContent(byte[] buffer, int offset, int count) {
      }

      void IAsn1Node.EndElement() {
         if (oid == null || value == null) {
            throw new CryptographicException("Invalid certificate extension.");
         }
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
         // DER leaves out critical when it has its default, false.
         writer.WriteSequence(new IAsn1Node[] { oid, critical ? new CriticalFlag(this) : null, value });
      }

      private sealed class CriticalFlag : IAsn1Node {
         private readonly CertificateExtension owner;

         public CriticalFlag(CertificateExtension owner) {
            this.owner = owner;
         }

         public void BeginElement(Asn1ElementTag tag, bool constructed, int index) {
            Asn1Decoder.CheckTag(Asn1ElementTag.Boolean, tag, constructed);
         }

         public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index) {
            return null;
         }

         public void SetContent(byte[] buffer, int offset, int count) {
            if (count != 1) {
               throw new CryptographicException("Invalid BOOLEAN.");
            }
            owner.critical = buffer[offset] != 0;
         }

         public void EndElement() {
         }

         public void WriteTo(Asn1Writer writer) {
            writer.WritePrimitive(Asn1ElementTag.Boolean, new byte[] { 0xFF });
         }
      }
   }

   /// <summary>
   /// The extensions of a certificate, request or CRL (a SEQUENCE OF Extension).
   /// </summary>
   internal sealed class CertificateExtensionCollection : CryptographicCollection, IAsn1Node {
      public CertificateExtensionCollection() : base(Asn1ElementTag.Sequence) {
      }

      /// <summary>Reads the DER of a SEQUENCE OF Extension.</summary>
      public CertificateExtensionCollection(byte[] encoded) : this() {
         Asn1Decoder.Decode(this, encoded);
      }

      public new CertificateExtension this[int index] {
         get { return (CertificateExtension) base[index]; }
      }

      /// <summary>The first extension with the OID, or null.</summary>
      public CertificateExtension this[string oid] {
         get {
            foreach (CertificateExtension extension in this) {
               if (extension.Oid == oid) {
                  return extension;
               }
            }
            return null;
         }
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         CertificateExtension extension = new CertificateExtension();
         AddItem(extension);
         return extension;
      }
   }

   /// <summary>
   /// Fields of a runtime certificate the runtime does not expose.
   /// </summary>
   internal static class CertificateHelper {
      public static byte[] GetSignatureValue(X509Certificate2 certificate) {
         return new X509CertificateStructure(certificate.RawData).SignatureValue;
      }

      public static HashAlgorithmType GetSignatureHashAlgorithm(X509Certificate2 certificate) {
         switch (new X509CertificateStructure(certificate.RawData).SignatureAlgorithm.Oid.Value) {
            case "1.2.840.113549.1.1.4":
               return HashAlgorithmType.MD5;
            case "1.2.840.113549.1.1.5":
            case "1.2.840.10040.4.3":
               return HashAlgorithmType.SHA1;
            case "1.2.840.113549.1.1.11":
               return HashAlgorithmType.SHA256;
            case "1.2.840.113549.1.1.12":
               return HashAlgorithmType.SHA384;
            case "1.2.840.113549.1.1.13":
               return HashAlgorithmType.SHA512;
            case "1.2.643.2.2.3":
               return HashAlgorithmType.GOST_R3411_94;
            default:
               return HashAlgorithmType.Unsupported;
         }
      }

      public static DistinguishedName GetSubjectName(X509Certificate2 certificate) {
         return new DistinguishedName(certificate.SubjectName.RawData);
      }

      public static DistinguishedName GetIssuerName(X509Certificate2 certificate) {
         return new DistinguishedName(certificate.IssuerName.RawData);
      }
   }

   /// <summary>
   /// The trust settings a chain is built with: the runtime's stores of the user or the machine.
   /// </summary>
   internal sealed class CertificateChainEngine {
      public CertificateChainEngine(bool useMachineContext) {
         UseMachineContext = useMachineContext;
      }

      public bool UseMachineContext { get; private set; }
   }

   /// <summary>
   /// The outcome of a chain validation.
   /// </summary>
   internal sealed class ValidationResult {
      public ValidationResult(bool valid, CertificateVerificationStatus status) {
         Valid = valid;
         Status = status;
      }

      public bool Valid { get; private set; }

      public CertificateVerificationStatus Status { get; private set; }
   }

   /// <summary>
   /// Builds and checks certificate chains with the runtime's chain engine.
   /// </summary>
   internal static class CertificateValidator {
      public static readonly CertificateChainEngine DefaultEngine = new CertificateChainEngine(false);

      public static ValidationResult ValidateCertificateChain(CertificateChainEngine engine, X509Certificate certificate, X509Certificate2Collection extraCertificates, string applicationPolicyOid, ChainPolicyFlags flags) {
         if (certificate == null) {
            throw new ArgumentNullException("certificate");
         }
         using (X509Chain chain = new X509Chain((engine ?? DefaultEngine).UseMachineContext)) {
            X509ChainPolicy policy = chain.ChainPolicy;
            // The ignore flags have the values of the runtime's verification flags.
            policy.VerificationFlags = (X509VerificationFlags) ((int) flags & (int) X509VerificationFlags.AllFlags);
            if ((flags & (ChainPolicyFlags.RevocationCheckEndCert | ChainPolicyFlags.RevocationCheckChain | ChainPolicyFlags.RevocationCheckChainExcludeRoot)) == 0) {
               policy.RevocationMode = X509RevocationMode.NoCheck;
            }
            else {
               policy.RevocationMode = X509RevocationMode.Online;
               policy.RevocationFlag = (flags & ChainPolicyFlags.RevocationCheckEndCert) != 0 ? X509RevocationFlag.EndCertificateOnly
                  : (flags & ChainPolicyFlags.RevocationCheckChainExcludeRoot) != 0 ? X509RevocationFlag.ExcludeRoot : X509RevocationFlag.EntireChain;
            }
            if (applicationPolicyOid != null) {
               policy.ApplicationPolicy.Add(new Oid(applicationPolicyOid));
            }
            if (extraCertificates != null) {
               policy.ExtraStore.AddRange(extraCertificates);
            }
            bool valid = chain.Build(certificate.InnerX509Certificate);
            long status = 0;
            foreach (X509ChainStatus element in chain.ChainStatus) {
               // The runtime's chain status flags have the values of CertificateVerificationStatus.
               status |= (long) (uint) element.Status;
            }
            return new ValidationResult(valid, (CertificateVerificationStatus) status);
         }
      }
   }

   /// <summary>
   /// The certificates of an imported PFX; disposing it releases them.
   /// </summary>
   internal sealed class PfxCertStore : IDisposable {
      private readonly X509Certificate2Collection certificates = new X509Certificate2Collection();

      public static PfxCertStore FromPFX(byte[] data, string password, PfxOptions options) {
         PfxCertStore store = new PfxCertStore();
         store.certificates.Import(data, password, X509Certificate.PfxOptionsToX509KeyStorageFlags(options));
         return store;
      }

      public X509Certificate[] GetCertificates(CertificateFindType findType) {
         List<X509Certificate> result = new List<X509Certificate>();
         foreach (X509Certificate2 certificate in certificates) {
            if (findType != CertificateFindType.HasPrivateKey || certificate.HasPrivateKey) {
               result.Add(X509Certificate.CreateNetworkCertificate(certificate, false));
            }
         }
         return result.ToArray();
      }

      public void Dispose() {
         foreach (X509Certificate2 certificate in certificates) {
            certificate.Reset();
         }
         certificates.Clear();
      }
   }

   /// <summary>
   /// Unmanaged memory for CryptoAPI calls, zeroed before it is freed.
   /// </summary>
   internal sealed class ProtectedMemoryBuffer : IDisposable {
      private IntPtr handle;
      private readonly int size;

      public ProtectedMemoryBuffer(int size) {
         this.size = size;
         handle = Marshal.AllocHGlobal(size);
      }

      public static ProtectedMemoryBuffer CreateFrom(byte[] data) {
         ProtectedMemoryBuffer buffer = new ProtectedMemoryBuffer(data.Length);
         Marshal.Copy(data, 0, buffer.handle, data.Length);
         return buffer;
      }

      public IntPtr GetHandle() {
         return handle;
      }

      /// <summary>Copies <paramref name="count"/> bytes from <paramref name="offset"/> out of the buffer.</summary>
      public void Decrypt(int offset, int count, byte[] destination, int destinationOffset) {
         Marshal.Copy(new IntPtr(handle.ToInt64() + offset), destination, destinationOffset, count);
      }

      public static IntPtr ReadIntPtr(IntPtr address, int offset) {
         return Marshal.ReadIntPtr(address, offset);
      }

      public void Dispose() {
         if (handle != IntPtr.Zero) {
            Marshal.Copy(new byte[size], 0, handle, size);
            Marshal.FreeHGlobal(handle);
            handle = IntPtr.Zero;
         }
      }
   }

   /// <summary>
   /// The CryptoAPI functions (crypt32, advapi32) the certificate class calls on Windows.
   /// </summary>
   internal static class CryptOuterInteropLayer {
      /// <summary>CryptoAPI is there only on Windows under the .NET Framework.</summary>
      public static readonly bool IsSupported = Environment.OSVersion.Platform == PlatformID.Win32NT && !ComponentPro.Util.TypeHelper.IsRunningOnMono;

      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      internal struct CRYPT_KEY_PROV_INFO {
         public string containerName;
         public string providerName;
         public int providerType;
         public uint flags;
         public int provParamCount;
         public IntPtr provParams;
         public int keySpec;
      }

      [DllImport("crypt32.dll", SetLastError = true)]
      public static extern int CryptAcquireCertificatePrivateKey(IntPtr certificate, uint flags, IntPtr reserved, out IntPtr provider, out int keySpec, out int callerFree);

      [DllImport("crypt32.dll", SetLastError = true)]
      public static extern int CertSetCertificateContextProperty(IntPtr certificate, int propertyId, int flags, ref CRYPT_KEY_PROV_INFO data);

      [DllImport("crypt32.dll", SetLastError = true)]
      public static extern int CertGetCertificateContextProperty(IntPtr certificate, int propertyId, IntPtr data, out int size);

      [DllImport("crypt32.dll", SetLastError = true)]
      public static extern int CryptFindCertificateKeyProvInfo(IntPtr certificate, uint flags, IntPtr reserved);

      [DllImport("advapi32.dll", SetLastError = true)]
      public static extern int CryptGetUserKey(IntPtr provider, int keySpec, out IntPtr key);

      [DllImport("advapi32.dll", SetLastError = true)]
      public static extern int CryptDecrypt(IntPtr key, IntPtr hash, int final, int flags, IntPtr data, ref int length);

      [DllImport("advapi32.dll", SetLastError = true)]
      public static extern int CryptDestroyKey(IntPtr key);

      [DllImport("advapi32.dll", SetLastError = true)]
      public static extern int CryptReleaseContext(IntPtr provider, int flags);

      [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
      public static extern int CryptAcquireContextW(out IntPtr provider, string container, string providerName, int providerType, uint flags);
   }
}
