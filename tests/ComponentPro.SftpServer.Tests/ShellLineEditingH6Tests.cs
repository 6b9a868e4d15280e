using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The shell's line editing on a terminal (ShellConsoleProcessor), fed as ShellProcess feeds it: the typed
    // characters echoed through its stream, then a cursor key.
    public class ShellLineEditingH6Tests
    {
        private sealed class Terminal : IShellManager
        {
            public readonly MemoryStream Output = new MemoryStream();
            public IServerOperationCore OperationCore { get { return null; } }
            public string CurrentDirectory { get; set; }
            public Dictionary<string, string> EnvironmentVariables { get { return null; } }
            public c_cf Session { get { return null; } }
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
    }
}
