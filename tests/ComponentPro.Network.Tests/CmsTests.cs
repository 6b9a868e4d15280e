using System;
using System.IO;
using System.Text;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using Xunit;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// SignedMessage and EnvelopedMessage, cross-checked with `openssl cms`.
    /// </summary>
    [Collection(RootStore.Name)]
    public class CmsTests : IDisposable
    {
        private readonly CertificateFiles files = new CertificateFiles();

        public void Dispose()
        {
            files.Dispose();
        }

        private X509Certificate LoadWithKey()
        {
            return X509Certificate.FromPFX(files["server.pfx"], CertificateFiles.Password);
        }

        [Fact]
        public void SignedMessageIsVerifiedByOpenSslAndVerifiesOpenSslSignatures()
        {
            SignedMessage message = new SignedMessage(new CmsContent(Encoding.ASCII.GetBytes("signed text")));
            message.Signers.Add(new CmsSigner(LoadWithKey()));
            message.Sign();
            File.WriteAllBytes(files["signed.der"], message.Encode());
            files.OpenSsl("cms -verify -inform DER -in signed.der -CAfile ca.pem -purpose any -out verified.txt");
            Assert.Equal("signed text", File.ReadAllText(files["verified.txt"]));

            File.WriteAllText(files["data.txt"], "from openssl");
            files.OpenSsl("cms -sign -binary -in data.txt -signer server.pem -inkey server.plain.key -outform DER -nodetach -out openssl.der");
            SignedMessage read = new SignedMessage();
            read.Decode(File.ReadAllBytes(files["openssl.der"]));
            Assert.Equal("from openssl", Encoding.ASCII.GetString(read.Content.Bytes));
            Assert.True(read.Verify(true, ChainPolicyFlags.None).IsValid);
            SignatureValidationResult chained = read.Verify(false, ChainPolicyFlags.None);
            Assert.Equal(SignatureValidationStatus.CertificateNotValid, chained.Status);
        }

        [Fact]
        public void AlteredContentFailsVerification()
        {
            File.WriteAllText(files["data.txt"], "from openssl");
            files.OpenSsl("cms -sign -binary -in data.txt -signer server.pem -inkey server.plain.key -outform DER -nodetach -out openssl.der");
            byte[] encoded = File.ReadAllBytes(files["openssl.der"]);
            int at = IndexOf(encoded, Encoding.ASCII.GetBytes("from openssl"));
            encoded[at] = (byte)'F';
            SignedMessage read = new SignedMessage();
            read.Decode(encoded);
            Assert.Equal(SignatureValidationStatus.InvalidSignature, read.Verify(true, ChainPolicyFlags.None).Status);
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j])
                    j++;
                if (j == part.Length)
                    return i;
            }
            throw new InvalidOperationException("not found");
        }

        [Fact]
        public void EnvelopedMessageIsDecryptedByOpenSsl()
        {
            EnvelopedMessage message = new EnvelopedMessage(new CmsContent(Encoding.ASCII.GetBytes("secret text")),
                new ObjectIdentifier("2.16.840.1.101.3.4.1.42"));
            message.Recipients.Add(new CmsKeyTransRecipient(X509Certificate.FromCER(files["server.pem"])));
            message.Encrypt();
            File.WriteAllBytes(files["enveloped.der"], message.GetEncoded());
            files.OpenSsl("cms -decrypt -inform DER -in enveloped.der -recip server.pem -inkey server.plain.key -out decrypted.txt");
            Assert.Equal("secret text", File.ReadAllText(files["decrypted.txt"]));
        }
        [Theory]
        [InlineData("")]
        [InlineData("-keyid ")]
        public void OpenSslEnvelopeIsDecryptedWithTheRecipientKey(string recipientNaming)
        {
            File.WriteAllText(files["data.txt"], "for the recipient");
            files.OpenSsl("cms -encrypt " + recipientNaming + "-binary -aes256 -in data.txt -outform DER -out openssl.der server.pem");
            EnvelopedMessage message = new EnvelopedMessage();
            message.Decode(File.ReadAllBytes(files["openssl.der"]));
            Assert.True(message.IsEncrypted);
            Assert.False(message.CanDecryptKey());

            CmsCertificateSet certificates = new CmsCertificateSet();
            certificates.Add(LoadWithKey());
            using (CmsCertificateLookup store = new CmsCertificateLookup(certificates))
            {
                message.Recipients[0].ResolveCertificate(store, message.RecipientMatching);
            }
            Assert.True(message.CanDecryptKey());
            message.Decrypt();
            Assert.False(message.IsEncrypted);
            Assert.Equal("for the recipient", Encoding.ASCII.GetString(message.Content.Bytes));
        }
    }
}
