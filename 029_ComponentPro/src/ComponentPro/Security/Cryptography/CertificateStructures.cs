namespace ComponentPro.Security.Cryptography {
   using System;
   using System.Collections.Generic;
   using System.Security.Cryptography;
   using Org.BouncyCastle.Asn1;
   using Org.BouncyCastle.Asn1.X509;
   using AlgorithmIdentifier = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier;

   // The certificate structures read by X509Certificate. Each one collects the raw encoding of its
   // element (Asn1RawElement) and parses it with BouncyCastle's ASN.1 classes when the element ends.

   /// <summary>
   /// The AuthorityKeyIdentifier extension (2.5.29.35).
   /// </summary>
   internal sealed class AuthorityKeyIdentifier : Asn1RawElement {
      internal AuthorityKeyIdentifier() {
      }

      /// <summary>An extension value naming the issuer's key identifier.</summary>
      public AuthorityKeyIdentifier(byte[] keyIdentifier)
         : base(new Org.BouncyCastle.Asn1.X509.AuthorityKeyIdentifier(keyIdentifier).GetDerEncoded()) {
         KeyIdentifier = keyIdentifier;
      }

      public byte[] KeyIdentifier { get; private set; }

      public override void EndElement() {
         base.EndElement();
         KeyIdentifier = Org.BouncyCastle.Asn1.X509.AuthorityKeyIdentifier.GetInstance(Asn1Object.FromByteArray(Encoded)).GetKeyIdentifier();
      }
   }

   /// <summary>
   /// The CRLDistributionPoints extension (2.5.29.31): the URIs of the full names of its points.
   /// </summary>
   internal sealed class CrlDistributionPoints : Asn1RawElement {
      private readonly List<string> uris = new List<string>();

      /// <summary>Reads the distribution point names from the collected encoding.</summary>
      public void Initialize() {
         uris.Clear();
         foreach (DistributionPoint point in CrlDistPoint.GetInstance(Asn1Object.FromByteArray(Encoded)).GetDistributionPoints()) {
            DistributionPointName name = point.DistributionPointName;
            if (name == null || name.Type != DistributionPointName.FullName) {
               continue;
            }
            foreach (GeneralName generalName in GeneralNames.GetInstance(name.Name).GetNames()) {
               if (generalName.TagNo == GeneralName.UniformResourceIdentifier) {
                  uris.Add(DerIA5String.GetInstance(generalName.Name).GetString());
               }
            }
         }
      }

      public int Count {
         get { return uris.Count; }
      }

      public string this[int index] {
         get { return uris[index]; }
      }
   }

   /// <summary>
   /// Dss-Parms of a DSA public key: P, Q and G.
   /// </summary>
   internal sealed class DssParameters : Asn1RawElement {
      private DsaParameter parameters;

      public override void EndElement() {
         base.EndElement();
         parameters = DsaParameter.GetInstance(Asn1Object.FromByteArray(Encoded));
      }

      public DSAParameters GetParameters() {
         DSAParameters result = new DSAParameters();
         result.P = parameters.P.ToByteArrayUnsigned();
         result.Q = parameters.Q.ToByteArrayUnsigned();
         result.G = parameters.G.ToByteArrayUnsigned();
         return result;
      }
   }

   /// <summary>
   /// The KeyUsage extension (2.5.29.15): the octets of its BIT STRING.
   /// </summary>
   internal sealed class KeyUsage : Asn1RawElement {
      public byte[] Value { get; private set; }

      public override void EndElement() {
         base.EndElement();
         Value = DerBitString.GetInstance(Asn1Object.FromByteArray(Encoded)).GetBytes();
      }
   }

   /// <summary>
   /// RSAPublicKey: modulus and public exponent.
   /// </summary>
   internal sealed class RsaKey : Asn1RawElement {
      private RsaPublicKeyStructure key;

      public override void EndElement() {
         base.EndElement();
         key = RsaPublicKeyStructure.GetInstance(Asn1Object.FromByteArray(Encoded));
      }

      public RSAParameters GetKey() {
         RSAParameters result = new RSAParameters();
         result.Modulus = key.Modulus.ToByteArrayUnsigned();
         result.Exponent = key.PublicExponent.ToByteArrayUnsigned();
         return result;
      }
   }

   /// <summary>
   /// The kinds of GeneralName read from an alternative name; the values are the GeneralName tags.
   /// </summary>
   internal enum AlternativeNameType {
      Email = 1,
      Dns = 2,
   }

   /// <summary>
   /// The SubjectAltName extension (2.5.29.17).
   /// </summary>
   internal sealed class AlternativeName : Asn1RawElement {
      private GeneralName[] names;

      public override void EndElement() {
         base.EndElement();
         names = GeneralNames.GetInstance(Asn1Object.FromByteArray(Encoded)).GetNames();
      }

      public string[] GetNames(AlternativeNameType type) {
         List<string> result = new List<string>();
         foreach (GeneralName name in names) {
            if (name.TagNo == (int) type) {
               result.Add(DerIA5String.GetInstance(name.Name).GetString());
            }
         }
         return result.ToArray();
      }
   }

   /// <summary>
   /// The ExtKeyUsage extension (2.5.29.37): a list of purpose OIDs.
   /// </summary>
   internal sealed class EnhancedKeyUsage : Asn1RawElement {
      private readonly List<Oid> usages = new List<Oid>();

      public override void EndElement() {
         base.EndElement();
         foreach (Asn1Encodable usage in Asn1Sequence.GetInstance(Asn1Object.FromByteArray(Encoded))) {
            usages.Add(new Oid(DerObjectIdentifier.GetInstance(usage).Id));
         }
      }

      public int Count {
         get { return usages.Count; }
      }

      public Oid this[int index] {
         get { return usages[index]; }
      }
   }

   /// <summary>
   /// The parsed structure of a certificate.
   /// </summary>
   internal sealed class X509CertificateStructure {
      private readonly Org.BouncyCastle.Asn1.X509.X509CertificateStructure certificate;

      public X509CertificateStructure(byte[] encoded) {
         certificate = Org.BouncyCastle.Asn1.X509.X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(encoded));
      }

      public AlgorithmIdentifier PublicKeyAlgorithm {
         get { return AlgorithmIdentifier.FromStructure(certificate.SubjectPublicKeyInfo.Algorithm); }
      }

      public AlgorithmIdentifier SignatureAlgorithm {
         get { return AlgorithmIdentifier.FromStructure(certificate.SignatureAlgorithm); }
      }

      public byte[] SignatureValue {
         get { return certificate.Signature.GetBytes(); }
      }

      /// <summary>
      /// The SHA-1 hash of the subject public key bits (RFC 5280 4.2.1.2, method 1).
      /// </summary>
      public byte[] ComputeKeyIdentifier() {
         using (SHA1 sha1 = SHA1.Create()) {
            return sha1.ComputeHash(certificate.SubjectPublicKeyInfo.PublicKey.GetBytes());
         }
      }
   }
}
