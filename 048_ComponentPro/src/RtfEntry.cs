/// <summary>
/// Groups an integer number with a name and a text string, each stored and returned exactly as
/// given through plain get/set properties.
/// </summary>
internal class RtfEntry
{
	private int number;

	private string name;

	private string text;

	internal int Number
	{
		get
		{
			return number;
		}
		set
		{
			number = value;
		}
	}

	internal string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	internal string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}
}
