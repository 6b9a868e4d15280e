/*
 * Runs the server's SCP port against OpenSSH's scp in legacy mode and ssh's shell and exec
 * requests. Each test instance gets its own temporary folder, a freshly generated host key, a
 * single user "test" rooted in that folder, and a server listening on 14024. Upload and download
 * events are recorded into a shared list under a lock, and a PathAccessAuthorization handler
 * refuses /secret. The client processes are started through OpenSshLoginTests.Run and Start, which
 * supply the password through askpass. Dispose stops the server before it deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The SCP port of program 135 (FileServerProtocol.SCP) on 127.0.0.1:14024, driven by Debian's scp in its legacy
    // mode (scp -O runs "scp -t" or "scp -f" on the server) and by ssh's exec and shell requests.
    public class LegacyScpAndShellTests : IDisposable
    {
        /// <summary>
        /// This port differs from the 14022 used by OpenSshLoginTests.
        /// </summary>
        private const int Port = 14024;
        /// <summary>
        /// The folder name includes a GUID, so each instance, which xUnit creates once per test,
        /// gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scpserver-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string root;
        private readonly SftpSshServer server = new SftpSshServer();
        /// <summary>
        /// Server event handlers add to this list from threads other than the test's, which is why
        /// every access to it takes the lock.
        /// </summary>
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// BatchMode=no allows the askpass password to be used. The other two options accept the
        /// host key generated for this run without recording it anywhere.
        /// </summary>
        private const string Options = "-o BatchMode=no -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null ";

        public LegacyScpAndShellTests()
        {
            root = Path.Combine(folder, "root");
            Directory.CreateDirectory(root);
            // A new 2048-bit RSA key is saved under the passphrase "pass" and then loaded back
            // from that file into HostKeyStorage.
            SecureShellPrivateKey hostKey = SecureShellPrivateKey.Create(SecureShellHostKeyAlgorithm.SSH2_RSA, 2048);
            hostKey.Save(Path.Combine(folder, "host.key"), "pass", SecureShellPrivateKeyFormat.FileSsh2);
            server.HostKeyStorage.Add(new SecureShellPrivateKey(Path.Combine(folder, "host.key"), "pass"));
            server.Users.Add(new FileServerUser("test", "secret", root));
            // The port is opened, and all handlers attached, before Start.
            server.OpenPort(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, Port), FileServerProtocol.SCP);
            server.FileUploaded += (sender, e) => { lock (events) events.Add("up " + e.Path + " " + e.BytesTransferred); };
            server.FileDownloaded += (sender, e) => { lock (events) events.Add("down " + e.Path + " " + e.BytesTransferred); };
            // PathAccessAuthorization refuses everything under /secret.
            server.PathAccessAuthorization += (sender, e) =>
            {
                // This is a plain ordinal prefix test, so any path that begins with "/secret",
                // such as "/secret2", is refused as well.
                if (e.Path.StartsWith("/secret", StringComparison.Ordinal))
                    e.Deny();
            };
            server.Start();
        }

        public void Dispose()
        {
            // The server is disposed first, so nothing is still writing into the folder when it is
            // deleted.
            server.Dispose();
            Directory.Delete(folder, true);
        }

        private string Scp(string arguments)
        {
            // -O makes scp use its legacy protocol, and the password "secret" is answered through
            // askpass.
            return OpenSshLoginTests.Run("scp", "-O -P " + Port + " " + Options + arguments, "secret");
        }

        [Fact]
        public void LegacyScpCopiesAFileAndATreeBothWays()
        {
            string tree = Path.Combine(folder, "tree");
            Directory.CreateDirectory(Path.Combine(tree, "inner"));
            // The file is 1048576 + 123 = 1048699 bytes of seeded random data, so the content is
            // the same on every run.
            byte[] big = new byte[1024 * 1024 + 123];
            new Random(3).NextBytes(big);
            File.WriteAllBytes(Path.Combine(tree, "inner", "big.bin"), big);
            File.WriteAllText(Path.Combine(tree, "small.txt"), "small");
            // The time is set in UTC so that the -p copy below can be compared exactly with
            // GetLastWriteTimeUtc.
            File.SetLastWriteTimeUtc(Path.Combine(tree, "small.txt"), new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));

            Scp("-p " + Path.Combine(tree, "small.txt") + " test@127.0.0.1:/");
            Assert.Equal("small", File.ReadAllText(Path.Combine(root, "small.txt")));
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(root, "small.txt")));
            // -r copies the whole tree folder, so the file lands at root/tree/inner/big.bin.
            Scp("-r " + tree + " test@127.0.0.1:/");
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(root, "tree", "inner", "big.bin")));

            Scp("test@127.0.0.1:/small.txt " + Path.Combine(folder, "one.txt"));
            Assert.Equal("small", File.ReadAllText(Path.Combine(folder, "one.txt")));
            // The "back" folder does not exist yet, so scp creates it as the copy of /tree.
            Scp("-r test@127.0.0.1:/tree " + Path.Combine(folder, "back"));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(folder, "back", "inner", "big.bin")));
            Assert.Equal("small", File.ReadAllText(Path.Combine(folder, "back", "small.txt")));

            // A refused path is reported by scp, and nothing is read or written there.
            Directory.CreateDirectory(Path.Combine(root, "secret"));
            File.WriteAllText(Path.Combine(root, "secret", "x.txt"), "hidden");
            Assert.Contains("scp: /secret/x.txt: Access denied", Scp("test@127.0.0.1:/secret/x.txt " + Path.Combine(folder, "x.txt")));
            Assert.False(File.Exists(Path.Combine(folder, "x.txt")));
            // Only the "scp: " prefix is checked for a refused upload; the real proof is that the
            // file is absent afterwards.
            Assert.Contains("scp: ", Scp(Path.Combine(tree, "small.txt") + " test@127.0.0.1:/secret/"));
            Assert.False(File.Exists(Path.Combine(root, "secret", "small.txt")));
            lock (events)
            {
                // The events record a path relative to the user's root and the byte count;
                // small.txt holds "small", which is 5 bytes.
                Assert.Contains("up /small.txt 5", events);
                Assert.Contains("up /tree/inner/big.bin " + big.Length, events);
                Assert.Contains("down /small.txt 5", events);
                Assert.Contains("down /tree/inner/big.bin " + big.Length, events);
            }
        }

        [Fact]
        public void TheShellRunsItsFileCommandsAndTheShellCommandEvent()
        {
            File.WriteAllText(Path.Combine(root, "a.txt"), "text");
            // The script runs line by line. The "ls" after "exit" is expected never to run, and
            // "cd ../.." from /d stops at the root.
            string output = OpenSshLoginTests.Run("ssh", "-p " + Port + " " + Options + "-T test@127.0.0.1", "secret",
                "mkdir d\ncp a.txt d/b.txt\ncd d\nls -l\nmv b.txt c.txt\nls\necho $PWD\nrm -r /secret\ncd ../..\nrm -r d\nls\nexit\nls\n");
            // The first output line is the "ls -l" of d: the copied b.txt holds "text", which is 4
            // bytes.
            Assert.Contains(" 4 ", output.Split('\n')[0]);
            Assert.EndsWith(" b.txt", output.Split('\n')[0]);
            // After the mv, ls prints c.txt and $PWD expands to /d, so the two outputs are
            // adjacent in the text.
            Assert.Contains("\nc.txt\n/d\n", output);
            Assert.Contains("rm: error in `rm': Access denied", output);
            Assert.Contains("\na.txt\n", output);
            Assert.False(Directory.Exists(Path.Combine(root, "d")));

            // A command the ShellCommand event takes: one answered by writing, one run as an action with a console.
            server.ShellCommand += (sender, e) =>
            {
                if (e.Command == "hello")
                    e.WriteLine("hello {0}: {1}", e.User.Name, string.Join(",", e.Arguments));
                if (e.Command == "ask")
                    e.Action = (arguments, console) =>
                    {
                        console.WriteLine("name?");
                        // ReadLine takes the next scripted input line, "Bob", and CurrentPath is
                        // "/" because nothing changed folder.
                        console.WriteLine("hi {0} in {1}", console.ReadLine(), console.CurrentPath);
                        // The bytes written to the error stream reach the output check because Run
                        // joins the client's stdout and stderr.
                        console.GetErrorStream().Write(new byte[] { (byte)'!', 10 }, 0, 2);
                        return 3;
                    };
            };
            output = OpenSshLoginTests.Run("ssh", "-p " + Port + " " + Options + "-T test@127.0.0.1", "secret", "hello -l x\nask\nBob\nexit\n");
            Assert.Contains("hello test: l,x\nname?\nhi Bob in /\n", output);
            Assert.Contains("!\n", output);
            // On a terminal the shell prompts and echoes what is typed (ssh gives no width here: each character is a
            // line of its own), and greets a user with a folder when the configuration asks for it.
            Assert.DoesNotContain("Welcome", OpenSshLoginTests.Run("ssh", "-tt -p " + Port + " " + Options + "test@127.0.0.1", "secret", "exit\r"));
            server.Config.ForceShellWelcomeMessage = true;
            // Removing every CRLF joins the echoed characters back together, giving "> ls", then
            // "a.txt", then "> exit".
            output = OpenSshLoginTests.Run("ssh", "-tt -p " + Port + " " + Options + "test@127.0.0.1", "secret", "ls\rexit\r").Replace("\r\n", "");
            Assert.Contains("Welcome to ComponentPro Virtual Shell!", output);
            Assert.Contains("> lsa.txt> exit", output);
            // An exec request runs one command, and its exit status is the command's.
            Assert.Contains("a.txt", OpenSshLoginTests.Run("ssh", "-p " + Port + " " + Options + "test@127.0.0.1 ls", "secret"));
            // -v makes ssh report the exec request's exit status; an unknown command yields 127.
            Assert.Contains("Exit status 127", OpenSshLoginTests.Run("ssh", "-v -p " + Port + " " + Options + "test@127.0.0.1 nothing", "secret"));
        }

        [Fact]
        public void ASessionThatEndsEndsItsShell()
        {
            // A command whose action waits for a line: it ends when its session ends, as the shell's threads do.
            System.Threading.ManualResetEventSlim started = new System.Threading.ManualResetEventSlim(), ended = new System.Threading.ManualResetEventSlim();
            // The action blocks in ReadLine, so only the end of the session can release it;
            // "ended" is set even when ReadLine throws.
            server.ShellCommand += (sender, e) =>
            {
                if (e.Command == "wait")
                    e.Action = (arguments, console) =>
                    {
                        started.Set();
                        try
                        {
                            console.ReadLine();
                        }
                        finally
                        {
                            ended.Set();
                        }
                        return 0;
                    };
            };
            // The client is gone (killed, its input still open).
            using (System.Diagnostics.Process client = OpenSshLoginTests.Start("ssh", "-T -p " + Port + " " + Options + "test@127.0.0.1 wait", "secret"))
            {
                // The timeouts keep a hung shell from stalling the run, and the messages name the
                // step that failed.
                Assert.True(started.Wait(20000), "the command did not start");
                client.Kill();
                Assert.True(ended.Wait(10000), "the shell went on after its client was gone");
            }
            // Stop after the port was closed ends the sessions the port still has.
            started.Reset();
            ended.Reset();
            using (System.Diagnostics.Process client = OpenSshLoginTests.Start("ssh", "-T -p " + Port + " " + Options + "test@127.0.0.1 wait", "secret"))
            {
                Assert.True(started.Wait(20000), "the command did not start");
                // The port is closed first, so Stop has to end a session that no longer has a
                // listening port behind it.
                server.ClosePort(Port);
                server.Stop();
                Assert.True(ended.Wait(10000), "the shell went on after Stop");
                Assert.True(client.WaitForExit(10000), "the session went on after Stop");
            }
        }
    }
}
