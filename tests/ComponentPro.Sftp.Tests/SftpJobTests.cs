/*
 * Drives the SFTP and SCP clients against a running OpenSSH host, one scenario per test. Most
 * tests make a fresh folder through SftpHost, fill it with local files, connect, and then check
 * each client call against what is on disk afterwards. The first test instead loads the SftpList
 * sample program by reflection and captures both its console text and its log file. The proxy and
 * re-exchange tests set up their own network paths, and they find free ports by binding port 0 and
 * then releasing it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Tests;
using Xunit;

namespace ComponentPro.Sftp.Tests
{
    /// <summary>The client's jobs against the openssh host, one test a job.</summary>
    [Collection("sftp host")]
    public class SftpJobTests
    {
        [Fact]
        public void ProgramSftpListListsAFolderWithItsEventAndLog()
        {
            string dir = SftpHost.NewFolder("list-test");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // The licence is accepted before the sample's Main runs, because Main builds its own
            // client.
            SftpHost.AcceptLicence();
            Assembly program = Assembly.Load("SftpList");
            // Main is looked up as a non-public static method, so it is invoked with a null target
            // and the argument array wrapped as its only parameter.
            MethodInfo main = program.GetType("ComponentPro.Samples.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string log = AppDomain.CurrentDomain.BaseDirectory + "SftpList.log"; // the program's own path
            // Any log from an earlier run is removed, so the SSH_FXP_OPENDIR check below can only
            // pass on this run's output.
            File.Delete(log);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is redirected for the duration of Main only, and the finally block
            // restores the original writer even if Main throws.
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { new[] { "cpsftp:cpsftp-pw@127.0.0.1:13022" + dir, "/i", "/l" } });
            }
            finally
            {
                Console.SetOut(console);
                // The trace listeners are closed before the log is read, so the file is complete
                // and released. Clearing them keeps later tests from writing into this run's
                // listeners.
                foreach (object listener in ComponentPro.Diagnostics.XTrace.Default.Listeners)
                    ((System.Diagnostics.TraceListener)listener).Close();
                ComponentPro.Diagnostics.XTrace.Default.Listeners.Clear();
            }
            string text = output.ToString();
            Assert.Contains(" Directory of " + dir, text);
            // The size column is right-aligned. For example, a.txt holds "hello", which is 5 bytes
            // and prints as "     5 B".
            Assert.Contains("     5 B a.txt", text);
            Assert.Contains(" sub", text);
            // Two items are expected here: a.txt and the sub folder.
            Assert.Contains("2 items found.", text);
            Assert.Contains("SSH_FXP_OPENDIR", File.ReadAllText(log));
        }

        [Fact]
        public void ListItemReceivedLeavesItemsOutAndAbortsTheListing()
        {
            string dir = SftpHost.NewFolder("event-test");
            File.WriteAllText(Path.Combine(dir, "keep.txt"), "k");
            File.WriteAllText(Path.Combine(dir, "skip.txt"), "s");
            using (ComponentPro.Net.Sftp client = SftpHost.Connect())
            {
                client.SetCurrentDirectory(dir);
                // Skip is set to true only for skip.txt, so that entry is left out while keep.txt
                // is still returned.
                EventHandler<SftpListItemReceivedEventArgs> skip = (sender, e) => e.Skip = e.File.Name == "skip.txt";
                client.ListItemReceived += skip;
                // The listing is cast to FileInfoBase to read the names; exactly one name,
                // keep.txt, should come back.
                Assert.Equal(new[] { "keep.txt" }, client.ListDirectory().Cast<FileInfoBase>().Select(f => f.Name).ToArray());
                // The skip handler is removed first, so the next listing runs only the cancelling
                // handler.
                client.ListItemReceived -= skip;
                client.ListItemReceived += (sender, e) => e.Cancel = true;
                // Setting Cancel on the first received item aborts the whole listing with a
                // FileSystemOperationCanceledException rather than returning a partial list.
                Assert.ThrowsAny<FileSystemOperationCanceledException>(() => client.ListDirectory());
                client.Disconnect();
            }
        }

        [Fact]
        public void BadPasswordIsReported()
        {
            SftpHost.AcceptLicence();
            ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp();
            client.Connect(SftpHost.Host, SftpHost.Port);
            // Connect succeeds here; only the Authenticate call with the wrong password is
            // expected to throw.
            Exception error = Assert.ThrowsAny<Exception>(() => client.Authenticate(SftpHost.User, "wrong"));
            Assert.Contains("Authentication failed", error.Message);
            // A failed authentication leaves the client connected but unauthenticated, which is
            // why Disconnect is still called afterwards.
            Assert.False(client.IsAuthenticated);
            client.Disconnect();
        }

        [Fact]
        public void UploadsAndDownloadsAFileAndReadsItsLengthTimeAndExistence()
        {
            string dir = SftpHost.NewFolder("file-test");
            string local = Path.GetTempFileName();
            // 300000 bytes of a repeating pattern; for example i = 37 gives 259, which wraps to
            // byte 3.
            byte[] data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(local, data);
            using (ComponentPro.Net.Sftp client = SftpHost.Connect())
            {
                client.SetCurrentDirectory(dir);
                Assert.Equal(dir, client.GetCurrentDirectory());
                // A relative name is resolved against the folder set just above, so the file lands
                // in dir.
                client.UploadFile(local, "up.bin");
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "up.bin")));
                Assert.True(client.FileExists("up.bin"));
                Assert.False(client.FileExists("none.bin"));
                Assert.Equal(300000, client.GetFileLength("up.bin"));
                // The server's time is compared with a one-second tolerance, because SFTP
                // attribute times carry whole seconds only.
                Assert.Equal(File.GetLastWriteTime(Path.Combine(dir, "up.bin")), client.GetLastWriteTime("up.bin"), TimeSpan.FromSeconds(1));
                client.SetLastWriteTime("up.bin", new DateTime(2021, 3, 4, 5, 6, 7));
                // Both sides are compared as local times, so the value set is read back unchanged
                // on disk.
                Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), File.GetLastWriteTime(Path.Combine(dir, "up.bin")));
                string back = Path.GetTempFileName();
                // The download uses an absolute remote path, while the upload used a relative one,
                // so both forms are exercised.
                client.DownloadFile(dir + "/up.bin", back);
                Assert.Equal(data, File.ReadAllBytes(back));
                client.Disconnect();
            }
        }

        [Fact]
        public void RenamesAndDeletesFilesMakesSymlinksAndMakesAndRemovesFolders()
        {
            string dir = SftpHost.NewFolder("ops-test");
            File.WriteAllText(Path.Combine(dir, "old.txt"), "x");
            SftpHost.Chown(dir);
            using (ComponentPro.Net.Sftp client = SftpHost.Connect())
            {
                client.Rename(dir + "/old.txt", dir + "/new.txt");
                Assert.True(File.Exists(Path.Combine(dir, "new.txt")));
                client.DeleteFile(dir + "/new.txt");
                Assert.False(File.Exists(Path.Combine(dir, "new.txt")));
                File.WriteAllText(Path.Combine(dir, "target.txt"), "t");
                // The link is created first and the target second, and the local read through
                // link.txt proves the link points at target.txt.
                client.CreateSymlink(dir + "/link.txt", dir + "/target.txt");
                Assert.Equal("t", File.ReadAllText(Path.Combine(dir, "link.txt")));
                // ResolveSymlink returns the target as the full absolute path it was created with.
                Assert.Equal(dir + "/target.txt", client.ResolveSymlink(dir + "/link.txt"));
                client.CreateDirectory(dir + "/made");
                Assert.True(client.DirectoryExists(dir + "/made"));
                client.DeleteDirectory(dir + "/made");
                Assert.False(Directory.Exists(Path.Combine(dir, "made")));
                client.Disconnect();
            }
        }

        [Fact]
        public void SftpAndScpConnectThroughTheirProxy()
        {
            // dante (SOCKS5, 127.0.0.1:11080) and tinyproxy (HTTP CONNECT, 127.0.0.1:18888, tester/secret) of tests/hosts
            string dir = SftpHost.NewFolder("proxy-test");
            File.WriteAllText(Path.Combine(dir, "p.txt"), "proxied");
            // Binding port 0 lets the OS pick a free port; stopping the listener leaves nothing
            // listening there, so a proxy at that port refuses the connection.
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int deadPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            SftpHost.AcceptLicence();
            using (ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp())
            {
                client.Proxy = new WebProxyEx(ProxyType.Socks5, "127.0.0.1", deadPort);
                // The SFTP client reports the refused SOCKS5 proxy as an SftpException whose
                // Status is ConnectionFailed.
                Assert.Equal(SftpExceptionStatus.ConnectionFailed, Assert.Throws<SftpException>(() => client.Connect(SftpHost.Host, SftpHost.Port)).Status);
                client.Proxy = new WebProxyEx(ProxyType.Socks5, "127.0.0.1", 11080);
                client.Connect(SftpHost.Host, SftpHost.Port);
                client.Authenticate(SftpHost.User, SftpHost.Password);
                Assert.True(client.FileExists(dir + "/p.txt"));
                client.Disconnect();
            }
            using (Scp scp = new Scp())
            {
                scp.Proxy = new WebProxyEx(ProxyType.HttpConnect, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", deadPort, new System.Net.NetworkCredential("tester", "secret"));
                // The SCP client, by contrast, surfaces a dead HTTP CONNECT proxy as a
                // ProxySocketException.
                Assert.Throws<ProxySocketException>(() => scp.Connect(SftpHost.Host, SftpHost.Port));
                scp.Proxy = new WebProxyEx(ProxyType.HttpConnect, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", 18888, new System.Net.NetworkCredential("tester", "secret"));
                scp.Connect(SftpHost.Host, SftpHost.Port);
                scp.Authenticate(SftpHost.User, SftpHost.Password);
                string back = Path.GetTempFileName();
                scp.DownloadFile(dir + "/p.txt", back);
                Assert.Equal("proxied", File.ReadAllText(back));
                scp.Disconnect();
            }
        }

        [Fact]
        public void TransfersGoOnAcrossTheServersKeyReExchange()
        {
            // a private sshd of tests/hosts/openssh's user on a free port, with its own config and host key in a temp
            // folder, that starts a key re-exchange after each megabyte (RekeyLimit 1M)
            string folder = Path.Combine(Path.GetTempPath(), "cp-sshd-rekey");
            // A folder left over from an earlier run is removed, so ssh-keygen does not find an
            // existing key file.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // An empty passphrase (-N "") lets sshd load host_key without a prompt, and
            // WaitForExit ensures the key exists before the config refers to it.
            System.Diagnostics.Process.Start("ssh-keygen", "-q -t ed25519 -N \"\" -f " + folder + "/host_key").WaitForExit();
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            File.WriteAllText(Path.Combine(folder, "sshd_config"), "ListenAddress 127.0.0.1\nPort " + port + "\nHostKey " + folder +
                "/host_key\nPidFile " + folder + "/sshd.pid\nAllowUsers cpsftp\nPasswordAuthentication yes\nUsePAM yes\n" +
                "Subsystem sftp /usr/lib/openssh/sftp-server\nRekeyLimit 1M\n");
            // -D keeps sshd in the foreground, so this Process handle is the daemon itself and the
            // finally block can kill it.
            System.Diagnostics.Process server = System.Diagnostics.Process.Start("/usr/sbin/sshd", "-D -f " + folder + "/sshd_config -E " + folder + "/sshd.log");
            try
            {
                // The pid file is taken as the sign that sshd is listening; the loop waits at most
                // 50 × 100 ms = 5 seconds.
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "sshd.pid")); i++)
                    System.Threading.Thread.Sleep(100);
                string dir = SftpHost.NewFolder("rekey-test");
                // 3000000 bytes, so each direction crosses the 1M limit several times. The i /
                // 4099 term shifts the pattern over time; for example, i = 4099 gives (53287 + 1)
                // mod 256 = 40 instead of 39.
                byte[] data = Enumerable.Range(0, 3000000).Select(i => (byte)(i * 13 + i / 4099)).ToArray();
                string local = Path.GetTempFileName();
                File.WriteAllBytes(local, data);
                SftpHost.AcceptLicence();
                using (ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp())
                {
                    // Only the port differs from the shared host: the client connects to the
                    // private sshd.
                    client.Connect(SftpHost.Host, port);
                    client.Authenticate(SftpHost.User, SftpHost.Password);
                    client.UploadFile(local, dir + "/up.bin");
                    Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "up.bin")));
                    string back = Path.GetTempFileName();
                    client.DownloadFile(dir + "/up.bin", back);
                    Assert.Equal(data, File.ReadAllBytes(back));
                    client.Disconnect();
                }
            }
            finally
            {
                // The daemon is killed whether or not the transfers passed, and WaitForExit makes
                // sure it is gone before the test ends.
                server.Kill();
                server.WaitForExit();
            }
        }

        [Fact]
        public void ScpNamesGoInTheEncodingSetBeforeConnect()
        {
            // the exec command's path and the C line's name both in Latin-1: the file sent is found again
            string dir = SftpHost.NewFolder("scp-latin1-test");
            string local = Path.GetTempFileName();
            File.WriteAllText(local, "latin");
            SftpHost.AcceptLicence();
            try
            {
                using (Scp scp = new Scp())
                {
                    // The encoding is assigned before Connect, as the test's name requires.
                    scp.Encoding = Encoding.GetEncoding(28591);
                    scp.Connect(SftpHost.Host, SftpHost.Port);
                    scp.Authenticate(SftpHost.User, SftpHost.Password);
                    // The remote name contains non-ASCII letters, so it exercises the encoding for
                    // both the exec command path and the C line name.
                    scp.UploadFile(local, dir + "/Grüße.txt");
                    string back = Path.GetTempFileName();
                    scp.DownloadFile(dir + "/Grüße.txt", back);
                    Assert.Equal("latin", File.ReadAllText(back));
                    scp.Disconnect();
                }
            }
            finally
            {
                System.Diagnostics.Process.Start("rm", "-rf " + dir).WaitForExit(); // a Latin-1 name Mono does not delete
            }
        }
    }
}
