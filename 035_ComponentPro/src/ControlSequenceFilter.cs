/*
 * Strips terminal control sequences from a character stream so that only visible text remains, and
 * keeps the bytes of the last CSI sequence so callers can ask whether it moved the cursor up,
 * forward or backward and by how much. Process feeds one character at a time into a state machine
 * held in _state, choosing Wyse 60 rules or ANSI-style rules from the terminal's type. It returns
 * true when the character belongs to a sequence or is swallowed, and false when it is visible.
 * Strip and GetFirstVisibleIndex run Process over whole texts, and the parser state persists
 * between calls, so a sequence split across two chunks is still recognised.
 */
using System;
using System.Text;
using System.Globalization;
using ComponentPro.Net.Terminal;

class ControlSequenceFilter {
    /// <summary>
    /// Collects every byte after a CSI introducer, including the final byte (e.g. "5A" for ESC [ 5
    /// A), plus a one-byte "D" for backspace. It is emptied lazily through _clearPending, so a
    /// finished sequence stays readable by the cursor properties until the next character is
    /// processed.
    /// </summary>
    private readonly StringBuilder _sequence = new StringBuilder();
    /// <summary>
    /// Output buffer shared by both Strip overloads; each call empties it first, so a call's result
    /// never includes text from an earlier call.
    /// </summary>
    private readonly StringBuilder _output = new StringBuilder();

    private ControlSequenceFilter.State _state;
    private c_KNX 		  _terminal;
    /// <summary>
    /// Set by SGR parameter 11 or 12 and cleared by 10; while it is set, the ANSI path returns
    /// ordinary characters as visible without parsing them, and only ESC starts a sequence.
    /// </summary>
    private Boolean       _alternateFont;
    /// <summary>
    /// Set when a sequence ends or a backspace is recorded; the next ANSI character clears
    /// _sequence before it is handled.
    /// </summary>
    private Boolean       _clearPending;

    /// <summary>
    /// Single byte that ends the WaitForTerminator state; _terminators is the set used by
    /// WaitForAnyTerminator, and _argumentsLeft counts raw argument bytes still to be skipped in
    /// the Arguments state.
    /// </summary>
    private Char          _terminator;
    private Char[]        _terminators;
    private int           _argumentsLeft;
    private const Char Nul  = '\x0';
    private const Char Etx  = '\x03';
    private const Char Eot  = '\x04';
    private const Char Enq  = '\x05';
    private const Char Ack  = '\x06';
    private const Char Bel  = '\x07';
    private const Char Bs  = '\x08';
    private const Char Ht  = '\x09';
    private const Char Lf  = '\x0A';
    private const Char Vt  = '\x0B';
    private const Char Ff  = '\x0C';
    private const Char Cr  = '\x0D';
    private const Char So  = '\x0E';
    private const Char Si  = '\x0F';
    private const Char Xon  = '\x11';
    private const Char Xoff  = '\x13';
    private const Char Can  = '\x18';
    private const Char Sub  = '\x1A';
    private const Char Esc  = '\x1B';
    private const Char Del  = '\x7F';
    /// <summary>
    /// 8-bit C1 introducers; each matching ...Esc constant is the second byte of the equivalent
    /// 7-bit form, e.g. 0x9B behaves like ESC followed by '['.
    /// </summary>
    private const Char Csi  = '\x9B';
    private const Char CsiEsc  = '[';
    private const Char Osc  = '\x9D';
    private const Char OscEsc  = ']';
    private const Char Ss2  = '\x8E';
    private const Char Ss2Esc  = 'N';
    private const Char Ss3  = '\x8F';
    private const Char Ss3Esc  = 'O';
    private const Char Ind  = '\x84';
    private const Char IndEsc  = 'D';
    private const Char Nel  = '\x85';
    private const Char NelEsc  = 'E';
    private const Char Hts  = '\x88';
    private const Char HtsEsc  = 'H';
    private const Char Ri  = '\x8D';
    private const Char RiEsc  = 'M';
    private const Char Dcs  = '\x90';
    private const Char DcsEsc  = 'P';
    private const Char St  = '\x9C';
    private const Char StEsc  = '\\';

