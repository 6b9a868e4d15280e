/*
 * Defines the screen surface an emulator drives. Cursor position, underline, blink, intensity,
 * reverse and cursor visibility are read and set as properties. Width, height, scroll region,
 * margins and buffer rows are read-only. Changes go through the methods for writing, erasing,
 * copying, inserting lines, resetting and resizing, and RequestAction passes requests such as a
 * bell or disconnect upward.
 */
namespace ComponentPro.Net.Terminal
{
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

    internal interface ITerminalScreen
    {
        int CursorLeft { get; set; }

        int CursorTop { get; set; }

        ConsoleUnderline Underline { get; set; }

        BlinkMode Blink { get; set; }

        IntensityMode Intensity { get; set; }

        bool Reverse { get; set; }

        bool CursorVisible { get; set; }

        int ScreenWidth { get; }

        int ScreenHeight { get; }

        int ScrollTop { get; }

        int ScrollBottom { get; }

        int BufferRows { get; }

        int MarginLeft { get; }

        int MarginRight { get; }

        void MoveCursor(int column, int row);

        void InsertLines(int count, int row);

        void Write(string text);

        void EraseArea(int left, int top, int right, int bottom);

        /// <summary>
        /// The source is a rectangle given by four edges, and only the target's left and top are
        /// passed.
        /// </summary>
        void CopyArea(int sourceLeft, int sourceTop, int sourceRight, int sourceBottom, int targetLeft, int targetTop);

        void Reset(bool full);

        void SetScreenMode(ScreenMode mode, bool clear);

        void Erase(EraseMode mode);

        void Flush();

        void RequestAction(RequestedAction action);

        void RequestAction(ActionRequestEventArgs e);

        void Resize(int width, int height);

        void SetTabStop(int column);
    }
}
