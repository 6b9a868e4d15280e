using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Each mode is its own bit (1 to 32), so modes combine with |. No member is zero, so an empty
    /// set has no name.
    /// </summary>
    [Flags]
    internal enum TerminalModes
    {
        Insert = 1,
        AutoWrap = 2,
        ApplicationCursor = 4,
        ApplicationKeypad = 8,
        Origin = 16,
        NewLine = 32,
        // read by TerminalSettings (AutoWrap Dos, VT52 keys) and set nowhere else in the part
        DosWrap = 64,
        VT52 = 128,
    }
}
