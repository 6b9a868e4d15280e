using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using ComponentPro.Net.Terminal;
using ComponentPro.Terminal;

using System.Collections.Generic;

namespace ComponentPro.Terminal {
	/// <summary>
	/// Contains event runtime members.
	/// </summary>
	internal class ScriptPredicate {

		/// <summary>
		/// The source of all the members of the current instance.
		/// </summary>
		private ComponentPro.Net.Terminal.ScriptEvent source;

		/// <summary>
		/// Point (-1, -1).
		/// </summary>
		private readonly Point defaultPoint;

		/// <summary>
		/// First operand.
		/// </summary>
		private ScriptPredicate eventA;

		/// <summary>
		/// Flag whether this event has matched.
		/// </summary>
		private bool isMatch;

		/// <summary>
		/// Flag that is checked to force reevaluating the predicate.
		/// </summary>
		private bool dirty;

		/// <summary>
		/// Rows of terminal screen.
		/// </summary>
		private StringBuilder[] screenRows;

		/// <summary>
		/// Bounds (location starting from (0, 0) and size).
		/// </summary>
		private Rectangle bounds;

		/// <summary>
		/// Bounds (bounds of a region or terminal width and height).
		/// </summary>
		private Rectangle regionBounds;
		private FastValidate validator;
		private ScriptPredicate eventB;
		private Point lastMatchedPoint;

		public ScriptPredicate(ComponentPro.Net.Terminal.ScriptEvent e, FastValidate fv) {
			Event = e;
			validator = fv;

			defaultPoint = new Point(-1, -1);
			lastMatchedPoint = defaultPoint;
			dirty = true;

			// ChangeScreenSize caches the whole screen and stores its size on the event;
			// WhileBoundsLive_Live caches only its region, one StringBuilder per region row.
			switch (Event.Type) {
				case ScriptEventType.ChangeScreenSize:
					screenRows = new StringBuilder[Screen.Height];
					ReadTerminalScreen(0, new Point(0, 0), Screen.Width);
					e.Size = new Size(Screen.Width, Screen.Height);
					break;

				case ScriptEventType.WhileBoundsLive_Live:
					screenRows = new StringBuilder[Event.Size.Height];
					ReadTerminalScreen(0, Event.Location, Event.Size.Width);
					break;
			}

			switch (Type) {
				case ScriptEventType.ChangeScreenSize:
				case ScriptEventType.EqualContent:
				case ScriptEventType.WhileBoundsLive_Live:
				case ScriptEventType.Cursor_Enter:
				case ScriptEventType.Cursor_Live:
					bounds = new Rectangle(0, 0, Screen.Width, Screen.Height);
					break;
			}

			// A region is built only when a size is given; otherwise regionBounds stays an empty
			// rectangle and contains no point.
			if (e.Size != Size.Empty) {
				regionBounds = new Rectangle(e.Location.X, e.Location.Y, e.Size.Width, e.Size.Height);
			}
		}

		/* checks whether the event's location lies on the terminal screen */
		private bool PointOnTerminal() {
			return bounds.Contains(Event.Location);
		}

		private bool InBounds() {
			return bounds.Contains(regionBounds) || regionBounds.Equals(bounds);
		}

