/*
 * Converts between DateTime and Unix seconds with nanoseconds, clamping out-of-range values
 * instead of failing.
 */
using System;
internal static class UnixTimeHelper
{
    public static int GetNanoseconds(DateTime time)
    {
        // A tick is 100 ns, so the sub-second remainder times 100 falls between 0 and 999,999,900
        // nanoseconds.
        long num = time.Ticks % 10000000L;
        return (int)(num * 100L);
    }

    public static DateTime FromUnixTime(long seconds, int nanoseconds)
    {
        seconds = Math.Max(seconds, 0L);
        seconds = Math.Min(seconds, 32503680000L);
        // Nanoseconds are truncated to whole ticks; for example, 250 adds 2 ticks.
        long ticks = (seconds + 62135596800L) * 10000000L + (long)(nanoseconds / 100);
        return new DateTime(ticks, DateTimeKind.Utc);
    }

    public static long ToUnixTime(DateTime time)
    {
        long num = time.Ticks;
        if (num < 0L)
        {
            return 0L;
        }
        // Sub-second ticks are dropped, and times before the epoch return 0.
        num /= 10000000L;
        num -= 62135596800L;
        if (num < 0L)
        {
            return 0L;
        }
        return num;
    }

    public static bool TryParse(string text, out DateTime time)
    {
        uint num;
        // Only unsigned integer text parses, so negative or fractional input returns false.
        if (!uint.TryParse(text, out num))
        {
            time = new DateTime(62135596800L, DateTimeKind.Utc);
            return false;
        }
        time = UnixTimeHelper.FromUnixTime((long)((ulong)num), 0);
        return true;
    }
}
