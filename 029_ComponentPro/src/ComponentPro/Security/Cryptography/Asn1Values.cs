namespace ComponentPro.Security.Cryptography {
   using System;
   using System.Collections;
   using System.Security.Cryptography;

   // The universal ASN.1 values the certificate, request and CRL structures are built from, as
   // IAsn1Node nodes. The content octets are checked and converted by BouncyCastle's ASN.1 classes.

   /// <summary>
   /// ASN.1 INTEGER.
   /// </summary>
   internal sealed class DerInteger : IAsn1Node {
      private byte[] value;

      public DerInteger() {
      }

      public DerInteger(int value) {
         this.value = Org.BouncyCastle.Math.BigInteger.ValueOf(value).ToByteArray();
      }

      /// <summary>Creates the integer from its two's complement octets.</summary>
      public DerInteger(byte[] value) {
         if (value == null || value.Length == 0) {
            throw new ArgumentException("An integer needs at least one octet.", "value");
         }
         this.value = value;
      }

      /// <summary>Two's complement content octets.</summary>
      public byte[] Value {
         get { return value; }
      }

      /// <summary>The value as a 32-bit integer.</summary>
      public int ToInt32() {
         return new Org.BouncyCastle.Math.BigInteger(value).IntValueExact;
      }

      public static DerInteger Decode(byte[] encoded) {
         DerInteger result = new DerInteger();
         Asn1Decoder.Decode(result, encoded);
         return result;
      }

      /// <summary>Drops the sign octet of a positive integer.</summary>
      public static byte[] ToUnsignedBytes(byte[] value) {
         int start = 0;
         while (start < value.Length - 1 && value[start] == 0) {
            start++;
         }
         byte[] result = new byte[value.Length - start];
         Array.Copy(value, start, result, 0, result.Length);
         return result;
      }

      public static bool ArrayEquals(byte[] first, byte[] second) {
         if (first == null || second == null) {
            return first == second;
         }
         if (first.Length != second.Length) {
            return false;
         }
         for (int i = 0; i < first.Length; i++) {
            if (first[i] != second[i]) {
               return false;
            }
         }
         return true;
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(Asn1ElementTag.Integer, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         return null;
      }

      void IAsn1Node.SetContent(byte[] buffer, int offset, int count) {
         value = new byte[count];
         Array.Copy(buffer, offset, value, 0, count);
      }

      void IAsn1Node.EndElement() {
         // Rejects empty and non-minimal encodings.
         new Org.BouncyCastle.Asn1.DerInteger(value);
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
         writer.WritePrimitive(Asn1ElementTag.Integer, value);
      }
   }

   /// <summary>
   /// ASN.1 OCTET STRING.
   /// </summary>
   internal sealed class DerOctetString : IAsn1Node {
      private byte[] value;

      public DerOctetString() {
      }

      public DerOctetString(byte[] value) {
         if (value == null) {
            throw new ArgumentNullException("value");
         }
         this.value = value;
      }

      public byte[] Value {
         get { return value; }
      }

      public static DerOctetString Decode(byte[] encoded) {
         DerOctetString result = new DerOctetString();
         Asn1Decoder.Decode(result, encoded);
         return result;
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(Asn1ElementTag.OctetString, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         return null;
      }

      void IAsn1Node.SetContent(byte[] buffer, int offset, int count) {
         value = new byte[count];
         Array.Copy(buffer, offset, value, 0, count);
      }

      void IAsn1Node.EndElement() {
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
         writer.WritePrimitive(Asn1ElementTag.OctetString, value);
      }
   }

   /// <summary>
   /// ASN.1 BIT STRING of whole octets (the unused-bits count is written first).
   /// </summary>
   internal sealed class AsnBitString : IAsn1Node {
      private byte[] value;
      private int unusedBits;

      public AsnBitString() {
      }

      public AsnBitString(byte[] value, int unusedBits) {
         if (value == null) {
            throw new ArgumentNullException("value");
         }
         if (unusedBits < 0 || unusedBits > 7) {
            throw new ArgumentOutOfRangeException("unusedBits");
         }
         this.value = value;
         this.unusedBits = unusedBits;
      }

      /// <summary>The octets after the unused-bits count.</summary>
      public byte[] Value {
         get { return value; }
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(Asn1ElementTag.BitString, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         return null;
      }

      void IAsn1Node.SetContent(byte[] buffer, int offset, int count) {
         if (count == 0 || buffer[offset] > 7) {
            throw new CryptographicException("Invalid BIT STRING.");
         }
         unusedBits = buffer[offset];
         value = new byte[count - 1];
         Array.Copy(buffer, offset + 1, value, 0, value.Length);
      }

      void IAsn1Node.EndElement() {
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
         byte[] content = new byte[value.Length + 1];
         content[0] = (byte) unusedBits;
         Array.Copy(value, 0, content, 1, value.Length);
         writer.WritePrimitive(Asn1ElementTag.BitString, content);
      }
   }

   /// <summary>
   /// A SET OF or SEQUENCE OF elements. Complete puts a SET into DER order.
   /// </summary>
   internal abstract class CryptographicCollection : IAsn1Node, IEnumerable {
      private readonly ArrayList items = new ArrayList();
      private readonly Asn1ElementTag tag;

      protected CryptographicCollection(Asn1ElementTag tag) {
         this.tag = tag;
      }

      public int Count {
         get { return items.Count; }
      }

      protected ArrayList Items {
         get { return items; }
      }

      public object this[int index] {
         get { return items[index]; }
         set { items[index] = value; }
      }

      /// <summary>Adds an item.</summary>
      internal void AddItem(object item) {
         items.Add(item);
      }

      /// <summary>Removes an item.</summary>
      internal void RemoveItem(object item) {
         items.Remove(item);
      }

      /// <summary>Removes all items.</summary>
      internal void ClearItems() {
         items.Clear();
      }

      /// <summary>Removes the item at an index.</summary>
      internal void RemoveItemAt(int index) {
         items.RemoveAt(index);
      }

      /// <summary>
      /// Completes the collection: the members of a SET are sorted by their encodings, as DER
      /// requires.
      /// </summary>
      public void Complete() {
         if (tag != Asn1ElementTag.Set) {
            return;
         }
         object[] sorted = items.ToArray();
         byte[][] keys = new byte[sorted.Length][];
         for (int i = 0; i < sorted.Length; i++) {
            keys[i] = Asn1Writer.Encode((IAsn1Node) sorted[i]);
         }
         Array.Sort(keys, sorted, new EncodingComparer());
         items.Clear();
         items.AddRange(sorted);
      }

      public void CopyTo(Array array, int index) {
         items.CopyTo(array, index);
      }

      public IEnumerator GetEnumerator() {
         return items.GetEnumerator();
      }

      public void BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(this.tag, tag, constructed);
      }

      public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index) {
         return null;
      }

      public void SetContent(byte[] buffer, int offset, int count) {
      }

      public void EndElement() {
      }

      public void WriteTo(Asn1Writer writer) {
         writer.WriteConstructed(tag, items);
      }

      private sealed class EncodingComparer : IComparer {
         public int Compare(object x, object y) {
            byte[] first = (byte[]) x;
            byte[] second = (byte[]) y;
            int length = Math.Min(first.Length, second.Length);
            for (int i = 0; i < length; i++) {
               if (first[i] != second[i]) {
                  return first[i].CompareTo(second[i]);
               }
            }
            return first.Length.CompareTo(second.Length);
         }
      }
   }
}

namespace ComponentPro.Security.Cryptography.Pkcs {
   using System;
   using System.Security.Cryptography;
   using ComponentPro.Security.Certificates;

   /// <summary>
   /// AlgorithmIdentifier: the algorithm OID and the DER encoding of its parameters.
   /// </summary>
   internal sealed class AlgorithmIdentifier : IAsn1Node {
      private Asn1Oid algorithm;
      private Asn1RawElement parameters;

      public AlgorithmIdentifier() {
      }

      public AlgorithmIdentifier(ObjectIdentifier oid, byte[] parameters) {
         algorithm = new Asn1Oid(oid);
         this.parameters = parameters == null || parameters.Length == 0 ? null : new Asn1RawElement(parameters);
      }

      /// <summary>The identifier of a content-encryption cipher, with its IV as parameters.</summary>
      public AlgorithmIdentifier(CmsContentCipher cipher) : this(new ObjectIdentifier(cipher.Oid), cipher.GetParameters()) {
      }

      public ObjectIdentifier Oid {
         get { return algorithm.Value; }
      }

      /// <summary>A copy.</summary>
      public AlgorithmIdentifier Clone() {
         return new AlgorithmIdentifier(Oid, Parameters);
      }

      /// <summary>DER of the parameters; empty when the algorithm has none.</summary>
      public byte[] Parameters {
         get { return parameters == null ? new byte[0] : parameters.Encoded; }
      }

      internal static AlgorithmIdentifier FromStructure(Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier algorithm) {
         byte[] parameters = algorithm.Parameters == null ? new byte[0] : algorithm.Parameters.GetDerEncoded();
         return new AlgorithmIdentifier(new ObjectIdentifier(algorithm.Algorithm.Id), parameters);
      }

      private static readonly byte[] NullParameters = { 0x05, 0x00 };

      /// <summary>
      /// The hash algorithm of a digest or signature algorithm identifier.
      /// </summary>
      public HashAlgorithmType GetHashAlgorithm() {
         switch (Oid.Value) {
            case "1.2.840.113549.2.5":
            case "1.2.840.113549.1.1.4":
               return HashAlgorithmType.MD5;
            case "1.3.14.3.2.26":
            case "1.2.840.113549.1.1.5":
            case "1.2.840.10040.4.3":
               return HashAlgorithmType.SHA1;
            case "2.16.840.1.101.3.4.2.1":
            case "1.2.840.113549.1.1.11":
            case "2.16.840.1.101.3.4.3.2":
               return HashAlgorithmType.SHA256;
            case "2.16.840.1.101.3.4.2.2":
            case "1.2.840.113549.1.1.12":
               return HashAlgorithmType.SHA384;
            case "2.16.840.1.101.3.4.2.3":
            case "1.2.840.113549.1.1.13":
               return HashAlgorithmType.SHA512;
            default:
               return HashAlgorithmType.Unsupported;
         }
      }

      /// <summary>
      /// The digest algorithm identifier of a hash algorithm.
      /// </summary>
      public static AlgorithmIdentifier ForDigest(HashAlgorithmType hashAlgorithm) {
         switch (hashAlgorithm) {
            case HashAlgorithmType.MD5:
               return new AlgorithmIdentifier(new ObjectIdentifier("1.2.840.113549.2.5"), NullParameters);
            case HashAlgorithmType.SHA1:
               return new AlgorithmIdentifier(new ObjectIdentifier("1.3.14.3.2.26"), NullParameters);
            case HashAlgorithmType.SHA256:
               return new AlgorithmIdentifier(new ObjectIdentifier("2.16.840.1.101.3.4.2.1"), NullParameters);
            case HashAlgorithmType.SHA384:
               return new AlgorithmIdentifier(new ObjectIdentifier("2.16.840.1.101.3.4.2.2"), NullParameters);
            case HashAlgorithmType.SHA512:
               return new AlgorithmIdentifier(new ObjectIdentifier("2.16.840.1.101.3.4.2.3"), NullParameters);
            default:
               throw new CryptographicException("Unsupported hash algorithm.");
         }
      }

      /// <summary>
      /// The signature algorithm identifier of a hash and key algorithm.
      /// </summary>
      public static AlgorithmIdentifier ForSignature(HashAlgorithmType hashAlgorithm, KeyAlgorithm keyAlgorithm) {
         string oid = null;
         if (keyAlgorithm == KeyAlgorithm.RSA) {
            switch (hashAlgorithm) {
               case HashAlgorithmType.MD5: oid = "1.2.840.113549.1.1.4"; break;
               case HashAlgorithmType.SHA1: oid = "1.2.840.113549.1.1.5"; break;
               case HashAlgorithmType.SHA256: oid = "1.2.840.113549.1.1.11"; break;
               case HashAlgorithmType.SHA384: oid = "1.2.840.113549.1.1.12"; break;
               case HashAlgorithmType.SHA512: oid = "1.2.840.113549.1.1.13"; break;
            }
            if (oid != null) {
               return new AlgorithmIdentifier(new ObjectIdentifier(oid), NullParameters);
            }
         }
         else if (keyAlgorithm == KeyAlgorithm.DSA) {
            switch (hashAlgorithm) {
               case HashAlgorithmType.SHA1: oid = "1.2.840.10040.4.3"; break;
               case HashAlgorithmType.SHA256: oid = "2.16.840.1.101.3.4.3.2"; break;
            }
            if (oid != null) {
               return new AlgorithmIdentifier(new ObjectIdentifier(oid), null);
            }
         }
         throw new CryptographicException(string.Format("Unsupported signature algorithm: {0} with {1}.", hashAlgorithm, keyAlgorithm));
      }

      /// <summary>
      /// The digest algorithm identifier of this signature algorithm.
      /// </summary>
      public AlgorithmIdentifier GetDigestAlgorithm() {
         return ForDigest(GetHashAlgorithm());
      }

      /// <summary>
      /// The key algorithm of a signature algorithm identifier.
      /// </summary>
      public KeyAlgorithm GetKeyAlgorithm() {
         string oid = Oid.Value;
         if (oid.StartsWith("1.2.840.113549.1.1.", StringComparison.Ordinal)) {
            return KeyAlgorithm.RSA;
         }
         if (oid == "1.2.840.10040.4.3" || oid == "2.16.840.1.101.3.4.3.2") {
            return KeyAlgorithm.DSA;
         }
         return KeyAlgorithm.Unsupported;
      }

      /// <summary>
      /// A hash object of this algorithm, or null when it is not supported.
      /// </summary>
      public HashAlgorithm CreateHashAlgorithm() {
         switch (GetHashAlgorithm()) {
            case HashAlgorithmType.MD5: return MD5.Create();
            case HashAlgorithmType.SHA1: return SHA1.Create();
            case HashAlgorithmType.SHA256: return SHA256.Create();
            case HashAlgorithmType.SHA384: return SHA384.Create();
            case HashAlgorithmType.SHA512: return SHA512.Create();
            default: return null;
         }
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index) {
         Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index) {
         switch (index) {
            case 0:
               algorithm = new Asn1Oid();
               return algorithm;
            case 1:
               parameters = new Asn1RawElement();
               return parameters;
            default:
               return null;
         }
      }

      void IAsn1Node.SetContent(byte[] buffer, int offset, int count) {
      }

      void IAsn1Node.EndElement() {
         if (algorithm == null) {
            throw new CryptographicException("Algorithm identifier without an algorithm.");
         }
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
         writer.WriteSequence(new IAsn1Node[] { algorithm, parameters });
      }
   }
}

namespace ComponentPro.Security.Cryptography.Pkcs {
   /// <summary>
   /// Base of the PKCS structures that stand alone (messages, CRLs).
   /// </summary>
   internal abstract class PkcsCore {
      /// <summary>Copies a stream into another.</summary>
      internal static void CopyStream(System.IO.Stream input, System.IO.Stream output) {
         input.CopyTo(output);
      }
   }

   /// <summary>
   /// CRLReason (RFC 5280 5.3.1).
   /// </summary>
   internal enum CertificateRevocationReason {
      Unspecified = 0,
      KeyCompromise = 1,
      CACompromise = 2,
      AffiliationChanged = 3,
      Superseded = 4,
      CessationOfOperation = 5,
      CertificateHold = 6,
      RemoveFromCrl = 8,
      PrivilegeWithdrawn = 9,
      AACompromise = 10,
   }
}
