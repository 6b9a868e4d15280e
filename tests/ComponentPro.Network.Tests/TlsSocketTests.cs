using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using Xunit;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// TlsSocket against `openssl s_server -rev` (it answers each line reversed) on 127.0.0.1 with
    /// the certificates of CertificateFiles, which chain to a CA no store trusts.
    /// </summary>
    [Collection(RootStore.Name)]
    public class TlsSocketTests : IDisposable
    {
        private readonly CertificateFiles files = new CertificateFiles();
        private Process server;

        public void Dispose()
        {
            if (server != null && !server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
            files.Dispose();
        }

        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private int StartServer(string options)
        {
            int port = FreePort();
            ProcessStartInfo start = new ProcessStartInfo("openssl",
                "s_server -accept 127.0.0.1:" + port + " -cert server.pem -key server.plain.key -rev -cipher DEFAULT:@SECLEVEL=0 " + options);
            start.WorkingDirectory = files.Folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.RedirectStandardInput = true;
            server = Process.Start(start);
            server.ErrorDataReceived += (sender, e) => { };
            server.BeginErrorReadLine();
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("ACCEPT"))
            {
            }
            new Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            return port;
        }

        private static TlsSocket Connect(int port, CertificateReceivedEventHandler onCertificate)
        {
            TlsSocket socket = new TlsSocket();
            socket.Timeout = 10000;
            socket.Parameters.CommonName = "server.test";
            socket.Parameters.CertificateVerifier = new CertificateReceivedValidator(null, onCertificate);
            socket.Connect("127.0.0.1", port);
            return socket;
        }

        /// <summary>
        /// Serves one TLS connection from the listener on a thread of its own: reads a line and answers it upper-cased.
        /// </summary>
        private Thread UpperCaseServer(TcpListener listener, Action<TlsSocket> configure, Action<Exception> failed)
        {
            Thread serverThread = new Thread(() =>
            {
                try
                {
                    TlsSocket tls = new TlsSocket(listener.AcceptSocket());
                    try
                    {
                        tls.Timeout = 10000;
                        tls.Parameters.Owner = TlsSslOwner.Server;
                        configure(tls);
                        tls.Parameters.Certificates = new Pkcs7CertChain(X509Certificate.FromPFX(files["server.pfx"], CertificateFiles.Password));
                        tls.Secure();
                        byte[] reply = Encoding.ASCII.GetBytes(ReadLine(tls).ToUpperInvariant() + "\n");
                        tls.Send(reply, 0, reply.Length, SocketFlags.None);
                    }
                    finally
                    {
                        tls.Close();
                    }
                }
                catch (Exception e)
                {
                    failed(e);
                }
            });
            serverThread.Start();
            return serverThread;
        }

        private static string ReadLine(TlsSocket socket)
        {
            StringBuilder text = new StringBuilder();
            byte[] buffer = new byte[256];
            while (text.Length == 0 || text[text.Length - 1] != '\n')
            {
                int read = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                if (read == 0)
                    break;
                text.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }
            return text.ToString().TrimEnd('\r', '\n');
        }

        [Theory]
        [InlineData("-tls1_1")]
        [InlineData("-tls1")]
        public void ClientExchangesDataAfterTheEventAcceptsTheCertificate(string version)
        {
            int port = StartServer(version);
            CertificateVerificationStatus status = 0;
            TlsSocket rejecting = Connect(port, (sender, e) => { status = e.Status; e.Accept = false; });
            try
            {
                TlsException error = Assert.Throws<TlsException>(() => rejecting.Secure());
                Assert.Contains("unknown certificate authority", error.Message);
            }
            finally
            {
                rejecting.Close();
            }
            Assert.NotEqual((CertificateVerificationStatus)0, status & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.UnknownCA | CertificateVerificationStatus.IncompleteChain));

            TlsSocket socket = Connect(port, (sender, e) => e.Accept = true);
            try
            {
                socket.Secure();
                Assert.Equal(1, socket.RemoteCertificate.Count);
                Assert.Equal("server.test", socket.RemoteCertificate[0].GetCommonName());
                byte[] data = Encoding.ASCII.GetBytes("hello tls\n");
                socket.Send(data, 0, data.Length, SocketFlags.None);
                Assert.Equal("slt olleh", ReadLine(socket));
            }
            finally
            {
                socket.Close();
            }
        }

        [Fact]
        public void CertificateAcceptedForOneHostIsAskedForAgainForAnother()
        {
            int port = StartServer("-tls1_1");
            TlsSocket accepted = Connect(port, (sender, e) => e.Accept = true);
            try
            {
                accepted.Secure();
            }
            finally
            {
                accepted.Close();
            }

            bool asked = false;
            TlsSocket other = Connect(port, (sender, e) => asked = true);
            try
            {
                other.Parameters.CommonName = "other.test";
                Assert.Throws<TlsException>(() => other.Secure());
                Assert.True(asked);
            }
            finally
            {
                other.Close();
            }
        }

        [Fact]
        public void ClientPresentsItsCertificateWhenTheServerAsksForOne()
        {
            int port = StartServer("-tls1_1 -Verify 1 -CAfile ca.pem");
            TlsSocket socket = Connect(port, (sender, e) => e.Accept = true);
            try
            {
                socket.Parameters.Certificates = new Pkcs7CertChain(X509Certificate.FromPFX(files["server.pfx"], CertificateFiles.Password));
                socket.Secure();
                byte[] data = Encoding.ASCII.GetBytes("signed in\n");
                socket.Send(data, 0, data.Length, SocketFlags.None);
                Assert.Equal("ni dengis", ReadLine(socket));
            }
            finally
            {
                socket.Close();
            }
        }

        [Fact]
        public void HandshakeFailsWhenTheServerRequiresACertificateAndNoneIsSet()
        {
            int port = StartServer("-tls1_1 -Verify 1 -CAfile ca.pem");
            TlsSocket socket = Connect(port, (sender, e) => e.Accept = true);
            try
            {
                Assert.Throws<TlsException>(() => socket.Secure());
            }
            finally
            {
                socket.Close();
            }
        }
        [Fact]
        public void HostCheckMatchesIpAddressAlternativeNames()
        {
            files.OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout ip.key -out ip.pem -days 30 -subj /CN=ip.test -addext subjectAltName=IP:127.0.0.1");
            Pkcs7CertChain chain = new Pkcs7CertChain(X509Certificate.FromCER(files["ip.pem"]));
            Assert.Equal((CertificateVerificationStatus)0, chain.Validate("127.0.0.1").Status & CertificateVerificationStatus.CNNotMatch);
            Assert.Equal(CertificateVerificationStatus.CNNotMatch, chain.Validate("127.0.0.2").Status & CertificateVerificationStatus.CNNotMatch);
        }
        [Fact]
        public void StrictServerAcceptsAClientOfferingANewerVersion()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Exception failure = null;
            Thread serverThread = UpperCaseServer(listener, tls =>
            {
                tls.Parameters.AllowedVersions = TlsSslVersion.TLS10;
                tls.Parameters.AllowedSuites = TlsSslCipherSuite.RSA_WITH_AES_128_CBC_SHA;
                tls.Parameters.Flags = SslFlags.CheckPreMasterSecretVersion;
            }, e => failure = e);
            TlsSocket socket = Connect(((IPEndPoint)listener.LocalEndpoint).Port, (sender, e) => e.Accept = true);
            try
            {
                socket.Secure();
                byte[] data = Encoding.ASCII.GetBytes("tls 1.1 offered\n");
                socket.Send(data, 0, data.Length, SocketFlags.None);
                Assert.Equal("TLS 1.1 OFFERED", ReadLine(socket));
            }
            finally
            {
                socket.Close();
                serverThread.Join(10000);
                listener.Stop();
            }
            Assert.Null(failure);
        }

        [Fact]
        public void SessionCleanupRemovesAnIdlePlaceholder()
        {
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
            for (int i = 0; i < 100; i++)
                TlsSession.AddEmpty("placeholder " + Guid.NewGuid());
            TlsSession.AddEmpty("idle placeholder");
            object idle = ((System.Collections.Hashtable)typeof(TlsSession).GetField("sessions", hidden).GetValue(null))["idle placeholder"];
            // stands for five minutes of idling and one since the cache started
            typeof(TlsSession).GetField("lastAccessTime", hidden).SetValue(idle, Environment.TickCount - 400000);
            typeof(TlsSession).GetField("lastCleanup", hidden).SetValue(null, Environment.TickCount - 120000);
            TlsSession.Cleanup();
            Assert.False(TlsSession.Contains("idle placeholder"));
        }

        [Fact]
        public void ServerSideAnswersOpenSslClient()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Exception failure = null;
            Thread serverThread = UpperCaseServer(listener, tls => { }, e => failure = e);
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("openssl",
                    "s_client -connect 127.0.0.1:" + port + " -tls1_1 -cipher DEFAULT:@SECLEVEL=0 -legacy_server_connect -quiet -ign_eof");
                start.UseShellExecute = false;
                start.RedirectStandardInput = true;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                using (Process client = Process.Start(start))
                {
                    client.ErrorDataReceived += (sender, e) => { };
                    client.BeginErrorReadLine();
                    client.StandardInput.Write("hello server\n");
                    client.StandardInput.Close();
                    string output = client.StandardOutput.ReadToEnd();
                    client.WaitForExit();
                    serverThread.Join(10000);
                    Assert.Null(failure);
                    Assert.Equal("HELLO SERVER", output.Trim());
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
