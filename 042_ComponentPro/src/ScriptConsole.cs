/*
 * Keeps two buffers beside a c_ch screen: a copy of the cursor row, which c_944e3503 overwrites at
 * CursorLeft, and every character passed to c_759a07c9 since the last reset. The public members
 * lock the screen's SyncRoot, so they share one lock with the screen. BeginUpdate and EndUpdate
 * only forward to the screen.
 */
using System.Text;

internal class ScriptConsole : c_cn, c_b
{
    readonly c_ch screen;
    StringBuilder currentLine;
    int savedCursorLeft;
    int savedCursorTop;
    bool charWriting;
    StringBuilder receivedLine;
    readonly object syncRoot;

    public ScriptConsole(c_ch screen) : base(screen)
    {
        currentLine = new StringBuilder();
        receivedLine = new StringBuilder();
        this.screen = screen;
        syncRoot = this.screen.SyncRoot;
        // screen is assigned first because this virtual call reads it to fill currentLine from the
        // cursor row.
        c_22b3a98d();
        ResetReceivedLine();
    }

    protected override void c_30880c4c()
    {
        SaveCursorPosition();
    }

    protected override void c_5ef468cf()
    {
        receivedLine.Length = 0;
    }

    public string GetLineText(int row, int column, int length)
    {
        lock (syncRoot)
        {
            if (row == CursorTop)
            {
                // The cursor row comes from currentLine, not the screen. A column plus length past
                // its end makes StringBuilder.ToString throw ArgumentOutOfRangeException.
                return currentLine.ToString(column, length);
            }
            StringBuilder text = new StringBuilder();
            screen.c_f46a12a6(row, column, length, text);
            return text.ToString();
        }
    }

    public void ResetReceivedLine()
    {
        lock (syncRoot)
        {
            c_5ef468cf();
        }
    }

    public void BeginUpdate()
    {
        screen.c_2e3bf652();
    }

    void SaveCursorPosition()
    {
        savedCursorLeft = screen.RealCursorLeft;
        savedCursorTop = screen.CursorTop;
    }

    public void EndUpdate()
    {
        screen.c_6b18101c();
    }

    protected override void c_944e3503(char c)
    {
        // The StringBuilder indexer does not grow the buffer, so CursorLeft must stay below
        // currentLine.Length.
        currentLine[CursorLeft] = c;
    }

    protected override void c_22b3a98d()
    {
        currentLine.Length = 0;
        screen.c_f46a12a6(CursorTop, 0, Width, currentLine);
    }

    public override void c_759a07c9(char c)
    {
        lock (syncRoot)
        {
            // CharWritten is true only for code that runs inside base.c_759a07c9.
            charWriting = true;
            receivedLine.Append(c);
            base.c_759a07c9(c);
            charWriting = false;
        }
    }

    public bool CharWritten
    {
        get { return charWriting; }
    }

    public string CurrentLine
    {
        get
        {
            lock (syncRoot)
            {
                return currentLine.ToString();
            }
        }
    }

    public string ReceivedLine
    {
        get
        {
            lock (syncRoot)
            {
                return receivedLine.ToString();
            }
        }
    }
}
