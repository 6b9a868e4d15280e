using System;
using System.IO;
using System.Text;
using System.Threading;
using ComponentPro.Net.Secure.Ssh.Internal;
using ComponentPro.Net.Servers;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The rules the legacy SCP and shell jobs rest on, through the shell channel handler ShellChannelHandler as an exec or shell
    // request starts it: the SCP line protocol of ScpCommand (T, C, D and E lines, the status bytes and messages
    // of its errors) and the rooting of scp's and the shell's paths in the user's folder.
    public class ScpProtocolTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scpprotocol-" + Guid.NewGuid().ToString("N"));
        private readonly string root;

        private class Channel : IChannel
        {
            public readonly MemoryStream Sent = new MemoryStream();
            public readonly ManualResetEvent Closed = new ManualResetEvent(false);
            public int? ExitStatus;
            public string ClientName { get { return "SSH-2.0-Test"; } }
            public bool IsClosed { get { return false; } }
            public int ChannelId { get { return 0; } }
            public int Send(byte[] buffer, int offset, int count) { lock (Sent) Sent.Write(buffer, offset, count); return count; }
            public int SendExtended(int dataType, byte[] buffer, int offset, int count) { return Send(buffer, offset, count); }
            public void Exit(int? exitStatus) { ExitStatus = exitStatus; Closed.Set(); }
            public void AdjustWindow() { }
            public void SendEof() { }
        }

        public ScpProtocolTests()
        {
            root = Path.Combine(folder, "root");
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>Runs a command (or the shell, for null) on its input; what the server sent, as Latin-1 text.</summary>
        private string Run(string command, string input, int expectedExitStatus = 0)
        {
            FileServerUser user = new FileServerUser("test", "secret", root);
            IChannelHandler handler = new ShellChannelHandler(new ShellFileServer(null, null, user, new FilesystemHandler(root, null, null, user)), ShellType.Scp);
            Channel channel = new Channel();
            handler.SetTerminal(null, 0, 0);
            handler.Initialize(channel, command);
            handler.Start();
            byte[] data = Encoding.GetEncoding("iso-8859-1").GetBytes(input);
            handler.OnData(data, 0, data.Length);
            handler.OnEof();
            Assert.True(channel.Closed.WaitOne(10000), "the command did not end");
            Assert.Equal(expectedExitStatus, channel.ExitStatus);
            lock (channel.Sent)
                return Encoding.GetEncoding("iso-8859-1").GetString(channel.Sent.ToArray());
        }

        [Fact]
        public void TheSinkTakesTimesFilesAndFoldersAndWarnsOfWhatItRefuses()
        {
            string output = Run("scp -t /", "T1588750089 0 1588750089 0\nC0644 5 a.txt\nhello\0D0755 0 sub\nC0644 1 b\nx\0E\n" +
                "C0644 1 ../up\nX\nD0755 0 a.txt\nC0644 -1 z\nC0644 1 never\n");
            Assert.Equal("\0\0\0\0\0\0\0\0" + "\u0001scp: ../up: Invalid file name\n" + "\u0001scp: Unsupported SCP command\n" +
                "\u0001scp: /a.txt: A file with an identical name already exists\n" + "\u0002scp: Invalid file length\n", output);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal(new DateTime(2020, 5, 6, 7, 28, 9, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(root, "a.txt")));
            Assert.Equal("x", File.ReadAllText(Path.Combine(root, "sub", "b")));
            Assert.False(File.Exists(Path.Combine(folder, "up")));
            Assert.False(File.Exists(Path.Combine(root, "never")));
            // A short T line and a C line without its length are fatal.
            Assert.Equal("\0\u0002scp: Invalid number of arguments\n", Run("scp -t /", "T1 0 1\n"));
            Assert.Equal("\0\u0002scp: Invalid length\n", Run("scp -t /", "C0644 a\n"));
        }

        [Fact]
        public void TheSourceSendsAFileOrATreeAndReportsWhatItCannot()
        {
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(root, "d"));
            File.WriteAllText(Path.Combine(root, "d", "b"), "x");
            Assert.Equal("C0700 5 a.txt\nhello\0", Run("scp -f a.txt", "\0\0\0"));
            Assert.Equal("D0700 0 d\nC0700 1 b\nx\0E\n", Run("scp -r -f /d", "\0\0\0\0\0"));
            // A wildcard sends the matching entries of its folder, without the folder's own D and E lines.
            Assert.Equal("C0700 1 b\nx\0", Run("scp -f /d/?", "\0\0\0"));
            // Names are UTF-8 on the wire both ways.
            File.WriteAllText(Path.Combine(root, "\u00e9"), "utf8");
            Assert.Equal("C0700 4 \u00c3\u00a9\nutf8\0", Run("scp -f /\u00e9", "\0\0\0"));
            Run("scp -t /", "C0644 1 \u00c3\u00a8\nz\0");
            Assert.Equal("z", File.ReadAllText(Path.Combine(root, "\u00e8")));
            // A folder without -r, and a sink that refuses the file.
            Assert.Equal("\u0002scp: /d: Not a regular file\n", Run("scp -f /d", "\0"));
            Assert.Equal("C0700 5 a.txt\n", Run("scp -f /a.txt", "\0\u0001no room\n"));
            // Exactly one of -t and -f, and one target.
            Assert.Equal("\u0002scp: Cannot act both as the source and the sink\n", Run("scp -t -f a", "", 1));
            Assert.Equal("\u0002scp: Client mode is not currently supported\n", Run("scp a", "", 1));
            Assert.Equal("\u0002scp: More than one target or source specified\n", Run("scp -t a b", "", 1));
        }

        [Fact]
        public void ScpAndTheShellStayInTheUsersFolder()
        {
            File.WriteAllText(Path.Combine(folder, "outside.txt"), "outside");
            File.WriteAllText(Path.Combine(root, "inside.txt"), "inside");
            Assert.Equal("\u0002scp: /outside.txt: No such file or directory\n", Run("scp -f ../outside.txt", "\0"));
            Run("scp -t ../../x", "C0644 1 y\nz\0");
            Assert.True(File.Exists(Path.Combine(root, "x", "y")));
            string output = Run(null, "cd ../../..\necho $PWD\nls ..\nexit\n");
            Assert.StartsWith("/\n", output);
            Assert.Contains("\ninside.txt\n", output);
            Assert.Contains("\nx\n", output);
            Assert.Equal(4, output.Split('\n').Length);
        }
    }
}
