using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The shell's lines: its editing on a terminal (ShellConsoleProcessor, fed as ShellProcess feeds it: the typed
    // characters echoed through its stream, then a cursor key), and the last line of a client's input.
    public class ShellLineEditingTests
    {
        private sealed class Terminal : IShellManager
        {
            public readonly MemoryStream Output = new MemoryStream();
            public IServerOperationCore OperationCore { get { return null; } }
            public string CurrentDirectory { get; set; }
            public Dictionary<string, string> EnvironmentVariables { get { return null; } }
            public IChannel Session { get { return null; } }
            public IFileServer FileServer { get { return null; } }
            public ShellConsoleProcessor ConsoleProcessor { get { return null; } }
            public bool IsInteractive { get { return true; } }
            public bool IsCommandSupported(string command) { return false; }
            public int RunProcess(IShellProcess process) { throw new NotSupportedException(); }
            public Stream GetStream() { return Output; }
            public Stream GetInputStream() { return null; }
            public Stream GetOutputStream() { return Output; }
            public Stream GetErrorStream() { return Output; }
        }

        [Fact]
        public void HomeOnALineThatStartsInTheFirstColumnStaysOnThatLine()
        {
            Terminal terminal = new Terminal();
            ShellConsoleProcessor console = new ShellConsoleProcessor(terminal);
            console.SetTerminal("xterm", 80, 24);
            byte[] typed = Encoding.ASCII.GetBytes("ls -l");
            console.InnerStream.Write(typed, 0, typed.Length);
            terminal.Output.SetLength(0);

            // Home, as ShellProcess.MoveToStart sends it: back over the five typed characters, on the same line.
            console.MoveCursorBack(typed.Length);
            Assert.Equal("\x1b[5D", Encoding.ASCII.GetString(terminal.Output.ToArray()));
        }

        [Fact]
        public void AShellWhoseInputEndsWithoutALineEndRunsThatLastCommandOnce()
        {
            // The SCP port of program 135 on 127.0.0.1:14096; the client's input ends after a command with no line end.
            string folder = Path.Combine(Path.GetTempPath(), "shell-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "root"));
            SftpSshServer server = new SftpSshServer();
            try
            {
                SecureShellPrivateKey hostKey = SecureShellPrivateKey.Create(SecureShellHostKeyAlgorithm.SSH2_RSA, 2048);
                hostKey.Save(Path.Combine(folder, "host.key"), "pass", SecureShellPrivateKeyFormat.FileSsh2);
                server.HostKeyStorage.Add(new SecureShellPrivateKey(Path.Combine(folder, "host.key"), "pass"));
                server.Users.Add(new FileServerUser("test", "secret", Path.Combine(folder, "root")));
                server.OpenPort(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 14096), FileServerProtocol.SCP);
                int runs = 0;
                server.ShellCommand += (sender, e) =>
                {
                    if (e.Command == "hello")
                    {
                        System.Threading.Interlocked.Increment(ref runs);
                        e.WriteLine("hello");
                    }
                };
                server.Start();
                using (System.Diagnostics.Process client = OpenSshLoginTests.Start("ssh", "-T -p 14096 -o BatchMode=no " +
                    "-o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null test@127.0.0.1", "secret"))
                {
                    client.StandardInput.Write("hello");
                    client.StandardInput.Close();
                    bool finished = client.WaitForExit(20000);
                    if (!finished)
                        client.Kill();
                    Assert.Equal(1, runs);
                    Assert.True(finished, "the shell did not end with its input");
                }
            }
            finally
            {
                server.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
