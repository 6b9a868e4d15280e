using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.Net.Terminal;

// Written from its callers (TerminalScript's ScriptEventValidator and WaitforScript, Terminal.cs and
// Terminal.WaitforScript.cs): the screen the script events are evaluated on. No part holds it. It keeps a grid of
// TerminalCell and feeds it through a VT100/xterm escape-sequence parser: cursor moves, erase, character
// insert/delete/erase, SGR
// colours and attributes, scroll region, cursor visibility, save/restore cursor.
namespace ComponentPro.Net
{
    partial class TerminalScript
    {
        internal class Console
        {
            private enum ParseMode { Text, Escape, Csi, Osc, Charset }

            private TerminalCell[] cells;
            private readonly List<TerminalCell[]> history = new List<TerminalCell[]>();
            private ParseMode mode;
            private readonly StringBuilder sequence = new StringBuilder();
            private readonly StringBuilder receivedLine = new StringBuilder();
            private bool pendingWrap;
            private int scrollTop, scrollBottom;
            private int savedLeft, savedTop;
            private TerminalCell pen;
            private bool reverse;

            /// <summary>Called with the character, row and column of each character put on the screen.</summary>
            public event Action<char, int, int> Written;

            public Console(int width, int height)
            {
                Width = width;
                Height = height;
                CursorVisible = true;
                Reset();
            }

            public int Width { get; private set; }
            public int Height { get; private set; }
            public int CursorLeft { get; private set; }
            public int CursorTop { get; private set; }
            public bool CursorVisible { get; private set; }

            /// <summary>True when the last character processed was put on the screen.</summary>
            public bool CharWritten { get; private set; }

            /// <summary>The text received since the last line feed, that line feed included.</summary>
            public string ReceivedLine { get { return receivedLine.ToString(); } }

            /// <summary>Starts a new received line when the last one has ended (a wait begins after a line's end).</summary>
            public void EndReceivedLine()
            {
                if (receivedLine.Length > 0 && receivedLine[receivedLine.Length - 1] == '\n') receivedLine.Length = 0;
            }

            /// <summary>The text of the cursor's row.</summary>
            public string CurrentLine { get { return ConsoleTextAtCursor(CursorTop, 0, Width); } }

            public TerminalCell this[int row, int column] { get { return cells[row * Width + column]; } }

            /// <summary>The screen's cells, row by row.</summary>
            public TerminalCell[] Cells { get { return cells; } }

            /// <summary>The lines scrolled off the top of the screen, the latest last; at most HistoryMaxLength.</summary>
            public List<TerminalCell[]> History { get { return history; } }

            public int HistoryMaxLength { get; set; }

            /// <summary>The attributes and colours the next characters are written with.</summary>
            public TerminalCell Pen { get { return pen; } set { pen = value; } }

            /// <summary>The xterm mouse tracking mode the server set (1000, 1002, 1003), or 0.</summary>
            public int MouseTracking { get; private set; }

            public int ScrollTop { get { return scrollTop; } }
            public int ScrollBottom { get { return scrollBottom; } }

            /// <summary>
            /// The terminal's settings (VirtualTerminal's parser state), read as the text comes: AutoWrap Off keeps the
            /// cursor on the last column, ImplicitCr makes a line feed return it to the first column, and
            /// DestructiveBackspace makes a backspace erase the character it moves onto. None: wrap only.
            /// </summary>
            public TerminalSettings Settings { get; set; }

            private bool AutoWrap { get { return Settings == null || Settings.AutoWrap != AutoWrapMode.Off; } }
            private bool ImplicitCarriageReturn { get { return Settings != null && Settings.ImplicitCr; } }
            private bool DestructiveBackspace { get { return Settings != null && Settings.DestructiveBackspace; } }

            /// <summary>Blanks the screen and puts the cursor home.</summary>
            public void Clear()
            {
                for (int r = 0; r < Height; r++) ClearCells(r, 0, Width);
                MoveTo(0, 0);
            }

            public void SaveCursor() { savedLeft = CursorLeft; savedTop = CursorTop; }

            public void RestoreCursor() { MoveTo(savedTop, savedLeft); }

