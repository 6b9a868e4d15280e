namespace ComponentPro.Net.Terminal
{
    using System;

    [Flags]
    internal enum CharacterAttributes
    {
        Bold = 1,
        Faint = 2,
        Italic = 4,
        Underline = 8,
        Blink = 0x10,
        Inverse = 0x20
    }

    internal enum OriginMode
    {
        Absolute,
        Relative
    }

    internal enum CursorStyle
    {
        Block,
        Underline,
        Bar
    }

    /// <summary>
    /// Values are distinct powers of two, so Text | Scroll = 5.
    /// </summary>
#if TERMINAL_V63 // 042's ScreenUpdateKind.cs is built
    internal enum ScreenUpdateKind
    {
        Text = 1,
        Cursor = 2,
        Scroll = 4,
        Resize = 8
    }
#endif

    [Flags]
    internal enum MouseButtonFlags
    {
        None = 0,
        Left = 1,
        Middle = 2,
        Right = 4,
        /// <summary>
        /// All equals Left | Middle | Right, which is 1 + 2 + 4.
        /// </summary>
        All = 7
    }

    internal enum WrapMode
    {
        NoWrap,
        Wrap
    }
}
