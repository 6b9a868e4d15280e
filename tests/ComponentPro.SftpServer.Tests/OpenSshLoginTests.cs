/*
 * Starts OpenSSH clients as child processes against SftpSshServer and checks what they print, the
 * files they leave on disk, and the server events they trigger. Each instance builds a temporary
 * folder, a client key pair made with ssh-keygen, a new host key, a user "test" with password
 * "secret", and an SFTP listener on 14022. The static Start and Run helpers, which the SCP tests
 * also use, supply the password through an askpass script. They capture stdout and stderr and
 * leave the exit code in LastExitCode. Tests attach their event handlers to the running server
 * before starting a client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using Xunit;

// One test at a time: Mono's test host crashed now and then under load while tests of this assembly ran openssh clients side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.SftpServer.Tests
{
    // Debian's ssh client logs into SftpSshServer on 127.0.0.1:14022, set up as program 135 sets it up (a host key
    // in HostKeyStorage, a user with a home folder, OpenPort, Start): key exchange, password and public-key logins,
    // a refused password, the login events, ClosePort and Stop.
    public class OpenSshLoginTests : IDisposable
    {
        private const int Port = 14022;
        /// <summary>
        /// The same endpoint is used to open ports in the constructor and in the tests that reopen
        /// one.
        /// </summary>
        private static readonly System.Net.IPEndPoint Loopback = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, Port);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "sftpserver-tests-" + Guid.NewGuid().ToString("N"));
        private readonly SftpSshServer server = new SftpSshServer();
        private readonly List<string> events = new List<string>();

        public OpenSshLoginTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "root"));
            // An RSA key pair without a passphrase, written as client and client.pub; the
            // public-key test reads client.pub and passes client to ssh with -i.
            Run("ssh-keygen", "-q -t rsa -b 2048 -N \"\" -f " + Path.Combine(folder, "client"));
            SecureShellPrivateKey hostKey = SecureShellPrivateKey.Create(SecureShellHostKeyAlgorithm.SSH2_RSA, 2048);
            hostKey.Save(Path.Combine(folder, "host.key"), "pass", SecureShellPrivateKeyFormat.FileSsh2);
            server.HostKeyStorage.Add(new SecureShellPrivateKey(Path.Combine(folder, "host.key"), "pass"));
            // The user's home is the root folder, so remote paths such as "/a.txt" map to
            // root/a.txt.
            server.Users.Add(new FileServerUser("test", "secret", Path.Combine(folder, "root")));
            server.OpenPort(Loopback, FileServerProtocol.SFTP);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>The exit code of the last client Run waited for (the tests run one at a time).</summary>
        internal static int LastExitCode;

        /// <summary>Starts a client with its input, output and errors redirected (the password given by askpass).</summary>
        internal static Process Start(string program, string arguments, string password = null)
        {
            // All three streams are redirected, and shell execution is off because redirection
            // requires it.
            ProcessStartInfo start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true
            };
            if (password != null)
            {
                // ssh reads the password from an askpass program when told to.
                string askpass = Path.Combine(Path.GetTempPath(), "askpass-" + Guid.NewGuid().ToString("N") + ".sh");
                // The script prints the password wrapped in single quotes.
                File.WriteAllText(askpass, "#!/bin/sh\necho '" + password + "'\n");
                Process.Start("chmod", "+x " + askpass).WaitForExit();
                start.EnvironmentVariables["SSH_ASKPASS"] = askpass;
                // The "force" value makes ssh call the askpass program even without a terminal;
                // DISPLAY is set as well.
                start.EnvironmentVariables["SSH_ASKPASS_REQUIRE"] = "force";
                start.EnvironmentVariables["DISPLAY"] = ":0";
            }
            return Process.Start(start);
        }

        internal static string Run(string program, string arguments, string password = null, string input = null)
        {
            using (Process process = Start(program, arguments, password))
            {
                if (input != null)
                    process.StandardInput.Write(input);
                // Standard input is closed after the script is written, so the client sees end of
                // input. An interactive client therefore stops after the last scripted line.
                process.StandardInput.Close();
                // Both streams are drained at the same time, before the wait, so a client that
                // fills one pipe cannot block while the other goes unread.
                var standardOutput = process.StandardOutput.ReadToEndAsync();
                var standardError = process.StandardError.ReadToEndAsync();
                // A client that hangs is ended, so a fault cannot stall the run.
                if (!process.WaitForExit(60000))
                    process.Kill();
                // After a Kill the process gets 5 more seconds to exit; otherwise the test fails
                // here instead of hanging.
                Assert.True(process.WaitForExit(5000) && process.HasExited, "the client did not finish");
                LastExitCode = process.ExitCode;
                // Stderr follows stdout, so the -v debug lines and scp's error lines can be
                // searched in the same string.
                return standardOutput.Result + standardError.Result;
            }
        }

        private string Ssh(string options, string password = null)
        {
            // Without a password, BatchMode=yes stops ssh from prompting. With one, prompts go to
            // askpass, and NumberOfPasswordPrompts=1 makes a wrong password fail after a single
            // try. The remote command is "true".
            return Run("ssh", "-v -p " + Port + " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o BatchMode=" +
                (password == null ? "yes" : "no") + " -o NumberOfPasswordPrompts=1 " + options + " test@127.0.0.1 true", password);
        }

        [Fact]
        public void PasswordLoginIsAcceptedAfterTheKeyExchangeAndAWrongOneRefused()
        {
            server.PreAuthentication += (sender, e) =>
            {
                // A PreAuthentication handler offers only what it accepts: nothing for another user.
                lock (events)
                    events.Add("pre " + e.UserName);
                // Only "test" is offered methods; the "other" login below gets nothing and ends
                // with Permission denied.
                if (e.UserName == "test")
                    e.Accept(e.AllowedMethods);
            };
            server.Disconnected += (sender, e) =>
            {
                lock (events)
                    events.Add("disconnected");
            };
            server.Config.Banner = "Welcome to the test server";
            string output = Ssh("-o PreferredAuthentications=password", "secret");
            Assert.Contains("Welcome to the test server", output);
            // The -v output shows the key exchange completing before authentication, and
            // rsa-sha2-256 being used as the host key signature.
            Assert.Contains("SSH2_MSG_NEWKEYS received", output);
            Assert.Contains("kex: host key algorithm: rsa-sha2-256", output);
            Assert.Contains("Authenticated to 127.0.0.1", output);

            // The password asked as a keyboard-interactive prompt.
            Assert.Contains("Authenticated to 127.0.0.1", Ssh("-o PreferredAuthentications=keyboard-interactive", "secret"));

            output = Ssh("-o PreferredAuthentications=password", "wrong");
            Assert.DoesNotContain("Authenticated to", output);
            Assert.Contains("Permission denied", output);
            // This call omits BatchMode, so askpass still supplies "secret", but the user name is
            // not "test".
            Assert.Contains("Permission denied", Run("ssh", "-p " + Port + " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o NumberOfPasswordPrompts=1 other@127.0.0.1 true", "secret"));
            // The Disconnected event can fire after the client has already exited, so the pause
            // gives it time to be recorded.
            System.Threading.Thread.Sleep(500);
            lock (events)
            {
                Assert.Contains("pre test", events);
                Assert.Contains("disconnected", events);
            }
        }

        [Fact]
        public void EachKeyExchangeAndAPublicKeyAcceptedByTheAuthenticationEventWork()
        {
            // Public keys are checked by the Authentication event, once the configuration allows them.
            server.Config.AllowedAuthenticationMethods = AuthenticationMethods.Password | AuthenticationMethods.PublicKey;
            // A .pub line reads "type base64 comment", so the second field is the base64 key blob.
            string clientKey = File.ReadAllText(Path.Combine(folder, "client.pub")).Split(' ')[1];
            server.Authentication += (sender, e) =>
            {
                // Fingerprints are compared as strings, and the login is accepted as the
                // configured user "test".
                if (e.Key != null && e.Key.Fingerprint.ToString() == new SecureShellPublicKey(Convert.FromBase64String(clientKey)).Fingerprint.ToString())
                    e.Accept(e.Users["test"]);
            };
            // Each exchange algorithm runs as its own login, with the cipher, the MAC and the
            // public-key method held fixed.
            foreach (string kex in new[] { "curve25519-sha256", "ecdh-sha2-nistp256", "diffie-hellman-group14-sha256", "diffie-hellman-group-exchange-sha256" })
            {
                string output = Ssh("-o KexAlgorithms=" + kex + " -o Ciphers=aes256-ctr -o MACs=hmac-sha2-512 -o PreferredAuthentications=publickey -o IdentitiesOnly=yes -i " + Path.Combine(folder, "client"));
                Assert.Contains("kex: algorithm: " + kex, output);
                Assert.Contains("Authenticated to 127.0.0.1", output);
            }
        }

        [Fact]
        public void DirectTcpIpTunnelsToALoopbackServiceThatTunnelRequestedAccepts()
        {
            // An echo service on 127.0.0.1:14023 answers in upper case; ssh -W carries its standard input there.
            TcpListener echo = new TcpListener(System.Net.IPAddress.Loopback, 14023);
            echo.Start();
            // The thread serves one receive of up to 100 bytes per connection. echo.Stop makes
            // AcceptSocket throw, which ends the loop, and IsBackground keeps the thread from
            // holding the process open.
            new System.Threading.Thread(delegate()
            {
                try
                {
                    while (true)
                        using (Socket client = echo.AcceptSocket())
                        {
                            byte[] buffer = new byte[100];
                            int count = client.Receive(buffer);
                            client.Send(System.Text.Encoding.ASCII.GetBytes(System.Text.Encoding.ASCII.GetString(buffer, 0, count).ToUpperInvariant()));
                        }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
            // The Tunneling protocol is opened on the same endpoint that already serves SFTP.
            server.OpenPort(Loopback, FileServerProtocol.Tunneling);
            // Only port 14023 is accepted, so the -W to 14025 is refused and ssh reports "open
            // failed".
            server.TunnelRequested += (sender, e) => e.Accept = e.RemotePort == 14023;
            try
            {
                string options = "-p " + Port + " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o NumberOfPasswordPrompts=1 ";
                Assert.Contains("HELLO THROUGH THE TUNNEL", Run("ssh", options + "-W 127.0.0.1:14023 test@127.0.0.1", "secret", "hello through the tunnel"));
                Assert.Contains("open failed", Run("ssh", options + "-W 127.0.0.1:14025 test@127.0.0.1", "secret", "refused"));
            }
            finally
            {
                echo.Stop();
            }
        }

        [Fact]
        public void SftpListsReadsWritesAndChangesTheUsersFolderWithItsEvents()
        {
            string root = Path.Combine(folder, "root");
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello sftp");
            Directory.CreateDirectory(Path.Combine(root, "secret"));
            File.WriteAllText(Path.Combine(root, "secret", "x.txt"), "hidden");
            File.WriteAllText(Path.Combine(folder, "up.txt"), "uploaded");
            server.FileUploaded += (sender, e) => { lock (events) events.Add("up " + e.Path + " " + e.BytesTransferred); };
            server.FileDownloaded += (sender, e) => { lock (events) events.Add("down " + e.Path + " " + e.BytesTransferred); };
            // PathAccessAuthorization refuses everything under /secret.
            server.PathAccessAuthorization += (sender, e) =>
            {
                if (e.Path.StartsWith("/secret", StringComparison.Ordinal))
                    e.Deny();
            };
            string batch = Path.Combine(folder, "batch");
            // In sftp batch mode a leading "-" lets the command fail without ending the batch. The
            // two /secret commands are therefore refused and the script continues; "cd .." at the
            // root stays at "/".
            File.WriteAllText(batch, "pwd\nls -l\nget a.txt " + Path.Combine(folder, "got.txt") + "\nput " + Path.Combine(folder, "up.txt") +
                " up.txt\nmkdir sub\nrename up.txt sub/moved.txt\nls sub\ncd ..\npwd\n-get secret/x.txt " + Path.Combine(folder, "x.txt") + "\n-mkdir secret/new\nrm sub/moved.txt\nrmdir sub\nls\n");
            string output = Run("sftp", "-P " + Port + " -o BatchMode=no -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -b " + batch + " test@127.0.0.1", "secret");
            Assert.Contains("Remote working directory: /\n", output);
            Assert.Contains("a.txt", output);
            Assert.Contains("sub/moved.txt", output);
            Assert.Contains("remote mkdir \"/secret/new\": Permission denied", output);
            Assert.False(Directory.Exists(Path.Combine(root, "secret", "new")));
            Assert.False(File.Exists(Path.Combine(folder, "x.txt")));
            Assert.Equal("hello sftp", File.ReadAllText(Path.Combine(folder, "got.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "sub")));
            Assert.False(File.Exists(Path.Combine(root, "up.txt")));
            lock (events)
            {
                // "hello sftp" is 10 bytes and "uploaded" is 8, which gives the counts in the
                // events.
                Assert.Contains("down /a.txt 10", events);
                Assert.Contains("up /up.txt 8", events);
            }
        }

        [Fact]
        public void ScpCopiesAFileAndATreeBothWaysOverSftp()
        {
            // OpenSSH's scp speaks SFTP; 3 MB files go through many channel windows each way.
            string tree = Path.Combine(folder, "tree");
            Directory.CreateDirectory(Path.Combine(tree, "inner"));
            // The file is 3 MiB of seeded random data, identical on every run.
            byte[] big = new byte[3 * 1024 * 1024];
            new Random(7).NextBytes(big);
            File.WriteAllBytes(Path.Combine(tree, "inner", "big.bin"), big);
            File.WriteAllText(Path.Combine(tree, "small.txt"), "small");
            string options = "-P " + Port + " -o BatchMode=no -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null ";
            // The upload renews its keys every 1 MB.
            string upload = Run("scp", options + "-v -o RekeyLimit=1M -r " + tree + " test@127.0.0.1:/", "secret");
            // Each run ends with success: the SFTP channel closes with exit status 0.
            Assert.Equal(0, LastExitCode);
            // Splitting on the marker gives one more piece than there are matches. A length
            // greater than 3 means at least three NEWKEYS: the first exchange and at least two
            // renewals.
            Assert.True(upload.Split(new[] { "SSH2_MSG_NEWKEYS received" }, StringSplitOptions.None).Length > 3, upload);
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(folder, "root", "tree", "inner", "big.bin")));
            Assert.Equal("small", File.ReadAllText(Path.Combine(folder, "root", "tree", "small.txt")));
            Run("scp", options + "-r test@127.0.0.1:/tree " + Path.Combine(folder, "back"), "secret");
            Assert.Equal(0, LastExitCode);
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(folder, "back", "inner", "big.bin")));
            // A relative remote path, resolved against the user's home, which is root.
            Run("scp", options + "test@127.0.0.1:tree/small.txt " + Path.Combine(folder, "one.txt"), "secret");
            Assert.Equal(0, LastExitCode);
            Assert.Equal("small", File.ReadAllText(Path.Combine(folder, "one.txt")));
        }

        [Fact]
        public void AClientOfAnotherProtocolVersionIsDisconnected()
        {
            server.ErrorOccurred += (sender, e) => { lock (events) events.Add("error " + e.Error.Message); };
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                // The server sends its identification line first, before it has read the client's.
                Assert.StartsWith("SSH-2.0-", reader.ReadLine());
                byte[] version = System.Text.Encoding.ASCII.GetBytes("SSH-1.5-OldClient\r\n");
                stream.Write(version, 0, version.Length);
                // The server's KEXINIT may come first; then the connection ends.
                client.ReceiveTimeout = 10000;
                byte[] buffer = new byte[4096];
                int total = 0, count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    total += count;
                // The loop ends only when Read returns 0, that is, when the server has closed the
                // connection.
                Assert.Equal(0, count);
            }
            lock (events)
                Assert.Contains("error Protocol version not supported.", events);
        }

        [Fact]
        public void ClosePortAndStopEndTheListening()
        {
            server.ClosePort(Port);
            // With the port closed, the connection is refused and TcpClient throws a
            // SocketException.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", Port));
            // The port is reopened with the SCP protocol, and a plain password login on it still
            // succeeds.
            server.OpenPort(Loopback, FileServerProtocol.SCP);
            Assert.Contains("Authenticated to 127.0.0.1", Ssh("-o PreferredAuthentications=password", "secret"));
            server.Stop();
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", Port));
        }

        [Fact]
        public void ASecondServerOnAPortInUseDoesNotStart()
        {
            // A second program 135 on the same port: its start fails, the first keeps the port.
            using (SftpSshServer second = new SftpSshServer())
            {
                second.OpenPort(Loopback, FileServerProtocol.SFTP);
                // The first server, built by the constructor, still holds the port, so Start on
                // the second server throws; the using block disposes the second server.
                Assert.Throws<SocketException>(() => second.Start());
            }
        }
    }
}
