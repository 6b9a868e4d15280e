/*
 * Small enums shared by the terminal code; TerminalModes is a bit set that TerminalSettings keeps
 * in one field, setting bits from its public setters and testing them in its internal mode
 * properties.
 */
using System;

namespace ComponentPro.Net.Terminal {
    internal enum CharsetSlot {
        G0 = 0,
        G1 = 1,
    }

    /// <summary>
    /// Powers of two, so members can be combined with | and tested with &amp;.
    /// </summary>
    [Flags]
    internal enum TerminalOptions {
        Option1 = 1,
        Option2 = 2,
        Option3 = 4,
        Option4 = 8,
    }

    internal enum DecoderState {
        Normal = 0,
        Escape = 1,
        Control = 2,
    }

    internal enum ScreenBufferKind {
        Primary = 0,
        Alternate = 1,
    }

    internal enum KeypadMode {
        Numeric = 0,
        Application = 1,
    }

    /// <summary>
    /// Each member is a separate bit; SetMode in TerminalSettings sets or clears them without
    /// touching the others.
    /// </summary>
    [Flags]
    internal enum TerminalModes {
        AutoWrap = 1, 
        DosWrap = 2, 
        Vt52 = 4, 
        ApplicationCursorKeys = 8, 
        Extra1 = 16, 
        Extra2 = 32
    }

    internal enum EraseMode {
        ToEnd = 0,
        ToStart = 1,
        All = 2,
    }
}
