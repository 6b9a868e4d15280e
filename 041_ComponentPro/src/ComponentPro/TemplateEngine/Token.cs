/*
 * Immutable record of one lexed token: its source index, line, column, kind and text, all fixed by
 * the constructor. ToString gives the text followed by the kind in parentheses, for example
 * "x(c_Z5)".
 */
using ComponentPro.TemplateEngine;

namespace ComponentPro.TemplateEngine
{
    internal sealed class Token
    {
        /// <summary>
        /// Lexer sets this to the token start, or to the position after the token for tokens built
        /// with explicit text.
        /// </summary>
        readonly int position;

        readonly int line;

        readonly int column;

        readonly string text;

        readonly c_FJK kind;

        public Token(int position, int line, int column, c_FJK kind,
                     string text) {
            this.kind = kind;
            this.text = text;
            this.column = column;
            this.line = line;
            this.position = position;
        }

        public int Position {
            get {
                return position;
            }
        }

        public int Line {
            get {
                return line;
            }
        }

        public int Column {
            get {
                return column;
            }
        }

        public string Text {
            get {
                return text;
            }
        }

        public c_FJK Kind {
            get {
                return kind;
            }
        }

        public override string ToString() {
            return text + "(" + kind + ")";
        }
    }
}
