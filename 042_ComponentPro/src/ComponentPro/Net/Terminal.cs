/*
 * Evaluates one node of a wait-for expression tree against the live terminal console and mirrors
 * the shape of the ScriptEvent tree. And, Or and Not nodes combine child validators that are
 * created lazily. Leaves test the received line, the current line, the cursor, the text at a
 * position, a screen region, written characters or elapsed time. Each leaf reports a hit, with its
 * screen position, to the ScriptMatch of the shared WaitforScript context, or a miss through
 * BreakMatch. Region and ConsoleChange leaves keep a StringBuilder copy of their screen area,
 * taken at construction and patched by OnCharWritten, and search that copy.
 * UpdateConsoleSizeChange keeps the screen bounds, and for ConsoleChange the buffer, in step with
 * a resized console.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net
{
    partial class TerminalScript
    {
        /// <summary>
        /// One validator per ScriptEvent node; all validators in a tree share one WaitforScript
        /// Context that supplies the console, prompt, timing values and match result.
        /// </summary>
        class ScriptEventValidator
        {
            /// <summary>
            /// (-1,-1) marks that no character has been written since construction; it falls
            /// outside any area whose origin is non-negative.
            /// </summary>
            readonly Point InvalidPoint = new Point(-1, -1);

            ScriptEventValidator _First;
            ScriptEventValidator _Second;
            /// <summary>
            /// Stored match state for leaves, read through IsMatch and by the default branch of
            /// MatchEvents; MatchEvents itself never clears it.
            /// </summary>
            bool IsMatchField;
            /// <summary>
            /// Region matching scans the whole buffer only while this is true, which is on the
            /// first MatchEvents call.
            /// </summary>
            bool IsFirstCall = true;

            // for waitfor regions
            StringBuilder[] Buffer;
            /// <summary>
            /// Whole-screen rectangle, set only for screen-position events; it stays empty for all
            /// other events, which makes UpdateConsoleSizeChange skip them.
            /// </summary>
            Rectangle ScreenBounds;
            /// <summary>
            /// Left empty when the event has no RegionSize, in which case OnCharWritten and
            /// GetLastWrittenCharLine treat every point as outside.
            /// </summary>
            Rectangle ValidateArea;

            /// <summary>
            /// Last read written character position.
            /// </summary>
            Point WrittenCharPoint;

            WaitforScript Context;

            public ScriptEventValidator(ScriptEvent scriptEvent, WaitforScript validatorContext)
            {
                // Data must be set before the switches below, because Id reads Data.Id.
                Data = scriptEvent;
                Context = validatorContext;
                WrittenCharPoint = InvalidPoint;

                switch (Id)
                {
                    // ConsoleChange copies every console row at full width, starting from the
                    // top-left cell. It then writes the full console size into the caller's
                    // ScriptEvent, so the ValidateArea step below sees a non-empty region.
                    case ScriptEventId.ConsoleChange:
                        Buffer = new StringBuilder[Console.Height];
                        CopyConsoleLines(0, new Point(0, 0), Console.Width);

                        // the region covers the whole console
                        scriptEvent.RegionSize = new Size(Console.Width, Console.Height);
                        break;

                    // Region copies only its own rows, starting at Data.Position with
                    // RegionSize.Width characters per row; buffer row i is console row Position.Y
                    // + i.
                    case ScriptEventId.Region:
                        Buffer = new StringBuilder[Data.RegionSize.Height];
                        CopyConsoleLines(0, Data.Position, Data.RegionSize.Width);
                        break;
                }

                switch (Id)
                {
                    case ScriptEventId.ConsoleChange:
                    case ScriptEventId.PositionHasText:
                    case ScriptEventId.Region:
                    case ScriptEventId.CursorPosition:
                    case ScriptEventId.CursorInRegion:
                        ScreenBounds = new Rectangle(0, 0, Console.Width, Console.Height);
                        break;
                }

                // This runs after the first switch, so ConsoleChange already has its RegionSize
                // set.
                if (scriptEvent.RegionSize != Size.Empty)
                {
                    ValidateArea = new Rectangle(scriptEvent.Position.X, scriptEvent.Position.Y, 
                        scriptEvent.RegionSize.Width, scriptEvent.RegionSize.Height);
                }
            }

            private bool DataPosisitionInScreenBounds()
            {
                // Rectangle.Contains excludes the right and bottom edges, so the position must be
                // an actual cell.
                return ScreenBounds.Contains(Data.Position);
            }

            private bool ValidateAreaInScreenBounds()
            {
                // True when the area lies wholly inside the screen, including the case where it
                // covers the whole screen.
                return ScreenBounds.Contains(ValidateArea) || ValidateArea.Equals(ScreenBounds);
            }

            /// <summary>
            /// Test this expression if its match.
            /// </summary>
            public bool MatchEvents()
            {
                // position stays (-1,-1) unless a branch locates the hit, and match is filled only
                // by the prompt and regex leaves.
                bool isMatch = false;
                Point position = new Point(-1, -1);
                Match match = null;

                switch (Id)
                {
                    case ScriptEventId.And:
                        // The non-short-circuit & and | always run both children, so each child
                        // updates its state and reports even when the result is already decided.
                        isMatch = First.MatchEvents() & Second.MatchEvents();
                        break;
                    case ScriptEventId.Or:
                        isMatch = First.MatchEvents() | Second.MatchEvents();
                        break;
                    case ScriptEventId.Not:
                        isMatch = !First.MatchEvents();
                        break;

                    #region Prompt & Line

                    case ScriptEventId.Prompt:
                        // Prompt matches only when the regex hit ends at the end of the received
                        // line. The position is the start of that hit on the cursor row: cursor at
                        // column 10 with a two-character prompt gives (8, CursorTop).
                        isMatch = IsRecievedLineMatch(Console.ReceivedLine, out match);
                        Context.Match.IsPrompt = isMatch;
                        if (isMatch) position = new Point(Console.CursorLeft - match.Length, Console.CursorTop);
                        break;

                    case ScriptEventId.Line:
                        var line = Console.ReceivedLine;
                        // An empty received line never matches; otherwise its last character must
                        // be a line feed.
                        if (line.Length > 0) isMatch = line[line.Length - 1] == '\n';
                        Context.Match.IsLine = isMatch;
                        break;

                    #endregion

                    case ScriptEventId.ReceivedLineContains:
                    case ScriptEventId.RegexReceivedLineMatch:
                        // Once IsMatchField is set, these leaves are not searched again. The
                        // position is reported only on the call where the state turns from false
                        // to true; later calls return true with position (-1,-1).
                        var oldMatch = IsMatchField;

                        if (!IsMatchField)
                        {
                            IsRecievedLineMatch(Console.ReceivedLine, out match);
                        }

                        if ((isMatch = IsMatchField) && !oldMatch)
                        {
                            if (Id == ScriptEventId.ReceivedLineContains)
                            {
                                // The position is computed as ending at the cursor: a 4-character
                                // text with the cursor at column 20 gives column 16.
                                position = new Point(Console.CursorLeft - Data.Text.Length, Console.CursorTop);
                            }
                            else
                            {
                                // match is set here, because the state was false before this call
                                // and so the search above ran.
                                position = new Point(Console.CursorLeft - match.Length, Console.CursorTop);
                            }
                        }
                        break;

                    case ScriptEventId.ConsoleChange:
                        // validate area background buffer
                        Data.RegionSize = new Size(Console.Width, Console.Height);
                        ValidateArea = new Rectangle(Data.Position.X, Data.Position.Y, Data.RegionSize.Width, Data.RegionSize.Height);
                        goto case ScriptEventId.Region;

                    // An off-screen position returns false before the notification at the end of
                    // the method, so no BreakMatch is sent; the same holds for the early returns
                    // of CursorPosition, CursorInRegion and Region.
                    case ScriptEventId.PositionHasText:
                        // validate area in console bounds
                        if (!DataPosisitionInScreenBounds()) return false;

                        // Reads from the position to the end of its row; the text must start
                        // exactly at that cell, compared ordinally.
                        var text = ConsoleTextAtCursor(Data.Position.Y, Data.Position.X);
                        if (isMatch = text.StartsWith(Data.Text, StringComparison.Ordinal))
                        {
                            position = Data.Position;
                        }
                        break;

                    case ScriptEventId.CurrentLineContains:
                        // Console.CurrentLine is searched again on every call; the helper also
                        // sets IsMatchField, but the result here comes from the fresh search.
                        if (isMatch = IsRecievedLineMatch(Console.CurrentLine))
                        {
                            position = new Point(Console.CursorLeft - Data.Text.Length, Console.CursorTop);
                        }
                        break;

                    case ScriptEventId.WriteChar:
                        if (isMatch = Console.CharWritten)
                        {
                            // The written character is placed one column left of the cursor.
                            position = new Point(Console.CursorLeft - 1, Console.CursorTop);
                        }
                        break;

                    case ScriptEventId.Delay:
                        // Matches once the context's ElapsedDelay reaches the value: with 500 ms,
                        // 499 fails and 500 succeeds.
                        isMatch = Data.Miliseconds <= Context.ElapsedDelay;
                        break;

                    case ScriptEventId.AnyCharWritten:
                        // After one character has been written, every later evaluation of this
                        // leaf succeeds.
                        IsMatchField |= Console.CharWritten;
                        isMatch = IsMatchField;
                        break;

                    case ScriptEventId.CursorPosition:
                        // validate area in console bounds
                        if (!DataPosisitionInScreenBounds()) return false;

                        // The cursor must be on the exact cell and visible; a hidden cursor never
                        // matches.
                        if (isMatch = (Console.CursorLeft == Data.Position.X && Console.CursorTop == Data.Position.Y) ? Console.CursorVisible : false)
                        {
                            position = new Point(Console.CursorLeft, Console.CursorTop);
                        }
                        break;

                    case ScriptEventId.CursorInRegion:
                        // validate area in console bounds
                        if (!DataPosisitionInScreenBounds()) return false;
                        if (!ValidateAreaInScreenBounds()) return false;

                        Point cursorPos = new Point(Console.CursorLeft, Console.CursorTop);

                        // Right and bottom edges are exclusive: Position (10,5) with size (20,3)
                        // covers columns 10 to 29 and rows 5 to 7.
                        if (isMatch = (ValidateArea.Contains(cursorPos) && Console.CursorVisible))
                        {
                            position = cursorPos;
                        }
                        break;

                    case ScriptEventId.TimeExpired:
                        // Elapsed time is measured from the context's ProcessStartedAt tick count
                        // to the current Environment.TickCount.
                        isMatch = Data.Miliseconds <= Environment.TickCount - Context.ProcessStartedAt;
                        break;

                    #region Region

                    case ScriptEventId.Region:
                        if (!DataPosisitionInScreenBounds()) return false;
                        if (!ValidateAreaInScreenBounds()) return false;

                        // The first evaluation searches every buffered row. The loop continues
                        // after a hit, so with several hits the reported position is that of the
                        // last matching row.
                        if (IsFirstCall)
                        {
                            var textLines = CurrentRegion();
                            
                            for (int i = 0; i < textLines.Length; i++)
                            {
                                int match_pos;
                                if ((match_pos = textLines[i].IndexOf(Data.Text, StringComparison.Ordinal)) >= 0)
                                {
                                    isMatch = true;
                                    position = new Point(Data.Position.X + match_pos, Data.Position.Y + i);
                                }
                            }

                            // later calls only check the line of the last written character
                            IsFirstCall = false;
                        }
                        else
                        {
                            // Later evaluations search only the buffered row of the last written
                            // character, and find nothing when that character fell outside the
                            // area.
                            string writtenLine = null;
                            if ((writtenLine = GetLastWrittenCharLine()) != null)
                            {
                                int match_pos;
                                if ((match_pos = writtenLine.IndexOf(Data.Text, StringComparison.Ordinal)) >= 0)
                                {
                                    isMatch = true;
                                    // The row comes from the written character; the column is the
                                    // region's left edge plus the offset found in the buffered
                                    // row.
                                    position = new Point(Data.Position.X + match_pos, WrittenCharRow);
                                }
                            }
                        }
                        break;

                    #endregion

                    default:
                        // Leaves with no test of their own, such as Timeout and Closed, return the
                        // state that MatchOperation sets.
                        isMatch = IsMatchField;
                        break;
                }

                // DisableMatchInfo suppresses only the report of a hit; a miss still calls
                // BreakMatch.
                bool notifyOption = (Data.Options & ExpectOptions.DisableMatchInfo) == 0;

                if (isMatch && notifyOption)
                {
                    Context.Match.Match(Data, position, match);
                }
                else if (!isMatch) Context.Match.BreakMatch(Data);
                

                return isMatch;
            }

            /// <summary>
            /// for validating operations that cannot be implemented by recursion.
            /// </summary>
            public bool MatchOperation(ScriptEventId operation)
            {
                // A node whose Id matches is marked as matched, and its children are not visited.
                if (this.Id == operation)
                {
                    this.IsMatch = true;
                    return true;
                }

                // try to find match recursively
                if (First == null) return false;
                // Both branches are searched with |, so every node in the tree with this Id gets
                // marked, not only the first one found.
                bool isMatch = First.MatchOperation(operation);
                if (Second != null) isMatch |= Second.MatchOperation(operation);
                return isMatch;
            }

            #region Buffer update

            private void CopyConsoleLines(int from, Point pos, int length)
            {
                // Fills buffer rows from index from to the end; row i is read from console row
                // pos.Y + i, starting at column pos.X, for length characters.
                for (int i = from; i < Buffer.Length; i++)
                {
                    string text = Console.ConsoleTextAtCursor(pos.Y + i, pos.X, length);
                    Buffer[i] = new StringBuilder(text);
                }
            }

            #endregion

            #region Regions

            /// <summary>
            /// Get the last line within the region that a character was written to.
            /// </summary>
            /// <returns>Last written character console line</returns>
            public string GetLastWrittenCharLine()
            {
                // Returns null until a character lands inside the tracked area; the buffer row is
                // the console row minus the area's top row.
                if (ValidateArea.Contains(WrittenCharPoint))
                    return Buffer[WrittenCharPoint.Y - Data.Position.Y].ToString();
               
                return null;
            }

            /// <summary>
            /// Current region text.
            /// </summary>
            public string[] CurrentRegion()
            {
                // Returns new strings, so changes to the result do not reach the buffer.
                var textLines = new string[Buffer.Length];
                for (int i = 0; i < Buffer.Length; i++)
                {
                    textLines[i] = Buffer[i].ToString();
                }
                return textLines;
            }

            #endregion

            bool IsRecievedLineMatch(string receivedLine)
            {
                Match match;
                return IsRecievedLineMatch(receivedLine, out match);
            }
            bool IsRecievedLineMatch(string receivedLine, out Match match)
            {
                match = null;
                switch (Id)
                {
                    case ScriptEventId.Prompt:
                        match = Context.Prompt.Match(receivedLine);
                        // Requiring the hit to end at the line's end rejects prompt-like text in
                        // the middle: for a line of length 5, a hit at index 3 with length 2
                        // passes. Unlike the branches below, this does not set IsMatch.
                        return match.Success && match.Index + match.Length == receivedLine.Length;
               
                    case ScriptEventId.RegexReceivedLineMatch:
                        match = Data.Regex.Match(receivedLine);
                        if (match.Success)
                        {
                            // A hit anywhere in the line sets IsMatch for this leaf.
                            IsMatch = true;
                            return true;
                        }
                        return false;
                   
                    case ScriptEventId.ReceivedLineContains:
                    case ScriptEventId.CurrentLineContains:
                        // Ordinal substring search; CurrentLineContains calls this with
                        // Console.CurrentLine instead of the received line.
                        if (receivedLine.IndexOf(Data.Text, StringComparison.Ordinal) >= 0)
                        {
                            IsMatch = true;
                            return true;
                        }
                        return false;
                }
                // Other Ids never match through this helper.
                return false;
            }

            #region Console text

            private string ConsoleTextAtCursor(int atRow, int atCol)
            {
                // Reads to the end of the row: width 80 and column 75 give 5 characters.
                int length = Console.Width - atCol;
                return ConsoleTextAtCursor(atRow, atCol, length);
            }

            private string ConsoleTextAtCursor(int atRow, int atCol, int length)
            {
                return Console.ConsoleTextAtCursor(atRow, atCol, length);
            }

            #endregion

            #region Char written event

            /// <summary>
            /// Called when a character has benn written in the console to validate written char points.
            /// </summary>
            public void OnCharWritten(char ch, int row, int col)
            {
                // Composite nodes pass the write on to their children, creating them if needed, so
                // every buffered leaf in the tree sees it.
                switch (Id)
                {
                    case ScriptEventId.Or:
                    case ScriptEventId.And:
                        this.First.OnCharWritten(ch, row, col);
                        this.Second.OnCharWritten(ch, row, col);
                        break;

                    case ScriptEventId.Not:
                        this.First.OnCharWritten(ch, row, col);
                        break;

                    default:
                        // Only Region and ConsoleChange leaves have a buffer; all other leaves
                        // ignore writes.
                        if (Buffer == null) return;

                        // write to check buffer
                        WrittenCharPoint = new Point(col, row);

                        // The point is recorded before this check, so a write outside the area
                        // makes GetLastWrittenCharLine return null until the next write inside it.
                        if (!ValidateArea.Contains(WrittenCharPoint)) return;

                        // Replaces one character in place: with Position (10,5), a write at row 6,
                        // column 12 changes index 2 of buffer row 1.
                        int writeIndex = col - Data.Position.X;
                        Buffer[row - Data.Position.Y]
                            .Remove(writeIndex, 1).Insert(writeIndex, ch);
                        break;
                }
            }

            #endregion

            /// <summary>
            /// Update console border.
            /// </summary>
            /// <param name="newC">New console size.</param>
            public void UpdateConsoleSizeChange(Size newC)
            {
                // Events whose ScreenBounds was never set have nothing to resize.
                if (ScreenBounds.Width == 0 || ScreenBounds.Height == 0)
                    return;

                if (Id == ScriptEventId.ConsoleChange)
                {
                    var oldBuffer = Buffer;
                    // The old width is taken from the length of the first buffered row.
                    int oldWidth = oldBuffer[0].Length;

                    if (newC.Height != Buffer.Length)
                    {
                        // The new array holds references to the surviving rows' StringBuilder
                        // objects; rows beyond the old height are filled from the console further
                        // down.
                        Buffer = new StringBuilder[newC.Height];
                        Array.Copy(oldBuffer, Buffer, Math.Min(oldBuffer.Length, Buffer.Length));
                    }

                    // update left border
                    int deltaWidth = Math.Abs(newC.Width - oldWidth);

                    // Only rows present at both heights are widened or cut at their right end:
                    // going from 80 to 100 columns appends 20 spaces, and going from 80 to 60
                    // removes the last 20 characters.
                    for (int i = 0; i < Math.Min(oldBuffer.Length, Buffer.Length); i++)
                    {
                        if (oldWidth < newC.Width)
                        {
                            Buffer[i].Append("".PadRight(deltaWidth, ' '));
                        }
                        else if (oldWidth > newC.Width)
                        {
                            Buffer[i].Remove(newC.Width, deltaWidth);
                        }
                    }

                    // Rows added by a taller console are read fresh at the console's current
                    // width.
                    if (Buffer.Length > oldBuffer.Length)
                    {
                        CopyConsoleLines(oldBuffer.Length, new Point(0, 0), Console.Width);
                    }
                }

                // The bounds follow the Console's current size, not the newC argument.
                ScreenBounds = new Rectangle(0, 0, Console.Width, Console.Height);
            }

            /// <summary>
            /// Console client application console instance.
            /// </summary>
            Console Console { get { return Context.Console; } }

            /// <summary>
            /// Validate expression provided by user.
            /// </summary>
            public ScriptEvent Data { get; private set; }

            /// <summary>
            /// First validator (for And, Or or Not validators)
            /// </summary>
            public ScriptEventValidator First
            {
                get
                {
                    // Built once on first access and then cached; null when Data.First is null.
                    if (_First == null && Data.First != null)
                        _First = new ScriptEventValidator(Data.First, Context);
                    return _First;
                }
            }

            /// <summary>
            /// Operation from ScriptEvent obejct supplied by user.
            /// </summary>
            public ScriptEventId Id { get { return Data.Id; } }

            /// <summary>
            /// This expression is match.
            /// </summary>
            public bool IsMatch
            {
                get
                {
                    // The state of And, Or and Not is recomputed from their children on every
                    // read; only leaves store it.
                    switch (Data.Id)
                    {
                        case ScriptEventId.And:
                            return First.IsMatch & Second.IsMatch;
                        case ScriptEventId.Or:
                            return First.IsMatch | Second.IsMatch;
                        case ScriptEventId.Not:
                            return !First.IsMatch;
                        default:
                            return IsMatchField;
                    }
                }
                set
                {
                    // Setting the state of And, Or or Not throws InvalidOperationException,
                    // because their state is always derived from their children.
                    switch (Data.Id)
                    {
                        case ScriptEventId.And:
                        case ScriptEventId.Or:
                        case ScriptEventId.Not:
                            throw new InvalidOperationException("Cannot set IsMatch on operation ScriptEvent.");
                        default:
                            IsMatchField = value;
                            break;
                    }
                }
            }

            /// <summary>
            /// Second validator (for And, Or validators)
            /// </summary>
            public ScriptEventValidator Second
            {
                get
                {
                    // Built once on first access and then cached; null when Data.Second is null.
                    if (_Second == null && Data.Second != null)
                        _Second = new ScriptEventValidator(Data.Second, Context);
                    return _Second;
                }
            }

            /// <summary>
            /// Last read character row.
            /// </summary>
            public int WrittenCharRow { get { return WrittenCharPoint.Y; } }
        }
    }
}
