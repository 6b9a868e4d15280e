/*
 * Strips terminal control sequences from incoming text, one character at a time, with a state
 * machine. Its current state, the collected control-sequence characters and the skip or wait
 * settings persist across calls. Consume sends each character to the ANSI or Wyse 60 path
 * according to the configured terminal type. It returns true when the character belongs to a
 * control sequence, so Filter keeps only characters for which it returns false. After a control
 * sequence completes, its parameters and final character stay buffered until the next Consume
 * call, so the cursor properties must be read in between.
 */
using System;
using System.Globalization;
using System.Text;

namespace ComponentPro.Net.Terminal
{
	internal partial class EscapeSequenceDecoder
	{
		#region Constants

		/// <summary>
		/// ISO/IEC 6429
		/// </summary>
		enum DecoderState
		{
			Normal = 0,
			/// <summary>
			/// Escape.
			/// </summary>
			Escape = 1,
			/// <summary>
			/// Control sequence.
			/// </summary>
			ControlSequence = 3,
			/// <summary>
			/// Operating system command.
			/// </summary>
			OperatingSystemCommand = 4,
			/// <summary>
			/// Device control string.
			/// </summary>
			DeviceControlString = 6,
			/// <summary>
			/// Character set.
			/// </summary>
			CharacterSet = 2,
			/// <summary>
			/// String terminator.
			/// </summary>
			StringTerminator = 7,
			/// <summary>
			/// Waits for a single terminating character.
			/// </summary>
			WaitForCharacter = 10,
			/// <summary>
			/// Waits for any of a set of terminating characters.
			/// </summary>
			WaitForAnyCharacter = 11,
			/// <summary>
			/// Skips a number of parameter characters.
			/// </summary>
			SkipCharacters = 12
		}

		// Control codes:
		const char Null = '\0';
		const char Enquire = '\x05'; // Enquire
		const char Bell = '\x07'; // Bell
		const char Backspace = '\x08'; // Backspace
		const char HorizontalTab = '\x09'; // Horizontal tab
		const char LineFeed = '\x0A'; // Line feed
		const char VerticalTab = '\x0B'; // Vertical tab
		const char FormFeed = '\x0C'; // Form feed
		const char CarriageReturn = '\x0D'; // Carriage return
		const char ShiftOut = '\x0E'; // Shift out
		const char ShiftIn = '\x0F'; // Shift in
		const char DeviceControl1 = '\x11';
		const char DeviceControl3 = '\x13';
		const char Cancel = '\x18'; // Cancel
		const char Substitute = '\x1A'; // Substitute
		const char Esc = '\x1B'; // Escape
		const char Delete = '\x7F'; // Delete!

		/// <summary>
		/// Each C1 control is paired with the character that follows ESC in its 7-bit form; for
		/// example, ESC [ stands for 0x9B.
		/// </summary>
		const char ControlSequence = '\x9B'; // Control sequence
		const char ControlSequenceEsc = '[';
		const char OperatingSystemCommand = '\x9D'; // Operating system command
		const char OperatingSystemCommandEsc = ']';
		const char SingleShift2 = '\x8E'; // Single shift 2
		const char SingleShift2Esc = 'N';
		const char SingleShift3 = '\x8F'; // Single shift 3
		const char SingleShift3Esc = 'O';
		const char Index = '\x84'; // Line feed
		const char IndexEsc = 'D';
		const char NextLine = '\x85'; // Next line
		const char NextLineEsc = 'E';
		const char HorizontalTabSet = '\x88'; // Horizontal tab set
		const char HorizontalTabSetEsc = 'H';
		const char ReverseLineFeed = '\x8D'; // Reverse line feed
		const char ReverseLineFeedEsc = 'M';
		const char DeviceControlString = '\x90'; // Device control string
		const char DeviceControlStringEsc = 'P';
		const char StringTerminator = '\x9C'; // String terminator
		const char StringTerminatorEsc = '\\';

		/// <summary>
		/// Terminators for the Wyse ESC z command: the wait ends at DEL or carriage return.
		/// </summary>
		static readonly char[] DeleteOrCarriageReturn = new char[] { '\x7F', '\r' };
		#endregion

