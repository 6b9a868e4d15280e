/// <summary>
/// Declares the input contract: one Encode overload takes a ConsoleKeyInfo key press, the other
/// plain text, beside a settable TerminalOptions value. The file also declares the blink,
/// intensity, erase and screen modes the screen interface uses.
/// </summary>
internal interface IKeyEncoder
{
    ComponentPro.Net.Terminal.TerminalOptions Options { get; set; }

    string Encode(System.ConsoleKeyInfo key);

    string Encode(string text);
}

namespace ComponentPro.Net.Terminal
{
    using System;

    internal enum BlinkMode
    {
        None,
        Slow,
        Rapid
    }

    internal enum IntensityMode
    {
        Normal,
        Bold,
        Faint
    }

    internal enum EraseMode
    {
        ToEnd,
        ToStart,
        All,
        Scrollback
    }

    internal enum ScreenMode
    {
        Normal,
        Alternate
    }
}
