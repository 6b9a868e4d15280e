/*
 * Describes one tab stop by its position, justification and leader, each exposed through a plain
 * property.
 */
using ComponentPro.Word;

internal class TabStopInfo
{
	/// <summary>
	/// Position starts at 36 unless set; justification and leader start at their enums' zero value.
	/// </summary>
	private float position = 36f;

	private TabJustification justification;

	private TabLeader leader;

	internal float Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}

	internal TabJustification Justification
	{
		get
		{
			return justification;
		}
		set
		{
			justification = value;
		}
	}

	internal TabLeader Leader
	{
		get
		{
			return leader;
		}
		set
		{
			leader = value;
		}
	}
}
