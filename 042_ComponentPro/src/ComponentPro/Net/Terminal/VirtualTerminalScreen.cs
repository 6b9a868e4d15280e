using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ComponentPro.Net;

// Written from its callers (VirtualTerminal, TerminalScreen through IRedrawableScreen/ICellScreen, the host BatchingScreenHost, and TerminalControl's
// EmulatorCore): the terminal's screen. Its cells, cursor and history are those of the one VT100/xterm parser,
// TerminalScript.Console; it adds the palette, the screen size, and saving the screen as text, ANSI, HTML or an image.
namespace ComponentPro.Net.Terminal
{
	internal class Screen : IRedrawableScreen, IDisposable
	{
		private readonly object syncRoot = new object();
		private readonly TerminalScript.Console console;
		private readonly IParserStateParent parent;
		private TerminalPalette palette;
		private Interop.IScreen targetScreen;
		private IScreenWindow window = new NullWindow();
		private CharacterSetState fontState;
		private MouseTrackingState mouseTracking;
		private ScreenCursorMode cursorMode;

		public Screen(TerminalPalette palette, object graphics, IParserStateParent parent, int columns, int rows, TerminalFont font)
		{
			this.palette = palette ?? PaletteFactory.CreateDefault();
			this.parent = parent;
			console = new TerminalScript.Console(columns, rows);
		}

		/// <summary>The parser and its cells.</summary>
		internal TerminalScript.Console Console { get { return console; } }

		public event EventHandler Resizing;
		public event EventHandler Resized;

		public object SyncRoot { get { return syncRoot; } }
		public int Columns { get { return console.Width; } }
		public int Rows { get { return console.Height; } }
		public int Width { get { return console.Width; } }
		public int Height { get { return console.Height; } }
		public TerminalCell[] Cells { get { return console.Cells; } }
		public int CursorLeft { get { return console.CursorLeft; } }
		public int CursorTop { get { return console.CursorTop; } }
		public bool CursorVisible { get { return console.CursorVisible; } set { } }

		public int HistoryMaxLength
		{
			get { return console.HistoryMaxLength; }
			set
			{
				lock (syncRoot)
				{
					console.HistoryMaxLength = value;
					if (console.History.Count > value) console.History.RemoveRange(0, console.History.Count - value);
				}
			}
		}

		public int LineHistoryLength { get { return console.History.Count; } }
		public int HistoryLength { get { return console.History.Count; } }

		public TerminalPalette Palette { get { return palette; } set { palette = value; Invalidate(); } }

		public int NormalCursorColorIndex { get; set; }

		public Interop.IScreen TargetScreen { get { return targetScreen; } set { targetScreen = value; } }

		public void SetParserState(TerminalSettings state)
		{
			console.Settings = state;
		}

		/// <summary>Runs the text through the parser onto the screen.</summary>
		public void Write(string text)
		{
			lock (syncRoot)
			{
				foreach (char ch in text) console.Write(ch);
			}
			Invalidate();
		}

		public void SetScreenSize(int columns, int rows)
		{
			if (columns == Columns && rows == Rows) return;
			if (Resizing != null) Resizing(this, EventArgs.Empty);
			lock (syncRoot) console.Resize(columns, rows);
			if (targetScreen != null) targetScreen.Resize(columns, rows);
			if (Resized != null) Resized(this, EventArgs.Empty);
		}

		/// <summary>Raised when the cells changed and the screen needs a redraw.</summary>
		public event EventHandler Invalidated;

