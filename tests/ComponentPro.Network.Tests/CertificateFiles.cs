/*
 * Creates a throwaway CA and a server certificate signed by it, plus the server key and
 * certificate in several encodings, by running openssl in a fresh temporary folder. As a class
 * fixture, one instance serves every test of a class. Those tests read and add files through the
 * indexer and run further openssl commands through OpenSsl. Dispose deletes the folder and
 * everything the tests wrote there.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// A CA and a server certificate made with the openssl command line in a temporary folder:
    /// ca.pem, server.pem (PEM), server.der, server.pfx (password "secret") and server.key
    /// (encrypted PKCS#8, password "secret").
    /// </summary>
    public sealed class CertificateFiles : IDisposable
    {
        public const string Password = "secret";

        public CertificateFiles()
        {
            Folder = Path.Combine(Path.GetTempPath(), "cpnet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Extensions for the server certificate: two DNS names and an email address as subject
            // alternative names, key usages, and CA:FALSE.
            File.WriteAllText(Path.Combine(Folder, "server.ext"),
                "subjectAltName=DNS:server.test,DNS:www.server.test,email:admin@server.test\n" +
                "keyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth,clientAuth\n" +
                "basicConstraints=CA:FALSE\n");
            // A self-signed CA valid for 30 days, marked as a CA and allowed to sign certificates
            // and CRLs; ca.key is unencrypted.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 30 -sha256 -subj /CN=Test-CA/O=Tests -addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign,cRLSign");
            OpenSsl("req -newkey rsa:2048 -nodes -keyout server.plain.key -out server.csr -subj /CN=server.test/O=Tests/emailAddress=info@server.test");
            // -CAcreateserial creates a serial file for the CA, so openssl picks the server
            // certificate's serial.
            OpenSsl("x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -out server.pem -days 30 -sha256 -extfile server.ext");
            OpenSsl("x509 -in server.pem -outform DER -out server.der");
            OpenSsl("pkcs12 -export -in server.pem -inkey server.plain.key -out server.pfx -passout pass:" + Password + " -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            // server.plain.key stays unencrypted; this writes a password-protected PKCS#8 copy of
            // it.
            OpenSsl("pkcs8 -topk8 -in server.plain.key -out server.key -passout pass:" + Password);
            // A CSR carrying only SAN names; it is not signed into a certificate here.
            OpenSsl("req -new -key server.plain.key -out san.csr -subj /CN=san.test/O=Tests -addext subjectAltName=DNS:a.san.test,DNS:b.san.test");
        }

        public string Folder { get; private set; }

        /// <summary>
        /// Returns the path in the folder for a name, whether or not the file exists yet.
        /// </summary>
        public string this[string name]
        {
            get { return Path.Combine(Folder, name); }
        }

        /// <summary>Runs openssl in the folder and returns what it printed (output and errors).</summary>
        public string OpenSsl(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("openssl", arguments);
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments + ": " + error);
                }
                // Errors are returned along with the output because openssl crl prints its "verify
                // OK" line on standard error.
                return output + error;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
