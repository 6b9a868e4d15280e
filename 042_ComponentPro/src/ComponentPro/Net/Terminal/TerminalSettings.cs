using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
namespace ComponentPro.Net.Terminal
{
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    internal partial class TerminalSettings : ICloneable
    {
        internal const string DefaultTerminalName = "xterm";
        internal const TerminalType DefaultTerminalType = TerminalType.Ansi;
        internal const AutoWrapMode DefaultAutoWrap = AutoWrapMode.On;
        internal const TerminalBackspaceKey DefaultBackspaceKey = TerminalBackspaceKey.Backspace;
        internal const AutoWrapMode DefaultBackspaceWrap = AutoWrapMode.On;
        internal const BlinkingText DefaultBlinkingText = BlinkingText.LightBackColor;
        internal const BreakSequence DefaultBreakSequence = BreakSequence.Default;
        internal const TerminalColorScheme DefaultColorScheme = TerminalColorScheme.Color;
        internal const TerminalCursorKeys DefaultCursorKeys = TerminalCursorKeys.Normal;
        internal const bool DefaultDelAsBackspace = false;
        internal const TerminalKeysMode DefaultKeysMode = TerminalKeysMode.CommonAlternative;
        internal const TerminalHomeAndEndKeys DefaultHomeAndEndKeys = TerminalHomeAndEndKeys.Standard;
        internal const bool DefaultIgnoreCursorKeyModeChange = false;
        internal const bool DefaultIgnoreSubstitute = false;
        internal const bool DefaultImplicitCr = false;
        internal const bool DefaultLocalEcho = false;
        internal const TerminalNewLineType DefaultNewLineType = TerminalNewLineType.Cr;
        internal const bool DefaultPersistColor = false;
        private static readonly int[] DefaultSchemeColors = new int[]
            {
                0,
                7,
                14,
                8,
                11,
                9,
                9
            };
        private TerminalBackspaceKey backspaceKey;
        private BreakSequence breakSequence;
        [NonSerialized]
        private Dictionary<char, int> charCodes;
        private TerminalColorScheme colorScheme;
        private int? columns;
        private string encodingName;
        private TerminalCursorKeys cursorKeys;
        [NonSerialized]
        private Encoding encoding;
        private bool? encodingIsEightBit;
        private bool delAsBackspace;
        private TerminalKeysMode keysMode;
        private TerminalHomeAndEndKeys homeAndEndKeys;
        private bool ignoreCursorKeyModeChange;
        private bool ignoreSubstitute;
        private bool implicitCr;
        private Hashtable keyMappings;
        private bool localEcho;
        private TerminalModes modes;
        private TerminalNewLineType newLineType;
        [NonSerialized]
        private bool inUse;
        private bool persistColor;
        private string remoteCommand;
        private int? rows;
        private int[] schemeColors;
        private int schemeVersion;
        private bool sendCrAsCrNul;
        private TerminalType terminalType;
        private TerminalCursorStyles cursorStyles;
        private AutoWrapMode autoWrap;
        private AutoWrapMode backspaceWrap;
        private BlinkingText blinkingText;
        private SelectGraphicRendition1 selectGraphicRendition1;
        private string terminalName;
        internal int GetCharCode(char ch)
        {
            int code;
            // Non-eight-bit encodings skip the map entirely and send the UTF-16 code unit as is.
            if (!this.get_EncodingIsEightBit()) {
                return (int)ch;
            }
            // The reverse map is built lazily and dropped whenever Encoding is set, so it always
            // matches the current encoding.
            if (this.charCodes == null) {
                this.charCodes = new Dictionary<char, int>();
                char[] chars = new char[256];
                EncodingHelper.GetSingleByteChars(this.GetEncoding(), chars);
                for (int index = 0; index < 256; index++) {
                    char mapped = chars[index];
                    // Only bytes whose char differs from the byte value are stored; unmapped chars
                    // fall back to their own code below. The first byte producing a char wins when
                    // several bytes decode to the same char.
                    if (mapped != index && !this.charCodes.ContainsKey(mapped)) {
                        this.charCodes.Add(mapped, index);
                    }
                }
            }
            // Chars absent from the map are returned as their own code, which is only meaningful
            // below 256.
            if (!this.charCodes.TryGetValue(ch, out code)) {
                code = (int)ch;
            }
            return code;
        }
        internal void ClearKeyMappings()
        {
            if (this.keyMappings == null) {
                return;
            }
            this.keyMappings.Clear();
        }
        public TerminalSettings Clone()
        {
            // MemberwiseClone copies references, so the encoding, scheme colours and key mappings
            // are replaced below to keep the copy from sharing mutable state; charCodes is still
            // shared but is only rebuilt, never edited in place.
            TerminalSettings settings = (TerminalSettings)base.MemberwiseClone();
            // A clone is never marked in use, so it can be handed out by Acquire on the next call.
            settings.inUse = false;
            settings.encodingName = this.encodingName;
            settings.encoding = (Encoding)this.GetEncoding().Clone();
            settings.schemeColors = ((this.schemeColors == null) ? null : ((int[])this.schemeColors.Clone()));
            settings.keyMappings = ((this.keyMappings == null) ? null : ((Hashtable)this.keyMappings.Clone()));
            return settings;
        }
        /// <summary>
        /// The first caller gets this instance and marks it taken; every later caller gets a
        /// private copy, so two sessions never change one settings object.
        /// </summary>
        internal TerminalSettings Acquire()
        {
            if (this.inUse) {
                return this.Clone();
            }
            this.inUse = true;
            return this;
        }
        // colours for the screen renderer (TerminalPalette), built with the terminal controls
#if TERMINAL_SCREEN
        internal void GetColors(TerminalPalette palette, bool italic, ConsoleUnderline underline, bool bold, bool blink, ref int foreColor, ref int backColor, out FontStyle fontStyle)
        {
            // The defaults are copied, never shared, because SetSchemeColor writes into this
            // array.
            if (this.schemeColors == null) {
                this.schemeColors = (int[])DefaultSchemeColors.Clone();
            }
            fontStyle = this.GetFontStyle(italic, underline, bold, blink);
            if (this.colorScheme == TerminalColorScheme.Color) {
                return;
            }
            Color fore = palette.GetColor(foreColor);
            Color back = palette.GetColor(backColor);
            // Weighted brightness with green heaviest, e.g. pure white gives 255*310 = 79050 and
            // pure red 25500; only the comparison matters, not the scale.
            int foreBrightness = fore.R * 100 + fore.G * 120 + fore.B * 90;
            int backBrightness = back.R * 100 + back.G * 120 + back.B * 90;
            // Text darker than its background is treated as reverse video, and the chosen colours
            // are swapped at the end to keep that contrast.
            bool inverted = foreBrightness < backBrightness;
            if (this.colorScheme == TerminalColorScheme.Custom) {
                backColor = this.schemeColors[0];
                foreColor = this.schemeColors[1];
                // Later assignments win, so bold overrides underline, which overrides italic.
                if (italic) {
                    foreColor = this.schemeColors[4];
                }
                if (underline == ConsoleUnderline.Single) {
                    foreColor = this.schemeColors[5];
                } else if (underline == ConsoleUnderline.Double) {
                    foreColor = this.schemeColors[6];
                }
                if (bold) {
                    foreColor = this.schemeColors[2];
                }
            } else {
                // Outside the colour and custom schemes the palette is fixed: index 0 behind, 7 for
                // plain text and 15 for any emphasis.
                backColor = 0;
                if (!italic && underline == ConsoleUnderline.None && !bold) {
                    foreColor = 7;
                } else {
                    foreColor = 15;
                }
            }
            if (inverted) {
                int temp = foreColor;
                foreColor = backColor;
                backColor = temp;
            }
        }
#endif
        public int GetSchemeColor(SchemeColorName color)
        {
            if (this.schemeColors == null) {
                this.schemeColors = (int[])DefaultSchemeColors.Clone();
            }
            if ((int)color < 0 || (int)color >= this.schemeColors.Length) {
                throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
            }
            return this.schemeColors[(int)color];
        }
        internal FontStyle GetFontStyle(bool italic, ConsoleUnderline underline, bool bold, bool blink)
        {
            FontStyle style = FontStyle.Regular;
            if (italic) {
                style |= FontStyle.Italic;
            }
            if (underline != ConsoleUnderline.None) {
                style |= FontStyle.Underline;
            }
            if (bold) {
                style |= FontStyle.Bold;
            }
            if (blink) {
                // A blinking cell gets extra font styles from the BlinkingText flags; these only
                // add to the styles set above, never remove them.
                if ((this.blinkingText & BlinkingText.Italic) == BlinkingText.Italic) {
                    style |= FontStyle.Italic;
                }
                if ((this.blinkingText & BlinkingText.Bold) == BlinkingText.Bold) {
                    style |= FontStyle.Bold;
                }
                if ((this.blinkingText & BlinkingText.Underline) == BlinkingText.Underline) {
                    style |= FontStyle.Underline;
                }
            }
            return style;
        }
        private int GetKeyCode(ConsoleKey key, ConsoleModifiers modifiers)
        {
            // Packs the key above the modifier bits; this assumes modifiers fit in the low three
            // bits, otherwise two combinations could share a code.
            return (int)key << 3 | (int)modifiers;
        }
        internal string GetKeyMapping(ConsoleKey key, ConsoleModifiers modifiers)
        {
            if (this.keyMappings == null) {
                return null;
            }
            // The cast with as returns null both for a missing key and for a non-string entry.
            return this.keyMappings[this.GetKeyCode(key, modifiers)] as string;
        }
        internal string GetNewLine()
        {
            // Only CRLF adds LF; every other new-line type sends a bare CR.
            if (this.newLineType == TerminalNewLineType.CrLf) {
                return "\r\n";
            }
            return "\r";
        }
        private bool IsVT5xName(string name)
        {
            // Matches "VT5" plus exactly one digit, e.g. "vt52" or "VT52-x", but not "VT520".
            return name.Length >= 4 && name.StartsWith("VT5", StringComparison.OrdinalIgnoreCase) && char.IsNumber(name, 3) && (name.Length == 4 || !char.IsNumber(name, 4));
        }
        public void SetSchemeColor(SchemeColorName color, int paletteIndex)
        {
            if (this.schemeColors == null) {
                this.schemeColors = (int[])DefaultSchemeColors.Clone();
            }
            if ((int)color < 0 || (int)color >= this.schemeColors.Length) {
                throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
            }
            // Palette indexes run 0 to 255.
            if (paletteIndex < 0 || paletteIndex >= 256) {
                throw new ArgumentOutOfRangeException("paletteIndex", paletteIndex, "Argument is out of range of valid values.");
            }
            this.schemeColors[(int)color] = paletteIndex;
            // Bumping the version lets callers that cache colours tell the scheme has changed.
            this.schemeVersion++;
        }
        internal void SetKeyMapping(ConsoleKey key, ConsoleModifiers modifiers, string sequence)
        {
            if (this.keyMappings == null) {
                this.keyMappings = new Hashtable();
            }
            if (sequence == null) {
                // A null sequence removes the mapping instead of storing null.
                this.keyMappings.Remove(this.GetKeyCode(key, modifiers));
                return;
            }
            this.keyMappings[this.GetKeyCode(key, modifiers)] = sequence;
        }
        internal void SetMode(TerminalModes mode, bool enabled)
        {
            if (enabled) {
                this.modes |= mode;
                return;
            }
            // Clears only the given bits and leaves the other modes as they are.
            this.modes = (TerminalModes)(this.modes & ~mode);
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        [DefaultValue(AutoWrapMode.On)]
        [Description("Gets or sets the auto wrap mode value - defines the behavior of a character received when the cursor is at the last column.")]
        public AutoWrapMode AutoWrap {
            get {
                return this.autoWrap;
            }
            set {
                this.autoWrap = value;
                // Dos wrap implies auto wrap, so both mode bits are kept in line with the enum.
                this.SetMode(TerminalModes.AutoWrap, value != AutoWrapMode.Off);
                this.SetMode(TerminalModes.DosWrap, value == AutoWrapMode.Dos);
            }
        }
        [Description("Gets or sets a Backspace key sequence for outgoing data.")]
        [DefaultValue(TerminalBackspaceKey.Backspace)]
        public TerminalBackspaceKey BackspaceKey {
            get {
                return this.backspaceKey;
            }
            set {
                this.backspaceKey = value;
            }
        }
        [Description("Gets or sets the backspace wrap mode value - defines the behavior of backspace when the cursor is at the first column.")]
        [DefaultValue(AutoWrapMode.On)]
        public AutoWrapMode BackspaceWrap {
            get {
                return this.backspaceWrap;
            }
            set {
                this.backspaceWrap = value;
            }
        }
        [Description("Gets or sets the blinking text appearance.")]
        [DefaultValue(BlinkingText.LightBackColor)]
        public BlinkingText BlinkingText {
            get {
                return this.blinkingText;
            }
            set {
                this.blinkingText = value;
            }
        }
        [DefaultValue(BreakSequence.Default)]
        [Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
        public BreakSequence BreakSequence {
            get {
                return this.breakSequence;
            }
            set {
                this.breakSequence = value;
            }
        }
        [Description("Color scheme.")]
        [DefaultValue(TerminalColorScheme.Color)]
        public TerminalColorScheme ColorScheme {
            get {
                return this.colorScheme;
            }
            set {
                // The version is bumped only on a real change, so assigning the same scheme does
                // not invalidate cached colours.
                if (this.colorScheme == value) {
                    return;
                }
                this.colorScheme = value;
                this.schemeVersion++;
            }
        }
        [Description("Gets or sets the number of character columns. (Only applies to Ssh.StartScripting(TerminalConfig) and Ssh.StartVirtualTerminal(TerminalConfig) methods.")]
        [DefaultValue(null)]
        public int? Columns {
            get {
                return this.columns;
            }
            set {
                // A null value is checked against a default width of 80 but stored as null.
#if TERMINAL_EMULATOR
                VirtualTerminal.CheckScreen(value.GetValueOrDefault(80), 50);
#endif
                this.columns = value;
            }
        }
        [DefaultValue(TerminalCursorKeys.Normal)]
        [Description("Gets or sets an initial cursor key mode.")]
        public TerminalCursorKeys CursorKeys {
            get {
                return this.cursorKeys;
            }
            set {
                this.cursorKeys = value;
                // Only the Application value sets the mode bit; any other value clears it.
                this.SetMode(TerminalModes.ApplicationCursor, value == TerminalCursorKeys.Application);
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Encoding Encoding {
            get { return this.GetEncoding(); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // Reference comparison; an equal but distinct Encoding instance still resets the
                // cached state.
                if (this.encoding == value) {
                    return;
                }
                // The web name is kept for serialization because the Encoding field itself is not
                // serialized.
                this.encodingName = value.WebName;
                this.encoding = value;
                // Cached eight-bit flag and char map depend on the encoding and must be
                // recomputed.
                this.encodingIsEightBit = null;
                this.charCodes = null;
            }
        }
        internal bool get_EncodingIsEightBit()
        {
            if (!this.encodingIsEightBit.HasValue) {
                this.encodingIsEightBit = new bool?(EncodingHelper.IsEightBit(this.GetEncoding()));
            }
            return this.encodingIsEightBit.Value;
        }
        [Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
        [DefaultValue(false)]
        public bool DelAsBackspace {
            get {
                return this.delAsBackspace;
            }
            set {
                this.delAsBackspace = value;
            }
        }
        [Description("Gets or sets the behavior of function keys that include F1-F20, Insert, Delete, Home, End, Page Up and Page Down. The TerminalHomeAndEndKeys takes precedence for the behavior of Home and End keys unless set to TerminalHomeAndEndKeys.Standard.")]
        [DefaultValue(TerminalKeysMode.CommonAlternative)]
        public TerminalKeysMode KeysMode {
            get {
                return this.keysMode;
            }
            set {
                this.keysMode = value;
            }
        }
        [DefaultValue(TerminalHomeAndEndKeys.Standard)]
        [Description("Gets or sets the behavior of Home and End keys. When set to TerminalHomeAndEndKeys.Standard, the actual behavior is determined by the TerminalKeysMode property.")]
        public TerminalHomeAndEndKeys HomeAndEndKeys {
            get {
                return this.homeAndEndKeys;
            }
            set {
                this.homeAndEndKeys = value;
            }
        }
        [Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow."), DefaultValue(false)]
        public bool IgnoreCursorKeyModeChange {
            get {
                return this.ignoreCursorKeyModeChange;
            }
            set {
                this.ignoreCursorKeyModeChange = value;
            }
        }
        [Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
        [DefaultValue(false)]
        public bool IgnoreSubstitute {
            get {
                return this.ignoreSubstitute;
            }
            set {
                this.ignoreSubstitute = value;
            }
        }
        [Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
        [DefaultValue(false)]
        public bool ImplicitCr {
            get {
                return this.implicitCr;
            }
            set {
                this.implicitCr = value;
            }
        }
        internal bool get_IsAutoWrap()
        {
            return (this.modes & TerminalModes.AutoWrap) != (TerminalModes)0;
        }
        internal bool get_IsBackspaceWrap()
        {
            return this.backspaceWrap != AutoWrapMode.Off;
        }
        internal bool get_IsCursorKeyApplication()
        {
            // When IgnoreCursorKeyModeChange is set, this follows the CursorKeys setting and
            // ignores later changes to the mode bit.
            return this.ignoreCursorKeyModeChange ? this.cursorKeys == TerminalCursorKeys.Application : (this.modes & TerminalModes.ApplicationCursor) != (TerminalModes)0;
        }
        internal bool get_IsDosWrap()
        {
            return (this.modes & TerminalModes.DosWrap) != (TerminalModes)0;
        }
        internal bool get_IsRxvt()
        {
            return this.homeAndEndKeys == TerminalHomeAndEndKeys.Rxvt;
        }
        internal bool get_IsVT52()
        {
            // The name is only consulted when the type is Unknown.
            return (this.modes & TerminalModes.VT52) != (TerminalModes)0 || this.terminalType == TerminalType.VT52 || this.IsVT5xName(this.terminalName);
        }
        internal bool get_IsVT52KeyMode()
        {
            return (this.modes & TerminalModes.VT52) != (TerminalModes)0 || this.keysMode == TerminalKeysMode.Vt52;
        }
        [DefaultValue(false)]
        [Description("Enables or disables local echo.")]
        public bool LocalEcho {
            get {
                return this.localEcho;
            }
            set {
                this.localEcho = value;
            }
        }
        [DefaultValue(TerminalNewLineType.Cr)]
        [Description("Gets or sets a new line sequence for outgoing data.")]
        public TerminalNewLineType NewLineType {
            get {
                return this.newLineType;
            }
            set {
                this.newLineType = value;
            }
        }
        [Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
        [DefaultValue(false)]
        public bool PersistColor {
            get {
                return this.persistColor;
            }
            set {
                this.persistColor = value;
            }
        }
        [Description("Gets or sets the remote command to execute. (Only applies to Ssh.StartScripting(TerminalConfig) and Ssh.StartVirtualTerminal(TerminalConfig) methods.")]
        [DefaultValue(null)]
        public string RemoteCommand {
            get {
                return this.remoteCommand;
            }
            set {
                this.remoteCommand = value;
            }
        }
        [DefaultValue(null)]
        [Description("Gets or sets the number of character rows. (Only applies to Ssh.StartScripting(TerminalConfig) and Ssh.StartVirtualTerminal(TerminalConfig) methods.")]
        public int? Rows {
            get {
                return this.rows;
            }
            set {
                // A null value is checked against a default height of 50 but stored as null.
#if TERMINAL_EMULATOR
                VirtualTerminal.CheckScreen(80, value.GetValueOrDefault(50));
#endif
                this.rows = value;
            }
        }
        internal int get_SchemeVersion()
        {
            return this.schemeVersion;
        }
        [DefaultValue(SelectGraphicRendition1.LightColor | SelectGraphicRendition1.Bold)]
        [Description("Gets or sets the appearance of the sequence: CSI 1 m.")]
        public SelectGraphicRendition1 SelectGraphicRendition1 {
            get {
                return this.selectGraphicRendition1;
            }
            set {
                this.selectGraphicRendition1 = value;
            }
        }
        [DefaultValue(false)]
        [Description("Specifies whether to escape CR character to CR NUL during send in Telnet. True to send CR as CR NUL; false to send CR alone.")]
        public bool SendCrAsCrNul {
            get {
                return this.sendCrAsCrNul;
            }
            set {
                this.sendCrAsCrNul = value;
            }
        }
        [DefaultValue("xterm")]
        [Description("Gets or sets the terminal name.")]
        public string TerminalName {
            get {
                return this.terminalName;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                this.terminalName = value;
            }
        }
        [DefaultValue(TerminalType.Ansi)]
        [Description("Gets or sets the terminal type.")]
        public TerminalType TerminalType {
            get {
                return this.terminalType;
            }
            set {
                this.terminalType = value;
            }
        }
        public TerminalCursorStyles get_CursorStyles()
        {
            return this.cursorStyles;
        }
        public void set_CursorStyles(TerminalCursorStyles styles)
        {
            this.cursorStyles = styles;
        }
    }
}