		/// <summary>
		/// Checks whether the event has matched and updates the current match.
		/// New exceptions are not thrown except in weird cases, performance is preffered.
		/// </summary>
		/// <returns>True if the event has matched; otherwise, false.</returns>
		public bool Evaluate() {
			bool matched = false; // fallback
			Point point = new Point(-1, -1); // fallback
			Match matchedRegex = null;

			switch (Type) {
				case ScriptEventType.And:
					// The non-short-circuit & and | evaluate both sides on every pass, so each
					// child still updates or clears its part of the shared match.
					matched = EventA.Evaluate() & EventB.Evaluate();
					break;

				case ScriptEventType.Or:
					matched = EventA.Evaluate() | EventB.Evaluate();
					break;

				case ScriptEventType.Not:
					matched = !EventA.Evaluate();
					break;

				case ScriptEventType.Prompt:
					matched = RegexMatchTerminalScreen(Screen.RawContent, out matchedRegex);
					validator.CurrentMatch.IsPrompt = matched;

					if (matched == true) {
						/* regex searches dumb text; if we rely on cursor, response '# ls' on '[user]# ' is not'll match
						 * because there is no character on index 0 */
						point = new Point(Screen.CursorLeft - matchedRegex.Length, Screen.CursorTop);
					}
					break;

				case ScriptEventType.Complete:
					matched = Screen.RawContent.EndsWith("\n");
					validator.CurrentMatch.IsLine = matched;
					break;


				case ScriptEventType.EqualSingleText:
				case ScriptEventType.EqualMultipleText:
					// Once these events have matched they stay matched, so the screen is searched
					// only while they have not, and a point is recorded only on the pass where the
					// match first happens.
					bool matchedIsMatch = IsMatch;

					if (matchedIsMatch == false) {
						RegexMatchTerminalScreen(Screen.RawContent, out matchedRegex);
					}

					if ((matched = IsMatch) == true && matchedIsMatch == false) {
						if (Type == ScriptEventType.EqualSingleText) {
							// For single text the start column is the cursor column minus the text
							// length, e.g. cursor 12 and text "ok" give column 10.
							point = new Point(Screen.CursorLeft - Event.Text.Length, Screen.CursorTop);
						} else {
							point = new Point(Screen.CursorLeft - matchedRegex.Length, Screen.CursorTop);
						}
					}
					break;

				case ScriptEventType.ChangeScreenSize:
					Event.Size = new Size(Screen.Width, Screen.Height);
					regionBounds = new Rectangle(Event.Location.X, Event.Location.Y, Event.Size.Width, Event.Size.Height);
					// The event size and region follow the current screen size before the shared
					// region search runs.
					goto case ScriptEventType.WhileBoundsLive_Live;

				case ScriptEventType.EqualContent:
					if (PointOnTerminal() == false) {
						return false;
					}

					// Reads from the given column to the right edge of the screen, so the text
					// only has to start at that position.
					string line = ReadTerminalLine(Event.Location.Y, Event.Location.X);

					matchedIsMatch = line.StartsWith(Event.Text, System.StringComparison.CurrentCulture);

					if ((matched = matchedIsMatch) == true) {
						point = new Point(Event.Location.X, Event.Location.Y);
					}
					break;

				case ScriptEventType.InLineRegex:
					if ((matched = RegexMatchTerminalScreen(Screen.Line)) == true) {
						point = new Point(Screen.CursorLeft - Event.Text.Length, Screen.CursorTop);
					}
					break;

				case ScriptEventType.LineChange:
					if ((matched = Screen.LineChange) == true) {
						point = new Point(Screen.CursorLeft - 1, Screen.CursorTop);
					}
					break;

				case ScriptEventType.Now:
					// Event.Delay is compared with PreviousTicks, which the caller sets, and the
					// tick source is not read here.
					matched = Event.Delay <= validator.PreviousTicks;
					break;

				case ScriptEventType.ScreenChange:
					// The |= keeps the flag set after the first line change, so the event stays
					// matched on later passes.
					IsMatch |= Screen.LineChange;
					matched = IsMatch;
					break;

				case ScriptEventType.Cursor_Enter:
 					if (PointOnTerminal() == false) {
						return false;
					}
					
					if ((matched = Screen.CursorLeft == Event.Location.X && Screen.CursorTop == Event.Location.Y && Screen.CursorVisible == true) == true) { 
						point = new Point(Screen.CursorLeft, Screen.CursorTop);
					}
					break;

				case ScriptEventType.Cursor_Live:
					if (PointOnTerminal() == false) {
						return false;
					}

					if (InBounds() == false) {
						return false;
					}

					Point cursor = new Point(Screen.CursorLeft, Screen.CursorTop);
					
					if ((matched = regionBounds.Contains(cursor) && Screen.CursorVisible == true) == true) {
						point = cursor;
					}
					break;

					case ScriptEventType.While_Live:
						// Environment.TickCount is a signed int that wraps, and the subtraction is
						// done in int arithmetic, so the elapsed time stays correct across a
						// single wrap.
						matched = Event.Delay <= Environment.TickCount - validator.TicksOpenedChannel;
						break;

				case ScriptEventType.WhileBoundsLive_Live:
					/* search for text in region custom */
					if (PointOnTerminal() == false) {
						return false;   // start of region is outside of terminal
					}

					if (InBounds() == false) {
						return false;
					}


					// The first pass scans every cached region row; later passes only recheck the
					// row last written by UpdateScreenCharacter.
					if (dirty) {
						string[] lines = NewReadTerminalScreen();

						// The loop does not stop at the first hit, so when several rows contain
						// the text the point comes from the last one.
						for (int i = 0; i < lines.Length; i++) {
							int substringIndex = lines[i].IndexOf(Event.Text);

							if (substringIndex >= 0) {
								matched = true;
								// The column is an index within the region row, so it does not
								// include Event.Location.X.
								point = new Point(substringIndex, Event.Location.Y + i);
							}
						}

						dirty = false;
					} else {
						string lastRow = ReadTerminalScreenLine();     // reads previously read lines

						if (lastRow != null) {
							int matchIndex = lastRow.IndexOf(Event.Text);

							if (matchIndex >= 0) {
								matched = true;

								point = new Point(matchIndex, LastMatchedPointY);
							}
						}
					}
					break;

				default:
					matched = IsMatch;
					break;
			}

			bool test = (Event.Flags & ScriptEventFlags.Debug) == 0;

			// While the Debug flag is set a match is not recorded, but a failure still clears the
			// match.
			if (matched && test != false) {
				validator.CurrentMatch.UpdateMatch(Event, point, matchedRegex);
			} else if (matched == false) {
				validator.CurrentMatch.ClearMatch(Event);
			}

			return matched;
		}

