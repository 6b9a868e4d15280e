/*
 * Declares the P/Invoke entry points into coredll.dll for handles, file reading and writing,
 * directory searches, attributes, deletion, directory creation, and moving and copying files, and
 * wraps the 32-bit SetFilePointer in a 64-bit Seek. Every import sets SetLastError so callers can
 * read the failure code through Marshal.GetLastWin32Error, and the imports that take path strings
 * marshal them as Unicode. Seek splits the offset into two 32-bit halves, lets the native call
 * write the high half back through the ref argument, and rebuilds the new position from both
 * halves.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.IO
{
    internal static partial class Native
    {
        #region Functions
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern Int32 CloseHandle([In] IntPtr hObject);
        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFile(String lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern Boolean SetFileTime(IntPtr hFile, [In] FileTime[] lpCreationTime, [In] FileTime[] lpLastAccessTime, [In] FileTime[] lpLastWriteTime);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern Boolean SetEndOfFile(IntPtr hFile);

        /// <summary>
        /// Kept private because the offset arrives split in two and the result is ambiguous on its
        /// own; Seek handles the splitting, rejoining and error check.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern uint SetFilePointer(IntPtr hFile, uint lDistanceToMove, ref uint lpDistanceToMoveHigh, MoveMethod dwMoveMethod);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool ReadFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, [In] IntPtr lpOverlapped);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool WriteFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, [In] IntPtr lpOverlapped);

        /// <summary>
        /// The search handle returned here is what FindNextFile advances and what FindClose
        /// releases.
        /// </summary>
        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindFirstFile(String pFileName, out FindData pFindFileData);
        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean FindNextFile(IntPtr hFindFile, out FindData lpFindFileData);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern Boolean FindClose(IntPtr hFindFile);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean GetFileAttributesEx(String lpFileName, GetFileExInfoLevels fInfoLevelId, out FindData lpFileInformation);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean DeleteFile(String lpFileName);
        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean RemoveDirectory(String lpPathName);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean CreateDirectory(String lpPathName, IntPtr lpSecurityAttributes);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean MoveFileWithProgress(String lpExistingFileName, String lpNewFileName, IntPtr lpProgressRoutine, IntPtr lpData, int dwFlags);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean CopyFileEx(String lpExistingFileName, String lpNewFileName, IntPtr lpProgressRoutine, IntPtr lpData, IntPtr pbCancel, int dwCopyFlags);

        public static bool Seek(IntPtr handle, Int64 distance, out Int64 newPosition, MoveMethod moveMethod)
        {
            // Example: distance 0x100000005 gives low32 = 5 and high32 = 1, while distance -1
            // gives 0xFFFFFFFF for both halves because right-shifting a negative Int64 keeps the
            // sign bits.
            uint low32 = (uint)(distance & 0xFFFFFFFF);
            uint high32 = (uint)(distance >> 32);
            low32 = Native.SetFilePointer(handle, low32, ref high32, moveMethod);

            // An all-ones low half can also be a valid position, so it counts as a failure only
            // when the last Win32 error is non-zero too.
            if (low32 == 0xFFFFFFFF && Marshal.GetLastWin32Error() != 0)
            {
                newPosition = 0;
                return false;
            }

            // high32 now holds the high half that the native call wrote back through the ref
            // parameter.
            ulong tempResult = (ulong)high32;

            // Example: high32 = 1 and low32 = 5 rebuild 0x100000005, which is 4294967301.
            tempResult = (tempResult << 32) + low32;

            newPosition = (Int64)tempResult;

            return true;
        }
        #endregion Functions
    }
}
