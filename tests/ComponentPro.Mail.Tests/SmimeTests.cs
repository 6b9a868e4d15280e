/*
 * Signs and encrypts a small MailMessage with a throwaway self-signed certificate, checks the
 * saved .eml with openssl smime, and loads it back to see what survives. The constructor creates
 * the key, the certificate and a PKCS#12 file with openssl in a fresh temporary folder, and
 * Dispose deletes that folder. Because xUnit creates a new instance per test, each test has its
 * own folder and key. Decryption needs the key in the current user's store, so that test adds it
 * with certmgr. In a finally block it then removes the certificate and the key files the import
 * created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>S/MIME through the Network unit's CMS: MailMessage signed and encrypted, checked by openssl, read back.</summary>
    public class SmimeTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "cp-smime-" + Guid.NewGuid().ToString("N"));
        readonly X509Certificate2 certificate;

        public SmimeTests()
        {
            MailHost.Licensed();
            Directory.CreateDirectory(folder);
            // Key and certificate are written unencrypted (-nodes) as key.pem and cert.pem;
            // openssl needs both again to decrypt.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=alice/emailAddress=alice@example.com");
            // Packs both into alice.pfx with the password "secret", using SHA-1/3DES key and
            // certificate encryption and a SHA-1 MAC. certmgr imports this same file later.
            OpenSsl("pkcs12 -export -in cert.pem -inkey key.pem -out alice.pfx -passout pass:secret -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            // The loaded certificate carries the private key, which is used both for signing and
            // as the encryption recipient.
            certificate = new X509Certificate2(Path.Combine(folder, "alice.pfx"), "secret", X509KeyStorageFlags.Exportable);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string OpenSsl(string arguments)
        {
            return Run("openssl", arguments);
        }

        /// <summary>
        /// Runs the program in the test folder and reads all of its output, then all of its errors.
        /// It throws with the error text when the exit code is not zero; otherwise it returns only
        /// standard output.
        /// </summary>
        string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + ": " + error);
                return output;
            }
        }

        /// <summary>
        /// Each use gets a new message, because Sign leaves a message read-only; every signing
        /// style therefore starts fresh.
        /// </summary>
        MailMessage Message()
        {
            MailMessage message = new MailMessage();
            message.From = "Alice <alice@example.com>";
            message.To = "bob@example.com";
            message.Subject = "signed";
            message.BodyText = "Hello Bob";
            message.Attachments.Add(new Attachment(new MemoryStream(new byte[] { 1, 2, 3 }), "a.bin"));
            return message;
        }

        [Fact]
        public void DetachedAndEnvelopedSignaturesVerify()
        {
            foreach (MailSignatureStyle style in new[] { MailSignatureStyle.Detached, MailSignatureStyle.Enveloped })
            {
                MailMessage message = Message();
                message.Sign(ComponentPro.Security.Certificates.HashAlgorithmType.SHA256, style, certificate);
                Assert.True(message.IsSigned);
                Assert.True(message.ReadOnly);
                message.Save(Path.Combine(folder, "signed.eml"));
                // -noverify checks the signature but not the self-signed certificate's chain. The
                // command prints the signed content, so that content must include the body.
                string content = OpenSsl("smime -verify -noverify -in signed.eml");
                Assert.Contains("Hello Bob", content);

                // Reading the file back must keep the signed flag, the body, the attachment name
                // and the subject.
                MailMessage loaded = new MailMessage(Path.Combine(folder, "signed.eml"));
                Assert.True(loaded.IsSigned);
                Assert.Equal("Hello Bob", loaded.BodyText);
                Assert.Equal("a.bin", loaded.Attachments[0].FileName);
                Assert.Equal("signed", loaded.Subject);
            }
        }

        [Fact]
        public void EncryptedMessageDecryptsWithTheRecipientKey()
        {
            MailMessage message = Message();
            message.Encrypt(MessageEncryptionAlgorithm.AES256, certificate);
            Assert.True(message.IsEncrypted);
            // After encryption the attachment no longer appears in the collection; it is inside
            // the encrypted content, as the decrypted copy below shows.
            Assert.Equal(0, message.Attachments.Count);
            message.Save(Path.Combine(folder, "encrypted.eml"));
            Assert.Contains("Hello Bob", OpenSsl("smime -decrypt -in encrypted.eml -inkey key.pem -recip cert.pem"));

            MailMessage loaded = new MailMessage(Path.Combine(folder, "encrypted.eml"));
            Assert.True(loaded.IsEncrypted);
            Assert.Equal(MessageEncryptionAlgorithm.AES256, loaded.EncryptionAlgorithm);
            // Without the key, the loaded message has an empty body and reports that it cannot be
            // decrypted.
            Assert.Equal("", loaded.BodyText);
            Assert.False(loaded.Decryptable);

            // Decrypt takes the recipient's key from the current user's certificate store (Mono's, filled by certmgr).
            string keypairs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "keypairs");
            // Key files that exist before the import are recorded, so the cleanup deletes only the
            // ones certmgr adds.
            string[] before = Directory.Exists(keypairs) ? Directory.GetFiles(keypairs) : new string[0];
            // Imports alice.pfx, with its password, into the My store that Decrypt searches.
            Run("certmgr", "-add -c -p secret My " + Path.Combine(folder, "alice.pfx"));
            try
            {
                Assert.True(loaded.Decryptable);
                loaded.Decrypt();
                Assert.False(loaded.IsEncrypted);
                Assert.Equal("Hello Bob", loaded.BodyText);
                Assert.Equal("a.bin", loaded.Attachments[0].FileName);
            }
            finally
            {
                // Runs even when an assertion failed, so the certificate never stays in the store
                // for later runs.
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
                store.Close();
                foreach (string file in Directory.GetFiles(keypairs))
                {
                    if (Array.IndexOf(before, file) < 0)
                        File.Delete(file);
                }
            }
        }
    }
}
