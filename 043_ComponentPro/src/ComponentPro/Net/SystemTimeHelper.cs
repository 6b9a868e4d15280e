/*
 * Moves the operating system clock by adding a reply's offset to the current UTC time. On Unix and
 * macOS it calls clock_settime with a seconds-and-nanoseconds value counted from the Unix epoch.
 * Elsewhere it calls the Win32 SetSystemTime with a SYSTEMTIME built from the UTC fields. A failed
 * call throws a TimeException carrying the native error code.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.Net
{
    /// <summary>
    /// Sets the system clock from a time server's reply. Needs the right to set the clock (Windows: SeSystemtimePrivilege;
    /// Unix: CAP_SYS_TIME).
    /// </summary>
    public static class SystemTimeHelper
    {
        /// <summary>
        /// Moves the system clock by the reply's <see cref="NtpMessage.TimeOffset"/>, so that it shows the server's time.
        /// </summary>
        public static void AdjustTime(NtpMessage message)
        {
            // For example, an offset of +2.5 s moves the clock 2.5 s ahead of the current UTC
            // time.
            SetSystemTime(DateTime.UtcNow.Add(message.TimeOffset.ToTimeSpan()));
        }

        private static void SetSystemTime(DateTime utc)
        {
            int error;
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                // Ticks since the Unix epoch are split into whole seconds and the remainder. Ticks
                // are 100 ns, so 15,000,000 ticks give 1 s and 5,000,000 * 100 = 500,000,000 ns.
                long ticks = (utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
                Timespec time = new Timespec
                {
                    Seconds = (IntPtr)(ticks / TimeSpan.TicksPerSecond),
                    Nanoseconds = (IntPtr)(ticks % TimeSpan.TicksPerSecond * 100)
                };
                if (clock_settime(ClockRealtime, ref time) == 0)
                    return;
                // SetLastError = true on the imports is what makes this error code available.
                error = Marshal.GetLastWin32Error();
            }
            else
            {
                SystemTime time = new SystemTime
                {
                    Year = (ushort)utc.Year, Month = (ushort)utc.Month, DayOfWeek = (ushort)utc.DayOfWeek, Day = (ushort)utc.Day,
                    Hour = (ushort)utc.Hour, Minute = (ushort)utc.Minute, Second = (ushort)utc.Second, Milliseconds = (ushort)utc.Millisecond
                };
                if (SetSystemTime(ref time))
                    return;
                error = Marshal.GetLastWin32Error();
            }
            throw new TimeException(TimeExceptionStatus.CannotSetSystemTime, error);
        }

        private const int ClockRealtime = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct Timespec
        {
            public IntPtr Seconds;
            public IntPtr Nanoseconds;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SystemTime
        {
            /// <summary>
            /// The field order must match the Win32 SYSTEMTIME layout; the values are UTC, as
            /// SetSystemTime expects.
            /// </summary>
            public ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int clock_settime(int clockId, ref Timespec time);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SystemTime time);
    }
}
