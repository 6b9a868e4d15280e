/*
 * Converts between DateTime and whole-second Unix timestamps. It adds or removes the
 * 62135596800-second gap between DateTime's tick origin and the Unix epoch, and scales by
 * 10,000,000 ticks per second.
 */
using System;

/// <summary>
/// Conversion between dates and Unix timestamps.
/// </summary>
internal static class UnixTimeUtilities
{
	public static int GetNanoseconds(DateTime time)
	{
		// The sub-second ticks times 100 ns per tick, e.g. ticks ending in 1234567 give 123456700.
		long remainder = time.Ticks % 10000000L;
		return (int)remainder * 100;
	}

	public static DateTime FromUnixTime(long seconds, int nanoseconds)
	{
		// Seconds are clamped to 0..32503680000. For example, seconds 1 and nanoseconds 500 give
		// (1 + 62135596800) × 10,000,000 + 5 ticks.
		seconds = Math.Max(seconds, 0L);
		seconds = Math.Min(seconds, 32503680000L);
		long ticks = seconds;
		ticks += 62135596800L;
		ticks *= 10000000L;
		ticks += nanoseconds / 100;
		return new DateTime(ticks, DateTimeKind.Utc);
	}

	public static long ToUnixTime(DateTime time)
	{
		long seconds = time.Ticks;
		if (seconds < 0L)
		{
			return 0L;
		}

		// Division drops sub-second ticks, and times before the epoch return 0.
		seconds /= 10000000L;
		seconds -= 62135596800L;
		if (seconds < 0L)
		{
			return 0L;
		}

		return seconds;
	}

	public static bool TryParseUnixTime(string text, out DateTime time)
	{
		uint seconds;
		// Null, negative or non-numeric text returns false with time set to this fixed UTC tick
		// value.
		if (!uint.TryParse(text, out seconds))
		{
			time = new DateTime(62135596800L, DateTimeKind.Utc);
			return false;
		}

		time = FromUnixTime(seconds, 0);
		return true;
	}
}