            /// <summary>Changes the screen size, keeping the cells that fit; the cursor stays on the screen.</summary>
            public void Resize(int width, int height)
            {
                TerminalCell[] old = cells;
                int oldWidth = Width, oldHeight = Height;
                Width = width;
                Height = height;
                cells = new TerminalCell[width * height];
                for (int r = 0; r < height; r++) ClearCells(r, 0, width);
                for (int r = 0; r < Math.Min(height, oldHeight); r++)
                    Array.Copy(old, r * oldWidth, cells, r * width, Math.Min(width, oldWidth));
                scrollTop = 0;
                scrollBottom = height - 1;
                MoveTo(CursorTop, CursorLeft);
            }

            public string ConsoleTextAtCursor(int row, int column, int length)
            {
                var text = new StringBuilder(length);
                for (int i = column; i < column + length && i < Width; i++)
                    text.Append(cells[row * Width + i].Character);
                return text.ToString();
            }

            private void Reset()
            {
                cells = new TerminalCell[Width * Height];
                pen = Blank();
                for (int r = 0; r < Height; r++) ClearCells(r, 0, Width);
                scrollTop = 0;
                scrollBottom = Height - 1;
                CursorLeft = CursorTop = 0;
                CursorVisible = true;
                MouseTracking = 0;
                pendingWrap = false;
                reverse = false;
                mode = ParseMode.Text;
            }

            private static TerminalCell Blank()
            {
                var cell = new TerminalCell();
                cell.Character = ' ';
                cell.ForeColor = -1;
                cell.BackColor = -1;
                return cell;
            }

            /// <summary>Processes one received character. Returns true when it is text (not part of a control sequence).</summary>
            public bool Write(char ch)
            {
                CharWritten = false;
                switch (mode)
                {
                    case ParseMode.Escape: Escape(ch); return false;
                    case ParseMode.Csi:
                        if (ch >= '@' && ch <= '~') { mode = ParseMode.Text; Csi(sequence.ToString(), ch); }
                        else sequence.Append(ch);
                        return false;
                    case ParseMode.Osc:
                        // An operating system command ends with BEL or ST (ESC \).
                        if (ch == '\a' || (ch == '\\' && sequence.Length > 0 && sequence[sequence.Length - 1] == '\x1b')) mode = ParseMode.Text;
                        else sequence.Append(ch);
                        return false;
                    case ParseMode.Charset: mode = ParseMode.Text; return false;
                }
                switch (ch)
                {
                    case '\x1b': mode = ParseMode.Escape; sequence.Length = 0; return false;
                    case '\r': CursorLeft = 0; pendingWrap = false; break;
                    case '\n': case '\v': case '\f': if (ImplicitCarriageReturn) CursorLeft = 0; LineFeed(); break;
                    case '\b':
                        if (CursorLeft > 0) CursorLeft--;
                        pendingWrap = false;
                        if (DestructiveBackspace) ClearCells(CursorTop, CursorLeft, CursorLeft + 1);
                        break;
                    case '\t': CursorLeft = Math.Min(Width - 1, (CursorLeft / 8 + 1) * 8); break;
                    case '\a': case '\0': case '\x0e': case '\x0f': return false;
                    default:
                        if (ch < ' ' || ch == '\x7f') return false;
                        Put(ch);
                        break;
                }
                // Every text character joins the received line; a new one starts after a line feed.
                if (receivedLine.Length > 0 && receivedLine[receivedLine.Length - 1] == '\n') receivedLine.Length = 0;
                receivedLine.Append(ch);
                return true;
            }

            private void Put(char ch)
            {
                if (pendingWrap)
                {
                    CursorLeft = 0;
                    LineFeed();
                }
                TerminalCell cell = pen;
                cell.Character = ch;
                // In reverse video the pen's colours are swapped: the default ones (fore 7 on back 0) show as 0 on 7.
                if (reverse && cell.ForeColor < 0) cell.ForeColor = 0;
                if (reverse && cell.BackColor < 0) cell.BackColor = 7;
                cells[CursorTop * Width + CursorLeft] = cell;
                CharWritten = true;
                if (Written != null) Written(ch, CursorTop, CursorLeft);
                // The cursor stays on the last column until the next character wraps it.
                if (CursorLeft == Width - 1) pendingWrap = AutoWrap;
                else CursorLeft++;
            }

