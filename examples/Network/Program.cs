using System;
using System.IO;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using Certificate = ComponentPro.Security.Certificates.X509Certificate;

namespace NetworkExample
{
    /// <summary>
    /// Runs the job named on the command line:
    ///   NetworkExample proxy type proxyHost proxyPort host port text [user [password]]
    ///     type: None, Socks4, Socks4A, Socks5, HttpConnect. Connects to host:port through the proxy,
    ///     sends the text plus CRLF and prints the first reply line.
    ///   NetworkExample cert file [password]
    ///     Loads a certificate (PEM, DER, or PFX when a password is given), prints its names and
    ///     usages and verifies its chain.
    ///   NetworkExample csr keyFile keyPassword subject outFile
    ///     Makes a PKCS#10 request for the key (PKCS#8 or PKCS#1, PEM or DER), signed with SHA-256.
    ///   NetworkExample crl caCertFile caKeyFile outFile serial...
    ///     Makes a CRL signed by the CA that revokes the serial numbers (hexadecimal).
    ///   NetworkExample tls host port text [accept|reject] [clientPfx clientPassword]
    ///     Opens a TLS connection (up to TLS 1.1), sends the text plus LF and prints the first reply
    ///     line; a server certificate that does not verify is accepted or rejected as told.
    ///   NetworkExample tls-server port pfx password
    ///     Accepts one connection on 127.0.0.1, secures it with the certificate and answers the first
    ///     line in upper case.
    ///   NetworkExample sign pfx password inFile outFile / verify inFile
    ///   NetworkExample encrypt certFile inFile outFile / decrypt pfx password inFile
    ///     CMS SignedData (with the content) and EnvelopedData (AES-256) in DER.
    ///   NetworkExample ssh host port user (password|key:file[:passphrase]|kbd:password) command
    ///     Connects over SSH, prints the server and host key, authenticates by password, private key
    ///     file or keyboard-interactive, runs the command and prints its output and exit status.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string job = args.Length > 0 ? args[0] : null;
            if (job == "proxy" && args.Length >= 7)
            {
                return Proxy(args);
            }
            if (job == "cert" && args.Length >= 2)
            {
                return ShowCertificate(args[1], args.Length > 2 ? args[2] : null);
            }
            if (job == "csr" && args.Length == 5)
            {
                return MakeRequest(args[1], args[2], args[3], args[4]);
            }
            if (job == "crl" && args.Length >= 4)
            {
                return MakeCrl(args);
            }
            if (job == "tls" && args.Length >= 4)
            {
                return Tls(args);
            }
            if (job == "tls-server" && args.Length == 4)
            {
                return TlsServer(int.Parse(args[1]), args[2], args[3]);
            }
            if (job == "sign" && args.Length == 5)
            {
                return Sign(args[1], args[2], args[3], args[4]);
            }
            if (job == "verify" && args.Length == 2)
            {
                return Verify(args[1]);
            }
            if (job == "encrypt" && args.Length == 4)
            {
                return Encrypt(args[1], args[2], args[3]);
            }
            if (job == "decrypt" && args.Length == 4)
            {
                return Decrypt(args[1], args[2], args[3]);
            }
            if (job == "ssh" && args.Length == 6)
            {
                return Ssh(args[1], int.Parse(args[2]), args[3], args[4], args[5]);
            }
            Console.Error.WriteLine("usage: NetworkExample proxy type proxyHost proxyPort host port text [user [password]]");
            Console.Error.WriteLine("       NetworkExample cert file [password]");
            Console.Error.WriteLine("       NetworkExample csr keyFile keyPassword subject outFile");
            Console.Error.WriteLine("       NetworkExample crl caCertFile caKeyFile outFile serial...");
            Console.Error.WriteLine("       NetworkExample tls host port text [accept|reject] [clientPfx clientPassword]");
            Console.Error.WriteLine("       NetworkExample tls-server port pfx password");
            Console.Error.WriteLine("       NetworkExample sign pfx password inFile outFile | verify inFile");
            Console.Error.WriteLine("       NetworkExample encrypt certFile inFile outFile | decrypt pfx password inFile");
            Console.Error.WriteLine("       NetworkExample ssh host port user (password|key:file[:passphrase]|kbd:password) command");
            return 2;
        }

        static int Ssh(string host, int port, string user, string credential, string command)
        {
            using (SecureShellConnection connection = new SecureShellConnection(host, port))
            {
                connection.Negotiate();
                Console.WriteLine("Server: " + connection.ServerIdentification);
                Console.WriteLine("Host key: " + connection.HostKeyAlgorithm + " " + connection.Fingerprint);
                if (credential.StartsWith("key:", StringComparison.Ordinal))
                {
                    string[] parts = credential.Split(new[] { ':' }, 3);
                    connection.Authenticate(user, new SecureShellPrivateKey(parts[1], parts.Length > 2 ? parts[2] : null));
                }
                else if (credential.StartsWith("kbd:", StringComparison.Ordinal))
                {
                    connection.Authenticate(user, null, null, false, (sender, e) =>
                    {
                        foreach (KeyboardInteractiveRequest request in e.Requests)
                        {
                            Console.WriteLine("Prompt: " + request.Prompt.Trim());
                            request.Response = credential.Substring(4);
                        }
                    }, null);
                }
                else
                {
                    connection.Authenticate(user, credential);
                }
                SecureShellChannel channel = connection.OpenSession();
                channel.RequestExec(command);
                byte[] buffer = new byte[8192];
                int read;
                using (Stream output = Console.OpenStandardOutput())
                    while ((read = channel.Receive(buffer, 0, buffer.Length)) > 0)
                        output.Write(buffer, 0, read);
                channel.Shutdown();
                Console.WriteLine("Exit status: " + (channel.ExitStatus != null ? channel.ExitStatus.ExitCode.ToString() : "none"));
                connection.Disconnect();
                return 0;
            }
        }

        static int Proxy(string[] args)
        {
            ProxyType type = (ProxyType)Enum.Parse(typeof(ProxyType), args[1], true);
            string user = args.Length > 7 ? args[7] : null;
            string password = args.Length > 8 ? args[8] : null;
            using (ProxyClient client = new ProxyClient(type, ProxyHttpConnectAuthMethod.Basic, args[2], int.Parse(args[3]), user, password, null))
            {
                client.Timeout = 15000;
                client.Connect(args[4], int.Parse(args[5]));
                Stream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes(args[6] + "\r\n");
                stream.Write(request, 0, request.Length);
                Console.WriteLine(new StreamReader(stream, Encoding.ASCII).ReadLine());
            }
            return 0;
        }

        static int ShowCertificate(string path, string password)
        {
            using (Certificate certificate = password == null ? Certificate.FromCER(path) : Certificate.FromPFX(path, password))
            {
                Console.WriteLine("Subject:     " + certificate.GetSubjectString());
                Console.WriteLine("Issuer:      " + certificate.GetIssuerString());
                Console.WriteLine("DNS names:   " + string.Join(", ", certificate.GetDnsNames()));
                Console.WriteLine("E-mail:      " + string.Join(", ", certificate.GetEmailAddresses()));
                Console.WriteLine("Key usage:   " + certificate.GetKeyUsage());
                string[] purposes = certificate.GetEnhancedKeyUsage();
                Console.WriteLine("Purposes:    " + (purposes == null ? "(any)" : string.Join(", ", purposes)));
                Console.WriteLine("Valid:       " + certificate.GetEffectiveDate() + " - " + certificate.GetExpirationDate());
                Console.WriteLine("Private key: " + certificate.HasPrivateKey());
                ValidationResult result = certificate.ValidateCertificateChain();
                Console.WriteLine("Chain:       " + (result.Valid ? "valid" : "not valid (" + result.Status + ")"));
            }
            return 0;
        }

        static RSADSAPrivateKey ReadKey(string path, string password)
        {
            RSADSAPrivateKey key = new RSADSAPrivateKey();
            using (Stream stream = File.OpenRead(path))
            {
                key.Read(stream, password);
            }
            return key;
        }

        static int MakeRequest(string keyFile, string password, string subject, string outFile)
        {
            RSADSAPrivateKey key = ReadKey(keyFile, password);
            RSADSAKeyPair pair = new RSADSAKeyPair();
            pair.SetKey(key);
            CertificationRequest request = new CertificationRequest(new DistinguishedName(subject), pair.GetPublicKeyInfo());
            request.Sign(key, HashAlgorithmType.SHA256);
            File.WriteAllBytes(outFile, request.GetEncoded());
            Console.WriteLine("Wrote a request for " + request.Subject + " to " + outFile);
            return 0;
        }

        static int MakeCrl(string[] args)
        {
            using (Certificate ca = Certificate.FromCER(args[1], args[2], null))
            {
                object[] revoked = new object[args.Length - 4];
                for (int i = 4; i < args.Length; i++)
                {
                    byte[] serial = new Org.BouncyCastle.Math.BigInteger(args[i], 16).ToByteArray();
                    revoked[i - 4] = new RevokedCertificate(serial, DateTime.UtcNow, CertificateRevocationReason.Unspecified);
                }
                DateTime now = DateTime.UtcNow;
                CertificateRevocationList crl = new CertificateRevocationList(new Signer(HashAlgorithmType.SHA256, ca), ca, now, now.AddDays(30), revoked);
                File.WriteAllBytes(args[3], crl.GetEncoded());
                Console.WriteLine("Wrote a CRL of " + crl.Issuer + " with " + crl.RevokedCertificates.Count + " entries to " + args[3]);
            }
            return 0;
        }
        static string ReadLine(TlsSocket socket)
        {
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[1];
            while (socket.Receive(buffer, 0, 1, System.Net.Sockets.SocketFlags.None) == 1 && buffer[0] != (byte)'\n')
            {
                line.Append((char)buffer[0]);
            }
            return line.ToString().TrimEnd('\r');
        }

        static int Tls(string[] args)
        {
            bool accept = args.Length > 4 && args[4] == "accept";
            TlsSocket socket = new TlsSocket();
            try
            {
                socket.Timeout = 15000;
                socket.Parameters.CommonName = args[1];
                socket.Parameters.CertificateVerifier = new ComponentPro.Security.CertificateReceivedValidator(null, (sender, e) =>
                {
                    Console.WriteLine("Server certificate " + e.ServerCertificate.Subject + ": " + e.Status + (accept ? ", accepted" : ", rejected"));
                    e.Accept = accept;
                });
                if (args.Length > 6)
                {
                    socket.Parameters.Certificates = new Pkcs7CertChain(Certificate.FromPFX(args[5], args[6]));
                }
                socket.Connect(args[1], int.Parse(args[2]));
                try
                {
                    socket.Secure();
                }
                catch (TlsException e)
                {
                    Console.WriteLine("Not secured: " + e.Message);
                    return 1;
                }
                Console.WriteLine("Secured: " + socket.Cipher);
                byte[] request = Encoding.ASCII.GetBytes(args[3] + "\n");
                socket.Send(request, 0, request.Length, System.Net.Sockets.SocketFlags.None);
                Console.WriteLine(ReadLine(socket));
            }
            finally
            {
                socket.Close();
            }
            return 0;
        }

        static int TlsServer(int port, string pfx, string password)
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
            listener.Start();
            TlsSocket socket = new TlsSocket(listener.AcceptSocket());
            listener.Stop();
            try
            {
                socket.Parameters.Owner = TlsSslOwner.Server;
                socket.Parameters.Certificates = new Pkcs7CertChain(Certificate.FromPFX(pfx, password));
                socket.Secure();
                string line = ReadLine(socket);
                Console.WriteLine("Received: " + line);
                byte[] reply = Encoding.ASCII.GetBytes(line.ToUpperInvariant() + "\n");
                socket.Send(reply, 0, reply.Length, System.Net.Sockets.SocketFlags.None);
            }
            finally
            {
                socket.Close();
            }
            return 0;
        }

        static int Sign(string pfx, string password, string inFile, string outFile)
        {
            SignedMessage message = new SignedMessage(new CmsContent(File.ReadAllBytes(inFile)));
            message.Signers.Add(new CmsSigner(Certificate.FromPFX(pfx, password)));
            message.Sign();
            File.WriteAllBytes(outFile, message.Encode());
            Console.WriteLine("Wrote the signed message to " + outFile);
            return 0;
        }

        static int Verify(string inFile)
        {
            SignedMessage message = new SignedMessage();
            message.Decode(File.ReadAllBytes(inFile));
            SignatureValidationResult signature = message.Verify(true, ChainPolicyFlags.None);
            SignatureValidationResult chain = message.Verify(false, ChainPolicyFlags.None);
            Console.WriteLine("Signature: " + (signature.IsValid ? "valid" : signature.Status.ToString()));
            Console.WriteLine("Chain:     " + (chain.IsValid ? "valid" : chain.CertificateStatus.ToString()));
            Console.WriteLine("Content:   " + Encoding.UTF8.GetString(message.Content.Bytes));
            return signature.IsValid ? 0 : 1;
        }

        static int Encrypt(string certFile, string inFile, string outFile)
        {
            EnvelopedMessage message = new EnvelopedMessage(new CmsContent(File.ReadAllBytes(inFile)), new ObjectIdentifier("2.16.840.1.101.3.4.1.42"));
            message.Recipients.Add(new CmsKeyTransRecipient(Certificate.FromCER(certFile)));
            message.Encrypt();
            File.WriteAllBytes(outFile, message.GetEncoded());
            Console.WriteLine("Wrote the enveloped message to " + outFile);
            return 0;
        }

        static int Decrypt(string pfx, string password, string inFile)
        {
            EnvelopedMessage message = new EnvelopedMessage();
            message.Decode(File.ReadAllBytes(inFile));
            CmsCertificateSet keys = new CmsCertificateSet();
            keys.Add(Certificate.FromPFX(pfx, password));
            using (CmsCertificateLookup store = new CmsCertificateLookup(keys))
            {
                foreach (CmsRecipient recipient in message.Recipients)
                {
                    recipient.ResolveCertificate(store, message.RecipientMatching);
                }
            }
            message.Decrypt();
            Console.WriteLine(Encoding.UTF8.GetString(message.Content.Bytes));
            return 0;
        }
    }
}
