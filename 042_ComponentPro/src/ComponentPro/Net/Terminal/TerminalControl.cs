using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ComponentPro;
// the channel factory and channel state under the names the control uses
using IChannelFactory = ComponentPro.Net.Terminal.IShellChannelFactory;
using ShellSessionStatus = ComponentPro.Net.Terminal.ShellChannelState;

namespace ComponentPro.Net.Terminal {
	/// <summary>
	/// Represents the base class for terminal controls.
	/// </summary>
	public abstract class TerminalControl : Control, IAsyncComponent, ITextEmulationHost, IShellCallback, ITerminal, IDisposable {
		// Default settings.
		private const bool cDefaultAutoAdjustTerminalSize = true;
		private const bool cDefaultUserInputEnabled = true;
		private const bool cDefaultInvokeFromCurrentThreads = false;
		private const bool cDefaultEnableMouseWheel = true;
		private const bool cDefaultAllowPastingFromClipboard = true;
		private const bool cDefaultAllowCopyingToClipboard = true;
		private const TextSelectionMode cDefaultSelectionMode = TextSelectionMode.Standard;
		private const bool cDefaultSuppressAltAsMenuKey = false;
		private const bool cDefaultSuppressShortcutKeys = false;
		private const bool cDefaultScrollbackResetOnDisplayActivity = true;
		// Indicates whether the ALT key is pressed.
		private bool fAltPressed;
		// Terminal channel instance used for communications.
		private readonly CommunicationsManager fCommunications;
		// The current click count - used in detecting double and triple clicks.
		private int fClickCount;
		// Indicates whether the clipboard can be accessed.
		private bool fClipboardAvailable;
		// EmulatorCore
		private readonly EmulatorCore fEmulatorCore;
		// Indicates whether the CTRL key is pressed.
		private bool fControlPressed;
		// Current phase of the blinking text cursor.
		private bool fCursorBlinkPhase;
		// The object that controls the file transfers.
#if TERMINAL_YMODEM
		private readonly FileTransfers fTransfers;
#endif
		// Timer used for blinking the text cursor.
		private System.Windows.Forms.Timer fCursorBlinkTimer;
		// Brush for filling the areas not covered by the screen.
		private SolidBrush fBackgroundBrush;
		// Actions waiting to be invoked on the UI thread.
		private PendingActionQueue fPendingActions;
		// Lock used when invoking on the UI thread.
		private object fInvokeLock;
		// The handle of the window.
		private volatile IntPtr fWindowHandle;
		// A temporary region handle for GetUpdateRgn interop call.
		private IntPtr fRegionHandle;
		// Indicates whether to ignore scroll updates.
		private bool fIgnoreScrollUpdates;
		// The virtual key code of the last key pressed.
		private int fVirtualKey;
		// Time of the last click - used in detecting double and triple clicks.
		private int? fLastClickTime;
		// Position of the last click - used in detecting double and triple clicks.
		private Point fLastClickPosition;
		// Incremented each time the control loses focus.
		private int fFocusLostCount;
		// A mouse event argument used for scrolling.
		private MouseEventArgs fLastMouseEvent;
		// Indicates whether pasting on right-click is disabled.
		private bool fPasteDisabled;
		// Terminal options
		private TerminalSettings fOptions;
		// Indicates whether a right-click paste is in progress.
		private bool fRightButtonPaste;
		// Session recorder.
		private TextWriter fRecorder;
		// The region that needs to be repainted.
		private Region fPendingUpdateRegion;
		// Indicates whether the right ALT (AltGr) key is pressed.
		private bool fRightAltPressed;
		// Indicates whether a terminal resize is pending.
		private bool fResizePending;
		// Resize is not applied before this tick count.
		private int fIgnoreResizeUntil;
		// Indicates whether a scroll bar update is pending.
		private bool fScrollBarUpdatePending;
		// The virtual screen.
		private readonly TerminalScreen fScreen;
		// Shell engine used for scripting.
		private readonly ScriptShellEngine fScriptShellEngine;
		// Indicates whether to scroll to the bottom when there is new output.
		private bool fScrollbackResetOnDisplayActivity;
		// The vertical scroll bar.
		private ScrollBar fVerticalScrollBar;
		// Time of the last scroll bar update.
		private int? fLastScrollBarUpdateTime;
		// Maximum value of the scroll bar.
		private int fScrollBarMax;
		// Indicates whether a text selection is in progress.
		private bool fTimerSelectActive;
		// Timer used for scrolling during a text selection.
		private System.Windows.Forms.Timer fSelectTimer;
		// Selection unit (characters, words or lines).
		private SelectCountMode fSelectCountMode;
		// Specifies the mode of the text selection.
		private TextSelectionMode fSelectionMode;
		// Mode of the text selection in progress.
		private TextSelectionMode fCurrentSelectionMode;
		// Cell where the selection started.
		private Point fMouseDownPosition;
		// Indicates whether the SHIFT key is pressed.
		private bool fShiftPressed;
		// Determines how to handle the ALT key.
		private bool fSuppressAltAsMenuKey;
		// Determines how to handle the shortcut keys.
		private bool fSuppressShortcutKeys;
		// Lock for attach, detach and property operations.
		private readonly object fSyncRoot;
		// Terminal auto-adjust size timer.
		private readonly System.Windows.Forms.Timer fMaintenanceTimer;
		// Indicates whether to invoke against the current thread.
		private bool fInvokeFromCurrentThreads;

		internal ShellSessionState fCurrentState;

		internal abstract AsyncOperation AsyncOperationContext {
			get;
			set;
		}

		// Indicates whether to allow user input.
		private bool fUserInputEnabled = true;
		// Indicates whether automatic yield command processing is desired.
		private volatile bool fAutoProcessing = true;
		// Indicates whether automatic adjustment of the terminal size to the control size is enabled or disabled.
		private bool fAutoAdjustTerminalSize = true;
		// Mouse cursor
		private Cursor fCursorMouse = Cursors.Arrow;
		// Cursor (text selection cursor)
		private Cursor fCursorText = Cursors.IBeam;
		// Indicates whether the selected text is copied into the clipboard.
		private bool fAllowCopyingToClipboard = true;
		// Indicates whether scroll bar is enabled.
		private bool fScrollBarEnabled = true;
		// Indicates whether mouse wheel scrolling is enabled.
		private bool fEnableMouseWheel = true;

		private static Matrix sRegionScanMatrix = new Matrix();

		#region Constructor, Destructor

		/// <summary>
		/// Initializes new instance of the TerminalControl class.
		/// </summary>
		[SecuritySafeCritical]
		public TerminalControl() {
			fSyncRoot = new object();

			fEmulatorCore = new EmulatorCore(GraphicsWrapper.Wrap(this), null, this, 80, 25, TerminalFont.DefaultFont);
			fCommunications = new CommunicationsManager();
			fScriptShellEngine = new ScriptShellEngine(fCommunications, this, fEmulatorCore);
#if TERMINAL_YMODEM
			fTransfers = new FileTransfers(this, fCommunications, fCommunications, fCommunications);
#endif
			fScreen = new TerminalScreen(fEmulatorCore, fScriptShellEngine.Output.Sender);
			Options = new TerminalSettings();

			// The VerticalScrollBar and its container.
			fVerticalScrollBar = new VScrollBar();
			fPendingActions = new PendingActionQueue();
			fInvokeLock = new object();
			fScrollbackResetOnDisplayActivity = true;

			// The initial control size fits the 80x25 grid the emulator was created with, plus the
			// scroll bar.
			int w = fEmulatorCore.Columns * fEmulatorCore.CellWidth;
			int h = fEmulatorCore.Rows * fEmulatorCore.CellHeight;
			this.Size = new Size(w + fVerticalScrollBar.Width, h);

			fVerticalScrollBar.Bounds = new Rectangle(w, 0, fVerticalScrollBar.Width, h);
			fVerticalScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			fVerticalScrollBar.ValueChanged += this.HandleScrollBarValueChanged;

			UpdateScrollBar();

			Controls.Add(fVerticalScrollBar);

			if (MiscFx.IsPlatFormNT) {
				// This single region handle is reused on every WM_PAINT on NT platforms. It is
				// freed in DisposeCore.
				fRegionHandle = MiscFx.CreateRectRgn(0, 0, 0, 0);
			}

			DoubleBuffered = false;
			SetStyle(ControlStyles.UserPaint, true);
			// With AllPaintingInWmPaint off, WM_ERASEBKGND reaches WndProc, where it is swallowed.
			SetStyle(ControlStyles.AllPaintingInWmPaint, false);
			UpdateStyles();

			this.BackColor = Color.Magenta;

			this.UpdateMouseCursor();

			this.fVerticalScrollBar.Cursor = Cursors.Arrow;

			if (this.DesignMode) {
				fScreen.WriteLine("Hello world!");
			}

			fMaintenanceTimer = new System.Windows.Forms.Timer();
			// Set the interval between timer events (100ms).
			fMaintenanceTimer.Interval = 100;
			fMaintenanceTimer.Tick += this.HandleMaintenanceTimer;
			// The timer starts disabled. ScheduleResize and deferred scroll bar updates turn it on
			// as needed.
			fMaintenanceTimer.Enabled = false;
		}

		private void AttachCore(IChannelFactory connection, AsyncOperation asyncOp) {
			ShellChannel channel;
			// The open check is repeated under the lock, because another attach can run between
			// the public check and this point.
			lock (fSyncRoot) {
				EnsureNotDisposed();
				if (fCommunications.IsOpen) {
					throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is already bound to a channel.");
				}
				// The channel is created with the current grid size, so the host starts with the
				// matching terminal size.
				channel = connection.CreateChannel(fOptions, fEmulatorCore.Columns, fEmulatorCore.Rows);
				fCommunications.SetChannel(channel);
				if (fAutoProcessing) {
					fScriptShellEngine.StartProcessing();
				}
			}
			// The state change is raised outside the lock, so StateChanged handlers cannot
			// deadlock against fSyncRoot.
			SetState(ShellSessionState.Connected);
		}

		private void EnsureNotDisposed() {
			if (IsDisposed) {
				throw new ObjectDisposedException("TerminalControl");
			}
		}

		private void CopyToClipboard(string text) {
			ClipboardOperationEventArgs args = new ClipboardOperationEventArgs(text);
			OnCopying(args);
			text = args.Text;
			// A Copying handler can set Text to null to cancel the copy.
			if (text == null) {
				return;
			}
			try {
				Clipboard.SetText(text, TextDataFormat.UnicodeText);
			} catch (ThreadStateException) {
			} catch (ExternalException) {
				try {
					// If the clipboard is held by another process, this retries 3 times with 33 ms
					// between tries, keeping the data after exit. A further failure is ignored.
					Clipboard.SetDataObject(text, true, 3, 33);
				} catch (ExternalException) {
				}
			}
		}

		internal void MessageTextCreated(Interop.IScreen message) {
			message.Resize(fEmulatorCore.Columns, fEmulatorCore.Rows);
			fEmulatorCore.MessageScreen = message;
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			DisposeCore(disposing);
		}

		[SecuritySafeCritical]
		private void DisposeCore(bool disposing) {
			base.Dispose(disposing);

			// The GDI region handle is freed even when disposing is false, since it is unmanaged
			// and the finalizer path would otherwise leak it.
			if (fRegionHandle != IntPtr.Zero) {
				MiscFx.DeleteObject(fRegionHandle);
				fRegionHandle = IntPtr.Zero;
			}

			if (disposing) {
				if (fBackgroundBrush != null) {
					fBackgroundBrush.Dispose();
				}

				fWindowHandle = IntPtr.Zero;
				fEmulatorCore.Dispose();
				fCommunications.Close();
			}
		}
		#endregion
		#region Control event handlers

		/// <summary>
		/// Forwards a mouse event to the server when mouse tracking is on.
		/// </summary>
		private void HandleMouseEvent(MouseEventArgs e, MouseAction action) {
			if (!fUserInputEnabled) {
				// User input prohibited.
				return;
			}
			int cellX, cellY;
			// Map the mouse coordinates to the terminal cell coordinates.
			MapPixelsToCell(e, out cellX, out cellY);
			// Mouse moves that map above the visible top (a negative row after the scroll offset
			// is taken off) are dropped. Down and up events are still sent, clamped to row 0, so
			// the host always sees a matching press and release.
			if (cellY >= 0 || action != MouseAction.Move) {
				if (cellY < 0) {
					cellY = 0;
				}
				// MouseButtons keeps Left, Right and Middle in bits 20 to 22, so shifting by 20
				// and masking with 7 gives 1, 2 and 4. For example, Right (0x200000) >> 20 = 2.
				// The XButtons sit above bit 22 and are masked out.
				MouseButtonFlags buttons = (MouseButtonFlags)((int)e.Button >> 20 & 0x7);
				SendMouseEvent(cellX, cellY, buttons, action);
			}
		}

		private void OnDisconnected() {
			SetState(ShellSessionState.Disconnected);
		}

		/// <summary>
		/// For handling exceptions in the data handler.
		/// </summary>
		/// <param name="ex">The exception that has occurred.</param>
		private void HandleException(Exception ex) {
			// The Error handlers run before any close, so they still see the channel. If the
			// status query itself fails, the channel is treated as closed.
			if (ex != null) {
				TerminalErrorEventArgs args = new TerminalErrorEventArgs(ex);
				OnError(args);
				bool closeChannel = false;
				try {
					ShellChannel channel = fCommunications.Channel;
					if (channel != null && channel.GetSessionStatus() == ShellSessionStatus.Closed) {
						closeChannel = true;
					}
				}
				catch {
					closeChannel = true;
				}
				if (closeChannel) {
					// The channel is detached before the state change, so handlers of StateChanged
					// see the terminal as unbound.
					fCommunications.SetChannel(null);
					OnDisconnected();
				}
				if (!args.Handled) {
					Exception exc = ex;
					SocketException socketEx;
					// This walks the InnerException chain down to the first SocketException, if
					// there is one.
					do {
						socketEx = exc as SocketException;
						exc = exc.InnerException;
					} while (exc != null && socketEx == null);
					// 10054 = WSAECONNRESET.
					if (socketEx == null || socketEx.ErrorCode != 10054) {
						throw ex;
					}
				}
			}
		}