            private void LineFeed()
            {
                pendingWrap = false;
                if (CursorTop == scrollBottom) Scroll(1);
                else if (CursorTop < Height - 1) CursorTop++;
            }

            /// <summary>Scrolls the scroll region up (positive) or down (negative) by the given number of lines.</summary>
            private void Scroll(int lines)
            {
                for (int n = 0; n < Math.Abs(lines); n++)
                {
                    if (lines > 0)
                    {
                        if (scrollTop == 0 && HistoryMaxLength > 0)
                        {
                            // A line scrolled off the whole screen's top goes into the history.
                            var line = new TerminalCell[Width];
                            Array.Copy(cells, 0, line, 0, Width);
                            history.Add(line);
                            if (history.Count > HistoryMaxLength) history.RemoveAt(0);
                        }
                        for (int r = scrollTop; r < scrollBottom; r++) CopyRow(r + 1, r);
                        ClearCells(scrollBottom, 0, Width);
                    }
                    else
                    {
                        for (int r = scrollBottom; r > scrollTop; r--) CopyRow(r - 1, r);
                        ClearCells(scrollTop, 0, Width);
                    }
                }
            }

            private void CopyRow(int from, int to)
            {
                Array.Copy(cells, from * Width, cells, to * Width, Width);
            }

            private void ClearCells(int row, int from, int to)
            {
                TerminalCell blank = Blank();
                blank.BackColor = pen.BackColor;
                for (int c = Math.Max(0, from); c < Math.Min(Width, to); c++) cells[row * Width + c] = blank;
            }

            private void Escape(char ch)
            {
                mode = ParseMode.Text;
                switch (ch)
                {
                    case '[': mode = ParseMode.Csi; break;
                    case ']': mode = ParseMode.Osc; break;
                    case '(': case ')': case '*': case '+': mode = ParseMode.Charset; break;
                    case '7': SaveCursor(); break;
                    case '8': RestoreCursor(); break;
                    case 'D': LineFeed(); break;
                    case 'E': CursorLeft = 0; LineFeed(); break;
                    case 'M':
                        if (CursorTop == scrollTop) Scroll(-1);
                        else if (CursorTop > 0) CursorTop--;
                        break;
                    case 'c': Reset(); break;
                }
            }

            public void MoveTo(int row, int column)
            {
                CursorTop = Math.Max(0, Math.Min(Height - 1, row));
                CursorLeft = Math.Max(0, Math.Min(Width - 1, column));
                pendingWrap = false;
            }