		/// <summary>
		/// Wakes up both event and sub-events.
		/// </summary>
		/// <param name="type">The event whose counter you would like to wake up.</param>
		/// <returns>True if there is at least one event that has been edited; otherwise, false.</returns>
		public bool WakeUpEvent(ScriptEventType type) {
			// wake up this event.
			if (Type == type) {
				// Only leaf events can have IsMatch set; the first node whose type matches is set
				// and its subtree is not searched further.
				this.IsMatch = true;

				return true;
			}

			if (EventA == null) {
				return false;
			}

			// wakeup sub-events
			bool anyEventEdited = EventA.WakeUpEvent(type);

			if (EventB != null) {
				anyEventEdited |= EventB.WakeUpEvent(type);
			}

			return anyEventEdited;
		}

		private void ReadTerminalScreen(int fromRow, Point from, int screenWidth) {
			// Row i of the cache is read from screen row from.Y + i, so the cache index is offset
			// by the region's top row.
			for (int i = fromRow; i < screenRows.Length; i++) {
				string line = Screen.ReadLine(from.Y + i, from.X, screenWidth);

				screenRows[i] = new StringBuilder(line);
			}
		}

		public string ReadTerminalScreenLine() {
			// Returns null when the last written cell lies outside the region; otherwise it gives
			// the cached row that contains that cell.
			if (!regionBounds.Contains(lastMatchedPoint)) {
				return null;
			}

			return screenRows[lastMatchedPoint.Y - Event.Location.Y].ToString();
		}

		public string[] NewReadTerminalScreen() {
			string[] lines = new string[screenRows.Length];

			for (int i = 0; i < screenRows.Length; i++) {
				lines[i] = screenRows[i].ToString();
			}

			return lines;
		}

		/// <summary>
		/// Matches regex against terminal screen.
		/// </summary>
		/// <param name="screenContent">Terminal screen content.</param>
		/// <returns>True if match has been found; otherwise, false.</returns>
		private bool RegexMatchTerminalScreen(string screenContent) {
			Match matchedRegex;

			return RegexMatchTerminalScreen(screenContent, out matchedRegex);
		}

		/// <summary>
		/// Matches regex against terminal screen.
		/// </summary>
		/// <param name="screenContent">Terminal screen content.</param>
		/// <param name="matchedRegex">Regex that has got matched.</param>
		/// <returns>True if match has been found; otherwise, false.</returns>
		private bool RegexMatchTerminalScreen(string screenContent, out Match matchedRegex) {
			matchedRegex = null;

			switch (Type) {
				case ScriptEventType.Prompt:
					matchedRegex = validator.Prompt.Match(screenContent);

					/* match must be a suffix of a regex in this case; why? Let's assume someone sends ls request -> '# ls' and it's
					 * searching for a prompt '#' of all lines & columns -> '# ls' we can't check for the last character
					 * versus column that current cursor points to. Second example: Text matches this regex '1' and screen succeeds on 1,
					 * but will return a match which is not suffix of '1'; this is how it's designed and it's probably reasonable, but
					 * we won't support that in this version. End match must be equal to the end of the screen */
					return matchedRegex.Success && ((matchedRegex.Index + matchedRegex.Length) == screenContent.Length);

				case ScriptEventType.EqualMultipleText:
					matchedRegex = Event.TextRegex.Match(screenContent);

					if (matchedRegex.Success) {
						// Setting IsMatch here is what Evaluate reads for the EqualSingleText and
						// EqualMultipleText cases.
						IsMatch = true;

						return true;
					}

					return false;

				case ScriptEventType.Complete:
					break;

				case ScriptEventType.EqualSingleText:
				case ScriptEventType.InLineRegex:
					if (screenContent.IndexOf(Event.Text, System.StringComparison.CurrentCulture) >= 0) {
						IsMatch = true;
						return true;
					}
					break;
			}

			return false;
		}

		private string ReadTerminalLine(int row, int fromColumn) {
			int widthOfLine = Screen.Width - fromColumn;

			return ReadTerminalLine(row, fromColumn, widthOfLine);
		}

