using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// P/Invoke signatures for kernel32.dll.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Represents an invalid handle.
    /// </summary>
    public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);


    /// <summary>
    /// Convert DateTime to FILETIME.
    /// </summary>
    /// <param name="dateTime">The DateTime to convert.</param>
    /// <returns>The converted value.</returns>
    public static NativeMethods.FileTime ToFileTime(DateTime dateTime)
    {
        // FILETIME counts 100-nanosecond ticks since 1601 UTC, the same unit as DateTime ticks, so
        // only the epoch offset is removed.
        long ticks = dateTime.ToUniversalTime().Ticks - fileTimeEpoch.Ticks;
        // Times before 1601 are clamped to the epoch instead of turning into a huge unsigned
        // value.
        if (ticks < 0)
            ticks = 0;
        NativeMethods.FileTime converted = new NativeMethods.FileTime();
        // Splits the 64-bit count into two 32-bit halves. Example: ticks 0x1_0000_0002 give high 1
        // and low 2.
        converted.dwHighDateTime = (uint)(ticks >> 32);
        converted.dwLowDateTime = (uint)(ticks & 0xffffffffL);
        return converted;
    }


    /// <summary>
    /// Convert FILETIME to DateTime.
    /// </summary>
    /// <param name="fileTime">The FILETIME to convert.</param>
    /// <returns>The converted value.</returns>
    public static DateTime ToDateTime(NativeMethods.FileTime fileTime)
    {
        // Rebuilds the 64-bit count from the halves; a high half of 0x80000000 or more makes the
        // value negative.
        long copy = fileTime.dwHighDateTime;
        copy <<= 32;
        copy += fileTime.dwLowDateTime;
        // The result is always UTC.
        return fileTimeEpoch.AddTicks(copy);
    }

    private static readonly DateTime fileTimeEpoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);


    /// <summary>
    /// Tests whether a file handle is invalid.
    /// </summary>
    /// <param name="handle">The handle to test.</param>
    /// <returns>True if the handle is null or invalid and false otherwise.</returns>
    public static bool IsInvalidHandle(IntPtr handle)
    {
        // Both zero and -1 count as invalid, since some calls return null and others
        // INVALID_HANDLE_VALUE on failure.
        long value = handle.ToInt64();

        // This also tests for null.
        if (value != 0L && value != -1L)
            return false;

        return true;
    }


    /// <summary>
    /// P/Invoke definition of CopyFileEx.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool CopyFileEx(string lpExistingFileName, string lpNewFileName, IntPtr lpProgressRoutine, IntPtr lpData, IntPtr pbCancel, int dwCopyFlags);

    /// <summary>
    /// P/Invoke definition of CreateDirectory.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool CreateDirectory(string lpPathName, IntPtr lpSecurityAttributes);
    
    /// <summary>
    /// P/Invoke definition of CreateFile.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

    /// <summary>
    /// P/Invoke definition of DeleteFile.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool DeleteFile(string lpFileName);

    /// <summary>
    /// P/Invoke definition of FindClose.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool FindClose(IntPtr hFindFile);

    /// <summary>
    /// P/Invoke definition of FindFirstFile.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr FindFirstFile(string lpFileName, ref NativeMethods.FindData lpFindFileData);

    /// <summary>
    /// P/Invoke definition of FindNextFile.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool FindNextFile(IntPtr hFindFile, ref NativeMethods.FindData lpFindFileData);

    /// <summary>
    /// P/Invoke definition of GetFileAttributesEx.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool GetFileAttributesEx(string lpFileName, NativeMethods.GetFileExInfoLevels fInfoLevelId, out NativeMethods.FileAttributeData lpFileInformation);

    /// <summary>
    /// P/Invoke definition of MoveFileWithProgress.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool MoveFileWithProgress(string lpExistingFileName, string lpNewFileName, IntPtr lpProgressRoutine, IntPtr lpData, int dwFlags);

    /// <summary>
    /// P/Invoke definition of ReadFile.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool ReadFile(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

    /// <summary>
    /// P/Invoke definition of RemoveDirectory.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool RemoveDirectory(string lpPathName);

    /// <summary>
    /// P/Invoke definition of SetEndOfFile.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool SetEndOfFile(SafeFileHandle hFile);

    /// <summary>
    /// P/Invoke definition of SetFilePointerEx.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool SetFilePointerEx(SafeFileHandle hFile, long liDistanceToMove, out long lpNewFilePointer, c_q dwMoveMethod);

    /// <summary>
    /// P/Invoke definition of SetFileTime.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool SetFileTime(SafeFileHandle hFile, NativeMethods.FileTime[] lpCreationTime, NativeMethods.FileTime[] lpLastAccessTime, NativeMethods.FileTime[] lpLastWriteTime);

    /// <summary>
    /// P/Invoke definition of WriteFile.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool WriteFile(SafeFileHandle hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

    /// <summary>
    /// kernel32.FindFirstFile/FindNextFile struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FindData
    {
        public uint dwFileAttributes;
        public NativeMethods.FileTime ftCreationTime;
        public NativeMethods.FileTime ftLastAccessTime;
        public NativeMethods.FileTime ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        /// <summary>
        /// The fixed sizes of 260 and 14 characters match the native struct, so the layout marshals
        /// correctly.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;
    }


    /// <summary>
    /// kernel32.GetFileAttributesEx out lpFileInformation struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FileAttributeData
    {
        public uint dwFileAttributes;
        public NativeMethods.FileTime ftCreationTime;
        public NativeMethods.FileTime ftLastAccessTime;
        public NativeMethods.FileTime ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
    }


    /// <summary>
    /// FILETIME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FileTime
    {
        /// <summary>
        /// Low part first, matching the native FILETIME layout.
        /// </summary>
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }


    /// <summary>
    /// kernel32.GetFileAttributesEx fInfoLevelId parameter.
    /// </summary>
    public enum GetFileExInfoLevels : int
    {
        Standard = 0,
        MaxInfoLevel = 1,
    }
}
