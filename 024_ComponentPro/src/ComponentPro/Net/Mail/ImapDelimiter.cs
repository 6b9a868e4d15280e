/*
 * Two shared instances hold the opening and closing parenthesis, and the private constructor
 * allows no others.
 */
namespace ComponentPro.Net.Mail
{
	internal class ImapDelimiter
	{
		public static readonly ImapDelimiter OpenParenthesis = new ImapDelimiter("(");
		public static readonly ImapDelimiter CloseParenthesis = new ImapDelimiter(")");
	
		private ImapDelimiter(string text)
		{
			this.text = text;
		}
		
		public override string ToString()
		{
			return this.text;
		}

		private readonly string text;
	}
}
