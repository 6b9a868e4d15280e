/*
 * Checks ScriptEvent's factories and operators without a screen. &, | and ! build the same events
 * as And and Not, and equality compares the kind and the parts in order. So a | x differs from x |
 * a, Delay differs from Duration of the same length, and CursorAtPosition(2, 3) differs from (3,
 * 2).
 */
using System;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // The script events' composition and equality rules (the evaluator runs on the emulator's screen, not built yet).
    public class ScriptEventTests
    {
        [Fact]
        public void ComposedEventsCompareByKindAndParts()
        {
            ScriptEvent a = ScriptEvent.FromString("ready"), b = ScriptEvent.FromRegex("^\\$ $");
            Assert.Equal(ScriptEvent.FromString("ready"), a);
            Assert.Equal(ScriptEvent.And(a, ScriptEvent.TextOnScreen("x")), a & ScriptEvent.TextOnScreen("x"));
            Assert.NotEqual(a | ScriptEvent.TextOnScreen("x"), ScriptEvent.TextOnScreen("x") | a);
            Assert.Equal(!a, ScriptEvent.Not(ScriptEvent.FromString("ready")));
            // Two FromRegex events built from the same pattern compare unequal, unlike two
            // FromString events.
            Assert.NotEqual(ScriptEvent.FromRegex("^\\$ $"), b);
            Assert.NotEqual(ScriptEvent.Delay(5), ScriptEvent.Duration(5));
            Assert.Equal(ScriptEvent.CursorAtPosition(2, 3), ScriptEvent.CursorAtPosition(2, 3));
            Assert.NotEqual(ScriptEvent.CursorAtPosition(2, 3), ScriptEvent.CursorAtPosition(3, 2));
        }

        [Fact]
        public void FactoriesRefuseBadArguments()
        {
            // A negative position, an area of these bounds and a zero Delay are out of range. An
            // empty regex or text is an ArgumentException, and a null operand or string is an
            // ArgumentNullException.
            Assert.Throws<ArgumentOutOfRangeException>(() => ScriptEvent.CursorAtPosition(-1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => ScriptEvent.CursorInArea(0, 0, 0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => ScriptEvent.Delay(0));
            Assert.Throws<ArgumentException>(() => ScriptEvent.FromRegex(""));
            Assert.Throws<ArgumentException>(() => ScriptEvent.TextOnScreen(""));
            Assert.Throws<ArgumentNullException>(() => ScriptEvent.Not(null));
            Assert.Throws<ArgumentNullException>(() => ScriptEvent.FromString(null));
        }
    }
}
