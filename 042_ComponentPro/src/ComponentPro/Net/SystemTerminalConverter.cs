/*
 * Turns console input into the character strings a terminal session sends, using the
 * TerminalSettings object assigned through Terminal. Convert(string) handles text sent character
 * by character: it rewrites line endings and DEL. Convert(ConsoleKeyInfo) handles single key
 * presses in a fixed order. First comes the Wyse60 terminal hook, then function keys through
 * CreateFunctionKeyResult, then the Pick key table. After that, Backspace, Tab, Enter and Escape
 * are handled, the cursor block goes through CreateCursorKeyResult, and arrows use the Esc prefix.
 * Any other key is a character that goes through Control mapping and Alt prefixing. The only state
 * is the settings reference, which every conversion reads, so Terminal must be set before any key
 * is converted.
 */
using System;
using System.Text;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net {
    /// <summary>
    /// Provides methods to convert .NET framework ConsoleKeyInfo to terminal compatible string.
    /// </summary>
    internal class SystemTerminalConverter : TerminalConverter {
        private const string BACKSPACE = "\x8";
        /// <summary>
        /// Same value as char.MaxValue. Convert(ConsoleKeyInfo) treats a KeyChar of char.MaxValue
        /// as "no character", and SPECIAL_CHARS uses it for digits with no Control mapping.
        /// </summary>
        internal const char USE_CONSOLE_CHAR = char.MaxValue;
        private const char CARRIAGE_RETURN = '\r';
        private const string ESC_START = "\x001B[";
        private const char LIGHTNING = '\x0011';
        private const char DEL = '\x7F';
        private const string DEL_STRING = "\x7F";
        private const string ESC = "\x001B";
        private const char NUL = '\0';
        private const string OSC = "\x001B]";
        /// <summary>
        /// Indexed by CreateFunctionKeyResult in Sco mode with the function key number 0 to 11,
        /// plus 12 for Shift and 24 for Control, so indexes run from 0 to 47. For example, F1 gives
        /// 'M' and Shift+F1 gives index 12, which is 'Y'.
        /// </summary>
        private const string ESCAPE_A_TO_Z = "MNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz@[\\]^_`{";
        private const char SOH = '\x0001';
        private const string SS3 = "\x001BO";

        #region Members
        /// <summary>
        /// Terminal object.
        /// </summary>
        private TerminalSettings _currentTerminal;

        /// <summary>
        /// This method prefixes the passed string with escape when alt is pressed.
        /// </summary>
        /// <param name="key">The modifiers to check whether alt is pressed.</param>
        /// <param name="text"></param>
        /// <returns></returns>
        private string AppendAlt(ConsoleModifiers key, string text) {
            // The Alt prefix is added only when the terminal type is the enum default or VT52.
            // Other types get the text back unchanged even if Alt is held.
            if (_currentTerminal.Type == default(TerminalType) ||
                _currentTerminal.Type == TerminalType.VT52) {
                if (IsPressed(key, ConsoleModifiers.Alt)) {
                    // For example, Alt+x becomes "\x1Bx", which is ESC followed by the character.
                    return ESC + text;
                }
            }
            return text;
        }

        #endregion

        #region Methods
        #region Console to Terminal

        /// <summary>
        /// Indexed by digit value for Control+digit. '2' gives NUL, '3' gives ESC, '4' to '7' give
        /// 0x1C to 0x1F, and '8' gives DEL. '0', '1' and '9' hold char.MaxValue, which makes
        /// Convert return an empty string.
        /// </summary>
        internal static readonly char[] SPECIAL_CHARS = new char[]{'\uFFFF', '\uFFFF', '\x0', '\x001B', '\x001C', '\x001D', '\x001E', '\x001F', '\x007F', '\uFFFF'};

        /// <summary>
        /// Indexed by digit value, so index 0 holds ')' and index 1 holds '!'.
        /// </summary>
        internal static readonly char[] SHIFTED_DIGITS = new char[]{')', '!', '@', '#', '$', '%', '^', '&', '*', '('};

        /// <summary>
        /// This method translates key character.
        /// </summary>
        /// <param name="c">Character.</param>
        /// <returns>Translated character.</returns>
        internal static char GetSpecialKey(char c) {
            // Digits are looked up in SPECIAL_CHARS; subtracting '0' gives an index from 0 to 9.
            if (c >= '0' && c <= '9') {
                return SPECIAL_CHARS[c - '0'];
            } else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
                // Keeping only the low five bits gives the control code for either case of a
                // letter. For example, 'a' (0x61) and 'A' (0x41) both give 0x01, and 'C' gives
                // 0x03.
                return (char)(c & '\x1F');
            }
            // Any other character passes through unchanged, even with Control held.
            return c;
        }

        /// <summary>
        /// Creates unified character from key pressed with control.
        /// </summary>
        /// <param name="key">Key object.</param>
        /// <param name="c">Character.</param>
        /// <returns>Translated character.</returns>
        private char GetKey(ConsoleModifiers key, char c) {
            // Only Control changes the character here; Alt is applied later by AppendAlt.
            if (IsPressed(key, ConsoleModifiers.Control)) {
                return GetSpecialKey(c);
            }
            return c;
        }

        /// <summary>
        /// Converts console keys to string sent to terminal.
        /// </summary>
        /// <remarks>This method converts string that will be sent character by character.</remarks>
        /// <param name="text">Text to convert.</param>
        /// <returns>Converted string value that will be sent character by character.</returns>
        /// 
        public string Convert(string text) {
            // Null text is rejected before the settings are read. An empty string gives an empty
            // result.
            if (text == null) {
                throw new ArgumentNullException("text");
            }
            // The enter string and the backspace choice are read once, so the whole string is
            // converted with one set of settings.
            string enter = _currentTerminal.GetSendChar();
            string backspace = _currentTerminal.SendAsciiBackspace ? BACKSPACE : DEL_STRING;

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++) {
                // A lone CR and a lone LF each become one enter string. In CRLF the LF is dropped,
                // so "a\r\nb" gives "a", then enter, then "b".
                if (text[i] == '\r') {
                    result.Append(enter);
                } else if (text[i] == '\n') {
                    if (i == 0 || (text[i - 1] != '\r')) {
                        result.Append(enter);
                    }
                } else if (text[i] == DEL) {
                    result.Append(backspace);
                } else {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Converts keypress args to string.
        /// </summary>
        /// <param name="args">Key args.</param>
        /// <returns>Converted string value.</returns>
        public string Convert(ConsoleKeyInfo args) {
            string buff;
            // For Wyse60 terminals the settings object gets the first chance at the key. A null
            // result means it did not handle the key, and conversion goes on below.
            if (_currentTerminal.Type == TerminalType.Wyse60) {
                buff = _currentTerminal.ConvertSpecialKeysWyse60(args.Key, args.Modifiers);
                if (buff != null) {
                    return buff;
                }
            }
            // F1 to F20 are handled fully by CreateFunctionKeyResult and never reach the switch
            // below.
            if (args.Key >= ConsoleKey.F1 && args.Key <= ConsoleKey.F20) {
                return CreateFunctionKeyResult(args);
            }
            // Pick mode has its own strings for the cursor block and arrows. They are returned
            // before the switch, so Pick never uses the common escape sequences for these keys.
            if (_currentTerminal.KeysMode == TerminalKeysMode.Pick) {
                if (args.Key == ConsoleKey.PageUp) {
                    return "\xE087";
                } else if (args.Key == ConsoleKey.PageDown) {
                    return "\xE088";
                } else if (args.Key == ConsoleKey.End) {
                    return "\xE086";
                } else if (args.Key == ConsoleKey.Home) {
                    return "\xE085";
                } else if (args.Key == ConsoleKey.LeftArrow) {
                    return "\x15";
                } else if (args.Key == ConsoleKey.UpArrow) {
                    return "\x1A";
                } else if (args.Key == ConsoleKey.RightArrow) {
                    return "\x6";
                } else if (args.Key == ConsoleKey.DownArrow) {
                    return "\xB";
                } else if (args.Key == ConsoleKey.Insert) {
                    return "\xE083";
                } else if (args.Key == ConsoleKey.Delete) {
                    return "\xE084";
                }
            }

            switch (args.Key) {
                case ConsoleKey.Backspace:
                    // The XOR lets Shift flip the configured choice. With the Del setting,
                    // Backspace sends DEL and Shift+Backspace sends BS. With any other setting it
                    // is the other way round.
                    if ((_currentTerminal.BackspaceKey == TerminalBackspaceKey.Del) ^ IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                        return DEL_STRING;
                    } else {
                        return BACKSPACE;
                    }
                case ConsoleKey.Tab:
                    if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                        return "\x001B[Z";
                    }
                    // if shift is pressed, assume reverse tab.
                    return "\t";
                case ConsoleKey.Enter:
                    // Enter sends the configured enter string, prefixed with ESC when Alt applies.
                    return AppendAlt(args.Modifiers, _currentTerminal.GetSendChar());
                case ConsoleKey.Escape:
                    return "\x001B";
                case ConsoleKey.PageUp:
                case ConsoleKey.PageDown:
                case ConsoleKey.End:
                case ConsoleKey.Home:
                case ConsoleKey.Insert:
                case ConsoleKey.Delete:
                    // These six keys are the only ones passed to CreateCursorKeyResult, so its
                    // fallback table always finds a digit for them.
                    return CreateCursorKeyResult(args);
                case ConsoleKey.LeftArrow:
                    // Arrows share the Esc prefix, which depends on the mode. For example,
                    // LeftArrow is ESC D in VT52 mode, ESC O D on HP terminals, and ESC [ D
                    // otherwise.
                    return Esc + "D";
                case ConsoleKey.UpArrow:
                    return Esc + "A";
                case ConsoleKey.RightArrow:
                    return Esc + "C";
                case ConsoleKey.DownArrow:
                    return Esc + "B";
            }
            char c = args.KeyChar;
            // When the console gives no character, letter and digit keys fall back to the key
            // code. ConsoleKey.A to Z and D0 to D9 have the same values as 'A' to 'Z' and '0' to
            // '9', so Control+A still becomes 0x01.
            if (c == char.MaxValue) {
                if ((args.Key >= ConsoleKey.A && args.Key <= ConsoleKey.Z) || (args.Key >= ConsoleKey.D0 && args.Key <= ConsoleKey.D9)) {
                    c = (char)args.Key;
                }
            }
            c = GetKey(args.Modifiers, c);
            // char.MaxValue means the key has no string to send, either because the console gave
            // none and no fallback applied, or because Control+digit has no mapping.
            if (c == char.MaxValue) {
                return string.Empty;
            } else {
                return AppendAlt(args.Modifiers, c.ToString());
            }
        }

        /// <summary>
        /// This method returns whether key is pressed.
        /// </summary>
        /// <param name="key">Control key.</param>
        /// <param name="value">Key to check.</param>
        /// <returns>True if control pressed.</returns>
        private static bool IsPressed(ConsoleModifiers key, ConsoleModifiers value) {
            // ConsoleModifiers is a flags enum, so a nonzero AND means the tested modifier is
            // among those held.
            return ((key & value) > 0);
        }

        /// <summary>
        /// This method creates a response for keys on cursor escape sequence of terminal.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private string CreateCursorKeyResult(ConsoleKeyInfo args) {
            // '\0' means no VT400 digit has been chosen yet, so the fallback table at the end
            // fills it in.
            char key = '\0';

            // The checks below run in order, and the first one that returns wins. Enhanced mode,
            // then VT52 mode, then the Wyse60, Sco and default key modes can all return before the
            // VT400 and HpUx handling.
            if (_currentTerminal.IsEnhancedMode) {
                switch (args.Key) {
                    case ConsoleKey.End:
                            return SS3 + "w";
                    case ConsoleKey.Home:
                        return ESC_START + "H";
                }
            }

            if (_currentTerminal.VT52Mode) {
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                            return "\x001B" + "I";
                    case ConsoleKey.PageDown:
                            return "\x001B" + "G";
                    case ConsoleKey.End:
                            return "\x001B" + "E";
                    case ConsoleKey.Home:
                            return "\x001B" + "H";
                    case ConsoleKey.Insert:
                            return "\x001B" + "L";
                    case ConsoleKey.Delete:
                            return "\x001B" + "M";
                }
            }
            if (_currentTerminal.KeysMode == TerminalKeysMode.Wyse60) {
                // With Shift held in Wyse60 key mode, Home, Insert and Delete get their own
                // sequences. PageUp, PageDown and End return the same strings as without Shift.
                if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                    switch (args.Key) {
                        case ConsoleKey.PageUp:
                            return "\x001B" + "J";
                        case ConsoleKey.PageDown:
                            return "\x001B" + "K";
                        case ConsoleKey.End:
                            return "\x001B" + "T";
                        case ConsoleKey.Home:
                            return "\x001B" + "{";
                        case ConsoleKey.Insert:
                            return "\x001B" + "Q";
                        case ConsoleKey.Delete:
                            return "\x001B" + "R";
                    }
                }
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                        return "\x001B" + "J";
                    case ConsoleKey.PageDown:
                        return "\x001B" + "K";
                    case ConsoleKey.End:
                        return "\x001B" + "T";
                    case ConsoleKey.Home:
                        return "\x001E";
                    case ConsoleKey.Insert:
                        return "\x001B" + "E";
                    case ConsoleKey.Delete:
                        return "\x001B" + "W";
                }
            }

            if (_currentTerminal.KeysMode == TerminalKeysMode.Sco) {
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                            return ESC_START + "I";
                    case ConsoleKey.PageDown:
                            return ESC_START + "G";
                    case ConsoleKey.End:
                            return ESC_START + "F";
                    case ConsoleKey.Home:
                            return ESC_START + "H";
                    case ConsoleKey.Insert:
                            return ESC_START + "L";
                    case ConsoleKey.Delete:
                            // In Sco mode Delete sends a bare DEL instead of an escape sequence.
                            return "\x7F";
                }
            }

            // The default key mode overrides only End and Home. Its other keys fall through to the
            // numbered table at the end.
            if (_currentTerminal.KeysMode == default(TerminalKeysMode)) {
                switch (args.Key) {
                    case ConsoleKey.End:
                            return ESC_START + "F";
                    case ConsoleKey.Home:
                            return ESC_START + "H";
                }
            }

            // VT400 mode does not return here. It only picks the digit, which stops the fallback
            // table at the end from replacing it. For example, Insert gives '1' and so "ESC[1~".
            if (_currentTerminal.KeysMode == TerminalKeysMode.VT400) {
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                        key = '3';
                        break;
                    case ConsoleKey.PageDown:
                        key = '6';
                        break;
                    case ConsoleKey.End:
                        key = '5';
                        break;
                    case ConsoleKey.Home:
                        key = '2';
                        break;
                    case ConsoleKey.Insert:
                        key = '1';
                        break;
                    case ConsoleKey.Delete:
                        key = '4';
                        break;
                }
            }

            // HpUx mode overrides only PageUp and PageDown. Its other keys use the fallback
            // digits.
            if (_currentTerminal.KeysMode == TerminalKeysMode.HpUx) {
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                            return SS3 + "Q";
                    case ConsoleKey.PageDown:
                            return SS3 + "S";
                }
            }

            // The fallback numbering. For example, PageUp gives "ESC[5~" and Delete gives
            // "ESC[3~".
            if (key == '\0') {
                switch (args.Key) {
                    case ConsoleKey.PageUp:
                        key = '5';
                        break;
                    case ConsoleKey.PageDown:
                        key = '6';
                        break;
                    case ConsoleKey.End:
                        key = '4';
                        break;
                    case ConsoleKey.Home:
                        key = '1';
                        break;
                    case ConsoleKey.Insert:
                        key = '2';
                        break;
                    case ConsoleKey.Delete:
                        key = '3';
                        break;
                }
            }
            return ESC_START + key + '~';
        }

        /// <summary>
        /// This method creates a response for function keys on function key escape sequence of terminal.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private string CreateFunctionKeyResult(ConsoleKeyInfo args) {
            ConsoleKey key = args.Key;
            // Holds the gaps in the numbered sequences: each skipped number adds one, so the codes
            // for keys after a gap move up.
            int nFakePage = 0;
            string modifier = "";

            if (_currentTerminal.KeysMode == TerminalKeysMode.HpUx) {
                // In HpUx mode F13 to F20 send nothing.
                if (key > ConsoleKey.F12) {
                    return "";
                }

                if (IsPressed(args.Modifiers, ConsoleModifiers.Control)) {
                    if (key <= ConsoleKey.F10) {
                        if (key >= ConsoleKey.F5) {
                            ++nFakePage;
                        }
                        if (key >= ConsoleKey.F7) {
                            ++nFakePage;
                        }
                    } else {
                        // Control+F11 and Control+F12 are shifted down ten keys before numbering.
                        key -= 10;
                    }                    
                    // Control numbering starts at 23 and skips at F5 and F7. For example,
                    // Control+F5 gives nFakePage 1, so 23 + 1 + 4 = 28, which is "ESC[28~".
                    return ESC_START + (23 + nFakePage + (key - ConsoleKey.F1)) + '~';
                }


                // Unmodified HpUx keys start at 17 with gaps at F6, F10 and F12. F1 gives 17, F6
                // gives 17 + 1 + 5 = 23, F10 gives 28 and F12 gives 31.
                if (key >= ConsoleKey.F6) {
                    ++nFakePage;
                }
                if (key >= ConsoleKey.F10) {
                    ++nFakePage;
                }
                if (key >= ConsoleKey.F12) {
                    ++nFakePage;
                }
                return ESC_START + (17 + nFakePage + (key - ConsoleKey.F1)) + '~';
            }

            if (_currentTerminal.KeysMode == TerminalKeysMode.Sco) {
                // Sco mode covers only F1 to F12 here. F13 and above fall through to the shared
                // numbering at the end.
                if (key <= ConsoleKey.F12) {
                    nFakePage = key - ConsoleKey.F1;
                    if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                        nFakePage += 12;
                    }
                    if (IsPressed(args.Modifiers, ConsoleModifiers.Control)) {
                        nFakePage += 24;
                    }
                    return ESC_START + ESCAPE_A_TO_Z[nFakePage];
                }
            } else if (_currentTerminal.KeysMode != default(TerminalKeysMode) && _currentTerminal.KeysMode != TerminalKeysMode.ScoAlternative) {
                if (_currentTerminal.KeysMode == TerminalKeysMode.Wyse60) {
                    if (key <= ConsoleKey.F16) {
                        if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                            // Wyse60 sends SOH, then a letter, then CR. F1 gives '@' and Shift+F1
                            // gives '`', and each following key moves one character up. F17 to F20
                            // fall through.
                            return String.Format("{0}{1}{2}", SOH, (char)('`' + (key - ConsoleKey.F1)), CARRIAGE_RETURN);
                        } else {
                            return String.Format("{0}{1}{2}", SOH, (char)('@' + (key - ConsoleKey.F1)), CARRIAGE_RETURN);
                        }
                    }
                } else if (_currentTerminal.KeysMode == TerminalKeysMode.Pick) {
                    // Without Shift, F1 to F12 use this table. Shift or F13 to F20 use the second
                    // table, where F13 to F20 share strings with F3 to F10.
                    if (key >= ConsoleKey.F1 && key <= ConsoleKey.F12 && !IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                        switch (key) {
                            case ConsoleKey.F1:
                                return "\x0001\x0006";
                            case ConsoleKey.F2:
                                return "\x0001\x0004";
                            case ConsoleKey.F3:
                                return "\x0001\x0003";
                            case ConsoleKey.F4:
                                return "\x0001\x0005";
                            case ConsoleKey.F5:
                                return "\x0001\x0012";
                            case ConsoleKey.F6:
                                return "\x0001\x0017";
                            case ConsoleKey.F7:
                                return "\x0001\x0014";
                            case ConsoleKey.F8:
                                return "\x0001\x000C";
                            case ConsoleKey.F9:
                                return "\x0001\x0009";
                            case ConsoleKey.F10:
                                return "\x0001\x000F";
                            case ConsoleKey.F11:
                                return "\x0001\x0010";
                            case ConsoleKey.F12:
                                return "\x0001\x000E";
                        }
                    } else {
                        switch (key) {
                            case ConsoleKey.F1:
                                return "\x0011p";
                            case ConsoleKey.F2:
                                return "\x0011q";
                            case ConsoleKey.F3:
                            case ConsoleKey.F13:
                                return "\x0011r";
                            case ConsoleKey.F4:
                            case ConsoleKey.F14:
                                return "\x0011s";
                            case ConsoleKey.F5:
                            case ConsoleKey.F15:
                                return "\x0011t";
                            case ConsoleKey.F6:
                            case ConsoleKey.F16:
                                return "\x0011u";
                            case ConsoleKey.F7:
                            case ConsoleKey.F17:
                                return "\x0001\x0016";
                            case ConsoleKey.F8:
                            case ConsoleKey.F18:
                                return "\x0001\x0002";
                            case ConsoleKey.F9:
                            case ConsoleKey.F19:
                                return "\x0001\x0018";
                            case ConsoleKey.F10:
                            case ConsoleKey.F20:
                                return "\x0011y";
                            case ConsoleKey.F11:
                                return "\x0011z";
                            case ConsoleKey.F12:
                                return "\x0001\x000B";
                        }
                    }
                }
            } else {
                // Builds the modifier number: Shift gives 2, Alt gives 3, Control gives 5. A
                // combination subtracts one for each extra modifier, so Shift+Control gives 2 - 1
                // + 5 = 6 and all three give 8. No modifiers leaves the suffix empty.
                int modifierCode = 0;
                if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                    modifierCode += 2;
                }
                if (IsPressed(args.Modifiers, ConsoleModifiers.Alt)) {
                    if (modifierCode > 0) {
                        modifierCode--;
                    }
                    modifierCode += 3;
                }
                if (IsPressed(args.Modifiers, ConsoleModifiers.Control)) {
                    if (modifierCode > 0) {
                        modifierCode--;
                    }
                    modifierCode += 5;
                }
                if (modifierCode > 0) {
                    modifier = ";" + modifierCode;
                }
                // In the default mode, F1 to F4 use letters P to S. Unmodified F1 gives "ESC O P".
                // With a modifier the form is "ESC[1;" followed by the number and the letter, so
                // Control+F1 gives "ESC[1;5P".
                if (_currentTerminal.KeysMode == default(TerminalKeysMode) && key <= ConsoleKey.F4) {
                    return (modifier.Length > 0 ? ESC_START + "1" + modifier : SS3) + (char)('P' + (key - ConsoleKey.F1));
                }
            }

            // In LinuxAlternative, Control+function keys send nothing. Shift moves F1 to F8 up to
            // F13 to F20, and Shift+F9 to F12 send nothing.
            if (_currentTerminal.KeysMode == TerminalKeysMode.LinuxAlternative) {
                if (IsPressed(args.Modifiers, ConsoleModifiers.Control)) {
                    return "";
                }
                if (IsPressed(args.Modifiers, ConsoleModifiers.Shift)) {
                    if (key > ConsoleKey.F8) {
                        return "";
                    }
                    key += 12;
                }
            } else if (modifier.Length == 0 && IsPressed(args.Modifiers, ConsoleModifiers.Shift) && key >= ConsoleKey.F1 && key <= ConsoleKey.F10) {
                key += 10;
            }

            // CommonAlternative sends ESC and a digit: F1 to F9 give '1' to '9', and F10 gives
            // '0'. Higher keys, including shifted ones, use the shared numbering.
            if (_currentTerminal.KeysMode == TerminalKeysMode.CommonAlternative) {
                if (key == ConsoleKey.F10) {
                    return ESC + "0";
                }
                if (key >= ConsoleKey.F1 && key <= ConsoleKey.F9) {
                    return ESC + (char)('1' + (key - ConsoleKey.F1));
                }
            } else {
                // VT100Plus uses SS3 and VT52 mode uses a bare ESC, both followed by 'P' plus the
                // key index, up to F12. For example, F5 gives 'T'.
                if (_currentTerminal.KeysMode == TerminalKeysMode.VT100Plus || _currentTerminal.VT52Mode) {
                    if (key <= ConsoleKey.F12) {
                        if (_currentTerminal.KeysMode == TerminalKeysMode.VT100Plus) {
                            return SS3 + (char)('P' + (key - ConsoleKey.F1 - nFakePage));
                        }
                        return ESC + (char)('P' + (key - ConsoleKey.F1 - nFakePage));
                    }
                }

                if (_currentTerminal.KeysMode == TerminalKeysMode.Linux || _currentTerminal.KeysMode == TerminalKeysMode.LinuxAlternative) {
                    if (key <= ConsoleKey.F5) {
                        // Linux modes send "ESC[[" and a letter for F1 to F5, 'A' to 'E'. A
                        // shifted key already moved past F12 is not matched here.
                        return ESC_START + '[' + (char)('A' + (key - ConsoleKey.F1));
                    }
                }

                if (_currentTerminal.KeysMode == TerminalKeysMode.XtermR6) {
                    if (key <= ConsoleKey.F4) {
                        return SS3 + (char)('P' + (key - ConsoleKey.F1));
                    }
                }
            }

            // Shared numbering starts at 11 and skips a number before F6, F11, F15 and F17. F1
            // gives 11, F5 gives 15, F6 gives 11 + 1 + 5 = 17, F11 gives 23, F15 gives 28 and F20
            // gives 34.
            if (key >= ConsoleKey.F6) {
                ++nFakePage;
            }
            if (key >= ConsoleKey.F11) {
                ++nFakePage;
            }
            if (key >= ConsoleKey.F15) {
                ++nFakePage;
            }
            if (key >= ConsoleKey.F17) {
                ++nFakePage;
            }

            if (key <= ConsoleKey.F20) {
                // The modifier suffix goes before '~', so Control+F5 in the default mode gives
                // "ESC[15;5~".
                return ESC_START + (11 + nFakePage + (key - ConsoleKey.F1)) + modifier + '~';
            }
            return "";
        }
        #endregion
        #region Terminal to Console

        private string Esc {
            get {
                // VT52 mode is checked before the HP terminal flag, so a terminal with both uses
                // the bare ESC prefix.
                if (_currentTerminal.VT52Mode) {
                    return ESC;
                } else if (_currentTerminal.IsHpTerminal) {
                    return "\x001BO";
                } else {
                    return ESC_START;
                }
            }
        }
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Terminal object.
        /// </summary>
        public TerminalSettings Terminal {
            get { return _currentTerminal; }
            // The setter rejects null, but the field starts as null. Until a value is assigned,
            // every Convert call that reaches the settings fails.
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                _currentTerminal = value;
            }
        }
        #endregion
    }
}
