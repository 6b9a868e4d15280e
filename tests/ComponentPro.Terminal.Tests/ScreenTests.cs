using System;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using Xunit;
using Screen = ComponentPro.Net.TerminalScript.Console;

namespace ComponentPro.Terminal.Tests
{
    // The screen the script events run on (VT100/xterm parser) and the waits over a Telnet shell on tests/hosts/telnetd.
    public class ScreenTests
    {
        public ScreenTests()
        {
            Licence.Set(1);
        }

        static Screen Feed(int width, int height, string text)
        {
            var screen = new Screen(width, height);
            foreach (char c in text) screen.Write(c);
            return screen;
        }

        static string Row(Screen screen, int row)
        {
            return screen.ConsoleTextAtCursor(row, 0, screen.Width).TrimEnd();
        }

        [Fact]
        public void CursorMovesPlaceTheText()
        {
            Screen screen = Feed(20, 5, "\x1b[3;5Hab\x1b[2Ac\x1b[B\x1b[3Dd\x1b[1;1He\r\n\x1b[10Gf\x1b[3dg");
            Assert.Equal("e     c", Row(screen, 0));
            Assert.Equal("    d    f", Row(screen, 1));
            Assert.Equal("    ab    g", Row(screen, 2));
            // moves stop at the edges
            screen = Feed(10, 3, "\x1b[9;99Hx\x1b[50Ay");
            Assert.Equal('x', screen[2, 9].Character);
            Assert.Equal(0, screen.CursorTop);
        }

        [Fact]
        public void EraseClearsLinesAndScreen()
        {
            Screen screen = Feed(10, 3, "aaaaaaaaaa\r\nbbbbbbbbbb\r\ncccccccccc\x1b[2;5H\x1b[K");
            Assert.Equal("bbbb", Row(screen, 1));
            Feed2(screen, "\x1b[1K");
            Assert.Equal("", Row(screen, 1));
            Feed2(screen, "\x1b[J");
            Assert.Equal("", Row(screen, 2));
            Assert.Equal("aaaaaaaaaa", Row(screen, 0));
            Feed2(screen, "\x1b[2J");
            Assert.Equal("", Row(screen, 0));
        }

        [Fact]
        public void CharactersAreDeletedInsertedAndErasedAtTheCursor()
        {
            // DCH, ICH and ECH, as xterm's terminfo and bash's line editing send them
            Screen screen = Feed(10, 2, "abcdefgh\x1b[1;3H\x1b[2P");
            Assert.Equal("abefgh", Row(screen, 0));
            Feed2(screen, "\x1b[2@");
            Assert.Equal("ab  efgh", Row(screen, 0));
            Feed2(screen, "\x1b[1;2H\x1b[3X");
            Assert.Equal("a   efgh", Row(screen, 0));
            Assert.Equal(1, screen.CursorLeft);
            // what is shifted past the last column is lost
            Feed2(screen, "\x1b[20@");
            Assert.Equal("a", Row(screen, 0));
        }

        static void Feed2(Screen screen, string text)
        {
            foreach (char c in text) screen.Write(c);
        }

        [Fact]
        public void GraphicRenditionSetsColoursAndAttributes()
        {
            Screen screen = Feed(20, 2, "\x1b[1;31;44mA\x1b[0mB\x1b[38;5;200;4mC\x1b[7mD\x1b[94mE");
            Assert.True(screen[0, 0].Bold);
            Assert.Equal(1, screen[0, 0].ForeColor);
            Assert.Equal(4, screen[0, 0].BackColor);
            Assert.False(screen[0, 1].Bold);
            Assert.Equal(-1, screen[0, 1].ForeColor);
            Assert.Equal(200, screen[0, 2].ForeColor);
            Assert.Equal(ConsoleUnderline.Single, screen[0, 2].Underline);
            Assert.Equal(200, screen[0, 3].BackColor);
            Assert.Equal(12, screen[0, 4].ForeColor);
            // reverse video swaps the default colours too (fore 7 on back 0), and SGR 27 ends it
            screen = Feed(20, 1, "\x1b[31mA\x1b[7mB\x1b[27mC\x1b[0m\x1b[7mD");
            Assert.Equal(new[] { 0, 1 }, new[] { screen[0, 1].ForeColor, screen[0, 1].BackColor });
            Assert.Equal(new[] { 1, -1 }, new[] { screen[0, 2].ForeColor, screen[0, 2].BackColor });
            Assert.Equal(new[] { 0, 7 }, new[] { screen[0, 3].ForeColor, screen[0, 3].BackColor });
        }

