using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provides operations on local disk file system.
    /// </summary>
    /// <remarks>
    /// Please see the remarks section for <see cref="FileSystem"/>
    /// abstract class for general remarks on working with file systems.
    /// <para/>
    /// 'parent' directories '.' and '..' are supported. See the 'Working with Part Directory' in the FileSystem class - below is a repetition of the given example:
    /// <code>
    /// FileSystem fs = new DiskFileSystem();
    /// fs.CreateDirectory("c:\\temp");
    /// string path2 = fs.CombinePath("c:\\temp", "./sample/./sample2/../sample3/../file.txt");
    /// // path2 = c:\\temp\\sample\\file.txt
    /// 
    /// // separator is optional, normalization is performed automatically.
    /// path2 = fs.CombinePath("c:\\temp\\dir1", "..\\dir2");
    /// // path2 = c:\\temp\\dir2
    /// </code>
    /// <para/>
    /// About resumability property for methods 
    /// <see cref="FileSystem.BeginCopyFileTo(FileInfoBase, FileInfoBase, bool, OverwriteControl, int, int, System.AsyncCallback, object)"/>, 
    /// <see cref="FileSystem.BeginCopyFileTo(FileInfoBase, FileInfoBase, bool, OverwriteControl, int, int, int, int, System.AsyncCallback, object)"/>,
    /// <see cref="FileSystem.CopyFileTo(FileInfoBase, FileInfoBase, bool, OverwriteControl, int, int)"/> and 
    /// <see cref="FileSystem.CopyFileTo(FileInfoBase, FileInfoBase, bool, OverwriteControl, int, int, int, int)"/>:
    /// <para/>
    /// The component assumes that the target file is a previous copy of the source file in two cases, which assures the verifies of a previous operation:
    /// <list type="bullet">
    /// <item>
    /// When the source and target file paths are same and <see cref="System.IO.File.GetLastWriteTime"/> returns the same values in the source and target
    /// file (Watch out the <b>time resolution</b> between the two disk file systems) and source file length is bigger than the 
    /// target file size.
    /// </item>
    /// <item>
    /// When the source and target file names are same and <see cref="System.IO.File.GetLastWriteTime"/> returns the 
    /// same values in the source and target and source file length is bigger than the target file size.
    /// </item>
    /// </list>
    /// </remarks>
    public partial class DiskFileSystem : FileSystem, IDiskCompatibleFileSystem
    {
        private const int DeleteDirectoryTimeoutMillis = 2000;
        private string cachedCurrentDirectory;
        private static readonly char[] directorySeparators = {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar};
        internal static readonly char[] invalidPathChars = Path.GetInvalidPathChars();

        /// <summary>
        /// A readonly instance that can be used to retrieve disk file system information.
        /// </summary>
        /// <remarks>
        /// This is a 'read-only' instance. You cannot perform any modification operation through this instance. To perform
        /// modification actions, please instantiate a private <see cref="DiskFileSystem"/> object.
        /// </remarks>
        public static readonly DiskFileSystem Default = new DiskFileSystem();

        static DiskFileSystem()
        {
            ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.FileSystem.NetCore");
        }

        #region Internal Helpers

        /// <summary>
        /// Rooted paths are returned unchanged; relative paths are resolved against basePath, or
        /// against the cached current directory when basePath is null or empty.
        /// </summary>
        private string GetPath(string basePath, string path)
        {
            if (Path.IsPathRooted(path))
                return path;
            
            // If the cached current directory is null, CombinePath returns the relative path
            // unchanged, so the later System.IO call resolves it against the process working
            // directory.
            return CombinePath(string.IsNullOrEmpty(basePath)
                                   ? GetCurrentDirectorySync(null)
                                   : basePath, path);
        }

        internal string GetPath(string path)
        {
            return GetPath(null, path);
        }

        #endregion

        #region FileSystem Overrides

        protected override string GetFullPathSync(string path, AsyncOperation asyncOp)
        {
            path = base.GetFullPathSync(path, asyncOp);

            // A bare drive such as "c:" means the current directory on that drive, so a separator
            // is appended to give the drive root "c:\".
            if (path.Length == 2 && path[1] == ':')
                return path + "\\";

            return path;
        }

        public override string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs,
                                             OptionValue persistLeadingSeparator, OptionValue persistEndSeparator)
        {
            // A UNC path starts with two backslashes; the generic normalizer would collapse them,
            // so they are cut off as a leading separator and added back.
            if (path.Length > 2 && path[0] == '\\' && path[1] == '\\') // this is a UNC path            
                return @"\\" + FileSystemPath.NormalizePath(path, separators, normalizeSpecialDirs, OptionValue.No,
                                                     persistEndSeparator);

            return FileSystemPath.NormalizePath(path, separators, normalizeSpecialDirs, persistLeadingSeparator, persistEndSeparator);
        }

        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = GetPath(path);
            
            File.Delete(path);
        }

        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            filePath = GetPath(filePath);

            return File.Exists(filePath);
        }

        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = GetPath(path);
            newPath = GetPath(newPath);

            // Files and directories need different System.IO calls; anything that is not an
            // existing file is treated as a directory, which throws if it does not exist either.
            if (File.Exists(path))
                File.Move(path, newPath);
            else
                Directory.Move(path, newPath);
        }

        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            path = GetPath(path);

            if (File.Exists(path))
                File.SetLastWriteTime(path, lastWriteTime);
            else
                Directory.SetLastWriteTime(path, lastWriteTime);
        }

        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            path = GetPath(path);

            if (File.Exists(path))
                return File.GetLastWriteTime(path);

            return Directory.GetLastWriteTime(path);
        }

        protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
        {
            filePath = GetPath(filePath);

            // Length comes from a refreshed DiskFileInfo, so the size is read from disk at the
            // time of the call.
            DiskFileInfo info = new DiskFileInfo(filePath);
            info.RefreshSync(asyncOp);

            return info.Length;
        }

        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            DiskFileInfo dfInfo = new DiskFileInfo(path, isFile, this, OptionValue.No);
            // originalPath keeps the path as the caller gave it, before it was resolved.
            dfInfo._OriginalName = originalPath;

            return dfInfo;
        }

        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            return new DiskFileInfo(path, this);
        }

        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<DiskFileInfo>();
        }

        /// <summary>
        /// A failsafe implementation is run on <see cref="Directory.Delete(string)"/>. This is because
        /// of the time that Windows system cannot perform the exact directory removal.
        /// <para/>
        /// This method waits for maximum 2 seconds period while checking the nonexistence of the directory.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(GetPath(path));

            string currentDir = Directory.GetCurrentDirectory();

            // If the process working directory is the target or lies inside it, it is moved to the
            // parent first; the comparison ignores case, matching Windows paths.
            if (string.Compare(currentDir, path, StringComparison.OrdinalIgnoreCase) == 0 ||
                FileSystemPath.IsSubPath(currentDir, path, FileSystemPath.WindowsDirectorySeparators, true))
            {
                // GetDirectoryName turns "c:" into "c:\", so deleting a top-level folder moves the
                // working directory to the drive root rather than to a drive-relative path.
                Directory.SetCurrentDirectory(GetDirectoryName(path));
            }
            
            // Directory.Delete without the recursive flag, so only an empty directory can be
            // removed here; a non-empty one throws.
            Directory.Delete(path);

            // Environment.TickCount wraps around, but the subtraction is still correct across the
            // wrap for intervals under about 24 days.
            int tickCount = Environment.TickCount;

            // The directory may still be listed for a short time after Delete returns, so
            // existence is polled every 10 ms until it disappears.
            while (Directory.Exists(path))
            {
                // After 2000 ms of polling the call fails with CannotDeleteDirectory even though
                // Delete itself did not throw.
                if (Environment.TickCount - tickCount >= DeleteDirectoryTimeoutMillis)
                    throw new FileSystemException(string.Format("Timeout exceeded while deleting empty directory '{0}'.", path), FileSystemExceptionStatus.CannotDeleteDirectory);

                Thread.Sleep(10);
            }
        }

        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            DiskFileInfo info = new DiskFileInfo(path, this);

            // A missing item gives null instead of an exception, so callers test for null.
            if (!info.Exists)
                return null;

            return info;
        }

        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        protected internal override bool EnsuresDirectoryCreatedSync(string directoryPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            directoryPath = GetPath(directoryPath);

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
                // The return value tells whether the directory already existed: false means it was
                // just created, true means it was there before.
                return false;
            }

            return true;
        }

        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
           path = GetPath(path);

            Directory.CreateDirectory(path);

            return path;
        }

        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            string originalPath = path;
            // A rooted basePath becomes the anchor for resolving path; otherwise the current
            // directory is used.
            path = GetPath(basePath != null && IsPathRooted(basePath) ? basePath : GetCurrentDirectory(), path);

            if (basePath == null)
                basePath = path;

            DiskFileInfoCollection dfInfoCollection = new DiskFileInfoCollection();

            bool alwaysAdd = (flags & ListDirFlags.AlwaysIncludeDirs) != 0;

            // special case: c: means current directory in c: but we need c:\ since Directory.GetFiles is 
            // different in C: and C:\.
            if (path.Length == 2 && path[1] == ':')
            {
                path += "\\";
            }

            string[] files;

            files = Directory.GetFiles(path);

            string[] directories;

            directories = Directory.GetDirectories(path);

            // UnfilteredCount counts every file and directory found, before the search condition
            // filters any out.
            dfInfoCollection.UnfilteredCount = files.Length + directories.Length;

            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i];

                DiskFileInfo diskFileInfo = new DiskFileInfo(fileName, true, this, OptionValue.Auto);

                if (originalPath != null)
                    diskFileInfo._OriginalName = CombinePath(originalPath, FileSystemPath.GetFileName(fileName, DirectorySeparators));

                if (searchCondition == null || 
                    searchCondition.Matches(diskFileInfo, basePath, MatchOptions.CheckFileType) == MatchResult.Yes)
                    dfInfoCollection.Add(diskFileInfo);
            }

            for (int i = 0; i < directories.Length; i++)
            {
                string dirName = directories[i];

                DiskFileInfo diskFileInfo = new DiskFileInfo(dirName, false, this, OptionValue.Auto);

                if (originalPath != null)
                    diskFileInfo._OriginalName = CombinePath(originalPath, FileSystemPath.GetFileName(dirName, DirectorySeparators));

                // With AlwaysIncludeDirs every subdirectory is kept whatever the condition, so a
                // recursive walk can still go down into it.
                if (!alwaysAdd && searchCondition != null)
                {
                    MatchResult result = searchCondition.Matches(
                        diskFileInfo, basePath, MatchOptions.MatchBasePath);

                    // A directory that does not match is still kept when its path matches the base
                    // path, because files below it may match.
                    if (result != MatchResult.Yes && (result & MatchResult.BasePathMatch) == 0)
                        continue;
                }

                dfInfoCollection.Add(diskFileInfo);
            }

            return dfInfoCollection;
        }

        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            path = GetPath(path);

            return Directory.Exists(path);
        }

        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            // The current directory is read from the process only once and then cached;
            // SetCurrentDirectorySync changes only this cache, never the process.
            if (cachedCurrentDirectory == null)
            {
                try
                {
                    // If the process call throws, the cache stays null and the read is tried again
                    // on the next call.
                    cachedCurrentDirectory = Directory.GetCurrentDirectory();
                }
                catch
                {
                }
            }            

            return cachedCurrentDirectory;
        }

        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            // Only the instance's view changes; Directory.SetCurrentDirectory is not called.
            path = GetFullPath(path);
            this.cachedCurrentDirectory = path;
        }

        protected internal override bool IsRootPath(string path)
        {
            // Root forms accepted: a single separator, "c:", and "c:\" or "c:/".
            if (path != null)
            {
                if (path.Length == 1 && FileSystemPath.IsDirectorySeparator(path[0], DirectorySeparators))
                    return true;

                if (path.Length == 2 && path[1] == ':')
                    return true;

                if (path.Length == 3 && path[1] == ':' && FileSystemPath.IsDirectorySeparator(path[2], DirectorySeparators))
                    return true;
            }

            return false;
        }

        public override bool IsPathRooted(string path)
        {
            return Path.IsPathRooted(path);
        }

        public override string CombinePath(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path2))
                return path1;
            // A rooted second part replaces the first, so "c:\a" combined with "d:\b" gives
            // "d:\b".
            if (string.IsNullOrEmpty(path1) || IsPathRooted(path2))
                return path2;

            char lastChar = path1[path1.Length - 1];

            // A separator is added only when path1 does not already end with one: "c:\temp" + "x"
            // gives "c:\temp\x", and "c:\temp\" + "x" gives the same.
            if (lastChar != Path.DirectorySeparatorChar && lastChar != Path.AltDirectorySeparatorChar)
                return path1 + Path.DirectorySeparatorChar + path2;

            return path1 + path2;
        }

        public override string GetDirectoryName(string path)
        {
            // A UNC path with no separator after its leading pair, such as "\\server", is its own
            // parent and comes back unchanged.
            if (path.Length > 2 && path[0] == '\\' && path[1] == '\\' && path.LastIndexOfAny(DirectorySeparators) == 1)
                return path;

            string dirPath = FileSystemPath.GetDirectoryName(path, DirectorySeparators);

            // Parent "c:" is widened to "c:\" so that it names the drive root, not the current
            // directory on that drive.
            if (dirPath.Length == 2 && dirPath[1] == ':')                            
                dirPath += "\\";

            return dirPath;
        }

        public override string GetFileName(string path)
        {
            return FileSystemPath.GetFileName(path, DirectorySeparators);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <remarks>
        /// Both directory separator characters - '\' and '/' are supported. 
        /// The returned value is only <see cref="Path.DirectorySeparatorChar"/> and <see cref="Path.AltDirectorySeparatorChar"/>.
        /// </remarks>
        public override char[] DirectorySeparators
        {
            get { return directorySeparators; }
        }

        /// <inheritdoc/>
        /// <remarks>
        /// Invalid path chars are retrieved from <see cref="Path.GetInvalidPathChars"/>.
        /// </remarks>
        public override char[] InvalidPathChars
        {
            get { return invalidPathChars; }
        }

        protected internal override FileSystem Clone()
        {
            DiskFileSystem fs = new DiskFileSystem();
            // The new instance receives this instance's copyable settings so the clone acts like
            // the original.
            CopyMembersToAnotherSystem(fs);
            return fs;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <remarks>
        /// UNC paths are also checked for invalid path chars and length.
        /// See <see cref="FileSystemPath.ValidateLocalPath"/>.
        /// </remarks>
        protected internal override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidateLocalPath(path, paramName);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <remarks>
        /// UNC paths are also checked for invalid path chars and length. There is also a special check for UNC path - \\FTP, which is internally used by FTP FileSystem.
        /// See <see cref="FileSystemPath.ValidateLocalPathCanBeEmpty(string, string)"/>.
        /// </remarks>
        protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidateLocalPathCanBeEmpty(path, paramName);
        }

        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.Yes; }
        }

        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.Yes; }
        }

        protected internal override Exception ProcessException(Exception x)
        {
            // Disk exceptions are passed on unchanged, with no wrapping.
            return x;
        }

        /// <summary>
        /// Returns a string giving information about this instance.
        /// </summary>
        /// <returns>Returns a string giving simple information about this instance.</returns>
        public override string ToString()
        {
            return string.Format("Disk File System: {0}, Thread Id: {1}", this.UniqueId, this.ThreadId);
        }

        /// <value>
        /// <para>
        /// Returns the features supported by the local disk file system.
        /// </para>
        /// </value>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                return FileSystemFeatures.DiskFileSystemCompatible |
                       FileSystemFeatures.ReconnectAfterCancel | FileSystemFeatures.ListDirectory |
                       FileSystemFeatures.CopyFileFromAnotherFileSystem |
                       FileSystemFeatures.CopyFileToAnotherFileSystem |
                       FileSystemFeatures.ResumeCopyFrom |
                       FileSystemFeatures.ResumeCopyTo |
                       FileSystemFeatures.RequirePathNormalization |
                       FileSystemFeatures.MultipleOperationOnSingleInstance |
                       FileSystemFeatures.SameSystemFileCopy;
            }
        }

        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            return new FileChecksumType[] {FileChecksumType.Crc, FileChecksumType.MD5, FileChecksumType.SHA1};
        }
        #endregion

        #region IDiskCompatible Implementation

        /// <inheritdoc/>
        public void SetAttributes(FileInfoBase info, FileAttributes attributes)
        {
            ((IDiskCompatibleFileSystem)this).SetAttributesSync(info, attributes, null);
        }

        void IDiskCompatibleFileSystem.SetAttributesSync(FileInfoBase file, FileAttributes attributes, AsyncOperation asyncOp)
        {
            // This overload uses FullName as it is, without resolving it against the current
            // directory as the string overload does.
            File.SetAttributes(file.FullName, attributes);
        }

        /// <inheritdoc/>
        public void SetAttributes(string file, FileAttributes attributes)
        {
            ((IDiskCompatibleFileSystem)this).SetAttributesSync(file, attributes, null);
        }

        void IDiskCompatibleFileSystem.SetAttributesSync(string file, FileAttributes attributes, AsyncOperation asyncOp)
        {
            file = GetPath(file);
            File.SetAttributes(file, attributes);
        }

        /// <summary>
        /// Calculates <b>Cyclic Redundancy Check</b> value of a file.
        /// </summary>
        /// <returns>CRC32 value of the file.</returns>
        /// <param name="localPath">Path of a local file</param>
        /// <exception cref="IOException">File is missing, path is invalid or user does not have access</exception>
        /// <example>
        /// <code>
        /// uint crc = (uint) DiskFileSystem.CalculateLocalChecksum(FileChecksumType.Crc, "c:\\test\\test.txt").Value;
        /// Console.WriteLine(crc);
        /// </code>
        /// </example>
        public static Checksum CalculateLocalChecksum(FileChecksumType type, string localPath)
        {
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // Offset 0 and length -1 make the checksum cover the whole file.
            return CalculateChecksum(type, localPath, 0, -1);
        }

        /// <summary>
        /// Calculates <b>Cyclic Redundancy Check</b> value of a file.
        /// </summary>
        /// <returns>CRC32 value of the file.</returns>
        /// <param name="input">A System.IO.Stream containing the target file content</param>
        /// <exception cref="IOException">Cannot read from the stream.</exception>
        /// <example>
        /// <code>
        /// uint crc = (uint) DiskFileSystem.CalculateLocalChecksum(FileChecksumType.Crc, File.OpenRead("c:\\test\\test.txt")).Value;
        /// Console.WriteLine(crc);
        /// </code>
        /// </example>
        public static Checksum CalculateLocalChecksum(FileChecksumType type, Stream input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            return CalculateChecksum(type, input, -1);
        }

        /// <summary>
        /// Calculates <b>Cyclic Redundancy Check</b> value of a file.
        /// </summary>
        /// <returns>CRC32 value of the file.</returns>
        /// <param name="count">Number of bytes to be used while calculating CRC. Pass -1 for all bytes.</param>
        /// <param name="input">A System.IO.Stream containing the target file content</param>
        /// <exception cref="ArgumentOutOfRangeException">count of -1 and less</exception>
        /// <exception cref="IOException">Cannot read from the stream.</exception>
        /// <example>
        /// <code>
        /// uint crc = (uint) DiskFileSystem.CalculateLocalChecksum(FileChecksumType.Crc, File.OpenRead("c:\\test\\test.txt"), 1024).Value;
        /// Console.WriteLine(crc);
        /// </code>
        /// </example>
        public static Checksum CalculateLocalChecksum(FileChecksumType type, Stream input, long count)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // -1 means all bytes; any value below it is rejected.
            if (count < -1)
                throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");

            return CalculateChecksum(type, input, count);
        }

        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            path = GetPath(path);
            return CalculateChecksum(type, path, offset, length);
        }

        #endregion
    }
}
