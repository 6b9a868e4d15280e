using System;
using System.IO;
using System.Text;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // VirtualTerminal: its screen after VT100/xterm output over Telnet (tests/hosts/telnetd), and saving the screen.
    public class VirtualTerminalTests
    {
        public VirtualTerminalTests()
        {
            Licence.Set(1);
        }

        internal static VirtualTerminal Login(int columns, int rows)
        {
            var terminal = new VirtualTerminal(new TelnetClient("127.0.0.1", TelnetTests.TelnetPort) { Timeout = 20000 }, columns, rows);
            terminal.ShellTimeout = 20000;
            terminal.WaitFor(ScriptEvent.FromString("login:"));
            terminal.SendCommand("termuser");
            terminal.WaitFor(ScriptEvent.FromString("Password:"));
            terminal.SendCommand("term-pw");
            terminal.Prompt = "termuser$ ";
            terminal.WaitFor(ScriptEvent.Prompt);
            return terminal;
        }

        [Fact]
        public void ScreenShowsCursorMovesEraseAndColours()
        {
            using (VirtualTerminal terminal = Login(80, 25))
            {
                Assert.True(terminal.IsBound);
                terminal.SendCommand("printf '\\033[2J\\033[3;5H\\033[1;31mred\\033[0m \\033[4;42mgreen\\033[0m\\033[6;1Hxxxx\\033[3G\\033[1Kyy\\033[A\\033[2Cz\\033[2B\\n'");
                string output = terminal.ReadUntilPrompt();
                Assert.Contains("yy", output);
                TerminalScreen screen = terminal.Screen;
                Assert.Equal("    red green", screen.GetRegionText(0, 2, 13, 1)[0]);
                TerminalCell red = screen.GetCell(4, 2);
                Assert.True(red.Bold);
                Assert.Equal(1, red.ForeColor);
                TerminalCell green = screen.GetCell(8, 2);
                Assert.Equal(2, green.BackColor);
                Assert.Equal(ConsoleUnderline.Single, green.Underline);
                Assert.False(screen.GetCell(7, 2).Bold);
                // ESC[1K erased columns 1-3 of "xxxx", "yy" went on at column 3, then up one and right two
                Assert.Equal("  yy  ", screen.GetRegionText(0, 5, 6, 1)[0]);
                Assert.Equal('z', screen.GetCell(6, 4).Character);
                Assert.Equal(7, screen.CursorTop);
                // the prompt follows on the next line, the cursor after it
                Assert.Equal("termuser$ ", screen.GetRegionText(0, screen.CursorTop, 10, 1)[0]);
                Assert.Equal(10, screen.CursorLeft);
                terminal.SendCommand("exit");
                Assert.True(terminal.WaitFor(ScriptEvent.Closed).IsClosed);
            }
        }

        [Fact]
        public void ReadsLinesRecordsDataAndReportsTheEnd()
        {
            var recorded = new StringWriter();
            var received = new StringBuilder();
            bool disconnected = false;
            using (VirtualTerminal terminal = Login(80, 25))
            {
                terminal.Recorder = recorded;
                terminal.DataReceived += (sender, e) => received.Append(e.StrippedData);
                terminal.Disconnected += (sender, e) => disconnected = true;
                terminal.SendCommand("echo one; echo two");
                // the echoed command line, then the output lines (a shell may end its line editing with a CR first)
                Assert.Contains("echo one; echo two", terminal.ReadLine());
                Assert.EndsWith("one", terminal.ReadLine());
                Assert.Equal("two", terminal.ReadLine());
                Assert.Equal("", terminal.ReadUntilPrompt());
                string output = terminal.Execute("echo $((6*7))", ScriptEvent.Prompt);
                Assert.Contains("42\r\n", output);
                Assert.Contains("42", recorded.ToString());
                Assert.Contains("42", received.ToString());
                terminal.Prompt = null;
                Assert.Throws<TerminalException>(() => terminal.ReadUntilPrompt());
                terminal.SendCommand("exit 3");
                Assert.True(terminal.WaitFor(ScriptEvent.Closed).IsClosed);
                Assert.True(disconnected);
            }
        }

        [Fact]
        public void SavesTheScreenAsTextAnsiHtmlAndImage()
        {
            using (var terminal = new VirtualTerminal(20, 4, 10))
            {
                // text written to the screen goes through the same parser as received data
                terminal.Screen.Write("one\r\ntwo\r\nthree\r\nfour\r\n\x1b[1;32mfive\x1b[0m");
                Assert.Equal(1, terminal.HistoryLength);
                Assert.Equal("one", terminal.Screen.GetRegionText(0, -1, 3, 1)[0]);
                Assert.Equal(new[] { "two", "three", "four", "five" }, Save(terminal, ScreenshotFileFormat.Text, ScreenshotOptions.None).TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                Assert.StartsWith("one", Save(terminal, ScreenshotFileFormat.Text, ScreenshotOptions.SaveHistory));
                Assert.Contains("\x1b[0;1;32mfive", Save(terminal, ScreenshotFileFormat.Ansi, ScreenshotOptions.None));
                Assert.Contains("font-weight:bold\">f</span>", Save(terminal, ScreenshotFileFormat.Html, ScreenshotOptions.None));
                var png = new MemoryStream();
                terminal.Save(png, ScreenshotFileFormat.Png);
                using (var image = new System.Drawing.Bitmap(new MemoryStream(png.ToArray())))
                    Assert.Equal(new System.Drawing.Size(20 * terminal.CellSize.Width, 4 * terminal.CellSize.Height), image.Size);
                terminal.Dispose();
                Assert.Throws<ObjectDisposedException>(() => Save(terminal, ScreenshotFileFormat.Text, ScreenshotOptions.None));
            }
        }

        [Fact]
        public void SettingsChangeWrapLineFeedAndBackspace()
        {
            using (var terminal = new VirtualTerminal(5, 3))
            {
                TerminalScreen screen = terminal.Screen;
                terminal.Screen.Write("abcdefg");
                Assert.Equal(new[] { "abcde", "fg   " }, screen.GetRegionText(0, 0, 5, 2));
                screen.Clear();
                terminal.AutoWrap = false;
                terminal.Screen.Write("abcdefg\bh");
                // without wrap the last column takes each further character; BS and h go on from it
                Assert.Equal("abchg", screen.GetRegionText(0, 0, 5, 1)[0]);
                // a line feed keeps the column; y takes x's place on the last column
                terminal.Screen.Write("\nxy\b");
                Assert.Equal("    y", screen.GetRegionText(0, 1, 5, 1)[0]);
                terminal.ImplicitCarriageReturnInLinefeed = true;
                terminal.DestructiveBackspace = true;
                terminal.Screen.Write("\nxy\b");
                Assert.Equal("x    ", screen.GetRegionText(0, 2, 5, 1)[0]);
                Assert.Equal(1, screen.CursorLeft);
            }
        }

        static string Save(VirtualTerminal terminal, ScreenshotFileFormat format, ScreenshotOptions options)
        {
            var output = new MemoryStream();
            terminal.Save(output, format, options);
            return Encoding.UTF8.GetString(output.ToArray());
        }
    }
}
