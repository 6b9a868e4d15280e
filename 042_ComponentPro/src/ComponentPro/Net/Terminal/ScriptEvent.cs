using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Represents script event.
    /// </summary>
    public class ScriptEvent
    {
        /// <summary>
        /// Gets the "any text" event.
        /// </summary>
        /// <remarks>
        /// This event is associated with a single text received from a connected device.
        /// </remarks>
        public static ScriptEvent AnyText { get; private set; }

        /// <summary>
        /// Gets the "char" event.
        /// </summary>
        /// <remarks>
        /// This event is associated with a single char received from a connected device.
        /// </remarks>
        internal static ScriptEvent Char { get; private set; }

        /// <summary>
        /// Gets the "connection closed" event.
        /// </summary>
        public static ScriptEvent Closed { get; private set; }

        /// <summary>
        /// Gets the first event that was used to create this event. 
        /// </summary>
        internal ScriptEvent First { get; private set; }

        /// <summary>
        /// Gets the id of this event.
        /// </summary>
        internal ScriptEventId Id { get; private set; }

        /// <summary>
        /// Gets the "line" event.
        /// </summary>
        /// <remarks>
        /// This event is associated with a single line received from a connected device.
        /// Line is ended with "\n".
        /// </remarks>
        public static ScriptEvent Line { get; private set; }

        /// <summary>
        /// Gets the duration time of this event.
        /// </summary>
        internal int Miliseconds { get; set; }

        /// <summary>
        /// Gets options that are associated with this event.
        /// </summary>
        internal ExpectOptions Options { get; set; }

        /// <summary>
        /// Gets the position of the text that is part of this event.
        /// </summary>
        internal Point Position { get; private set; }

        /// <summary>
        /// Gets the "prompt" event.
        /// </summary>
        /// <remarks>
        /// This event is associated with a single line buffer emitted from a connected device:
        /// the last line without the ending character \n.
        /// </remarks>
        public static ScriptEvent Prompt { get; private set; }

        /// <summary>
        /// Gets the regular expression that is part of this event.
        /// </summary>
        internal Regex Regex { get; private set; }

        /// <summary>
        /// Gets the size of the region that is part of this event.
        /// </summary>
        internal Size RegionSize { get; set; }

        /// <summary>
        /// Gets the second event that was used to create this event.
        /// </summary>
        internal ScriptEvent Second { get; private set; }

        /// <summary>
        /// Gets or sets a user-defined object that contains data to associate with this event.
        /// </summary>
        public Object Tag { get; set; }

        /// <summary>
        /// Gets the text that is part of this event.
        /// </summary>
        internal string Text { get; private set; }

        /// <summary>
        /// Gets the "timeout" event.
        /// </summary>
        /// <remarks>
        /// This event is associated with connection timeout.
        /// </remarks>
        public static ScriptEvent Timeout { get; private set; }

        #region Constructor
        /// <summary>
        /// Prompt is built as the prompt test combined with a 50 ms delay, so it also waits briefly
        /// after the prompt shows up. Describe and ToString find it by equality with this combined
        /// event.
        /// </summary>
        static ScriptEvent()
        {
            AnyText = new ScriptEvent(ScriptEventId.AnyText);
            Char = new ScriptEvent(ScriptEventId.Char);
            Line = new ScriptEvent(ScriptEventId.Line);
            ScriptEvent delay = new ScriptEvent(ScriptEventId.Delay, ExpectOptions.NoCaseSensitive);
            delay.Miliseconds = 50;
            Prompt = new ScriptEvent(ScriptEventId.Prompt, ExpectOptions.NoCaseSensitive) & delay;
            Timeout = new ScriptEvent(ScriptEventId.Timeout);
            Closed = new ScriptEvent(ScriptEventId.Closed);
        }

        ScriptEvent(ScriptEventId id)
        {
            this.Id = id;
        }

        ScriptEvent(ScriptEventId id, ExpectOptions options)
        {
            this.Id = id;
            Options = options;
        }

        ScriptEvent(ScriptEventId id, string text)
        {
            this.Id = id;
            this.Text = text;
        }

        ScriptEvent(ScriptEventId id, Regex regex)
        {
            this.Id = id;
            this.Regex = regex;
        }

        ScriptEvent(ScriptEventId id, ScriptEvent e1, ScriptEvent e2)
        {
            this.Id = id;
            this.First = e1;
            this.Second = e2;
        }

        ScriptEvent(ScriptEventId id, ScriptEvent e1, ScriptEvent e2, ExpectOptions options)
        {
            this.Id = id;
            this.First = e1;
            this.Second = e2;
            this.Options = options;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Logical "and" operation on two events.
        /// </summary>
        public static ScriptEvent And(ScriptEvent e1, ScriptEvent e2)
        {
            return new ScriptEvent(ScriptEventId.And, e1, e2);
        }

        /// <summary>
        /// Creates the script event as test if cursor is at specified position.
        /// </summary>
        /// <param name="row">Cursor row-position.</param>
        /// <param name="column">Cursor column-position.</param>
        /// <returns>The new script event.</returns>
        public static ScriptEvent CursorAtPosition(int row, int column)
        {
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row", "Row must be greater than or equal to 0.");
            }
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("column", "Column must be greater than or equal to 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.CursorAtPosition);
            // Point holds column as X and row as Y, the reverse of the argument order.
            e.Position = new Point(column, row);
            return e;
        }

        /// <summary>
        /// Creates the script event as test if cursor is in region.
        /// </summary>
        /// <param name="row">The row to start from.</param>
        /// <param name="column">The column to start from.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent CursorInArea(int row, int column, int width, int height)
        {
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row", "Row must be greater than or equal to 0.");
            }
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("column", "Column must be greater than or equal to 0.");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "Width must be greater than 0.");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height", "Height must be greater than 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.CursorInRegion);
            e.Position = new Point(column, row);
            e.RegionSize = new Size(width, height);
            return e;
        }

        /// <summary>
        /// Creates the delay script event.
        /// </summary>
        /// <remarks>
        /// This event will be always matched and the specified delay time will elapse in the meantime.
        /// If the event is the last event in the chain, the whole expect operation will be delayed too.
        /// </remarks>
        /// <param name="miliseconds">Delay time.</param>
        /// <returns>The delay script event.</returns>
        public static ScriptEvent Delay(int miliseconds)
        {
            if (miliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException("miliseconds", "Duration must be greater than 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.Delay);
            e.Miliseconds = miliseconds;
            return e;
        }

        /// <summary>
        /// Creates the receive time script event.
        /// </summary>
        /// <remarks>
        /// This event will be matched if no data will be received from the connected device
        /// during the specified time.
        /// </remarks>
        /// <param name="miliseconds">Maximum receive time.</param>
        /// <returns>The receive time script event.</returns>
        public static ScriptEvent Duration(int miliseconds)
        {
            if (miliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException("miliseconds", "Duration time must be greater than 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.Duration);
            e.Miliseconds = miliseconds;
            return e;
        }

        /// <summary>
        /// Compares this script event to the specified object.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Events are equal by kind and content, so separately built events compare equal. Tag
            // is ignored. Options and RegionSize count only for the kinds listed.
            if (!(obj is ScriptEvent))
            {
                return false;
            }
            ScriptEvent e = (ScriptEvent)obj;
            if (Id != e.Id)
            {
                return false;
            }
            switch (Id)
            {
                case ScriptEventId.And:
                case ScriptEventId.Or:
                    // Compound events compare their parts in order, so a | b does not equal b | a.
                    return First.Equals(e.First) && Second.Equals(e.Second);
                case ScriptEventId.Not:
                    return First.Equals(e.First);
                case ScriptEventId.Char:
                case ScriptEventId.Timeout:
                case ScriptEventId.Prompt:
                case ScriptEventId.Line:
                case ScriptEventId.AnyText:
                case ScriptEventId.Closed:
                    // These kinds carry no data, so one of each kind equals any other of the same
                    // kind.
                    return true;
                case ScriptEventId.Text:
                case ScriptEventId.TextOnScreen:
                case ScriptEventId.TextOnCursorLine:
                    return Text.Equals(e.Text);
                case ScriptEventId.Regex:
                    // Regex does not override Equals, so two Regex objects built from the same
                    // pattern still differ here.
                    return Regex.Equals(e.Regex);
                case ScriptEventId.TextAtPosition:
                    return Text.Equals(e.Text) && Position.Equals(e.Position);
                case ScriptEventId.TextInRegion:
                    return Text.Equals(e.Text) && Position.Equals(e.Position) &&
                      RegionSize.Equals(e.RegionSize);
                case ScriptEventId.Delay:
                    // Duration and Delay with the same time are still unequal, because the Id
                    // check above runs first.
                    return Miliseconds == e.Miliseconds;
                case ScriptEventId.CursorAtPosition:
                    return Position.Equals(e.Position);
                case ScriptEventId.CursorInRegion:
                    return Position.Equals(e.Position) && RegionSize.Equals(e.RegionSize);
                case ScriptEventId.Duration:
                    return Miliseconds == e.Miliseconds;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Creates the script event from the regular expression.
        /// </summary>
        /// <param name="regex">The regular expression.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent FromRegex(Regex regex)
        {
            if (regex == null)
            {
                throw new ArgumentNullException("regex");
            }
            // Goes through the implicit conversion below.
            return regex;
        }

        /// <summary>
        /// Creates the script event from the regular expression pattern.
        /// </summary>
        /// <param name="pattern">The regular expression pattern.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent FromRegex(string pattern)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }
            if (pattern.Length == 0)
            {
                throw new ArgumentException("Regular expression pattern must not be empty.", "pattern");
            }
            return new ScriptEvent(ScriptEventId.Regex, new Regex(pattern));
        }

        /// <summary>
        /// Creates the script event from the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent FromString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Goes through the implicit conversion below, so an empty string is accepted here,
            // unlike the other text factories.
            return text;
        }

        /// <summary>
        /// Serves as a hash function for script event type.
        /// </summary>
        public override int GetHashCode()
        {
            // Stays consistent with Equals. Kinds not listed hash by Id only, so unequal events of
            // the same kind may collide.
            switch (Id)
            {
                case ScriptEventId.And:
                case ScriptEventId.Or:
                    return Id.GetHashCode() ^ First.GetHashCode() ^
                        Second.GetHashCode();
                case ScriptEventId.Not:
                    // Bitwise negation keeps !e from hashing the same as e.
                    return ~First.GetHashCode();
                case ScriptEventId.Text:
                case ScriptEventId.TextOnScreen:
                case ScriptEventId.TextAtPosition:
                case ScriptEventId.TextInRegion:
                case ScriptEventId.TextOnCursorLine:
                    return Id.GetHashCode() ^ Text.GetHashCode();
                case ScriptEventId.Regex:
                    return Regex.GetHashCode();
                default:
                    return Id.GetHashCode();
            }
        }

        /// <summary>
        /// Like ToString, but puts the matched text into the prompt case and the time into the
        /// timeout case, at every level of nesting.
        /// </summary>
        internal String Describe(String text, int time)
        {
            if (Equals(Prompt))
            {
                return String.Format("prompt: '{0}'", text);
            }
            StringBuilder s = new StringBuilder();
            switch (Id)
            {
                case ScriptEventId.And:
                    s.Append("(");
                    s.Append(First.Describe(text, time));
                    s.Append(" & ");
                    s.Append(Second.Describe(text, time));
                    s.Append(")");
                    break;
                case ScriptEventId.Or:
                    s.Append("(");
                    s.Append(First.Describe(text, time));
                    s.Append(" | ");
                    s.Append(Second.Describe(text, time));
                    s.Append(")");
                    break;
                case ScriptEventId.Not:
                    s.Append("!");
                    s.Append(First.Describe(text, time));
                    break;
                case ScriptEventId.Timeout:
                    s.Append("timeout: ");
                    s.Append(time);
                    break;
                default:
                    s.Append(ToString());
                    break;
            }
            return s.ToString();
        }

        /// <summary>
        /// Logical "not" operation on event.
        /// </summary>
        public static ScriptEvent Not(ScriptEvent e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            return new ScriptEvent(ScriptEventId.Not, e, null);
        }

        /// <summary>
        /// Logical "and" operation on two events.
        /// </summary>
        public static ScriptEvent operator &(ScriptEvent e1, ScriptEvent e2)
        {
            return And(e1, e2);
        }

        /// <summary>
        /// Logical "or" operation on two events.
        /// </summary>
        public static ScriptEvent operator |(ScriptEvent e1, ScriptEvent e2)
        {
            return Or(e1, e2);
        }

        /// <summary>
        /// Implicitly converts a string to an event.
        /// </summary>
        public static implicit operator ScriptEvent(String text)
        {
            return new ScriptEvent(ScriptEventId.Text, text);
        }

        /// <summary>
        /// Implicitly converts a regex to an event.
        /// </summary>
        public static implicit operator ScriptEvent(Regex regex)
        {
            return new ScriptEvent(ScriptEventId.Regex, regex);
        }

        /// <summary>
        /// Logical "not" operation on event.
        /// </summary>
        public static ScriptEvent operator !(ScriptEvent e)
        {
            return Not(e);
        }

        /// <summary>
        /// Logical "or" operation on a group of events.
        /// </summary>
        public static ScriptEvent Or(params ScriptEvent[] events)
        {
            if (events == null)
            {
                throw new ArgumentNullException("events", "Value cannot be null.");
            }
            if (events.Length == 0)
            {
                throw new ArgumentException("Specify at least one event.", "events");
            }
            // Folds from the right, so Or(a, b, c) becomes a | (b | c). A single event is returned
            // unchanged.
            ScriptEvent res = events[events.Length - 1];
            for (int i = events.Length - 2; i >= 0; i--)
            {
                res = Or(events[i], res);
            }
            return res;
        }

        /// <summary>
        /// Logical "or" operation on two events.
        /// </summary>
        public static ScriptEvent Or(ScriptEvent e1, ScriptEvent e2)
        {
            return new ScriptEvent(ScriptEventId.Or, e1, e2);
        }

        /// <summary>
        /// Sets a user-defined object to associate with this event.
        /// </summary>
        /// <param name="tag">The user-defined object.</param>
        /// <returns>This event instance.</returns>
        public ScriptEvent SetTag(Object tag)
        {
            Tag = tag;
            return this;
        }

        /// <summary>
        /// Creates the script event as test if text is available at specified position.
        /// </summary>
        /// <param name="text">Text to check.</param>
        /// <param name="row">Text row-position.</param>
        /// <param name="column">Text column-position.</param>
        /// <returns>The new script event.</returns>
        public static ScriptEvent TextAtPosition(string text, int row, int column)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (text.Length == 0)
            {
                throw new ArgumentException("Text should not be empty.", "text");
            }
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row", "Row must be greater than equal to 0.");
            }
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("column", "Column must be greater than equal to 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.TextAtPosition, text);
            e.Position = new Point(column, row);
            return e;
        }

        /// <summary>
        /// Creates the script event as test if text is available in the specified region.
        /// </summary>
        /// <param name="text">Text to check.</param>
        /// <param name="row">The row to start from.</param>
        /// <param name="column">The column to start from.</param>
        /// <param name="width">Width in characters of the region.</param>
        /// <param name="height">Height in characters of the region.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent TextInRegion(string text, int row, int column, int width, int height)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (text.Length == 0)
            {
                throw new ArgumentException("Text should not be empty.", "text");
            }
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row", "Row must be greater than or equal to 0.");
            }
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("column", "Column must be greater than equal to 0.");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "Width must be greater than 0.");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height", "Height must be greater than 0.");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.TextInRegion, text);
            e.Position = new Point(column, row);
            e.RegionSize = new Size(width, height);
            return e;
        }

        /// <summary>
        /// Creates the script event as test if text is contained in the line with cursor.
        /// </summary>
        /// <remarks>
        /// The script event is matched if the the line (with cursor) contains that text.
        /// </remarks>
        /// <param name="text">The text to check.</param>
        /// <returns>The script event.</returns>
        public static ScriptEvent TextOnCursorLine(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (text.Length == 0)
            {
                throw new ArgumentException("Text should not be empty.", "text");
            }
            return new ScriptEvent(ScriptEventId.TextOnCursorLine, text);
        }

        /// <summary>
        /// Creates the script event as test if text is contained on terminal screen.
        /// </summary>
        /// <remarks>
        /// The script event is matched if the terminal screen contains that text starting from cursor
        /// position. The text will match even if it spans through multiple lines.
        /// </remarks>
        /// <param name="text">Text to check.</param>
        /// <returns>The new script event.</returns>
        public static ScriptEvent TextOnScreen(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (text.Length == 0)
            {
                throw new ArgumentException("Text must not be empty.", "text");
            }
            ScriptEvent e = new ScriptEvent(ScriptEventId.TextOnScreen, text);
            // Position starts at the origin for on-screen text search.
            e.Position = new Point(0, 0);
            return e;
        }

        /// <summary>
        /// Returns a string that represents the current script event.
        /// </summary>
        public override String ToString()
        {
            // Checked before the switch, so the combined prompt-and-delay event prints as "prompt"
            // and not as an And of its parts.
            if (Equals(Prompt))
            {
                return "prompt";
            }
            StringBuilder s = new StringBuilder();
            switch (Id)
            {
                case ScriptEventId.And:
                    s.Append("(");
                    s.Append(First.ToString());
                    s.Append(" & ");
                    s.Append(Second.ToString());
                    s.Append(")");
                    break;
                case ScriptEventId.Or:
                    s.Append("(");
                    s.Append(First.ToString());
                    s.Append(" | ");
                    s.Append(Second.ToString());
                    s.Append(")");
                    break;
                case ScriptEventId.Not:
                    s.Append("!");
                    s.Append(First.ToString());
                    break;
                case ScriptEventId.Timeout:
                    s.Append("timeout");
                    break;
                case ScriptEventId.Line:
                    s.Append("Line");
                    break;
                case ScriptEventId.Text:
                    s.Append("received text: '");
                    s.Append(Text);
                    s.Append("'");
                    break;
                case ScriptEventId.Regex:
                    s.Append("received regex: '");
                    s.Append(Regex);
                    s.Append("'");
                    break;
                case ScriptEventId.TextOnScreen:
                    s.Append("text on screen: '");
                    s.Append(Text);
                    s.Append("'");
                    break;
                case ScriptEventId.TextAtPosition:
                    s.Append("text at position: ");
                    s.Append(Position.ToString());
                    s.Append(" '");
                    s.Append(Text);
                    s.Append("'");
                    break;
                case ScriptEventId.TextInRegion:
                    s.Append("text in region: ");
                    s.Append(Position);
                    s.Append("x");
                    s.Append(RegionSize);
                    s.Append(" '");
                    s.Append(Text);
                    s.Append("'");
                    break;
                case ScriptEventId.TextOnCursorLine:
                    s.Append("text on cursor line: '");
                    s.Append(Text);
                    s.Append("'");
                    break;
                case ScriptEventId.Char:
                    s.Append("char");
                    break;
                case ScriptEventId.Closed:
                    s.Append("closed");
                    break;
                case ScriptEventId.Delay:
                    s.Append("delay: ");
                    s.Append(Miliseconds);
                    break;
                case ScriptEventId.AnyText:
                    s.Append("any text");
                    break;
                case ScriptEventId.CursorAtPosition:
                    s.Append("cursor at position: ");
                    s.Append(Position);
                    break;
                case ScriptEventId.CursorInRegion:
                    s.Append("cursor in area: ");
                    s.Append(Position);
                    s.Append("x");
                    s.Append(RegionSize);
                    break;
                case ScriptEventId.Duration:
                    s.Append("receive time: ");
                    s.Append(Miliseconds);
                    break;
            }
            return s.ToString();
        }
        #endregion
    }
}