		readonly TerminalCharset options;
		/// <summary>
		/// Characters received after a control sequence introducer, up to and including the final
		/// character. The introducer itself is never stored, so for ESC [ 3 A it holds "3A".
		/// </summary>
		readonly StringBuilder sequence = new StringBuilder();
		DecoderState state;
		/// <summary>
		/// Set by SGR parameter 11 or 12 and cleared by 10. While it is set, ANSI decoding in
		/// Normal state passes everything except ESC through as text.
		/// </summary>
		bool alternateFont;
		/// <summary>
		/// Marks that sequence holds a finished control sequence, so the next ConsumeAnsi call
		/// empties it before processing.
		/// </summary>
		bool sequenceComplete;
		/// <summary>
		/// The wait states end on terminator or on any of terminators. skipCount counts the
		/// characters still to be swallowed after a Wyse or Pick escape.
		/// </summary>
		char terminator;
		char[] terminators;
		int skipCount;
		readonly StringBuilder output = new StringBuilder();

		public EscapeSequenceDecoder(TerminalCharset options)
		{
			this.options = options;
		}

		public bool IsCursorUp
		{
			get { return sequence.Length > 0 && sequence[sequence.Length - 1] == 'A'; }
		}

		/// <summary>
		/// Returns -1 unless the buffered sequence ends with A; otherwise it returns the ParseCount
		/// result, e.g. 1 for "A" and 4 for "4A". The C and D counts below work the same way.
		/// </summary>
		public int CursorUpCount
		{
			get
			{
				if (sequence.Length == 0 || sequence[sequence.Length - 1] != 'A')
					return -1;
				return ParseCount();
			}
		}

		public bool IsCursorForward
		{
			get { return sequence.Length > 0 && sequence[sequence.Length - 1] == 'C'; }
		}

		public int CursorForwardCount
		{
			get
			{
				if (sequence.Length == 0 || sequence[sequence.Length - 1] != 'C')
					return -1;
				return ParseCount();
			}
		}

		public bool IsCursorBack
		{
			get { return sequence.Length > 0 && sequence[sequence.Length - 1] == 'D'; }
		}

		public int CursorBackCount
		{
			get
			{
				if (sequence.Length == 0 || sequence[sequence.Length - 1] != 'D')
					return -1;
				return ParseCount();
			}
		}

		/// <summary>
		/// Reads the numeric parameter before the final character and defaults to 1 when the
		/// parameter is missing, zero or not a plain number.
		/// </summary>
		int ParseCount()
		{
			if (sequence.Length == 1) return 1;

			int e, start = 0;
			var end = sequence.Length - 1;
			// Drops a non-digit just before the final character and a leading non-digit prefix
			// such as ?. For "?5A", start becomes 1 and end becomes 1, so "5" is parsed.
			if (sequence[end - 1] < '0' || sequence[end - 1] > '9') end--;
			if (sequence[0] < '0' || sequence[0] > '9') { start = 1; end--; }
			// Nothing numeric remains; for example, "?A" drops both characters, so the default
			// applies.
			if (end < 1) return 1;

			try
			{
				// end serves as the length here: for "12A", ToString(0, 2) yields "12". Several
				// parameters, such as "5;3A", fail to parse and give 1.
				e = int.Parse(sequence.ToString(start, end), CultureInfo.InvariantCulture);
				return e < 1 ? 1 : e;
			}
			catch (FormatException)
			{
				return 1;
			}
		}

		/// <summary>
		/// Returns to Normal state and empties the buffer; alternateFont, skipCount and the wait
		/// settings keep their values.
		/// </summary>
		public void Reset()
		{
			state = DecoderState.Normal;
			sequence.Length = 0;
		}

		public bool Consume(char c)
		{
			if (options.TerminalType == TerminalType.Wyse60) return ConsumeWyse(c);
			return ConsumeAnsi(c);
		}

