/// <summary>
/// Holds a start time (c_QDD) and an end time (c_SDD). The constructor sets the start to the
/// current local time cut to the minute, so 10:15:42 becomes 10:15:00, and sets the end seven days
/// later. Setters reject values whose UTC year is before 1970.
/// </summary>
internal class c_ADD
{
	public System.DateTime c_SDD
	{
		get
		{
			return _endTime;
		}
		set
		{
			if (value.ToUniversalTime().Year < 1970)
			{
				throw new System.ArgumentException("Invalid date.", "value");
			}
			_endTime = value;
		}
	}

	public System.DateTime c_QDD
	{
		get
		{
			return _startTime;
		}
		set
		{
			if (value.ToUniversalTime().Year < 1970)
			{
				throw new System.ArgumentException("Invalid date.", "value");
			}
			_startTime = value;
		}
	}

	public c_ADD()
	{
		System.DateTime now = System.DateTime.Now;
		_startTime = new System.DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
		_endTime = _startTime.AddDays(7.0);
	}

	private System.DateTime _endTime;
	private System.DateTime _startTime;
}
