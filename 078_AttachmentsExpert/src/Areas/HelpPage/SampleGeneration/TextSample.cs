namespace Attachments.Expert.Areas.HelpPage
{
	/// <summary>
	/// A sample body given as plain text
	/// </summary>
	public class TextSample
	{
		public TextSample(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}
}
