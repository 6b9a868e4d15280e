/*
 * Converts between DateTime and Unix seconds plus nanoseconds, using 10,000,000 ticks per second
 * and 62135596800 seconds between DateTime's epoch and the Unix epoch.
 */
using System;
static class SftpTimeConverter
{
    /// <summary>
    /// Keeps only the sub-second ticks and scales them by 100, so a remainder of 1234567 ticks
    /// gives 123456700 ns.
    /// </summary>
    public static int GetNanoseconds(DateTime time)
    {
        long remainder = time.Ticks % 10000000L;
        return (int)remainder * 100;
    }
    public static DateTime FromUnixTime(long seconds, int nanoseconds)
    {
        // Seconds are clamped to the range 0 to 32503680000, so negative input maps to the Unix
        // epoch. Nanoseconds lose their last two digits, so 999 becomes 9 ticks.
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
        // Division truncates to whole seconds, and any time before the Unix epoch returns 0.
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
        // Only text that parses as an unsigned 32-bit integer succeeds, so negatives and fractions
        // return false.
        if (!uint.TryParse(text, out seconds))
        {
            time = new DateTime(62135596800L, DateTimeKind.Utc);
            return false;
        }
        time = FromUnixTime(seconds, 0);
        return true;
    }
}
