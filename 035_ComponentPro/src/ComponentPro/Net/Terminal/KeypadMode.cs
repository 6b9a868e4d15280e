/// <summary>
/// Picks numeric or application keypad behaviour. KeyModifierFlags are distinct bits, so Shift plus
/// Control combines to 5; also declares newline modes and the action-request handler.
/// </summary>
internal enum KeypadMode
{
    Numeric,
    Application
}

[System.Flags]
internal enum KeyModifierFlags
{
    Shift = 1,
    Alt = 2,
    Control = 4,
    Meta = 8
}

namespace ComponentPro.Net.Terminal
{
    using System;
    using System.Windows.Forms;

    public delegate void ActionRequestEventHandler(object sender, ActionRequestEventArgs e);

    internal enum NewLineMode
    {
        LineFeed,
        CarriageReturnLineFeed
    }
}
