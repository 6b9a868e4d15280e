using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using Xunit;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// 028's PKCS#10 CertificationRequest: made and signed here and checked by openssl, and read
    /// from requests openssl made.
    /// </summary>
    public class CertificationRequestTests : IClassFixture<CertificateFiles>
    {
        private readonly CertificateFiles files;

        public CertificationRequestTests(CertificateFiles files)
        {
            this.files = files;
        }

        private RSADSAPrivateKey ReadKey()
        {
            RSADSAPrivateKey key = new RSADSAPrivateKey();
            using (Stream stream = File.OpenRead(files["server.key"]))
            {
                key.Read(stream, CertificateFiles.Password);
            }
            return key;
        }

        [Fact]
        public void MakesASignedRequestThatOpenSslVerifiesAndReadsItBack()
        {
            RSADSAPrivateKey key = ReadKey();
            RSADSAKeyPair pair = new RSADSAKeyPair();
            pair.SetKey(key);
            CertificationRequest request = new CertificationRequest(new DistinguishedName("CN=made.test, O=Tests"), pair.GetPublicKeyInfo());
            request.Sign(key, HashAlgorithmType.SHA256);
            byte[] encoded = request.GetEncoded();
            Assert.Equal(0, Org.BouncyCastle.Asn1.Pkcs.CertificationRequest.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(encoded)).GetCertificationRequestInfo().Version.IntValueExact);

            File.WriteAllBytes(files["made.der"], encoded);
            files.OpenSsl("req -inform DER -in made.der -verify -noout");

            CertificationRequest read = new CertificationRequest(encoded);
            Assert.True(read.Verify(new DistinguishedName("CN=made.test, O=Tests")));
            Assert.Equal("made.test", read.Subject.GetCommonName());
            Assert.Equal(HashAlgorithmType.SHA256, read.HashAlgorithm);
            Assert.Throws<System.InvalidOperationException>(() => request.Sign(key, HashAlgorithmType.SHA256));
        }

        [Theory]
        [InlineData("pkcs8 -topk8 -nocrypt -in server.plain.key -outform DER -out plain.key")]
        [InlineData("rsa -in server.plain.key -traditional -outform DER -out plain.key")]
        [InlineData("genpkey -paramfile dsa.pem -out plain.key")]
        public void MakesARequestFromAnUnencryptedKeyGivenAnEmptyPassword(string makeKey)
        {
            files.OpenSsl("genpkey -genparam -algorithm DSA -pkeyopt dsa_paramgen_bits:2048 -out dsa.pem");
            files.OpenSsl(makeKey);
            RSADSAPrivateKey key = new RSADSAPrivateKey();
            using (Stream stream = File.OpenRead(files["plain.key"]))
            {
                key.Read(stream, "");
            }
            RSADSAKeyPair pair = new RSADSAKeyPair();
            pair.SetKey(key);
            CertificationRequest request = new CertificationRequest(new DistinguishedName("CN=plain.test"), pair.GetPublicKeyInfo());
            request.Sign(key, HashAlgorithmType.SHA256);
            File.WriteAllBytes(files["plain.der"], request.GetEncoded());
            files.OpenSsl("req -inform DER -in plain.der -verify -noout");
        }

        [Fact]
        public void ReadsAPemRequestWithAlternativeNamesAndRejectsAChangedOne()
        {
            byte[] pem = File.ReadAllBytes(files["san.csr"]);
            CertificationRequest request = new CertificationRequest(pem);
            Assert.True(request.Verify());
            Assert.Equal("san.test", request.Subject.GetCommonName());
            Assert.Equal(new[] { "a.san.test", "b.san.test" }, request.GetSubjectAlternativeNames());
            Assert.False(request.Verify(new DistinguishedName("CN=other.test")));

            byte[] encoded = request.GetEncoded();
            int at = System.Text.Encoding.ASCII.GetString(encoded).IndexOf("san.test");
            encoded[at] = (byte)'x';
            Assert.False(new CertificationRequest(encoded).Verify());
        }

        [Fact]
        public void RejectsTextThatIsNoRequest()
        {
            Assert.Throws<CryptographicException>(() => new CertificationRequest(System.Text.Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nAAAA\n-----END CERTIFICATE-----")));
        }
    }
}
