using System;
using System.Drawing;
using System.Globalization;
using System.Security.Permissions;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Terminal font parameters.
    /// </summary>
    public class TerminalFontInfo {
        private FontFamily _family;
        private float      _fontSize;
        private Size       _extraSize;
        private Point      _characterPosition;
        private TerminalFontStyles _styles;

        /// <summary>
        /// Defaults to the generic monospace family at 10 points, with both bold and italic styles
        /// enabled.
        /// </summary>
        public TerminalFontInfo() {
            _family = FontFamily.GenericMonospace;
            FontSize = 10;
            Styles   = TerminalFontStyles.Bold | TerminalFontStyles.Italic;
        }

        /// <summary>
        /// Runs the default constructor first so that the styles default still applies when only
        /// family and size are given.
        /// </summary>
        internal TerminalFontInfo(FontFamily family, float fontSize) : this() {
            _family = family;
            FontSize = fontSize;
        }

        /// <summary>
        /// Gets or sets font family name.
        /// </summary>
        public String FamilyName {
            get { return _family.Name; }
            set {
                // A null name resets to the generic monospace family instead of throwing.
                if (value == null) {
                    _family = FontFamily.GenericMonospace;
                    return;
                }

                // The lookup result decides validity; an unknown name throws and leaves the
                // current family unchanged.
                FontFamily found = TerminalFont.c_NGY(value);
                if (found == null) {
                    throw new ArgumentException("Font family not found.", "value");
                }

                _family = found;
            }
        }

        /// <summary>
        /// Gets or sets font family type.
        /// </summary>
        public FontFamily Family {
            get { return _family; }
            set {
                // A null family resets to the generic monospace family, matching the FamilyName
                // setter.
                if (value == null) {
                    _family = FontFamily.GenericMonospace;
                    return;
                }

                // Families rejected by IsSupportedFamily throw and leave the current family
                // unchanged.
                if (!TerminalFont.IsSupportedFamily(value)) {
                    throw new ArgumentException("Unsupported font family.", "value");
                }

                _family = value;
            }
        }

        /// <summary>
        /// Gets or sets size of font.
        /// </summary>
        public float FontSize {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        /// <summary>
        /// Gets or sets additonal space for each character.
        /// </summary>
        public Size ExtraSize {
            get { return _extraSize; }
            set { _extraSize = value; }
        }

        /// <summary>
        /// Gets or sets offset for character position.
        /// </summary>
        public Point CharacterPosition {
            get { return _characterPosition; }
            set { _characterPosition = value; }
        }

        /// <summary>
        /// Gets or sets font styles.
        /// </summary>
        public TerminalFontStyles Styles {
            get { return _styles; }
            set { _styles = value; }
        }

        /// <summary>
        /// Returns modified font parameters for specified font family.
        /// </summary>
        /// <param name="padding">Padding for character.</param>
        /// <param name="scale">Character size scaling factor.</param>
        /// <param name="offset">Character drawing offset.</param>
        internal void GetAdjustments(out SizeF padding, out SizeF scale, out Point offset) {
            // Starts from the user settings: ExtraSize as padding, CharacterPosition as offset and
            // a scale of one.
            padding = new SizeF(ExtraSize.Width, ExtraSize.Height);
            offset = CharacterPosition;
            scale = new SizeF(1.0f, 1.0f);

            // All per-family corrections below apply only when c_SZX.c_K0X is true; otherwise the
            // user values are returned unchanged.
            if (c_SZX.c_K0X) {
                // The name is lowered with the invariant culture so the case labels match whatever
                // casing the family reports.
                string name = FamilyName.ToLower(CultureInfo.InvariantCulture);
                switch (name) {
                    // These fonts usually require 1 pixel correction on Windows.
                    case "lucida console":
                        // Bold Lucida Console gets no offset or scaling, but it still receives the
                        // padding reduction after the switch.
                        if ((Styles & TerminalFontStyles.Bold) != 0) break;

                        if (FontSize < 10) {
                            offset.X += 1;
                        }

                        // Narrow character width slightly for small font sizes.
                        float factor = Math.Max(0, Math.Min(1, (FontSize - 4) / 15));
                        // Blends a scale of 1 toward 0.8 by the factor. Size 10 gives 0.6 + 0.32 =
                        // 0.92, and size 19 or larger gives 0.8.
                        scale.Width = (1f - factor) + (factor * 0.8f);
                        break;

                    case "consolas":
                        if (FontSize < 10) {
                            offset.X += 1;
                        }
                        break;
                }

                // Half a pixel is removed from both padding dimensions for every family, so
                // padding can become negative when ExtraSize is zero.
                padding.Width  -= 0.5f;
                padding.Height -= 0.5f;
            }
        }
    }
}
