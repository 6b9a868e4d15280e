/*
 * Picks the terminal type to emulate: VT100, VT220 or xterm.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum TerminalEmulation
    {
        Vt100 = 0,
        Vt220 = 1,
        Xterm = 2,
    }
}