        [Fact]
        public void ScrollRegionWrapAndControlSequencesAreNotText()
        {
            // lines 2-3 scroll, line 1 stays
            Screen screen = Feed(5, 4, "top\x1b[2;3r\x1b[2;1Hone\r\ntwo\r\nthree");
            Assert.Equal("top", Row(screen, 0));
            Assert.Equal("two", Row(screen, 1));
            Assert.Equal("three", Row(screen, 2));
            Assert.Equal("", Row(screen, 3));
            // the fifth character stays on the last column; the sixth wraps
            screen = Feed(5, 2, "abcde");
            Assert.Equal(4, screen.CursorLeft);
            Assert.Equal(0, screen.CursorTop);
            Feed2(screen, "f");
            Assert.Equal("f", Row(screen, 1));
            Assert.False(screen.Write('\x1b'));
            Assert.False(screen.Write(']'));
            Feed2(screen, "0;title\a\x1b[?25l");
            Assert.False(screen.CursorVisible);
            Assert.Equal("f", Row(screen, 1));
            Assert.Equal("abcdef", screen.ReceivedLine);
        }

        [Fact]
        public void IndexInsertDeleteAndScrollMoveLinesAndFillTheHistory()
        {
            Screen screen = new Screen(4, 3) { HistoryMaxLength = 1 };
            Feed2(screen, "1\r\n2\r\n3\r\n4\u001bD5");
            // two lines scrolled off the top; the history keeps the last one
            Assert.Equal(new[] { "3", "4", " 5" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
            Assert.Equal("2", new string(Array.ConvertAll(screen.History[0], c => c.Character)).TrimEnd());
            // reverse index at the top scrolls down; next line goes to the first column
            Feed2(screen, "\u001b[H\u001bM\u001bEa");
            Assert.Equal(new[] { "", "a", "4" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
            // insert and delete lines at the cursor's row, within the screen
            Feed2(screen, "\u001b[L");
            Assert.Equal(new[] { "", "", "a" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
            Feed2(screen, "\u001b[2M");
            Assert.Equal(new[] { "", "", "" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
            // scroll down and up by lines
            screen = Feed(4, 3, "x\r\ny\r\nz\u001b[2T");
            Assert.Equal(new[] { "", "", "x" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
            Feed2(screen, "\u001b[S");
            Assert.Equal(new[] { "", "x", "" }, new[] { Row(screen, 0), Row(screen, 1), Row(screen, 2) });
        }

        [Fact]
        public void SavedCursorTabsLineMovesCharsetAndReset()
        {
            Screen screen = Feed(20, 4, "ab\u001b7\u001b[3;4Hx\u001b8y\u001b[s\u001b[4;1Hz\u001b[uw");
            Assert.Equal("abyw", Row(screen, 0));
            Assert.Equal("   x", Row(screen, 2));
            Assert.Equal("z", Row(screen, 3));
            Feed2(screen, "\u001b[2;1H\tT\u001b[E\u001b[2Fq\u001b(0r");
            Assert.Equal("        T", Row(screen, 1));
            // CSI F went two lines up to the first column; the charset designation is no text
            Assert.Equal("qryw", Row(screen, 0));
            Feed2(screen, "\u001b[?25l\u001b[?1002h");
            Assert.False(screen.CursorVisible);
            Assert.Equal(1002, screen.MouseTracking);
            Feed2(screen, "\u001bc");
            Assert.True(screen.CursorVisible);
            Assert.Equal(0, screen.MouseTracking);
            Assert.Equal("", Row(screen, 0));
            Assert.Equal(0, screen.CursorLeft + screen.CursorTop);
        }

        static TerminalScript Script(TerminalShell shell)
        {
            return new TerminalScript(shell, 80, 25) { Prompt = "termuser$ ", Timeout = 10000 };
        }

        [Fact]
        public void ReadsUntilThePrompt()
        {
            TerminalShell shell = TelnetTests.Login(new TelnetClient("127.0.0.1", TelnetTests.TelnetPort) { Timeout = 20000 });
            try
            {
                TerminalScript script = Script(shell);
                shell.WriteRawData("echo hello; echo world" + "\n");
                string text = script.ReadUntilPrompt();
                Assert.Contains("hello\r\nworld\r\n", text);
                Assert.False(text.EndsWith("termuser$ "));
                Assert.True(script.LastResult.IsPrompt);
                Assert.Throws<TerminalException>(() => new TerminalScript(shell, 80, 25).ReadUntilPrompt());
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void TextInRegionReportsItsScreenPosition()
        {
            TerminalShell shell = TelnetTests.Login(new TelnetClient("127.0.0.1", TelnetTests.TelnetPort) { Timeout = 20000 });
            try
            {
                TerminalScript script = Script(shell);
                shell.WriteRawData("printf '\\033[2J\\033[5;10H%s%s' ma rk" + "\n");
                // the region starts at row 3, column 5: "mark" stands 4 columns into it
                ScriptEvent inRegion = ScriptEvent.TextInRegion("mark", 3, 5, 20, 3);
                ScriptMatch match = script.WaitFor(inRegion);
                Assert.True(match.Success);
                Assert.Equal(new System.Drawing.Point(9, 4), match.GetPosition(inRegion));
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void WaitsForScreenTextCursorRegexAndTimeout()
        {
            TerminalShell shell = TelnetTests.Login(new TelnetClient("127.0.0.1", TelnetTests.TelnetPort) { Timeout = 20000 });
            try
            {
                TerminalScript script = Script(shell);
                // the typed command is echoed too: "ma" "rk" keeps the word itself off the screen until printf runs
                shell.WriteRawData("printf '\\033[2J\\033[5;10H%s%s' ma rk" + "\n");
                ScriptEvent onScreen = ScriptEvent.TextOnScreen("mark");
                ScriptMatch match = script.WaitFor(onScreen & ScriptEvent.CursorAtPosition(4, 13));
                Assert.True(match.Success);
                Assert.Equal(new System.Drawing.Point(9, 4), match.GetPosition(onScreen));
                Assert.Equal(4, script.Screen.CursorTop);
                script.ReadUntilPrompt();

                shell.WriteRawData("echo $((6*7))" + "\n");
                Assert.True(script.WaitFor(ScriptEvent.FromRegex("4[0-9]") | ScriptEvent.FromString("never")).Success);
                script.ReadUntilPrompt();

                // a Not holds while nothing arrives; the Duration ends the wait
                Assert.True(script.WaitFor(ScriptEvent.Duration(300) & !ScriptEvent.FromString("zzz")).Success);

                script.Timeout = 500;
                Assert.True(script.WaitFor(ScriptEvent.FromString("never"), ScriptEvent.Timeout).IsTimeout);
                TerminalException e = Assert.Throws<TerminalException>(() => script.WaitFor(ScriptEvent.FromString("never")));
                Assert.Equal(TerminalExceptionStatus.Timeout, e.Status);
                Assert.Throws<TerminalException>(() => script.WaitFor(ScriptEvent.TextAtPosition("x", 30, 0)));

                // the shell's end ends the wait through ScriptEvent.Closed, or fails it
                script.Timeout = 10000;
                shell.WriteRawData("exit\n");
                Assert.True(script.WaitFor(ScriptEvent.Closed).IsClosed);
                e = Assert.Throws<TerminalException>(() => script.WaitFor(ScriptEvent.FromString("never")));
                Assert.Equal(TerminalExceptionStatus.ReceivingError, e.Status);
            }
            finally
            {
                shell.Close();
            }
        }
    }
}
