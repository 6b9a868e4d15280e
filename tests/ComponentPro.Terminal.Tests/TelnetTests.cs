using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ComponentPro.Licensing.Ssh;
using ComponentPro.Net.Terminal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Terminal.Tests
{
    // Telnet jobs against tests/hosts/telnetd (inetutils telnetd on 127.0.0.1:13523, user termuser / term-pw).
    public class TelnetTests
    {
        internal const int TelnetPort = 13523, FakeServerPort = 13591;

        public TelnetTests()
        {
            Licence.Set(1);
        }

        internal static TerminalShell Login(TelnetClient client)
        {
            TerminalShell shell = client.CreateShell();
            Assert.EndsWith("login: ", shell.ReadToEnd("login:"));
            shell.SendCommand("termuser");
            shell.ReadToEnd("Password:");
            shell.SendPassword("term-pw");
            shell.SetPrompt("termuser$ ", ShellPromptType.RegularText);
            shell.ReadToEnd();
            return shell;
        }

        [Fact]
        public void RefusedLicenceStopsTheClient()
        {
            Licence.Set(-1);
            Assert.Throws<UltimateLicenseException>(() => UltimateLicenseManager.SetLicenseKey("{TrialLicenseKey}"));
            Assert.Throws<UltimateLicenseException>(() => new TelnetClient("127.0.0.1", TelnetPort));
            // 64 hex digits whose pairs give different day counts
            UltimateLicenseManager.SetLicenseKey("000102030405060708090a0b0c0d0e0f101112131415161718191a1b1c1d1e1f");
            UltimateLicenseException e = Assert.Throws<UltimateLicenseException>(() => new TelnetClient("127.0.0.1", TelnetPort));
            Assert.Equal(UltimateLicenseExceptionStatus.InvalidKey, e.Status);
        }

        [Fact]
        public void ClientChecksHostPortAndTimeout()
        {
            Assert.Throws<ArgumentException>(() => new TelnetClient("   "));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TelnetClient("127.0.0.1", 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TelnetClient("127.0.0.1", 23, (ComponentPro.Net.SecurityMode)7));
            TelnetClient client = new TelnetClient(" 127.0.0.1 ", TelnetPort);
            Assert.Equal("127.0.0.1", client.HostName);
            client.Timeout = 500;
            Assert.Equal(1000, client.Timeout);
            client.Timeout = 0;
            Assert.Equal(-1, client.Timeout);
            Assert.Throws<TelnetException>(() => new TelnetClient("127.0.0.1", 13599) { Timeout = 2000 }.CreateShell());
        }

        [Fact]
        public void LogsInRunsACommandAndReadsItsExitCode()
        {
            TerminalShell shell = Login(new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 });
            try
            {
                Assert.Equal("hello world", shell.ExecuteCommand("echo hello world").Trim());
                shell.ExecuteCommand("sh -c 'exit 3'");
                Assert.Equal("3", shell.ExecuteCommand("echo $?").Trim());
                Assert.Contains("No such file", shell.ExecuteCommand("ls /nonexistent"));
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void AsyncShellAndCommand()
        {
            TelnetClient client = new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 };
            TerminalShell shell = client.CreateShellAsync().Result;
            try
            {
                shell.ReadToEndAsync(new[] { "login:" }).Wait();
                shell.SendCommandAsync("termuser").Wait();
                Assert.EndsWith("Password:", shell.ReadToEndAsync(new[] { "Password:" }).Result.TrimEnd());
                shell.SendPasswordAsync("term-pw").Wait();
                shell.SetPrompt("termuser$ ", ShellPromptType.RegularText);
                shell.ReadToEndAsync().Wait();
                Assert.Equal("async 42", shell.ExecuteCommandAsync("echo async $((40+2))", (sender, e) => { }, null).Result.Trim());
                shell.SendCommand("printf 'one\\ntwo\\n'");
                Assert.Equal("one", shell.ReadLineAsync().Result.Trim());
                Assert.Equal("two", shell.ReadLine().Trim());
            }
            finally
            {
                shell.Close();
            }
        }

        // Through the SOCKS5 proxy of tests/hosts/dante (127.0.0.1:11080).
        [Fact]
        public void LogsInThroughASocksProxy()
        {
            TelnetClient client = new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 };
            client.Proxy = new ComponentPro.Net.WebProxyEx { ProxyType = ComponentPro.Net.ProxyType.Socks5, Server = "127.0.0.1", Port = 11080 };
            TerminalShell shell = Login(client);
            try
            {
                Assert.Equal("proxied", shell.ExecuteCommand("echo proxied").Trim());
            }
            finally
            {
                shell.Close();
            }
        }

        // Prompts given as a mask or a regular expression, and a question prompt ending a read.
        [Fact]
        public void MaskAndRegexPromptsAndQuestionPrompts()
        {
            TerminalShell shell = Login(new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 });
            try
            {
                shell.SetPrompt("term*$ ", ShellPromptType.Mask);
                Assert.Equal("m", shell.ExecuteCommand("echo m").Trim());
                shell.SetPrompt(@"^\w+\$ ", ShellPromptType.Regex);
                Assert.Equal("r", shell.ExecuteCommand("echo r").Trim());
                shell.SendCommand("read -p 'Continue? ' x; echo got $x");
                Assert.EndsWith("Continue? ", shell.ReadToEnd("Continue?"));
                shell.SendCommand("yes");
                Assert.Equal("got yes", shell.ReadToEnd().Trim());
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void WrongPasswordIsAskedAgain()
        {
            TelnetClient client = new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 };
            TerminalShell shell = client.CreateShell();
            try
            {
                shell.ReadToEnd("login:");
                shell.SendCommand("termuser");
                shell.ReadToEnd("Password:");
                shell.SendPassword("wrong");
                Assert.Contains("Login incorrect", shell.ReadToEnd("login:"));
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void ResponseTimesOutWithoutThePrompt()
        {
            TerminalShell shell = Login(new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 1000 });
            try
            {
                shell.SendCommand("sleep 3");
                TerminalException e = Assert.Throws<TerminalException>(() => shell.ReadToEnd());
                Assert.Equal(TerminalExceptionStatus.Timeout, e.Status);
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void PromptIsRequiredBeforeReading()
        {
            TelnetClient client = new TelnetClient("127.0.0.1", TelnetPort) { Timeout = 20000 };
            TerminalShell shell = client.CreateShell();
            try
            {
                Assert.Throws<InvalidOperationException>(() => shell.ReadToEnd());
                Assert.Throws<ArgumentException>(() => shell.SendCommand("bad\x01command"));
            }
            finally
            {
                shell.Close();
            }
        }

        // A server of the test's own that negotiates the terminal type, window size and echo.
        [Fact]
        public void NegotiatesTerminalTypeWindowSizeAndEcho()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, FakeServerPort);
            listener.Start();
            try
            {
                List<byte> received = new List<byte>();
                Thread server = new Thread(() =>
                {
                    using (Socket s = listener.AcceptSocket())
                    {
                        s.ReceiveTimeout = 5000;
                        // DO TTYPE, DO NAWS, WILL ECHO, DO LINEMODE (refused), then ask for the terminal type
                        s.Send(new byte[] { 255, 253, 24, 255, 253, 31, 255, 251, 1, 255, 253, 34, 255, 250, 24, 1, 255, 240 });
                        s.Send(Encoding.ASCII.GetBytes("login: "));
                        byte[] buffer = new byte[256];
                        int deadline = Environment.TickCount + 5000;
                        while (Environment.TickCount < deadline && !Ends(received, 255, 240, 2))
                        {
                            int n = s.Receive(buffer);
                            if (n <= 0) break;
                            for (int i = 0; i < n; i++) received.Add(buffer[i]);
                        }
                    }
                });
                server.Start();
                TelnetClient client = new TelnetClient("127.0.0.1", FakeServerPort) { Timeout = 5000 };
                TerminalShell shell = client.CreateShell();
                Assert.Equal("login: ", shell.ReadToEnd("login:"));
                shell.SendBreak(0);
                server.Join(6000);
                shell.Close();
                byte[] got = received.ToArray();
                Assert.True(Contains(got, 255, 253, 1), "client asks DO ECHO");
                Assert.True(Contains(got, 255, 251, 24), "WILL TTYPE");
                Assert.True(Contains(got, 255, 251, 31), "WILL NAWS");
                Assert.True(Contains(got, 255, 250, 31, 0, 80, 0, 25, 255, 240), "NAWS 80x25");
                Assert.True(Contains(got, 255, 252, 34), "WONT LINEMODE");
                Assert.True(Contains(got, 255, 243), "BREAK");
                byte[] ttype = new byte[] { 255, 250, 24, 0 };
                Assert.True(Contains(got, Concat(ttype, Encoding.ASCII.GetBytes("DEC-VT100"), new byte[] { 255, 240 })), "TTYPE IS DEC-VT100");
            }
            finally
            {
                listener.Stop();
            }
        }

        static bool Ends(List<byte> data, params byte[] unused)
        {
            byte[] a = data.ToArray();
            return Contains(a, Concat(Encoding.ASCII.GetBytes("DEC-VT100"), new byte[] { 255, 240 })) && Contains(a, 255, 250, 31) && Contains(a, 255, 243);
        }

        static byte[] Concat(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] p in parts) all.AddRange(p);
            return all.ToArray();
        }

        static bool Contains(byte[] data, params byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return true;
            }
            return false;
        }
    }

    // The licence manager's checked state, set by reflection from the test's own code.
    internal static class Licence
    {
        internal static void Set(int state)
        {
            typeof(UltimateLicenseManager).GetField("licenseState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, state);
        }
    }
}