    /// <summary>
    /// Intermediate is entered after ESC plus a byte in 0x20–0x2F and consumes exactly one more
    /// byte; StringTerminator follows an ESC inside an OSC or DCS string.
    /// </summary>
    private enum State {
        Normal = 0,
        Escape       = 1,
        ControlSequence  = 3,
        OperatingSystemCommand  = 4,
        DeviceControlString   = 6,
        Intermediate    = 2,
        StringTerminator = 7,
        WaitForTerminator   = 10,
        WaitForAnyTerminator   = 11,
        Arguments   = 12,
    }

    public ControlSequenceFilter(c_KNX terminal) {
        this._terminal = terminal;
    }

    public Boolean InSequence {
        get { return _state != ControlSequenceFilter.State.Normal; }
    }

    /// <summary>
    /// The last byte of _sequence is checked because 'A' is the final byte of a cursor-up sequence;
    /// since clearing is deferred, this reflects the sequence that has just finished.
    /// </summary>
    public Boolean IsCursorUp {
        get {
            return _sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'A';
        }
    }

    /// <summary>
    /// Gives -1 when the recorded sequence is not cursor-up; otherwise the repeat count from
    /// GetSequenceCount, at least 1.
    /// </summary>
    public int CursorUpCount {
        get {
            if (_sequence.Length == 0 || _sequence[_sequence.Length - 1] != 'A') {
                return -1;
            }

            return GetSequenceCount();
        }
    }

    public Boolean IsCursorForward {
        get {
            return _sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'C';
        }
    }

    public int CursorForwardCount {
        get {
            if (_sequence.Length == 0 || _sequence[_sequence.Length - 1] != 'C') {
                return -1;
            }

            return GetSequenceCount();
        }
    }

    /// <summary>
    /// A backspace records "D" as well, so this is also true right after BS, and
    /// CursorBackwardCount then gives 1.
    /// </summary>
    public Boolean IsCursorBackward {
        get {
            return _sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'D';
        }
    }

    public int CursorBackwardCount {
        get {
            if (_sequence.Length == 0 || _sequence[_sequence.Length - 1] != 'D') {
                return -1;
            }

            return GetSequenceCount();
        }
    }

    /// <summary>
    /// Parses the numeric parameter that precedes the final byte. Examples: "A" gives 1 through the
    /// length check; "12A" parses "12" and gives 12; "0A" parses "0" and is raised to 1.
    /// </summary>
    private int GetSequenceCount() {
        if (_sequence.Length == 1) {
            return 1;
        }

        // end is passed to ToString as a length, not as an index; it starts as the length without
        // the final byte.
        int start = 0, end = _sequence.Length - 1;

        // Drops a non-digit byte just before the final one.
        if (_sequence[end - 1] < '0' || _sequence[end - 1] > '9') {
            end--;
        }
        // A leading non-digit such as '?' moves the start to 1 and shrinks the length to match;
        // e.g. "?5A" gives start 1, length 1 and parses "5".
        if (_sequence[0] < '0' || _sequence[0] > '9') {
            start = 1;
            end--;
        }
        // Nothing remains to parse, e.g. "?A", so the default count of 1 applies.
        if (end < 1) {
            return 1;
        }

        // Counts below 1 and text that is not a single number, such as "1;2", both give the
        // default of 1.
        try {
            int count = Int32.Parse(_sequence.ToString(start, end), CultureInfo.InvariantCulture);
            return count < 1 ? 1 : count;
        }
        catch (FormatException) {
            return 1;
        }
    }

    /// <summary>
    /// Returns to Normal and empties _sequence; _alternateFont, _clearPending and _argumentsLeft
    /// keep their values.
    /// </summary>
    public void Reset() {
        _state = ControlSequenceFilter.State.Normal;
        _sequence.Length = 0;
    }

    /// <summary>
    /// Wyse60 uses ProcessWyse and every other terminal type uses ProcessAnsi; in both, true means
    /// the character is consumed and false means it should be shown.
    /// </summary>
    public Boolean Process(Char ch) {
        if (_terminal.c_RWX == TerminalType.Wyse60) {
            return ProcessWyse(ch);
        }

        return ProcessAnsi(ch);
    }

    /// <summary>
    /// ESC z in Wyse mode waits until either DEL or CR arrives.
    /// </summary>
    private static readonly Char[] WyseResetTerminators = new char[] { '\x7F', '\x0D' };

