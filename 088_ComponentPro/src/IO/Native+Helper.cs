/*
 * Converts between DateTime and the native two-part FileTime, checks native handles for either
 * failure value, and applies creation, access and write times to an existing file. The conversions
 * count ticks from the FILETIME epoch, which uses the same 100-nanosecond unit as DateTime ticks,
 * and split or join the two 32-bit halves.
 */
using System;

namespace ComponentPro.IO
{
    internal static partial class Native
    {
        /// <summary>
        /// Because this value is UTC and AddTicks keeps the Kind, FromFileTime returns UTC values.
        /// </summary>
        private static readonly DateTime FileTimeEpoch = new DateTime(1601, 01, 01, 0, 0, 0, DateTimeKind.Utc);

        internal static FileTime ToFileTime(DateTime tm)
        {
            Int64 timeToConvert;

            // convert local/Utc time to FileTime
            DateTime dt = tm.ToUniversalTime();
            timeToConvert = dt.Ticks - FileTimeEpoch.Ticks;
            // Times before the epoch are clamped to zero, because a negative count would not fit
            // in the unsigned halves.
            if (timeToConvert < 0)
                timeToConvert = 0;
            FileTime fileTime = new FileTime();
            fileTime.HighDateTime = (uint)(timeToConvert >> 32);
            fileTime.LowDateTime = (uint)(timeToConvert & 0xffffffff);
            return fileTime;
        }

        internal static DateTime FromFileTime(FileTime fileTime)
        {
            Int64 timeToConvert;
            timeToConvert = fileTime.HighDateTime;
            // Example: HighDateTime = 1 and LowDateTime = 10 give 4294967306 ticks after the
            // epoch.
            timeToConvert = (timeToConvert << 32) + fileTime.LowDateTime;
            return FileTimeEpoch.AddTicks(timeToConvert);
        }

        internal static bool IsInvalidHandle(IntPtr hFile)
        {
            long longHandle = hFile.ToInt64();
            // Both 0 and -1 (InvalidHandleValue) are treated as invalid, so the test covers native
            // calls that report failure either way.
            if (longHandle == 0 || longHandle == -1)
            {
                return true;
            }
            return false;
        }

        public static void SetFileTimes(string path, DateTime creation, DateTime lastAccess, DateTime lastWrite)
        {
            Native.FileTime[] creationTime = null;
            Native.FileTime[] lastAccessTime = null;
            Native.FileTime[] lastWriteTime = null;

            // DateTime.MinValue means leave that time unchanged: the array stays null, is
            // marshaled as a null pointer, and SetFileTime then skips that time.
            if (creation != DateTime.MinValue)
                creationTime = new Native.FileTime[] { ToFileTime(creation) };
            if (lastAccess != DateTime.MinValue)
                lastAccessTime = new Native.FileTime[] { ToFileTime(lastAccess) };
            if (lastWrite != DateTime.MinValue)
                lastWriteTime = new Native.FileTime[] { ToFileTime(lastWrite) };

            // Opening with OpenExisting fails instead of creating the file when the path is
            // missing, and write access is what SetFileTime needs.
            IntPtr wh = Native.CreateFile(path, Native.GenericWrite, Native.FileShareRead, System.IntPtr.Zero, Native.OpenExisting, Native.FileAttributeNormal, System.IntPtr.Zero);
            try
            {
                if (IsInvalidHandle(wh))
                    throw new System.IO.IOException("Cannot open file for setting file creation, last write and/or last access times.");
                if (!Native.SetFileTime(wh, creationTime, lastAccessTime, lastWriteTime))
                    throw new System.IO.IOException("Cannot set file creation, last write and/or last access times.");
            }
            finally
            {
                Native.CloseHandle(wh);
            }
        }
    }
}
