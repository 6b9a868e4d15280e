/*
 * Holds one terminal's settings: text encoding, wrap behaviour, key sequences, newline, font and
 * color choices, with designer attributes so a property grid can show and reset them. Some public
 * setters also set or clear bits in _modeFlags, and the internal Is* properties combine those bits
 * with the plain fields to give the effective mode. Changes to the color scheme or a scheme color
 * increment a counter exposed as ColorVersion. Acquire gives out this instance to its first caller
 * and a fresh Clone to each later one, and Clone copies the mutable arrays, table and encoding so
 * the copies do not share them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Drawing;

namespace ComponentPro.Net.Terminal
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    internal sealed partial class TerminalOptionsCore : ICloneable
    {
        /// <summary>
        /// Not serialized, so a deserialized instance starts with the flag false and Acquire can
        /// hand it out.
        /// </summary>
        [NonSerialized]
        private bool _inUse;

        private Encoding _encoding;
        /// <summary>
        /// The initializer only sets the field; the mode bits are set when the constructor goes
        /// through the AutoWrapMode setter.
        /// </summary>
        private AutoWrapMode _autoWrapMode = AutoWrapMode.On; // Use AutoWrapMode to change

        private AutoWrapMode _backspaceWrapMode = AutoWrapMode.On; // Use BackspaceWrapMode to change
        private TerminalNewLineType _newLineType;
        private TerminalBackspaceKey _backspaceKey;
        private TerminalCursorKeys _cursorKeys;
        private bool _ignoreCursorKeysModeRequests;
        private TerminalHomeAndEndKeys _homeAndEndKeys;
        private TerminalKeysMode _keysMode;
        private bool _implicitCarriageReturn;
        private bool _nonDestructiveBackspace;
        private bool _ignoreSubstitute;
        private bool _persistColor;

        private BlinkingText _blinkingText = BlinkingText.LightBackColor;
        private SelectGraphicRendition1 _selectGraphicRendition1 = SelectGraphicRendition1.Bold | SelectGraphicRendition1.LightColor;
        private TerminalColorScheme _colorScheme;
        /// <summary>
        /// Incremented when ColorScheme changes to a different value and on every SetSchemeColor
        /// call; read through ColorVersion.
        /// </summary>
        private int _colorVersion;
        /// <summary>
        /// Per-instance copy of DefaultSchemeColors, created on first use. GetColors reads slot 0
        /// as background, 1 as normal foreground, 2 for bold, 4 for italic, 5 for single underline
        /// and 6 for double underline.
        /// </summary>
        private int[] _schemeColors;
        // key = GetKeyCode(ConsoleKey, ConsoleModifiers);
        // value = string
        private Hashtable _keySequences;

        /// <summary>
        /// Shared template that is never written. Each instance clones it before reading or writing
        /// its own slots, and its length of 7 sets the range of SchemeColorName values the
        /// accessors accept.
        /// </summary>
        private static readonly int[] DefaultSchemeColors =
        {
            0,
            7,
            14,

            8,
            11,
            9,

            9
        };

        /// <summary>
        /// Going through the setters, not the fields, sets the auto-wrap bit in _modeFlags and
        /// clears the DOS-wrap and application-cursor bits.
        /// </summary>
        public TerminalOptionsCore()
        {
            // The Encoding setter throws on null, so every constructed instance has a non-null
            // encoding, which Clone needs when it calls _encoding.Clone().
            Encoding = c_MW.c_VW("iso-8859-1");
            AutoWrapMode = AutoWrapMode.On;
            CursorKeys = TerminalCursorKeys.Normal;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// MemberwiseClone copies every field, including _modeFlags and all scalar settings. The
        /// mutable reference members are then replaced with copies, so editing scheme colors or key
        /// sequences on the clone does not affect this instance.
        /// </summary>
        public TerminalOptionsCore Clone()
        {
            TerminalOptionsCore result = (TerminalOptionsCore) MemberwiseClone();
            // Cleared so the copy can itself be given out once by Acquire.
            result._inUse = false;
            // Encoding.Clone returns a read-write copy, so settings such as fallbacks can be
            // changed on the clone alone.
            result._encoding = (Encoding) _encoding.Clone();
            result._schemeColors = _schemeColors == null ? null : (int[]) _schemeColors.Clone();
            // A shallow Hashtable copy is enough because the stored values are immutable strings.
            result._keySequences = _keySequences == null ? null : (Hashtable) _keySequences.Clone();
            return result;
        }

        /// <summary>
        /// The first call marks this instance in use and returns it. While the flag stays set, each
        /// later call returns a new clone with its own flag false, so no two callers get the same
        /// object.
        /// </summary>
        internal TerminalOptionsCore Acquire()
        {
            if (_inUse)
            {
                return Clone();
            }
            _inUse = true;
            return this;
        }

        [DefaultValue(DefaultTerminalName)]
        [Description("Gets or sets the terminal name.")]
        public string TerminalName
        {
            get { return _terminalName; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _terminalName = value;
            }
        }

        [Description("Gets or sets the terminal type.")]
        [DefaultValue(DefaultTerminalType)]
        public TerminalType TerminalType
        {
            get { return _terminalType; }
            set { _terminalType = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (ReferenceEquals(_encoding, value))
                {
                    return;
                }
                _encoding = value;
            }
        }

        [DefaultValue(AutoWrapMode.On)]
        [Description("Gets or sets the auto wrap mode value - defines the behavior of a character received when the cursor is at the last column.")]
        public AutoWrapMode AutoWrapMode
        {
            get { return _autoWrapMode; }
            // Maps the mode onto two bits: Off clears both, On sets c_JRX only, and Dos sets both
            // c_JRX and c_UJY, which IsAutoWrapEnabled and IsDosAutoWrap read.
            set
            {
                _autoWrapMode = value;
                SetModeFlag(c_CQX.c_JRX, value != AutoWrapMode.Off);
                SetModeFlag(c_CQX.c_UJY, value == AutoWrapMode.Dos);
            }
        }

        [DefaultValue(AutoWrapMode.On)]
        [Description("Gets or sets the backspace wrap mode value - defines the behavior of backspace when the cursor is at the first column.")]
        public AutoWrapMode BackspaceWrapMode
        {
            get { return _backspaceWrapMode; }
            set { _backspaceWrapMode = value; }
        }

        [Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
        [DefaultValue(DefaultBreakSequence)]
        public BreakSequence BreakSequence
        {
            get { return _breakSequence; }
            set { _breakSequence = value; }
        }

        [Description("Color scheme.")]
        [DefaultValue(DefaultColorScheme)]
        public TerminalColorScheme ColorScheme
        {
            get { return _colorScheme; }
            set
            {
                // The version moves only on a real change, so assigning the current scheme leaves
                // ColorVersion unchanged.
                if (_colorScheme != value)
                {
                    _colorVersion++;
                }
                _colorScheme = value;
            }
        }

        /// <summary>
        /// Color selects one of slots 0 to 6. PaletteIndex is only checked to be non-negative; no
        /// upper bound is enforced here. The array is copied before validation, so even a call that
        /// throws leaves the instance with its own array. A successful call bumps the version even
        /// when the stored value is unchanged.
        /// </summary>
        public void SetSchemeColor(SchemeColorName color, int paletteIndex)
        {
            if (_schemeColors == null)
            {
                // Always clone this array because it may be overriden
                _schemeColors = (int[]) DefaultSchemeColors.Clone();
            }

            int index = (int) color;
            if (index < 0 || index >= _schemeColors.Length)
            {
                throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
            }

            if (paletteIndex < 0)
            {
                throw new ArgumentOutOfRangeException("paletteIndex", paletteIndex, "Argument is out of range of valid values.");
            }

            _schemeColors[index] = paletteIndex;
            _colorVersion++;
        }

        /// <summary>
        /// Also creates the per-instance array, so a read on a new instance returns the matching
        /// DefaultSchemeColors entry.
        /// </summary>
        public int GetSchemeColor(SchemeColorName color)
        {
            if (_schemeColors == null)
            {
                // Always clone this array because it may be overriden
                _schemeColors = (int[]) DefaultSchemeColors.Clone();
            }

            int index = (int) color;
            if (index < 0 || index >= _schemeColors.Length)
            {
                throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
            }
            return _schemeColors[index];
        }

        internal int ColorVersion
        {
            get { return _colorVersion; }
        }

        /// <summary>
        /// Explicit attributes map straight to styles. When blinking, the Italic, Bold and
        /// Underline bits of BlinkingText add further styles. For example, blinking=true with
        /// nothing else set, and BlinkingText containing Bold, gives FontStyle.Bold. Other
        /// BlinkingText bits have no effect here.
        /// </summary>
        internal FontStyle GetFontStyle(bool italic, ConsoleUnderline underline, bool bold, bool blinking)
        {
            FontStyle style = FontStyle.Regular;
            if (italic)
            {
                style |= FontStyle.Italic;
            }
            if (underline != ConsoleUnderline.None)
            {
                style |= FontStyle.Underline;
            }
            if (bold)
            {
                style |= FontStyle.Bold;
            }
            if (blinking)
            {
                if ((BlinkingText & BlinkingText.Italic) == BlinkingText.Italic)
                {
                    style |= FontStyle.Italic;
                }
                if ((BlinkingText & BlinkingText.Bold) == BlinkingText.Bold)
                {
                    style |= FontStyle.Bold;
                }
                if ((BlinkingText & BlinkingText.Underline) == BlinkingText.Underline)
                {
                    style |= FontStyle.Underline;
                }
            }
            return style;
        }

        /// <summary>
        /// On entry, foreColor and backColor are the cell's palette indexes. They are used only to
        /// decide whether to swap, then replaced by indexes chosen from the scheme, and fontStyle
        /// comes from GetFontStyle.
        /// </summary>
        internal void GetColors(TerminalColorPalette palette,
            bool italic, ConsoleUnderline underline, bool bold, bool blinking,
            ref int foreColor, ref int backColor, out FontStyle fontStyle)
        {
            if (_schemeColors == null)
            {
                // Always clone this array because it may be overriden
                _schemeColors = (int[]) DefaultSchemeColors.Clone();
            }

            fontStyle = GetFontStyle(italic, underline, bold, blinking);
            Color fore = palette.GetColor(foreColor);
            Color back = palette.GetColor(backColor);
            // Channels are weighted 100, 120 and 90. For example, a black foreground scores 0 and
            // a white background scores 255*310 = 79050, so swap is true and the chosen colors are
            // exchanged at the end. The swap uses the incoming colors, not the scheme's.
            int foreBrightness = fore.R * 100 + fore.G * 120 + fore.B * 90;
            int backBrightness = back.R * 100 + back.G * 120 + back.B * 90;
            bool swap = foreBrightness < backBrightness;

            // Later assignments win, so bold beats underline and underline beats italic. For
            // example, italic with a single underline ends with slot 5, and adding bold gives slot
            // 2.
            if (_colorScheme == TerminalColorScheme.Custom)
            {
                backColor = _schemeColors[0];
                foreColor = _schemeColors[1];
                if (italic)
                {
                    foreColor = _schemeColors[4];
                }

                if (underline == ConsoleUnderline.Single)
                {
                    foreColor = _schemeColors[5];
                }
                else if (underline == ConsoleUnderline.Double)
                {
                    foreColor = _schemeColors[6];
                }

                if (bold)
                {
                    foreColor = _schemeColors[2];
                }
            }
            else
            {
                // Here the background is index 0, and the foreground is 15 when any attribute
                // applies or 7 otherwise. For example, a bold cell whose original foreground was
                // darker than its background ends with fore 0 and back 15.
                backColor = 0;
                if (italic || underline != ConsoleUnderline.None || bold)
                {
                    foreColor = 15;
                }
                else
                {
                    foreColor = 7;
                }
            }
            if (swap)
            {
                int temp = foreColor;
                foreColor = backColor;
                backColor = temp;
            }
        }


        internal void ClearKeySequences()
        {
            if (_keySequences != null)
            {
                _keySequences.Clear();
            }
        }

        /// <summary>
        /// A null sequence removes the entry for that key and modifier pair. Any other string adds
        /// or replaces it, and the table is created even for a removal.
        /// </summary>
        internal void SetKeySequence(ConsoleKey key, ConsoleModifiers modifiers, string sequence)
        {
            if (_keySequences == null)
            {
                _keySequences = new Hashtable();
            }
            if (sequence == null)
            {
                _keySequences.Remove(GetKeyCode(key, modifiers));
                return;
            }
            _keySequences[GetKeyCode(key, modifiers)] = sequence;
        }

        internal string GetKeySequence(ConsoleKey key, ConsoleModifiers modifiers)
        {
            if (_keySequences == null)
            {
                return null;
            }
            return _keySequences[GetKeyCode(key, modifiers)] as string;
        }

        /// <summary>
        /// The key is shifted left 3 bits so the modifier flags (Alt 1, Shift 2, Control 4) fit in
        /// the low bits. For example, ConsoleKey.A (65) with Control gives 520 | 4 = 524, so each
        /// key and modifier pair gets its own code.
        /// </summary>
        private int GetKeyCode(ConsoleKey key, ConsoleModifiers modifiers)
        {
            return unchecked ((int)key << 3) | (int)modifiers;
        }

        #region Options

        [DefaultValue(false)]
        [Description("Enables or disables local echo.")]
        public bool LocalEcho
        {
            get { return _localEcho; }
            set { _localEcho = value; }
        }

        [DefaultValue(DefaultNewLineType)]
        [Description("Gets or sets a new line sequence for outgoing data.")]
        public TerminalNewLineType NewLineType
        {
            get { return _newLineType; }
            set { _newLineType = value; }
        }

        [DefaultValue(DefaultBackspaceKey)]
        [Description("Gets or sets a Backspace key sequence for outgoing data.")]
        public TerminalBackspaceKey BackspaceKey
        {
            get { return _backspaceKey; }
            set { _backspaceKey = value; }
        }

        [DefaultValue(DefaultCursorKeys)]
        [Description("Gets or sets an initial cursor key mode.")]
        public TerminalCursorKeys CursorKeys
        {
            get { return _cursorKeys; }
            set
            {
                _cursorKeys = value;
                SetModeFlag(c_CQX.c_GRX,
                    value == TerminalCursorKeys.Application);
            }
        }

        [DefaultValue(false)]
        [Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.")]
        public bool IgnoreCursorKeysModeRequests
        {
            get { return _ignoreCursorKeysModeRequests; }
            set { _ignoreCursorKeysModeRequests = value; }
        }

        [DefaultValue(DefaultHomeAndEndKeys)]
        [Description("Gets or sets the behavior of Home and End keys. When set to HomeEndKeysMode.Standard, the actual behavior is determined by the FunctionKeysMode property.")]
        public TerminalHomeAndEndKeys HomeAndEndKeys
        {
            get { return _homeAndEndKeys; }
            set { _homeAndEndKeys = value; }
        }

        [DefaultValue(DefaultKeysMode)]
        [Description("Gets or sets the behavior of function keys that include F1-F20, Insert, Delete, Home, End, Page Up and Page Down. The HomeEndKeysMode takes precedence for the behavior of Home and End keys unless set to HomeEndKeysMode.Standard.")]
        public TerminalKeysMode KeysMode
        {
            get { return _keysMode; }
            set { _keysMode = value; }
        }

        [Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
        [DefaultValue(false)]
        public bool ImplicitCarriageReturn
        {
            get { return _implicitCarriageReturn; }
            set { _implicitCarriageReturn = value; }
        }

        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
        public bool NonDestructiveBackspace
        {
            get { return _nonDestructiveBackspace; }
            set { _nonDestructiveBackspace = value; }
        }

        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
        public bool IgnoreSubstitute
        {
            get { return _ignoreSubstitute; }
            set { _ignoreSubstitute = value; }
        }

        [DefaultValue(false)]
        [Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
        public bool PersistColor
        {
            get { return _persistColor; }
            set { _persistColor = value; }
        }

        [Description("Gets or sets the blinking text appearance.")]
        [DefaultValue(BlinkingText.LightBackColor)]
        public BlinkingText BlinkingText
        {
            get { return _blinkingText; }
            set { _blinkingText = value; }
        }

        [Description("Gets or sets the appearance of the sequence: CSI 1 m.")]
        [DefaultValue(SelectGraphicRendition1.Bold | SelectGraphicRendition1.LightColor)]
        public SelectGraphicRendition1 SelectGraphicRendition1
        {
            get { return _selectGraphicRendition1; }
            set { _selectGraphicRendition1 = value; }
        }

        [Description("Specifies how a terminal control display the cursor.")]
        [DefaultValue(TerminalCursorStyles.Underline)]
        public TerminalCursorStyles CursorStyle
        {
            get { return _cursorStyle; }
            set { _cursorStyle = value; }
        }

        #endregion

        #region Mode flags
        
        /// <summary>
        /// Sets or clears every bit in flag, so a combined mask is handled in one call.
        /// </summary>
        internal void SetModeFlag(c_CQX flag, bool value)
        {
            if (value)
            {
                _modeFlags |= flag;
                return;
            }
            _modeFlags &= ~flag;
        }

        internal bool IsAutoWrapEnabled
        {
            get { return (_modeFlags & c_CQX.c_JRX) != 0; }
        }

        internal bool IsDosAutoWrap
        {
            get { return (_modeFlags & c_CQX.c_UJY) != 0; }
        }

        /// <summary>
        /// Both On and Dos count as enabled. This is read from the field, not from _modeFlags.
        /// </summary>
        internal bool IsBackspaceWrapEnabled
        {
            get { return _backspaceWrapMode != AutoWrapMode.Off; }
        }

        internal bool IsRxvtHomeAndEnd
        {
            get { return _homeAndEndKeys == TerminalHomeAndEndKeys.Rxvt; }
        }

        // VT52 VT52A VT52-640 VT52+ ...
        private bool IsVt52Name(string name)
        {
            // Requires at least four characters, a case-insensitive "VT5" prefix and a digit
            // fourth. A fifth character, if present, must not be a digit. For example, "VT52",
            // "vt52a" and "VT52-640" match, while "VT520", "VT5" and "VT5x" do not.
            if (name.Length < 4 || !name.StartsWith("VT5", StringComparison.OrdinalIgnoreCase) || !Char.IsNumber(name, 3))
            {
                return false;
            }
            if (name.Length == 4)
            {
                return true;
            }
            return !Char.IsNumber(name, 4);
        }

        internal bool IsVt52
        {
            get
            {
                // True when the c_JQX bit is set, when the type is VT52, or when the type is
                // External and the name passes IsVt52Name.
                return (_modeFlags & c_CQX.c_JQX) != 0 ||
                    _terminalType == TerminalType.VT52 ||
                    (_terminalType == TerminalType.External && IsVt52Name(_terminalName));
            }
        }

        internal bool IsVt52Keys
        {
            // Unlike IsVt52, this ignores terminal type and name. Only the c_JQX bit or a Vt52
            // keys mode count.
            get { return (_modeFlags & c_CQX.c_JQX) != 0 || _keysMode == TerminalKeysMode.Vt52; }
        }

        internal bool IsApplicationCursorKeys
        {
            // When requests are ignored, this follows the CursorKeys setting and ignores later
            // changes to the mode flag.
            get { return _ignoreCursorKeysModeRequests ? _cursorKeys == TerminalCursorKeys.Application : (_modeFlags & c_CQX.c_GRX) != 0; }
        }

        /// <summary>
        /// Only CrLf gives two characters. Every other NewLineType value, including the default Cr,
        /// gives "\r".
        /// </summary>
        internal string GetNewLine()
        {
            if (_newLineType == TerminalNewLineType.CrLf)
            {
                return "\r\n";
            }
            return "\r";
        }
       
        #endregion
    }
}
