/// <summary>
/// Holds the red, green and blue components of one color as integers, each read and written through
/// its own property with no range checks.
/// </summary>
internal class RtfColorEntry
{
	private int red;

	private int green;

	private int blue;

	private int extraValue1;

	private int extraValue2;

	internal int Red
	{
		get
		{
			return red;
		}
		set
		{
			red = value;
		}
	}

	internal int Green
	{
		get
		{
			return green;
		}
		set
		{
			green = value;
		}
	}

	internal int Blue
	{
		get
		{
			return blue;
		}
		set
		{
			blue = value;
		}
	}
}