		bool ConsumeAnsi(char c)
		{
			// Empties the buffer left by the previous completed sequence; until this call, the
			// cursor properties can still read it.
			if (sequenceComplete)
			{
				sequenceComplete = false;
				sequence.Length = 0;
			}

			// Swallows the characters counted by a Pick skip escape before any other handling,
			// including ESC.
			if (state == DecoderState.SkipCharacters && skipCount > 0)
			{
				skipCount--;
				if (skipCount == 0)
					state = DecoderState.Normal;
				return true;
			}
			// In alternate font, characters in Normal state pass to output unchanged, so NUL and
			// C1 codes such as 0x9B are not interpreted; only ESC still starts a sequence.
			if (alternateFont && state == DecoderState.Normal && c != Esc)
				return false;

			switch (c)
			{
				case Null:
					return true;
				// CAN and SUB abort any sequence in progress and are themselves consumed.
				case Cancel:
				case Substitute:
					state = DecoderState.Normal;
					return true;
				case Esc:
					// Inside an OSC or DCS string, ESC may begin the ESC \ string terminator, so
					// the StringTerminator state resolves it.
					if (state == DecoderState.DeviceControlString || state == DecoderState.OperatingSystemCommand)
						state = DecoderState.StringTerminator;
					else
						state = DecoderState.Escape;
					return true;
				default:
					switch (state)
					{
						// Listed single controls are swallowed and C1 introducers open their
						// sequences. Everything else, including ST and ordinary text or controls
						// like CR and LF, returns false and passes through.
						case DecoderState.Normal:
							switch (c)
							{
								case Enquire:
								case ShiftOut:
								case ShiftIn:
								case Index:
								case NextLine:
								case ReverseLineFeed:
								case SingleShift2:
								case SingleShift3:
									return true;
								case ControlSequence:
									state = DecoderState.ControlSequence;
									return true;
								case OperatingSystemCommand:
									state = DecoderState.OperatingSystemCommand;
									return true;
								case DeviceControlString:
									state = DecoderState.DeviceControlString;
									return true;
								case StringTerminator:
									return false;
							}
							return false;
						case DecoderState.Escape:
							return ConsumeEscape(c);
						// The one character after an ESC intermediate, e.g. B in ESC ( B, is
						// swallowed and the escape ends.
						case DecoderState.CharacterSet:
							state = DecoderState.Normal;
							return true;
						case DecoderState.ControlSequence:
							sequence.Append(c);
							// A character from @ to ~ is the final byte that ends the sequence;
							// parameter and intermediate characters keep accumulating until then.
							if (c >= '@' && c <= '~')
							{
								if(c=='m')
								{
									// For SGR, splits the parameters before m on semicolons. For
									// "0;11m" the parts are "0" and "11", so alternateFont becomes
									// true. A later 10 in the same list overrides an earlier 11.
									var i = sequence.ToString(0, sequence.Length - 1).Split(new char[] { ';' });
									for(int j=0;j<i.Length;j++)
									{
										if(i[j]=="10")
											alternateFont = false;
										if(i[j]=="11" || i[j]=="12")
											alternateFont = true;
									}
								}

								state = DecoderState.Normal;
								sequenceComplete = true;
							}
							return true;
						case DecoderState.OperatingSystemCommand:
						case DecoderState.DeviceControlString:
							// String content is swallowed until BEL or a C1 string terminator
							// arrives; ESC is handled earlier and leads to the StringTerminator
							// state.
							switch (c)
							{
								case Bell:
								case StringTerminator:
									state = DecoderState.Normal;
									return true;
							}
							return true;
						case DecoderState.StringTerminator:
							// ESC \ closes the string. Any other character treats the earlier ESC
							// as the start of a new escape sequence and abandons the string.
							if (c == '\\')
							{
								state = DecoderState.Normal;
								return true;
							}
							state = DecoderState.Escape;
							return ConsumeEscape(c);
						// Any other state, such as the Wyse wait states, raises a
						// TerminalException.
						default:
							throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 500));
					}
			}
		}

		bool ConsumeEscape(char c)
		{
			// Pick terminals treat ESC * and ESC = as commands followed by one or two characters
			// that are swallowed, and they skip the intermediate-byte rule below.
			if (options.TerminalType == TerminalType.Pick)
			{
				switch (c)
				{
					case '*':
						skipCount = 1;
						state = DecoderState.SkipCharacters;
						return true;
					case '=':
						skipCount = 2;
						state = DecoderState.SkipCharacters;
						return true;
				}
			}
			else if (c >= ' ' && c <= '/')
			{
				state = DecoderState.CharacterSet;
				return true;
			}
			switch (c)
			{
				case ControlSequenceEsc:
					state = DecoderState.ControlSequence;
					return true;
				case OperatingSystemCommandEsc:
					state = DecoderState.OperatingSystemCommand;
					return true;
				case DeviceControlStringEsc:
					state = DecoderState.DeviceControlString;
					return true;
				// Any other character, including the backslash of a stray ST, completes a
				// two-character escape and is consumed.
				case StringTerminatorEsc:
				default:
					state = DecoderState.Normal;
					return true;
			}
		}

		/// <summary>
		/// Wyse 60 decoding: ESC commands are followed by a fixed number of parameter characters or
		/// run until a terminator, and all of these characters are consumed.
		/// </summary>
		bool ConsumeWyse(char c)
		{
			// NUL is consumed in any state.
			if (c == 0)
				return true;

			switch (state)
			{
				case DecoderState.Normal:
					switch (c)
					{
						case Enquire:
						case ShiftOut:
						case ShiftIn:
						case Index:
						case NextLine:
						case ReverseLineFeed:
						case SingleShift2:
						case SingleShift3:
							return true;
						case Esc:
							state = DecoderState.Escape;
							return true;
					}
					return false;
				case DecoderState.Escape:
					switch (c)
					{
						// Repeated ESC characters keep the decoder waiting for the command
						// character.
						case Esc:
							return true;
						case '.':
						case 'G':
						case 'H':
						case '^':
						case '`':
						case 'c':
						case 'd':
						case 'e':
						case 'w':
						case 'x':
						case '~':
							// Commands here take one following character and those below take two
							// or three; the SkipCharacters state counts them down.
							skipCount = 1;
							state = DecoderState.SkipCharacters;
							return true;
						case '=':
						case 'A':
						case 'Z':
							skipCount = 2;
							state = DecoderState.SkipCharacters;
							return true;
						case '-':
						case 'C':
						case 'D':
							skipCount = 3;
							state = DecoderState.SkipCharacters;
							return true;
						// ESC F runs until a carriage return, ESC a until the letter C, and ESC z
						// until DEL or carriage return.
						case 'F':
							terminator = CarriageReturn;
							state = DecoderState.WaitForCharacter;
							return true;
						case 'a':
							terminator = 'C';
							state = DecoderState.WaitForCharacter;
							return true;
						case 'z':
							terminators = DeleteOrCarriageReturn;
							state = DecoderState.WaitForAnyCharacter;
							return true;
						// Other command characters leave the next state to BeginSequence.
						default:
							state = BeginSequence(c);
							return true;
					}
				case DecoderState.SkipCharacters:
					// When the last counted character arrives, CompleteSequence supplies the next
					// state.
					skipCount--;
					if (skipCount == 0)
						state = CompleteSequence();
					return true;
				case DecoderState.WaitForCharacter:
					if (terminator == c)
						state = CompleteSequence(c);
					return true;
				case DecoderState.WaitForAnyCharacter:
					if (Array.IndexOf(terminators, c) >= 0)
						state = CompleteSequence(c);
					return true;
				default:
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, string.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 501));
			}
		}

		DecoderState CompleteSequence()
		{
			throw new NotSupportedException();
		}

		DecoderState CompleteSequence(char c)
		{
			throw new NotSupportedException();
		}

		DecoderState BeginSequence(char c)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Clears the shared output buffer and appends only the characters that Consume did not
		/// claim. Decoder state carries over between calls, so an escape split across two texts is
		/// still removed. For example, a, ESC [ 2 A, b yields "ab".
		/// </summary>
		public string Filter(string text)
		{
			output.Length = 0;
			for (int i = 0; i < text.Length; i++)
				if (!Consume(text[i]))
					output.Append(text[i]);
			return output.ToString();
		}
	}
}
