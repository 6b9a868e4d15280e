/*
 * Gives each file-system operation a fixed integer id: None is 0, and the others run from 1 to 33
 * without gaps. Because every value is written out explicitly, reordering or inserting members
 * does not change any existing number.
 */
namespace ComponentPro.IO
{
    public abstract partial class FileSystem
    {
        /// <summary>
        /// The operations that Execute_s_LocalMemberCall runs on a worker thread. The numbers are
        /// the ids the XxxAsync starters pass.
        /// </summary>
        internal enum FileSystem_s_LocalMemberCallIds
        {
            /// <summary>
            /// Zero is the value an unassigned field of this enum holds, so None also means no
            /// operation has been set.
            /// </summary>
            None = 0,
            CreateDirectory = 1,
            SetCurrentDirectory = 2,
            Rename = 3,
            SetLastWriteTime = 4,
            GetLastWriteTime = 5,
            GetCurrectDirectory = 6,
            DeleteFile = 7,
            DeleteDirectory = 8,
            Delete = 9,
            DirectoryExists = 10,
            FileExists = 11,
            FileExistsWithFilterArgs = 12,
            GetFileLength = 13,
            GetItemInfo = 14,
            ListDirectory = 15,
            MoveDirectoryWithoutFileSystems = 16,
            ListName = 17,
            QuickSync = 18,
            Search = 19,
            GetDirectorySize = 20,
            GetFileChecksum = 21,
            WriteWriteFileContentFromRemoteFileSystem = 22,
            /// <summary>
            /// The eight CopyTo ids, 23 to 30, are separate values distinguished only by their
            /// numeric suffix.
            /// </summary>
            CopyTo1 = 23,
            CopyTo2 = 24,
            CopyTo3 = 25,
            CopyTo4 = 26,
            CopyTo5 = 27,
            CopyTo6 = 28,
            CopyTo7 = 29,
            CopyTo8 = 30,
            ForEachFile = 31,
            ForEachDirectory = 32,
            /// <summary>
            /// The highest id; a new member added after it must take a number above 33 to keep the
            /// existing ids unchanged.
            /// </summary>
            MoveDirectory = 33
        }
    }
}
