/*
 * Special keys numbered 1 to 19: the arrows, editing and paging keys, Backspace, Tab, Enter,
 * Escape, and F1 to F5.
 */
namespace ComponentPro.Net.Terminal
{
    internal enum TerminalSpecialKey
    {
        Up = 1,
        Down = 2,
        Right = 3,
        Left = 4,
        Home = 5,
        End = 6,
        Insert = 7,
        Delete = 8,
        PageUp = 9,
        PageDown = 10,
        Backspace = 11,
        Tab = 12,
        Enter = 13,
        Escape = 14,
        F1 = 15,
        F2 = 16,
        F3 = 17,
        F4 = 18,
        F5 = 19,
    }
}
