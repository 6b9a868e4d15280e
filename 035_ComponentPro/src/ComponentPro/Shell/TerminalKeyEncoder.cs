/*
 * Turns keyboard input into the character sequences a remote terminal expects, with the choice of
 * sequence driven by a TerminalOptions instance. Plain text goes through Translate(string), which
 * rewrites line endings and the DEL character. A single key press goes through
 * Translate(ConsoleKeyInfo), which checks, in order, a Wyse60 lookup from the options, then
 * function keys, then Pick-mode overrides, then a fixed table. Function keys are handed to
 * TranslateFunctionKey and the six editing keys to TranslateEditKey; both branch mainly on
 * Options.FunctionKeysMode and Vt52Mode. The options object is the only state, and it must be set
 * through Options before any Translate call, because the field starts null.
 */
using System;
using System.Text;
using ComponentPro.Net.Terminal;
using ConsoleKeyInfo = System.ConsoleKeyInfo;
using ConsoleKey = System.ConsoleKey;
using ConsoleModifiers = System.ConsoleModifiers;

namespace ComponentPro.Shell
{
	class TerminalKeyEncoder: KeyEncoder
	{
        /// <summary>
        /// Final characters for SCO function keys, 48 in all, indexed by the key's offset from F1
        /// (0–11), plus 12 with Shift and plus 24 with Control, so Shift+Control+F12 reaches the
        /// last index, 47.
        /// </summary>
        const string ScoFunctionKeys = "MNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz@[\\]^_`{";

        /// <summary>
        /// Prefixes that the translate methods join with one final character, as in Csi + 'A' or
        /// Ss3 + 'P'.
        /// </summary>
        const string Esc = "\x1b";
        const string Csi = "\x1b[";
        const string Osc = "\x1b]";
        const string Ss3 = "\x1bO";

        /// <summary>
        /// The two choices for the Backspace key and for a DEL character found in text being sent.
        /// </summary>
        const string Bs = "\x08";
        const string Del = "\x7f";

        /// <summary>
        /// Nul marks that no digit has been picked yet in TranslateEditKey, and DelChar is both the
        /// character Translate(string) replaces and the upper bound of the characters that get an
        /// ESC prefix with Alt on Wyse60.
        /// </summary>
        const char Nul = '\x00';
        const char Soh = '\x01';
        const char Cr = '\x0d';
        const char Dc1 = '\x11';
        const char DelChar = '\x7f';

        TerminalOptions _options;

        /// <summary>
        /// Null is rejected, so the translate methods can use _options without checking it; a new
        /// value takes effect on the next Translate call.
        /// </summary>
        public TerminalOptions Options
        {
            get { return _options; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _options = value;
            }
        }

        /// <summary>
        /// Each CR becomes the configured newline sequence, a LF becomes it only when it does not
        /// directly follow a CR, and each DEL becomes the configured backspace. For "a\r\nb\nc" the
        /// result is a, newline, b, newline, c, so a CRLF pair and a lone LF each give one newline.
        /// Null throws, and an empty string gives an empty result.
        /// </summary>
        public string Translate(string text)
        {
            if(text == null)
                throw new ArgumentNullException("text");

            string newLine = _options.GetNewLineSequence();
            // ForceNondestructiveBackspace makes a DEL in the text go out as BS instead.
            string backspace = _options.ForceNondestructiveBackspace ? Bs : Del;
            StringBuilder bf = new StringBuilder();
            for(int index = 0; index < text.Length; index++)
            {
                if (text[index] == '\r')
                    bf.Append(newLine);
                else if (text[index] == '\n')
                {
                    // The index check keeps text[index - 1] in range; a LF at position 0 always
                    // emits a newline, since no CR can come before it.
                    if (index == 0 || text[index - 1] != '\r')
                        bf.Append(newLine);
                }
                else if (text[index] == DelChar)
                    bf.Append(backspace);
                else
                    bf.Append(text[index]);
            }
            return bf.ToString();
        }

