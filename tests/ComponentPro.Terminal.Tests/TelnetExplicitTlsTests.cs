using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Linq;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using ComponentPro.Security.Certificates;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // Explicit Telnet over TLS (the AUTHENTICATION option's SSL type): a server of the test's own on 127.0.0.1:13592
    // negotiates in plain Telnet, then secures the connection with the Network unit's TLS server.
    public class TelnetExplicitTlsTests
    {
        const int Port = 13592;

        public TelnetExplicitTlsTests()
        {
            Licence.Set(1);
        }

        static string Dir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cp-terminal-tls");
            Directory.CreateDirectory(dir);
            if (!File.Exists(Path.Combine(dir, "server.pfx")))
            {
                OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 -keyout server.key -out server.pem");
                OpenSsl(dir, "pkcs12 -export -in server.pem -inkey server.key -out server.pfx -passout pass:secret -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            }
            return dir;
        }

        static void OpenSsl(string dir, string args)
        {
            ProcessStartInfo start = new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(start))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
        }

        static byte[] ReadUntil(Socket s, params byte[] end)
        {
            List<byte> got = new List<byte>();
            byte[] one = new byte[1];
            while (s.Receive(one) == 1)
            {
                got.Add(one[0]);
                if (got.Count >= end.Length && got.GetRange(got.Count - end.Length, end.Length).ToArray().AsEnumerable().SequenceEqual(end))
                    break;
            }
            return got.ToArray();
        }

        [Fact]
        public void RefusedAuthenticationClosesTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Exception failure = null;
            bool closed = false;
            Thread server = new Thread(() =>
            {
                try
                {
                    Socket s = listener.AcceptSocket();
                    s.ReceiveTimeout = 10000;
                    ReadUntil(s, 255, 251, 37);                        // WILL AUTHENTICATION
                    s.Send(new byte[] { 255, 254, 37 });               // DONT AUTHENTICATION
                    byte[] rest = new byte[256];
                    while (s.Receive(rest) > 0)
                    {
                    }
                    closed = true;
                    s.Close();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            server.Start();
            try
            {
                TelnetClient client = new TelnetClient("127.0.0.1", Port, SecurityMode.Explicit) { Timeout = 3000 };
                Assert.ThrowsAny<Exception>(() => client.CreateShell());
                server.Join(15000);
                Assert.Null(failure);
                Assert.True(closed);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void NegotiatesAuthenticationThenSecuresTheSession()
        {
            string dir = Dir();
            Trust.Certificate(Path.Combine(dir, "server.pem"), "127.0.0.1");
            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Exception failure = null;
            byte[] clientIs = null;
            Thread server = new Thread(() =>
            {
                try
                {
                    Socket s = listener.AcceptSocket();
                    s.ReceiveTimeout = 10000;
                    ReadUntil(s, 255, 251, 37);                        // WILL AUTHENTICATION
                    s.Send(new byte[] { 255, 253, 37, 255, 250, 37, 1, 7, 0, 255, 240 }); // DO AUTH, SB AUTH SEND SSL
                    clientIs = ReadUntil(s, 255, 240);                 // SB AUTH IS SSL ... SE
                    s.Send(new byte[] { 255, 250, 37, 2, 7, 0, 2, 255, 240 });           // SB AUTH REPLY SSL accept
                    TlsSocket tls = new TlsSocket(s);
                    tls.Timeout = 10000;
                    tls.Parameters.Owner = TlsSslOwner.Server;
                    tls.Parameters.Certificates = new Pkcs7CertChain(X509Certificate.FromPFX(Path.Combine(dir, "server.pfx"), "secret"));
                    tls.Secure();
                    byte[] prompt = Encoding.ASCII.GetBytes("secure login: ");
                    tls.Send(prompt, 0, prompt.Length, SocketFlags.None);
                    Thread.Sleep(500);
                    tls.Close();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            server.Start();
            try
            {
                TelnetClient client = new TelnetClient("127.0.0.1", Port, SecurityMode.Explicit) { Timeout = 10000 };
                TerminalShell shell = client.CreateShell();
                Assert.Equal("secure login: ", shell.ReadToEnd("login:"));
                shell.Close();
                server.Join(10000);
                Assert.Null(failure);
                Assert.Equal(new byte[] { 255, 250, 37, 0, 7, 0, 1, 255, 240 }, clientIs);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
