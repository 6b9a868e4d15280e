using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // Debian's ssh client logs into the server transport (c_hn over c_ep) on 127.0.0.1:14022: key exchange with an
    // ed25519 host key, aes-ctr with hmac-sha2, then password and public-key logins and a refused password.
    public class OpenSshLoginTests : IDisposable
    {
        private const int Port = 14022;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "sftpserver-tests-" + Guid.NewGuid().ToString("N"));
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
        private readonly Provider provider;

        public OpenSshLoginTests()
        {
            Directory.CreateDirectory(folder);
            Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + Path.Combine(folder, "host"));
            Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + Path.Combine(folder, "client"));
            provider = new Provider(new SecureShellPrivateKey(Path.Combine(folder, "host"), null),
                File.ReadAllText(Path.Combine(folder, "client.pub")).Split(' ')[1]);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
            Directory.Delete(folder, true);
        }

        private void Accept()
        {
            try
            {
                for (int index = 0; ; index++)
                    new c_hn(listener.AcceptSocket(), typeof(object), 0, index, provider).c_8db45fd4();
            }
            catch (SocketException)
            {
            }
        }

        private static string Run(string program, string arguments, string password = null)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true
            };
            if (password != null)
            {
                // ssh reads the password from an askpass program when told to.
                string askpass = Path.Combine(Path.GetTempPath(), "askpass-" + Guid.NewGuid().ToString("N") + ".sh");
                File.WriteAllText(askpass, "#!/bin/sh\necho '" + password + "'\n");
                Process.Start("chmod", "+x " + askpass).WaitForExit();
                start.EnvironmentVariables["SSH_ASKPASS"] = askpass;
                start.EnvironmentVariables["SSH_ASKPASS_REQUIRE"] = "force";
                start.EnvironmentVariables["DISPLAY"] = ":0";
            }
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEndAsync().Result + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(30000), "the client did not finish: " + output);
                return output;
            }
        }

        private string Ssh(string options, string password = null)
        {
            return Run("ssh", "-v -p " + Port + " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o BatchMode=" +
                (password == null ? "yes" : "no") + " -o NumberOfPasswordPrompts=1 " + options + " test@127.0.0.1 true", password);
        }

        [Fact]
        public void PasswordLoginIsAcceptedAfterTheKeyExchangeAndAWrongOneRefused()
        {
            string output = Ssh("-o PreferredAuthentications=password", "secret");
            Assert.Contains("SSH2_MSG_NEWKEYS received", output);
            Assert.Contains("Authenticated to 127.0.0.1", output);

            output = Ssh("-o PreferredAuthentications=password", "wrong");
            Assert.DoesNotContain("Authenticated to", output);
            Assert.Contains("Permission denied", output);
        }

        [Fact]
        public void EachKeyExchangeAndPublicKeyLoginWork()
        {
            foreach (string kex in new[] { "curve25519-sha256@libssh.org", "ecdh-sha2-nistp256", "diffie-hellman-group14-sha256" })
            {
                string output = Ssh("-o KexAlgorithms=" + kex + " -o Ciphers=aes256-ctr -o MACs=hmac-sha2-512 -o PreferredAuthentications=publickey -o IdentitiesOnly=yes -i " + Path.Combine(folder, "client"));
                Assert.Contains("kex: algorithm: " + kex, output);
                Assert.Contains("Authenticated to 127.0.0.1", output);
            }
        }

        // The server's configuration as the transport asks for it: algorithms, the host key, and the users.
        private class Provider : c_by, c_cg, c_bz
        {
            private readonly SecureShellPrivateKey hostKey;
            private readonly string clientKey;

            public Provider(SecureShellPrivateKey hostKey, string clientKey)
            {
                this.hostKey = hostKey;
                this.clientKey = clientKey;
            }

            public c_bz c_3bce2c74(c_hn connection) { return this; }
            public c_cg c_3abd82e1() { return this; }
            public int[] c_51f2aa72() { return new int[0]; }
            public string[] c_e51aaf36() { return new[] { "curve25519-sha256@libssh.org", "ecdh-sha2-nistp256", "diffie-hellman-group14-sha256" }; }
            public string[] c_f3111a38() { return new[] { "ssh-ed25519" }; }
            public string[] c_f3111a35() { return new[] { "aes128-ctr", "aes256-ctr" }; }
            public string[] c_f3111a36() { return new[] { "hmac-sha2-256", "hmac-sha2-512" }; }
            public string[] c_f3111a3b() { return new[] { "none" }; }
            public c_t c_93c756d2(string algorithm) { return new c_t(hostKey, algorithm); }
            public bool c_5fafbec2(int keySize, out DiffieHellmanParameters parameters) { parameters = default(DiffieHellmanParameters); return false; }

            public bool c_6d86317c(string serviceName, EndPoint endPoint, string userName, string hostName) { return false; }
            public bool c_67fb114b(string serviceName, string userName) { return true; }
            public c_cb c_f53f9c4d(string serviceName, string userName, EndPoint endPoint) { return null; }
            public c_cd c_c0db6906(string serviceName, string userName, EndPoint endPoint) { return null; }
            public c_cb c_f602893b(string serviceName, string userName, EndPoint endPoint, SecureShellPublicKey publicKey)
            {
                return c_44eadc0f(serviceName, userName, endPoint, publicKey) ? new User() : null;
            }
            public bool c_44eadc0f(string serviceName, string userName, EndPoint endPoint, SecureShellPublicKey publicKey)
            {
                return publicKey.Fingerprint.ToString() == new SecureShellPublicKey(Convert.FromBase64String(clientKey)).Fingerprint.ToString();
            }
            public c_cb c_f080c371(string serviceName, string userName, EndPoint endPoint, string password)
            {
                return userName == "test" && password == "secret" ? new User() : null;
            }
            public string[] c_7b4d9b64(string serviceName, string userName, EndPoint endPoint) { return new[] { "password", "publickey" }; }
        }

        private class User : c_cb
        {
            public object c_4e057005() { return "test"; }
            public bool c_e5f89991(string host, int port, Action<c_ch> callback) { return false; }
            public c_ch c_b0620b57(string name, string data, out string message) { message = null; return null; }
        }
    }
}
