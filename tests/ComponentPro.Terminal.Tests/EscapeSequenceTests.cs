using System.Text;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // The decoder TerminalShell strips the shell's output with.
    public class EscapeSequenceTests
    {
        static EscapeSequenceDecoder NewDecoder()
        {
            return new EscapeSequenceDecoder(new TerminalCharset());
        }

        [Fact]
        public void StripsColoursTitlesAndCursorMoves()
        {
            EscapeSequenceDecoder decoder = NewDecoder();
            Assert.Equal("red ok", decoder.Strip(new StringBuilder("\x1b[1;31mred\x1b[0m \x1b]0;title\x07ok")));
            Assert.Equal("ab", decoder.Strip(new StringBuilder("a\x1b[2J\x1b[H\x1b[?25lb")));
        }

        [Fact]
        public void ReportsCursorMovesWithTheirCounts()
        {
            EscapeSequenceDecoder decoder = NewDecoder();
            foreach (char c in "\x1b[5A") decoder.Consume(c);
            Assert.True(decoder.IsCursorUp);
            Assert.Equal(5, decoder.CursorUpCount);
            foreach (char c in "\x1b[C") decoder.Consume(c);
            Assert.True(decoder.IsCursorForward);
            Assert.Equal(1, decoder.CursorForwardCount);
            foreach (char c in "\x1b[12D") decoder.Consume(c);
            Assert.Equal(12, decoder.CursorBackCount);
        }

        [Fact]
        public void CursorMoveWithAPrivatePrefixAndNoCountCountsOne()
        {
            EscapeSequenceDecoder decoder = NewDecoder();
            foreach (char c in "\x1b[?A") decoder.Consume(c);
            Assert.True(decoder.IsCursorUp);
            Assert.Equal(1, decoder.CursorUpCount);
        }

        // SGR 11 selects an alternate font, whose characters pass through; SGR 10 goes back.
        [Fact]
        public void FontSelectionSwitchesPassThrough()
        {
            EscapeSequenceDecoder decoder = NewDecoder();
            Assert.Equal("a\u000Eb", decoder.Filter("\x1b[11ma\u000Eb"));
            Assert.Equal("cd", decoder.Filter("\x1b[1;10mc\u000Ed"));
        }

        [Fact]
        public void SequenceSplitAcrossChunksIsSkipped()
        {
            EscapeSequenceDecoder decoder = NewDecoder();
            Assert.Equal("x", decoder.Strip(new StringBuilder("x\x1b[3")));
            Assert.True(decoder.InSequence);
            StringBuilder rest = new StringBuilder("1my");
            int skipped = decoder.SkipSequence(rest);
            Assert.Equal(2, skipped);
            Assert.False(decoder.InSequence);
        }
    }
}
