namespace ComponentPro.Security.Cryptography {
   using System;
   using System.IO;
   using System.Security.Cryptography;
   using Org.BouncyCastle.Crypto;
   using Org.BouncyCastle.Crypto.Parameters;
   using Org.BouncyCastle.OpenSsl;
   using Org.BouncyCastle.Pkcs;
   using Org.BouncyCastle.Security;

   /// <summary>
   /// The file formats of a private key.
   /// </summary>
   internal enum PrivateKeyFormat {
      /// <summary>PKCS#8 PrivateKeyInfo (EncryptedPrivateKeyInfo with a password) in DER.</summary>
      Pkcs8,
      /// <summary>PKCS#8 in PEM ("PRIVATE KEY" or "ENCRYPTED PRIVATE KEY").</summary>
      Base64Pkcs8,
   }

   /// <summary>
   /// An RSA or DSA private key read from or written to a key file (PKCS#1, PKCS#8, PEM or DER).
   /// </summary>
   internal sealed class RSADSAPrivateKey {
      internal const string RsaOid = "1.2.840.113549.1.1.1";
      internal const string DsaOid = "1.2.840.10040.4.1";

      private AsymmetricKeyParameter key;

      public RSADSAPrivateKey() {
      }

      public RSADSAPrivateKey(RSAParameters parameters) {
         key = DotNetUtilities.GetRsaKeyPair(parameters).Private;
      }

      public RSADSAPrivateKey(DSAParameters parameters) {
         DsaParameters domain = new DsaParameters(Unsigned(parameters.P), Unsigned(parameters.Q), Unsigned(parameters.G));
         key = new DsaPrivateKeyParameters(Unsigned(parameters.X), domain);
      }

      public ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier AlgorithmParameters {
         get {
            CheckKey();
            return new ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier(new ObjectIdentifier(key is DsaPrivateKeyParameters ? DsaOid : RsaOid), new byte[0]);
         }
      }

      /// <summary>
      /// Reads a key file; <paramref name="password"/> decrypts an encrypted one.
      /// </summary>
      public void Read(Stream stream, string password) {
         if (stream == null) {
            throw new ArgumentNullException("stream");
         }
         MemoryStream buffer = new MemoryStream();
         stream.CopyTo(buffer);
         byte[] data = buffer.ToArray();
         AsymmetricKeyParameter result;
         try {
            if (data.Length > 0 && data[0] == 0x30) {
               Org.BouncyCastle.Asn1.Asn1Sequence sequence = Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(data);
               if (sequence[0] is Org.BouncyCastle.Asn1.Asn1Sequence) // PKCS#8 EncryptedPrivateKeyInfo
                  result = PrivateKeyFactory.DecryptKey(new Password(password).GetPassword(), data);
               else if (sequence.Count == 9) // PKCS#1 RSAPrivateKey
                  result = new RsaPrivateCrtKeyParameters(Org.BouncyCastle.Asn1.Pkcs.RsaPrivateKeyStructure.GetInstance(sequence));
               else
                  result = PrivateKeyFactory.CreateKey(data);
            }
            else {
               PemReader reader = new PemReader(new StringReader(System.Text.Encoding.ASCII.GetString(data)), new Password(password));
               object read = reader.ReadObject();
               AsymmetricCipherKeyPair pair = read as AsymmetricCipherKeyPair;
               result = pair != null ? pair.Private : read as AsymmetricKeyParameter;
            }
         }
         catch (Exception e) when (!(e is CryptographicException)) {
            throw new CryptographicException("Unable to read the private key: " + e.Message, e);
         }
         if (result == null || !result.IsPrivate || !(result is RsaPrivateCrtKeyParameters || result is DsaPrivateKeyParameters)) {
            throw new CryptographicException("The file holds no RSA or DSA private key.");
         }
         key = result;
      }

      /// <summary>
      /// Writes the key as PKCS#8, encrypted when <paramref name="password"/> is given.
      /// </summary>
      public void Save(Stream stream, string password, PrivateKeyFormat format) {
         CheckKey();
         Org.BouncyCastle.Utilities.IO.Pem.PemObject pem;
         if (password == null) {
            pem = new Pkcs8Generator(key).Generate();
         }
         else {
            Pkcs8Generator generator = new Pkcs8Generator(key, Pkcs8Generator.PbeSha1_3DES);
            generator.Password = password.ToCharArray();
            pem = generator.Generate();
         }
         byte[] data = pem.Content;
         if (format == PrivateKeyFormat.Base64Pkcs8) {
            StringWriter text = new StringWriter();
            new PemWriter(text).WriteObject(pem);
            data = System.Text.Encoding.ASCII.GetBytes(text.ToString());
         }
         stream.Write(data, 0, data.Length);
      }

      public RSAParameters GetRSAParameters() {
         CheckKey();
         RsaPrivateCrtKeyParameters rsa = key as RsaPrivateCrtKeyParameters;
         if (rsa == null) {
            throw new CryptographicException("The key is not an RSA key.");
         }
         return DotNetUtilities.ToRSAParameters(rsa);
      }

      public DSAParameters GetDSAParameters() {
         CheckKey();
         DsaPrivateKeyParameters dsa = key as DsaPrivateKeyParameters;
         if (dsa == null) {
            throw new CryptographicException("The key is not a DSA key.");
         }
         DsaParameters domain = dsa.Parameters;
         int length = domain.P.BitLength / 8 + (domain.P.BitLength % 8 == 0 ? 0 : 1);
         int qLength = domain.Q.BitLength / 8 + (domain.Q.BitLength % 8 == 0 ? 0 : 1);
         DSAParameters result = new DSAParameters();
         result.P = Fixed(domain.P, length);
         result.Q = Fixed(domain.Q, qLength);
         result.G = Fixed(domain.G, length);
         result.Y = Fixed(domain.G.ModPow(dsa.X, domain.P), length);
         result.X = Fixed(dsa.X, qLength);
         return result;
      }

      /// <summary>
      /// Writes data as base-64 lines of 64 characters.
      /// </summary>
      public static void WriteBase64Lines(TextWriter output, byte[] data) {
         string text = Convert.ToBase64String(data);
         for (int i = 0; i < text.Length; i += 64) {
            output.WriteLine(text.Substring(i, Math.Min(64, text.Length - i)));
         }
      }

      private void CheckKey() {
         if (key == null) {
            throw new InvalidOperationException("No private key has been read.");
         }
      }

      private static Org.BouncyCastle.Math.BigInteger Unsigned(byte[] value) {
         return new Org.BouncyCastle.Math.BigInteger(1, value);
      }

      private static byte[] Fixed(Org.BouncyCastle.Math.BigInteger value, int length) {
         byte[] bytes = value.ToByteArrayUnsigned();
         if (bytes.Length >= length) {
            return bytes;
         }
         byte[] result = new byte[length];
         Array.Copy(bytes, 0, result, length - bytes.Length, bytes.Length);
         return result;
      }

      private sealed class Password : IPasswordFinder {
         private readonly string password;

         public Password(string password) {
            this.password = password;
         }

         public char[] GetPassword() {
            if (password == null) {
               throw new CryptographicException("The private key is encrypted and no password was given.");
            }
            return password.ToCharArray();
         }
      }
   }
}
