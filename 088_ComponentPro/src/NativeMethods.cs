/// <summary>
/// Wraps file APIs from coredll.dll through platform invoke, together with the Win32 constant
/// values for access rights, sharing, creation dispositions, attributes, flags and security
/// quality-of-service bits, and the struct layouts those calls exchange. Seek splits a 64-bit
/// offset across SetFilePointer's two 32-bit halves. ToFileTime and FromFileTime convert between
/// DateTime and FILETIME using the 1601 UTC epoch. SetFileTimes combines these pieces: it converts
/// the requested times, opens the file for writing, applies the times and closes the handle in a
/// finally block.
/// </summary>
internal static class NativeMethods {
    /// <summary>
    /// The Win32 extended-length path prefix, \\?\, written with C# escapes.
    /// </summary>
    public const string LongPathPrefix = "\\\\?\\";
    /// <summary>
    /// The generic access rights occupy the four top bits: read, write, execute and all.
    /// </summary>
    public const uint GenericRead = 2147483648u;
    public const uint GenericWrite = 1073741824u;
    public const uint GenericExecute = 536870912u;
    public const uint GenericAll = 268435456u;
    public const uint FileShareRead = 1u;
    public const uint FileShareWrite = 2u;
    public const uint FileShareDelete = 4u;
    /// <summary>
    /// Creation dispositions for CreateFile. The numbering starts at 1, and SetFileTimes passes 3
    /// (OpenExisting) directly.
    /// </summary>
    public const int CreateNew = 1;
    public const int CreateAlways = 2;
    public const int OpenExisting = 3;
    public const int OpenAlways = 4;
    public const int TruncateExisting = 5;
    /// <summary>
    /// Attribute bits occupy the low bits and flag bits the high bits, so both kinds can be OR-ed
    /// into the single flagsAndAttributes argument of CreateFile.
    /// </summary>
    public const uint FileAttributeReadOnly = 1u;
    public const uint FileAttributeHidden = 2u;
    public const uint FileAttributeSystem = 4u;
    public const uint FileAttributeDirectory = 16u;
    public const uint FileAttributeArchive = 32u;
    public const uint FileAttributeInRom = 64u;
    public const uint FileAttributeNormal = 128u;
    public const uint FileAttributeTemporary = 256u;
    public const uint FileAttributeSparseFile = 512u;
    public const uint FileAttributeReparsePoint = 1024u;
    public const uint FileAttributeCompressed = 2048u;
    public const uint FileAttributeOffline = 4096u;
    public const uint FileAttributeNotContentIndexed = 8192u;
    public const uint FileAttributeEncrypted = 16384u;
    public const uint FileFlagWriteThrough = 2147483648u;
    public const uint FileFlagOverlapped = 1073741824u;
    public const uint FileFlagNoBuffering = 536870912u;
    public const uint FileFlagRandomAccess = 268435456u;
    public const uint FileFlagSequentialScan = 134217728u;
    public const uint FileFlagDeleteOnClose = 67108864u;
    public const uint FileFlagBackupSemantics = 33554432u;
    public const uint FileFlagPosixSemantics = 16777216u;
    public const uint FileFlagOpenReparsePoint = 2097152u;
    public const uint FileFlagOpenNoRecall = 1048576u;
    public const uint FileFlagFirstPipeInstance = 524288u;
    public const uint SecurityAnonymous = 0u;
    public const uint SecurityIdentification = 65536u;
    public const uint SecurityImpersonation = 131072u;
    public const uint SecurityDelegation = 196608u;
    public const uint SecurityContextTracking = 262144u;
    public const uint SecurityEffectiveOnly = 524288u;
    public const uint SecuritySqosPresent = 1048576u;
    /// <summary>
    /// The union of the six security bits above (0x10000 through 0x100000), giving 0x1F0000.
    /// </summary>
    public const uint SecurityValidSqosFlags = 2031616u;
    /// <summary>
    /// SetLastError = true on each import keeps the native error code available to
    /// Marshal.GetLastWin32Error, which Seek relies on.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
    public static extern int CloseHandle(nint handle);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CreateFile", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern nint CreateFile(string fileName, uint desiredAccess, uint shareMode, nint securityAttributes, uint creationDisposition, uint flagsAndAttributes, nint templateFile);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetFileTime", SetLastError = true)]
    public static extern bool SetFileTime(nint handle, NativeMethods.FileTime[] creationTime, NativeMethods.FileTime[] lastAccessTime, NativeMethods.FileTime[] lastWriteTime);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetEndOfFile", SetLastError = true)]
    public static extern bool SetEndOfFile(nint handle);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetFilePointer", SetLastError = true)]
    private static extern uint SetFilePointer(nint handle, uint distanceLow, ref uint distanceHigh, NativeMethods.MoveMethod moveMethod);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "ReadFile", SetLastError = true)]
    public static extern bool ReadFile(nint handle, nint buffer, uint bytesToRead, out uint bytesRead, nint overlapped);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "WriteFile", SetLastError = true)]
    public static extern bool WriteFile(nint handle, nint buffer, uint bytesToWrite, out uint bytesWritten, nint overlapped);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FindFirstFile", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern nint FindFirstFile(string fileName, out NativeMethods.FindData findData);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FindNextFile", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool FindNextFile(nint findHandle, out NativeMethods.FindData findData);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "FindClose", SetLastError = true)]
    public static extern bool FindClose(nint findHandle);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "GetFileAttributesEx", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool GetFileAttributesEx(string fileName, NativeMethods.FileExInfoLevel infoLevel, out NativeMethods.FindData fileInformation);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "DeleteFile", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool DeleteFile(string fileName);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "RemoveDirectory", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool RemoveDirectory(string path);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CreateDirectory", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool CreateDirectory(string path, nint securityAttributes);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "MoveFileWithProgress", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool MoveFileWithProgress(string existingFileName, string newFileName, nint progressRoutine, nint data, int flags);
    [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CopyFileEx", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    public static extern bool CopyFileEx(string existingFileName, string newFileName, nint progressRoutine, nint data, nint cancel, int copyFlags);
    /// <summary>
    /// Returns false and a position of 0 on failure. Otherwise it returns the new absolute position
    /// rebuilt from the two 32-bit halves that the native call reports.
    /// </summary>
    public static bool Seek(nint handle, long offset, out long newPosition, NativeMethods.MoveMethod moveMethod) {
        uint low = (uint)(offset & 4294967295L);
        // An offset of 0x1_0000_0005 splits into low = 5 and high = 1. For a negative offset, the
        // unsigned shift keeps the upper two's-complement bits in high.
        uint high = (uint)(offset >>> 32);
        low = SetFilePointer(handle, low, ref high, moveMethod);
        // All ones is also a valid low half for large positions, so it counts as failure only when
        // the last error is nonzero.
        if (low == uint.MaxValue && System.Runtime.InteropServices.Marshal.GetLastWin32Error() != 0) {
            newPosition = 0L;
            return false;
        }
        ulong position = high;
        // Rebuilds the 64-bit position, for example high = 1 and low = 5 give 0x1_0000_0005.
        position = (position << 32) + low;
        newPosition = (long)position;
        return true;
    }
    internal static NativeMethods.FileTime ToFileTime(System.DateTime time) {
        long ticks;
        System.DateTime universal = time.ToUniversalTime();
        // FILETIME counts 100-nanosecond intervals, the same unit as DateTime ticks, so
        // subtracting the epoch's ticks gives the FILETIME value directly.
        ticks = universal.Ticks - FileTimeEpoch.Ticks;
        // Times before the 1601 epoch are clamped to the epoch itself.
        if (ticks < 0L) {
            ticks = 0L;
        }
        return new NativeMethods.FileTime(){HighDateTime = (uint)(ticks >> 32), LowDateTime = (uint)(ticks & 4294967295L)};
    }
    internal static System.DateTime FromFileTime(NativeMethods.FileTime fileTime) {
        long ticks = fileTime.HighDateTime;
        ticks = (ticks << 32) + fileTime.LowDateTime;
        // The result has DateTimeKind.Utc, because AddTicks keeps the kind of FileTimeEpoch.
        return FileTimeEpoch.AddTicks(ticks);
    }
    /// <summary>
    /// Treats both 0 and -1 as invalid, because some native calls signal failure with a null handle
    /// and CreateFile signals it with -1.
    /// </summary>
    internal static bool IsInvalidHandle(System.IntPtr handle) {
        long value = handle.ToInt64();
        if (value == 0L || value == -1L) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Passing DateTime.MinValue for a time sends null for it, so that time is not passed to
    /// SetFileTime. Failure to open the file or to set the times throws IOException.
    /// </summary>
    public static void SetFileTimes(string path, System.DateTime creationTime, System.DateTime lastAccessTime, System.DateTime lastWriteTime) {
        NativeMethods.FileTime[] creation, lastAccess, lastWrite;
        nint handle;
        if (creationTime != System.DateTime.MinValue) {
            NativeMethods.FileTime[] creationValue = new NativeMethods.FileTime[1];
            creationValue[0] = ToFileTime(creationTime);
            creation = creationValue;
        } else {
            creation = null;
        }
        if (lastAccessTime != System.DateTime.MinValue) {
            NativeMethods.FileTime[] lastAccessValue = new NativeMethods.FileTime[1];
            lastAccessValue[0] = ToFileTime(lastAccessTime);
            lastAccess = lastAccessValue;
        } else {
            lastAccess = null;
        }
        if (lastWriteTime != System.DateTime.MinValue) {
            NativeMethods.FileTime[] lastWriteValue = new NativeMethods.FileTime[1];
            lastWriteValue[0] = ToFileTime(lastWriteTime);
            lastWrite = lastWriteValue;
        } else {
            lastWrite = null;
        }
        // Opens an existing file with write access while sharing read access (share mode 1),
        // because setting times needs a writable handle.
        handle = CreateFile(path, GenericWrite, 1u, System.IntPtr.Zero, 3u, FileAttributeNormal, System.IntPtr.Zero);
        try {
            if (IsInvalidHandle(handle)) {
                throw new System.IO.IOException("Cannot open file for setting file creation, last write and/or last access times.");
            }
            if (!SetFileTime(handle, creation, lastAccess, lastWrite)) {
                throw new System.IO.IOException("Cannot set file creation, last write and/or last access times.");
            }
        } finally {
            // Runs on both the success and the exception paths, so the handle from CreateFile is
            // released in each case.
            CloseHandle(handle);
        }
    }
    /// <summary>
    /// Declared with DateTimeKind.Utc so that it lines up with the UTC value produced in
    /// ToFileTime.
    /// </summary>
    private static readonly System.DateTime FileTimeEpoch = new System.DateTime(1601, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    public static readonly nint InvalidHandleValue = new System.IntPtr(-1);
    /// <summary>
    /// The info level passed to GetFileAttributesEx.
    /// </summary>
    internal enum FileExInfoLevel : int {
        Standard = 0,
        MaxInfoLevel = 1,
    }
    /// <summary>
    /// Values match the native FILE_BEGIN, FILE_CURRENT and FILE_END origins that SetFilePointer
    /// expects.
    /// </summary>
    internal enum MoveMethod : int {
        Begin = 0,
        Current = 1,
        End = 2,
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct FileTime {
        public uint LowDateTime;
        public uint HighDateTime;
    }
    /// <summary>
    /// This mirrors the native find-data layout. The field order must not change, and FileName is
    /// marshalled inline as a fixed MAX_PATH (260-character) buffer.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct FindData {
        public uint FileAttributes;
        public NativeMethods.FileTime CreationTime;
        public NativeMethods.FileTime LastAccessTime;
        public NativeMethods.FileTime LastWriteTime;
        /// <summary>
        /// The file size is FileSizeHigh shifted left by 32 plus FileSizeLow.
        /// </summary>
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint ObjectId;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;
    }
}
