/*
 * Drives SecureShellConnection against a local OpenSSH server: negotiate, authenticate by
 * password, public key or keyboard-interactive, then open session channels to run commands or a
 * shell. Every test negotiates before authenticating and authenticates before opening a channel.
 * Connect does the first step and each test does the rest. Output is read until Receive returns 0
 * and is decoded as UTF-8.
 */
using System.IO;
using System.Text;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// The SSH client core against tests/hosts/openssh (sshd on 127.0.0.1:13022, user cpsftp, its client keys in
    /// /tmp/cp-openssh).
    /// </summary>
    public class SecureShellTests
    {
        public const string Host = "127.0.0.1";
        public const int Port = 13022;
        public const string User = "cpsftp";
        public const string Password = "cpsftp-pw";

        /// <summary>
        /// Each non-null argument replaces the whole list for that algorithm kind with one entry,
        /// so negotiation must agree on it or fail; a null argument leaves the config's default
        /// list.
        /// </summary>
        static SecureShellConnection Connect(string kex = null, string hostKey = null, string cipher = null, string mac = null)
        {
            SecureShellConfig config = new SecureShellConfig();
            if (kex != null) config.KeyExchangeAlgorithms = new[] { kex };
            if (hostKey != null) config.HostKeyAlgorithms = new[] { hostKey };
            if (cipher != null) config.EncryptionAlgorithms = new[] { cipher };
            if (mac != null) config.MacAlgorithms = new[] { mac };
            SecureShellConnection connection = new SecureShellConnection(Host, Port) { Parameters = config, Timeout = 20000 };
            connection.Negotiate();
            return connection;
        }

        static string Exec(SecureShellConnection connection, string command)
        {
            // Receive returns 0 once the command's output ends, and the channel is shut down only
            // after that, so the whole output is collected.
            SecureShellChannel channel = connection.OpenSession();
            channel.RequestExec(command);
            MemoryStream output = new MemoryStream();
            byte[] buffer = new byte[4096];
            int n;
            while ((n = channel.Receive(buffer, 0, buffer.Length)) > 0)
                output.Write(buffer, 0, n);
            channel.Shutdown();
            return Encoding.UTF8.GetString(output.ToArray());
        }

        [Theory]
        [InlineData("curve25519-sha256", "ssh-ed25519", "aes128-ctr", "hmac-sha2-256")]
        [InlineData("ecdh-sha2-nistp256", "ecdsa-sha2-nistp256", "aes256-ctr", "hmac-sha2-512")]
        [InlineData("diffie-hellman-group14-sha256", "rsa-sha2-256", "aes192-ctr", "hmac-sha1")]
        [InlineData("curve25519-sha256", "rsa-sha2-512", "aes256-gcm@openssh.com", "hmac-sha2-256")]
        [InlineData("curve25519-sha256", "ssh-ed25519", "aes128-gcm@openssh.com", "hmac-sha2-256")]
        public void PasswordAuthenticationAndExecOverEachAlgorithm(string kex, string hostKey, string cipher, string mac)
        {
            using (SecureShellConnection connection = Connect(kex, hostKey, cipher, mac))
            {
                // The server's identification string is available once Negotiate has run, before
                // authentication.
                Assert.StartsWith("SSH-2.0-OpenSSH", connection.ServerIdentification);
                connection.Authenticate(User, Password);
                // The remote shell expands $USER, so the output shows the command ran as the
                // authenticated user.
                Assert.Equal("hello cpsftp\n", Exec(connection, "echo hello $USER"));
                connection.Disconnect();
            }
        }

        [Fact]
        public void ShellOnPseudoTerminalRunsCommandsAndReportsExitStatus()
        {
            using (SecureShellConnection connection = Connect())
            {
                connection.Authenticate(User, Password);
                SecureShellChannel channel = connection.OpenSession();
                // The terminal starts at 100 columns by 30 rows and is resized to 120 by 40 after
                // the shell starts; stty size prints rows then columns, so "40 120" shows that the
                // resize reached the server.
                channel.RequestPseudoTerminal("vt100", 100, 30);
                channel.RequestShell();
                channel.SetTerminalSize(120, 40);
                byte[] input = Encoding.ASCII.GetBytes("echo \"T=$TERM\"; stty size; exit 7\n");
                channel.Send(input, 0, input.Length);
                StringBuilder output = new StringBuilder();
                byte[] buffer = new byte[4096];
                int n;
                // Output keeps arriving until the shell exits, after which the channel reports
                // exit status 7.
                while ((n = channel.Receive(buffer, 0, buffer.Length)) > 0)
                    output.Append(Encoding.UTF8.GetString(buffer, 0, n));
                Assert.Contains("T=vt100", output.ToString());
                Assert.Contains("40 120", output.ToString());
                Assert.Equal(7u, channel.ExitStatus.ExitCode);
            }
        }

        [Fact]
        public void IdleConnectionOutlivesTheTimeout()
        {
            // The 1500 ms timeout is shorter than the 2500 ms sleep, so the connection must
            // survive an idle period longer than its timeout and still run a command after
            // KeepAlive.
            using (SecureShellConnection connection = new SecureShellConnection(Host, Port) { Timeout = 1500 })
            {
                connection.Negotiate();
                connection.Authenticate(User, Password);
                System.Threading.Thread.Sleep(2500);
                connection.KeepAlive();
                Assert.Equal("ok\n", Exec(connection, "echo ok"));
            }
        }

        [Fact]
        public void LargeOutputCrossesTheWindow()
        {
            using (SecureShellConnection connection = Connect())
            {
                connection.Authenticate(User, Password);
                // One million zero bytes decode to one million UTF-8 chars, so Length equals the
                // byte count, and a partial read cannot pass.
                Assert.Equal(1000000, Exec(connection, "head -c 1000000 /dev/zero").Length);
            }
        }

        [Fact]
        public void BadPasswordIsReported()
        {
            using (SecureShellConnection connection = Connect())
            {
                // Disabling the keyboard-interactive fallback leaves only the password method, so
                // the wrong password must fail with AuthenticationFailed.
                connection.Options = SecureShellConnectionOptions.DisableKeyboardInteractiveWithPassword;
                SecureShellException ex = Assert.Throws<SecureShellException>(() => connection.Authenticate(User, "wrong"));
                Assert.Equal(SecureShellExceptionStatus.AuthenticationFailed, ex.Status);
            }
        }

        [Theory]
        [InlineData("/tmp/cp-openssh/client_rsa.pem", null)]
        [InlineData("/tmp/cp-openssh/client_ecdsa_enc.pem", "key-pass")]
        [InlineData("/tmp/cp-openssh/client_ed25519", null)]
        public void PublicKeyAuthentication(string keyFile, string passphrase)
        {
            using (SecureShellConnection connection = Connect())
            {
                // The three key files cover an RSA PEM key, a passphrase-protected ECDSA PEM key
                // and an ed25519 key.
                connection.Authenticate(User, new SecureShellPrivateKey(keyFile, passphrase));
                Assert.Equal("ok\n", Exec(connection, "echo ok"));
            }
        }

        [Fact]
        public void KeyboardInteractiveAnswersThePrompt()
        {
            using (SecureShellConnection connection = Connect())
            {
                string prompt = null;
                // No password is passed, so authentication goes through the handler, which records
                // the first prompt and answers it; "assword" matches either capitalisation.
                connection.Authenticate(User, null, null, false, (sender, e) =>
                {
                    prompt = e.Requests[0].Prompt;
                    e.Requests[0].Response = Password;
                }, null);
                Assert.Contains("assword", prompt);
                Assert.True(connection.IsAuthenticated);
            }
        }

        [Fact]
        public void FailingSubsystemRequestThrowsCommandFailed()
        {
            using (SecureShellConnection connection = Connect())
            {
                connection.Authenticate(User, Password);
                SecureShellChannel channel = connection.OpenSession();
                // The server refuses an unknown subsystem, and the request reports this as
                // CommandFailed.
                SecureShellException ex = Assert.Throws<SecureShellException>(() => channel.RequestSubsystem("no-such-subsystem"));
                Assert.Equal(SecureShellExceptionStatus.CommandFailed, ex.Status);
            }
        }
    }
}
