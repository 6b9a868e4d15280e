using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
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
        public void TerminalControlLeavesTheHostKeyToItsHandler()
        {
            using (SshTerminalControl control = new SshTerminalControl())
            {
                // the handler accepts only a key it knows, which is not this host's
                control.HostKeyVerifying += (sender, e) => { if (e.HostKey == "known") e.Accept = true; };
                SecureShellException error = Assert.Throws<SecureShellException>(() => control.Connect("127.0.0.1", SshPort));
                Assert.Equal(SecureShellExceptionStatus.HostKeyRejected, error.Status);
            }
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

        // A second Connect or Authenticate on a working session is refused and leaves the session working.
        [Fact]
        public void SecondConnectOrAuthenticateLeavesTheSessionWorking()
        {
            using (SshClient client = Connect())
            {
                Assert.Throws<InvalidOperationException>(() => client.Connect("127.0.0.1", SshPort));
                Assert.Throws<InvalidOperationException>(() => client.Authenticate("cpsftp", "cpsftp-pw"));
                TerminalShell shell = client.CreateShell("echo still");
                Assert.Equal("still", shell.ReadToEnd().Trim());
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

        // Two connections at once through one tunnel (100,000 and 5,000 bytes) to a server of the test's own that
        // answers each with its bytes reversed, in 100 rounds: each is answered intact, and the tunnel works after.
        [Fact]
        public void TunnelCarriesTwoConnectionsAtOnce()
        {
            TcpListener target = new TcpListener(IPAddress.Loopback, 13654);
            target.Start();
            List<Socket> answered = new List<Socket>();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket accepted = target.AcceptSocket();
                        ThreadPool.QueueUserWorkItem(_ => Reverse(accepted, answered));
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }) { IsBackground = true }.Start();
            using (SshClient client = Connect())
            {
                SshTunnel tunnel = new SshTunnel(client, new IPEndPoint(IPAddress.Loopback, 13653), "127.0.0.1", 13654);
                try
                {
                    for (int round = 0; round < 100; round++)
                    {
                        Task<bool> large = Task.Run(() => ThroughTunnel(100000));
                        Task<bool> small = Task.Run(() => ThroughTunnel(5000));
                        Assert.True(large.Result && small.Result, "round " + round);
                    }
                    Assert.True(ThroughTunnel(1000));
                }
                finally
                {
                    tunnel.Close();
                    target.Stop();
                    lock (answered)
                        answered.ForEach(socket => socket.Close());
                }
            }
        }

        // The target reads a length and that many bytes and answers them reversed; it leaves its end open until the
        // test ends, so the client closes first (which keeps the rounds short).
        static void Reverse(Socket socket, List<Socket> answered)
        {
            lock (answered)
                answered.Add(socket);
            try
            {
                socket.ReceiveTimeout = 5000;
                BinaryReader reader = new BinaryReader(new NetworkStream(socket));
                byte[] data = reader.ReadBytes(reader.ReadInt32());
                Array.Reverse(data);
                socket.Send(data);
            }
            catch (Exception)
            {
                // the test ended
            }
        }

        static bool ThroughTunnel(int length)
        {
            byte[] request = new byte[4 + length];
            new Random(length).NextBytes(request);
            BitConverter.GetBytes(length).CopyTo(request, 0);
            using (TcpClient socket = new TcpClient("127.0.0.1", 13653) { ReceiveTimeout = 5000, SendTimeout = 5000 })
            {
                socket.GetStream().Write(request, 0, request.Length);
                byte[] answer = new BinaryReader(socket.GetStream()).ReadBytes(length);
                return answer.SequenceEqual(request.Skip(4).Reverse());
            }
        }
    }
}
