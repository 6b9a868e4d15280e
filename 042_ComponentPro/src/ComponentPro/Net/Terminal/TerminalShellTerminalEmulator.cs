/*
 * Sits between a TerminalScreen and its renderer: the constructor installs this object as the
 * screen's renderer and keeps the previous renderer as callback. Printable characters collect in
 * linePrompt and reach the screen in batches. Every cursor, erase, copy, mode or attribute
 * operation flushes that batch first, so screen updates keep their arrival order. promptLength
 * estimates the cursor column, and missedCR holds back a carriage return until the next character
 * or a position query. Parser-finished signals from the screen are latched and passed to the
 * previous renderer only through NotifyParserFinished or FlushOutput.
 */
using System;
using System.Text;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
	class TerminalShellTerminalEmulator : ITerminalEmulator, ITerminalRenderer
	{
		/// <summary>
		/// Characters accepted by WriteCharacter but not yet written to the screen.
		/// </summary>
		private StringBuilder linePrompt;
		/// <summary>
		/// True when the batch ends in a held carriage return; the next character or any position
		/// query flushes it.
		/// </summary>
		private bool missedCR;
		private readonly TerminalScreen shell;
		/// <summary>
		/// The screen's own lock, so this class and the screen serialize on one monitor. Monitor is
		/// reentrant, so FlushLinePrompt can lock again inside callers that already hold it.
		/// </summary>
		private readonly object lockObj;
		/// <summary>
		/// Set by ITerminalRenderer.ParserFinished and cleared by NotifyParserFinished, both under
		/// unlockerTag.
		/// </summary>
		private bool unlockedFlag;
		private object unlockerTag;
		/// <summary>
		/// The screen's ConsolePosition after the last flush, plus the printable characters counted
		/// since then.
		/// </summary>
		private int promptLength;
		private readonly ITerminalRenderer callback;

		public TerminalShellTerminalEmulator(TerminalScreen shell)
		{
			this.shell = shell;
			this.lockObj = shell.lockObj;
			// The previous renderer must be read before it is replaced; otherwise the forwarding
			// calls would target this instance.
			this.callback = shell.renderer;
			this.shell.renderer = this;
			this.linePrompt = new StringBuilder();
			this.promptLength = shell.ConsolePosition;
			this.missedCR = false;
			this.shell.DescriptionChanged += new EventHandler(this.Shell_DescriptionChanged);
			this.shell.TitleChanged += new EventHandler(this.Shell_TitleChanged);
			this.unlockerTag = new object();
		}

		protected virtual void OnBracketPaste()
		{
		}

		protected virtual void OnTerminalRenew()
		{
		}

		protected virtual void OnAliveCheck()
		{
		}

		public void MoveCursor(TerminalCursorMovement movement)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.MoveCursor(movement);
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		public void EraseRectangle(int top, int left, int bottom, int right)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.EraseRectangle(top, left, bottom, right);
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		protected virtual void OnNewLine()
		{
		}

		/// <summary>
		/// Keep-alive acknowledgements go straight to the previous renderer, since this object's
		/// own AliveCheck does nothing.
		/// </summary>
		public void AckKeepAlive()
		{
			this.callback.AliveCheck();
		}

		public void EraseInLine(TerminalEraseMode mode)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.EraseInLine(mode);
				this.OnBracketPaste();
			}
		}

		/// <summary>
		/// Writes any batched text before forwarding a latched parser-finished signal, so the
		/// renderer sees the final text.
		/// </summary>
		public void FlushOutput()
		{
			this.FlushLinePrompt();
			this.NotifyParserFinished();
		}

		/// <summary>
		/// The unlocked check is a fast path. The flag is rechecked and cleared under unlockerTag,
		/// so with concurrent callers only one forwards ParserFinished for each latched signal.
		/// </summary>
		public void NotifyParserFinished()
		{
			if (!this.unlockedFlag)
			{
				return;
			}
			bool pending;
			lock (this.unlockerTag)
			{
				pending = this.unlockedFlag;
				this.unlockedFlag = false;
			}
			if (pending)
			{
				this.callback.ParserFinished();
			}
		}

		private void FlushLinePrompt()
		{
			lock (this.lockObj)
			{
				if (this.linePrompt.Length > 0)
				{
					this.shell.WriteText(this.linePrompt.ToString());
					this.linePrompt.Length = 0;
					// Resyncs the column from the screen, which can differ from the count after
					// control characters or wrapping.
					this.promptLength = this.shell.ConsolePosition;
				}
				this.missedCR = false;
			}
		}

		/// <summary>
		/// The characters that end a batch: bell, backspace, tab, line feed, carriage return and
		/// DEL.
		/// </summary>
		private static bool IsControlChar(char c)
		{
			switch (c)
			{
				case '\a':
				case '\b':
				case '\t':
				case '\n':
				case '\r':
				case '\x7f':
					return true;
				default:
					return false;
			}
		}

		public void SaveCursor()
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.shell.SaveCursor();
			}
		}

		public void RestoreCursor()
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.RestoreCursor();
				// Restoring can move the cursor anywhere, so the column is reread instead of kept.
				this.promptLength = this.shell.ConsolePosition;
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		public void CopyRectangle(int sourceTop, int sourceLeft, int sourceBottom, int sourceRight, int top, int left)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.CopyRectangle(sourceTop, sourceLeft, sourceBottom, sourceRight, top, left);
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		void ITerminalEmulator.ExecuteInstruction(ServerInstructionReceivedEventArgs arg)
		{
			this.callback.ExecuteInstruction(arg);
		}

		void ITerminalEmulator.SetTerminalSize(int width, int height)
		{
			this.shell.SetTerminalSize(width, height);
		}

		void ITerminalRenderer.AdjustTerminalSize(ref int width, ref int height)
		{
			this.callback.AdjustTerminalSize(ref width, ref height);
		}

		void ITerminalRenderer.AliveCheck()
		{
		}

		void ITerminalRenderer.CursorKeyModeChanged()
		{
		}

		void ITerminalRenderer.ExecuteInstruction(ServerInstructionReceivedEventArgs arg)
		{
		}

		/// <summary>
		/// Only latches the signal; the previous renderer hears of it later, through
		/// NotifyParserFinished.
		/// </summary>
		void ITerminalRenderer.ParserFinished()
		{
			lock (this.unlockerTag)
			{
				this.unlockedFlag = true;
			}
		}

		private void Shell_TitleChanged(object sender, EventArgs e)
		{
			// Only the column estimate is resynced here; buffered characters stay in linePrompt.
			this.promptLength = this.shell.ConsolePosition;
			this.OnCursorMoved();
			this.OnBracketPaste();
			this.OnTerminalRenew();
		}

		private void Shell_DescriptionChanged(object sender, EventArgs e)
		{
			this.FlushLinePrompt();
			this.OnAliveCheck();
		}

		public void ResetConsole()
		{
			this.shell.ResetConsole();
		}

		public void SetCursorPosition(int line, int column)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.SetCursorPosition(line, column);
				this.promptLength = this.shell.ConsolePosition;
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		public void KeepAlive()
		{
			this.shell.KeepAlive();
		}

		public void SetConsoleMode(TerminalConsoleMode mode, bool enabled)
		{
			lock (this.lockObj)
			{
				this.FlushLinePrompt();
				this.OnAliveCheck();
				this.shell.SetConsoleMode(mode, enabled);
				this.promptLength = this.shell.ConsolePosition;
				this.OnCursorMoved();
				this.OnBracketPaste();
			}
		}

		protected virtual void OnCharacterWritten(char c)
		{
		}

		protected virtual void OnCursorMoved()
		{
		}

		/// <summary>
		/// Example with width 80 and promptLength 78: 'a' makes it 79 and stays buffered, 'b' makes
		/// it 80 and flushes. A '\r' is appended but held; if 'x' follows, "\rx" is written in one
		/// flush, and the column is then taken from the screen instead of counted. Any other
		/// control character flushes at once.
		/// </summary>
		public virtual void WriteCharacter(char c)
		{
			lock (this.lockObj)
			{
				this.OnAliveCheck();
				this.linePrompt.Append(c);
				if (IsControlChar(c))
				{
					if (c == '\r')
					{
						this.missedCR = true;
					}
					else
					{
						this.FlushLinePrompt();
						this.OnCursorMoved();
					}
				}
				else if (this.missedCR)
				{
					this.FlushLinePrompt();
					this.OnCursorMoved();
				}
				else
				{
					this.OnCharacterWritten(c);
					this.promptLength++;
					if (this.promptLength >= this.shell.TerminalWidth)
					{
						this.FlushLinePrompt();
						this.OnCursorMoved();
					}
				}
				this.OnBracketPaste();
				switch (c)
				{
					case '\n':
						this.OnNewLine();
						this.OnCursorMoved();
						break;

					case '\b':
					case '\x7f':
						this.OnCursorMoved();
						break;
				}
			}
		}

		public int CursorColumn
		{
			get
			{
				lock (this.lockObj)
				{
					if (this.missedCR)
					{
						this.FlushLinePrompt();
						this.OnCursorMoved();
					}
					// Clamped to the last column: with width 80, a promptLength of 80 reads as 79.
					return this.promptLength >= this.shell.TerminalWidth ? this.shell.TerminalWidth - 1 : this.promptLength;
				}
			}
		}

		public int CursorLines
		{
			get
			{
				lock (this.lockObj)
				{
					if (this.missedCR)
					{
						this.FlushLinePrompt();
						this.OnCursorMoved();
					}
					return this.shell.CursorLines;
				}
			}
		}

		public bool IsWordWise
		{
			get
			{
				return this.shell.IsWordWise;
			}
			set
			{
				this.shell.IsWordWise = value;
			}
		}

		TerminalConsoleMode ITerminalEmulator.ConsoleMode
		{
			get
			{
				return this.shell.ConsoleMode;
			}
		}

		public int TerminalHeight
		{
			get
			{
				return this.shell.TerminalHeight;
			}
		}

		public TerminalCharacterSet CharacterSet
		{
			get
			{
				return this.shell.CharacterSet;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.CharacterSet = value;
				}
			}
		}

		int ITerminalEmulator.ForegroundColor
		{
			get
			{
				return this.shell.ForegroundColor;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.ForegroundColor = value;
				}
			}
		}

		TerminalTextAttributes ITerminalEmulator.TextAttributes
		{
			get
			{
				return this.shell.TextAttributes;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.TextAttributes = value;
				}
			}
		}

		int ITerminalEmulator.BackgroundColor
		{
			get
			{
				return this.shell.BackgroundColor;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.BackgroundColor = value;
				}
			}
		}

		bool ITerminalEmulator.ConsoleOutputEnabled
		{
			get
			{
				return this.shell.ConsoleOutputEnabled;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.ConsoleOutputEnabled = value;
				}
			}
		}

		TerminalCursorKeyMode ITerminalEmulator.CursorKeyMode
		{
			get
			{
				return this.shell.CursorKeyMode;
			}
			set
			{
				// The previous renderer is told only when the mode actually changes.
				if (this.shell.CursorKeyMode == value)
				{
					return;
				}
				this.shell.CursorKeyMode = value;
				this.callback.CursorKeyModeChanged();
			}
		}

		int ITerminalEmulator.ConsolePosition
		{
			get
			{
				lock (this.lockObj)
				{
					// A held carriage return is flushed first, so the reported position reflects
					// it.
					if (this.missedCR)
					{
						this.FlushLinePrompt();
						this.OnCursorMoved();
					}
					return this.promptLength;
				}
			}
		}

		int ITerminalEmulator.ConsoleTopMargin
		{
			get
			{
				return this.shell.ConsoleTopMargin;
			}
		}

		int ITerminalEmulator.ConsoleBottomMargin
		{
			get
			{
				return this.shell.ConsoleBottomMargin;
			}
		}

		ConsoleUnderline ITerminalEmulator.ConsoleUnderline
		{
			get
			{
				return this.shell.ConsoleUnderline;
			}
			set
			{
				lock (this.lockObj)
				{
					this.FlushLinePrompt();
					this.shell.ConsoleUnderline = value;
				}
			}
		}

		public int TerminalWidth
		{
			get
			{
				return this.shell.TerminalWidth;
			}
		}
	}
}