		public void Invalidate()
		{
			window.RequestRedraw();
			if (Invalidated != null) Invalidated(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			targetScreen = null;
		}

		#region Save

		/// <summary>Saves the screen (with the history when asked) as text, ANSI, HTML or an image.</summary>
		public void Save(Stream output, ScreenshotFileFormat format, ScreenshotOptions options, TerminalFont font, ScreenCursor cursor)
		{
			bool history = (options & ScreenshotOptions.SaveHistory) != 0;
			TerminalCell[][] lines;
			lock (syncRoot) lines = GetLines(history);
			// the cursor shows in an image only when asked (DoNotHideCursor) and visible
			if ((options & ScreenshotOptions.DoNotHideCursor) == 0 || !console.CursorVisible || !cursor.Visible) cursor = null;
			Point cursorCell = new Point(console.CursorLeft, console.CursorTop + (history ? console.History.Count : 0));
			switch (format)
			{
				case ScreenshotFileFormat.Text: SaveText(output, lines); break;
				case ScreenshotFileFormat.Ansi: SaveAnsi(output, lines, (options & ScreenshotOptions.SaveTerminalResolution) != 0); break;
				case ScreenshotFileFormat.Html: SaveHtml(output, lines); break;
				case ScreenshotFileFormat.Bmp: SaveImage(output, lines, font, cursor, cursorCell, ImageFormat.Bmp); break;
				case ScreenshotFileFormat.Jpeg: SaveImage(output, lines, font, cursor, cursorCell, ImageFormat.Jpeg); break;
				case ScreenshotFileFormat.Png: SaveImage(output, lines, font, cursor, cursorCell, ImageFormat.Png); break;
				case ScreenshotFileFormat.Gif: SaveImage(output, lines, font, cursor, cursorCell, ImageFormat.Gif); break;
				case ScreenshotFileFormat.Tiff: SaveImage(output, lines, font, cursor, cursorCell, ImageFormat.Tiff); break;
				default: throw new ArgumentOutOfRangeException("format", format, "Unknown capture format.");
			}
		}

		private TerminalCell[][] GetLines(bool history)
		{
			int first = history ? console.History.Count : 0;
			var lines = new TerminalCell[first + Rows][];
			for (int i = 0; i < first; i++) lines[i] = console.History[i];
			for (int r = 0; r < Rows; r++)
			{
				lines[first + r] = new TerminalCell[Columns];
				Array.Copy(console.Cells, r * Columns, lines[first + r], 0, Columns);
			}
			return lines;
		}

		private static string LineText(TerminalCell[] line)
		{
			var text = new StringBuilder(line.Length);
			foreach (TerminalCell cell in line) text.Append(cell.Character == '\0' ? ' ' : cell.Character);
			return text.ToString().TrimEnd(' ');
		}

		private static void SaveText(Stream output, TerminalCell[][] lines)
		{
			var writer = new StreamWriter(output, new UTF8Encoding(false));
			foreach (TerminalCell[] line in lines) writer.WriteLine(LineText(line));
			writer.Flush();
		}

		private void SaveAnsi(Stream output, TerminalCell[][] lines, bool saveResolution)
		{
			var writer = new StreamWriter(output, new UTF8Encoding(false));
			if (saveResolution) writer.Write("\x1b[8;{0};{1}t", Rows, Columns);
			foreach (TerminalCell[] line in lines)
			{
				string current = null;
				int length = LineText(line).Length;
				for (int c = 0; c < length; c++)
				{
					string sgr = Sgr(line[c]);
					if (sgr != current) writer.Write("\x1b[" + sgr + "m");
					current = sgr;
					writer.Write(line[c].Character == '\0' ? ' ' : line[c].Character);
				}
				writer.Write("\x1b[0m\r\n");
			}
			writer.Flush();
		}

		private static string Sgr(TerminalCell cell)
		{
			var sgr = new StringBuilder("0");
			if (cell.Bold) sgr.Append(";1");
			if (cell.Italic) sgr.Append(";3");
			if (cell.Underline == ConsoleUnderline.Single) sgr.Append(";4");
			if (cell.Underline == ConsoleUnderline.Double) sgr.Append(";21");
			if (cell.Blink) sgr.Append(";5");
			if (cell.ForeColor >= 0) sgr.Append(';').Append(TerminalPalette.GetAnsiColorCode(cell.ForeColor, true));
			if (cell.BackColor >= 0) sgr.Append(';').Append(TerminalPalette.GetAnsiColorCode(cell.BackColor, false));
			return sgr.ToString();
		}

		private void SaveHtml(Stream output, TerminalCell[][] lines)
		{
			var writer = new StreamWriter(output, new UTF8Encoding(false));
			writer.Write("<html><body><pre style=\"background-color:{0};color:{1}\">", Html(GetColor(-1, false)), Html(GetColor(-1, true)));
			foreach (TerminalCell[] line in lines)
			{
				int length = LineText(line).Length;
				for (int c = 0; c < length; c++)
				{
					TerminalCell cell = line[c];
					string style = string.Format("color:{0};background-color:{1}", Html(GetColor(cell.ForeColor, true)), Html(GetColor(cell.BackColor, false)));
					if (cell.Bold) style += ";font-weight:bold";
					if (cell.Italic) style += ";font-style:italic";
					if (cell.Underline != ConsoleUnderline.None) style += ";text-decoration:underline";
					string ch = System.Net.WebUtility.HtmlEncode((cell.Character == '\0' ? ' ' : cell.Character).ToString());
					writer.Write("<span style=\"{0}\">{1}</span>", style, ch);
				}
				writer.Write("\n");
			}
			writer.Write("</pre></body></html>");
			writer.Flush();
		}

		private static string Html(Color color)
		{
			return string.Format("#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
		}

		/// <summary>The colour of a cell's palette index; -1 is the default fore (7) or back (0) colour.</summary>
		public Color GetColor(int index, bool foreground)
		{
			if (index < 0) index = foreground ? 7 : 0;
			if (BlackOnWhite && (index == 0 || index == 7)) return index == 0 ? Color.White : Color.Black;
			return palette.GetColor(index);
		}

		/// <summary>Draws the default colours as black text on white (the control's screen shots).</summary>
		internal bool BlackOnWhite { get; set; }

		private void SaveImage(Stream output, TerminalCell[][] lines, TerminalFont font, ScreenCursor cursor, Point cursorCell, ImageFormat format)
		{
			Size cell = font == null ? new Size(8, 16) : new Size(font.Width, font.Height);
			using (var bitmap = new Bitmap(Columns * cell.Width, lines.Length * cell.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Draw(g, lines, 0, cell, font);
				if (cursor != null)
				{
					var bounds = new Rectangle(cursorCell.X * cell.Width, cursorCell.Y * cell.Height, cell.Width, cell.Height);
					if (cursor.Style == CursorStyle.Underline) bounds = new Rectangle(bounds.X, bounds.Bottom - 2, bounds.Width, 2);
					else if (cursor.Style == CursorStyle.Bar) bounds = new Rectangle(bounds.X, bounds.Y, 2, bounds.Height);
					using (var brush = new SolidBrush(GetColor(NormalCursorColorIndex > 0 ? NormalCursorColorIndex : 7, true))) g.FillRectangle(brush, bounds);
				}
				bitmap.Save(output, format);
			}
		}

		/// <summary>Draws the lines from the given one on, a cell of the given size each (the managed GDI+ path).</summary>
		internal void Draw(Graphics g, TerminalCell[][] lines, int firstLine, Size cell, TerminalFont font)
		{
			using (var drawFont = new Font(FontFamily.GenericMonospace, cell.Height * 0.6f, GraphicsUnit.Pixel))
			using (var bold = new Font(drawFont, FontStyle.Bold))
			{
				g.Clear(GetColor(-1, false));
				for (int r = firstLine; r < lines.Length; r++)
				{
					TerminalCell[] line = lines[r];
					for (int c = 0; c < line.Length; c++)
					{
						var bounds = new Rectangle(c * cell.Width, (r - firstLine) * cell.Height, cell.Width, cell.Height);
						TerminalCell tc = line[c];
						if (tc.BackColor >= 0)
							using (var back = new SolidBrush(GetColor(tc.BackColor, false))) g.FillRectangle(back, bounds);
						if (tc.Character > ' ')
							using (var fore = new SolidBrush(GetColor(tc.ForeColor, true)))
								g.DrawString(tc.Character.ToString(), tc.Bold ? bold : drawFont, fore, bounds.X, bounds.Y, StringFormat.GenericTypographic);
						if (tc.Underline != ConsoleUnderline.None)
							using (var pen = new Pen(GetColor(tc.ForeColor, true))) g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
					}
				}
			}
		}

		/// <summary>The screen's rows as lines.</summary>
		internal TerminalCell[][] GetScreenLines()
		{
			lock (syncRoot) return GetLines(false);
		}

		#endregion

		#region ICellScreen (the screen behind the host BatchingScreenHost and TerminalScreen)

		public IScreenWindow Window { get { return window; } set { window = value; } }

		public int RealCursorLeft { get { return console.CursorLeft; } }

		public void Clear(ScreenClearMode mode)
		{
			lock (syncRoot)
			{
				console.Clear();
				if (mode == ScreenClearMode.ScreenAndHistory) console.History.Clear();
			}
			Invalidate();
		}

		public void EraseArea(int left, int top, int width, int height)
		{
			lock (syncRoot) Blank(left, top, width, height);
			Invalidate();
		}

		public void SetCursorMode(ScreenCursorMode mode) { cursorMode = mode; }

		public void WriteText(string text) { Write(text); }

		public void SaveCursor() { console.SaveCursor(); }

		public void RestoreCursor() { console.RestoreCursor(); }

		public void MoveArea(int left, int top, int width, int height, int targetLeft, int targetTop)
		{
			lock (syncRoot)
			{
				var area = new TerminalCell[width * height];
				for (int r = 0; r < height; r++) Array.Copy(console.Cells, (top + r) * Columns + left, area, r * width, width);
				Blank(left, top, width, height);
				for (int r = 0; r < height; r++) Array.Copy(area, r * width, console.Cells, (targetTop + r) * Columns + targetLeft, width);
			}
			Invalidate();
		}

		private void Blank(int left, int top, int width, int height)
		{
			var blank = new TerminalCell { Character = ' ', ForeColor = -1, BackColor = -1 };
			for (int r = top; r < top + height; r++)
				for (int c = left; c < left + width; c++) console.Cells[r * Columns + c] = blank;
		}

		public void Bell() { window.Bell(); }

		public void SetCursorPosition(int column, int row) { lock (syncRoot) console.MoveTo(row, column); }

		public void Reset()
		{
			lock (syncRoot) console.Write('\x1b');
			lock (syncRoot) console.Write('c');
			Invalidate();
		}

		public TerminalCell[] GetHistoryLine(int historyRow)
		{
			return console.History[console.History.Count - 1 - historyRow];
		}

		public void SetHistoryLine(int historyRow, TerminalCell[] cells)
		{
			console.History[console.History.Count - 1 - historyRow] = cells;
		}

		public BlinkState SeldaniaConsoleBlink
		{
			get { return console.Pen.Blink ? BlinkState.On : BlinkState.Off; }
			set { TerminalCell pen = console.Pen; pen.Blink = value == BlinkState.On; console.Pen = pen; }
		}

		void IScreenTarget.OnServerInstruction(ServerInstructionReceivedEventArgs e)
		{
			if (parent != null) parent.ServerInstructionReceived(e);
		}

		void IScreenTarget.SetSize(int columns, int rows) { SetScreenSize(columns, rows); }

		void IScreenTarget.SetCharacterSet(CharacterSetState state, bool value) { fontState = value ? state : CharacterSetState.a; }

		public CharacterSetState FontState { get { return fontState; } }

		public PenIntensity Intensity
		{
			get { return console.Pen.Bold ? PenIntensity.Bold : PenIntensity.Normal; }
			set { TerminalCell pen = console.Pen; pen.Bold = value == PenIntensity.Bold; console.Pen = pen; }
		}

		public bool Italic
		{
			get { return console.Pen.Italic; }
			set { TerminalCell pen = console.Pen; pen.Italic = value; console.Pen = pen; }
		}

		/// <summary>On when the server asked for mouse reports (xterm's modes 1000, 1002, 1003) or it was set.</summary>
		public MouseTrackingState MouseTracking { get { return console.MouseTracking != 0 ? MouseTrackingState.On : mouseTracking; } set { mouseTracking = value; } }

		int IScreenTarget.BackgroundColor
		{
			get { return console.Pen.BackColor; }
			set { TerminalCell pen = console.Pen; pen.BackColor = value; console.Pen = pen; }
		}

		int IScreenTarget.ForegroundColor
		{
			get { return console.Pen.ForeColor; }
			set { TerminalCell pen = console.Pen; pen.ForeColor = value; console.Pen = pen; }
		}

		public int ScrollAreaBottom { get { return console.ScrollBottom; } }
		public int ScrollAreaTop { get { return console.ScrollTop; } }

		public ConsoleUnderline Underline
		{
			get { return console.Pen.Underline; }
			set { TerminalCell pen = console.Pen; pen.Underline = value; console.Pen = pen; }
		}

		/// <summary>The window of a screen no control shows.</summary>
		private class NullWindow : IScreenWindow
		{
			public void c_60e2f633(ref int columns, ref int rows, bool query, out CursorStyle style) { style = CursorStyle.Block; }
			public void Bell() { }
			public void OnMouseTrackingChanged() { }
			public void OnServerInstructionReceived(ServerInstructionReceivedEventArgs e) { }
			public void RequestRedraw() { }
		}

		#endregion
	}
}
