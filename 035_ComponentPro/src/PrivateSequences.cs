/*
 * Builds private ESC [ 37 ... ] strings: FormatCommand embeds a code, FormatSubCommand a value
 * after 1, and two properties return fixed forms.
 */
using System;

static class PrivateSequences {
    public static string FormatSubCommand(int value) {
        return String.Format("\x001B[37;1;{0}]", value);
    }

    public static String FormatCommand(int code) {
        return String.Format("\x001B[37;{0}]", code);
    }

    public static String SubCommandOff {
        get { return "\x001B[37;2;0]"; }
    }

    public static String SubCommandOn {
        get { return "\x001B[37;2;1]"; }
    }
}