            private void Csi(string parameters, char final)
            {
                bool privateMode = parameters.StartsWith("?");
                if (privateMode) parameters = parameters.Substring(1);
                var args = new List<int>();
                foreach (string p in parameters.Split(';'))
                {
                    int value;
                    args.Add(int.TryParse(p, out value) ? value : 0);
                }
                int n = Math.Max(1, args[0]);
                switch (final)
                {
                    case 'A': MoveTo(CursorTop - n, CursorLeft); break;
                    case 'B': case 'e': MoveTo(CursorTop + n, CursorLeft); break;
                    case 'C': case 'a': MoveTo(CursorTop, CursorLeft + n); break;
                    case 'D': MoveTo(CursorTop, CursorLeft - n); break;
                    case 'E': MoveTo(CursorTop + n, 0); break;
                    case 'F': MoveTo(CursorTop - n, 0); break;
                    case 'G': case '`': MoveTo(CursorTop, n - 1); break;
                    case 'd': MoveTo(n - 1, CursorLeft); break;
                    case 'H': case 'f': MoveTo(n - 1, Math.Max(1, args.Count > 1 ? args[1] : 0) - 1); break;
                    case 'J':
                        if (args[0] == 0) { ClearCells(CursorTop, CursorLeft, Width); for (int r = CursorTop + 1; r < Height; r++) ClearCells(r, 0, Width); }
                        else if (args[0] == 1) { ClearCells(CursorTop, 0, CursorLeft + 1); for (int r = 0; r < CursorTop; r++) ClearCells(r, 0, Width); }
                        else for (int r = 0; r < Height; r++) ClearCells(r, 0, Width);
                        break;
                    case '@': case 'P':
                        // ICH inserts blanks at the cursor, DCH deletes characters there; the rest of the line shifts.
                        n = Math.Min(n, Width - CursorLeft);
                        int at = CursorTop * Width + CursorLeft;
                        if (final == '@') Array.Copy(cells, at, cells, at + n, Width - CursorLeft - n);
                        else Array.Copy(cells, at + n, cells, at, Width - CursorLeft - n);
                        ClearCells(CursorTop, final == '@' ? CursorLeft : Width - n, final == '@' ? CursorLeft + n : Width);
                        break;
                    case 'X': ClearCells(CursorTop, CursorLeft, CursorLeft + n); break;
                    case 'K':
                        if (args[0] == 0) ClearCells(CursorTop, CursorLeft, Width);
                        else if (args[0] == 1) ClearCells(CursorTop, 0, CursorLeft + 1);
                        else ClearCells(CursorTop, 0, Width);
                        break;
                    case 'r':
                        int top = Math.Max(1, args[0]) - 1;
                        int bottom = (args.Count > 1 && args[1] > 0 ? Math.Min(args[1], Height) : Height) - 1;
                        if (top < bottom) { scrollTop = top; scrollBottom = bottom; MoveTo(0, 0); }
                        break;
                    case 'S': Scroll(n); break;
                    case 'T': Scroll(-n); break;
                    case 'L': case 'M':
                        if (CursorTop < scrollTop || CursorTop > scrollBottom) break;
                        int oldTop = scrollTop;
                        scrollTop = CursorTop;
                        Scroll(final == 'L' ? -n : n);
                        scrollTop = oldTop;
                        CursorLeft = 0;
                        break;
                    case 'h': case 'l':
                        if (privateMode && args.Contains(25)) CursorVisible = final == 'h';
                        // xterm mouse tracking: 1000 presses, 1002 also moves with a button down, 1003 all moves
                        foreach (int mode in new[] { 1000, 1002, 1003 })
                            if (privateMode && args.Contains(mode)) MouseTracking = final == 'h' ? mode : 0;
                        break;
                    case 'm': SelectGraphicRendition(args); break;
                    case 's': savedLeft = CursorLeft; savedTop = CursorTop; break;
                    case 'u': MoveTo(savedTop, savedLeft); break;
                }
            }

            private void SelectGraphicRendition(List<int> args)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    int a = args[i];
                    if (a == 0) { TerminalCell blank = Blank(); pen = blank; reverse = false; }
                    else if (a == 1) pen.Bold = true;
                    else if (a == 3) pen.Italic = true;
                    else if (a == 4) pen.Underline = ConsoleUnderline.Single;
                    else if (a == 5) pen.Blink = true;
                    else if ((a == 7 || a == 27) && reverse != (a == 7)) { reverse = a == 7; int fore = pen.ForeColor; pen.ForeColor = pen.BackColor; pen.BackColor = fore; }
                    else if (a == 21) pen.Underline = ConsoleUnderline.Double;
                    else if (a == 22) pen.Bold = false;
                    else if (a == 23) pen.Italic = false;
                    else if (a == 24) pen.Underline = ConsoleUnderline.None;
                    else if (a == 25) pen.Blink = false;
                    else if (a >= 30 && a <= 37) pen.ForeColor = a - 30;
                    else if (a == 39) pen.ForeColor = -1;
                    else if (a >= 40 && a <= 47) pen.BackColor = a - 40;
                    else if (a == 49) pen.BackColor = -1;
                    else if (a >= 90 && a <= 97) pen.ForeColor = a - 90 + 8;
                    else if (a >= 100 && a <= 107) pen.BackColor = a - 100 + 8;
                    else if ((a == 38 || a == 48) && i + 2 < args.Count && args[i + 1] == 5)
                    {
                        // xterm 256-colour index: 38;5;n or 48;5;n
                        if (a == 38) pen.ForeColor = args[i + 2]; else pen.BackColor = args[i + 2];
                        i += 2;
                    }
                }
            }
        }
    }
}