    private Boolean ProcessAnsi(Char ch) {
        // The deferred clear runs first, whatever the new character is, so _sequence only ever
        // holds one sequence.
        if (_clearPending) {
            _clearPending = false;

            _sequence.Length = 0;
        }

        // Skip the argument specifiers ("amount" parameters for control codes).
        if (_state == ControlSequenceFilter.State.Arguments && _argumentsLeft > 0) {
            // Each argument byte is consumed whatever its value, including printable and control
            // characters.
            _argumentsLeft--;
            return true;
        }

        // While an alternate font is selected, characters outside
        // escape sequences are passed through unchanged.
        if (_alternateFont && _state == ControlSequenceFilter.State.Normal && ch != Esc) {
            return false;
        }

        // CAN, SUB, ESC and NUL are checked before the state switch, so they act the same in every
        // state; e.g. ESC inside a CSI sequence abandons it and starts a new escape.
        switch (ch) {
            // Cancel and substitute characters abort the current sequence.
            case Can:
            case Sub:
                _state = ControlSequenceFilter.State.Normal;
                return true;

            // Escape character; starts escape sequence.
            case Esc:
                // Possible string terminator inside a device control or operating system command string.
                if (_state == ControlSequenceFilter.State.DeviceControlString || _state == ControlSequenceFilter.State.OperatingSystemCommand) {
                    _state = ControlSequenceFilter.State.StringTerminator;
                }
                else {
                    // Double character escape sequence.
                    _state = ControlSequenceFilter.State.Escape;
                }
                return true;

            // NUL is swallowed in every ANSI state and never reaches the output.
            case Nul:
                return true;
        }

        switch (_state) {
            // Only the listed controls are consumed here; everything else, including CR, LF and
            // printable text, returns false and is output.
            case ControlSequenceFilter.State.Normal:
                switch (ch) {
                    case Enq:
                    case So:
                    case Si:
                    case Ind:
                    case Nel:
                    case Ri:
                    case Ss2:
                    case Ss3:
                        return true;

                    // Cursor backspace.
                    case Bs:
                        // Recorded as a one-byte cursor-backward sequence, so IsCursorBackward is
                        // true and the count is 1.
                        _sequence.Append('D');
                        _clearPending = true;
                        return true;

                    // Single character ("1B" "n") coded C1 control functions.
                    case Csi:
                        // The same effect as the 7-bit ESC '[', ESC ']' and ESC 'P' forms handled
                        // in ProcessEscape.
                        _state = ControlSequenceFilter.State.ControlSequence;
                        return true;
                    case Osc:
                        _state = ControlSequenceFilter.State.OperatingSystemCommand;
                        return true;
                    case Dcs:
                        _state = ControlSequenceFilter.State.DeviceControlString;
                        return true;
                }
                return false;

            case ControlSequenceFilter.State.Escape:
                return ProcessEscape(ch);

            // The byte after an intermediate byte completes the escape, e.g. ESC ( B, and is
            // consumed.
            case ControlSequenceFilter.State.Intermediate:
                _state = ControlSequenceFilter.State.Normal;
                return true;

            case ControlSequenceFilter.State.ControlSequence:
                // Every byte is recorded, so ESC [ 3 C leaves "3C" in _sequence for
                // CursorForwardCount.
                _sequence.Append(ch);

                // A byte in 0x40–0x7E is the final byte and ends the sequence.
                if (ch >= '\x40' && ch < '\x7F') {
                    if (ch == 'm') {
                        // Select graphic rendition; track primary and alternate font selection.
                        String[] parts = _sequence.ToString(0, _sequence.Length - 1).Split(';');

                        for (int i = 0; i < parts.Length; i++) {
                            if (parts[i] == "10") {
                                // Primary font.
                                _alternateFont = false;
                            }
                            if (parts[i] == "11" || parts[i] == "12") {
                                _alternateFont = true;
                            }
                        }
                    }
                    _state = ControlSequenceFilter.State.Normal;
                    _clearPending = true;
                    return true;
                }

                // C0 control character between code bytes (this is not
                // explicitly covered by the standard).
                if (ch < '\x20' || ch >= '\x7F') {
                    // The sequence is abandoned and false is returned, so the control character
                    // itself is output.
                    _state = ControlSequenceFilter.State.Normal;
                    _clearPending = true;
                    return false;
                }

                // Parameter and intermediate bytes are consumed while the final byte is awaited.
                return true;

            case ControlSequenceFilter.State.OperatingSystemCommand:
            case ControlSequenceFilter.State.DeviceControlString:
                // OSC and DCS bodies are swallowed until BEL or 8-bit ST; the 7-bit ESC \ form
                // goes through StringTerminator, set in the ESC branch above.
                switch (ch) {
                    // End of device control string. (xterm supports this alternate termination).
                    case Bel:
                    case St:
                        _state = ControlSequenceFilter.State.Normal;
                        return true;
                }
                return true;

            case ControlSequenceFilter.State.StringTerminator:
                // ESC followed by a backslash is the 7-bit string terminator.
                if (ch == StEsc) {
                    _state = ControlSequenceFilter.State.Normal;
                    return true;
                }

                // This escape character was not followed by a backslash,
                // so the new character is handled as part of an escape sequence.
                _state = ControlSequenceFilter.State.Escape;
                return ProcessEscape(ch);

            default:
                // The message carries the fixed number 500, not the value of the actual state.
                throw new TerminalException(TerminalExceptionStatus.ProcessingError,
                    String.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 500));
        }
    }

    private Boolean ProcessEscape(Char ch) {
        // Handles the byte after ESC. For Pick terminals, only the listed codes are handled here
        // and other bytes fall through to the shared switch; when c_YWX is set, every byte is
        // settled in its own switch and the shared switch is not reached.
        if (_terminal.c_RWX == TerminalType.Pick) {
            switch (ch) {
                case Etx:
                    // ESC ETX waits for a NUL terminator.
                    _terminator = '\x0';
                    _state = ControlSequenceFilter.State.WaitForTerminator;
                    return true;

                // The following use 1 byte for argument.
                case Eot:
                case Bs:
                case '*':
                    _argumentsLeft = 1;
                    _state = ControlSequenceFilter.State.Arguments;
                    return true;

                case '=':  // Uses 2 bytes for arguments.
                    _argumentsLeft = 2;
                    _state = ControlSequenceFilter.State.Arguments;
                    return true;
            }
        }
        else if (_terminal.c_YWX) {
            // 'b' and 'c' take one raw argument byte and 'Y' two, so ESC Y plus two bytes is
            // consumed entirely; any other byte ends the escape.
            switch (ch) {
                case 'b':
                case 'c':
                    _argumentsLeft = 1;
                    _state = ControlSequenceFilter.State.Arguments;
                    return true;
                case 'Y':
                    _argumentsLeft = 2;
                    _state = ControlSequenceFilter.State.Arguments;
                    return true;
                default:
                    _state = ControlSequenceFilter.State.Normal;
                    return true;
            }
        }
        else {
            // Intermediate byte.
            if (ch >= '\x20' && ch <= '\x2F') {
                // A byte in 0x20–0x2F is an intermediate byte; the byte after it completes the
                // escape.
                _state = ControlSequenceFilter.State.Intermediate;
                return true;
            }
        }

        // Another double-character C1 control functions.
        switch (ch) {
            case CsiEsc:
                _state = ControlSequenceFilter.State.ControlSequence;
                return true;

            case OscEsc:
                _state = ControlSequenceFilter.State.OperatingSystemCommand;
                return true;

            case DcsEsc:
                _state = ControlSequenceFilter.State.DeviceControlString;
                return true;

            // Unexpected escape character.
            default:
                // Any other byte, e.g. ESC 7, ends a two-byte sequence and is consumed.
                _state = ControlSequenceFilter.State.Normal;
                return true;
        }
    }

    /// <summary>
    /// Processes a character using the Wyse 60 escape sequence rules.
    /// </summary>
    private Boolean ProcessWyse(Char ch) {
        // NUL is swallowed in every Wyse state; unlike ProcessAnsi, CAN and SUB get no special
        // handling here.
        if (ch == 0) {
            return true;
        }

        switch (_state) {
            // Only the listed controls are swallowed; every other character, printable or not, is
            // returned as visible.
            case ControlSequenceFilter.State.Normal:
                switch (ch) {
                    case Enq:
                    case So:
                    case Si:
                        return true;

                    // Escape character; starts escape sequence.
                    case Esc:
                        _state = ControlSequenceFilter.State.Escape;
                        return true;

                    case Ind:
                    case Nel:
                    case Ri:
                    case Ss2:
                    case Ss3:
                        return true;
                    default:
                        return false;
                }

            case ControlSequenceFilter.State.Escape:
                switch (ch) {
                    // A repeated ESC is consumed and the parser stays in Escape, so ESC ESC x acts
                    // like ESC x.
                    case Esc:
                        return true;

                    case '-':
                    case 'C':
                    case 'D':
                        // These commands are followed by three raw argument bytes; the groups
                        // below take one or two.
                        _argumentsLeft = 3;
                        _state = ControlSequenceFilter.State.Arguments;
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
                        _argumentsLeft = 1;
                        _state = ControlSequenceFilter.State.Arguments;
                        return true;

                    case '=':
                    case 'A':
                    case 'Z':
                        _argumentsLeft = 2;
                        _state = ControlSequenceFilter.State.Arguments;
                        return true;

                    case 'F':
                        // ESC F consumes everything up to and including the next CR.
                        _terminator = Cr;
                        _state = ControlSequenceFilter.State.WaitForTerminator;
                        return true;

                    case 'a':
                        // ESC a consumes everything up to and including the next 'C'.
                        _terminator = 'C';
                        _state = ControlSequenceFilter.State.WaitForTerminator;
                        return true;

                    case 'z':
                        _terminators = WyseResetTerminators;
                        _state = ControlSequenceFilter.State.WaitForAnyTerminator;
                        return true;

                    case '>':
                    case '?':
                    case '@':
                    case 'B':
                    case 'E':
                    case '[':
                    case '\\':
                    case ']':
                    case '_':
                    case 'b':
                    case 'y':
                    default:
                        // Every command without argument bytes, listed or not, goes to
                        // HandleCommand, which is asked for the next state.
                        _state = HandleCommand(ch);
                        return true;
                }

            case ControlSequenceFilter.State.Arguments:
                // Each argument byte is consumed; the last one hands over to EndArguments for the
                // next state.
                _argumentsLeft--;

                if (_argumentsLeft == 0) {
                    _state = EndArguments();
                }
                return true;

            case ControlSequenceFilter.State.WaitForTerminator:
                // Bytes other than the terminator are consumed silently; e.g. after ESC F, text
                // before the CR never reaches the output.
                if (_terminator == ch) {
                    _state = EndTerminator(ch);
                }
                return true;

            case ControlSequenceFilter.State.WaitForAnyTerminator:
                // As above, but any byte of _terminators ends the wait.
                if (Array.IndexOf(_terminators, ch) >= 0) {
                    _state = EndTerminator(ch);
                }
                return true;

            default:
                throw new TerminalException(TerminalExceptionStatus.ProcessingError,
                    String.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 501));
        }
    }

    private ControlSequenceFilter.State EndArguments() {
        // Not supported.
        throw new NotSupportedException();
    }

    private ControlSequenceFilter.State EndTerminator(Char ch) {
        // Not supported.
        throw new NotSupportedException();
    }

    private ControlSequenceFilter.State HandleCommand(Char ch) {
        // Not supported.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Keeps only the characters Process reports as visible; for an ANSI terminal, "a" ESC "[2Cb"
    /// returns "ab". Parser state outlives the call, so text ending mid-sequence continues in the
    /// next call.
    /// </summary>
    public String Strip(string text) {
        _output.Length = 0;

        for (int i = 0; i < text.Length; i++) {
            if (!Process(text[i])) {
                _output.Append(text[i]);
            }
        }

        return _output.ToString();
    }

    /// <summary>
    /// Same as the string overload but reads from a StringBuilder; both overloads share _output.
    /// </summary>
    public String Strip(StringBuilder text) {
        _output.Length = 0;

        for (int i = 0; i < text.Length; i++) {
            if (!Process(text[i])) {
                _output.Append(text[i]);
            }
        }

        return _output.ToString();
    }

    /// <summary>
    /// Returns the index of the first character Process reports as visible, or text.Length if there
    /// is none; e.g. ESC "[mx" gives 3. Every character up to and including that one advances the
    /// parser state.
    /// </summary>
    public int GetFirstVisibleIndex(StringBuilder text) {
        for (int i = 0; i < text.Length; i++) {
            if (!Process(text[i])) {
                return i;
            }
        }

        return text.Length;
    }
}
