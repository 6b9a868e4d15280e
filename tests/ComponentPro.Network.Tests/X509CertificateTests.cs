/*
 * Checks the certificate wrapper against one server certificate, issued by a self-signed test CA
 * and loaded as PEM, DER and PFX, and against that CA itself. Each test takes the file paths it
 * needs from a shared CertificateFiles fixture, which xUnit builds once for the class and passes
 * to the constructor. The chain test briefly adds the CA to the current user's root store. For
 * that reason the class sits in the RootStore collection, and xUnit never runs members of one
 * collection in parallel.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Certificates;
using Xunit;
using Certificate = ComponentPro.Security.Certificates.X509Certificate;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// 029's X509Certificate over certificates made by openssl.
    /// </summary>
    [Collection(RootStore.Name)]
    public class X509CertificateTests : IClassFixture<CertificateFiles>
    {
        private readonly CertificateFiles files;

        public X509CertificateTests(CertificateFiles files)
        {
            this.files = files;
        }

        [Fact]
        public void LoadsPemDerAndPfxAndReadsNamesAndUsages()
        {
            // The same certificate in three encodings: equal thumbprints show that each loader
            // reaches the same certificate, and only the PFX one brings a private key.
            using (Certificate pem = Certificate.FromCER(files["server.pem"]))
            using (Certificate der = new Certificate(File.ReadAllBytes(files["server.der"])))
            using (Certificate pfx = Certificate.FromPFX(files["server.pfx"], CertificateFiles.Password))
            {
                Assert.Equal(pem.Thumbprint, der.Thumbprint);
                Assert.Equal(pem.Thumbprint, pfx.Thumbprint);
                Assert.True(pfx.HasPrivateKey());
                Assert.Equal(KeyAlgorithm.RSA, pem.KeyAlgorithm);
                Assert.Equal("server.test", pem.GetCommonName());
                Assert.Equal("Test-CA", pem.GetIssuerName().GetCommonName());
                // The names come from the certificate in their stored order; compare the CA below,
                // which has no such names and reports its common name instead.
                Assert.Equal(new[] { "server.test", "www.server.test" }, pem.GetDnsNames());
                Assert.Equal(new[] { "admin@server.test" }, pem.GetEmailAddresses());
                Assert.Equal(KeyUsageFlags.DigitalSignature | KeyUsageFlags.KeyEncipherment, pem.GetKeyUsage());
                Assert.Equal(new[] { "1.3.6.1.5.5.7.3.1", "1.3.6.1.5.5.7.3.2" }, pem.GetEnhancedKeyUsage());
                Assert.Equal(HashAlgorithmType.SHA256, pem.GetSignatureHashAlgorithm());
                Assert.Equal(2048, pem.GetSignatureKeyLength());
                Assert.NotNull(pem.GetAuthorityKeyIdentifier());
                // Issued by Test-CA rather than by itself, so subject and issuer differ.
                Assert.False(pem.IsSelfSigned);
            }
        }

        [Fact]
        public void WithoutAnExtensionTheCaReportsItsOwnNameAndAllUsagesAreAllowedWhereNoneIsListed()
        {
            using (Certificate ca = Certificate.FromCER(files["ca.pem"]))
            {
                Assert.True(ca.IsSelfSigned);
                Assert.Equal(new[] { "Test-CA" }, ca.GetDnsNames());
                // A missing extension gives an empty array here but null for enhanced key usage
                // below; callers must tell the two apart, because null means every usage is
                // allowed.
                Assert.Equal(new string[0], ca.GetEmailAddresses());
                Assert.Equal(KeyUsageFlags.KeyCertSign | KeyUsageFlags.CrlSign, ca.GetKeyUsage());
                Assert.Null(ca.GetEnhancedKeyUsage());
            }
        }

        [Fact]
        public void RejectsTextWithoutCertificateMarkers()
        {
            // Plain ASCII with neither PEM markers nor valid DER is refused with the library's own
            // CertificateException.
            Assert.Throws<CertificateException>(() => new Certificate(System.Text.Encoding.ASCII.GetBytes("not a certificate")));
        }

        [Fact]
        public void SignsWithTheKeyAndVerifiesWithTheCertificate()
        {
            byte[] hash = SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes("data to sign"));
            // The signer pairs the certificate with its password-protected key file, while the
            // verifier holds only the public key.
            using (Certificate signer = Certificate.FromCER(files["server.pem"], files["server.key"], CertificateFiles.Password))
            using (Certificate verifier = Certificate.FromCER(files["server.pem"]))
            {
                byte[] signature = signer.SignDigest(hash, HashAlgorithmType.SHA256, false);
                Assert.True(verifier.VerifySignature(hash, HashAlgorithmType.SHA256, signature));
                // Flipping one bit of the signature must make verification fail.
                signature[10] ^= 1;
                Assert.False(verifier.VerifySignature(hash, HashAlgorithmType.SHA256, signature));
                // A 20-byte digest cannot be a SHA-256 digest, which is 32 bytes long, so signing
                // refuses it.
                Assert.Throws<CertificateException>(() => signer.SignDigest(new byte[20], HashAlgorithmType.SHA256, false));
            }
        }

        [Fact]
        public void SigningNeedsTheMatchingKey()
        {
            using (Certificate ca = Certificate.FromCER(files["ca.pem"]))
            {
                // A certificate loaded without a key cannot sign, and a key that belongs to
                // another certificate is rejected while loading.
                Assert.Throws<CertificateException>(() => ca.SignDigest(new byte[32], HashAlgorithmType.SHA256, false));
                Assert.Throws<CryptographicException>(() => Certificate.FromCER(files["ca.pem"], files["server.key"], CertificateFiles.Password));
            }
        }

        [Fact]
        public void VerifiesTheChainUpToATrustedRoot()
        {
            using (Certificate server = Certificate.FromCER(files["server.pem"]))
            {
                // Before the CA is trusted, the chain cannot end at a trusted root.
                ValidationResult untrusted = server.ValidateCertificateChain();
                Assert.False(untrusted.Valid);

                X509Certificate2 ca = new X509Certificate2(files["ca.pem"]);
                // The CA stays in the root store only for the try block; the finally removes it
                // even when an assertion fails, so later runs still see it as untrusted.
                X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(ca);
                try
                {
                    ValidationResult trusted = server.ValidateCertificateChain();
                    Assert.True(trusted.Valid, trusted.Status.ToString());
                    // Status 0 means no status flag is set.
                    Assert.Equal((CertificateVerificationStatus)0, trusted.Status);
                }
                finally
                {
                    store.Remove(ca);
                    store.Close();
                }
            }
        }
    }

    /// <summary>
    /// VerifiesTheChainUpToATrustedRoot puts its Test-CA in the user's root store for a moment; the classes whose
    /// chains to another Test-CA (same name, other key) must be untrusted don't run beside it.
    /// </summary>
    [CollectionDefinition(Name)]
    public class RootStore
    {
        /// <summary>
        /// Must match the string given to the Collection attribute exactly, because xUnit groups
        /// classes by this name.
        /// </summary>
        public const string Name = "Test-CA in the user's root store";
    }
}