		private void PasteFromClipboard() {
			if (!this.fUserInputEnabled) {
				// User input prohibited.
				return;
			}
			string strClipboard = null;
			// Clipboard content without text still raises Pasting with null, so a handler can
			// supply its own text.
			if (Clipboard.ContainsText(TextDataFormat.Text) || Clipboard.ContainsText(TextDataFormat.UnicodeText)) {
				strClipboard = Clipboard.GetText();
			}
			ClipboardOperationEventArgs args = new ClipboardOperationEventArgs(strClipboard);
			OnPasting(args);
			strClipboard = args.Text;
			if (strClipboard != null) {
				SendText(strClipboard);
			}
		}

		private void EnableMaintenanceTimer() {
			fMaintenanceTimer.Enabled = true;
		}
		#endregion

		// Return the maximum number of columns and rows.
		private void GetTerminalSize(out int width, out int height) {
			width = Width;
			height = Height;

			if (fScrollBarEnabled) {
				// The scroll bar width is taken off only while the bar is shown, matching
				// GetControlSize.
				width = width - fVerticalScrollBar.Width;
			}
			width = width / fEmulatorCore.CellWidth;
			height = height / fEmulatorCore.CellHeight;

			// Prevent a very small terminal and against unreasonable sizes.
			width = Math.Min(Math.Max(width, 8), 1024);
			height = Math.Min(Math.Max(height, 6), 1024);
		}

		/// <summary>
		/// Calculates the width and height of Terminal control in pixel for the specified number of columns and rows.
		/// </summary>
		/// <param name="columns">The width of the terminal in columns (character cells).</param>
		/// <param name="rows">The height of the terminal in rows (character cells).</param>
		/// <returns>Terminal control size in pixel.</returns>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public Size GetControlSize(int columns, int rows) {
			EnsureNotDisposed();
			int width = columns * fEmulatorCore.CellWidth;
			int height = rows * fEmulatorCore.CellHeight;
			if (fScrollBarEnabled) {
				width += fVerticalScrollBar.Width;
			}
			return new Size(width, height);
		}

		#region Coordinates mapping - pixel-cell

		// Maps the given location (X, Y) to column and row.
		private void MapPixelsToCell(MouseEventArgs location, out int cellColumn, out int cellRow) {
			cellColumn = location.X / fEmulatorCore.CellWidth;
			cellRow = location.Y / fEmulatorCore.CellHeight;

			cellColumn = Math.Min(Math.Max(cellColumn, 0), fEmulatorCore.Columns - 1);
			// The row is clamped to the visible screen and then shifted by the scroll offset. With
			// the view scrolled back 3 rows, a click on the top visible row gives -3, which marks
			// a history row rather than a live one.
			cellRow = Math.Min(Math.Max(cellRow, 0), fEmulatorCore.Rows - 1) - fEmulatorCore.ScrollOffset;
		}

		#endregion

		private MouseMode GetMouseMode() {
			// During a right-button paste or a drag selection, no mouse events go to the host.
			if (fRightButtonPaste || fTimerSelectActive) {
				return MouseMode.None;
			}
			if (!fEmulatorCore.MouseTrackingEnabled) {
				return MouseMode.None;
			}
			if (fShiftPressed) {
				// SHIFT forces local text selection.
				return MouseMode.LocalSelection;
			}
			return MouseMode.Tracking;
		}

		/// <summary>
		/// Returns the selected text.
		/// </summary>
		/// <returns>The selected text.</returns>
		public string GetSelectedText() {
			return fEmulatorCore.GetSelectedText();
		}

		private Control GetTopLevelParent() {
			Control parent = this;
			while (parent.Parent != null) {
				parent = parent.Parent;
			}
			return parent;
		}

		#region Overriden events

		/// <summary>
		/// Overriden. Returns whether the character is an input character.
		/// </summary>
		protected override bool IsInputChar(char charCode) {
			return true;
		}

		/// <summary>
		/// Overriden. Returns whether the character is an input key.
		/// </summary>
		protected override bool IsInputKey(Keys keyData) {
			return true;
		}

		/// <summary>
		/// Overriden. Called when the control is created.
		/// </summary>
		protected override void OnCreateControl() {
			base.OnCreateControl();
			try {
				// This probes clipboard access once. On a non-STA thread it throws, and then copy,
				// paste and local selection stay disabled for the control's lifetime.
				Clipboard.ContainsText();
				fClipboardAvailable = true;
			} catch (ThreadStateException) {
			} catch(ExternalException) {
			}
		}

		/// <summary>
		/// Overriden. Called when a key has been pressed.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			// If a KeyDown handler moved focus away, OnLostFocus has already reset the modifier
			// state, so the key must not be processed further.
			int oldFocusLostCount = fFocusLostCount;
			base.OnKeyDown(e);
			if (oldFocusLostCount != fFocusLostCount) {
				return;
			}
			if (!fUserInputEnabled) {
				return;
			}
			if (e.Handled) {
				return;
			}
			if (e.Shift && !fShiftPressed) {
				fShiftPressed = true;
				UpdateMouseCursor();
			}
			fVirtualKey = (int)e.KeyCode;
			fAltPressed = e.Alt;
			fControlPressed = e.Control;

			// The key code can be zero while the key data is not.
			if (fVirtualKey == 0) {
				// KeyData still carries the modifier bits. Masking out e.Modifiers leaves only the
				// key code part.
				fVirtualKey = (int)e.KeyData & ~(int)e.Modifiers;
			}

			bool messageSent = false;
			// If the SHIFT key is pressed along with the INS key, use the clipboard contents.
			if (!fAltPressed && e.KeyCode == Keys.Insert && fClipboardAvailable) {
				if (fControlPressed) {
					// Ctrl + Ins.
					if (!fShiftPressed) {
						// Ctrl+Ins is consumed without sending anything, so it never reaches the
						// host.
						messageSent = true;
					}
				}
				else if (fShiftPressed) {
					// Shift + Ins.
					messageSent = true;
					PasteFromClipboard();
				}
			}

