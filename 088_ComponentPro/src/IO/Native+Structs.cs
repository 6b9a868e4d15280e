/*
 * Declares the structures passed to the native file calls and the information level for
 * GetFileAttributesEx. Both structs use sequential layout, so their field order must match the
 * native structures exactly.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace ComponentPro.IO
{
    internal enum GetFileExInfoLevels
    {
        Standard = 0,
        MaxInfoLevel = 1
    }

    internal static partial class Native
    {
        #region Structs

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FileTime
        {
            /// <summary>
            /// The low half comes first, matching the native layout of the 64-bit count that
            /// ToFileTime splits.
            /// </summary>
            public uint LowDateTime;
            public uint HighDateTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FindData
        {
            /// <summary>
            /// The first six fields match the attribute data that GetFileAttributesEx writes at the
            /// Standard level, which lets that import fill a FindData.
            /// </summary>
            public uint FileAttributes;
            public FileTime CreationTime;
            public FileTime LastAccessTime;
            public FileTime LastWriteTime;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint ObjectId;
            /// <summary>
            /// The name is inlined as a fixed block of 260 characters, so longer names cannot be
            /// returned here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FileName;
        }

        #endregion Structs
    }
}
