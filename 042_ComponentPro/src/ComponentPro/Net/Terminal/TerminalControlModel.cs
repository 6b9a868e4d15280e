using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ComponentPro;

// Written from their caller (TerminalControl): the control's emulator, communications and script engine are the
// terminal model VirtualTerminal runs on (Screen, DataReciever, ShellWriter in VirtualTerminalModel.cs,
// VirtualTerminalScreen.cs and ShellWriter.cs) under the names and members the control uses, with what a control
// adds: drawing the cells (the managed GDI+ path; the GDI P/Invoke paths of the control stay as written for Windows),
// scrolling back into the history, text selection, mouse reports and a processing thread. Also the control's host
// and callback interfaces, its queue of UI calls, its async starter and the platform helpers.
namespace ComponentPro.Net.Terminal
{
	/// <summary>What the emulator reports to the control that shows it.</summary>
	internal interface ITextEmulationHost
	{
		void GetCursorColor(ref int foreColor, ref int backColor);
		void OnDisplayActivity();
		void OnMouseTrackingChanged();
		void OnServerInstruction(ServerInstructionReceivedEventArgs e);
		void OnScrollPositionChanged();
	}

	/// <summary>What the script engine reports to the control.</summary>
	internal interface IShellCallback
	{
		void OnConnectionClosing();
		void OnApplicationExceptionRaised(Exception exception);
	}

	/// <summary>A component whose async methods AsyncHelpers starts.</summary>
	internal interface IAsyncComponent
	{
	}

	internal delegate object AsyncOperationHandler(object sender, AsyncOperation asyncOperation, int operationId, params object[] parameters);

	/// <summary>Starts a component's async method through AsyncTaskHelper (Common's AsyncHelper).</summary>
	internal static class AsyncHelpers
	{
		private class Owner : IAsyncOperationOwner
		{
			public AsyncOperation CurrentOperation { get; set; }
		}

		public static Task StartTask(IAsyncComponent component, AsyncCompletedEventHandler callback, object userState, AsyncOperationHandler handler, int operationId, params object[] args)
		{
			return AsyncTaskHelper.Start(new Owner(), callback, userState, (target, op, id, a) => handler(component, op, id, a), operationId, args);
		}

		/// <summary>SshTerminalControl's name for StartTask.</summary>
		public static Task Run(IAsyncComponent component, AsyncCompletedEventHandler callback, object userState, AsyncOperationHandler handler, int operationId, params object[] args)
		{
			return StartTask(component, callback, userState, handler, operationId, args);
		}

		public static void RaiseEvent<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
		{
			if (handler != null) handler(sender, e);
		}

		public static Task<T> StartTask<T>(IAsyncComponent component, ExtendedAsyncCompletedEventHandler<T> callback, object userState, AsyncOperationHandler handler, int operationId, params object[] args)
		{
			return AsyncTaskHelper.Start<T>(new Owner(), callback, userState, (target, op, id, a) => handler(component, op, id, a), operationId, args);
		}
	}

	/// <summary>The characters the control sends for Ctrl and Alt with the letter and digit keys (US layout).</summary>
	internal static class StringEmulation
	{
		/// <summary>The shifted symbols of the digit keys 0 to 9.</summary>
		public static readonly char[] VirtualKeySymbolMap = ")!@#$%^&*(".ToCharArray();

		/// <summary>Ctrl with a letter gives its control character (Ctrl+A = 1); with a digit, what xterm sends (Ctrl+2 = NUL, Ctrl+3 = ESC ... Ctrl+8 = DEL).</summary>
		public static char GetCharForVirtualKey(char virtualKey)
		{
			if (virtualKey >= 'A' && virtualKey <= 'Z') return (char)(virtualKey - 'A' + 1);
			switch (virtualKey)
			{
				case '2': return '\0';
				case '3': return '\x1b';
				case '4': return '\x1c';
				case '5': return '\x1d';
				case '6': return '\x1e';
				case '7': return '\x1f';
				case '8': return '\x7f';
			}
			return virtualKey;
		}
	}

	/// <summary>Calls queued for the UI thread while it was busy (ActionQueue, with their arguments).</summary>
	internal class PendingActionQueue : ActionQueue
	{
		public void Enqueue(Delegate method, object[] args)
		{
			Enqueue(new Action(() => method.DynamicInvoke(args)));
		}

		public void ProcessPending()
		{
			ExecuteAll();
		}
	}

