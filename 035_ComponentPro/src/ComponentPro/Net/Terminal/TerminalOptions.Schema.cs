/*
 * Holds the default values named by the DefaultValue attributes on the TerminalOptionsCore
 * properties. It also declares the backing fields for the terminal name and type, local echo,
 * cursor style, break sequence and mode flags.
 */
namespace ComponentPro.Net.Terminal
{
    partial class TerminalOptionsCore
    {
        internal const bool DefaultIgnoreCursorKeysModeRequests = false;
        internal const bool DefaultImplicitCarriageReturn = false;
        internal const bool DefaultNonDestructiveBackspace = false;
        internal const bool DefaultIgnoreSubstitute = false;
        internal const bool DefaultPersistColor = false;
        internal const BlinkingText DefaultBlinkingText = BlinkingText.LightBackColor;
        internal const TerminalColorScheme DefaultColorScheme = TerminalColorScheme.Color;
        internal const BreakSequence DefaultBreakSequence = BreakSequence.Default;

        internal const string DefaultTerminalName = "cpterm";
        internal const TerminalType DefaultTerminalType = TerminalType.Ansi;
        
        /// <summary>
        /// Starts with the same text as DefaultTerminalName, so a new instance matches its designer
        /// default. IsVt52Name relies on this field never being null, and both this initializer and
        /// the TerminalName setter ensure that.
        /// </summary>
        private string _terminalName = "cpterm";
        private TerminalType _terminalType;
        private const AutoWrapMode DefaultAutoWrapMode = AutoWrapMode.On;
        private const AutoWrapMode DefaultBackspaceWrapMode = AutoWrapMode.On;
        private const TerminalNewLineType DefaultNewLineType = TerminalNewLineType.Cr;
        private const TerminalBackspaceKey DefaultBackspaceKey = TerminalBackspaceKey.Backspace;
        private const TerminalCursorKeys DefaultCursorKeys = TerminalCursorKeys.Normal;
        private const TerminalHomeAndEndKeys DefaultHomeAndEndKeys = TerminalHomeAndEndKeys.Standard;
        private const TerminalKeysMode DefaultKeysMode = TerminalKeysMode.EscNumberWithControlKeys;
        private const SelectGraphicRendition1
            DefaultSelectGraphicRendition1 = SelectGraphicRendition1.Bold | SelectGraphicRendition1.LightColor;
        private const bool DefaultLocalEcho = false;

        private bool _localEcho;
        private TerminalCursorStyles _cursorStyle;
        private ComponentPro.Net.Terminal.BreakSequence _breakSequence;
        /// <summary>
        /// Bit set written only through SetModeFlag. The AutoWrapMode and CursorKeys setters update
        /// it to match their fields, and IsAutoWrapEnabled, IsDosAutoWrap, IsVt52, IsVt52Keys and
        /// IsApplicationCursorKeys read it.
        /// </summary>
        private c_CQX _modeFlags;
    }
}