        /// <summary>
        /// The order of checks matters. A Wyse60 terminal's own key table wins whenever it has an
        /// entry. F1–F20 are handled before the Pick block, so Pick's edit and arrow overrides
        /// never reach them. The Pick block returns before the general switch, so its codes replace
        /// the ones there.
        /// </summary>
        public string Translate(ConsoleKeyInfo key)
		{
            // A null from GetKeySequence means there is no Wyse60-specific entry for this key, and
            // the key falls through to the generic handling.
            if (this.Options.TerminalType == TerminalType.Wyse60)
            {
                string sequence = _options.GetKeySequence(key.Key, key.Modifiers);
                if (sequence != null)
                    return sequence;
            }

            if (key.Key >= ConsoleKey.F1 && key.Key <= ConsoleKey.F20)
                return TranslateFunctionKey(key);

            if (_options.FunctionKeysMode == TerminalKeysMode.Pick)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        // These Pick-mode codes are characters in U+E000–U+E0FF;
                        // TerminalStream.Write in Pick mode sends each such character as its low
                        // byte alone, without encoding it.
                        return "\uE085";
                    case ConsoleKey.End:
                        return "\uE086";
                    case ConsoleKey.Insert:
                        return "\uE083";
                    case ConsoleKey.Delete:
                        return "\uE084";
                    case ConsoleKey.PageUp:
                        return "\uE087";
                    case ConsoleKey.PageDown:
                        return "\uE088";
                    case ConsoleKey.UpArrow:
                        return "\u001A";
                    case ConsoleKey.DownArrow:
                        return "\u000B";
                    case ConsoleKey.RightArrow:
                        return "\u0006";
                    case ConsoleKey.LeftArrow:
                        return "\u0015";
                }
            }

