/*
 * Holds one terminal's configuration: encoding, wrap, key, newline, color and font rules, plus
 * per-key command mappings. Several public setters also switch bits in a private TerminalModes
 * set, and internal read-only properties combine those bits with stored values to answer questions
 * such as whether VT52 behavior or application cursor keys apply. Attach hands the instance to its
 * first caller and a Clone to each later one. Color changes raise a counter read through
 * ColorVersion, and GetColors turns a foreground and background pair into scheme palette indexes.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Drawing;
using ComponentPro.Net.Terminal;

/// <summary>
/// Serializable, with _inUse marked NonSerialized so a deserialized copy starts out unattached.
/// </summary>
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
internal sealed class TerminalSettings : ICloneable {
    /// <summary>
    /// Defaults named by the DefaultValue attributes below; only some are also assigned in field
    /// initializers or the constructor, and the remaining fields start at their type's zero value.
    /// </summary>
    internal const string DefaultTerminalName = "cpterm";
    internal const TerminalType DefaultTerminalType = TerminalType.Ansi;
    private const AutoWrapMode DefaultAutoWrapMode = AutoWrapMode.On;
    private const AutoWrapMode DefaultBackspaceWrapMode = AutoWrapMode.On;
    private const TerminalNewLineType DefaultNewLineType = TerminalNewLineType.Cr;
    private const TerminalBackspaceKey DefaultBackspaceKey = TerminalBackspaceKey.Backspace;
    private const TerminalCursorKeys DefaultCursorKeys = TerminalCursorKeys.Normal;
    internal const bool DefaultIgnoreCursorKeysModeChange = false;
    private const TerminalHomeAndEndKeys DefaultHomeAndEndKeys = TerminalHomeAndEndKeys.Standard;
    private const TerminalKeysMode DefaultFunctionKeys = TerminalKeysMode.EscNumberWithControlKeys;
    internal const bool DefaultImplicitCr = false;
    internal const bool DefaultTreatDelAsBackspace = false;
    internal const bool DefaultIgnoreSubstitute = false;
    internal const bool DefaultLocalEcho = false;
    internal const BlinkingText DefaultBlinkingText = BlinkingText.LightBackColor;
    private const SelectGraphicRendition1 DefaultSgr1 = SelectGraphicRendition1.LightColor | SelectGraphicRendition1.Bold;
    private const bool DefaultPersistPenColor = false;
    internal const TerminalColorScheme DefaultColorScheme = TerminalColorScheme.Color;
    internal const BreakSequence DefaultBreakSequence = BreakSequence.Default;

    private string _terminalName = DefaultTerminalName;

    private bool _localEcho;
    private TerminalNewLineType _newLineType;
    private TerminalBackspaceKey _backspaceKey;
    private TerminalCursorKeys _cursorKeys;
    private bool _ignoreCursorKeysModeChange;
    private TerminalHomeAndEndKeys _homeAndEndKeys;
    private TerminalKeysMode _functionKeys;
    private AutoWrapMode _autoWrapMode = AutoWrapMode.On;
    private TerminalType _terminalType;
    private bool _implicitCr;
    private bool _treatDelAsBackspace;
    private bool _ignoreSubstitute;
    private AutoWrapMode _backspaceWrapMode = AutoWrapMode.On;
    private TerminalColorScheme _colorScheme;
    private TerminalModes _modes;
    private BreakSequence _breakSequence;
    /// <summary>
    /// Set by Attach once the instance has been handed out; Clone clears it on the copy.
    /// </summary>
    [NonSerialized]
    private bool _inUse;
    private Encoding _encoding;
    /// <summary>
    /// Palette index per SchemeColorName position; null until first needed, then filled with a copy
    /// of DefaultSchemeColors so the shared static array is never written.
    /// </summary>
    private int[] _schemeColors;
    /// <summary>
    /// Raised by SetSchemeColor and by a ColorScheme change; comparing two readings of ColorVersion
    /// tells whether color settings changed between them.
    /// </summary>
    private int _colorVersion;
    /// <summary>
    /// Maps keys built by GetKeyMappingKey to command strings; created on the first SetKeyMapping.
    /// </summary>
    private Hashtable _keyMappings;
    private bool _persistPenColor;
    private BlinkingText _blinkingText = BlinkingText.LightBackColor;
    private SelectGraphicRendition1 _sgr1 = SelectGraphicRendition1.LightColor | SelectGraphicRendition1.Bold;
    private TerminalCursorStyles _cursorStyle;
    /// <summary>
    /// AutoWrap and CursorKeys go through their setters rather than the fields so the matching
    /// TerminalModes bits in _modes are set too; Encoding goes through its setter, which rejects
    /// null.
    /// </summary>
    public TerminalSettings() {
        Encoding = c_L.c_XPB("iso-8859-1");
        AutoWrap = AutoWrapMode.On;
        CursorKeys = TerminalCursorKeys.Normal;
    }
    object ICloneable.Clone() {
        return Clone();
    }
    /// <summary>
    /// MemberwiseClone copies every field by reference, so the mutable ones are then replaced with
    /// copies: the encoding, the scheme color array and the key mapping table, whose shallow copy
    /// suffices because it only ever holds strings. The copy is marked unattached so it can itself
    /// be attached.
    /// </summary>
    public TerminalSettings Clone() {
        TerminalSettings c = (TerminalSettings)MemberwiseClone();
        c._inUse = false;
        c._encoding = (Encoding)_encoding.Clone();
        c._schemeColors = _schemeColors == null ? null : (int[])_schemeColors.Clone();
        c._keyMappings = _keyMappings == null ? null : (Hashtable)_keyMappings.Clone();
        return c;
    }
    /// <summary>
    /// The first call marks this instance in use and returns it; every later call returns a fresh
    /// unattached clone, so with two terminals given the same settings object, the first works on
    /// the original and the second on a copy. No member clears _inUse on this instance again.
    /// </summary>
    internal TerminalSettings Attach() {
        if (_inUse) {
            return Clone();
        }
        _inUse = true;
        return this;
    }

    [DefaultValue(DefaultTerminalName)]
    [Description("Gets or sets the terminal name.")]
    public string TerminalName {
        get { return _terminalName; }
        // Null is rejected; the name also feeds Vt52Mode when TerminalType is Ansi.
        set {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            _terminalName = value;
        }
    }

    [DefaultValue(DefaultTerminalType)]
    [Description("Gets or sets the terminal type.")]
    public TerminalType TerminalType {
        get { return _terminalType; }
        set { _terminalType = value; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public Encoding Encoding {
        get { return _encoding; }
        set {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            if (ReferenceEquals(_encoding, value)) {
                return;    //be efficient!
            }
            _encoding = value;
        }
    }

    [Description("Gets or sets the auto wrap mode value - defines the behavior of a character received when the cursor is at the last column.")]
    [DefaultValue(DefaultAutoWrapMode)]
    public AutoWrapMode AutoWrap {
        get { return _autoWrapMode; }
        // Keeps the enum and two mode bits in step: On sets AutoWrap and clears DosWrap, Dos sets
        // both, Off clears both.
        set {
            _autoWrapMode = value;
            SetMode(TerminalModes.AutoWrap, (value != AutoWrapMode.Off));
            SetMode(TerminalModes.DosWrap, value == AutoWrapMode.Dos);
        }
    }

    [DefaultValue(DefaultBackspaceWrapMode)]
    [Description("Gets or sets the backspace wrap mode value - defines the behavior of backspace when the cursor is at the first column.")]
    public AutoWrapMode BackspaceWrap {
        get { return _backspaceWrapMode; }
        set { _backspaceWrapMode = value; }
    }
    [DefaultValue(DefaultBreakSequence)]
    [Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
    public BreakSequence BreakSequence {
        get { return _breakSequence; }
        set { _breakSequence = value; }
    }
    [DefaultValue(DefaultColorScheme)]
    [Description("Color scheme.")]
    public TerminalColorScheme ColorScheme {
        get { return _colorScheme; }
        // Counts as a color change only when the value differs, so reassigning the same scheme
        // leaves ColorVersion alone.
        set {
            if (_colorScheme != value) {
                _colorVersion++;
            }
            _colorScheme = value;
        }
    }
    /// <summary>
    /// Color must index the seven-entry scheme array, i.e. 0 through 6, and negative palette
    /// indexes are rejected. Each successful call bumps ColorVersion, even when the stored value
    /// was already equal.
    /// </summary>
    public void SetSchemeColor(SchemeColorName color, int paletteIndex) {
        if (_schemeColors == null) {
            _schemeColors = (int[])DefaultSchemeColors.Clone();
        }
        int c = (int)color;
        if (c < 0 || c >= _schemeColors.Length) {
            throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
        }
        if (paletteIndex < 0) {
            throw new ArgumentOutOfRangeException("paletteIndex", paletteIndex, "Argument is out of range of valid values.");
        }
        _schemeColors[c] = paletteIndex;
        _colorVersion++;
    }
    public int GetSchemeColor(SchemeColorName color) {
        // Reading also allocates the per-instance array on first use.
        if (_schemeColors == null) {
            _schemeColors = (int[])DefaultSchemeColors.Clone();
        }
        int c = (int)color;
        if (c < 0 || c >= _schemeColors.Length) {
            throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
        }
        return _schemeColors[c];
    }
    internal int ColorVersion {
        get { return _colorVersion; }
    }
    /// <summary>
    /// Each attribute adds its own style, and for blinking text each of the Italic, Bold and
    /// Underline flags present in BlinkingTextAppearance adds that style as well; e.g. blinking
    /// plain text with an appearance of only Bold comes out Bold.
    /// </summary>
    internal FontStyle GetFontStyle(bool italic, ConsoleUnderline underline, bool bold, bool blinking) {
        FontStyle c = FontStyle.Regular;
        if (italic) {
            c |= FontStyle.Italic;
        }
        if (underline != ConsoleUnderline.None) {
            c |= FontStyle.Underline;
        }
        if (bold) {
            c |= FontStyle.Bold;
        }
        if (blinking) {
            if ((BlinkingTextAppearance & BlinkingText.Italic) == BlinkingText.Italic) {
                c |= FontStyle.Italic;
            }
            if ((BlinkingTextAppearance & BlinkingText.Bold) == BlinkingText.Bold) {
                c |= FontStyle.Bold;
            }
            if ((BlinkingTextAppearance & BlinkingText.Underline) == BlinkingText.Underline) {
                c |= FontStyle.Underline;
            }
        }
        return c;
    }
    /// <summary>
    /// The incoming foreColor and backColor are palette indexes used only to decide the swap below;
    /// both are then overwritten with scheme indexes. With Custom, background comes from slot 0 and
    /// foreground from slot 1, then italic picks slot 4, single or double underline slot 5 or 6,
    /// and bold slot 2, each later test overriding the earlier, so bold underlined text gets slot
    /// 2. Any other scheme gives background 0 and foreground 15 for italic, underline or bold, else
    /// 7. Blinking only affects fontStyle.
    /// </summary>
    internal void GetColors(TerminalColorPalette palette, bool italic, ConsoleUnderline underline, bool bold, bool blinking, ref int foreColor, ref int backColor, out FontStyle fontStyle) {
        if (_schemeColors == null) {
            _schemeColors = (int[])DefaultSchemeColors.Clone();
        }
        fontStyle = GetFontStyle(italic, underline, bold, blinking);
        Color cFore = palette.GetColor(foreColor);
        Color cBack = palette.GetColor(backColor);
        // Weighted brightness of each color: white scores 255 * 310 = 79050, black scores 0.
        int iScore = (cFore.R * 100 + cFore.G * 120 + cFore.B * 90);
        int iScore2 = (cBack.R * 100 + cBack.G * 120 + cBack.B * 90);
        // A foreground darker than its background flips the result; e.g. black on white gives 0 <
        // 79050, so the chosen scheme colors are swapped.
        bool bSwap = iScore < iScore2;
        if (_colorScheme == TerminalColorScheme.Custom) {
            backColor = (_schemeColors[0]);
            foreColor = _schemeColors[1];
            if (italic) {
                foreColor = _schemeColors[4];
            }
            if (underline == ConsoleUnderline.Single) {
                foreColor = _schemeColors[5];
            }
            else if (underline == ConsoleUnderline.Double) {
                foreColor = _schemeColors[6];
            }
            if (bold) {
                foreColor = _schemeColors[2];
            }
        }
        else {
            backColor = 0;
            if (italic || underline != ConsoleUnderline.None || bold) {
                foreColor = 15;
            }
            else {
                foreColor = 7;
            }
        }
        if (bSwap) {
            int iTmp = foreColor;
            foreColor = backColor;
            backColor = iTmp;
        }
    }

    /// <summary>
    /// One palette index per scheme slot; GetColors reads slot 0 as background, 1 as plain text, 2
    /// bold, 4 italic, 5 single and 6 double underline.
    /// </summary>
    private static readonly int[] DefaultSchemeColors = new int[] {
        0,
        7,
        14,
        8,
        11,
        9,
        9,
    };

    /// <summary>
    /// Empties the table but keeps it allocated; does nothing when no mapping was ever set.
    /// </summary>
    internal void ClearKeyMappings() {
        if (_keyMappings != null) {
            _keyMappings.Clear();
        }
    }
    /// <summary>
    /// A null command removes the mapping; any other value adds or replaces the entry for this key
    /// and modifier pair.
    /// </summary>
    internal void SetKeyMapping(ConsoleKey key, ConsoleModifiers modifiers, string command) {
        if (_keyMappings == null) {
            _keyMappings = new Hashtable();
        }
        if (command == null) {
            _keyMappings.Remove(GetKeyMappingKey(key, modifiers));
        }
        else {
            _keyMappings[GetKeyMappingKey(key, modifiers)] = command;
        }
    }
    /// <summary>
    /// Returns null when nothing is mapped for the pair or no table exists yet.
    /// </summary>
    internal string GetKeyMapping(ConsoleKey key, ConsoleModifiers modifiers) {
        if (_keyMappings == null) {
            return null;
        }
        return _keyMappings[GetKeyMappingKey(key, modifiers)] as string;
    }
    /// <summary>
    /// Packs key and modifiers into one int: ConsoleModifiers uses Alt 1, Shift 2 and Control 4,
    /// which fit the low three bits, so ConsoleKey.A (65) with Control gives 65 &lt;&lt; 3 | 4 =
    /// 524.
    /// </summary>
    private int GetKeyMappingKey(ConsoleKey key, ConsoleModifiers modifiers) {
        return ((int)key << 3) | (int)modifiers;
    }
    [DefaultValue(DefaultLocalEcho)]
    [Description("Enables or disables local echo.")]
    public bool LocalEcho {
        get { return _localEcho; }
        set { _localEcho = value; }
    }
    [DefaultValue(DefaultNewLineType)]
    [Description("Gets or sets a new line sequence for outgoing data.")]
    public TerminalNewLineType NewLine {
        get { return _newLineType; }
        set { _newLineType = value; }
    }
    [DefaultValue(DefaultBackspaceKey)]
    [Description("Gets or sets a Backspace key sequence for outgoing data.")]
    public TerminalBackspaceKey BackspaceKey {
        get { return _backspaceKey; }
        set { _backspaceKey = value; }
    }
    [DefaultValue(DefaultCursorKeys)]
    [Description("Gets or sets an initial cursor key mode.")]
    public TerminalCursorKeys CursorKeys {
        get { return _cursorKeys; }
        // Only Application sets the ApplicationCursorKeys bit; any other value clears it.
        set {
            _cursorKeys = value;
            SetMode(TerminalModes.ApplicationCursorKeys, value == TerminalCursorKeys.Application);
        }
    }
    [Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.")]
    [DefaultValue(DefaultIgnoreCursorKeysModeChange)]
    public bool IgnoreCursorKeysModeChange {
        get { return _ignoreCursorKeysModeChange; }
        set { _ignoreCursorKeysModeChange = value; }
    }
    [DefaultValue(DefaultHomeAndEndKeys)]
    [Description("Gets or sets the behavior of Home and End keys. When set to HomeEndKeysMode.Standard, the actual behavior is determined by the FunctionKeysMode property.")]
    public TerminalHomeAndEndKeys HomeAndEndKeys {
        get { return _homeAndEndKeys; }
        set { _homeAndEndKeys = value; }
    }
    [Description("Gets or sets the behavior of function keys that include F1-F20, Insert, Delete, Home, End, Page Up and Page Down. The HomeEndKeysMode takes precedence for the behavior of Home and End keys unless set to HomeEndKeysMode.Standard.")]
    [DefaultValue(DefaultFunctionKeys)]
    public TerminalKeysMode FunctionKeys {
        get { return _functionKeys; }
        set { _functionKeys = value; }
    }

    [Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
    [DefaultValue(DefaultImplicitCr)]
    public bool ImplicitCr {
        get { return _implicitCr; }
        set { _implicitCr = value; }
    }
    [DefaultValue(DefaultTreatDelAsBackspace)]
    [Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
    public bool TreatDelAsBackspace {
        get { return _treatDelAsBackspace; }
        set { _treatDelAsBackspace = value; }
    }
    [DefaultValue(DefaultIgnoreSubstitute)]
    [Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
    public bool IgnoreSubstitute {
        get { return _ignoreSubstitute; }
        set { _ignoreSubstitute = value; }
    }
    [DefaultValue(DefaultPersistPenColor)]
    [Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
    public bool PersistPenColor {
        get { return _persistPenColor; }
        set { _persistPenColor = value; }
    }
    [Description("Gets or sets the blinking text appearance.")]
    [DefaultValue(DefaultBlinkingText)]
    public BlinkingText BlinkingTextAppearance {
        get { return _blinkingText; }
        set { _blinkingText = value; }
    }
    [DefaultValue(DefaultSgr1)]
    [Description("Gets or sets the appearance of the sequence: CSI 1 m.")]
    public SelectGraphicRendition1 Sgr1Appearance {
        get { return _sgr1; }
        set { _sgr1 = value; }
    }
    [Description("Specifies how a terminal control display the cursor.")]
    [DefaultValue(TerminalCursorStyles.Underline)]
    public TerminalCursorStyles CursorStyle {
        get { return _cursorStyle; }
        set { _cursorStyle = value; }
    }

    /// <summary>
    /// Sets or clears the given bits, which may be several combined flags; all other bits stay as
    /// they were.
    /// </summary>
    internal void SetMode(TerminalModes mode, bool enabled) {
        if (enabled) {
            _modes |= mode;
        }
        else {
            _modes = (TerminalModes)((int)_modes & (~(int)mode));
        }
    }
    internal bool AutoWrapEnabled {
        get { return (_modes & TerminalModes.AutoWrap) != 0; }
    }
    internal bool DosWrapEnabled {
        get { return (_modes & TerminalModes.DosWrap) != 0; }
    }
    /// <summary>
    /// Dos counts as enabled too; unlike AutoWrap, this reads the stored enum and has no mode bit.
    /// </summary>
    internal bool BackspaceWrapEnabled {
        get {
            return _backspaceWrapMode != AutoWrapMode.Off;
        }
    }
    internal bool RxvtHomeAndEndKeys {
        get { return _homeAndEndKeys == TerminalHomeAndEndKeys.Rxvt; }
    }

    /// <summary>
    /// Matches VT5 in any case followed by a digit, either ending there or followed by a non-digit:
    /// VT52 and vt52-color match, while VT520, VT5x and VT5 do not.
    /// </summary>
    private bool IsVt52Name(string name) {
        if (name.Length < 4 || !name.StartsWith("VT5", StringComparison.OrdinalIgnoreCase) || !char.IsNumber(name, 3)) {
            return false;
        }
        if (name.Length == 4) {
            return true;
        }
        return !char.IsNumber(name, 4);
    }

    /// <summary>
    /// True when the Vt52 mode bit is set, the type is VT52, or the type is Ansi and the name
    /// passes IsVt52Name; the default name cpterm does not.
    /// </summary>
    internal bool Vt52Mode {
        get { return (_modes & TerminalModes.Vt52) != 0 || _terminalType == TerminalType.VT52 || (_terminalType == TerminalType.Ansi && IsVt52Name(_terminalName)); }
    }
    /// <summary>
    /// Unlike Vt52Mode, the terminal type and name play no part here.
    /// </summary>
    internal bool Vt52Keys {
        get { return (_modes & TerminalModes.Vt52) != 0 || _functionKeys == TerminalKeysMode.Vt52; }
    }
    internal bool ApplicationCursorKeys {
        // When IgnoreCursorKeysModeChange is set, this follows the CursorKeys setting and
        // ignores later changes to the mode bit.
        get { return _ignoreCursorKeysModeChange ? _cursorKeys == TerminalCursorKeys.Application : (_modes & TerminalModes.ApplicationCursorKeys) != 0; }
    }
    /// <summary>
    /// CrLf gives CR LF; every other NewLine value gives a lone CR.
    /// </summary>
    internal string GetNewLine() {
        if (_newLineType == TerminalNewLineType.CrLf) {
            return "\r\n";
        }
        return "\r";
    }
}