	/// <summary>Platform helpers of the control: the GDI region calls (NativeMethods) taken on Windows NT only.</summary>
	internal static class MiscFx
	{
		public static bool IsPlatFormNT { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

		public static IntPtr CreateRectRgn(int x1, int y1, int x2, int y2) { return NativeMethods.CreateRectRgn(x1, y1, x2, y2); }

		public static int DeleteObject(IntPtr handle) { return NativeMethods.DeleteObject(handle); }

		public static int GetUpdateRgn(IntPtr window, IntPtr region, bool erase) { return NativeMethods.GetUpdateRgn(window, region, erase); }
	}

	/// <summary>The surface the emulator draws on: a control (redrawn on change) or a Graphics of a paint.</summary>
	internal class GraphicsWrapper : IDisposable
	{
		private readonly Control control;
		private readonly Graphics graphics;
		private readonly bool ownsGraphics;

		private GraphicsWrapper(Control control, Graphics graphics, bool ownsGraphics)
		{
			this.control = control;
			this.graphics = graphics;
			this.ownsGraphics = ownsGraphics;
		}

		public static GraphicsWrapper Wrap(Control control) { return new GraphicsWrapper(control, null, false); }

		public static GraphicsWrapper Wrap(Graphics graphics, bool ownsGraphics) { return new GraphicsWrapper(null, graphics, ownsGraphics); }

		public Graphics Graphics { get { return graphics; } }

		/// <summary>Asks the control to repaint, from any thread.</summary>
		public void Invalidate()
		{
			if (control == null || control.IsDisposed || !control.IsHandleCreated) return;
			if (control.InvokeRequired)
			{
				try { control.BeginInvoke(new Action(control.Invalidate)); }
				catch (InvalidOperationException) { }
			}
			else control.Invalidate();
		}

		public void Dispose()
		{
			if (ownsGraphics && graphics != null) graphics.Dispose();
		}
	}

	/// <summary>How many cells a selection click takes: a cell, a word or a line.</summary>
	internal enum SelectCountMode { CellMode, WordMode, LineMode }

	internal enum SelectionState { None, Selected }

	internal enum MouseAction { Down, Up, Move }

	/// <summary>Colours of a screen shot: the screen's own, or black text on white.</summary>
	internal enum ScreenColors { Screen, BlackOnWhite }

	/// <summary>The control's screen: the terminal screen drawn on a control, with scroll back and selection.</summary>
	internal class EmulatorCore : Screen
	{
		private readonly GraphicsWrapper surface;
		private readonly ITextEmulationHost host;
		private TerminalFont font;
		private int scrollOffset;
		private int lastHistoryLength;
		private bool lastMouseTracking;
		private Point selectionStart, selectionEnd;
		private TextSelectionMode selectionMode;
		private SelectCountMode selectionUnit;
		private SelectionState selectionState;

		public EmulatorCore(GraphicsWrapper surface, TerminalPalette palette, ITextEmulationHost host, int columns, int rows, TerminalFont font)
			: base(palette, surface, null, columns, rows, font)
		{
			this.surface = surface;
			this.host = host;
			this.font = font ?? TerminalFont.DefaultFont;
			Invalidated += (sender, e) => OnChanged();
		}

		private void OnChanged()
		{
			if (host != null)
			{
				host.OnDisplayActivity();
				if (MouseTrackingEnabled != lastMouseTracking)
				{
					lastMouseTracking = MouseTrackingEnabled;
					host.OnMouseTrackingChanged();
				}
				if (HistoryLength != lastHistoryLength)
				{
					lastHistoryLength = HistoryLength;
					host.OnScrollPositionChanged();
				}
			}
			surface.Invalidate();
		}

		public TerminalFont Font { get { return font; } set { font = value; surface.Invalidate(); } }
		public int CellWidth { get { return font.Width; } }
		public int CellHeight { get { return font.Height; } }
		public int PixelWidth { get { return Columns * CellWidth; } }
		public int PixelHeight { get { return Rows * CellHeight; } }

		public new Color BackgroundColor { get { return GetColor(-1, false); } }

		public int MaxHistoryLength { get { return HistoryMaxLength; } set { HistoryMaxLength = value; } }

		public Interop.IScreen MessageScreen { get { return TargetScreen; } set { TargetScreen = value; } }

		public int NormalCursorColor { get { return NormalCursorColorIndex; } set { NormalCursorColorIndex = value; } }

		public bool MouseTrackingEnabled { get { return MouseTracking != MouseTrackingState.Off; } }

		public MouseTrackingMode MouseTrackingMode
		{
			get
			{
				switch (Console.MouseTracking)
				{
					case 1002: return MouseTrackingMode.ButtonEvent;
					case 1003: return MouseTrackingMode.AnyEvent;
				}
				return MouseTrackingEnabled ? MouseTrackingMode.Normal : MouseTrackingMode.None;
			}
		}

		public void ApplySettings(TerminalSettings settings) { SetParserState(settings); }

		public void Resize(int columns, int rows) { SetScreenSize(columns, rows); }

