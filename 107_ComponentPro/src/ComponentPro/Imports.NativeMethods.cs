// ReSharper disable InconsistentNaming
namespace ComponentPro
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    ///     Declares the native file API calls.
    /// </summary>
    internal static class Imports
    {
        /// <summary>
        /// Each import sets SetLastError, so after a false or failing return the caller can read
        /// the Win32 error code through Marshal.GetLastWin32Error; with CharSet.Unicode and no
        /// ExactSpelling, the marshaller binds to the wide-character export of each named function.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "CopyFileEx", SetLastError = true)]
        public static extern bool CopyFileEx(string lpExistingFileName, string lpNewFileName,
            IntPtr lpProgressRoutine, IntPtr lpData, IntPtr pbCancel, int dwCopyFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateDirectory", SetLastError = true)]
        public static extern bool CreateDirectory(string lpPathName, IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateFile", SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "DeleteFile", SetLastError = true)]
        public static extern bool DeleteFile(string lpFileName);

        /// <summary>
        /// No CharSet is needed here because the signature carries no strings; the handle must come
        /// from a successful FindFirstFile.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FindClose", SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);

        /// <summary>
        /// A failed search returns the value -1 (InvalidHandle), so check the result with IsError
        /// before passing it to FindNextFile or FindClose.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindFirstFile", SetLastError = true)]
        public static extern IntPtr FindFirstFile(string lpFileName, ref WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindNextFile", SetLastError = true)]
        public static extern bool FindNextFile(IntPtr hFindFile, ref WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetFileAttributesEx", SetLastError = true)]
        public static extern bool GetFileAttributesEx(string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId,
            out WIN32_FILE_ATTRIBUTE_DATA lpFileInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "MoveFileWithProgress", SetLastError = true)]
        public static extern bool MoveFileWithProgress(string lpExistingFileName, string lpNewFileName,
            IntPtr lpProgressRoutine, IntPtr lpData, int dwFlags);

        /// <summary>
        /// The buffer is a raw pointer, so the caller must keep at least nNumberOfBytesToRead bytes
        /// valid and pinned for the whole call; a zero lpOverlapped makes the read synchronous.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        public static extern bool ReadFile(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "RemoveDirectory", SetLastError = true)]
        public static extern bool RemoveDirectory(string lpPathName);

        [DllImport("kernel32.dll", EntryPoint = "SetEndOfFile", SetLastError = true)]
        public static extern bool SetEndOfFile(SafeFileHandle hFile);

        [DllImport("kernel32.dll", EntryPoint = "SetFilePointerEx", SetLastError = true)]
        public static extern bool SetFilePointerEx(SafeFileHandle hFile, long liDistanceToMove,
            out long lpNewFilePointer, EMoveMethod dwMoveMethod);

        /// <summary>
        /// Each time is passed as an array, so a one-element array marshals as a pointer to one
        /// FILE_TIME and a null array marshals as a null pointer for that time.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetFileTime", SetLastError = true)]
        public static extern bool SetFileTime(SafeFileHandle hFile, FILE_TIME[] lpCreationTime,
            FILE_TIME[] lpLastAccessTime, FILE_TIME[] lpLastWriteTime);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        public static extern bool WriteFile(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

        public static readonly IntPtr InvalidHandle = new IntPtr(-1);
        /// <summary>
        /// DateTime ticks and FILE_TIME both count 100-nanosecond units, so subtracting this
        /// epoch's ticks converts between the two directly.
        /// </summary>
        private static readonly DateTime EpochTime = new DateTime(1601, 01, 01, 0, 0, 0, DateTimeKind.Utc);

        public static FILE_TIME ToFileTime(DateTime time)
        {
            // ToUniversalTime treats a value of unspecified kind as local time.
            var utcTime = time.ToUniversalTime();
            var value = utcTime.Ticks - EpochTime.Ticks;
            // Times before the epoch are clamped to zero, so they come back from ToDateTime as the
            // epoch itself.
            if (value < 0)
            {
                value = 0;
            }

            // The 64-bit count is split into two halves; for example, a value of 0x100000005 gives
            // a high part of 1 and a low part of 5.
            return new FILE_TIME {dwHighDateTime = (uint) (value >> 32), dwLowDateTime = (uint) (value & 0xFFFFFFFF)};
        }

        public static DateTime ToDateTime(FILE_TIME fileTime)
        {
            long li = fileTime.dwHighDateTime;
            // This rebuilds the same count, so (1 << 32) + 5 gives 0x100000005 again; the result
            // has Utc kind because EpochTime does.
            li = (li << 32) + fileTime.dwLowDateTime;
            return EpochTime.AddTicks(li);
        }

        public static bool IsError(IntPtr handle)
        {
            var h = handle.ToInt64();
            // Both zero and -1 count as failure, which covers APIs that return either one; ToInt64
            // keeps the check correct for both 32-bit and 64-bit pointers.
            return h == 0 || h == -1;
        }

        #region Structs

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FILE_TIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        /// <summary>
        /// The fields must keep this order and these types, because sequential layout maps them one
        /// to one onto the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public uint dwFileAttributes;
            public FILE_TIME ftCreationTime;
            public FILE_TIME ftLastAccessTime;
            public FILE_TIME ftLastWriteTime;
            /// <summary>
            /// The full size is (nFileSizeHigh &lt;&lt; 32) | nFileSizeLow; for example, a high
            /// part of 1 and a low part of 16 gives 4294967312 bytes.
            /// </summary>
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] // MAX_PATH
            public string cFileName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)] // MAX_ALTERNATE
            public string cAlternateFileName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FILE_ATTRIBUTE_DATA
        {
            public uint dwFileAttributes;
            public FILE_TIME ftCreationTime;
            public FILE_TIME ftLastAccessTime;
            public FILE_TIME ftLastWriteTime;
            public uint nExtFileSizeHigh;
            public uint nExtFileSizeLow;
        }

        public enum GET_FILEEX_INFO_LEVELS
        {
            /// <summary>
            /// Standard makes GetFileAttributesEx fill a WIN32_FILE_ATTRIBUTE_DATA.
            /// </summary>
            Standard = 0,
            ExInfoLevelsMaxInfoLevel = 1
        }

        #endregion
    }
}
