/// <summary>
/// Converts between DateTime and Unix-epoch seconds, clamping out-of-range values, and parses GMT
/// strings into UTC times; SwitchMaps holds three shared string-to-int dictionaries.
/// </summary>
internal static class TimeHelper
{
	public static int GetNanoseconds(System.DateTime time)
	{
		// Ticks are 100 ns units, so 2,500,000 leftover ticks give 250,000,000 ns.
		long micro = time.Ticks % 10000000;
		return (int)micro * 100;
	}
	public static System.DateTime FromUnixTime(long seconds, int nanoseconds)
	{
		seconds = System.Math.Max(seconds, 0L);
		seconds = System.Math.Min(seconds, 32503680000L);
		long t = seconds;
		// Shifts from the Unix epoch to DateTime's year-1 origin before scaling to ticks.
		t += 62135596800L;
		t *= 10000000L;
		t += nanoseconds / 100;
		return new System.DateTime(t, System.DateTimeKind.Utc);
	}
	public static long ToUnixTime(System.DateTime time)
	{
		long t = time.Ticks;
		if (t < 0)
			return 0;
		t /= 10000000L;
		t -= 62135596800L;
		// Pre-epoch times return 0.
		if (t < 0)
			return 0;
		return t;
	}
	public static bool TryParseGmtTime(string strGmtTime, out System.DateTime time)
	{
		uint ret = 0;
		if (!c_kh.c_3542d14b(strGmtTime, ref ret))
		{
			time = new System.DateTime(62135596800L, System.DateTimeKind.Utc);
			return false;
		}
		time = FromUnixTime(ret, 0);
		return true;
	}
}

internal class SwitchMaps
{
	internal static System.Collections.Generic.Dictionary<string, int> Map1;
	internal static System.Collections.Generic.Dictionary<string, int> Map2;
	internal static System.Collections.Generic.Dictionary<string, int> Map3;
}