		public void InvalidateCursor() { surface.Invalidate(); }

		public void SaveScreenshot(Stream output, ScreenshotFileFormat format, ScreenshotOptions options, TerminalFont screenshotFont, ScreenColors colors)
		{
			lock (SyncRoot)
			{
				BlackOnWhite = colors == ScreenColors.BlackOnWhite;
				try
				{
					Save(output, format, options, screenshotFont, ScreenCursor.Default);
				}
				finally
				{
					BlackOnWhite = false;
				}
			}
		}

		#region Scroll back

		/// <summary>How many lines the view is scrolled back into the history.</summary>
		public int ScrollOffset { get { return scrollOffset; } }

		public void SetScrollOffset(int offset)
		{
			offset = Math.Max(0, Math.Min(HistoryLength, offset));
			if (offset == scrollOffset) return;
			scrollOffset = offset;
			if (host != null) host.OnScrollPositionChanged();
			surface.Invalidate();
		}

		/// <summary>The line shown at a view row: a history line when scrolled back, else a screen row.</summary>
		private TerminalCell[] GetViewLine(int row, TerminalCell[][] screenLines)
		{
			int line = row - scrollOffset;
			if (line >= 0) return screenLines[line];
			int history = HistoryLength + line;
			return history >= 0 ? Console.History[history] : new TerminalCell[0];
		}

		#endregion

		#region Drawing

		/// <summary>Draws the cells (left, top, columns, rows) of the view, the selection reversed and the cursor in its colours.</summary>
		public void PaintRegion(GraphicsWrapper target, TerminalFont drawFont, int left, int top, int columns, int rows)
		{
			Graphics g = target.Graphics;
			TerminalCell[][] screenLines = GetScreenLines();
			int cursorLeft = CursorLeft, cursorTop = CursorTop + scrollOffset;
			bool cursorVisible = Console.CursorVisible;
			var cell = new Size(drawFont.Width, drawFont.Height);
			using (var regular = new Font(drawFont.Font.FontFamily, drawFont.Font.Size, FontStyle.Regular))
			using (var bold = new Font(regular, FontStyle.Bold))
			{
				for (int row = Math.Max(0, top); row < Math.Min(Rows, top + rows); row++)
				{
					TerminalCell[] line = GetViewLine(row, screenLines);
					for (int column = Math.Max(0, left); column < Math.Min(Columns, left + columns); column++)
					{
						TerminalCell tc = column < line.Length ? line[column] : new TerminalCell { Character = ' ', ForeColor = -1, BackColor = -1 };
						int fore = tc.ForeColor < 0 ? 7 : tc.ForeColor, back = tc.BackColor < 0 ? 0 : tc.BackColor;
						if (IsSelected(column, row - scrollOffset)) { int t = fore; fore = back; back = t; }
						if (cursorVisible && row == cursorTop && column == cursorLeft && host != null) host.GetCursorColor(ref fore, ref back);
						var bounds = new Rectangle(column * cell.Width, row * cell.Height, cell.Width, cell.Height);
						using (var brush = new SolidBrush(GetColor(back, false))) g.FillRectangle(brush, bounds);
						if (tc.Character > ' ')
							using (var brush = new SolidBrush(GetColor(fore, true)))
								g.DrawString(tc.Character.ToString(), tc.Bold ? bold : regular, brush, bounds.X, bounds.Y, StringFormat.GenericTypographic);
						if (tc.Underline != ConsoleUnderline.None)
							using (var pen = new Pen(GetColor(fore, true))) g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
					}
				}
			}
		}

		#endregion

		#region Selection

		public SelectionState SelectionState { get { return selectionState; } }

		/// <summary>Selects from start to end (cells; negative rows are history lines) in stream or block mode, by cells, words or lines.</summary>
		public void SetSelection(Point start, Point end, TextSelectionMode mode, SelectCountMode unit)
		{
			lock (SyncRoot)
			{
				if (end.Y < start.Y || (end.Y == start.Y && end.X < start.X)) { Point t = start; start = end; end = t; }
				if (unit == SelectCountMode.LineMode) { start.X = 0; end.X = Columns - 1; }
				else if (unit == SelectCountMode.WordMode)
				{
					while (start.X > 0 && !char.IsWhiteSpace(CharAt(start.X - 1, start.Y))) start.X--;
					while (end.X < Columns - 1 && !char.IsWhiteSpace(CharAt(end.X + 1, end.Y))) end.X++;
				}
				selectionStart = start;
				selectionEnd = end;
				selectionMode = mode;
				selectionUnit = unit;
				selectionState = SelectionState.Selected;
			}
			surface.Invalidate();
		}

