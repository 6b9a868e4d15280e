using System;
using System.IO;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;
using Xunit;
using Certificate = ComponentPro.Security.Certificates.X509Certificate;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// 028's CertificateRevocationList: made and signed with the CA's key and checked by openssl,
    /// and read from a CRL that openssl's CA made.
    /// </summary>
    public class CertificateRevocationListTests : IClassFixture<CertificateFiles>
    {
        private readonly CertificateFiles files;

        public CertificateRevocationListTests(CertificateFiles files)
        {
            this.files = files;
        }

        [Fact]
        public void MakesACrlSignedByTheCaThatOpenSslVerifies()
        {
            using (Certificate ca = Certificate.FromCER(files["ca.pem"], files["ca.key"], null))
            using (Certificate server = Certificate.FromCER(files["server.pem"]))
            {
                DateTime thisUpdate = DateTime.UtcNow;
                CertificateRevocationList crl = new CertificateRevocationList(new Signer(HashAlgorithmType.SHA256, ca), ca,
                    thisUpdate, thisUpdate.AddDays(7),
                    new object[] { new RevokedCertificate(4242, thisUpdate, CertificateRevocationReason.KeyCompromise), server });
                File.WriteAllBytes(files["made.crl"], crl.GetEncoded());

                string text = files.OpenSsl("crl -inform DER -in made.crl -CAfile ca.pem -noout -text");
                Assert.Contains("verify OK", text);
                Assert.Contains("Serial Number: 1092", text);
                Assert.Contains("Key Compromise", text);
                // openssl prints the serial's value: without the 00 that keeps a serial whose first bit is set positive.
                byte[] serial = server.GetSerialNumber();
                int sign = serial.Length > 1 && serial[0] == 0 ? 1 : 0;
                Assert.Contains("Serial Number: " + BitConverter.ToString(serial, sign).Replace("-", ""), text);

                CertificateRevocationList read = new CertificateRevocationList(crl.GetEncoded());
                Assert.Equal(2, read.RevokedCertificates.Count);
                Assert.Equal(new byte[] { 0x10, 0x92 }, read.RevokedCertificates[0].GetSerialNumber());
            }
        }

        [Fact]
        public void ExampleReadsSerialsAsUnsignedHexadecimal()
        {
            string[] args = { "crl", files["ca.pem"], files["ca.key"], files["example.crl"], "80", "123" };
            Assert.Equal(0, System.Reflection.Assembly.Load("NetworkExample").EntryPoint.Invoke(null, new object[] { args }));
            string text = files.OpenSsl("crl -inform DER -in example.crl -noout -text");
            Assert.Contains("Serial Number: 80\n", text);
            Assert.Contains("Serial Number: 0123\n", text);
        }

        [Fact]
        public void ReadsACrlMadeByOpenSslAndChecksItsSignature()
        {
            File.WriteAllText(files["ca.cnf"], "[ca]\ndefault_ca=CA_default\n[CA_default]\ndatabase=index.txt\ncrlnumber=crlnumber\ndefault_md=sha256\ndefault_crl_days=30\n");
            File.WriteAllText(files["index.txt"], "");
            File.WriteAllText(files["crlnumber"], "05\n");
            files.OpenSsl("ca -config ca.cnf -keyfile ca.key -cert ca.pem -revoke server.pem -crl_reason keyCompromise");
            files.OpenSsl("ca -config ca.cnf -keyfile ca.key -cert ca.pem -gencrl -out ca.crl");
            files.OpenSsl("crl -in ca.crl -outform DER -out ca.crl.der");

            byte[] encoded = File.ReadAllBytes(files["ca.crl.der"]);
            CertificateRevocationList crl = new CertificateRevocationList(encoded);
            using (Certificate ca = Certificate.FromCER(files["ca.pem"]))
            using (Certificate server = Certificate.FromCER(files["server.pem"]))
            {
                Assert.Equal("Test-CA", crl.Issuer.GetCommonName());
                Assert.Equal(5, crl.CrlNumber);
                Assert.Equal(1, crl.RevokedCertificates.Count);
                Assert.Equal(server.GetSerialNumber(), crl.RevokedCertificates[0].GetSerialNumber());
                Assert.True(crl.NextUpdate > crl.ThisUpdate);
                Assert.Equal(HashAlgorithmType.SHA256, crl.HashAlgorithm);
                Assert.True(ca.VerifySignature(crl.ComputeTbsHash(), crl.HashAlgorithm, crl.GetSignature()));
                Assert.False(server.VerifySignature(crl.ComputeTbsHash(), crl.HashAlgorithm, crl.GetSignature()));
                Assert.Equal(encoded, crl.GetEncoded());
            }

            // A changed signature no longer verifies.
            encoded[encoded.Length - 1] ^= 0x01;
            CertificateRevocationList changed = new CertificateRevocationList(encoded);
            using (Certificate ca = Certificate.FromCER(files["ca.pem"]))
            {
                Assert.False(ca.VerifySignature(changed.ComputeTbsHash(), changed.HashAlgorithm, changed.GetSignature()));
            }
        }
    }
}
