using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using ComponentPro.Net.Secure.Ssh.Internal;
using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The shell's file commands (107's FileCommandProcess) as an ssh shell request runs them through ShellChannelHandler, and the
    // server's user list as a program reads it.
    public class ShellFileCommandsAndUsersTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "shellcommands-" + Guid.NewGuid().ToString("N"));
        private readonly string root;

        private class Channel : IChannel
        {
            public readonly MemoryStream Sent = new MemoryStream();
            public readonly ManualResetEvent Closed = new ManualResetEvent(false);
            public string ClientName { get { return "SSH-2.0-Test"; } }
            public bool IsClosed { get { return false; } }
            public int ChannelId { get { return 0; } }
            public int Send(byte[] buffer, int offset, int count) { lock (Sent) Sent.Write(buffer, offset, count); return count; }
            public int SendExtended(int dataType, byte[] buffer, int offset, int count) { return Send(buffer, offset, count); }
            public void Exit(int? exitStatus) { Closed.Set(); }
            public void AdjustWindow() { }
            public void SendEof() { }
        }

        public ShellFileCommandsAndUsersTests()
        {
            root = Path.Combine(folder, "root");
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>Runs the shell on its input lines; what it wrote back.</summary>
        private string Shell(string input)
        {
            FileServerUser user = new FileServerUser("test", "secret", root);
            IChannelHandler handler = new ShellChannelHandler(new ShellFileServer(null, null, user, new FilesystemHandler(root, null, null, user)), ShellType.Scp);
            Channel channel = new Channel();
            handler.SetTerminal(null, 0, 0);
            handler.Initialize(channel, null);
            handler.Start();
            byte[] data = Encoding.UTF8.GetBytes(input);
            handler.OnData(data, 0, data.Length);
            handler.OnEof();
            Assert.True(channel.Closed.WaitOne(10000), "the shell did not end");
            lock (channel.Sent)
                return Encoding.UTF8.GetString(channel.Sent.ToArray());
        }

        [Fact]
        public void RmWithForceOnAMissingPathSaysNothing()
        {
            string output = Shell("rm -f missing.txt\nexit\n");
            Assert.DoesNotContain("cannot remove", output);
        }

        [Fact]
        public void CpWithTheTargetDirectoryOptionTakesOneSource()
        {
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(root, "d"));
            string output = Shell("cp --target-directory=d a.txt\nexit\n");
            Assert.DoesNotContain("missing operand", output);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "d", "a.txt")));
        }

        [Fact]
        public void TheFileUserListCopiesAUserAddedAsAPlainServerUser()
        {
            using (SftpSshServer server = new SftpSshServer())
            {
                ((SshServerCore)server).Users.Add("plain", "secret");
                server.Users.Add(new FileServerUser("test", "secret", root));
                List<FileServerUser> users = new List<FileServerUser>(server.Users);
                Assert.Equal(2, users.Count);
                Assert.Contains(users, u => u.Name == "plain");
            }
        }
    }
}
