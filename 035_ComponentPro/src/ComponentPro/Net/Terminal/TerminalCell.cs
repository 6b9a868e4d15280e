using System;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Information about one cell of the terminal (one character).
    /// </summary>
    [Serializable]
    public struct TerminalCell {
        private char _character;
        /// <summary>
        /// Colors are stored as plain integers; this struct places no range on them.
        /// </summary>
        private int  _foreColor;
        private int  _backColor;
        private ConsoleUnderline _underline;
        private Boolean          _italic;
        private Boolean          _bold;
        private Boolean          _blink;
        private Boolean          _marked;

        /// <summary>
        /// Gets or sets cell character.
        /// </summary>
        public char Character {
            get { return _character; }
            set { _character = value; }
        }

        /// <summary>
        /// Gets or sets cell's foreground color.
        /// </summary>
        public int ForeColor {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        /// <summary>
        /// Gets or sets cell's background color.
        /// </summary>
        public int BackColor {
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// Gets or sets underline style used for drawing cell's text.
        /// </summary>
        public ConsoleUnderline Underline {
            get { return _underline; }
            set { _underline = value; }
        }

        /// <summary>
        /// Gets or sets whether or not cell's text is drawn in italic.
        /// </summary>
        public Boolean Italic {
            get { return _italic; }
            set { _italic = value; }
        }

        /// <summary>
        /// Gets or sets whether or not cell's text is drawn in bold.
        /// </summary>
        public Boolean Bold {
            get { return _bold; }
            set { _bold = value; }
        }

        /// <summary>
        /// Gets or sets whether or not cell's text blinks.
        /// </summary>
        public Boolean Blink {
            get { return _blink; }
            set { _blink = value; }
        }

        /// <summary>
        /// Internal flag that is not exposed publicly. It is part of the struct's serialized state.
        /// </summary>
        internal Boolean Marked {
            get { return _marked; }
            set { _marked = value; }
        }

        /// <summary>
        /// Returns only the character and ignores colors and attributes; a default cell yields the
        /// NUL character.
        /// </summary>
        public override String ToString() {
            return _character.ToString();
        }
    }
}
