using System;
using ComponentPro.Licensing.Ssh;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // SshClient against tests/hosts/openssh (sshd on 127.0.0.1:13022, user cpsftp / cpsftp-pw).
    public class SshTests
    {
        const int SshPort = 13022;

        public SshTests()
        {
            Licence.Set(1);
        }

        static SshClient Connect()
        {
            SshClient client = new SshClient();
            client.HostKeyVerifying += (sender, e) => e.Accept = true;
            client.Connect("127.0.0.1", SshPort);
            client.Authenticate("cpsftp", "cpsftp-pw");
            return client;
        }

        [Fact]
        public void RefusedLicenceStopsTheClient()
        {
            Licence.Set(0);
            Assert.Throws<UltimateLicenseException>(() => new SshClient());
        }

        [Fact]
        public void ExecRunsACommandWithItsOutputAndExitStatus()
        {
            using (SshClient client = Connect())
            {
                TerminalShell shell = client.CreateShell("echo out; echo err >&2; exit 7");
                Assert.Equal("out", shell.ReadToEnd().Trim());
                Assert.Equal(7, shell.GetExitCode());
                shell.Close();
            }
        }

        [Fact]
        public void ShellDetectsTheShellAndReadsExitCodes()
        {
            using (SshClient client = Connect())
            {
                TerminalShell shell = client.CreateShell(true);
                Assert.True(shell.AutoProcessing);
                Assert.Equal("a b", shell.ExecuteCommand("echo a b").Trim());
                Assert.Equal(0, shell.GetExitCode());
                shell.ExecuteCommand("ls /nonexistent");
                Assert.Equal(2, shell.GetExitCode());
                shell.Close();
            }
        }

        [Fact]
        public void AsyncConnectKeyAuthenticationAndExec()
        {
            using (SshClient client = new SshClient())
            {
                client.HostKeyVerifying += (sender, e) => e.Accept = true;
                client.ConnectAsync("127.0.0.1", SshPort).Wait();
                client.Authenticate("cpsftp", new SecureShellPrivateKey("/tmp/cp-openssh/client_ed25519", null));
                TerminalShell shell = client.CreateShellAsync("echo key").Result;
                Assert.Equal("key", shell.ReadToEnd().Trim());
                shell.Close();
            }
        }

        [Fact]
        public void KeyboardInteractiveAuthenticationAnswersThePrompts()
        {
            using (SshClient client = new SshClient())
            {
                client.HostKeyVerifying += (sender, e) => e.Accept = true;
                client.Connect("127.0.0.1", SshPort);
                int prompts = 0;
                client.Authenticate("cpsftp", null, (sender, e) =>
                {
                    foreach (KeyboardInteractiveRequest request in e.Requests)
                    {
                        prompts++;
                        request.Response = "cpsftp-pw";
                    }
                });
                Assert.True(prompts > 0);
                TerminalShell shell = client.CreateShell("echo kbd");
                Assert.Equal("kbd", shell.ReadToEnd().Trim());
                shell.Close();
            }
        }

        // A second client runs its channels on the first one's SSH session.
        [Fact]
        public void ReusesAnotherClientsConnection()
        {
            using (SshClient first = Connect())
            using (SshClient second = new SshClient())
            {
                second.ReuseConnection(first);
                TerminalShell shell = second.CreateShell("echo shared");
                Assert.Equal("shared", shell.ReadToEnd().Trim());
                shell.Close();
                second.KeepAlive();
            }
        }

        [Fact]
        public void UnacceptedHostKeyAndWrongPasswordFail()
        {
            using (SshClient client = new SshClient())
            {
                Assert.Throws<SecureShellException>(() => client.Connect("127.0.0.1", SshPort));
            }
            using (SshClient client = new SshClient())
            {
                client.HostKeyVerifying += (sender, e) => e.Accept = true;
                client.Connect("127.0.0.1", SshPort);
                Assert.ThrowsAny<Exception>(() => client.Authenticate("cpsftp", "wrong"));
            }
        }

        // A local port forward through the openssh host to the telnetd host: a Telnet session runs through it.
        [Fact]
        public void TunnelForwardsALocalPortToTheTelnetHost()
        {
            using (SshClient client = Connect())
            {
                SshTunnel tunnel = new SshTunnel(client, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 13650), "127.0.0.1", TelnetTests.TelnetPort);
                try
                {
                    TerminalShell shell = TelnetTests.Login(new TelnetClient("127.0.0.1", 13650) { Timeout = 20000 });
                    Assert.Equal("through", shell.ExecuteCommand("echo through").Trim());
                    shell.Close();
                }
                finally
                {
                    tunnel.Close();
                }
                Assert.ThrowsAny<Exception>(() => new TelnetClient("127.0.0.1", 13650) { Timeout = 2000 }.CreateShell());
            }
        }

        // The server cannot reach the target: the forwarded connection is closed at once, the tunnel stays up.
        [Fact]
        public void TunnelClosesAConnectionTheServerCannotForward()
        {
            using (SshClient client = Connect())
            {
                SshTunnel tunnel = new SshTunnel(client, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 13652), "127.0.0.1", 13699);
                try
                {
                    using (var socket = new System.Net.Sockets.TcpClient("127.0.0.1", 13652))
                    {
                        socket.ReceiveTimeout = 10000;
                        Assert.Equal(0, socket.GetStream().Read(new byte[16], 0, 16));
                    }
                    Assert.Equal("still", client.CreateShell("echo still").ReadToEnd().Trim());
                }
                finally
                {
                    tunnel.Close();
                }
            }
        }
    }
}
