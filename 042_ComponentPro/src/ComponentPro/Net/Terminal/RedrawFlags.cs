/*
 * Redraw bits for text, cursor and scrollbar; All, with the value 7, sets all three.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    [Flags]
    internal enum RedrawFlags
    {
        None = 0,
        Text = 1,
        Cursor = 2,
        Scrollbar = 4,
        All = 7,
    }
}