            switch (key.Key)
			{
            case ConsoleKey.Enter:
                return _options.GetNewLineSequence();

            case ConsoleKey.Tab:
				// Plain Tab sends a tab character, while Shift+Tab sends CSI Z.
				if(!HasModifier(key.Modifiers, ConsoleModifiers.Shift))
					return "\t";
				return Csi + 'Z';

            case ConsoleKey.Backspace:
                // The XOR flips the configured choice when Shift is held. With BackspaceSequence
                // set to Del, plain Backspace sends DEL and Shift+Backspace sends BS; with any
                // other setting, the two are reversed.
                if (!(_options.BackspaceSequence == TerminalBackspaceKey.Del ^ HasModifier(key.Modifiers, ConsoleModifiers.Shift)))
                    return Bs;
                return Del;

            case ConsoleKey.Escape:
                return Esc;

            case ConsoleKey.PageUp:
            case ConsoleKey.PageDown:
            case ConsoleKey.End:
            case ConsoleKey.Home:
            case ConsoleKey.Insert:
            case ConsoleKey.Delete:
                return TranslateEditKey(key);

            case ConsoleKey.UpArrow:
                // All four arrows use the prefix from CursorKeyPrefix with final letters A–D; for
                // example, Up with application cursor keys on and VT52 off sends SS3 A.
                return CursorKeyPrefix + 'A';

            case ConsoleKey.DownArrow:
                return CursorKeyPrefix + 'B';

            case ConsoleKey.RightArrow:
                return CursorKeyPrefix + 'C';

            case ConsoleKey.LeftArrow:
                return CursorKeyPrefix + 'D';

			default:
                // On a Wyse60 terminal, Alt together with a character from space through DEL is
                // sent as ESC followed by that character; every other key sends its KeyChar as a
                // one-character string.
                if (_options.TerminalType == TerminalType.Wyse60 && HasModifier(key.Modifiers, ConsoleModifiers.Alt)
                    && key.KeyChar >= ' ' && key.KeyChar <= DelChar)
                    return Esc + key.KeyChar;
                return key.KeyChar.ToString();
			}
		}

        /// <summary>
        /// Vt52Mode takes precedence over ApplicationCursorKeys, and the prefix falls back to CSI
        /// only when neither is set.
        /// </summary>
        string CursorKeyPrefix
        {
            get
            {
                if (_options.Vt52Mode)
                    return Esc;
                if (_options.ApplicationCursorKeys)
                    return Ss3;
                return Csi;
            }
        }

        /// <summary>
        /// ConsoleModifiers is a flags enum, so the result is true whenever the flag's bit is set,
        /// regardless of any other modifiers held.
        /// </summary>
        static bool HasModifier(ConsoleModifiers modifiers, ConsoleModifiers flag)
        {
            return (modifiers & flag) > 0;
        }
		
        /// <summary>
        /// Handles Home, End, Insert, Delete, PageUp and PageDown, the only keys Translate sends
        /// here. The checks run in a fixed order: rxvt Home/End, then VT52, then the table for the
        /// current FunctionKeysMode. Anything not returned by these ends as CSI, a digit and '~'.
        /// The digit comes from the Vt400 table in that mode and from the fallback table otherwise,
        /// so Insert gives ESC[2~ by default but ESC[1~ in Vt400 mode.
        /// </summary>
        string TranslateEditKey(ConsoleKeyInfo key)
        {
            char c;
            if (_options.RxvtHomeEnd)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        return Csi + 'H';
                    case ConsoleKey.End:
                        return Ss3 + 'w';
                }
            }
            // Stays Nul unless Vt400 mode assigns a digit, and Nul is what selects the fallback
            // table below.
            c = Nul;
            if (_options.Vt52Mode)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        return Esc + 'H';
                    case ConsoleKey.End:
                        return Esc + 'E';
                    case ConsoleKey.Insert:
                        return Esc + 'L';
                    case ConsoleKey.Delete:
                        return Esc + 'M';
                    case ConsoleKey.PageUp:
                        return Esc + 'I';
                    case ConsoleKey.PageDown:
                        return Esc + 'G';
                }
            }

            // In Wyse60 mode, Shift changes the codes for Home, Insert and Delete; End, PageUp and
            // PageDown send the same codes with or without Shift.
            if (_options.FunctionKeysMode == TerminalKeysMode.Wyse60)
            {
                if (HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                {
                    switch (key.Key)
                    {
                        case ConsoleKey.Home:
                            return Esc + '{';
                        case ConsoleKey.End:
                            return Esc + 'T';
                        case ConsoleKey.Insert:
                            return Esc + 'Q';
                        case ConsoleKey.Delete:
                            return Esc + 'R';
                        case ConsoleKey.PageUp:
                            return Esc + 'J';
                        case ConsoleKey.PageDown:
                            return Esc + 'K';
                    }
                }
                else
                {
                    switch (key.Key)
                    {
                        case ConsoleKey.Home:
                            return "\x1e";
                        case ConsoleKey.End:
                            return Esc + 'T';
                        case ConsoleKey.Insert:
                            return Esc + 'E';
                        case ConsoleKey.Delete:
                            return Esc + 'W';
                        case ConsoleKey.PageUp:
                            return Esc + 'J';
                        case ConsoleKey.PageDown:
                            return Esc + 'K';
                    }
                }
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Sco)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        return Csi + 'H';
                    case ConsoleKey.End:
                        return Csi + 'F';
                    case ConsoleKey.Insert:
                        return Csi + 'L';
                    case ConsoleKey.Delete:
                        return DelChar.ToString();
                    case ConsoleKey.PageUp:
                        return Csi + 'I';
                    case ConsoleKey.PageDown:
                        return Csi + 'G';
                }
            }
            else if(_options.FunctionKeysMode == TerminalKeysMode.Default)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        return Csi + 'H';
                    case ConsoleKey.End:
                        return Csi + 'F';
                }
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Vt400)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        c = '2';
                        break;
                    case ConsoleKey.End:
                        c = '5';
                        break;
                    case ConsoleKey.Insert:
                        c = '1';
                        break;
                    case ConsoleKey.Delete:
                        c = '4';
                        break;
                    case ConsoleKey.PageUp:
                        c = '3';
                        break;
                    case ConsoleKey.PageDown:
                        c = '6';
                        break;
                }
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.HpUx)
            {
                switch (key.Key)
                {
                    case ConsoleKey.PageUp:
                        return Ss3 + 'Q';
                    case ConsoleKey.PageDown:
                        return Ss3 + 'S';
                }
            }

            // Every mode except Vt400 reaches this point with c still Nul for the keys it did not
            // return; for example, HpUx Home gives ESC[1~.
            if (c == Nul)
            {
                switch (key.Key)
                {
                    case ConsoleKey.Home:
                        c = '1';
                        break;
                    case ConsoleKey.End:
                        c = '4';
                        break;
                    case ConsoleKey.Insert:
                        c = '2';
                        break;
                    case ConsoleKey.Delete:
                        c = '3';
                        break;
                    case ConsoleKey.PageUp:
                        c = '5';
                        break;
                    case ConsoleKey.PageDown:
                        c = '6';
                        break;
                }
            }
            return Csi + c + '~';
        }

        /// <summary>
        /// Handles F1–F20. HpUx and Pick always return from the first block, as do SCO for F1–F12,
        /// Wyse60 for F1–F16 and Default for F1–F4. Other cases may move e for Shift and then reach
        /// the shared tail. There, CommonAlternative, Vt100Plus or VT52, Linux and XtermR6 get
        /// their short forms, and everything else gets CSI, a number, an optional ";modifier" and
        /// '~'. Moving e uses enum arithmetic, which relies on F1–F24 having consecutive ConsoleKey
        /// values.
        /// </summary>
        string TranslateFunctionKey(ConsoleKeyInfo key)
        {
            ConsoleKey e = key.Key;
            int doffset = 0;
            string maddon = "";

            if (_options.FunctionKeysMode == TerminalKeysMode.HpUx)
            {
                if ((int)e <= (int)ConsoleKey.F12)
                {
                    // With Control, F1–F10 are numbered from 23, skipping one value at F5 and
                    // another at F7, and F11/F12 are first moved back to F1/F2. For example,
                    // Ctrl+F5 gives doffset 1 and 23 + 1 + 4 = 28, so ESC[28~; Ctrl+F11 gives
                    // ESC[23~.
                    if (HasModifier(key.Modifiers, ConsoleModifiers.Control))
                    {
                        if ((int)e <= (int)ConsoleKey.F10)
                        {
                            if ((int)e >= (int)ConsoleKey.F5)
                                doffset++;
                            if ((int)e >= (int)ConsoleKey.F7)
                                doffset++;
                        }
                        else
                        {
                            e -= 10;
                        }
                        return Csi + (23 + doffset + ((int)e - (int)ConsoleKey.F1)) + '~';
                    }
                    else
                    {
                        // Without Control, numbering starts at 17 and skips one value at F6, F10
                        // and F12: F1 gives ESC[17~, F6 gives 17 + 1 + 5 = 23, and F12 gives 17 +
                        // 3 + 11 = 31.
                        if ((int)e >= (int)ConsoleKey.F6)
                            doffset++;
                        if ((int)e >= (int)ConsoleKey.F10)
                            doffset++;
                        if ((int)e >= (int)ConsoleKey.F12)
                            doffset++;
                        return Csi + (17 + doffset + ((int)e - (int)ConsoleKey.F1)) + '~';
                    }
                }
                // In HpUx mode, F13–F20 produce an empty string.
                return "";
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Sco) // SCO Console
            {
                if ((int)e <= (int)ConsoleKey.F12)
                {
                    // For example, Shift+F3 gives 2 + 12 = 14, so the result is CSI followed by
                    // ScoFunctionKeys[14]; F13–F20 skip this block and continue below.
                    doffset = (int)e - (int)ConsoleKey.F1;
                    if (HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                        doffset += 12;
                    if (HasModifier(key.Modifiers, ConsoleModifiers.Control))
                        doffset += 24;
                    return Csi + ScoFunctionKeys[doffset];
                }
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Default || _options.FunctionKeysMode == TerminalKeysMode.ScoAlternative)
            {
                // mod works out to one plus a bitmask of Shift (1), Alt (2) and Control (4): Shift
                // 2, Alt 3, Shift+Alt 2 − 1 + 3 = 4, Control 5, Shift+Control 6, Alt+Control 7,
                // and all three 8. It becomes maddon as ";mod" and is carried to the numbered
                // tail. The F1–F4 shortcut below applies to Default only.
                int mod = 0;
                if (HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                    mod += 2;
                if (HasModifier(key.Modifiers, ConsoleModifiers.Alt))
                {
                    if (mod > 0)
                        mod--;
                    mod += 3;
                }
                if (HasModifier(key.Modifiers, ConsoleModifiers.Control))
                {
                    if (mod > 0)
                        mod--;
                    mod += 5;
                }
                if (mod > 0)
                    maddon = ";" + mod;

                // In Default mode, F1 to F4 use SS3 P to S. With a modifier, they use CSI 1, the
                // modifier parameter, then the final letter.
                if (_options.FunctionKeysMode == TerminalKeysMode.Default && (int)e <= (int)ConsoleKey.F4)
                    return (maddon.Length > 0 ? Csi + "1" + maddon : Ss3) + (char)('P' + ((int)e - (int)ConsoleKey.F1));
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Wyse60)
            {
                if ((int)e <= (int)ConsoleKey.F16)
                {
                    if (HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                    {
                        // Sends SOH, one letter, then CR. The letter counts up from '@' by the
                        // key's offset, or from '`' with Shift, so F3 gives SOH 'B' CR.
                        return string.Format("{0}{1}{2}", Soh, (char)('`' + ((int)e - (int)ConsoleKey.F1)), Cr);
                    }
                    else
                    {
                        return string.Format("{0}{1}{2}", Soh, (char)('@' + ((int)e - (int)ConsoleKey.F1)), Cr);
                    }
                }
            }
            else if (_options.FunctionKeysMode == TerminalKeysMode.Pick)
            {
                // Pick uses fixed two-character codes. Unshifted F1–F12 take the first table.
                // Shift+F1–F12 and all of F13–F20 take the second, where F13–F20 share the codes
                // of F3–F10.
                if ((int)e >= (int)ConsoleKey.F1 && (int)e <= (int)ConsoleKey.F12 && !HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                {
                    switch (e)
                    {
                        case ConsoleKey.F1:
                            return "\x01" + '\x06';
                        case ConsoleKey.F2:
                            return "\x01" + '\x04';
                        case ConsoleKey.F3:
                            return "\x01" + '\x03';
                        case ConsoleKey.F4:
                            return "\x01" + '\x05';
                        case ConsoleKey.F5:
                            return "\x01" + '\x12';
                        case ConsoleKey.F6:
                            return "\x01" + '\x17';
                        case ConsoleKey.F7:
                            return "\x01" + '\x14';
                        case ConsoleKey.F8:
                            return "\x01" + '\x0c';
                        case ConsoleKey.F9:
                            return "\x01" + '\x09';
                        case ConsoleKey.F10:
                            return "\x01" + '\x0f';
                        case ConsoleKey.F11:
                            return "\x01" + '\x10';
                        case ConsoleKey.F12:
                            return "\x01" + '\x0e';
                    }
                }
                else
                {
                    switch (e)
                    {
                        case ConsoleKey.F1:
                            return "\x11" + 'p';
                        case ConsoleKey.F2:
                            return "\x11" + 'q';
                        case ConsoleKey.F3:
                        case ConsoleKey.F13:
                            return "\x11" + 'r';
                        case ConsoleKey.F4:
                        case ConsoleKey.F14:
                            return "\x11" + 's';
                        case ConsoleKey.F5:
                        case ConsoleKey.F15:
                            return "\x11" + 't';
                        case ConsoleKey.F6:
                        case ConsoleKey.F16:
                            return "\x11" + 'u';
                        case ConsoleKey.F7:
                        case ConsoleKey.F17:
                            return "\x01" + '\x16';
                        case ConsoleKey.F8:
                        case ConsoleKey.F18:
                            return "\x01" + '\x02';
                        case ConsoleKey.F9:
                        case ConsoleKey.F19:
                            return "\x01" + '\x18';
                        case ConsoleKey.F10:
                        case ConsoleKey.F20:
                            return "\x11" + 'y';
                        case ConsoleKey.F11:
                            return "\x11" + 'z';
                        case ConsoleKey.F12:
                            return "\x01" + '\x0b';
                    }
                }
            }

            // In LinuxAlternative, Control with any function key sends nothing, and Shift moves
            // F1–F8 up to F13–F20, while Shift+F9–F12 sends nothing. Other modes move Shift+F1–F10
            // up by ten only when no modifier parameter was built, so Default and ScoAlternative
            // keep ";2" instead.
            if (_options.FunctionKeysMode == TerminalKeysMode.LinuxAlternative)
            {
                if (HasModifier(key.Modifiers, ConsoleModifiers.Control))
                {
                    return "";
                }
                else if (HasModifier(key.Modifiers, ConsoleModifiers.Shift))
                {
                    if ((int)e <= (int)ConsoleKey.F8)
                    {
                        e = (ConsoleKey)(e + 12);
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            else if (maddon.Length == 0 && HasModifier(key.Modifiers, ConsoleModifiers.Shift) && (int)e >= (int)ConsoleKey.F1 && (int)e <= (int)ConsoleKey.F10)
            {
                // For example, Shift+F1 in Vt400 mode becomes F11 and later encodes as ESC[23~.
                e += 10;
            }

            // In CommonAlternative, F1–F9 send ESC and '1'..'9', and F10 sends ESC '0'. Shift+F1
            // has already become F11 at this point, so it uses the numbered tail.
            if (_options.FunctionKeysMode == TerminalKeysMode.CommonAlternative)
            {
                if (e == ConsoleKey.F10)
                    return Esc + '0';
                // This sends ESC followed by the digit 1 to 9.
                if ((int)e >= (int)ConsoleKey.F1 && (int)e <= (int)ConsoleKey.F9)
                    return Esc + (char)('1' + ((int)e - (int)ConsoleKey.F1));
            }
            else
            {
                // For F1–F12, Vt100Plus sends SS3 and VT52 mode sends ESC, each followed by 'P'
                // plus the key's offset; doffset is still 0 on every path that reaches this point.
                if (_options.FunctionKeysMode == TerminalKeysMode.Vt100Plus || _options.Vt52Mode)
                {
                    if ((int)e <= (int)ConsoleKey.F12)
                    {
                        if (_options.FunctionKeysMode == TerminalKeysMode.Vt100Plus)
                            return Ss3 + (char)('P' + ((int)e - (int)ConsoleKey.F1 - doffset));
                        return Esc + (char)('P' + ((int)e - (int)ConsoleKey.F1 - doffset));
                    }
                }
                if (_options.FunctionKeysMode == TerminalKeysMode.Linux || _options.FunctionKeysMode == TerminalKeysMode.LinuxAlternative)
                {
                    if ((int)e <= (int)ConsoleKey.F5)
                    {
                        // Linux-style F1–F5 send CSI, '[', then 'A'..'E', so F2 gives ESC[[B. With
                        // LinuxAlternative, Shift has already moved F1–F8 out of this range.
                        return Csi + '[' + (char)('A' + ((int)e - (int)ConsoleKey.F1));
                    }
                }
                // XtermR6 sends SS3 P..S for F1–F4, with no modifier parameter.
                if (_options.FunctionKeysMode == TerminalKeysMode.XtermR6 && (int)e <= (int)ConsoleKey.F4)
                {
                    return Ss3 + (char)('P' + ((int)e - (int)ConsoleKey.F1));
                }
            }

            // The numbering skips one value before F6, F11, F15 and F17: F1 → 11, F5 → 15, F6 →
            // 17, F10 → 21, F11 → 23, F12 → 24, F15 → 28, F17 → 31, F20 → 34. Any modifier
            // parameter goes just before '~', so Control+F5 in Default mode gives ESC[15;5~.
            if ((int)e >= (int)ConsoleKey.F6)
                doffset++;
            if ((int)e >= (int)ConsoleKey.F11)
                doffset++;
            if ((int)e >= (int)ConsoleKey.F15)
                doffset++;
            if ((int)e >= (int)ConsoleKey.F17)
                doffset++;

            if ((int)e <= (int)ConsoleKey.F20)
                return Csi + (11 + doffset + ((int)e - (int)ConsoleKey.F1)) + maddon + '~';

            return "";
        }
    }
}
