/*
 * Keeps a terminal's character grid and draws it. The state is a main and an alternate array of
 * cells, a scrollback history, the cursor, colour attributes, tab stops, a scroll region and a
 * text selection. Each change is mirrored onto a pixel surface and, when one is set, onto an
 * IScreen text sink. Text and control commands come in through the ITerminalBuffer and
 * ITerminalControl members; these update the cells, redraw only the changed cell ranges and send
 * the same text or clears to the screen. Scrolling moves the top row into history, and
 * scrollOffset shifts the view: surface row = cell row + scrollOffset, and negative selection rows
 * index history. Most work runs under syncRoot, while host.HistoryChanged is called only after
 * that lock is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security;
using System.Text;

using ComponentPro.Net.Terminal;
using ComponentPro.Net.Terminal.Interop;

namespace ComponentPro.Terminal {

	internal class TerminalState : ITerminalBuffer, ITerminalControl {

		/// <summary>
		/// Casting -1 into the enum gives a value outside the named modes, so the rest of the class
		/// tests for "no selection" with selectionMode &lt; 0.
		/// </summary>
		private const TextSelectionMode NoSelection = (TextSelectionMode) (-1);

		/// <summary>
		/// Exclusive bottom row of the scroll region: SetScrollArea stores bottom + 1 and the
		/// ScrollAreaBottom property subtracts 1 again.
		/// </summary>
		private int scrollAreaBottom;
		private int scrollAreaTop;
		/// <summary>
		/// Resolved background colour, filled in by BackgroundColor and reset to null by
		/// ApplyPalette and the BackColor setter so it is recomputed.
		/// </summary>
		private Color? cachedBackgroundColor;
		/// <summary>
		/// One brush reused by FillBackground and replaced only when BackgroundColor returns a
		/// different colour.
		/// </summary>
		private TerminalBrush backgroundBrush;
		private int backColor;
		private ScreenBufferMode bufferMode;
		/// <summary>
		/// Brushes for palette indices 0 to 15. Redraw creates them on first use; colours 16 and
		/// above get short-lived brushes instead.
		/// </summary>
		private TerminalBrush[] brushes;
		private readonly BitmapSurface surface;
		private int characterHeight;
		/// <summary>
		/// Active buffer in row-major order; the cell at (column, row) is cells[row * columnCount +
		/// column].
		/// </summary>
		private TerminalCell[] cells;
		/// <summary>
		/// The inactive buffer; SwitchBuffer swaps the two array references.
		/// </summary>
		private TerminalCell[] alternateCells;
		private int characterWidth;
		private int surfaceWidth;
		private int surfaceHeight;
		private IScreen screen;
		/// <summary>
		/// Index 0 holds the newest line, because lines are inserted at the front. Entries are
		/// trimmed rows, so they can be shorter than columnCount or empty.
		/// </summary>
		private readonly List<TerminalCell[]> history;
		private bool italic;
		private TextIntensity intensity;
		/// <summary>
		/// cursor.X can equal columnCount after the last column is written. That pending-wrap
		/// position has no cell, and the next printable character wraps first.
		/// </summary>
		private Point cursor;
		private Point savedCursor;
		/// <summary>
		/// Temporary hide used by HideCursor, RemoveCursor and Screenshot. The cursor is painted
		/// only when cursorVisible is set and this flag is clear.
		/// </summary>
		private bool cursorHidden;
		private bool cursorVisible;
		/// <summary>
		/// Taken from the surface at construction. When set, pixel drawing is skipped, but cells
		/// are still updated and text is still sent to the screen.
		/// </summary>
		private readonly bool renderingDisabled;
		/// <summary>
		/// A row of default blank cells, columnCount long. It pads rows widened by ResizeBuffers
		/// and supplies the cell for history columns past a line's end.
		/// </summary>
		private TerminalCell[] blankRow;
		private TerminalFont font;
		private int foreColor;
		private int rowCount;
		/// <summary>
		/// Maximum number of history lines kept; 0 turns off adding to history.
		/// </summary>
		private int historyLength;
		/// <summary>
		/// Tab stop columns in ascending order; every insertion goes through BinarySearch so the
		/// list stays sorted for GetNextTabStop.
		/// </summary>
		private List<int> tabStops;
		private TextBlink blink;
		private bool disposed;
		/// <summary>
		/// While set, ScrollUp raises scrollOffset instead of moving pixels, so the visible content
		/// stays in place.
		/// </summary>
		private bool scrollingSuspended;
		private ScrollingMode scrollingMode;
		private TerminalOptions options;
		private TerminalPalette palette;
		/// <summary>
		/// paletteRevision and optionsColorRevision hold the revisions last applied. Redraw
		/// compares them with the live values and calls ApplyPalette when either one differs.
		/// </summary>
		private int paletteRevision;
		/// <summary>
		/// Number of history lines shown above the live rows; live row r is drawn at surface row r
		/// + scrollOffset.
		/// </summary>
		private int scrollOffset;
		/// <summary>
		/// Scratch space for the four bands around an excluded rectangle, reused by Erase and
		/// AddBlockSelectionRectangles.
		/// </summary>
		private Rectangle[] selectionAreas;
		private int optionsColorRevision;
		/// <summary>
		/// selectionStart and selectionEnd are both inclusive. A negative Y addresses history,
		/// where row -1 is history[0].
		/// </summary>
		private Point selectionEnd;
		private TextSelectionMode selectionMode;
		private Point selectionStart;
		/// <summary>
		/// Typed as the interface so the class can call its own explicitly implemented members,
		/// such as CursorGoTo, Erase, CopyArea and Write.
		/// </summary>
		private readonly ITerminalBuffer self;
		private ConsoleUnderline underline;
		private int columnCount;
		private TerminalHost host;
		/// <summary>
		/// Palette index used for the underline-style cursor bar in Redraw.
		/// </summary>
		private int cursorColor = 10;
		/// <summary>
		/// Exposed through SyncRoot so callers can lock the same object around several calls.
		/// </summary>
		private readonly object syncRoot = new object();

		public event EventHandler ColumnCountChanged;
		public event EventHandler ColumnCountChanging;

		/// <summary>
		/// The order of setup matters here. The brushes array must exist before ApplyPalette writes
		/// brushes[0]. The cell arrays start empty so ResizeBuffers has a zero-size source to copy
		/// from. historyLength is still 0 during ResizeBuffers, so AddHistoryLine adds nothing
		/// before the history list is created.
		/// </summary>
		public TerminalState(BitmapSurface surface, IScreen screen, TerminalHost host, int columns, int rows, TerminalFont font) {
			this.font = font;

			// Without a font, each cell is 1 by 1 pixel, so the surface is sized in cells.
			if (font != null) {
				characterWidth = font.Width;
				characterHeight = font.Height;
			} else {
				characterWidth = 1;
				characterHeight = 1;
			}

			this.surface = surface;

			surfaceWidth = columns * characterWidth;
			surfaceHeight = rows * characterHeight;

			this.surface.Resize(surfaceWidth, surfaceHeight);
			renderingDisabled = this.surface.IsHeadless;

			this.screen = screen;
			self = this;
			this.host = host;

			cursor = new Point(0, 0);

			brushes = new TerminalBrush[16];
			foreColor = 7; // Grey.
			palette = TerminalPalette.Ansi;

			// options is still null here, which is why ApplyPalette guards its read of
			// options.ColorRevision.
			ApplyPalette();

			selectionMode = NoSelection;
			selectionAreas = new Rectangle[4];
			tabStops = new List<int>();

			cells = new TerminalCell[0];
			alternateCells = new TerminalCell[0];

			ResizeBuffers(columns, rows);

			history = new List<TerminalCell[]>();

			cursorVisible = true;
			historyLength = 256;

			// Fills the new grid with blanks in the current colours: foreColor 7 and backColor 0.
			ClearCells(0, 0, columnCount, rowCount);

			if (this.screen != null) {
				this.screen.Resize(columns, rows);
			}
		}

		/// <summary>
		/// Resets scrollOffset directly, without a redraw, before the clear. The
		/// ChangeScrollOffset(0) inside Clear then finds nothing to change.
		/// </summary>
		public void Reset() {
			self.CursorGoTo(0, 0);
			scrollOffset = 0;
			self.Clear(ScreenClearMode.IncludingHistory);
		}

		/// <summary>
		/// Repaints only the cursor cell. Redraw uses this colour only for the underline cursor
		/// style.
		/// </summary>
		public int CursorColor {
			get { return cursorColor; }
			set {
				cursorColor = value;
				lock (syncRoot) {
					if (cursorVisible) {
						Redraw(cursor.X, cursor.Y + scrollOffset, 1, 1);
					}
				}
			}
		}

		/// <summary>
		/// Called before columnCount is updated, so columnCount still holds the old width. Growing
		/// appends a stop every 8 columns after the last stop, or from 8 when there is none. For
		/// example, stops {8, 16} widened from 20 to 40 columns gain 24 and 32. Shrinking removes
		/// every stop at or beyond the new width.
		/// </summary>
		private void AdjustTabStops(int newColumns) {
			if (newColumns > columnCount) {
				int stop = tabStops.Count == 0 ? 8 : tabStops[tabStops.Count - 1] + 8;
				for (; stop < newColumns; stop += 8) {
					tabStops.Add(stop);
				}
				return;
			}

			if (newColumns < columnCount && tabStops.Count > 0) {
				// BinarySearch gives the index of newColumns, or the complement of its insertion
				// point. For example, stops {8, 16, 24} shrunk to 16 columns give index 1, which
				// removes 16 and 24.
				int index = tabStops.BinarySearch(newColumns);
				if (index < 0) {
					index = ~index;
				}
				// Index 0 means every stop lies at or past the new width.
				if (index == 0) {
					tabStops.Clear();
					return;
				}
				for (int i = tabStops.Count - 1; i >= index; i--) {
					tabStops.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Rejects empty rectangles and any that leave the grid. This lets erase and copy requests
		/// with bad bounds be ignored quietly.
		/// </summary>
		private bool IsValidArea(int x, int y, int width, int height) {
			if (x < 0 || y < 0 || width <= 0 || height <= 0) {
				return false;
			}
			if (x + width > columnCount) {
				return false;
			}
			return y + height <= rowCount;
		}

		/// <summary>
		/// Erases area except the part covered by exclude. The grid is split into four bands around
		/// exclude: full-width above, full-width below, and left and right of it within its rows.
		/// Each band is intersected with area, and each erased piece is recorded for the screen.
		/// For example, when CopyArea moves rows 2 to 4 up to rows 1 to 3, the overlap is rows 2 to
		/// 3, so only row 4 is erased.
		/// </summary>
		private void Erase(Rectangle area, Rectangle exclude, List<Rectangle> erased) {
			if (exclude.Width != 0 && exclude.Height != 0) {
				selectionAreas[0] = new Rectangle(0, 0, columnCount, exclude.Top);
				selectionAreas[1] = new Rectangle(0, exclude.Bottom, columnCount, rowCount - exclude.Bottom);
				selectionAreas[2] = new Rectangle(0, exclude.Top, exclude.Left, exclude.Height);
				selectionAreas[3] = new Rectangle(exclude.Right, exclude.Top, columnCount - exclude.Right, exclude.Height);
				for (int i = 0; i < 4; i++) {
					Rectangle part = Rectangle.Intersect(selectionAreas[i], area);
					if (part.Width != 0 && part.Height != 0) {
						if (erased != null) {
							erased.Add(part);
						}
						EraseCells(part.X, part.Y, part.Width, part.Height);
					}
				}
				return;
			}
			EraseCells(area.X, area.Y, area.Width, area.Height);
		}

		/// <summary>
		/// Takes cell coordinates already shifted by scrollOffset and converts them to pixels
		/// before filling with the current background colour.
		/// </summary>
		private void FillBackground(int x, int y, int width, int height) {
			if (renderingDisabled) {
				return;
			}
			if (disposed) {
				return;
			}

			Color color = BackgroundColor;
			if (backgroundBrush == null) {
				backgroundBrush = new TerminalBrush(color);
			} else if (backgroundBrush.Color != color) {
				backgroundBrush.Dispose();
				backgroundBrush = new TerminalBrush(color);
			}

			x *= characterWidth;
			y *= characterHeight;
			width *= characterWidth;
			height *= characterHeight;
			surface.Clear(backgroundBrush, x, y, width, height);
		}

		/// <summary>
		/// Blanks a rectangle using the current foreground and background colours. It does no
		/// bounds checking, so callers validate the area first.
		/// </summary>
		private void ClearCells(int x, int y, int width, int height) {
			var blank = new TerminalCell();
			blank.Character = ' ';
			blank.BackColor = backColor;
			blank.ForeColor = foreColor;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;

			int offset = y * columnCount + x;
			for (int j = 0; j < height; j++) {
				for (int i = 0; i < width; i++) {
					cells[offset + i] = blank;
				}
				offset += columnCount;
			}
		}

		private void RemoveCursor() {
			// The cursor.X < columnCount test skips the pending-wrap position, which has no cell
			// to repaint.
			if (cursorVisible && !cursorHidden && cursor.X < columnCount) {
				// Sets cursorHidden only for the duration of the Redraw so the cell is painted
				// without the cursor, then restores the flag.
				bool wasHidden = cursorHidden;
				cursorHidden = true;
				Redraw(cursor.X, cursor.Y + scrollOffset, 1, 1);
				cursorHidden = wasHidden;
			}
		}

		/// <summary>
		/// Moves pixels between cell positions. Each pixel rectangle returned by surface.Copy is
		/// rounded out to whole cells and redrawn. With 8-pixel cells, a rectangle spanning pixels
		/// 12 to 19 becomes left column 1 and width (19 / 8) + 1 - 1 = 2.
		/// </summary>
		private void CopySurface(int sourceX, int sourceY, int width, int height, int destX, int destY) {
			if (renderingDisabled) {
				return;
			}
			if (disposed) {
				return;
			}

			sourceX *= characterWidth;
			sourceY *= characterHeight;
			width *= characterWidth;
			height *= characterHeight;
			destX *= characterWidth;
			destY *= characterHeight;

			foreach (Rectangle area in surface.Copy(sourceX, sourceY, width, height, destX, destY)) {
				int left = area.Left / characterWidth;
				int top = area.Top / characterHeight;
				int areaWidth = (area.Right - 1) / characterWidth + 1 - left;
				int areaHeight = (area.Bottom - 1) / characterHeight + 1 - top;
				Redraw(surface, font, left, top, areaWidth, areaHeight);
			}
		}

		/// <summary>
		/// Copies through a temporary buffer so overlapping source and destination, as in
		/// scrolling, never read cells already overwritten.
		/// </summary>
		private void CopyCells(int sourceX, int sourceY, int width, int height, int destX, int destY) {
			var buffer = new TerminalCell[width * height];
			for (int j = 0; j < height; j++) {
				Array.Copy(cells, (j + sourceY) * columnCount + sourceX, buffer, j * width, width);
			}
			for (int j = 0; j < height; j++) {
				Array.Copy(buffer, j * width, cells, (j + destY) * columnCount + destX, width);
			}
		}

		public void DrawCursor() {
			if (cursorVisible && !cursorHidden) {
				Redraw(cursor.X, cursor.Y + scrollOffset, 1, 1);
			}
		}

		/// <summary>
		/// Callers pass lines newest first, because the range is inserted at the front. The list is
		/// then cut back to historyLength.
		/// </summary>
		private void AddHistoryLines(IEnumerable<TerminalCell[]> lines) {
			if (historyLength > 0) {
				history.InsertRange(0, lines);
				if (history.Count >= historyLength) {
					history.RemoveRange(historyLength, history.Count - historyLength);
				}
			}
		}

		/// <summary>
		/// Sends one row segment to the screen, calling SetColor whenever the colour pair changes.
		/// For example, "ab" in colour 7 followed by "c" in colour 1 gives SetColor(7, back),
		/// Write(x, "ab"), then SetColor(1, back), Write(x + 2, "c"). Only colours are sent; other
		/// attributes are not.
		/// </summary>
		private void WriteToScreen(int x, int y, int count) {
			if (screen == null) {
				return;
			}

			if (y >= 0 && y < rowCount && count > 0) {
				// Clips the run at the end of the row.
				if (x + count > columnCount) {
					count = columnCount - x;
				}

				// Starting at -1 forces a colour change on the first cell, so the first segment is
				// always preceded by a SetColor call.
				int fore = -1;
				int back = -1;
				var text = new StringBuilder();
				int index = y * columnCount + x;

				for (int i = 0; i < count; i++) {
					TerminalCell cell = cells[index];
					if (fore != cell.ForeColor || back != cell.BackColor) {
						if (i > 0) {
							screen.SetColor(fore, back);
							screen.Write(x, y, text.ToString());
							x += text.Length;
							text.Length = 0;
						}
						fore = cell.ForeColor;
						back = cell.BackColor;
					}
					text.Append(cell.Character);
					index++;
				}

				screen.SetColor(fore, back);
				screen.Write(x, y, text.ToString());
			}
		}

		/// <summary>
		/// y is a cell row; scrollOffset is added here to get the surface row.
		/// </summary>
		private void RedrawLine(int x, int y, int count) {
			if (screen != null) {
				WriteToScreen(x, y, count);
			}
			if (renderingDisabled) {
				return;
			}
			Redraw(surface, font, x, y + scrollOffset, count, 1);
		}

		private void EraseCells(int x, int y, int width, int height) {
			lock (syncRoot) {
				if (IsValidArea(x, y, width, height)) {
					// Clears the selection first so erased cells do not stay highlighted.
					ClearSelection();
					ClearCells(x, y, width, height);
					FillBackground(x, y + scrollOffset, width, height);
					DrawCursor();
				}
			}
		}

		private void WriteAreaToScreen(int x, int y, int width, int height) {
			if (screen == null) {
				return;
			}
			if (y >= 0 && y < rowCount && width > 0 && height > 0) {
				for (int j = 0; j < height; j++) {
					WriteToScreen(x, y + j, width);
				}
			}
		}

		private void AddHistoryLine(TerminalCell[] line) {
			if (historyLength > 0) {
				history.Insert(0, line);
				if (history.Count >= historyLength) {
					history.RemoveRange(historyLength, history.Count - historyLength);
				}
			}
		}

		/// <summary>
		/// Unlike ClearCells, uses fixed colours 0 and 7 rather than the current attributes.
		/// </summary>
		private static TerminalCell[] CreateBlankRow(int size) {
			var blank = new TerminalCell();
			blank.Character = ' ';
			blank.BackColor = 0;
			blank.ForeColor = 7;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;

			var row = new TerminalCell[size];
			for (int i = 0; i < size; i++) {
				row[i] = blank;
			}
			return row;
		}

		public void Dispose() {
			lock (syncRoot) {
				if (backgroundBrush != null) {
					backgroundBrush.Dispose();
				}
				if (disposed) {
					return;
				}
				DisposeBrushes();
				surface.Dispose();
				disposed = true;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Fills every cell of the active buffer with 'E' in colour 7, the screen alignment test
		/// pattern, and repaints both the surface and the screen. The nested lock in ApplyFeature
		/// is fine because C# locks are re-entrant.
		/// </summary>
		private void FillAlignmentPattern(TerminalFeature feature) {
			lock (syncRoot) {
				ClearSelection();

				if (feature != TerminalFeature.AlignmentTest) {
					throw new ArgumentOutOfRangeException("feature", feature, "Argument is out of range of valid values.");
				}

				var cell = new TerminalCell();
				cell.Character = 'E';
				cell.ForeColor = 7;
				for (int i = 0; i < cells.Length; i++) {
					cells[i] = cell;
				}

				Redraw(0, 0, columnCount, rowCount);
				WriteAreaToScreen(0, 0, columnCount, rowCount);
			}
		}

		/// <summary>
		/// Adjusts a selection end to a snap boundary. Line snap moves a start to column 0 and an
		/// end to the last column. Word snap walks left for a start, or right for an end, while
		/// GetCharacterClass stays the same. The walk crosses a row boundary only where the earlier
		/// row's last cell is marked Wrapped. Positions outside the grid and history come back
		/// unchanged.
		/// </summary>
		public Point SnapPosition(Point position, SelectionSnap snap, bool start) {
			lock (syncRoot) {
				switch (snap) {
					case SelectionSnap.None:
						return position;

					case SelectionSnap.Line:
						return new Point(start ? 0 : columnCount - 1, position.Y);
				}

				if (!(position.Y >= -history.Count && position.Y < rowCount && position.X >= 0 && position.X < columnCount)) {
					return position;
				}

				TerminalCell[] line;
				int lineOffset;
				// Negative rows read history line -Y - 1 with its own offset of 0; live rows read
				// the shared cells array at their row offset.
				if (position.Y < 0) {
					line = history[-position.Y - 1];
					lineOffset = 0;
				} else {
					line = cells;
					lineOffset = position.Y * columnCount;
				}

				int characterClass = GetCharacterClass(line, lineOffset + position.X);

				Point result = position;
				if (start) {
					for (int x = position.X; x >= 0; x--) {
						if (GetCharacterClass(line, lineOffset + x) != characterClass) {
							break;
						}
						result.X = x;

						// At column 0, the walk tries to continue on the row above. For rows 0 and
						// below, that row is history[-Y]. It continues only if that history line
						// is full width, wrapped, and ends in the same class. For rows above 0 the
						// cell just before lineOffset is the previous row's last cell. The loop's
						// x-- then resumes one column before the last.
						if (x == 0) {
							if (result.Y <= 0 && -result.Y < history.Count) {
								line = history[-result.Y];
								int last = line.Length - 1;
								if (line.Length < columnCount || !line[last].Wrapped || GetCharacterClass(line, last) != characterClass) {
									break;
								}
								x = columnCount - 1;
								result.Y -= 1;
								result.X = x;
							} else if (result.Y > 0 && line[lineOffset - 1].Wrapped && GetCharacterClass(line, lineOffset - 1) == characterClass) {
								x = columnCount - 1;
								lineOffset -= columnCount;
								result.Y -= 1;
								result.X = x;
							}
						}
					}
				} else {
					for (int x = position.X; x < columnCount; x++) {
						if (GetCharacterClass(line, lineOffset + x) != characterClass) {
							break;
						}
						result.X = x;

						// At the last column, the walk tries to continue on the row below. From
						// history row -1 the next row is live row 0 in cells, otherwise history[-Y
						// - 2]. For live rows, the check is the current cell's Wrapped flag and
						// the next row's first cell. For example, "foo" ending a wrapped row and
						// "bar" starting the next row snap as one word.
						if (x == columnCount - 1) {
							if (result.Y < 0) {
								if (line.Length < columnCount || !line[line.Length - 1].Wrapped) {
									break;
								}
								line = result.Y == -1 ? cells : history[-result.Y - 2];
								if (GetCharacterClass(line, 0) != characterClass) {
									break;
								}
								x = 0;
								result.Y += 1;
								result.X = 0;
							} else if (result.Y < rowCount - 1 && line[lineOffset + x].Wrapped && GetCharacterClass(line, lineOffset + x + 1) == characterClass) {
								lineOffset += columnCount;
								x = 0;
								result.Y += 1;
								result.X = 0;
							}
						}
					}
				}

				return result;
			}
		}

		private void DisposeBrushes() {
			for (int i = 0; i < brushes.Length; i++) {
				TerminalBrush brush = brushes[i];
				if (brush != null) {
					brush.Dispose();
					brushes[i] = null;
				}
			}
		}

		/// <summary>
		/// Returns the word class used for snapping. Spaces, control characters, DEL and indexes
		/// past the line end are class 0. Letters, digits, any character from 128 up, and - . / _
		/// are class 2, so paths and host names select as one word. All other punctuation is class
		/// 1.
		/// </summary>
		private static int GetCharacterClass(TerminalCell[] line, int index) {
			if (index >= line.Length) {
				return 0;
			}

			char c = line[index].Character;
			if (c > ' ' && c != 127) {
				if (c >= 128) {
					return 2;
				}
				if (char.IsLetterOrDigit(c)) {
					return 2;
				}
				switch (c) {
					case '-':
					case '.':
					case '/':
					case '_':
						return 2;
					default:
						return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Copies a row up to its last cell that is not a blank on background 0. For example, "ab
		/// " on background 0 gives a 2-cell line; an empty row gives a zero-length array.
		/// </summary>
		private TerminalCell[] GetTrimmedRow(int row) {
			int offset = row * columnCount;
			for (int i = columnCount - 1; i >= 0; i--) {
				if (cells[offset + i].Character != ' ' || cells[offset + i].BackColor != 0) {
					var line = new TerminalCell[i + 1];
					Array.Copy(cells, offset, line, 0, i + 1);
					return line;
				}
			}
			return new TerminalCell[0];
		}

		/// <summary>
		/// Returns the first stop past the cursor, or columnCount when there is none. With stops
		/// {8, 16}: a cursor at 10 gives ~1 - 1 = 0 and returns 16; a cursor at 8 matches index 0
		/// and returns 16; a cursor at 2 gives -1 and returns 8.
		/// </summary>
		private int GetNextTabStop() {
			if (cursor.X >= columnCount || tabStops.Count == 0) {
				return columnCount;
			}

			int index = tabStops.BinarySearch(cursor.X);
			if (index < 0) {
				index = ~index - 1;
			}
			if (index + 1 < tabStops.Count) {
				return tabStops[index + 1];
			}
			return columnCount;
		}

		/// <summary>
		/// Collects selected text row by row. History rows come from history[-row - 1], and live
		/// rows drop trailing spaces. Rows are joined with '\n' unless the mode is stream and the
		/// last copied cell was marked Wrapped. Trailing newlines are collapsed to one, and the
		/// result uses "\r\n" line endings. Returns null when nothing is selected or nothing was
		/// copied.
		/// </summary>
		public string GetSelectedText() {
			lock (syncRoot) {
				if (selectionMode < 0) {
					return null;
				}

				var builder = new StringBuilder();
				int row = selectionStart.Y;
				bool wrapped = false;

				while (row <= selectionEnd.Y && row < rowCount) {
					int startX = (row == selectionStart.Y || selectionMode == TextSelectionMode.Block) ? selectionStart.X : 0;
					int endX = (row == selectionEnd.Y || selectionMode == TextSelectionMode.Block) ? selectionEnd.X : columnCount - 1;

					if (row < 0) {
						int index = -row - 1;
						if (index < history.Count) {
							TerminalCell[] line = history[index];
							for (int x = startX; x < line.Length && x <= endX; x++) {
								TerminalCell cell = line[x];
								builder.Append(cell.Character);
								wrapped = cell.Wrapped;
							}
						}
					} else {
						int offset = row * columnCount;
						int last = columnCount - 1;
						while (last >= 0 && cells[offset + last].Character == ' ') {
							last--;
						}
						for (int x = startX; x <= last && x <= endX; x++) {
							TerminalCell cell = cells[offset + x];
							builder.Append(cell.Character);
							wrapped = cell.Wrapped;
						}
					}

					row++;

					if (row <= selectionEnd.Y && (selectionMode == TextSelectionMode.Block || !wrapped)) {
						builder.Append('\n');
					}
				}

				if (builder.Length == 0) {
					return null;
				}

				bool endsWithNewLine = builder[builder.Length - 1] == '\n';
				while (builder.Length > 0 && builder[builder.Length - 1] == '\n') {
					builder.Length -= 1;
				}
				if (endsWithNewLine) {
					builder.Append('\n');
				}
				return builder.ToString().Replace("\n", "\r\n");
			}
		}

		/// <summary>
		/// Splits an inclusive selection range into one-row rectangles in surface coordinates (row
		/// + scrollOffset), so right is end.X + 1. Rows between the ends span the full width unless
		/// the mode is block. Produces nothing when start is after end.
		/// </summary>
		private void AddSelectionRectangles(Point start, Point end, List<Rectangle> areas) {
			if (start.Y > end.Y) {
				return;
			}
			if (start.Y == end.Y && start.X > end.X) {
				return;
			}

			for (int row = start.Y; row <= end.Y; row++) {
				int left = (row == start.Y || selectionMode == TextSelectionMode.Block) ? start.X : 0;
				int right = (row == end.Y || selectionMode == TextSelectionMode.Block) ? end.X + 1 : columnCount;
				areas.Add(new Rectangle(left, row + scrollOffset, right - left, 1));
			}
		}

		/// <summary>
		/// Works like Erase, but the top band and the right band extend by historyLength so
		/// negative history rows are covered. Each band is then split into rows by
		/// AddSelectionRectangles.
		/// </summary>
		private void AddBlockSelectionRectangles(Rectangle area, Rectangle exclude, List<Rectangle> areas) {
			if (exclude.Width != 0 && exclude.Height != 0) {
				selectionAreas[0] = new Rectangle(0, -historyLength, columnCount, exclude.Top + historyLength);
				selectionAreas[1] = new Rectangle(0, exclude.Bottom, columnCount, rowCount - exclude.Bottom);
				selectionAreas[2] = new Rectangle(0, exclude.Top, exclude.Left, exclude.Height);
				selectionAreas[3] = new Rectangle(exclude.Right, exclude.Top, columnCount - exclude.Right, exclude.Height + historyLength);
				for (int i = 0; i < 4; i++) {
					Rectangle part = Rectangle.Intersect(selectionAreas[i], area);
					if (part.Width != 0 && part.Height != 0) {
						AddSelectionRectangles(part.Location, PointHelper.GetEndPoint(part.Location, part.Size), areas);
					}
				}
				return;
			}
			AddSelectionRectangles(area.Location, PointHelper.GetEndPoint(area.Location, area.Size), areas);
		}

		/// <summary>
		/// Records the applied revisions and drops the cached brushes so they are rebuilt from the
		/// new colours. brushes[0] is created at once because Redraw uses it without checking for
		/// null.
		/// </summary>
		private void ApplyPalette() {
			paletteRevision = palette.Revision;
			DisposeBrushes();
			brushes[0] = new TerminalBrush(palette.GetColor(0));
			if (options != null) {
				optionsColorRevision = options.ColorRevision;
			}
			cachedBackgroundColor = null;
		}

		/// <summary>
		/// PushToHistory gathers trimmed rows newest first and drops the empty rows at the bottom
		/// of the screen before adding them. For example, if only rows 0 to 2 hold text, row 2
		/// becomes history[0]. The screen is then homed and erased. IncludingHistory also drops the
		/// selection, empties history and returns to the live view. The host is told only when
		/// history changed and scrolling is not suspended.
		/// </summary>
		void ITerminalControl.Clear(ScreenClearMode mode) {
			bool historyChanged = false;

			lock (syncRoot) {
				int countBefore = history.Count;

				if (mode == ScreenClearMode.PushToHistory) {
					var lines = new List<TerminalCell[]>();
					for (int row = 0; row < rowCount; row++) {
						lines.Insert(0, GetTrimmedRow(row));
					}
					int emptyCount = 0;
					while (emptyCount < lines.Count && lines[emptyCount].Length == 0) {
						emptyCount++;
					}
					lines.RemoveRange(0, emptyCount);
					AddHistoryLines(lines);
				}

				self.CursorGoTo(0, 0);
				self.Erase(0, 0, columnCount, rowCount);

				if (mode == ScreenClearMode.IncludingHistory) {
					ClearSelection();
					history.Clear();
					historyChanged = ChangeScrollOffset(0);
				}

				historyChanged |= countBefore != history.Count;
			}

			if (historyChanged && !scrollingSuspended) {
				host.HistoryChanged();
			}
		}

		/// <summary>
		/// The screen is cleared in the current colours before the cells, so both views end up with
		/// the same blank area.
		/// </summary>
		void ITerminalControl.Erase(int x, int y, int width, int height) {
			if (screen != null) {
				screen.SetColor(foreColor, backColor);
				screen.Clear(x, y, width, height);
			}
			EraseCells(x, y, width, height);
		}

		/// <summary>
		/// ClearTabStop removes a stop only if one sits exactly at the cursor column. SetTabStop
		/// inserts at the BinarySearch insertion point, which keeps the list sorted and skips
		/// duplicates.
		/// </summary>
		void ITerminalControl.ApplyFeature(TerminalFeature feature) {
			lock (syncRoot) {
				switch (feature) {
					case TerminalFeature.AlignmentTest:
						FillAlignmentPattern(feature);
						break;

					case TerminalFeature.ClearTabStop:
						if (tabStops.Count > 0) {
							int index = tabStops.BinarySearch(cursor.X);
							if (index >= 0) {
								tabStops.RemoveAt(index);
							}
						}
						break;

					case TerminalFeature.ClearAllTabStops:
						tabStops.Clear();
						break;

					case TerminalFeature.SetTabStop:
						if (tabStops.Count == 0) {
							tabStops.Add(cursor.X);
						} else {
							int index = tabStops.BinarySearch(cursor.X);
							if (index < 0) {
								tabStops.Insert(~index, cursor.X);
							}
						}
						break;

					default:
						throw new ArgumentOutOfRangeException("feature", feature, "Argument is out of range of valid values.");
				}
			}
		}

		/// <summary>
		/// Copies a rectangle of cells, then erases the part of the source that the destination
		/// does not cover. Both rectangles must be inside the grid or the call is ignored. The
		/// cursor is removed first so its pixels are not copied along. The screen receives its Copy
		/// and the recorded clears after the lock is released.
		/// </summary>
		void ITerminalControl.CopyArea(int sourceX, int sourceY, int width, int height, int destX, int destY) {
			List<Rectangle> erased = screen != null ? new List<Rectangle>() : null;

			lock (syncRoot) {
				if (!IsValidArea(sourceX, sourceY, width, height)) {
					return;
				}

				if (!IsValidArea(destX, destY, width, height)) {
					return;
				}

				ClearSelection();

				var sourceRect = new Rectangle(sourceX, sourceY, width, height);
				var destRect = new Rectangle(destX, destY, width, height);
				var intersectionRect = Rectangle.Intersect(sourceRect, destRect);

				RemoveCursor();
				CopyCells(sourceX, sourceY, width, height, destX, destY);

				// When scrolled back, only live rows 0 to rowCount - scrollOffset - 1 are on the
				// surface. Rows of the copy below that line are repainted from cells instead of
				// pixel-copied. For example, with 24 rows and an offset of 4, a copy whose lower
				// edge reaches row 24 skips its last 4 rows in the pixel copy.
				if (scrollOffset > 0) {
					int visibleRows = rowCount - scrollOffset;

					if (visibleRows > 0) {
						int hiddenRows = Math.Min(Math.Max(0, Math.Max(sourceRect.Bottom, destRect.Bottom) - visibleRows), height);

						if (hiddenRows < height) {
							CopySurface(sourceX, sourceY + scrollOffset, width, height - hiddenRows, destX, destY + scrollOffset);
						}

						if (hiddenRows > 0) {
							Redraw(destX, destY + scrollOffset + height - hiddenRows, width, hiddenRows);
						}
					}
				} else {
					CopySurface(sourceX, sourceY + scrollOffset, width, height, destX, destY + scrollOffset);
				}

				Erase(sourceRect, intersectionRect, erased);
				DrawCursor();
			}

			if (screen != null) {
				screen.SetColor(foreColor, backColor);
				screen.Copy(sourceX, sourceY, destX, destY, width, height);
				foreach (var rectangle in erased) {
					screen.Clear(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
			}
		}

		void ITerminalControl.ProcessServerInstruction(ServerInstructionReceivedEventArgs e) {
			host.OnServerInstructionReceived(e);
		}

		/// <summary>
		/// Clamps the target into the grid, which also cancels a pending wrap. Both the old and new
		/// cursor cells are repainted.
		/// </summary>
		void ITerminalControl.CursorGoTo(int x, int y) {
			lock (syncRoot) {
				int oldX = cursor.X;
				int oldY = cursor.Y;

				cursor.X = Math.Max(Math.Min(x, columnCount - 1), 0);
				cursor.Y = Math.Max(Math.Min(y, rowCount - 1), 0);

				if (cursorVisible && !cursorHidden) {
					Redraw(oldX, oldY + scrollOffset, 1, 1);
					Redraw(cursor.X, cursor.Y + scrollOffset, 1, 1);
				}
			}
		}

		/// <summary>
		/// Takes inclusive rows; bottom -1 means the last row and a negative top means row 0. The
		/// bottom is stored exclusive, so (2, 10) becomes top 2 and bottom 11. Throws when bottom
		/// is not above top (except for -1) or when bottom lies past the last row.
		/// </summary>
		void ITerminalControl.SetScrollArea(int top, int bottom) {
			lock (syncRoot) {
				if (bottom <= top && bottom != -1) {
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
				}
				if (bottom >= rowCount) {
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
				}

				if (top < 0) {
					scrollAreaTop = 0;
				} else {
					scrollAreaTop = top;
				}

				if (bottom < 0) {
					scrollAreaBottom = rowCount;
				} else {
					scrollAreaBottom = bottom + 1;
				}
			}
		}

		/// <summary>
		/// Does nothing if the mode is already active or is unknown. Entering the alternate buffer
		/// pushes the main screen's rows onto the front of history, so they stay visible in
		/// scrollback. Leaving removes up to rowCount lines from the front again. The arrays are
		/// swapped, optionally cleared, and fully repainted on the surface and the screen.
		/// </summary>
		void ITerminalControl.SwitchBuffer(ScreenBufferMode mode, bool clearContents) {
			bool historyChanged = false;

			lock (syncRoot) {
				if (bufferMode == mode) {
					return;
				}

				switch (mode) {
					case ScreenBufferMode.Main:
					case ScreenBufferMode.Alternate:
						ClearSelection();

						if (scrollOffset != 0) {
							scrollOffset = 0;
							historyChanged = true;
						}

						if (mode == ScreenBufferMode.Alternate) {
							if (history.Count < historyLength - 1) {
								historyChanged = true;
							}
							for (int row = 0; row < rowCount; row++) {
								history.Insert(0, GetTrimmedRow(row));
							}
						} else {
							history.RemoveRange(0, Math.Min(rowCount, history.Count));
							if (history.Count < historyLength - 1) {
								historyChanged = true;
							}
						}

						var temporary = cells;
						cells = alternateCells;
						alternateCells = temporary;

						bufferMode = mode;

						if (clearContents) {
							ClearCells(0, 0, columnCount, rowCount);
						}

						Redraw(0, 0, columnCount, rowCount);

						if (screen != null) {
							if (clearContents) {
								screen.SetColor(foreColor, backColor);
								screen.Clear(0, 0, columnCount, rowCount);
							} else {
								WriteAreaToScreen(0, 0, columnCount, rowCount);
							}
						}
						break;

					default:
						return;
				}
			}

			if (historyChanged) {
				host.HistoryChanged();
			}
		}

		void ITerminalControl.Write(char character) {
			self.Write(character.ToString());
		}

		/// <summary>
		/// Takes effect only at the live view (offset 0). While suspended, ScrollUp raises
		/// scrollOffset so the view keeps showing the same lines.
		/// </summary>
		void ITerminalBuffer.SuspendScrolling() {
			lock (syncRoot) {
				if (!scrollingSuspended && scrollOffset == 0) {
					scrollingSuspended = true;
				}
			}
		}

		/// <summary>
		/// Jumps back to the live view and notifies the host even when the offset was already 0.
		/// </summary>
		void ITerminalBuffer.ResumeScrolling() {
			lock (syncRoot) {
				if (!scrollingSuspended) {
					return;
				}
				scrollingSuspended = false;
				ChangeScrollOffset(0);
			}

			host.HistoryChanged();
		}

		/// <summary>
		/// Reads length characters from column, padded with spaces where length runs past the end
		/// of the row.
		/// </summary>
		void ITerminalBuffer.ReadLine(int row, int column, int length, StringBuilder builder) {
			// row must be a live row, since it indexes cells directly. For example, with 80
			// columns, column 78 and length 5, two characters are read followed by three spaces.
			lock (syncRoot) {
				int offset = row * columnCount + column;
				int count = columnCount - column;
				for (int i = 0; i < count && i < length; i++) {
					builder.Append(cells[offset + i].Character);
				}
				if (length > count) {
					builder.Append("".PadRight(length - count, ' '));
				}
			}
		}

		/// <summary>
		/// Index 0 is the newest line; out-of-range indexes return null.
		/// </summary>
		TerminalCell[] ITerminalBuffer.GetHistoryLine(int index) {
			if (index >= 0 && index < history.Count) {
				return history[index];
			}
			return null;
		}

		/// <summary>
		/// BeginOutput and EndOutput bracket a batch of surface updates.
		/// </summary>
		void ITerminalBuffer.BeginOutput() {
			surface.BeginUpdate();
			if (screen != null) {
				screen.SetCursorPosition(0, 0, false);
			}
		}

		void ITerminalBuffer.ShowCursor() {
			lock (syncRoot) {
				if (cursorHidden) {
					cursorHidden = false;
					if (cursorVisible) {
						DrawCursor();
					}
				}
			}
		}

		void ITerminalBuffer.HideCursor() {
			lock (syncRoot) {
				if (!cursorHidden && cursorVisible) {
					RemoveCursor();
					cursorHidden = true;
					savedCursor = cursor;
				}
			}
		}

		/// <summary>
		/// The screen cursor is hidden and parked at (0, 0) when it is invisible or at the
		/// pending-wrap column, which has no cell.
		/// </summary>
		void ITerminalBuffer.EndOutput() {
			if (screen != null) {
				int x = cursor.X;
				int y = cursor.Y;
				bool visible = cursorVisible;
				if (x >= columnCount) {
					visible = false;
				}
				if (!visible) {
					x = 0;
					y = 0;
				}
				screen.SetCursorPosition(x, y, visible);
			}
			surface.EndUpdate();
		}

		/// <summary>
		/// Writes text at the cursor. [dirtyStart, dirtyEnd] is the inclusive column range on the
		/// cursor row that still needs repainting. It starts empty (end = start - 1) when the
		/// cursor is not drawn. It starts at the cursor cell when it is drawn, so the cursor's old
		/// spot gets repainted. The range is flushed through RedrawLine before every row change and
		/// once at the end. The cell template carries the current attributes and is reused for each
		/// character.
		/// </summary>
		void ITerminalBuffer.Write(string text) {
			bool historyChanged = false;

			lock (syncRoot) {
				bool drawCursor = cursorVisible && !cursorHidden;

				int dirtyStart = cursor.X;
				int dirtyEnd = cursor.X;
				if (!drawCursor) {
					dirtyEnd--;
				}

				var cell = new TerminalCell();
				cell.BackColor = backColor;
				cell.ForeColor = foreColor;
				cell.Italic = italic;
				cell.Underline = underline;
				cell.Bold = intensity == TextIntensity.Bold;
				cell.Blink = !(blink == TextBlink.None);

				for (int i = 0; i < text.Length; i++) {
					char ch = text[i];
					bool newLine = false;

					switch (ch) {
						case '\t':
							// From the pending-wrap position GetNextTabStop returns columnCount.
							// With AutoWrap that leaves the cursor at columnCount without a new
							// line; otherwise the cursor is clamped to the last column.
							bool wasBeyondEnd = cursor.X >= columnCount;
							cursor.X = GetNextTabStop();

							if (cursor.X >= columnCount) {
								// WrapImmediately turns a tab past the last stop into a wrap to
								// the next line.
								if (options.WrapImmediately) {
									newLine = true;
									break;
								}
								if (wasBeyondEnd && options.AutoWrap) {
									newLine = cursor.X > columnCount;
									break;
								}
								cursor.X = columnCount - 1;
							}

							dirtyEnd = Math.Max(dirtyEnd, cursor.X);
							break;

						// Both move left, and DEL also blanks the cell it lands on. At column 0
						// with ReverseWrap, the current row is flushed and the cursor moves to the
						// last column of the row above.
						case '\b':
						case (char) 127: // DEL
							if (cursor.X > 0) {
								cursor.X = cursor.X - 1;

								if (ch == 127) {
									cell.Character = ' ';
									cell.Wrapped = false;
									cells[cursor.Y * columnCount + cursor.X] = cell;
								}

								dirtyStart = Math.Min(dirtyStart, cursor.X);
							} else if (cursor.Y > 0 && options.ReverseWrap) {
								if (dirtyEnd >= dirtyStart) {
									RedrawLine(dirtyStart, cursor.Y, dirtyEnd - dirtyStart + 1);
								}
								dirtyEnd = columnCount - 1;
								dirtyStart = dirtyEnd;
								if (!drawCursor) {
									dirtyEnd--;
								}
								cursor.Y = cursor.Y - 1;
								cursor.X = columnCount - 1;

								if (ch == 127) {
									cell.Character = ' ';
									cell.Wrapped = false;
									cells[cursor.Y * columnCount + cursor.X] = cell;
								}
							}
							break;

						case '\n':
						case '\r':
							newLine = true;
							break;

						default:
							// Control characters with no handler are written as spaces.
							if (ch < ' ') {
								ch = ' ';
							}

							if (cursor.X >= columnCount) {
								// Wrap first, then process this character again on the next line.
								i--;
								newLine = true;
								break;
							}

							cell.Character = ch;
							cell.Wrapped = false;

							int cellIndex = cursor.Y * columnCount + cursor.X;
							int start = cursor.X;

							// With a drawn cursor, the range grows to the next column so the
							// cursor's new cell is repainted too.
							if (drawCursor) {
								dirtyEnd = Math.Max(dirtyEnd, cursor.X + 1);
							} else if (dirtyEnd < start) {
								if (ch == ' ') {
									TerminalCell oldCell = cells[cellIndex];
									if (oldCell.Character == ch && cell.BackColor == oldCell.BackColor) {
										start = dirtyEnd;
									}
								}
								dirtyEnd = start;
							}

							cells[cellIndex] = cell;
							cursor.X = cursor.X + 1;

							// On reaching the last column, without AutoWrap the cursor stays there
							// and the next character overwrites it. Without WrapImmediately the
							// cursor rests at columnCount until the next printable character
							// wraps.
							if (cursor.X < columnCount) {
								break;
							}
							if (!options.AutoWrap) {
								cursor.X = columnCount - 1;
								break;
							}
							newLine = cursor.X > columnCount || options.WrapImmediately;
							break;
					}

					if (!newLine) {
						continue;
					}

					// A line feed at the pending-wrap position is handled as a wrap: the row is
					// marked Wrapped and the cursor goes to column 0.
					if (cursor.X >= columnCount && ch == '\n') {
						ch = '\0';
					}

					// A plain '\n' keeps the column and only moves down. '\r' returns to column 0
					// without moving down. Any other wrap does both and marks the row's last cell
					// Wrapped, which GetSelectedText and SnapPosition read.
					if (ch != '\n') {
						if (ch != '\r') {
							cells[cursor.Y * columnCount + columnCount - 1].Wrapped = true;
						}
						cursor.X = 0;
					}

					int y = cursor.Y;

					if (ch != '\r') {
						int newY = y + 1;

						// Reaching the scroll region's bottom scrolls instead of moving the
						// cursor. The row is flushed first, because ScrollUp shifts pixels that
						// must already be current.
						if (newY == scrollAreaBottom) {
							if (dirtyEnd >= dirtyStart) {
								RedrawLine(dirtyStart, y, dirtyEnd - dirtyStart + 1);
							}

							RemoveCursor();
							historyChanged |= ScrollUp();

							dirtyStart = cursor.X;
							dirtyEnd = dirtyStart;
							if (!drawCursor) {
								dirtyEnd--;
							}
							continue;
						}

						// Below the scroll region, the cursor stops at the last row instead of
						// scrolling.
						if (newY >= rowCount) {
							cursor.Y = rowCount - 1;
						} else {
							cursor.Y = newY;
						}
					}

					if (dirtyEnd >= dirtyStart) {
						RedrawLine(dirtyStart, y, dirtyEnd - dirtyStart + 1);
					}

					dirtyStart = cursor.X;
					dirtyEnd = dirtyStart;
					if (!drawCursor) {
						dirtyEnd--;
					}
				}

				if (dirtyEnd >= dirtyStart) {
					RedrawLine(dirtyStart, cursor.Y, dirtyEnd - dirtyStart + 1);
				}
			}

			if (historyChanged && !scrollingSuspended) {
				host.HistoryChanged();
			}
		}

		public void Redraw(IEnumerable<Rectangle> areas) {
			if (renderingDisabled) {
				return;
			}
			foreach (Rectangle area in areas) {
				Redraw(surface, font, area.Left, area.Top, area.Width, area.Height);
			}
		}

		public void Redraw(int x, int y, int width, int height) {
			if (renderingDisabled) {
				return;
			}
			Redraw(surface, font, x, y, width, height);
		}

		[SecuritySafeCritical]
		public void Redraw(BitmapSurface target, TerminalFont renderFont, int x, int y, int width, int height) {
			if (target.IsHeadless) {
				return;
			}
			if (renderFont == null) {
				throw new InvalidOperationException("Font not specified.");
			}

			lock (syncRoot) {
				if (disposed) {
					return;
				}

				if (palette.Revision != paletteRevision || options.ColorRevision != optionsColorRevision) {
					ApplyPalette();
				}

				// The default brush clears space outside the grid. In colour-attribute mode it
				// uses the resolved background of a plain cell instead of palette entry 0.
				TerminalBrush defaultBrush = brushes[0];
				if (options.AttributeRendering != AttributeRenderingMode.Fonts) {
					int defaultFore = 0;
					int defaultBack = 0;
					FontStyle defaultStyle;
					options.ResolveAttributes(palette, false, ConsoleUnderline.None, false, false, ref defaultFore, ref defaultBack, out defaultStyle);
					if (defaultBack < 16) {
						if (brushes[defaultBack] == null) {
							brushes[defaultBack] = new TerminalBrush(palette.GetColor(defaultBack));
						}
						defaultBrush = brushes[defaultBack];
					}
				}

				// The current back and fore brush are tracked by colour index. Indices below 16
				// use the shared cached brushes, while higher indices get a brush that is disposed
				// when replaced or in the finally block.
				int backBrushColor = 0;
				TerminalBrush backBrush = brushes[0];
				int foreBrushColor = 0;
				TerminalBrush foreBrush = brushes[0];

				try {
					renderFont.Prepare();
					int cellWidth = renderFont.Width;
					int cellHeight = renderFont.Height;

					int offset = (y - scrollOffset) * columnCount + x;
					int row = y;

					for (int j = 0; j < height; j++) {
						int column = x;

						if (row >= 0 && row < rowCount) {
							TerminalCell[] historyLine = null;
							if (offset < 0) {
								int index = (-offset - 1) / columnCount;
								if (index < history.Count) {
									historyLine = history[index];
								} else {
									historyLine = new TerminalCell[0];
								}
							}

							// Selection columns for this row are worked out in selection
							// coordinates (row - scrollOffset). startX = columnCount and endX = -1
							// mean nothing on the row is selected.
							bool cursorRow = cursorVisible && !cursorHidden && row == cursor.Y + scrollOffset;
							int selectionStartX = columnCount;
							int selectionEndX = -1;
							int selectionRow = row - scrollOffset;

							if (selectionMode >= 0 && selectionStart.Y <= selectionRow && selectionRow <= selectionEnd.Y) {
								if (selectionRow == selectionStart.Y || selectionMode == TextSelectionMode.Block) {
									selectionStartX = selectionStart.X;
								} else {
									selectionStartX = 0;
								}

								if (selectionRow != selectionEnd.Y && selectionMode != TextSelectionMode.Block) {
									selectionEndX = columnCount;
								} else {
									selectionEndX = selectionEnd.X + 1;
								}
							}

							for (int i = 0; i < width; i++) {
								// Columns left of 0 are cleared with the default brush and
								// skipped.
								if (column < 0) {
									target.Clear(defaultBrush, column * cellWidth, row * cellHeight, Math.Min(width, -column) * cellWidth, cellHeight);
									i = -column;
									if (i >= width) {
										continue;
									}
								}

								FontStyle style = FontStyle.Regular;
								TerminalCell cell;

								// Live rows past the last column clear the rest of the request.
								// History lines shorter than the grid use the blank cell from
								// blankRow.
								if (offset >= 0) {
									if (column >= columnCount) {
										target.Clear(defaultBrush, column * cellWidth, row * cellHeight, (width - i) * cellWidth, cellHeight);
										continue;
									}
									cell = cells[offset + i];
								} else if (column >= historyLine.Length) {
									cell = blankRow[0];
								} else {
									cell = historyLine[column];
								}

								int cellFore = cell.ForeColor;
								int cellBack = cell.BackColor;

								if (options.AttributeRendering == AttributeRenderingMode.Fonts) {
									style = options.GetFontStyle(cell.Italic, cell.Underline, cell.Bold, cell.Blink);
								} else {
									options.ResolveAttributes(palette, cell.Italic, cell.Underline, cell.Bold, cell.Blink, ref cellFore, ref cellBack, out style);
								}

								bool isCursor = cursorRow && column == cursor.X;
								bool selected = false;

								// A block cursor takes its colours from the host. Otherwise
								// selected cells swap foreground and background. Equal colours
								// then get background 7, and a new foreground of 7 gets background
								// 0. For example, 3 on 3 becomes 3 on 7, and 2 on 7 becomes 7 on
								// 0.
								if (isCursor && options.CursorStyle == TerminalCursorStyles.Block) {
									host.GetCursorColors(ref cellFore, ref cellBack);
								} else if (column >= selectionStartX && column < selectionEndX) {
									int swap = cellFore;
									cellFore = cellBack;
									cellBack = swap;
									if (cellFore == cellBack) {
										cellBack = 7;
									} else if (cellFore == 7) {
										cellBack = 0;
									}
									selected = true;
								}

								if (backBrushColor != cellBack) {
									if (backBrushColor >= 16) {
										backBrush.Dispose();
									}
									if (cellBack >= 16) {
										backBrush = new TerminalBrush(palette.GetColor(cellBack));
									} else {
										if (brushes[cellBack] == null) {
											brushes[cellBack] = new TerminalBrush(palette.GetColor(cellBack));
										}
										backBrush = brushes[cellBack];
									}
									backBrushColor = cellBack;
								}

								char character = cell.Character;

								if (!isCursor || options.CursorStyle == TerminalCursorStyles.Invisible) {
									// Spaces without underline or strikeout are filled as one
									// rectangle per run. A run continues while character,
									// underline, blink and background match. It stops at a
									// selection boundary and before the cursor cell.
									if (character == ' ' && (style & (FontStyle.Underline | FontStyle.Strikeout)) == 0) {
										// Fill a run of identical blank cells at once.
										int run = 1;
										for (; column + run < columnCount && i + run < width && (row != cursor.Y + scrollOffset || column + run != cursor.X); run++) {
											if (selected) {
												if (column + run >= selectionEndX) {
													break;
												}
											} else if (column + run < selectionEndX && column + run >= selectionStartX) {
												break;
											}

											TerminalCell next;
											if (offset >= 0) {
												next = cells[offset + i + run];
											} else if (column + run >= historyLine.Length) {
												next = blankRow[0];
											} else {
												next = historyLine[column + run];
											}

											if (next.Character != character || next.Underline != cell.Underline || next.Blink != cell.Blink || next.BackColor != cell.BackColor) {
												break;
											}
										}

										target.Clear(backBrush, column * cellWidth, row * cellHeight, run * cellWidth, cellHeight);
										column += run;
										i += run - 1;
										continue;
									}
								}

								if (foreBrushColor != cellFore) {
									if (foreBrushColor >= 16) {
										foreBrush.Dispose();
									}
									if (cellFore >= 16) {
										foreBrush = new TerminalBrush(palette.GetColor(cellFore));
									} else {
										if (brushes[cellFore] == null) {
											brushes[cellFore] = new TerminalBrush(palette.GetColor(cellFore));
										}
										foreBrush = brushes[cellFore];
									}
									foreBrushColor = cellFore;
								}

								if (disposed) {
									return;
								}

								target.DrawCharacter(character, column * cellWidth, row * cellHeight, renderFont, style, foreBrush, backBrush);

								// The underline cursor is a bar a quarter of the font height along
								// the cell's bottom. It uses cursorColor, or palette index 11 when
								// the cell background is 3.
								if (isCursor && options.CursorStyle == TerminalCursorStyles.Underline) {
									if (cellBack != 3) {
										cellBack = cursorColor;
									} else {
										cellBack = 11;
									}
									var cursorBrush = new TerminalBrush(palette.GetColor(cellBack));
									int barHeight = renderFont.Height / 4;
									target.Clear(cursorBrush, column * cellWidth, row * cellHeight + (renderFont.Height - barHeight), renderFont.Width, barHeight);
									cursorBrush.Dispose();
								}

								column++;
							}
						} else {
							// Rows outside the grid are cleared, and drawing stops once a row
							// starts below the surface.
							int top = row * cellHeight;
							if (top >= surfaceHeight) {
								break;
							}
							if (top + cellHeight >= 0) {
								target.Clear(defaultBrush, column * cellWidth, top, width * cellWidth, cellHeight);
							}
						}

						offset += columnCount;
						row++;
					}
				} finally {
					target.Flush();
					if (foreBrushColor >= 16) {
						foreBrush.Dispose();
					}
					if (backBrushColor >= 16) {
						backBrush.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Sets the mode to none before redrawing, so the old range repaints without highlight.
		/// </summary>
		private void ClearSelection() {
			if (selectionMode < 0) {
				return;
			}

			selectionMode = NoSelection;
			var areas = new List<Rectangle>();
			AddSelectionRectangles(selectionStart, selectionEnd, areas);
			Redraw(areas);
		}

		/// <summary>
		/// Handlers are copied to locals and raised outside the lock: ColumnCountChanging before
		/// the resize, ColumnCountChanged after it. The surface size is recomputed from the current
		/// character size even when the grid size is unchanged.
		/// </summary>
		public void Resize(int columns, int rows) {
			EventHandler changing = ColumnCountChanging;
			EventHandler changed = ColumnCountChanged;

			if (changing != null) {
				changing(this, EventArgs.Empty);
			}

			bool historyChanged;
			lock (syncRoot) {
				ClearSelection();

				historyChanged = ResizeBuffers(columns, rows);
				surfaceWidth = columns * characterWidth;
				surfaceHeight = rows * characterHeight;
				surface.Resize(surfaceWidth, surfaceHeight);
				if (screen != null) {
					screen.Resize(columns, rows);
				}
			}

			if (historyChanged) {
				host.HistoryChanged();
			}

			if (changed != null) {
				changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns whether history changed, and does nothing when the size is the same. The scroll
		/// region is reset to the whole screen. The kept rows are the copyRows rows ending at the
		/// last used row, so content near the bottom survives. For example, shrinking 24 rows to 10
		/// with the last text on row 15 gives firstRow 6: rows 0 to 5 go to history and rows 6 to
		/// 15 stay. Widened rows are padded from blankRow and narrowed rows are cut.
		/// </summary>
		private bool ResizeBuffers(int newColumns, int newRows) {
			if (columnCount == newColumns && rowCount == newRows) {
				return false;
			}

			scrollAreaTop = 0;
			scrollAreaBottom = newRows;

			var newCells = new TerminalCell[newColumns * newRows];
			var newAlternateCells = new TerminalCell[newColumns * newRows];

			blankRow = CreateBlankRow(newColumns);

			int copyColumns = Math.Min(newColumns, columnCount);
			int copyRows = Math.Min(newRows, rowCount);

			int lastUsedRow = 0;
			for (int i = cells.Length - 1; i >= 0; i--) {
				if (cells[i].Character != ' ' || cells[i].BackColor != 0) {
					lastUsedRow = i / columnCount;
					break;
				}
			}

			bool historyChanged = false;
			int firstRow = Math.Max(lastUsedRow - copyRows + 1, 0);

			// Push rows that no longer fit into history.
			if (copyRows < rowCount && historyLength > 0) {
				for (int row = 0; row < firstRow; row++) {
					AddHistoryLine(GetTrimmedRow(row));
					historyChanged = true;
				}
			}

			int index = 0;
			int sourceRow = firstRow;

			for (int j = 0; j < copyRows; j++) {
				Array.Copy(cells, sourceRow * columnCount, newCells, index, copyColumns);
				Array.Copy(alternateCells, sourceRow * columnCount, newAlternateCells, index, copyColumns);

				if (newColumns > copyColumns) {
					Array.Copy(blankRow, 0, newCells, index + copyColumns, newColumns - copyColumns);
					Array.Copy(blankRow, 0, newAlternateCells, index + copyColumns, newColumns - copyColumns);
				}
				index += newColumns;
				sourceRow++;
			}

			if (newRows > copyRows) {
				for (sourceRow = copyRows; sourceRow < newRows; sourceRow++) {
					Array.Copy(blankRow, 0, newCells, index, newColumns);
					Array.Copy(blankRow, 0, newAlternateCells, index, newColumns);
					index += newColumns;

					// In the alternate buffer, each added row also adds an empty history line.
					if (bufferMode == ScreenBufferMode.Alternate && historyLength > 0) {
						AddHistoryLine(new TerminalCell[0]);
						historyChanged = true;
					}
				}
			}

			AdjustTabStops(newColumns);

			// Clamping to newColumns - 1 also cancels a pending wrap.
			cursor.X = Math.Min(cursor.X, newColumns - 1);
			cursor.Y = Math.Min(cursor.Y, newRows - 1);

			cells = newCells;
			alternateCells = newAlternateCells;

			columnCount = newColumns;
			rowCount = newRows;

			return historyChanged;
		}

		[SecuritySafeCritical]
		public void Screenshot(Stream output, ScreenshotFileFormat format, ScreenshotOptions screenshotOptions, TerminalFont screenImageFont, ScreenshotBufferSelector buffer) {
			lock (syncRoot) {
				if (output == null) {
					throw new ArgumentNullException("output");
				}

				TerminalCell[] screenshotCells;
				switch (buffer) {
					case ScreenshotBufferSelector.CurrentScreen:
						screenshotCells = cells;
						break;
					case ScreenshotBufferSelector.AlternateScreen:
						screenshotCells = alternateCells;
						break;
					default:
						throw new ArgumentOutOfRangeException("buffer", buffer, "Argument is out of range of valid values.");
				}

				bool wasHidden = cursorHidden;

				try {
					if ((screenshotOptions & ScreenshotOptions.DoNotHideCursor) == 0) {
						cursorHidden = true;
					}

					bool includeHistory = (screenshotOptions & ScreenshotOptions.SaveHistory) != 0;

					switch (format) {
						case ScreenshotFileFormat.Text:
							WriteText(output, screenshotCells, includeHistory);
							break;

						case ScreenshotFileFormat.Ansi:
							WriteAnsi(output, screenshotCells, includeHistory, (screenshotOptions & ScreenshotOptions.SaveTerminalResolution) != 0);
							break;

						case ScreenshotFileFormat.Html:
							WriteHtml(output, screenshotCells, includeHistory);
							break;

						case ScreenshotFileFormat.Bmp:
							WriteImage(output, screenImageFont, ImageFormat.Bmp);
							break;

						case ScreenshotFileFormat.Jpeg:
							WriteImage(output, screenImageFont, ImageFormat.Jpeg);
							break;

						case ScreenshotFileFormat.Png:
							WriteImage(output, screenImageFont, ImageFormat.Png);
							break;

						case ScreenshotFileFormat.Gif:
							WriteImage(output, screenImageFont, ImageFormat.Gif);
							break;

						case ScreenshotFileFormat.Tiff:
							WriteImage(output, screenImageFont, ImageFormat.Tiff);
							break;

						default:
							throw new ArgumentOutOfRangeException("format", format, "Unknown capture format.");
					}
				} finally {
					cursorHidden = wasHidden;
				}
			}
		}

		/// <summary>
		/// Writes history, when asked, and then the screen rows as text with SGR sequences. Colour
		/// codes come from TerminalPalette.ConvertColor, and underline uses 24 for off, 4 for
		/// single and 21 for double. Sequences are written only when an attribute changes. The
		/// colour trackers reset after every line, so each line starts with its colours set again.
		/// </summary>
		private void WriteAnsi(Stream output, TerminalCell[] screenCells, bool saveHistory, bool saveResolution) {
			lock (syncRoot) {
				if (output == null) {
					throw new ArgumentNullException("output");
				}

				if (screenCells == null) {
					throw new ArgumentNullException("cells");
				}

				var streamWriter = new StreamWriter(output);

				if (saveResolution) {
					streamWriter.Write("\x1b[{0}$|\x1b[{1}*|", columnCount, rowCount);
				}

				// History is added newest first and each screen row is inserted at the front.
				// Walking the list from its end therefore yields the oldest history line first and
				// the last screen row last.
				var lines = new ArrayList();
				if (saveHistory) {
					lines.AddRange(history);
				}

				int lineLength = 0;
				var currentLine = new TerminalCell[columnCount];

				for (int j = 0; j < screenCells.Length; j++) {
					if (lineLength >= columnCount) {
						lines.Insert(0, currentLine);
						lineLength = 0;
						currentLine = new TerminalCell[columnCount];
					}

					currentLine[lineLength] = screenCells[j];
					lineLength++;
				}

				lines.Insert(0, currentLine);

				var attributeSetters = new ArrayList();

				int oldBackColor = -1;
				int oldForeColor = -1;
				ConsoleUnderline lastUnderline = ConsoleUnderline.None;

				for (int i = lines.Count - 1; i >= 0; i--) {
					var line = (TerminalCell[]) lines[i];

					for (int j = 0; j < line.Length; j++) {
						if (oldBackColor != line[j].BackColor) {
							oldBackColor = line[j].BackColor;
							attributeSetters.Add(TerminalPalette.ConvertColor(oldBackColor, false));
						}
						if (oldForeColor != line[j].ForeColor) {
							oldForeColor = line[j].ForeColor;
							attributeSetters.Add(TerminalPalette.ConvertColor(oldForeColor, true));
						}
						if (lastUnderline != line[j].Underline) {
							lastUnderline = line[j].Underline;
							switch (lastUnderline) {
								case ConsoleUnderline.None:
									attributeSetters.Add(24);
									break;
								case ConsoleUnderline.Single:
									attributeSetters.Add(4);
									break;
								case ConsoleUnderline.Double:
									attributeSetters.Add(21);
									break;
							}
						}
						if (attributeSetters.Count > 0) {
							streamWriter.Write("\x1b[{0}", attributeSetters[0]);

							for (int k = 1; k < attributeSetters.Count; k++) {
								streamWriter.Write(";{0}", attributeSetters[k]);
							}

							streamWriter.Write("m");
							attributeSetters.Clear();
						}

						char c = line[j].Character;
						streamWriter.Write(c < ' ' ? ' ' : c);
					}

					if (i == 0) {
						streamWriter.Write("\x1b[m");
					} else {
						// Every line except the final one ends with an attribute reset, a
						// backspace if the line is non-empty, and CRLF.
						streamWriter.Write("\x1b[m{0}\r\n", line.Length == 0 ? "" : "\b");
					}

					oldForeColor = -1;
					oldBackColor = -1;
				}

				streamWriter.Flush();
			}
		}

		/// <summary>
		/// Emits an XHTML page with the same line order as WriteAnsi. A new span opens whenever the
		/// colour pair changes, and spans carry across line breaks. Underline becomes &lt;u&gt;.
		/// Characters up to the space become &amp;nbsp;, and &lt; &gt; &amp; " become numeric
		/// entities.
		/// </summary>
		private void WriteHtml(Stream output, TerminalCell[] screenCells, bool includeHistory) {
			lock (syncRoot) {
				if (output == null) {
					throw new ArgumentNullException("output");
				}

				if (screenCells == null) {
					throw new ArgumentNullException("cells");
				}

				var streamWriter = new StreamWriter(output);
				streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				streamWriter.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
				streamWriter.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
				streamWriter.WriteLine("<head>");
				streamWriter.WriteLine("<title>Terminal</title>");
				streamWriter.WriteLine("</head>");
				streamWriter.WriteLine("<body style=\"font-family: courier new; font-size: 11pt\">");
				streamWriter.WriteLine();

				var lines = new ArrayList();
				if (includeHistory) {
					lines.AddRange(history);
				}

				int lineLength = 0;
				var currentLine = new TerminalCell[columnCount];
				for (int j = 0; j < screenCells.Length; j++) {
					if (lineLength >= columnCount) {
						lines.Insert(0, currentLine);
						lineLength = 0;
						currentLine = new TerminalCell[columnCount];
					}
					currentLine[lineLength] = screenCells[j];
					lineLength++;
				}
				lines.Insert(0, currentLine);

				// start forces a span and the underline state to be written for the first cell.
				bool start = true;
				int oldBackColor = 0;
				int oldForeColor = 0;
				ConsoleUnderline lastUnderline = ConsoleUnderline.None;

				for (int i = lines.Count - 1; i >= 0; i--) {
					var line = (TerminalCell[]) lines[i];
					for (int j = 0; j < line.Length; j++) {
						if (oldBackColor != line[j].BackColor || oldForeColor != line[j].ForeColor || start) {
							oldBackColor = line[j].BackColor;
							oldForeColor = line[j].ForeColor;
							if (!start) {
								if (lastUnderline != ConsoleUnderline.None) {
									lastUnderline = ConsoleUnderline.None;
									streamWriter.Write("</u>");
								}
								streamWriter.Write("</span>");
							}
							Color fore = palette.GetColor(oldForeColor);
							Color back = palette.GetColor(oldBackColor);
							streamWriter.Write("<span style=\"background-color: #{0:x2}{1:x2}{2:x2}; color: #{3:x2}{4:x2}{5:x2}\">", new object[] {
								back.R,
								back.G,
								back.B,
								fore.R,
								fore.G,
								fore.B
							});
						}
						if (lastUnderline != line[j].Underline || start) {
							if (!start && lastUnderline != ConsoleUnderline.None) {
								streamWriter.Write("</u>");
							}
							lastUnderline = line[j].Underline;
							if (lastUnderline != ConsoleUnderline.None) {
								streamWriter.Write("<u>");
							}
						}
						char c = line[j].Character;
						if (c <= ' ') {
							streamWriter.Write("&nbsp;");
						} else {
							switch (c) {
								case '<':
								case '>':
								case '&':
								case '"':
									streamWriter.Write("&#{0};", (int) c);
									break;
								default:
									streamWriter.Write(c);
									break;
							}
						}

						if (start) {
							start = false;
						}
					}
					streamWriter.WriteLine("<br />");
				}
				streamWriter.WriteLine("</span>");
				streamWriter.WriteLine();
				streamWriter.WriteLine("</body>");
				streamWriter.WriteLine("</html>");
				streamWriter.Flush();
			}
		}

		[SecuritySafeCritical]
		private void WriteImage(Stream output, TerminalFont imageFont, ImageFormat format) {
			// The bitmap is rendered from the active cells with imageFont and disposed after
			// saving.
			using (Bitmap bitmap = GetScreenBitmap(imageFont)) {
				bitmap.Save(output, format);
			}
		}

		/// <summary>
		/// Writes history, when asked, then the screen rows as plain text, one line each, with
		/// control characters replaced by spaces.
		/// </summary>
		private void WriteText(Stream output, TerminalCell[] screenCells, bool includeHistory) {
			lock (syncRoot) {
				if (output == null) {
					throw new ArgumentNullException("output");
				}

				if (screenCells == null) {
					throw new ArgumentNullException("cells");
				}

				var streamWriter = new StreamWriter(output);
				var lines = new ArrayList();

				if (includeHistory) {
					lines.AddRange(history);
				}

				int lineLength = 0;
				var currentLine = new TerminalCell[columnCount];

				for (int j = 0; j < screenCells.Length; j++) {
					if (lineLength >= columnCount) {
						lines.Insert(0, currentLine);
						lineLength = 0;
						currentLine = new TerminalCell[columnCount];
					}

					currentLine[lineLength] = screenCells[j];
					lineLength++;
				}

				lines.Insert(0, currentLine);

				for (int i = lines.Count - 1; i >= 0; i--) {
					var line = (TerminalCell[]) lines[i];

					for (int j = 0; j < line.Length; j++) {
						char c = line[j].Character;
						streamWriter.Write(c < ' ' ? ' ' : c);
					}
					streamWriter.WriteLine();
				}
				streamWriter.Flush();
			}
		}

		/// <summary>
		/// Scrolls the region up one line and returns whether the host should be told about
		/// history. For a full-screen region, the main buffer moves its top row into history; the
		/// cells shift up and the bottom row is blanked in the current colours. The suspended case
		/// bumps scrollOffset and reports no change. The live view shifts pixels and fills the new
		/// bottom row. A scrolled-back main view bumps the offset until it reaches historyLength,
		/// after which the pixels move instead.
		/// </summary>
		private bool ScrollUp() {
			if (scrollAreaTop == 0 && scrollAreaBottom == rowCount) {
				bool historyChanged = false;

				if (bufferMode == ScreenBufferMode.Main) {
					int countBefore = history.Count;
					AddHistoryLine(GetTrimmedRow(0));
					if (countBefore != history.Count) {
						historyChanged = true;
					}
				}

				CopyCells(0, 1, columnCount, rowCount - 1, 0, 0);
				ClearCells(0, rowCount - 1, columnCount, 1);

				if (screen != null) {
					screen.SetColor(foreColor, backColor);
					screen.Scroll(1);
				}

				if (scrollingSuspended) {
					scrollOffset++;
					ShiftSelection(1);
					historyChanged = false;
				} else if (scrollOffset == 0) {
					ShiftSelection(1);
					CopySurface(0, 1, columnCount, rowCount - 1, 0, 0);
					FillBackground(0, rowCount - 1, columnCount, 1);
					DrawCursor();
				} else {
					if (bufferMode == ScreenBufferMode.Main) {
						if (scrollOffset < historyLength) {
							scrollOffset++;
							historyChanged = true;
						} else {
							CopySurface(0, 1, columnCount, rowCount - 1, 0, 0);
						}
					}
					ShiftSelection(1);
				}

				return historyChanged;
			}

			// A partial region is scrolled through CopyArea, whose erase clears the freed bottom
			// row. For example, top 2 and bottom 11 copies rows 3 to 10 onto rows 2 to 9 and
			// erases row 10.
			self.CopyArea(0, scrollAreaTop + 1, columnCount, scrollAreaBottom - scrollAreaTop - 1, 0, scrollAreaTop);
			return false;
		}

		/// <summary>
		/// Moves the selection up as content scrolls, without redrawing. Ends are clamped at the
		/// oldest history row. In the alternate buffer, ends that were on live rows are clamped at
		/// row 0 instead. In stream mode a clamped end also moves to column 0. A selection that
		/// collapses is cancelled.
		/// </summary>
		private void ShiftSelection(int lines) {
			if (selectionMode < 0) {
				return;
			}

			int minStartY = -history.Count;
			int minEndY = minStartY;

			if (bufferMode != ScreenBufferMode.Main) {
				if (selectionStart.Y >= 0) {
					minStartY = 0;
				}
				if (selectionEnd.Y >= 0) {
					minEndY = 0;
				}
			}

			selectionStart.Y = selectionStart.Y - lines;
			selectionEnd.Y = selectionEnd.Y - lines;

			if (selectionStart.Y < minStartY) {
				selectionStart.Y = minStartY;
				if (selectionMode == TextSelectionMode.Stream) {
					selectionStart.X = 0;
				}
			}

			if (selectionEnd.Y < minEndY) {
				selectionEnd.Y = minEndY;
				if (selectionMode == TextSelectionMode.Stream) {
					selectionEnd.X = 0;
				}
			}

			if (selectionStart.Y > selectionEnd.Y || (selectionStart.Y == selectionEnd.Y && selectionStart.X >= selectionEnd.X)) {
				selectionMode = NoSelection;
			}
		}

		/// <summary>
		/// Redraw and Write read options without a null check, so this must be called before
		/// drawing or writing text.
		/// </summary>
		public void SetOptions(TerminalOptions terminalOptions) {
			lock (syncRoot) {
				options = terminalOptions;
				ApplyPalette();
			}
		}

		public void ScrollTo(int offset) {
			bool changed;
			lock (syncRoot) {
				changed = ChangeScrollOffset(offset);
			}

			if (changed) {
				host.HistoryChanged();
			}
		}

		/// <summary>
		/// Clamps the offset to 0..history.Count and reuses the pixels already on screen. For
		/// example, going from 5 to 2 (difference 3) copies surface rows 3 onward to row 0 and
		/// redraws the bottom 3 rows. Going the other way copies down and redraws the top rows. A
		/// jump of rowCount or more redraws everything.
		/// </summary>
		private bool ChangeScrollOffset(int offset) {
			lock (syncRoot) {
				offset = Math.Min(Math.Max(offset, 0), history.Count);

				if (scrollOffset == offset) {
					return false;
				}

				int difference = scrollOffset - offset;
				scrollOffset = offset;

				if (Math.Abs(difference) >= rowCount) {
					Redraw(0, 0, columnCount, rowCount);
				} else if (difference > 0) {
					CopySurface(0, difference, columnCount, rowCount - difference, 0, 0);
					Redraw(0, rowCount - difference, columnCount, difference);
				} else {
					CopySurface(0, 0, columnCount, rowCount + difference, 0, -difference);
					Redraw(0, 0, columnCount, -difference);
				}

				return true;
			}
		}

		/// <summary>
		/// Puts start before end; block mode compares only X here and orders both axes later. Ends
		/// are clamped to the grid and history, then snapped. An unsnapped stream selection with
		/// equal ends is cancelled. Only the areas that changed are repainted. For example,
		/// widening (0,5)-(10,5) to (0,5)-(20,5) repaints only (10,5)-(20,5).
		/// </summary>
		public void SetSelection(Point start, Point end, TextSelectionMode mode, SelectionSnap snap) {
			lock (syncRoot) {
				bool swap = false;
				if (mode == TextSelectionMode.Block) {
					if (start.X > end.X) {
						swap = true;
					}
				} else if (start.Y > end.Y || (start.Y == end.Y && start.X > end.X)) {
					swap = true;
				}

				if (swap) {
					var oldStart = start;
					start = end;
					end = oldStart;
				}

				start = new Point(Math.Max(Math.Min(start.X, columnCount), 0), Math.Max(Math.Min(start.Y, rowCount), -HistoryCount));
				end = new Point(Math.Max(Math.Min(end.X, columnCount), 0), Math.Max(Math.Min(end.Y, rowCount), -HistoryCount));

				if (snap != SelectionSnap.None) {
					start = SnapPosition(start, snap, true);
					end = SnapPosition(end, snap, false);
				} else if (mode == TextSelectionMode.Stream && start == end) {
					mode = NoSelection;
				}

				if (mode == TextSelectionMode.Block) {
					var blockStart = new Point(Math.Min(end.X, start.X), Math.Min(end.Y, start.Y));
					var blockEnd = new Point(Math.Max(end.X, start.X), Math.Max(end.Y, start.Y));
					start = blockStart;
					end = blockEnd;
				}

				if (start != selectionStart || end != selectionEnd || mode != selectionMode) {
					var areas = new List<Rectangle>();

					// A mode change repaints both the old and the new range in full.
					if (selectionMode != mode) {
						if (mode != NoSelection) {
							AddSelectionRectangles(start, end, areas);
						}
						if (selectionMode != NoSelection) {
							AddSelectionRectangles(selectionStart, selectionEnd, areas);
						}
					} else if (selectionMode == TextSelectionMode.Stream) {
						bool overlaps =
							(start.Y < selectionEnd.Y || (start.Y == selectionEnd.Y && start.X < selectionEnd.X)) &&
							(end.Y > selectionStart.Y || (end.Y == selectionStart.Y && end.X > selectionStart.X));

						if (overlaps) {
							if (start.Y < selectionStart.Y || (start.Y == selectionStart.Y && start.X < selectionStart.X)) {
								AddSelectionRectangles(start, selectionStart, areas);
							}

							if (end.Y > selectionEnd.Y || (end.Y == selectionEnd.Y && end.X > selectionEnd.X)) {
								AddSelectionRectangles(selectionEnd, end, areas);
							}

							if (end.Y < selectionEnd.Y || (end.Y == selectionEnd.Y && end.X < selectionEnd.X)) {
								AddSelectionRectangles(end, selectionEnd, areas);
							}

							if (start.Y > selectionStart.Y || (start.Y == selectionStart.Y && start.X > selectionStart.X)) {
								AddSelectionRectangles(selectionStart, start, areas);
							}
						} else {
							AddSelectionRectangles(selectionStart, selectionEnd, areas);
							AddSelectionRectangles(start, end, areas);
						}
					} else if (selectionMode == TextSelectionMode.Block) {
						// For block mode, only the parts of the old and new rectangles outside
						// their overlap are repainted.
						var oldArea = new Rectangle(selectionStart.X, selectionStart.Y, selectionEnd.X - selectionStart.X, selectionEnd.Y - selectionStart.Y);
						var newArea = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
						var common = Rectangle.Intersect(oldArea, newArea);
						AddBlockSelectionRectangles(oldArea, common, areas);
						AddBlockSelectionRectangles(newArea, common, areas);
					}

					selectionMode = mode;
					selectionStart = start;
					selectionEnd = end;

					Redraw(areas);
				}
			}
		}

		[SecuritySafeCritical]
		public Bitmap GetScreenBitmap(TerminalFont imageFont) {
			lock (syncRoot) {
				var bitmap = new Bitmap(columnCount * imageFont.Width, rowCount * imageFont.Height);

				using (BitmapSurface bitmapSurface = BitmapSurface.FromBitmap(bitmap)) {
					Redraw(bitmapSurface, imageFont, 0, 0, columnCount, rowCount);
				}

				return bitmap;
			}
		}

		public int CharacterHeight {
			get { return characterHeight; }
		}

		public int CharacterWidth {
			get { return characterWidth; }
		}

		public int SurfaceWidth {
			get { return surfaceWidth; }
		}

		public int SurfaceHeight {
			get { return surfaceHeight; }
		}

		public IScreen Screen {
			get { return screen; }
			set { screen = value; }
		}

		public TerminalFont Font {
			get { return font; }
			// Changes only the pixel size of a cell. surfaceWidth and surfaceHeight are recomputed
			// from it on the next Resize.
			set {
				lock (syncRoot) {
					font = value;
					if (value != null) {
						characterWidth = font.Width;
						characterHeight = font.Height;
					} else {
						characterWidth = 1;
						characterHeight = 1;
					}
				}
			}
		}

		public int Rows {
			get { return rowCount; }
		}

		public int HistoryCount {
			get {
				lock (syncRoot) {
					// Capped at historyLength because in the alternate buffer history also holds
					// the main screen's rows.
					return Math.Min(history.Count, historyLength);
				}
			}
		}

		public int HistoryLength {
			get { return historyLength; }
			// Returns to the live view first. History is then trimmed to the new length, plus
			// rowCount in the alternate buffer to keep the main screen rows pushed by
			// SwitchBuffer.
			set {
				bool changed = false;

				lock (syncRoot) {
					changed = ChangeScrollOffset(0);

					if (historyLength != value) {
						historyLength = value;
						int limit = value;
						if (bufferMode == ScreenBufferMode.Alternate) {
							limit += rowCount;
						}
						if (history.Count > limit) {
							ClearSelection();
							history.RemoveRange(limit, history.Count - limit);
							changed = true;
						}
					}
				}

				if (changed) {
					host.HistoryChanged();
				}
			}
		}

		public bool Scrolling {
			get { return scrollingMode != ScrollingMode.None; }
		}

		public ScrollingMode ScrollingMode {
			get { return scrollingMode; }
		}

		public TerminalPalette Palette {
			get { return palette; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				lock (syncRoot) {
					// Compares references, so a changed palette reached through the same object is
					// caught by the revision check in Redraw instead.
					if ((object) palette != (object) value) {
						palette = value;
						ApplyPalette();
					}
				}
			}
		}

		public int ScrollOffset {
			get { return scrollOffset; }
		}

		/// <summary>
		/// In colour-attribute mode the current attributes can change the background index, so the
		/// colour is resolved through options. The result is cached until the palette, options
		/// colours or backColor change.
		/// </summary>
		internal Color BackgroundColor {
			get {
				if (!cachedBackgroundColor.HasValue) {
					if (options != null && options.AttributeRendering != AttributeRenderingMode.Fonts) {
						int fore = foreColor;
						int back = backColor;
						FontStyle style;
						options.ResolveAttributes(palette, italic, underline, intensity == TextIntensity.Bold, !(blink == TextBlink.None), ref fore, ref back, out style);
						cachedBackgroundColor = palette.GetColor(back);
					} else {
						cachedBackgroundColor = palette.GetColor(backColor);
					}
				}

				return cachedBackgroundColor.Value;
			}
		}

		int ITerminalControl.BackColor {
			get { return backColor; }
			set {
				lock (syncRoot) {
					if (backColor != value) {
						backColor = value;
						cachedBackgroundColor = null;
					}
				}
			}
		}

		ScreenBufferMode ITerminalControl.BufferMode {
			get { return bufferMode; }
		}

		TextIntensity ITerminalControl.Intensity {
			get { return intensity; }
			set { intensity = value; }
		}

		int ITerminalControl.CursorX {
			get {
				lock (syncRoot) {
					// Hides the pending-wrap column from callers, while CursorColumn returns
					// cursor.X unclamped.
					return Math.Min(cursor.X, columnCount - 1);
				}
			}
		}

		int ITerminalControl.CursorY {
			get { return cursor.Y; }
		}

		bool ITerminalControl.CursorVisible {
			get { return cursorVisible; }
			set {
				lock (syncRoot) {
					// Repaints the cursor cell only when visibility actually changes and the
					// cursor is not temporarily hidden.
					bool redrawCursor = cursorVisible != value && !cursorHidden;
					cursorVisible = value;
					if (redrawCursor) {
						Redraw(cursor.X, cursor.Y + scrollOffset, 1, 1);
					}
				}
			}
		}

		int ITerminalControl.ForeColor {
			get { return foreColor; }
			set { foreColor = value; }
		}

		TextBlink ITerminalControl.Blink {
			get { return blink; }
			set { blink = value; }
		}

		bool ITerminalControl.Italic {
			get { return italic; }
			set { italic = value; }
		}

		ScrollingMode ITerminalControl.ScrollingMode {
			get { return scrollingMode; }
			set { scrollingMode = value; }
		}

		int ITerminalControl.CursorColumn {
			get { return cursor.X; }
		}

		int ITerminalControl.ScrollAreaBottom {
			// Converts the stored exclusive bottom back to the inclusive row that SetScrollArea
			// takes.
			get { return scrollAreaBottom - 1; }
		}

		int ITerminalControl.ScrollAreaTop {
			get { return scrollAreaTop; }
		}

		ConsoleUnderline ITerminalControl.Underline {
			get { return underline; }
			set { underline = value; }
		}

		TerminalCell[] ITerminalBuffer.Cells {
			get { return cells; }
		}

		public TextSelectionMode SelectionMode {
			get { return selectionMode; }
		}

		public object SyncRoot {
			get { return syncRoot; }
		}

		public int Columns {
			get { return columnCount; }
		}

		public TerminalHost Host {
			get { return host; }
			set { host = value; }
		}
	}
}