		private char CharAt(int column, int row)
		{
			TerminalCell[] line = LineAt(row);
			return column >= 0 && column < line.Length ? line[column].Character : ' ';
		}

		private TerminalCell[] LineAt(int row)
		{
			if (row >= 0)
			{
				var line = new TerminalCell[Columns];
				Array.Copy(Cells, row * Columns, line, 0, Columns);
				return line;
			}
			int history = HistoryLength + row;
			return history >= 0 ? Console.History[history] : new TerminalCell[0];
		}

		private bool IsSelected(int column, int row)
		{
			if (selectionState == SelectionState.None || (selectionStart == selectionEnd && selectionUnit == SelectCountMode.CellMode)) return false;
			if (row < selectionStart.Y || row > selectionEnd.Y) return false;
			if (selectionMode == TextSelectionMode.Block)
				return column >= Math.Min(selectionStart.X, selectionEnd.X) && column <= Math.Max(selectionStart.X, selectionEnd.X);
			return (row > selectionStart.Y || column >= selectionStart.X) && (row < selectionEnd.Y || column <= selectionEnd.X);
		}

		/// <summary>The selected text, its lines ended with CR LF and their trailing blanks trimmed.</summary>
		public string GetSelectedText()
		{
			lock (SyncRoot)
			{
				if (selectionState == SelectionState.None) return string.Empty;
				var text = new StringBuilder();
				for (int row = selectionStart.Y; row <= selectionEnd.Y; row++)
				{
					var line = new StringBuilder();
					for (int column = 0; column < Columns; column++)
						if (IsSelected(column, row)) line.Append(CharAt(column, row) == '\0' ? ' ' : CharAt(column, row));
					text.Append(line.ToString().TrimEnd(' '));
					if (row < selectionEnd.Y) text.Append("\r\n");
				}
				return text.ToString();
			}
		}

		#endregion
	}

	/// <summary>The control's channel: the data receiver under the names the control uses.</summary>
	internal class CommunicationsManager : DataReciever
	{
		public bool IsOpen { get { return IsBound; } }

		/// <summary>Binds the channel; null lets go of the one bound (already closed) without closing it.</summary>
		public void SetChannel(ShellChannel channel)
		{
			if (channel == null) Release();
			else Bind(channel);
		}

		public void Close() { Unbind(); }

		public void ApplySettings(TerminalSettings settings) { SetParserState(settings); }

		public void ResizeTerminal(int columns, int rows) { SetTerminalSize(columns, rows); }
	}

	/// <summary>The control's writer and reader, with the output (the host text for the screen goes through) and mouse reports.</summary>
	internal class ScriptShellEngine : ShellWriter
	{
		private readonly CommunicationsManager communications;
		private readonly IShellCallback callback;

		public ScriptShellEngine(CommunicationsManager communications, IShellCallback callback, EmulatorCore emulator)
			: base(communications, callback, emulator)
		{
			this.communications = communications;
			this.callback = callback;
		}

		public ShellEncoder Output { get { return Encoder; } }

		public bool CanSend { get { return communications.IsOpen; } }

		public event EventHandler<DataReceivedEventArgs> DataReceived
		{
			add { Received += value; }
			remove { Received -= value; }
		}

		public int ShellTimeout { get { return Timeout; } set { Timeout = value; } }

		public bool TrimReadUntilResponse { get { return TrimResponse; } set { TrimResponse = value; } }

		public void ApplySettings(TerminalSettings settings) { SetParserState(settings); }

		protected override void OnClosed()
		{
			callback.OnConnectionClosing();
		}

		protected override bool OnProcessingFailed(Exception error)
		{
			callback.OnApplicationExceptionRaised(error);
			return communications.IsOpen;
		}

		/// <summary>Reports a mouse event (xterm: ESC [ M, then the button, column and row, each plus 32) when the server tracks the mouse.</summary>
		public void SendMouseEvent(int column, int row, MouseTrackingMode mode, MouseButtonFlags buttons, MouseAction action, bool shift, bool alt, bool control)
		{
			if (mode == MouseTrackingMode.None || (action == MouseAction.Move && mode < MouseTrackingMode.ButtonEvent)) return;
			int button = action == MouseAction.Up ? 3 : (buttons & MouseButtonFlags.Left) != 0 ? 0 : (buttons & MouseButtonFlags.Middle) != 0 ? 1 : (buttons & MouseButtonFlags.Right) != 0 ? 2 : 3;
			if (action == MouseAction.Move) button += 32;
			if (shift) button += 4;
			if (alt) button += 8;
			if (control) button += 16;
			Send("\x1b[M" + (char)(32 + button) + (char)(33 + Math.Min(column, 222)) + (char)(33 + Math.Min(row, 222)));
		}
	}
}