namespace ComponentPro.Terminal.Tests
{
    // Telnet over TLS (implicit) through tests/hosts/stunnel (127.0.0.1:13524, in front of the telnetd host).
    public class TelnetTlsTests
    {
        const int TlsPort = 13524;

        public TelnetTlsTests()
        {
            Licence.Set(1);
        }

        [Fact]
        public void UnknownCertificateIsRefusedThenTrustedOneLogsIn()
        {
            TelnetClient client = new TelnetClient("127.0.0.1", TlsPort, ComponentPro.Net.SecurityMode.Implicit) { Timeout = 20000 };
            Exception refused = Assert.ThrowsAny<Exception>(() => client.CreateShell());
            Assert.Contains("unknown certificate authority", refused.ToString());

            Trust.Certificate("/tmp/cp-stunnel/cert.pem", "127.0.0.1");
            TerminalShell shell = TelnetTests.Login(client);
            try
            {
                Assert.Equal("over tls", shell.ExecuteCommand("echo over tls").Trim());
            }
            finally
            {
                shell.Close();
            }
        }
    }

    // The test trusts the host's self-signed certificate as a user accepting it once would: the host name with the
    // certificate's hash joins the verifier's accepted certificates (set by reflection from the test's own code).
    internal static class Trust
    {
        internal static void Certificate(string path, string host)
        {
            byte[] hash = new System.Security.Cryptography.X509Certificates.X509Certificate2(path).GetCertHash();
            Type validator = typeof(ComponentPro.Net.WebProxyEx).Assembly.GetType("ComponentPro.Security.CertificateReceivedValidator");
            System.Collections.Hashtable accepted = (System.Collections.Hashtable)validator.GetField("acceptedCertificates", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            accepted[host + ":" + Convert.ToBase64String(hash)] = true;
        }
    }
}