		private string ReadTerminalLine(int row, int fromColumn, int widthOfLine) {
			return Screen.ReadLine(row, fromColumn, widthOfLine);
		}

		/// <summary>
		/// Updates the cached terminal row with a character written to the screen.
		/// </summary>
		/// <param name="symbol">Symbol.</param>
		/// <param name="row">Row.</param>
		/// <param name="column">Column.</param>
		public void UpdateScreenCharacter(char symbol, int row, int column) {
			switch (Type) {
				case ScriptEventType.And:
				case ScriptEventType.Or:
					EventA.UpdateScreenCharacter(symbol, row, column);
					EventB.UpdateScreenCharacter(symbol, row, column);
					break;

				case ScriptEventType.Not:
					EventA.UpdateScreenCharacter(symbol, row, column);
					break;

				default:
					if (screenRows == null) {
						return;
					}

					/* update last match point */
					lastMatchedPoint = new Point(column, row);

					if (!regionBounds.Contains(lastMatchedPoint)) {
						return;
					}

					int rowColumn = column - Event.Location.X;

					// The cell is replaced in place; row and column are shifted by the region's
					// top-left corner into cache indices.
					screenRows[row - Event.Location.Y].Remove(rowColumn, 1).Insert(rowColumn, symbol);
					break;
			}
		}

		/// <summary>
		/// Resizes terminal screen.
		/// </summary>
		/// <param name="size">New size.</param>
		public void ResizeTerminal(Size size) {
			/* no bounds (terminal not connected yet) */
			if (bounds.Width == 0 || bounds.Height == 0) {
				return;
			}

			if (Type == ScriptEventType.ChangeScreenSize) {
				StringBuilder[] oldRows = screenRows;
				// The old width is taken from row 0, so every cached row is assumed to have that
				// same length.
				int oldWidth = oldRows[0].Length;

				// add another row or more (if that's the newSize) and copy old to new
				if (size.Height != screenRows.Length) {
					// performance is here
					screenRows = new StringBuilder[size.Height];

					// Surviving rows are copied by reference, so the width adjustment below
					// changes the same builders in both arrays.
					Array.Copy(oldRows, screenRows, Math.Min(oldRows.Length, screenRows.Length));
				}

				int amount = Math.Abs(size.Width - oldWidth);

				// adjust width of existing old rows
				for (int i = 0; i < Math.Min(oldRows.Length, screenRows.Length); i++) {
					if (oldWidth < size.Width) {
						screenRows[i].Append("".PadRight(amount, ' '));
					} else if (oldWidth > size.Width) {
						screenRows[i].Remove(size.Width, amount);
					}
				}

				/* fill new rows */
				if (screenRows.Length > oldRows.Length) {
					// Only rows added beyond the old height are read from the screen; the kept
					// rows were adjusted in place above.
					ReadTerminalScreen(oldRows.Length, new Point(0, 0), Screen.Width);
				}
			}

			bounds = new Rectangle(0, 0, Screen.Width, Screen.Height);
		}

		private TerminalScreen Screen {
			get {
				return validator.Screen;
			}
		}

		public ComponentPro.Net.Terminal.ScriptEvent Event {
			get {
				return source;
			}
			private set {
				source = value;
			}
		}

		public ScriptPredicate EventA {
			get {
				// Child predicates are created lazily and cached, so their match state lasts
				// across evaluations.
				if (eventA == null && Event.EventA != null) {
					eventA = new ScriptPredicate(Event.EventA, validator);
				}

				return eventA;
			}
		}

		public ScriptEventType Type {
			get {
				return Event.Type;
			}
		}

		public bool IsMatch {
			get {
				switch (Event.Type) {
					case ScriptEventType.And:
						return EventA.IsMatch & EventB.IsMatch;

					case ScriptEventType.Or:
						return EventA.IsMatch | EventB.IsMatch;

					case ScriptEventType.Not:
						return !EventA.IsMatch;

					default:
						return isMatch;
				}
			}

			set {
				switch (Event.Type) {
					case ScriptEventType.And:
					case ScriptEventType.Or:
					case ScriptEventType.Not:
						// Combined nodes derive IsMatch from their children and cannot store it.
						throw new InvalidOperationException("Cannot set IsMatch on operation ScriptEvent.");

					default:
						isMatch = value;
						break;
				}
			}
		}

		public ScriptPredicate EventB {
			get {
				if (eventB == null && Event.EventB != null) {
					eventB = new ScriptPredicate(Event.EventB, validator);
				}

				return eventB;
			}
		}

		/// <summary>
		/// Gets row with which match was made.
		/// </summary>
		/// <value>Row with which match was made.</value>
		public int LastMatchedPointY {
			get {
				return lastMatchedPoint.Y;
			}
		}

	}
}