			if (!messageSent) {
				// Attempt to get a character.
				char charResult = (char)0xFFFF;

				// AltGr reaches the control as Ctrl+Alt. While the right Alt is down, both are
				// ignored here so that AltGr characters come through KeyPress unchanged.
				bool actualAlt = fAltPressed && !fRightAltPressed;
				bool actualCtrl = fControlPressed && !fRightAltPressed;

				if (fVirtualKey == 10 || fVirtualKey == 13) {
					// Enter key.
					if (actualCtrl || actualAlt) {
						charResult = (char)0;
					}
				}
				else if (fVirtualKey == 32) {
					// Space key.
					if (actualCtrl) {
						charResult = (char)0;
					}
					else if (actualAlt) {
						charResult = (char)32;
					}
				}
				else if (fVirtualKey >= 65 && fVirtualKey <= 90) {
					// A..Z
					if (actualCtrl) {
						charResult = StringEmulation.GetCharForVirtualKey((char)fVirtualKey);
					}
					else if (actualAlt) {
						// Alt+letter sends the letter itself: OR-ing with 32 gives lower case
						// unless Shift is down. For example, 65 ('A') | 32 = 97 ('a').
						charResult = (char)(fShiftPressed ? fVirtualKey : fVirtualKey | 32);
					}
				}
				else if (fVirtualKey >= (int)Keys.D0 && fVirtualKey <= (int)Keys.D9) {
					// 0..9
					if (actualCtrl) {
						charResult = StringEmulation.GetCharForVirtualKey((char)fVirtualKey);
					}
					else if (actualAlt) {
						if (fShiftPressed) {
							// Alt+Shift+digit takes the shifted symbol from a table indexed from 0
							// for the D0 key.
							charResult = (char)StringEmulation.VirtualKeySymbolMap[fVirtualKey - (int)Keys.D0];
						}
						else {
							charResult = (char)fVirtualKey;
						}
					}
				}
				else if (fVirtualKey >= 33 && fVirtualKey <= 47 || fVirtualKey >= 112 && fVirtualKey <= 135) {
					// VirtualKey = 33..47 Page Up, Page Down, End, Home, <-, Up, ->, Down, Insert, Delete ...
					// VirtualKey = 112..135 Function keys
					charResult = (char)0;
				}
				else if (fVirtualKey > 0xFF) {
					// Key codes above 255 carry no virtual key, so the KeyPress that follows is
					// ignored.
					fVirtualKey = 0;
				}
				// 0xFFFF means no character was made here. In that case OnKeyPress sends the
				// character that Windows translates for this key.
				if (charResult != 0xFFFF) {
					// A character was generated.
					WriteKeyboardText(charResult);
					// Suppress the KeyPress event on this character.
					fVirtualKey = 0;
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// Overriden. Called when a key has been pressed.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e) {
			int oldFocusLostCount = fFocusLostCount;
			base.OnKeyPress(e);
			if (oldFocusLostCount != fFocusLostCount) {
				return;
			}
			if (!fUserInputEnabled) {
				return;
			}
			if (e.Handled) {
				return;
			}
			// Zero means KeyDown already sent this key or cleared it. This stops a key from being
			// sent twice.
			if (fVirtualKey != 0) {
				WriteKeyboardText(e.KeyChar);
			}
			fVirtualKey = 0;
			e.Handled = true;
		}

		/// <summary>
		/// Overriden. Called when a key has been released.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e) {
			int oldFocusLostCount = fFocusLostCount;
			base.OnKeyUp(e);
			if (oldFocusLostCount != fFocusLostCount) {
				return;
			}
			if (e.Handled) {
				return;
			}
			if (!e.Shift && fShiftPressed) {
				fShiftPressed = false;
				UpdateMouseCursor();
			}
			fAltPressed = e.Alt;
			fControlPressed = e.Control;
			if (!fAltPressed) {
				fRightAltPressed = false;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Overriden. Called when the control loses focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e) {
			fFocusLostCount++;
			base.OnLostFocus(e);
			ClearTextSelectTimer();
			// Key up events are lost once focus is gone, so all modifier state is reset here,
			// including a pending drag.
			if (fShiftPressed) {
				fShiftPressed = false;
				UpdateMouseCursor();
			}
			fAltPressed = false;
			fControlPressed = false;
			fRightAltPressed = false;
		}

		/// <summary>
		/// Overriden. Called when the mouse button is pressed.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (!Focused) {
				Focus();
			}
			if (fTimerSelectActive) {
				return;
			}
			MouseMode mouseMode = GetMouseMode();
			if (mouseMode == MouseMode.Tracking) {
				HandleMouseEvent(e, MouseAction.Down);
				return;
			}
			// Local selection and right-click paste both need the clipboard to be available (see
			// OnCreateControl).
			if (fClipboardAvailable) {
				int cellX, cellY;
				// Map pixels to matrix coordinates.
				MapPixelsToCell(e, out cellX, out cellY);
				Point cell = new Point(cellX, cellY);
				// The Control key flips the configured mode. Standard mode with Ctrl held gives a
				// Block selection, and Block mode with Ctrl held gives a Standard one.
				TextSelectionMode selectionMode = (fControlPressed ^ fSelectionMode == TextSelectionMode.Block) ? TextSelectionMode.Block : TextSelectionMode.Standard;
				if (e.Button == MouseButtons.Left && !fRightButtonPaste) {
					// Left mouse button.
					if (mouseMode != MouseMode.None || !fShiftPressed || selectionMode != TextSelectionMode.Standard) {
						// Get the clicking speed to detect double and triple clicks.
						int tmpTickCount = Environment.TickCount;
						Point position = e.Location;
						// The distance is measured in cell widths, not pixels. For example, with
						// 8-pixel cells, clicks 20 pixels apart give 2.5, which exceeds 2 and
						// restarts the click count.
						double distance = Math.Sqrt(Math.Pow(fLastClickPosition.X - position.X, 2) + Math.Pow(fLastClickPosition.Y - position.Y, 2)) / fEmulatorCore.CellWidth;
						// A click more than 500 ms after the previous one, too far away, or
						// following a drag (fLastClickTime null) starts a new click sequence.
						if (!fLastClickTime.HasValue || tmpTickCount - fLastClickTime.Value > 500 || distance > 2) {
							fClickCount = 0;
						}
						fLastClickTime = tmpTickCount;
						fLastClickPosition = position;
						fClickCount++;

						string oldSelection = fEmulatorCore.GetSelectedText();

						fMouseDownPosition = cell;
						// The click count cycles the selection unit through three values: click 1
						// gives 0, click 2 gives 1, click 3 gives 2, and click 4 wraps back to 0.
						fSelectCountMode = (SelectCountMode)((fClickCount - 1) % 3);
						// This uses the mode of the previous selection. fCurrentSelectionMode is
						// set to this click's mode only below, so the drag that follows uses the
						// new mode.
						fEmulatorCore.SetSelection(fMouseDownPosition, fMouseDownPosition, fCurrentSelectionMode, fSelectCountMode);

						string newSelection = fEmulatorCore.GetSelectedText();
						// SelectionChanged is raised only when the selected text actually changed,
						// so a repeated click on the same cell does not raise it.
						if (oldSelection != newSelection) {
							OnSelectionChanged(new SelectionChangedEventArgs(this.AsyncOperationContext));
						}

						// Set our text selection timer.
						fTimerSelectActive = true;
						fCurrentSelectionMode = selectionMode;
						// The timer drives scrolling while the drag is outside the control. It is
						// disposed in ClearTextSelectTimer on mouse up or focus loss.
						fSelectTimer = new System.Windows.Forms.Timer();
						fSelectTimer.Interval = 50;
						fSelectTimer.Tick += HandleSelectTimerTick;
						fSelectTimer.Enabled = true;
						return;
					}
					// Shift+click extends from the last mouse-down cell, but only when no
					// selection is in progress. It copies at once because no mouse up of a drag
					// will follow.
					if (fEmulatorCore.SelectionState == SelectionState.None) {
						// Extend the selection.
						fEmulatorCore.SetSelection(fMouseDownPosition, cell, TextSelectionMode.Standard, fSelectCountMode);
						// Clearing the click time stops a click right after an extend from
						// counting as a double click.
						fLastClickTime = null;
						if (AllowCopyingToClipboard) {
							string str = fEmulatorCore.GetSelectedText();
							if (str != null) {
								CopyToClipboard(str);
							}
						}
						OnSelectionChanged(new SelectionChangedEventArgs(this.AsyncOperationContext));
						return;
					}
				}
				else if (!fPasteDisabled && e.Button == MouseButtons.Right && !fTimerSelectActive) {
					// Paste on right mouse button.
					PasteFromClipboard();
					// This flag swallows the matching mouse up and blocks tracking and selection
					// until then (see GetMouseMode).
					fRightButtonPaste = true;
				}
			}
		}

		/// <summary>
		/// Overriden. Called when the mouse has changed its position.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			fLastMouseEvent = e;
			if (fTimerSelectActive) {
				fLastClickTime = null;
				int cellX, cellY;
				// Map pixels to rows and columns.
				MapPixelsToCell(e, out cellX, out cellY);
				fEmulatorCore.SetSelection(fMouseDownPosition, new Point(cellX, cellY), fCurrentSelectionMode, fSelectCountMode);
				return;
			}
			if (!fRightButtonPaste && GetMouseMode() == MouseMode.Tracking) {
				HandleMouseEvent(e, MouseAction.Move);
			}
		}

		/// <summary>
		/// Overriden. Called when the mouse button is released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);

			if (fTimerSelectActive) {
				// Only the left button ends a drag. Other buttons released during the drag leave
				// it running.
				if ((e.Button & MouseButtons.Left) != 0) {
					if (AllowCopyingToClipboard) {
						string strData = fEmulatorCore.GetSelectedText();
						if (strData != null) {
							CopyToClipboard(strData);
						}
					}

					int cellX, cellY;
					// Map pixels to rows and columns.
					MapPixelsToCell(e, out cellX, out cellY);
					// SelectionChanged after a drag is raised only when the mouse was released on
					// a different cell than it went down on.
					if (fMouseDownPosition != new Point(cellX, cellY)) {
						OnSelectionChanged(new SelectionChangedEventArgs(this.AsyncOperationContext));
					}

					ClearTextSelectTimer();
				}
			}
			else {
				if (fRightButtonPaste) {
					// Reset the state of the flag.
					fRightButtonPaste = false;
					return;
				}
				if (GetMouseMode() == MouseMode.Tracking) {
					HandleMouseEvent(e, MouseAction.Up);
				}
			}
		}

		/// <summary>
		/// Overriden. Called when the mouse wheel is moved.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			if (fEnableMouseWheel) {
				// One wheel notch (120) scrolls one row, and a positive delta (away from the user)
				// scrolls back into history. For example, a delta of 240 scrolls 2 rows.
				Scroll(e.Delta / 120);
			}
		}

		/// <summary>
		/// Overriden. Called when the control needs to be repainted.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			WmPaint(e);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent) {
			// The background is painted together with the screen.
		}

		/// <summary>
		/// Paints the invalid region of the terminal.
		/// </summary>
		/// <param name="pe">The PaintEventArgs object used to obtain the invalid rectangle and a graphics object that can be used for drawing.</param>
		[SecuritySafeCritical]
		private void WmPaint(PaintEventArgs pe) {
			base.OnPaint(pe);

			// Without a complex update region from WM_PAINT, the clip rectangle is used as the
			// area to repaint.
			if (fPendingUpdateRegion == null) {
				fPendingUpdateRegion = new Region(pe.ClipRectangle);
			}

			// The pending region is split into two parts. One lies inside the character grid and
			// is drawn by the emulator. The rest, at the edges beyond whole cells, is filled with
			// the background color.
			Region rNotOutsideScreen = new Region(new Rectangle(0, 0, fEmulatorCore.PixelWidth, fEmulatorCore.PixelHeight));
			Region rWholeScreen = rNotOutsideScreen.Clone();

			rWholeScreen.Intersect(fPendingUpdateRegion);
			fPendingUpdateRegion.Exclude(rNotOutsideScreen);

			Graphics gGraph = pe.Graphics;

			// Color all areas not covered by the screen with the background color.
			if (!fPendingUpdateRegion.IsEmpty(gGraph)) {
				Color backGroundColor = fEmulatorCore.BackgroundColor;
				// The brush is cached and replaced only when the emulator background color
				// changes.
				if (fBackgroundBrush == null) {
					fBackgroundBrush = new SolidBrush(backGroundColor);
				}
				else if (fBackgroundBrush.Color != backGroundColor) {
					fBackgroundBrush.Dispose();
					fBackgroundBrush = new SolidBrush(backGroundColor);
				}
				pe.Graphics.FillRegion(fBackgroundBrush, fPendingUpdateRegion);
			}

			if (rWholeScreen.IsEmpty(gGraph)) {
				return;
			}

			using (GraphicsWrapper graphics = GraphicsWrapper.Wrap(gGraph, false)) {
				// Each scan rectangle is painted separately, so a complex update region repaints
				// only its cells instead of its bounding box.
				RectangleF[] rscans = rWholeScreen.GetRegionScans(sRegionScanMatrix);

				// The region is used up here. The next WM_PAINT sets it again.
				fPendingUpdateRegion.Dispose();
				fPendingUpdateRegion = null;

				for (int index = 0; index < rscans.Length; index++) {
					PaintRegion(graphics, (int)rscans[index].X, (int)rscans[index].Y, (int)rscans[index].Right, (int)rscans[index].Bottom);
				}
			}
		}
		#endregion

		private void HandleServerInstruction(ServerInstructionReceivedEventArgs e) {
			if (this.InvokeRequired) {
				// The handler runs on the UI thread, where RemoteResize and
				// ServerInstructionReceived handlers may touch the control.
				InvokeFromCurrentThread(new Action<ServerInstructionReceivedEventArgs>(HandleServerInstruction), new object[] { e });
				return;
			}
			if (e.Action == RequestedAction.ResizeScreen) {
				// Remote screen size requested by the server.
				EventHandler<RemoteResizeEventArgs> eventHandler = this.RemoteResize;
				if (eventHandler != null) {
					// RemoteResize is raised only for ResizeScreen instructions.
					// ServerInstructionReceived is raised for every instruction, including
					// ResizeScreen.
					OnRemoteResize(new RemoteResizeEventArgs(e.Number, e.Number2));
				}
			}
			OnServerInstructionReceived(e);
		}

		/// <summary>
		/// Overriden. Called when the control is resized.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			ScheduleResize();
		}

		// Re-sizes the terminal to fit the control.
		private void ApplyPendingResize() {
			// ScheduleResize sets this 500 ms ahead to let the window finish resizing. Until then
			// the timer keeps firing and this returns early, leaving fResizePending set.
			if (Environment.TickCount < fIgnoreResizeUntil) {
				return;
			}
			// The flag is cleared before the other checks, so a disabled auto-adjust or a
			// minimized form drops the pending resize instead of retrying it.
			fResizePending = false;
			if (!fAutoAdjustTerminalSize) {
				return;
			}
			Form form = TopLevelControl as Form;
			if (form == null) {
				Control topLevel = GetTopLevelParent();
				// Without a hosting Form, the resize goes on only when the top-level parent's type
				// is named WinFormsAdapter.
				if (topLevel == null || string.CompareOrdinal(topLevel.GetType().Name, "WinFormsAdapter") != 0) {
					return;
				}
			}
			else if (form.WindowState == FormWindowState.Minimized) {
				return;
			}
			int columns, rows;
			GetTerminalSize(out columns, out rows);
			ResizeTerminal(columns, rows);
		}

		// Called by our timer to scroll while selecting text outside the control.
		private void HandleSelectTimerTick(object sender, EventArgs e) {
			int scrollOffset = fEmulatorCore.ScrollOffset;
			// Dragging above the control scrolls further back, and dragging below scrolls toward
			// the live screen, one row per 50 ms tick.
			if (fLastMouseEvent.Y < 0) {
				fEmulatorCore.SetScrollOffset(scrollOffset + 1);
			}
			else if (fLastMouseEvent.Y >= Height) {
				fEmulatorCore.SetScrollOffset(scrollOffset - 1);
			}
			// The selection end is re-evaluated at the last mouse position only when the view
			// actually scrolled.
			if (scrollOffset != fEmulatorCore.ScrollOffset) {
				OnMouseMove(fLastMouseEvent);
			}
		}

		private void HandleMaintenanceTimer(object sender, EventArgs e) {
			try {
				lock (fEmulatorCore.SyncRoot) {
					if (fResizePending) {
						ApplyPendingResize();
					}
					if (fScrollBarUpdatePending) {
						UpdateScrollBar();
					}
					// The timer stops itself once no resize or scroll bar update is pending. Both
					// are handled under the emulator SyncRoot.
					fMaintenanceTimer.Enabled = fScrollBarUpdatePending || fResizePending;
				}
			}
			catch (Exception ex) {
				HandleException(ex);
			}
		}

		/// <summary>
		/// Overriden. Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// WM_KEYDOWN with VK_MENU: the extended-key flag marks the right ALT key.
			if (msg.Msg == 0x0100 && (int)msg.WParam == 18) {
				// The extended-key flag (bit 24 of lParam) on a WM_KEYDOWN for VK_MENU marks the
				// right Alt key. It is reset in OnKeyUp once Alt is released and in OnLostFocus.
				fRightAltPressed = ((long)msg.LParam & 0x1000000L) != 0L;
			}
			// Alt without Ctrl goes straight to WndProc, so it reaches the key handlers instead of
			// activating the form menu. Ctrl+Alt is excluded because that combination is AltGr.
			if (SuppressAltAsMenuKey && (keyData & (Keys.Control | Keys.Alt)) == Keys.Alt) {
				WndProc(ref msg);
				return true;
			}
			// When shortcut keys are suppressed, returning false leaves every key to this control,
			// even keys registered as menu shortcuts.
			return !SuppressShortcutKeys && base.ProcessCmdKey(ref msg, keyData);
		}

		#region Event handling - ITextEmulationHost

		/// <summary>
		/// Determines the color of the cursor.
		/// </summary>
		void ITextEmulationHost.GetCursorColor(ref int foreColor, ref int backColor) {
			int defaultBackColorIndex, defaultForeColorIndex;
			// When backColor is 3, palette index 11 is the default cursor color. Any other
			// backColor uses NormalCursorColorIndex.
			if (backColor != 3) {
				defaultBackColorIndex = this.NormalCursorColorIndex;
				defaultForeColorIndex = 0;
			}
			else {
				defaultBackColorIndex = 11;
				defaultForeColorIndex = 0;
			}
			EventHandler<CursorColorEventArgs> eventHandler = CursorColor;
			// A CursorColor handler replaces the built-in choice completely, including blinking.
			if (eventHandler != null) {
				CursorColorEventArgs e = new CursorColorEventArgs(fCursorBlinkPhase, foreColor, backColor, defaultForeColorIndex, defaultBackColorIndex);
				eventHandler(this, e);
				foreColor = e.ForeColor;
				backColor = e.BackColor;
				return;
			}
			// The default cursor colors are used in one blink phase. In the other phase the cell
			// keeps its own colors, which makes the cursor blink.
			if (!fCursorBlinkPhase) {
				foreColor = defaultForeColorIndex;
				backColor = defaultBackColorIndex;
			}
		}

		void ITextEmulationHost.OnDisplayActivity() {
			// New output jumps back to the live screen only if the view is scrolled back and the
			// option is on.
			if (this.ScrollbackResetOnDisplayActivity && fEmulatorCore.ScrollOffset != 0) {
				// Scroll back to the bottom.
				fEmulatorCore.SetScrollOffset(0);
			}
		}

		void ITextEmulationHost.OnMouseTrackingChanged() {
			if (this.InvokeRequired) {
				InvokeFromCurrentThread(new Action(this.UpdateMouseCursor));
				return;
			}
			this.UpdateMouseCursor();
		}

		void ITextEmulationHost.OnServerInstruction(ServerInstructionReceivedEventArgs e) {
			this.HandleServerInstruction(e);
		}

		void ITextEmulationHost.OnScrollPositionChanged() {
			bool deferred = false;
			lock (fEmulatorCore.SyncRoot) {
				if (!fScrollBarEnabled) {
					return;
				}
				int history = fEmulatorCore.HistoryLength;
				int maximum = history + (fEmulatorCore.Rows - 1);
				int position = Math.Max(history - fEmulatorCore.ScrollOffset, 0);
				// A scroll bar update is needed only when the history has grown past the last
				// Maximum, or the position is below it. The check reads fields of the emulator
				// while holding its SyncRoot.
				if (maximum > fScrollBarMax || position < fScrollBarMax) {
					int now = Environment.TickCount;
					// Environment.TickCount wraps around, so the difference can come out negative.
					// int.MaxValue stands for "never updated" and always allows an immediate
					// update.
					int elapsed = fLastScrollBarUpdateTime.HasValue ? now - fLastScrollBarUpdateTime.Value : int.MaxValue;
					// Only one deferred update is ever pending. Later calls return here until the
					// timer clears fScrollBarUpdatePending in UpdateScrollBar.
					if (fScrollBarUpdatePending) {
						// An update is already scheduled.
						return;
					}
					// Updates less than 10 ms apart are folded into one. The maintenance timer
					// (100 ms) then runs UpdateScrollBar once. The elapsed >= 0 test makes a
					// wrapped tick count update at once instead of deferring.
					if (elapsed >= 0 && elapsed < 10) {
						// Updates come in too fast, so the update is deferred for a while.
						fScrollBarUpdatePending = true;
						deferred = true;
					}
				}
			}

			// Scroll position changes can arrive from the processing thread. The scroll bar and
			// timer are touched only on the UI thread, through InvokeFromCurrentThread.
			if (this.InvokeRequired) {
				if (deferred) {
					InvokeFromCurrentThread(new Action(EnableMaintenanceTimer));
				}
				else {
					InvokeFromCurrentThread(new Action(UpdateScrollBar));
				}
				return;
			}

			if (deferred) {
				EnableMaintenanceTimer();
				return;
			}
			UpdateScrollBar();
		}
		#endregion

		#region Methods: Implementation of IShellCallback

		void IShellCallback.OnConnectionClosing() {
			if (this.InvokeRequired) {
				// BeginInvoke lets the closing thread go on without waiting for the UI thread.
				this.BeginInvoke(new Action(OnDisconnected));
				return;
			}
			this.OnDisconnected();
		}

		void IShellCallback.OnApplicationExceptionRaised(Exception exception) {
			if (this.InvokeRequired) {
				// BeginInvoke queues the exception for the UI thread without blocking the
				// reporting thread. That way the rethrow in HandleException happens on the UI
				// thread.
				this.BeginInvoke(new Action<Exception>(HandleException), new object[] { exception });
				return;
			}
			HandleException(exception);
		}
		#endregion

		[SecuritySafeCritical]
		private void PaintRegion(GraphicsWrapper graph, int cellLeftInPixel, int cellTopInPixel, int cellRightInPixel, int cellBottomInPixel) {
			int cellLeft = cellLeftInPixel / fEmulatorCore.CellWidth;
			int cellTop = cellTopInPixel / fEmulatorCore.CellHeight;
			// A partly covered cell counts as whole. For example, with 8-pixel cells, pixels 4..17
			// (right edge 17) give cellLeft 0 and (16/8)+1-0 = 3 columns.
			int cellColumns = (cellRightInPixel - 1) / fEmulatorCore.CellWidth + 1 - cellLeft;
			int cellRows = (cellBottomInPixel - 1) / fEmulatorCore.CellHeight + 1 - cellTop;

			fEmulatorCore.PaintRegion(graph, fEmulatorCore.Font, cellLeft, cellTop, cellColumns, cellRows);
		}

		/// <summary>
		/// Clears the text selection.
		/// </summary>
		public void ResetSelection() {
			SetSelection(0, 0, 0, 0);
		}

		private void ResizeTerminal(int width, int height) {
			// Nothing happens when the size is unchanged. This keeps timer ticks and repeated
			// calls from sending resize requests to the host.
			if (width != fEmulatorCore.Columns || height != fEmulatorCore.Rows) {
				fEmulatorCore.Resize(width, height);
				this.Refresh();
				// The host gets the columns and rows as read back from the emulator after its
				// Resize, not the values passed in here.
				fCommunications.ResizeTerminal(fEmulatorCore.Columns, fEmulatorCore.Rows);
				OnScreenResize(new ScreenResizeEventArgs());
			}
		}

		private void InvokeFromCurrentThread(Delegate method, params object[] args) {
			// After disposal, cross-thread calls are dropped, neither invoked nor queued.
			if (IsDisposed) {
				return;
			}
			// If another thread holds fInvokeLock, the call is queued instead of waiting in
			// Invoke. StopProcessing holds this lock while it stops the engine, and on the UI
			// thread it hands over fPendingActions.ProcessPending to run the queue. A blocking
			// Invoke from here could wait on a UI thread that is waiting on this thread.
			if (Monitor.TryEnter(fInvokeLock)) {
				try {
					// ObjectDisposedException from a control disposed during the call is ignored,
					// since there is nothing left to update.
					Invoke(method, args);
				}
				catch (ObjectDisposedException) {
					// In the case of we are disposed.
				}
				finally {
					Monitor.Exit(fInvokeLock);
				}
			}
			else {
				fPendingActions.Enqueue(method, args);
			}
		}

		/// <summary>
		/// Saves the screenshot to a stream.
		/// </summary>
		/// <param name="output">The stream to receive the screenshot.</param>
		/// <param name="format">Format of the resulting screenshot.</param>
		[SecuritySafeCritical]
		public void Save(Stream output, ScreenshotFileFormat format) {
			Save(output, format, ScreenshotOptions.None);
		}

		/// <summary>
		/// Saves the screenshot to a file.
		/// </summary>
		/// <param name="path">The file to receive the screenshot.</param>
		/// <param name="format">Format of the resulting screenshot.</param>
		[SecuritySafeCritical]
		public void Save(string path, ScreenshotFileFormat format) {
			Save(path, format, ScreenshotOptions.None);
		}

		/// <summary>
		/// Saves the screenshot to a stream.
		/// </summary>
		/// <param name="output">The stream to receive the screenshot.</param>
		/// <param name="format">Format of the resulting screenshot.</param>
		/// <param name="options">Options to customize the output.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="output"/> parameter is a null reference (Nothing in VBNet).</exception>
		[SecuritySafeCritical]
		public void Save(Stream output, ScreenshotFileFormat format, ScreenshotOptions options) {
			if (output == null) {
				throw new ArgumentNullException("output");
			}
			EnsureNotDisposed();
			fEmulatorCore.SaveScreenshot(output, format, options, fEmulatorCore.Font, ScreenColors.BlackOnWhite);
		}

		/// <summary>
		/// Saves the screenshot to a file.
		/// </summary>
		/// <param name="path">The file to receive the screenshot.</param>
		/// <param name="format">Format of the resulting screenshot.</param>
		/// <param name="options">Options to customize the output.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="path"/> parameter is a null reference (Nothing in VBNet).</exception>
		[SecuritySafeCritical]
		public void Save(string path, ScreenshotFileFormat format, ScreenshotOptions options) {
			if (path == null) {
				throw new ArgumentNullException("path");
			}
			EnsureNotDisposed();
			using (Stream stream = File.Create(path)) {
				Save(stream, format, options);
			}
		}

		private void ScheduleResize() {
			if (!this.fAutoAdjustTerminalSize) {
				return;
			}

			int terminalWidthInCells, terminalHeightInCells;
			GetTerminalSize(out terminalWidthInCells, out terminalHeightInCells);
			if (terminalWidthInCells != fEmulatorCore.Columns || terminalHeightInCells != fEmulatorCore.Rows) {
				// Give Windows some time to actually resize the form
				fIgnoreResizeUntil = Environment.TickCount + 500;
				fResizePending = true;
				fMaintenanceTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Scrolls the terminal content while maintaining its current size.
		/// </summary>
		/// <param name="rows">The number of rows to scroll.</param>
		public void Scroll(int rows) {
			// The emulator is expected to bound the offset. The scroll bar is then synced from
			// whatever offset it kept.
			fEmulatorCore.SetScrollOffset(fEmulatorCore.ScrollOffset + rows);
			UpdateScrollBar();
		}

		private void HandleScrollBarValueChanged(object sender, EventArgs e) {
			if (!fIgnoreScrollUpdates) {
				lock (fEmulatorCore.SyncRoot) {
					int history = fEmulatorCore.HistoryLength;
					// This is the inverse of UpdateScrollBar: offset = history - Value, clamped to
					// 0..history. For example, history 100 and Value 90 give offset 10. Value 100
					// or more gives offset 0, the live screen.
					int iScrollOffs = Math.Min(Math.Max(0, history - this.fVerticalScrollBar.Value), fEmulatorCore.HistoryLength);
					fEmulatorCore.SetScrollOffset(iScrollOffs);
				}
			}
		}

		private void WriteKeyboardText(char keyChar) {
			if (!fScriptShellEngine.CanSend) {
				return;
			}
			ConsoleKeyInfo key = new ConsoleKeyInfo(keyChar, (ConsoleKey)fVirtualKey, fShiftPressed, fAltPressed && !fRightAltPressed, fControlPressed);
#if TERMINAL_YMODEM
			if (!fTransfers.AcceptsKey(key)) {
				return;
			}
#endif
			try {
				fScriptShellEngine.Send(key);
			}
			catch (Exception ex) {
				// A TerminalException is ignored only if sending is no longer possible afterwards.
				// That happens when the channel closed during the send. Any other exception is
				// reported.
#if TERMINAL_YMODEM
				if (!(ex is TerminalException) || fScriptShellEngine.CanSend && fTransfers.AcceptsKey(key)) {
#else
				if (!(ex is TerminalException) || fScriptShellEngine.CanSend) {
#endif
					HandleException(ex);
				}
			}
		}

		private void SendMouseEvent(int column, int row, MouseButtonFlags buttons, MouseAction action) {
			if (!fScriptShellEngine.CanSend) {
				return;
			}
			try {
				fScriptShellEngine.SendMouseEvent(column, row, fEmulatorCore.MouseTrackingMode, buttons, action, fShiftPressed, fAltPressed, fControlPressed);
			}
			catch (Exception ex) {
				// The same rule as for keys: a TerminalException from a channel that closed
				// meanwhile is not reported.
				if (!(ex is TerminalException) || fScriptShellEngine.CanSend) {
					HandleException(ex);
				}
			}
		}

		private void SendText(string text) {
			if (!fScriptShellEngine.CanSend) {
				return;
			}
			try {
				fScriptShellEngine.Send(text);
			}
			catch (Exception ex) {
				if (!(ex is TerminalException) || fScriptShellEngine.CanSend) {
					HandleException(ex);
				}
			}
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SendToServer(ConsoleKeyInfo key) {
			EnsureNotDisposed();
			fScriptShellEngine.Send(key);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SendToServer(FunctionKey key) {
			EnsureNotDisposed();
			fScriptShellEngine.Send(key);
		}

		/// <summary>
		/// Sends the specified text to the server.
		/// </summary>
		/// <param name="text">The text to send.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="text"/> is null (Nothing in VBNet).</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SendToServer(string text) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			EnsureNotDisposed();
			fScriptShellEngine.Send(text);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		/// <param name="modifiers">The modifier keys.</param>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SendToServer(FunctionKey key, ConsoleModifiers modifiers) {
			EnsureNotDisposed();
			fScriptShellEngine.Send(key, modifiers);
		}

		/// <summary>
		/// Sends data to the remote host.
		/// </summary>
		/// <param name="data">The buffer that contains the data to send.</param>
		/// <param name="offset">The zero-based position in <paramref name="data"/> at which to begin sending data.</param>
		/// <param name="count">The number of bytes to send.</param>
		/// <exception cref="System.ArgumentException">The sum of <paramref name="offset"/> and <paramref name="count"/> is larger than the buffer length.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="data"/> is null (Nothing in VBNet).</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">The <paramref name="offset"/> is less than 0 -or- <paramref name="count"/> is less than 0.</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		[Obsolete("SendToServer is deprecated, please use Scripting.SendData instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SendToServer(byte[] data, int offset, int count) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			if (offset < 0) {
				throw new ArgumentOutOfRangeException("offset");
			}
			if (count < 0) {
				throw new ArgumentOutOfRangeException("count");
			}
			if (offset + count > data.Length) {
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			EnsureNotDisposed();
			fScriptShellEngine.SendData(data, offset, count);
		}

		private void UpdateMouseCursor() {
			if (fEmulatorCore.MouseTrackingEnabled && !fShiftPressed) {
				Cursor = fCursorMouse;
				return;
			}
			Cursor = fCursorText;
		}

		/// <summary>
		/// Indicating whether to auto process Command Response End.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicating whether to auto process Command Response End.")]
		public bool AutoProcessing {
			get { return fAutoProcessing; }
			set {
				lock (fSyncRoot) {
					// Processing starts or stops only on an actual change, and only while a
					// channel is open. AttachCore starts it on attach when this flag is set.
					if (fAutoProcessing != value) {
						fAutoProcessing = value;
						if (fCommunications.IsOpen) {
							if (fAutoProcessing) {
								fScriptShellEngine.StartProcessing();
							}
							else {
								StopProcessing();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the terminal size in cells.
		/// </summary>
		/// <param name="columns">The width of the terminal in cells (column).</param>
		/// <param name="rows">The height of the terminal in cells (rows).</param>
		/// <exception cref="System.ArgumentOutOfRangeException">One of the arguments provided to a method was not valid.</exception>
		public void SetScreenSize(int columns, int rows) {
			// The accepted range is 1..1023 cells on each axis.
			if (columns <= 0 || columns >= 1024) {
				throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
			}
			if (rows <= 0 || rows >= 1024) {
				throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
			}

			EnsureNotDisposed();

			// Store the new terminal size
			this.Size = GetControlSize(columns, rows);
			if (fAutoAdjustTerminalSize) {
				this.fResizePending = true;
				// Setting the ignore time to now lets the direct HandleMaintenanceTimer call below
				// apply the resize at once, without waiting for the timer.
				this.fIgnoreResizeUntil = Environment.TickCount;
				HandleMaintenanceTimer(this, EventArgs.Empty);
				return;
			}
			ResizeTerminal(columns, rows);
		}

		#region TextSelection
		/// <summary>
		/// Selects the specified region.
		/// </summary>
		/// <param name="startColumn">The column number of the upper-left character of the selected region.</param>
		/// <param name="startRow">The row number of the upper-left character of the selected region.</param>
		/// <param name="endColumn">The column number of the lower-right character of the selected region.</param>
		/// <param name="endRow">The row number of the lower-right character of the selected region.</param>
		public void SetSelection(int startColumn, int startRow, int endColumn, int endRow) {
			if (fTimerSelectActive) {
				// Cannot be called while processing Mouse events.
				return;
			}
			fEmulatorCore.SetSelection(new Point(startColumn, startRow), new Point(endColumn, endRow), fSelectionMode, SelectCountMode.CellMode);
			OnSelectionChanged(new SelectionChangedEventArgs(this.AsyncOperationContext));
		}
		#endregion

		private void StopProcessing() {
			lock (fInvokeLock) {
				Action processPending = null;
				// Queued actions can only run on the UI thread. From any other thread no drain
				// callback is passed, and the queue stays as it is.
				if (!InvokeRequired) {
					processPending = new Action(fPendingActions.ProcessPending);
				}
				fScriptShellEngine.StopProcessing(processPending);
			}
		}

		private void ClearTextSelectTimer() {
			if (fTimerSelectActive) {
				fTimerSelectActive = false;
				// The selection timer exists only while a drag is active. It is disposed here and
				// recreated on the next mouse down.
				this.fSelectTimer.Dispose();
				this.fSelectTimer = null;
			}
		}

		private void HandleCursorBlinkTimerTick(object sender, EventArgs e) {
			fCursorBlinkPhase = !fCursorBlinkPhase;
			fEmulatorCore.InvalidateCursor();
		}

		/// <summary>
		/// Detaches the terminal from the connection.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public virtual void Detach() {
			bool detached = false;
			lock (fSyncRoot) {
				EnsureNotDisposed();
				if (fCommunications.IsOpen) {
					if (fAutoProcessing) {
						// Processing is stopped before closing, while the channel still exists.
						StopProcessing();
					}
					fCommunications.Close();
					detached = true;
				}
			}
			if (detached) {
				SetState(ShellSessionState.Disconnected);
				((IShellCallback)this).OnConnectionClosing();
			}
		}

		private void UpdateScrollBar() {
			lock (fEmulatorCore.SyncRoot) {
				fScrollBarUpdatePending = false;
				if (fScrollBarEnabled) {
					// Setting Value below raises ValueChanged. This flag makes
					// HandleScrollBarValueChanged ignore that event, so the emulator offset is not
					// written back from a half-updated bar.
					fIgnoreScrollUpdates = true;
					int history = fEmulatorCore.HistoryLength;
					// The scroll bar can reach at most Maximum - LargeChange + 1. With LargeChange
					// = Rows, that is history + Rows - 1 - Rows + 1 = history. For example, 100
					// history rows and 25 rows give Maximum 124, and the highest reachable Value
					// is 100, the live screen.
					int maximum = history + (fEmulatorCore.Rows - 1);
					// Value counts from the top of history, and ScrollOffset counts back from the
					// live screen. For history 100 and offset 10, Value is 90. The Max with 0
					// keeps Value legal if the offset ever exceeds the history.
					int position = Math.Max(history - fEmulatorCore.ScrollOffset, 0);
					fVerticalScrollBar.Minimum = 0;
					fVerticalScrollBar.Maximum = maximum;
					fScrollBarMax = maximum;
					fVerticalScrollBar.LargeChange = fEmulatorCore.Rows;
					fVerticalScrollBar.SmallChange = 1;
					fVerticalScrollBar.Value = position;
					fIgnoreScrollUpdates = false;
					fLastScrollBarUpdateTime = Environment.TickCount;
				}
			}
		}

		/// <summary>
		/// Overriden. Processes Windows messages.
		/// </summary>
		[SecuritySafeCritical]
		protected override void WndProc(ref Message m) {
			// The handle is cached on the first message, since the GetUpdateRgn call below needs
			// it.
			if (fWindowHandle == IntPtr.Zero) {
				fWindowHandle = Handle;
			}
			if (MiscFx.IsPlatFormNT) {
				bool handled = true;
				switch (m.Msg) {
				case 0x000F:
					// WM_PAINT: remember the region to update.
					if (MiscFx.IsPlatFormNT) {
						// 3 = COMPLEXREGION.
						if (MiscFx.GetUpdateRgn(fWindowHandle, fRegionHandle, false) == 3) {
							// The region is read before base.WndProc validates the window, since
							// afterwards GetUpdateRgn would return an empty region.
							fPendingUpdateRegion = Region.FromHrgn(fRegionHandle);
						}
						else {
							fPendingUpdateRegion = null;
						}
					}
					handled = false;
					break;
				case 0x0014:
					// WM_ERASEBKGND: the background is painted with the screen.
					break;
				default:
					handled = false;
					break;
				}
				if (handled) {
					m.Result = IntPtr.Zero;
					return;
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Gets or sets whether to automatically adjust terminal size.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(cDefaultAutoAdjustTerminalSize)]
		[Description("Enables or disables automatic terminal size adjustments.")]
		public bool AutoAdjustTerminalSize {
			get { return fAutoAdjustTerminalSize; }
			set { fAutoAdjustTerminalSize = value; }
		}

		/// <summary>
		/// Gets the size, in pixels, of the grid cell that is currently used.
		/// </summary>
		[Browsable(false)]
		public Size CellSize {
			get {
				return new Size(fEmulatorCore.CellWidth, fEmulatorCore.CellHeight);
			}
		}

		/// <summary>
		/// Gets or sets the cursor that is displayed when the mouse pointer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Cursor Cursor {
			get { return base.Cursor; }
			set { base.Cursor = value; }
		}

		/// <summary>
		/// Gets or sets the terminal text cursor blinking interval.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(0)]
		[Description("Gets or sets text cursor blinking interval.")]
		public int CursorBlinkingInterval {
			get {
				int cursorInterval;
				lock (fSyncRoot) {
					if (fCursorBlinkTimer != null && fCursorBlinkTimer.Enabled) {
						cursorInterval = fCursorBlinkTimer.Interval;
					}
					else {
						cursorInterval = 0;
					}
				}
				return cursorInterval;
			}
			set {
				lock (fSyncRoot) {
					// Values below 100, including 0 and negatives, turn blinking off and leave the
					// cursor in the non-blinking phase. The getter then reports 0.
					if (value < 100) {
						// Disable blinking.
						fCursorBlinkPhase = false;
						if (fCursorBlinkTimer != null && fCursorBlinkTimer.Enabled) {
							fCursorBlinkTimer.Stop();
						}
					}
					else {
						if (fCursorBlinkTimer == null) {
							fCursorBlinkTimer = new System.Windows.Forms.Timer();
							fCursorBlinkTimer.Tick += HandleCursorBlinkTimerTick;
						}

						fCursorBlinkTimer.Interval = value;
						if (!fCursorBlinkTimer.Enabled) {
							fCursorBlinkTimer.Start();
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the terminal cursor to display in mouse enabled mode.
		/// </summary>
		[Description("Cursor to display in mouse enabled mode.")]
		[Browsable(true)]
		public Cursor CursorMouse {
			get { return fCursorMouse; }
			set {
				fCursorMouse = value ?? Cursors.Default;
				UpdateMouseCursor();
			}
		}

		/// <summary>
		/// Gets or sets the terminal cursor to display in standard text mode.
		/// </summary>
		[Browsable(true)]
		[Description("Cursor to display in standard text mode.")]
		public Cursor CursorText {
			get { return fCursorText; }
			set {
				fCursorText = value ?? Cursors.Default;
				UpdateMouseCursor();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to process the mouse wheel.
		/// </summary>
		[DefaultValue(cDefaultEnableMouseWheel)]
		[Description("Determines whether mouse wheel scrolling is enabled or disabled.")]
		[Browsable(true)]
		public bool EnableMouseWheel {
			get { return fEnableMouseWheel; }
			set { fEnableMouseWheel = value; }
		}

		/// <summary>
		/// Gets or sets the terminal font.
		/// </summary>
		[Browsable(true)]
		public override Font Font {
			get { return fEmulatorCore.Font.Font; }
			set {
				if (value == null) {
					this.TerminalFont = TerminalFont.DefaultFont;
					return;
				}
				this.TerminalFont = new TerminalFont(value);
			}
		}

		/// <summary>
		/// Gets the current number of rows in the history buffer.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HistoryLength {
			get { return fEmulatorCore.HistoryLength; }
		}

		/// <summary>
		/// Gets or sets the maximum number of rows in the history buffer.
		/// </summary>
		[DefaultValue(256)]
		[Description("Maximum history buffer length (0..99999).")]
		public int HistoryMaxLength {
			get { return fEmulatorCore.MaxHistoryLength; }
			set {
				if (value < 0) {
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
				// Values above 99999 are clamped rather than rejected, and negative values throw.
				if (value > 99999) {
					value = 99999;
				}
				fEmulatorCore.MaxHistoryLength = value;
			}
		}

		internal IntPtr RegionHandle {
			get { return fRegionHandle; }
		}

		#region Clipboard operations
		/// <summary>
		/// Allow pasting from clipboard on mouse right-click.
		/// </summary>
		[Description("Enables or disables right-mouse-button paste functionality.")]
		[Browsable(true)]
		[DefaultValue(cDefaultAllowPastingFromClipboard)]
		public bool AllowPastingFromClipboard {
			get { return !fPasteDisabled; }
			set { fPasteDisabled = !value; }
		}

		/// <summary>
		/// Allow copying text from screen to clipboard.
		/// </summary>
		[Description("Gets or sets a value whether to copy selected text into clipboard automatically or not.")]
		[DefaultValue(cDefaultAllowCopyingToClipboard)]
		public bool AllowCopyingToClipboard {
			get { return fAllowCopyingToClipboard; }
			set { fAllowCopyingToClipboard = value; }
		}
		#endregion

		/// <summary>
		/// Gets or sets the terminal options.
		/// </summary>
		[Description("Gets or sets terminal options.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		internal TerminalSettings Options {
			get { return fOptions; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}

				EnsureNotDisposed();

				// Assigning the same instance is ignored. Any other instance is cloned, so later
				// changes to the caller's object do not reach the terminal.
				if (value == fOptions) {
					return;
				}

				// Clone the value otherwise the user might change the settings directly.
				fOptions = value.Clone();
				// Every component gets the same cloned settings object.
				fScriptShellEngine.ApplySettings(fOptions);
				fCommunications.ApplySettings(fOptions);
				fEmulatorCore.ApplySettings(fOptions);
				fScreen.ApplySettings(fOptions);
			}
		}

		/// <summary>
		/// Gets or sets the terminal palette.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TerminalPalette Palette {
			get { return fEmulatorCore.Palette; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				EnsureNotDisposed();
				fEmulatorCore.Palette = value;
			}
		}

		bool ITerminal.IsDisposed {
			get { return IsDisposed; }
		}

		/// <summary>
		/// Gets or sets the TextWriter to which the session is recorded.
		/// </summary>
		[Browsable(false)]
		TextWriter ITerminal.Recorder {
			get { return this.fRecorder; }
			set {
				this.fRecorder = value;
				fScriptShellEngine.SetRecorder(value);
			}
		}

		/// <summary>
		/// Gets the virtual screen.
		/// </summary>
		[Browsable(false)]
		public TerminalScreen Screen {
			get {
				return fScreen;
			}
		}

		/// <summary>
		/// Gets or sets whether to scroll to the bottom when there is new output.
		/// </summary>
		[DefaultValue(cDefaultScrollbackResetOnDisplayActivity)]
		[Description("Enables or disables scrollback reset on display activity (when received any data).")]
		[Browsable(true)]
		public bool ScrollbackResetOnDisplayActivity {
			get { return fScrollbackResetOnDisplayActivity; }
			set { fScrollbackResetOnDisplayActivity = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display scrollbar.
		/// </summary>
		[Browsable(true)]
		[Description("Enables or disables scroll bar.")]
		[DefaultValue(true)]
		public bool ScrollBarEnabled {
			get { return fScrollBarEnabled; }
			set {
				if (fScrollBarEnabled) {
					if (value == false) {
						Control control = fVerticalScrollBar;
						fScrollBarEnabled = false;
						control.Visible = false;
					}
				}
				else {
					if (value) {
						Control control = fVerticalScrollBar;

						fScrollBarEnabled = true;
						control.Visible = true;
						UpdateScrollBar();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the text selection mode.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(cDefaultSelectionMode)]
		[Description("Gets or sets text selection mode.")]
		public TextSelectionMode SelectionMode {
			get { return fSelectionMode; }
			set { fSelectionMode = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to system should process ALT+key combinations
		/// using the KeyDown method of the control.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(cDefaultSuppressAltAsMenuKey)]
		[Description("Determines how to handle the ALT key (typically ALT activates Menu).")]
		public bool SuppressAltAsMenuKey {
			get { return fSuppressAltAsMenuKey; }
			set { fSuppressAltAsMenuKey = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to system should process keystrokes using the KeyDown method of the control.
		/// </summary>
		[Description("Determines how to handle keystrokes which are registered shortcut keys of the application (e.g. CTRL+O can activate a menu item).")]
		[DefaultValue(cDefaultSuppressShortcutKeys)]
		[Browsable(true)]
		public bool SuppressShortcutKeys {
			get { return fSuppressShortcutKeys; }
			set { fSuppressShortcutKeys = value; }
		}

		/// <summary>
		/// Gets or sets the terminal font.
		/// </summary>
		[Browsable(false)]
		public TerminalFont TerminalFont {
			get { return fEmulatorCore.Font; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				EnsureNotDisposed();
				bool bSameSize = fEmulatorCore.Font.Width == value.Width && fEmulatorCore.Font.Height == value.Height;
				// Change the terminal font
				fEmulatorCore.Font = value;
				// Reset terminal size (the cell size could have changed)
				fResizePending = true;
				// The cell size may have changed, so the terminal size is recomputed at once
				// rather than after the timer delay.
				fIgnoreResizeUntil = Environment.TickCount;
				HandleMaintenanceTimer(this, EventArgs.Empty);
				// A resize happens only when auto-adjust is on and the cell size changed;
				// ResizeTerminal then refreshes. In the other cases the screen must be redrawn
				// here for the new font.
				if (fAutoAdjustTerminalSize == false || bSameSize == true) {
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override string Text {
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <summary>
		/// Gets the object that controls the file transfers.
		/// </summary>
#if TERMINAL_YMODEM
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileTransfers Transfers {
			get { return fTransfers; }
		}
#endif

		/// <summary>
		/// Determines whether user input is accepted. Default is True.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(cDefaultUserInputEnabled)]
		[Description("Enables or disables user input.")]
		public bool UserInputEnabled {
			get { return fUserInputEnabled; }
			set { fUserInputEnabled = value; }
		}

		/// <summary>
		/// Gets or sets whether the terminal control should invoke against current thread.
		/// </summary>
		public bool InvokeFromCurrentThreads {
			get { return fInvokeFromCurrentThreads; }
			set { fInvokeFromCurrentThreads = value; }
		}

		#region Async operations

		private static object SendAsyncOperation(object sender, AsyncOperation asyncOp, int operationId, params object[] parameters) {
			TerminalControl terminalControl = (TerminalControl)sender;
			try {
				// The operation context is visible to state and selection events raised during
				// this call. It is cleared in finally, even on exceptions.
				terminalControl.AsyncOperationContext = asyncOp;
				switch ((AsyncOperationId)operationId) {
				case AsyncOperationId.DetectPrompt:
					terminalControl.DetectPrompt();
					return null;
				case AsyncOperationId.KeepAlive:
					terminalControl.KeepAlive();
					return null;
				case AsyncOperationId.Send:
					terminalControl.Send((string)parameters[0]);
					return null;
				case AsyncOperationId.SendConsoleKeyInfo:
					terminalControl.Send((ConsoleKeyInfo)parameters[0]);
					return null;
				case AsyncOperationId.SendConsoleKey:
					terminalControl.Send((ConsoleKey)parameters[0], (ConsoleModifiers)parameters[1]);
					return null;
				case AsyncOperationId.SendFunctionKey:
					terminalControl.Send((FunctionKey)parameters[0], (ConsoleModifiers)parameters[1]);
					return null;
				case AsyncOperationId.SendBreak:
					terminalControl.SendBreak((int)parameters[0]);
					return null;
				case AsyncOperationId.SendCommand:
					terminalControl.SendCommand((string)parameters[0]);
					return null;
				case AsyncOperationId.SendData:
					terminalControl.SendData((byte[])parameters[0], (int)parameters[1], (int)parameters[2]);
					return null;
				case AsyncOperationId.ReadChar:
					return terminalControl.ReadChar();
				case AsyncOperationId.ReadLine:
					return terminalControl.ReadLine();
				case AsyncOperationId.ReadUntilScriptEvent:
					return terminalControl.ReadUntil((ScriptEvent)parameters[0]);
				case AsyncOperationId.ReadUntilScriptEvents:
					return terminalControl.ReadUntil((ScriptEvent[])parameters[0]);
				case AsyncOperationId.ReadUntilPrompt:
					return terminalControl.ReadUntilPrompt();
				case AsyncOperationId.WaitFor:
					return terminalControl.WaitFor((ScriptEvent[])parameters[0]);
				case AsyncOperationId.WaitForData:
					return terminalControl.WaitForData((int)parameters[0]);
				case AsyncOperationId.Attach:
					terminalControl.AttachCore((IChannelFactory)parameters[0], asyncOp);
					return null;
				case AsyncOperationId.Execute:
					return terminalControl.Execute((string)parameters[0], (ScriptEvent[])parameters[1]);
				}
			} finally {
				terminalControl.AsyncOperationContext = null;
			}
			// This is reached only for an id not handled in the switch.
			throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", operationId, "TerminalControl"));
		}

		#region Attach

		/// <summary>
		/// Occurs after a <see cref="TerminalControl.AttachAsync(IShellConnection, object)"/> call has been completed.
		/// </summary>
		[Category("Asynchronous Events")]
		[Description("Occurs after a AttachAsync call has been completed.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler AttachCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.AttachCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnAttachCompleted(object sender, AsyncCompletedEventArgs e) {
			var eventHandler = AttachCompleted;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		/// <summary>
		/// Attaches the connection to the terminal for communications.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="connection">Connection instance to attach.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connection"/> is null (Nothing in VBNet).</exception>
		/// <exception cref="TerminalException">The terminal is already bound to a channel.</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public virtual Task AttachAsync(IShellConnection connection, AsyncCompletedEventHandler callback, object userState = null) {
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}

			EnsureNotDisposed();

			if (fCommunications.IsOpen) {
				throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is already bound to a channel.");
			}

			// AttachCore checks again under the lock, because the task may start after another
			// attach has finished.
			return AsyncHelpers.StartTask(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.Attach, new object[] {
				connection
			});
		}

		/// <summary>
		/// Attaches the connection to the terminal for communications.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="connection">Connection instance to attach.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		/// <exception cref="TerminalException">The terminal is already bound to a channel.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="connection"/> is null (Nothing in VBNet).</exception>
		public Task AttachAsync(IShellConnection connection, object userState = null) {
			return AttachAsync(connection, new AsyncCompletedEventHandler(this.OnAttachCompleted), userState);
		}
		#endregion

		#region WaitFor

		/// <summary>
		/// Occurs after a WaitForAsync call has been completed.
		/// </summary>
		[Category("Asynchronous Events")]
		[Description("Occurs after a WaitForAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<ScriptMatch> WaitForCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.WaitForCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnWaitForCompleted(object sender, ExtendedAsyncCompletedEventArgs<ScriptMatch> e) {
			var eventHandler = WaitForCompleted;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		/// <summary>
		/// Receives the one of script events, and returns the match information.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task{ScriptMatch}" /> object that represents the asynchronous method. The result will contain <see cref="ScriptMatch" /> object, which includes information about matched script event.</returns>
		/// <param name="events">The script events to wait for.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="events"/> is null (Nothing in VBNet).</exception>
		public virtual Task<ScriptMatch> WaitForAsync(ScriptEvent[] events, ExtendedAsyncCompletedEventHandler<ScriptMatch> callback, object userState = null) {
			if (events == null) {
				throw new ArgumentNullException("events");
			}
			return AsyncHelpers.StartTask<ScriptMatch>(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.WaitFor, new object[] {
				events
			});
		}

		/// <summary>
		/// Receives the one of script events, and returns the match information.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task{T}" /> object that represents the asynchronous method. The result will contain <see cref="ScriptMatch" /> object, which includes information about matched script event.</returns>
		/// <param name="events">The script events on which to wait.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task<ScriptMatch> WaitForAsync(ScriptEvent[] events, object userState = null) {
			return WaitForAsync(events, new ExtendedAsyncCompletedEventHandler<ScriptMatch>(this.OnWaitForCompleted), userState);
		}
		#endregion

		#region Send

		/// <summary>
		/// Occurs after a SendAsync call was completed.
		/// </summary>
		[Browsable(false)]
		[Category("Asynchronous Events")]
		[Description("Occurs after a SendAsync call has been completed.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.SendCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendCompleted(object sender, AsyncCompletedEventArgs e) {
			var completeHandler = SendCompleted;
			if (completeHandler != null) {
				completeHandler(sender, e);
			}
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="key">The key to send.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public virtual Task SendAsync(ConsoleKeyInfo key, AsyncCompletedEventHandler callback, object userState = null) {
			return AsyncHelpers.StartTask(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.SendConsoleKeyInfo, new object[] {
				key
			});
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="key">The key to send.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task SendAsync(ConsoleKeyInfo key, object userState = null) {
			return SendAsync(key, new AsyncCompletedEventHandler(this.OnSendCompleted), userState);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="key">The key to send.</param>
		/// <param name="modifiers">The modifier keys.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public virtual Task SendAsync(FunctionKey key, ConsoleModifiers modifiers, AsyncCompletedEventHandler callback, object userState = null) {
			// The FunctionKey value is used directly as the ConsoleKey. The character is '\0', and
			// each modifier flag is tested on its own.
			return SendAsync(new ConsoleKeyInfo('\0', (ConsoleKey)key, (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift, (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt, (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control), callback, userState);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="key">The key to send.</param>
		/// <param name="modifiers">The modifier keys.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task SendAsync(FunctionKey key, ConsoleModifiers modifiers, object userState = null) {
			return SendAsync(key, modifiers, new AsyncCompletedEventHandler(this.OnSendCompleted), userState);
		}

		/// <summary>
		/// Sends the specified text to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="text">The text to send.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="text"/> is null (Nothing in VBNet).</exception>
		public virtual Task SendAsync(string text, ExtendedAsyncCompletedEventHandler<object> callback, object userState = null) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			return AsyncHelpers.StartTask<object>(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.Send, new object[] {
				text
			});
		}

		/// <summary>
		/// Sends the specified text to the server.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="text">The text to send.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="text"/> is null (Nothing in VBNet).</exception>
		public Task SendAsync(string text, object userState = null) {
			return SendAsync(text, new ExtendedAsyncCompletedEventHandler<object>(this.OnSendCompleted), userState);
		}
		#endregion

		#region SendData

		/// <summary>
		/// Occurs after a SendDataAsync call was completed.
		/// </summary>
		[Category("Asynchronous Events")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs after a SendDataAsync call has been completed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendDataCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.SendDataCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendDataCompleted(object sender, AsyncCompletedEventArgs e) {
			var eventHandler = SendDataCompleted;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		/// <summary>
		/// Sends data to the remote host.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="data">The buffer that contains the data to send.</param>
		/// <param name="offset">The zero-based position in <paramref name="data"/> at which to begin sending data.</param>
		/// <param name="count">The number of bytes to send.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		/// <exception cref="System.ArgumentException">The sum of <paramref name="offset"/> and <paramref name="count"/> is larger than the buffer length.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="data"/> is null (Nothing in VBNet).</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">The <paramref name="offset"/> is less than 0 -or- <paramref name="count"/> is less than 0.</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public virtual Task SendDataAsync(byte[] data, int offset, int count, AsyncCompletedEventHandler callback, object userState = null) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			if (offset < 0) {
				throw new ArgumentOutOfRangeException("offset");
			}
			if (count < 0) {
				throw new ArgumentOutOfRangeException("count");
			}
			if (offset + count > data.Length) {
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			EnsureNotDisposed();

			return AsyncHelpers.StartTask(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.SendData, new object[] {
				data, offset, count
			});
		}

		/// <summary>
		/// Sends data to the remote host.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="data">The buffer that contains the data to send.</param>
		/// <param name="offset">The zero-based position in <paramref name="data"/> at which to begin sending data.</param>
		/// <param name="count">The number of bytes to send.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task SendDataAsync(byte[] data, int offset, int count, object userState = null) {
			return SendDataAsync(data, offset, count, new AsyncCompletedEventHandler(this.OnSendDataCompleted), userState);
		}
		#endregion

		#region SendBreak

		/// <summary>
		/// Occurs after a SendBreakAsync call was completed.
		/// </summary>
		[Category("Asynchronous Events")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Description("Occurs after a SendBreakAsync call has been completed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendBreakCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.SendBreakCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendBreakCompleted(object sender, AsyncCompletedEventArgs e) {
			var eventHandler = SendBreakCompleted;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		/// <summary>
		/// Sends a break to the remote host.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="breakLength">The length of the break in milliseconds.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public virtual Task SendBreakAsync(int breakLength, AsyncCompletedEventHandler callback, object userState = null) {
			return AsyncHelpers.StartTask(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.SendBreak, new object[] {
				breakLength
			});
		}

		/// <summary>
		/// Sends a break to the remote host.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task" /> object that represents the asynchronous method.</returns>
		/// <param name="breakLength">The length of the break in milliseconds.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task SendBreakAsync(int breakLength, object userState = null) {
			return SendBreakAsync(breakLength, new AsyncCompletedEventHandler(this.OnSendBreakCompleted), userState);
		}
		#endregion

		#region Execute

		/// <summary>
		/// Occurs after a ExecuteAsync call was completed.
		/// </summary>
		[Category("Asynchronous Events")]
		[Description("Occurs after a ExecuteAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> ExecuteCompleted;

		/// <summary>
		/// Raises the <see cref="TerminalControl.ExecuteCompleted"/> event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnExecuteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
			var completeHandler = ExecuteCompleted;
			if (completeHandler != null) {
				completeHandler(sender, e);
			}
		}

		/// <summary>
		/// Sends a command to the remote host, and waits for one of the events.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task{String}" /> object that represents the asynchronous method. The result will contain the received output.</returns>
		/// <param name="command">Command to execute.</param>
		/// <param name="events">Sequences to watch in the terminal response to the command.</param>
		/// <param name="callback">Completed delegate to callback.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public virtual Task<string> ExecuteAsync(string command, ScriptEvent[] events, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null) {
			return AsyncHelpers.StartTask<string>(this, callback, userState, new AsyncOperationHandler(SendAsyncOperation), (int)AsyncOperationId.Execute, new object[] {
				command, events
			});
		}

		/// <summary>
		/// Sends a command to the remote host, and waits for one of the events.
		/// </summary>
		/// <returns><see cref="System.Threading.Tasks.Task{String}" /> object that represents the asynchronous method. The result will contain the received output.</returns>
		/// <param name="command">Command to execute.</param>
		/// <param name="events">Sequences to watch in the terminal response to the command.</param>
		/// <param name="userState">User-provided object that distinguishes this asynchronous task from other tasks.</param>
		public Task<string> ExecuteAsync(string command, ScriptEvent[] events, object userState = null) {
			return ExecuteAsync(command, events, new ExtendedAsyncCompletedEventHandler<string>(this.OnExecuteCompleted), userState);
		}
		#endregion

		#endregion

		#region Clipboard

		/// <summary>
		/// Occurs when a text is to be pasted from clipboard to screen.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when a text is to be pasted from clipboard to screen.")]
		public event EventHandler<ClipboardOperationEventArgs> Pasting;

		private void OnPasting(ClipboardOperationEventArgs e) {
			EventHandler<ClipboardOperationEventArgs> pasting = Pasting;
			if (pasting != null) {
				pasting(this, e);
			}
		}

		/// <summary>
		/// Occurs when a text is to be copied from screen to clipboard.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when a text is to be copied from screen to clipboard.")]
		public event EventHandler<ClipboardOperationEventArgs> Copying;

		private void OnCopying(ClipboardOperationEventArgs e) {
			EventHandler<ClipboardOperationEventArgs> copying = Copying;
			if (copying != null) {
				copying(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Occurs when the screen resize is requested by the server.
		/// </summary>
		[Description("Occurs when the screen resize is requested by the server.")]
		[Category("Terminal Layout")]
		public event EventHandler<RemoteResizeEventArgs> RemoteResize;

		/// <summary>
		/// Raises the <see cref="TerminalControl.RemoteResize"/> event.
		/// </summary>
		/// <param name="e">A <see cref="RemoteResizeEventArgs"/> that contains the event data.</param>
		protected virtual void OnRemoteResize(RemoteResizeEventArgs e) {
			EventHandler<RemoteResizeEventArgs> remoteResize = RemoteResize;
			if (remoteResize != null) {
				remoteResize(this, e);
			}
		}

		/// <summary>
		/// Occurs when a screen is resized.
		/// </summary>
		[Description("Occurs when the screen is resized.")]
		public event EventHandler<ScreenResizeEventArgs> ScreenResize;

		/// <summary>
		/// Raises the <see cref="TerminalControl.ScreenResize"/> event.
		/// </summary>
		/// <param name="e">A <see cref="ScreenResizeEventArgs"/> that contains the event data.</param>
		protected virtual void OnScreenResize(ScreenResizeEventArgs e) {
			var screenResize = this.ScreenResize;
			if (screenResize != null) {
				screenResize(this, e);
			}
		}

		/// <summary>
		/// Occurs when a cursor color needs to be determined.
		/// </summary>
		[Description("Occurs when a cursor color needs to be determined.")]
		public event EventHandler<CursorColorEventArgs> CursorColor;

		/// <summary>
		/// Raises the <see cref="TerminalControl.CursorColor"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CursorColorEventArgs"/> that contains the event data.</param>
		protected virtual void OnCursorColor(CursorColorEventArgs e) {
			EventHandler<CursorColorEventArgs> cursorColor = CursorColor;
			if (cursorColor != null) {
				cursorColor(this, e);
			}
		}

		/// <summary>
		/// Occurs when a specific client action is requested by the server.
		/// </summary>
		[Description("Occurs when a specific client action is requested by the server.")]
		[Category("Behavior")]
		public event EventHandler<ServerInstructionReceivedEventArgs> ServerInstructionReceived;

		/// <summary>
		/// Raises the <see cref="TerminalControl.ServerInstructionReceived"/> event.
		/// </summary>
		/// <param name="e">A <see cref="ServerInstructionReceivedEventArgs"/> that contains the event data.</param>
		protected virtual void OnServerInstructionReceived(ServerInstructionReceivedEventArgs e) {
			EventHandler<ServerInstructionReceivedEventArgs> serverInstructionReceived = ServerInstructionReceived;
			if (serverInstructionReceived != null) {
				serverInstructionReceived(this, e);
			}
		}

		/// <summary>
		/// Occurs when the data are received from the server.
		/// </summary>
		[Category("Data")]
		[Description("Occurs when the data are received from the server.")]
		public event EventHandler<DataReceivedEventArgs> DataReceived {
			add { fScriptShellEngine.DataReceived += value; }
			remove { fScriptShellEngine.DataReceived -= value; }
		}

		/// <summary>
		/// Occurs when an exception occurred while processing data.
		/// </summary>
		[Category("Data")]
		[Description("Occurs when an exception occurred while processing data.")]
		public event EventHandler<TerminalErrorEventArgs> Error;

		/// <summary>
		/// Raises the <see cref="TerminalControl.Error"/> event.
		/// </summary>
		/// <param name="e">A <see cref="TerminalErrorEventArgs"/> that contains the event data.</param>
		protected virtual void OnError(TerminalErrorEventArgs e) {
			EventHandler<TerminalErrorEventArgs> error = Error;
			if (error != null) {
				error(this, e);
			}
		}

		/// <summary>
		/// Occurs when a selection is changed.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when a selection is changed.")]
		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

		/// <summary>
		/// Raises the <see cref="TerminalControl.SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SelectionChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnSelectionChanged(SelectionChangedEventArgs e) {
			var selectionChanged = this.SelectionChanged;
			AsyncHelpers.RaiseEvent<SelectionChangedEventArgs>(selectionChanged, this, e);
		}

		/// <summary>
		/// Occurs when the state of the Terminal Control object is changed.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the state of the Terminal Control object is changed.")]
		public event EventHandler<ShellSessionStateChangedEventArgs> StateChanged;

		/// <summary>
		/// Raises the <see cref="TerminalControl.StateChanged"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ShellSessionStateChangedEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnStateChanged(object sender, ShellSessionStateChangedEventArgs e) {
			// A repeated state raises no event, and fCurrentState changes before the handlers run.
			if (e.State != this.fCurrentState) {
				fCurrentState = e.State;
				EventHandler<ShellSessionStateChangedEventArgs> stateChanged = StateChanged;
				AsyncHelpers.RaiseEvent<ShellSessionStateChangedEventArgs>(stateChanged, this, e);
			}
		}

		/// <summary>
		/// Changes the state of the Terminal Control object.
		/// </summary>
		/// <param name="state">The new state.</param>
		internal void SetState(ShellSessionState state) {
			if (fCurrentState == state) {
				return;
			}
			ShellSessionState oldState = fCurrentState;
			OnStateChanged(this, new ShellSessionStateChangedEventArgs(oldState, state, this.AsyncOperationContext));
		}

		/// <summary>
		/// Attaches the connection to the terminal for communications.
		/// </summary>
		/// <param name="connection">Connection instance to attach.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="connection"/> is null (Nothing in VBNet).</exception>
		/// <exception cref="TerminalException">The terminal is already bound to a channel.</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public virtual void Attach(IShellConnection connection) {
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}

			EnsureNotDisposed();

			if (fCommunications.IsOpen) {
				throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is already bound to a channel.");
			}

			AttachCore((IChannelFactory)connection, this.AsyncOperationContext);
		}

		/// <summary>
		/// Starts recording the session.
		/// </summary>
		/// <param name="recorder">Recorder to use.</param>
		public void StartRecording(TextWriter recorder) {
			this.fRecorder = recorder;
			fScriptShellEngine.SetRecorder(recorder);
		}

		/// <summary>
		/// Stops recording the session and closes the recorder.
		/// </summary>
		public void StopRecording() {
			StopRecording(true);
		}

		/// <summary>
		/// Stops recording the session.
		/// </summary>
		/// <param name="close">Indicates whether to also close the underlying <see cref="System.IO.TextWriter"/>.</param>
		public void StopRecording(bool close) {
			// StopRecording(false) keeps the writer open so the caller can keep using it.
			fScriptShellEngine.SetRecorder(null);
			if (close && this.fRecorder != null) {
				this.fRecorder.Close();
			}
			this.fRecorder = null;
		}

		/// <summary>
		/// Sets the terminal size in cells.
		/// </summary>
		/// <param name="columns">The width of the terminal in cells (column).</param>
		/// <param name="rows">The height of the terminal in cells (rows).</param>
		/// <exception cref="System.ArgumentOutOfRangeException">One of the arguments provided to a method was not valid.</exception>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public void SetSize(int columns, int rows) {
			if (columns <= 0 || columns >= 1024) {
				throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
			}
			if (rows <= 0 || rows >= 1024) {
				throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
			}

			EnsureNotDisposed();

			// Store the new terminal size
			this.Size = GetSize(columns, rows);
			if (fAutoAdjustTerminalSize) {
				HandleMaintenanceTimer(this, EventArgs.Empty);
				return;
			}
			ResizeTerminal(columns, rows);
		}

		/// <summary>
		/// Calculates the width and height of Terminal control in pixel for the specified number of columns and rows.
		/// </summary>
		/// <param name="columns">The width of the terminal in columns (character cells).</param>
		/// <param name="rows">The height of the terminal in rows (character cells).</param>
		/// <returns>Terminal control size in pixel.</returns>
		/// <exception cref="System.ObjectDisposedException">The control has been disposed.</exception>
		public Size GetSize(int columns, int rows) {
			EnsureNotDisposed();
			int width = columns * fEmulatorCore.CellWidth;
			int height = rows * fEmulatorCore.CellHeight;
			if (fScrollBarEnabled) {
				width += fVerticalScrollBar.Width;
			}
			return new Size(width, height);
		}

		/// <summary>
		/// Sets the terminal color palette.
		/// </summary>
		/// <param name="palettleColorIndex">A number between 0 and 255 that represents index of the color palette.</param>
		/// <param name="color">The destination color.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="palettleColorIndex"/> is out of range.</exception>
		public void SetPaletteColor(int palettleColorIndex, Color color) {
			fEmulatorCore.Palette.SetColor(palettleColorIndex, color);
		}

		/// <summary>
		/// Gets the terminal color palette.
		/// </summary>
		/// <param name="palettleColorIndex">A number between 0 and 255 that represents index of the color palette.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="palettleColorIndex"/> is out of range.</exception>
		/// <returns>RGB color of the palette at <paramref name="palettleColorIndex"/>.</returns>
		public Color GetPaletteColor(int palettleColorIndex) {
			return fEmulatorCore.Palette.GetColor(palettleColorIndex);
		}

		/// <summary>
		/// Clears the screen and updates the scroll bar.
		/// </summary>
		public void Reset() {
			this.Screen.ClearAll();
			UpdateScrollBar();
		}

		#region ShellEngine

		/// <summary>
		/// Detects the prompt.
		/// </summary>
		public void DetectPrompt() {
			fScriptShellEngine.DetectPrompt();
		}

		/// <summary>
		/// Sends dummy instructions to the remote machine.
		/// </summary>
		public void KeepAlive() {
			fScriptShellEngine.KeepAlive();
		}

		/// <summary>
		/// Sends the specified text to the server.
		/// </summary>
		/// <param name="text">The text to send.</param>
		public void Send(string text) {
			fScriptShellEngine.Send(text);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		public void Send(ConsoleKeyInfo key) {
			fScriptShellEngine.Send(key);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		public void Send(FunctionKey key) {
			fScriptShellEngine.Send(key);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		/// <param name="modifiers">The modifier keys.</param>
		public void Send(FunctionKey key, ConsoleModifiers modifiers) {
			fScriptShellEngine.Send(key, modifiers);
		}

		/// <summary>
		/// Sends the specified key to the server.
		/// </summary>
		/// <param name="key">The key to send.</param>
		/// <param name="modifiers">The modifier keys.</param>
		public void Send(ConsoleKey key, ConsoleModifiers modifiers) {
			fScriptShellEngine.Send(key, modifiers);
		}

		/// <summary>
		/// Sends a break to the remote host.
		/// </summary>
		/// <param name="breakLength">The length of the break in milliseconds.</param>
		public void SendBreak(int breakLength) {
			this.fScriptShellEngine.SendBreak(breakLength);
		}

		/// <summary>
		/// Sends data to the remote host.
		/// </summary>
		/// <param name="data">The buffer that contains the data to send.</param>
		/// <param name="offset">The zero-based position in <paramref name="data"/> at which to begin sending data.</param>
		/// <param name="count">The number of bytes to send.</param>
		public void SendData(byte[] data, int offset, int count) {
			fScriptShellEngine.SendData(data, offset, count);
		}

		/// <summary>
		/// Sends a command to the remote host. Appends the new line character to the command string.
		/// </summary>
		/// <param name="command">Command to send.</param>
		public void SendCommand(string command) {
			fScriptShellEngine.SendCommand(command);
		}

		/// <summary>
		/// Receives a character.
		/// </summary>
		/// <returns>The character that has been read.</returns>
		public char ReadChar() {
			return fScriptShellEngine.ReadChar();
		}

		/// <summary>
		/// Receives a line which is terminated by CR or LF.
		/// </summary>
		/// <returns>Received line.</returns>
		public string ReadLine() {
			return fScriptShellEngine.ReadLine();
		}

		/// <summary>
		/// Receives a sequence that is terminated by <see cref="ScriptEvent"/>.
		/// </summary>
		/// <param name="scriptEvent">The event to wait upon.</param>
		/// <returns>Received sequence.</returns>
		public string ReadUntil(ScriptEvent scriptEvent) {
			return fScriptShellEngine.ReadUntil(scriptEvent);
		}

		/// <summary>
		/// Receives a sequence that is terminated by one of some script events.
		/// </summary>
		/// <param name="events">Events to wait for.</param>
		/// <returns>Received sequence.</returns>
		public string ReadUntil(params ScriptEvent[] events) {
			return fScriptShellEngine.ReadUntil(events);
		}

		/// <summary>
		/// Receives a response that is terminated by the command prompt.
		/// </summary>
		/// <returns>Received sequence.</returns>
		public string ReadUntilPrompt() {
			return fScriptShellEngine.ReadUntilPrompt();
		}

		/// <summary>
		/// Receives one of script events, and returns the match information.
		/// </summary>
		/// <param name="evt">The script event to wait for.</param>
		/// <returns>A <see cref="ScriptMatch"/> object, which contain information about script event that is matched.</returns>
		public ScriptMatch WaitFor(ScriptEvent evt) {
			return fScriptShellEngine.WaitFor(evt);
		}

		/// <summary>
		/// Receives one of script events, and returns the match information.
		/// </summary>
		/// <param name="events">The script events to wait for.</param>
		/// <returns>A <see cref="ScriptMatch"/> object, which contain information about script event that is matched.</returns>
		public ScriptMatch WaitFor(params ScriptEvent[] events) {
			return fScriptShellEngine.WaitFor(events);
		}

		/// <summary>
		/// Receives data from the remote machine.
		/// </summary>
		/// <returns>A <see cref="ShellProcessingResult"/> object, which contains received data.</returns>
		public ShellProcessingResult WaitForData() {
			return fScriptShellEngine.WaitForData(ShellTimeout);
		}

		/// <summary>
		/// Receives data from the remote machine.
		/// </summary>
		/// <param name="timeout">The number of milliseconds to wait for a response.</param>
		/// <returns>A <see cref="ShellProcessingResult"/> object, which contains received data.</returns>
		public ShellProcessingResult WaitForData(int timeout) {
			return fScriptShellEngine.WaitForData(timeout);
		}

		/// <summary>
		/// Checks for a received event without receiving any data from the remote machine.
		/// </summary>
		/// <param name="scriptEvent">A script event to wait for.</param>
		/// <returns>Information about matched script event.</returns>
		public ScriptMatch CheckFor(ScriptEvent scriptEvent) {
			return fScriptShellEngine.CheckFor(scriptEvent);
		}

		/// <summary>
		/// Checks for received events without receiving any data from the remote machine.
		/// </summary>
		/// <param name="events">Script events to wait for.</param>
		/// <returns>Information about matched script event.</returns>
		public ScriptMatch CheckFor(params ScriptEvent[] events) {
			return fScriptShellEngine.CheckFor(events);
		}

		/// <summary>
		/// Gets or sets a prompt automatching feature.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoMatchPrompt {
			get { return fScriptShellEngine.AutoMatchPrompt; }
			set { fScriptShellEngine.AutoMatchPrompt = value; }
		}

		/// <summary>
		/// Returns the final exit code of the shell.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int? FinalExitCode {
			get { return fScriptShellEngine.FinalExitCode; }
		}

		/// <summary>
		/// Gets or sets the setting that specifies whether to hold received data in DataReceived.
		/// </summary>
		[DefaultValue(true)]
		[Description("Indicates whether to hold received data in DataReceived.")]
		public bool HoldReceivedData {
			get { return fScriptShellEngine.HoldReceivedData; }
			set { fScriptShellEngine.HoldReceivedData = value; }
		}

		/// <summary>
		/// Gets the latest match result.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScriptMatch LastResult {
			get { return fScriptShellEngine.LastResult; }
		}

		/// <summary>
		/// Gets or sets the sequence that is used to detect the command prompt.
		/// </summary>
		[DefaultValue((string)null)]
		[Description("Specifies the sequence that is used to detect command prompt.")]
		public string Prompt {
			get { return fScriptShellEngine.Prompt; }
			set { fScriptShellEngine.Prompt = value; }
		}

		/// <summary>
		/// Gets the data received by the read and wait methods.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReceivedData {
			get { return fScriptShellEngine.ReceivedData; }
		}

		/// <summary>
		/// Gets or sets the timeout for receiving data in milliseconds.
		/// </summary>
		[DefaultValue(60000)]
		[Description("Specifies the timeout, in milliseconds, for receiving data.")]
		public int ShellTimeout {
			get { return fScriptShellEngine.ShellTimeout; }
			set { fScriptShellEngine.ShellTimeout = value; }
		}

		/// <summary>
		/// Indicates whether the read methods to remove the prompt or end-of-line from the returned value.
		/// </summary>
		[Description("Indicates whether the read methods to remove the prompt or end-of-line from the returned value.")]
		[DefaultValue(true)]
		public bool TrimReadUntilResponse {
			get { return fScriptShellEngine.TrimReadUntilResponse; }
			set { fScriptShellEngine.TrimReadUntilResponse = value; }
		}

		/// <summary>
		/// Gets the shell engine object.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		object ITerminal.ShellObject {
			get { return fScriptShellEngine; }
		}

		/// <summary>
		/// Sends a command to the remote host, and waits for one of the events.
		/// </summary>
		/// <param name="command">Command to execute.</param>
		/// <param name="events">Events to watch in the terminal response to the command.</param>
		/// <returns>Received text.</returns>
		public string Execute(string command, params ScriptEvent[] events) {
			SendCommand(command);
			// The match result is not returned. The returned text is ReceivedData as WaitFor left
			// it.
			WaitFor(events);
			return ReceivedData;
		}
		#endregion

		/// <summary>
		/// Gets whether the control is connected.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool IsConnected {
			// Every state except Disconnected counts as connected.
			get { return fCurrentState != ShellSessionState.Disconnected; }
		}

		/// <summary>
		/// Returns true if the control has a communications manager; otherwise, false is returned.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsBound {
			// fCommunications is set in the constructor and never cleared, so this is true for
			// every instance.
			get { return fCommunications != null; }
		}

		/// <summary>
		/// The name of the terminal sent to the remote machine.
		/// </summary>
		[DefaultValue("xterm")]
		[Description("Gets or sets the terminal name.")]
		[Category("Behavior")]
		public string TerminalName {
			get {
				return fOptions.TerminalName;
			}
			set {
				fOptions.TerminalName = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal type.
		/// </summary>
		[DefaultValue(TerminalType.Ansi)]
		[Category("Behavior")]
		[Description("Gets or sets the terminal type.")]
		public TerminalType TerminalType {
			get {
				return fOptions.TerminalType;
			}
			set {
				fOptions.TerminalType = value;
			}
		}

		/// <summary>
		/// Gets or sets the encoding used to process the incoming/outgoing terminal data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Encoding Encoding {
			get {
				return fOptions.Encoding;
			}
			set {
				fOptions.Encoding = value;
			}
		}

		/// <summary>
		/// True indicates to escape CR from CR to CR NUL during send. False will not.
		/// </summary>
		[DefaultValue(false)]
		[Description("Specifies whether to escape CR character to CR NUL during send in Telnet. True to send CR as CR NUL; false to send CR alone.")]
		public bool TelnetEscapesCarriageReturn {
			get {
				return fOptions.EscapeCarriageReturn;
			}
			set {
				fOptions.EscapeCarriageReturn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text wraps when the cursor is at the last terminal column.
		/// </summary>
		[Description("Defines the behavior of a character received when the cursor is at the last column. Auto-wrap or not.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool AutoWrap {
			get { return fOptions.WrapMode != AutoWrapMode.Off; }
			set {
				// Turning wrap on sets delayed pending wrap, and turning it off disables both
				// modes.
				fOptions.WrapMode = value ? AutoWrapMode.On : AutoWrapMode.Off;
				fOptions.PendingWrapMode = value ? AutoWrapMode.Delayed : AutoWrapMode.Off;
			}
		}

		/// <summary>
		/// Gets or sets break sequence to send to the server when SendBreak() method is called.
		/// </summary>
		[DefaultValue(BreakSequence.Default)]
		[Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
		[Category("Behavior")]
		public BreakSequence BreakSequence {
			get {
				return fOptions.BreakSequence;
			}
			set {
				fOptions.BreakSequence = value;
			}
		}

		/// <summary>
		/// Gets or sets local echo (half or full duplex).
		/// </summary>
		[Category("Behavior")]
		[Description("Indicates whether the local echo is enabled or disabled.")]
		[DefaultValue(false)]
		public bool LocalEcho {
			get { return fOptions.LocalEcho; }
			set { fOptions.LocalEcho = value; }
		}

		/// <summary>
		/// Gets the end of line type (CR or CRLF) of all sent messages.
		/// </summary>
		[DefaultValue(TerminalNewLineType.CR)]
		[Category("Behavior")]
		[Description("Specifies the new line type for outgoing data.")]
		public TerminalNewLineType NewLineType {
			get { return fOptions.NewLineType; }
			set { fOptions.NewLineType = value; }
		}

		/// <summary>
		/// Gets or sets the sequence sent to the server when backspace key is pressed.
		/// </summary>
		[DefaultValue(TerminalBackspaceKey.Backspace)]
		[Description("Specifies the backspace key sequence for outgoing data.")]
		[Category("Keyboard")]
		public TerminalBackspaceKey BackspaceKey {
			get {
				return fOptions.BackspaceKey;
			}
			set {
				fOptions.BackspaceKey = value;
			}
		}

		/// <summary>
		/// Specifies the variant of cursor key sequences (normal-ANSI or application mode).
		/// </summary>
		[DefaultValue(TerminalCursorKeys.Normal)]
		[Category("Keyboard")]
		[Description("Specifies the cursor key mode.")]
		public TerminalCursorKeys CursorKeys {
			get { return fOptions.CursorKeys; }
			set { fOptions.CursorKeys = value; }
		}

		/// <summary>
		/// True to ignore cursor key mode change requests from the server; false to allow.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.")]
		public bool IgnoreCursorKeyModeChange {
			get { return fOptions.IgnoreCursorKeyModeChange; }
			set { fOptions.IgnoreCursorKeyModeChange = value; }
		}

		/// <summary>
		/// Specifies the behavior of the Home and End keys.
		/// </summary>
		[DefaultValue(TerminalHomeAndEndKeys.Standard)]
		[Category("Keyboard")]
		[Description("Specifies the behavior of Home and End keys.")]
		public TerminalHomeAndEndKeys HomeAndEndKeys {
			get { return fOptions.HomeAndEndKeys; }
			set { fOptions.HomeAndEndKeys = value; }
		}

		/// <summary>
		/// Gets or sets the cursor style (Underline, Block, or Invisible).
		/// </summary>
		[Category("Terminal Screen")]
		[DefaultValue(TerminalCursorStyles.Underline)]
		[Description("Specifies the cursor style. Underlined, Block, or Invisible.")]
		public TerminalCursorStyles CursorStyles {
			get {
				return fOptions.CursorStyle;
			}
			set {
				fOptions.CursorStyle = value;
			}
		}

		/// <summary>
		/// Specifies the keys mode.
		/// </summary>
		[DefaultValue(TerminalKeysMode.CommonExtended)]
		[Category("Keyboard")]
		[Description("Specifies the keys mode.")]
		public TerminalKeysMode KeysMode {
			get {
				return fOptions.KeysMode;
			}
			set {
				fOptions.KeysMode = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a CR character is implied in any received LF.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
		public bool ImplicitCarriageReturnInLinefeed {
			get { return fOptions.ImplicitCarriageReturnInLinefeed; }
			set { fOptions.ImplicitCarriageReturnInLinefeed = value; }
		}

		/// <summary>
		/// True to treat destructive backspace as non-destructive, false to allow destructive backspace.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
		public bool DestructiveBackspace {
			get { return fOptions.DestructiveBackspace; }
			set { fOptions.DestructiveBackspace = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to ignore incoming substitute characters.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
		public bool IgnoreSubstituteCharacter {
			get { return fOptions.IgnoreSubstituteCharacter; }
			set { fOptions.IgnoreSubstituteCharacter = value; }
		}

		/// <summary>
		/// True to persist last set color; false to reset color.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
		[DefaultValue(false)]
		public bool PersistColorsOnSelectGraphicRendition {
			get { return fOptions.PersistSgrPenColors; }
			set { fOptions.PersistSgrPenColors = value; }
		}

		/// <summary>
		/// Gets or sets the color scheme.
		/// </summary>
		[Description("Color scheme.")]
		[Category("Terminal Screen")]
		[DefaultValue(TerminalColorScheme.Color)]
		public TerminalColorScheme ColorScheme {
			get {
				return fOptions.ColorScheme;
			}
			set {
				fOptions.ColorScheme = value;
			}
		}

		/// <summary>
		/// Gets or sets how blinking text (a text with SGR 5 or SGR 6) should be handled.
		/// </summary>
		[Description("Gets or sets the blinking text appereance.")]
		[Category("Appearance")]
		[DefaultValue(BlinkingText.LightBackColor)]
		public BlinkingText BlinkingText {
			get {
				return fOptions.BlinkingText;
			}
			set {
				fOptions.BlinkingText = value;
			}
		}

		/// <summary>
		/// Gets or sets the standard background color table index.
		/// </summary>
		[Description("Specifies the standard background color.")]
		[DefaultValue(0)]
		[Category("Terminal Screen")]
		public int BackColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.Background);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.Background, value);
				// Setting any single scheme color switches the scheme to Custom, so the chosen
				// index stays in effect.
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the standard foreground color table index.
		/// </summary>
		[Category("Terminal Screen")]
		[Description("Specifies the standard foreground color.")]
		[DefaultValue(7)]
		public int ForeColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.Foreground);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.Foreground, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the bold text color table index.
		/// </summary>
		[DefaultValue(14)]
		[Category("Terminal Screen")]
		[Description("Specifies the bold text color.")]
		public int BoldTextColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.Bold);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.Bold, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the faint text color table index.
		/// </summary>
		[Description("Specifies the faint text color.")]
		[DefaultValue(8)]
		[Category("Terminal Screen")]
		public int GrayedTextColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.Faint);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.Faint, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the italic text color table index.
		/// </summary>
		[DefaultValue(11)]
		[Category("Terminal Screen")]
		[Description("Specifies the italic text color.")]
		public int ItalicTextColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.Italic);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.Italic, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the single underline text color table index.
		/// </summary>
		[Category("Terminal Screen")]
		[DefaultValue(9)]
		[Description("Specifies the single underline text color.")]
		public int SingleUnderlinedTextColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.SingleUnderline);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.SingleUnderline, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets the double underline text color table index.
		/// </summary>
		[Description("Specifies the double underline text color.")]
		[DefaultValue(9)]
		[Category("Terminal Screen")]
		public int DoubleUnderlinedTextColorIndex {
			get {
				return fOptions.GetSchemeColor(SchemeColorName.DoubleUnderline);
			}
			set {
				fOptions.SetSchemeColor(SchemeColorName.DoubleUnderline, value);
				fOptions.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>
		/// Gets or sets normal cursor color (as defined in palette) index.
		/// </summary>
		[DefaultValue(10)]
		[Description("Specifies the normal cursor color index.")]
		[Browsable(true)]
		[Category("Behavior")]
		public int NormalCursorColorIndex {
			get { return fEmulatorCore.NormalCursorColor; }
			set { fEmulatorCore.NormalCursorColor = value; }
		}

		/// <summary>
		/// LocalSelection is returned only while the host tracks the mouse and Shift is held. None
		/// covers both no tracking and a blocked mouse (paste or drag).
		/// </summary>
		private enum MouseMode {
			None = 0,
			Tracking = 1,
			LocalSelection = 2,
		}

		/// <summary>
		/// These values are passed as ints through AsyncHelpers.StartTask and cast back in
		/// SendAsyncOperation, so the numbers must stay matched to the switch there.
		/// </summary>
		private enum AsyncOperationId {
			DetectPrompt = 0,
			KeepAlive = 1,
			Send = 2,
			SendConsoleKeyInfo = 3,
			SendConsoleKey = 4,
			SendFunctionKey = 5,
			SendBreak = 6,
			SendCommand = 7,
			SendData = 8,
			ReadChar = 9,
			ReadLine = 10,
			ReadUntilScriptEvent = 11,
			ReadUntilScriptEvents = 12,
			ReadUntilPrompt = 13,
			WaitFor = 14,
			WaitForData = 15,
			Attach = 16,
			Execute = 17,
		}
	}
}
