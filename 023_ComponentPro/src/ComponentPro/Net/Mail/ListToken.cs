/*
 * Two shared token instances stand for the opening and closing parenthesis; the private
 * constructor blocks others, and ToString returns the character.
 */
namespace ComponentPro.Net.Mail {
    internal class ListToken {
        private readonly string text;

        private ListToken(string value) {
            text = value;
        }

        public override string ToString() {
            return text;
        }

        public static readonly ListToken OpenParenthesis = new ListToken("(");
        public static readonly ListToken CloseParenthesis = new ListToken(")");
    }
}
