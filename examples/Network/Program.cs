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
            Console.Error.WriteLine("usage: NetworkExample proxy type proxyHost proxyPort host port text [user [password]]");
            Console.Error.WriteLine("       NetworkExample cert file [password]");
            Console.Error.WriteLine("       NetworkExample csr keyFile keyPassword subject outFile");
            Console.Error.WriteLine("       NetworkExample crl caCertFile caKeyFile outFile serial...");
            return 2;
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
            CertificationRequest request = new CertificationRequest(new DistinguishedName(subject), pair.c_VJG());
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
                    byte[] serial = new byte[args[i].Length / 2];
                    for (int j = 0; j < serial.Length; j++)
                    {
                        serial[j] = Convert.ToByte(args[i].Substring(2 * j, 2), 16);
                    }
                    revoked[i - 4] = new c_UDD(serial, DateTime.UtcNow, CertificateRevocationReason.Unspecified);
                }
                DateTime now = DateTime.UtcNow;
                CertificateRevocationList crl = new CertificateRevocationList(new Signer(HashAlgorithmType.SHA256, ca), ca, now, now.AddDays(30), revoked);
                File.WriteAllBytes(args[3], crl.GetEncoded());
                Console.WriteLine("Wrote a CRL of " + crl.Issuer + " with " + crl.RevokedCertificates.Count + " entries to " + args[3]);
            }
            return 0;
        }
    }
}
