/*
 * Implements the library's file-system abstraction over the local disk using System.IO. Many
 * operations first pass their path through PrepareLocalPath, which leaves rooted paths alone and
 * joins relative ones onto a per-instance current directory. That directory is cached in
 * _currentDirectory, is derived from the executing assembly's location on first use, and is
 * separate from the process working directory. Listings wrap each entry in DiskFileInfo and filter
 * it through a SearchCondition, and the path helpers handle drive roots and UNC prefixes. Setting
 * attributes, last-write times, symlinks and RestoreFileProperties is refused with exceptions.
 */
using System;
using System.IO;

namespace ComponentPro.IO
{
   /// <summary>
   /// Provides easy access to Local Disk File System.
   /// </summary>
   public partial class DiskFileSystem : FileSystem, IDiskCompatibleFileSystem
   {
      #region Private & Internal Members

      /// <summary>
      /// Milliseconds that DeleteDirectorySync keeps polling, timed with Environment.TickCount, for
      /// the directory to vanish after Directory.Delete returns; after that it throws.
      /// </summary>
      private const int c_deleteDirectoryTimeOut = 2000;

      /// <summary>
      /// The platform's primary and alternate separator characters. DirectorySeparators returns
      /// this array, and the path helpers below use it to split and test paths.
      /// </summary>
      private static readonly char[] s_directorySeparators;

      /// <summary>
      /// Holds the result to <see cref="Path.GetInvalidPathChars" /> method in constructor.
      /// </summary>
      internal static readonly char[] InvalidChars;

		/// <summary>
		/// Shared instance created in the static constructor.
		/// </summary>
		[CLSCompliant(false)]
		public static readonly DiskFileSystem Default;

      /// <summary>
      /// Base for relative paths in PrepareLocalPath. It stays null until GetCurrentDirectorySync
      /// fills it lazily or SetCurrentDirectorySync assigns it. It belongs to this instance and is
      /// separate from the process working directory.
      /// </summary>
      private string _currentDirectory;

		/// <summary>
		/// The separator and invalid-character arrays are assigned before Default is constructed,
		/// so they are already filled in if building the instance reads them.
		/// </summary>
		static DiskFileSystem()
		{
         s_directorySeparators = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
         InvalidChars = System.IO.Path.GetInvalidPathChars();
         Default = new DiskFileSystem();
			Licensing.Common.LicenseManager.OnLicenseFound("ComponentPro.FileSystem");
		}

      /// <summary>
      /// Always returns <see langword="false"/> since DiskFileSystem is not used for RestoreFileProperties scenario
      /// </summary>
      public override bool RestoreFileProperties
      {
         get
            {
            return false;
            }
         // The setter throws for any value, including false, so callers can never change this
         // property.
         set
            {
            throw new FileSystemNotSupportedException("RestoreFileProperties");
            }
      }

      /// <summary>
      /// Rooted paths (drive-qualified, UNC, or starting with a separator) are returned unchanged.
      /// Relative ones are joined onto defaultDir or, when it is null, onto the cached current
      /// directory. Example: "a.txt" with current directory "C:\app\" becomes "C:\app\a.txt".
      /// </summary>
      private string PrepareLocalPath(string defaultDir, string path)
      {
         if (System.IO.Path.IsPathRooted(path))
            return path;
         else
            return CombinePath(defaultDir ?? GetCurrentDirectorySync(null), path);
      }

	   #endregion Private & Internal Members

      #region FileSystem Members

      /// <summary>
      /// Passes no default directory, so relative paths resolve against this instance's current
      /// directory and not the process working directory.
      /// </summary>
      internal string PrepareLocalPath(string path)
      {
         return PrepareLocalPath(null, path);
      }

      /// <summary>
      /// A bare drive such as "C:" from the base resolution gets a trailing backslash, giving
      /// "C:\". This makes the result name the drive root rather than a drive-relative location.
      /// </summary>
      protected override string GetFullPathSync(string path, AsyncOperation asyncOp)
      {
         path = base.GetFullPathSync(path, asyncOp);
         if (path.Length == 2 && path[1] == ':')
            return path + @"\";
         return path;
      }

      /// <summary>
      /// Normalizes the path by removing duplicate separator characters, normalize "." and "..",
      /// preserve/remove leading '/','\' and preserve/remove end separator.
      /// </summary>
      /// <param name="path">Path string to process.</param>
      /// <param name="separators">Allowed separators.</param>
      /// <param name="normalizeSpecialDirs">Normalizes "." and ".." directories.</param>
      /// <param name="persistLeadingSeparator">Persists leading separator, removes or adds when needed according to options.</param>
      /// <param name="persistEndSeparator">Persists end separator, removes or adds when needed according to options.</param>
      public override string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator)
      {
         // for UNC paths
			if (path.Length > 2 && path[0] == '\\' && path[1] == '\\')
            return @"\\" + FileSystemPath.NormalizePath(path, separators, normalizeSpecialDirs, OptionValue.Remove, persistEndSeparator);

         // Non-UNC paths go straight to the shared helper. The UNC branch above instead forces the
         // leading separators to be removed and then prepends exactly two backslashes, so
         // "\\server\share" keeps its prefix whatever persistLeadingSeparator asks.
         return FileSystemPath.NormalizePath(path, separators, normalizeSpecialDirs, persistLeadingSeparator, persistEndSeparator);
      }

      /// <summary>
      /// Represents the synchronous version of the DeleteFile component method.
      /// </summary>
      protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
      {
         path = PrepareLocalPath(path);
         File.Delete(path);
      }

      protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
      {
         filePath = PrepareLocalPath(filePath);

         bool result = File.Exists(filePath);
         return result;
      }

      protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
      {
         path = PrepareLocalPath(path);
         newPath = PrepareLocalPath(newPath);

         // An existing file is moved with File.Move. Anything else, including a missing path, goes
         // to Directory.Move, which raises its own error when no directory exists there.
         if (File.Exists(path))
            File.Move(path, newPath);
         else
            Directory.Move(path, newPath);
      }

      protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
      {
         // Last-write times cannot be set on this file system; every call throws.
         throw new FileSystemNotSupportedException("SetLastWriteTime");
      }

      protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
      {
         path = PrepareLocalPath(path);

         // Files and directories need different System.IO calls. The file check comes first, and
         // the directory call is the fallback.
         if (File.Exists(path))
            return File.GetLastWriteTime(path);
         else
            return Directory.GetLastWriteTime(path);
      }

      protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
      {
         filePath = PrepareLocalPath(filePath);
         // The info object is refreshed through RefreshSync before Length is read, so the size
         // comes from disk at call time.
         DiskFileInfo fileInfo = new DiskFileInfo(filePath);
         fileInfo.RefreshSync(asyncOp);
         return fileInfo.Length;
      }

      public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
      {
         // Wraps an already-known path without touching the disk. originalPath is stored so
         // callers can later see the path in the form they supplied.
         DiskFileInfo fileInfo = new DiskFileInfo(path, isFile, this, OptionValue.Remove);
         fileInfo.mOriginalPath = originalPath;
         return fileInfo;
      }

      protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
      {
         // infoParts is not used; the DiskFileInfo is built from the path alone.
         return new DiskFileInfo(path, this);
      }

      protected internal override FileInfoCollection CreateItemCollection()
      {
         return new FileInfoCollection<DiskFileInfo>();
      }

      protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
      {
         // Directory.Delete() does not delete items if the current directory is the one to be deleted or one of its child.
         // Current directory must be changed before removing it.
         path = NormalizePath(PrepareLocalPath(path));

         // This is the process-wide working directory, not _currentDirectory. It is compared
         // case-insensitively. When it equals the target, or lies below it according to IsSubPath,
         // the process moves to the target's parent taken from GetDirectoryName.
         string curDir = Directory.GetCurrentDirectory();
			if (string.Compare(curDir, path, StringComparison.OrdinalIgnoreCase) == 0 || FileSystemPath.IsSubPath(curDir, path, FileSystemPath.WindowsDirectorySeparators, true))
				Directory.SetCurrentDirectory(GetDirectoryName(path));
         // The delete is non-recursive: a directory that still has entries makes Directory.Delete
         // throw.
         Directory.Delete(path);

        	// The directory can still be reported for a short time after Delete returns, so it is
        	// polled every 10 ms. If it has not disappeared after 2000 ms, a FileSystemException
        	// with CannotDeleteDirectory status is thrown. Unchecked int subtraction of TickCount
        	// values still gives the elapsed time across a counter wrap.
        	int timeout = Environment.TickCount;
      	while (Directory.Exists(path))
	   	{
            if (Environment.TickCount - timeout >= c_deleteDirectoryTimeOut)
               throw new FileSystemException(string.Format("Timeout exceeded while deleting empty directory '{0}'.", path), FileSystemExceptionStatus.CannotDeleteDirectory);

   	   	// wait for OS to delete empty directories
      		System.Threading.Thread.Sleep(10);
	   	}
      }

      public override FileChecksumType[] GetSupportedChecksumTypes()
      {
			// Only indexes 1 and 2 are assigned; element 0 keeps the default value of
			// FileChecksumType.
			FileChecksumType[] ids = new FileChecksumType[3];
			ids[1] = FileChecksumType.MD5;
			ids[2] = FileChecksumType.SHA1;
         return ids;
      }

      protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
      {
         // Existence is checked through DiskFileInfo.Exists, and a missing item yields null rather
         // than an exception. The path is used as given, without PrepareLocalPath.
         DiskFileInfo result = new DiskFileInfo(path, this);
         return result.Exists ? result : null;
      }

      protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
      {
		   throw new NotSupportedException();
      }

      protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
      {
         throw new NotSupportedException();
      }

      /// <summary>
      /// The return value is inverted from what the name suggests: true means the directory already
      /// existed, false that it was just created.
      /// </summary>
      protected internal override bool EnsuresDirectoryCreatedSync(string directoryPath, ProgressFileItem item, AsyncOperation asyncOp)
      {
         directoryPath = PrepareLocalPath(directoryPath);
         if (!Directory.Exists(directoryPath))
         {
            Directory.CreateDirectory(directoryPath);
            return false; // Created
         }
         return true; // Existed
      }

      protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
      {
         path = PrepareLocalPath(path);
         // Directory.CreateDirectory also creates missing parent directories and does nothing if
         // the directory already exists. The returned path is the resolved one.
         Directory.CreateDirectory(path);
         return path;
      }

      protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
      {
         // The caller's form of the path is kept so each entry's mOriginalPath can be built from
         // it. For example, originalPath "docs" and entry "C:\app\docs\a.txt" give "docs\a.txt".
         string originalPath = path;
         // A null path lists this instance's current directory.
         path = (path == null) ? GetCurrentDirectorySync(asyncOp) : PrepareLocalPath(path);

         // basePath defaults to the listed directory, and search conditions are matched relative
         // to it.
         if (basePath == null)
            basePath = path;

         DiskFileInfoCollection result = new DiskFileInfoCollection();

         bool alwaysIncludeDirs = (flags & ListDirFlags.AlwaysIncludeDirs) != 0;

         // GetFiles and GetDirectories return full paths, so entries are built from them directly.
         // All files are added before any directory.
         string[] fileNames = Directory.GetFiles(path);
         string[] dirNames = Directory.GetDirectories(path);

         // Counts every entry before filtering, so it can exceed the number of items actually
         // added.
         result.UnfilteredCount = fileNames.Length + dirNames.Length;

         // Add files
         for (int i = 0; i < fileNames.Length; i++)
         {
            string fileName = fileNames[i];
            DiskFileInfo fileInfo = new DiskFileInfo(fileName, true, this, OptionValue.No);
            // Do not combine path since fileName is absolute.
            if (originalPath != null)
               fileInfo.mOriginalPath = CombinePath(originalPath, FileSystemPath.GetFileName(fileName, DirectorySeparators));
            // A file is kept only on a definite Yes. CheckFileType is set so that the condition's
            // file-type restriction applies.
            if (searchCondition == null || searchCondition.Matches(fileInfo, basePath, MatchOptions.CheckFileType) == MatchResult.Yes)
               result.Add(fileInfo);
         }

         // Add directories
         for (int i = 0; i < dirNames.Length; i++)
         {
            string fileName = dirNames[i];
            DiskFileInfo fileInfo = new DiskFileInfo(fileName, false, this, OptionValue.No);
            // Do not combine path since fileName is absolute.
            if (originalPath != null)
               fileInfo.mOriginalPath = CombinePath(originalPath, FileSystemPath.GetFileName(fileName, DirectorySeparators));
            // Directories bypass the filter when AlwaysIncludeDirs is set or no condition exists.
            // Otherwise a directory stays only if the result is Yes or has the BasePathMatch bit
            // set.
            if (!alwaysIncludeDirs && searchCondition != null)
            {
               MatchResult match = searchCondition.Matches(fileInfo, basePath, MatchOptions.MatchBasePath);
               if (match != MatchResult.Yes && (match & MatchResult.BasePathMatch) == 0)
                  continue;
            }

            result.Add(fileInfo);
         }

         return result;
      }

      protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
      {
         path = PrepareLocalPath(path);
         return Directory.Exists(path);
      }

      protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
      {
         // The value is computed once from the executing assembly's code base and then cached.
         // Later calls return the cached value or whatever SetCurrentDirectorySync stored.
         if (_currentDirectory == null)
         {
            // Any exception while deriving the directory leaves a single backslash as the current
            // directory.
            try
            {
               string tempDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
               // Removes a leading six-character "file:\" prefix left over from the code base URI,
               // so a plain local path remains.
               if (tempDir.StartsWith(@"file:\"))
                  tempDir = tempDir.Remove(0, 6);

               // A trailing backslash is ensured so the cached value always reads as a directory.
               if (!tempDir.EndsWith(@"\"))
                  tempDir += @"\";
               _currentDirectory = tempDir;
            }
            catch { _currentDirectory = @"\"; }
         }

         return _currentDirectory;
      }

      protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
      {
         // The path is resolved through GetFullPath and the result is stored in this instance's
         // field, which PrepareLocalPath then uses.
         path = GetFullPath(path);

         _currentDirectory = path;
      }

      protected internal override bool IsRootPath(string path)
      {
         // Null returns false. The recognised roots are a single separator ("\" or "/"), a letter
         // and colon ("c:"), or that pair plus a separator ("c:\"). Only length and the characters
         // at index 1 and 2 are tested.
         if (path != null)
         {
            if (path.Length == 1 && FileSystemPath.IsSeparator(path[0], DirectorySeparators))
               return true;
            if (path.Length == 2 && path[1] == ':')    // c:
               return true;
            if (path.Length == 3 && path[1] == ':' && FileSystemPath.IsSeparator(path[2], DirectorySeparators))   // c:\
               return true;
         }
         return false;
      }

      public override bool IsPathRooted(string path)
      {
         return System.IO.Path.IsPathRooted(path);
      }

      /// <summary>
      /// An empty path2 returns path1 as is, and an empty path1 or a rooted path2 returns path2.
      /// Otherwise one separator is inserted only when path1 lacks one, so ("C:\a","b") and
      /// ("C:\a\","b") both give "C:\a\b".
      /// </summary>
      public override string CombinePath(string path1, string path2)
      {
         if (string.IsNullOrEmpty(path2))
            return path1;
         if (string.IsNullOrEmpty(path1) || IsPathRooted(path2))
            return path2;

         char lastChar = path1[path1.Length - 1];
         if (lastChar != System.IO.Path.DirectorySeparatorChar && lastChar != System.IO.Path.AltDirectorySeparatorChar)
            return path1 + System.IO.Path.DirectorySeparatorChar + path2;
         return path1 + path2;
      }

      public override string GetDirectoryName(string path)
      {
         // for UNC paths
	      if (path.Length > 2 && path[0] == '\\' && path[1] == '\\' && path.LastIndexOfAny(DirectorySeparators) == 1)
            return path;

         // A UNC path whose last separator is its second leading backslash, such as "\\server",
         // was returned unchanged above. A bare drive from the helper, like "C:", gets a backslash
         // so that the root "C:\" is returned.
         string result = FileSystemPath.GetDirectoryName(path, DirectorySeparators);
         if (result.Length == 2 && result[1] == ':')
            result += '\\';
         return result;
      }

      public override string GetFileName(string path)
      {
         return FileSystemPath.GetFileName(path, DirectorySeparators);
      }

      public override char[] DirectorySeparators { get { return s_directorySeparators; } }

      [CLSCompliant(false)]
      public override char[] InvalidPathChars { get { return InvalidChars; } }

		#endregion

      #region Implementation

      protected internal override FileSystem Clone()
      {
         // A fresh instance, filled through CopyMembersToAnotherSystem.
         DiskFileSystem result = new DiskFileSystem();
         CopyMembersToAnotherSystem(result);
         return result;
      }

      protected internal override void ValidatePath(string path, string paramName)
      {
         FileSystemPath.ValidateLocalPath(path, paramName);
      }

      protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
      {
         FileSystemPath.ValidateLocalPathCanBeEmpty(path, paramName);
      }

      protected internal override CanGetStreamResult CanGetStreamForWriting { get { return CanGetStreamResult.Yes; } }
      protected internal override CanGetStreamResult CanGetStreamForReading { get { return CanGetStreamResult.Yes; } }

      protected internal override System.Exception ProcessException(System.Exception x)
      {
         // Exceptions pass through unchanged; disk errors are not wrapped.
         return x;
      }

      public override string ToString()
      {
         return string.Format("Disk File System: {0}, Thread Id: {1}", UniqueId, ThreadId);
      }

      #endregion

		#region Clean File System Detector Members

		/// <summary>
		/// FileSystemProgressEventArgs.LocalFileInfo treats a source whose system has both
		/// DiskFileSystemCompatible and SameSystemFileCopy as the local side. Both flags are set
		/// here.
		/// </summary>
		public override FileSystemFeatures FileSystemFeatures
      {
         get
            {
            return FileSystemFeatures.DiskFileSystemCompatible | FileSystemFeatures.ReconnectAfterCancel | FileSystemFeatures.ListDirectory | FileSystemFeatures.CopyFileFromAnotherFileSystem |
                  FileSystemFeatures.CopyFileToAnotherFileSystem | FileSystemFeatures.ResumeCopyFrom | 
                  FileSystemFeatures.ResumeCopyTo | FileSystemFeatures.RequirePathNormalization | FileSystemFeatures.MultipleOperationOnSingleInstance |
                     FileSystemFeatures.SameSystemFileCopy;
            }
      }

      #endregion

      #region IDiskCompatibleFileSystem Members

      /// <summary>
      /// Both public SetAttributes overloads route to the explicit interface methods. Those throw
      /// FileSystemNotSupportedException, so attributes cannot be set through this class.
      /// </summary>
      public void SetAttributes(FileInfoBase info, FileAttributes attributes)
      {
         ((IDiskCompatibleFileSystem) this).SetAttributesSync(info, attributes, null);
      }

      void IDiskCompatibleFileSystem.SetAttributesSync(FileInfoBase file, FileAttributes attributes, AsyncOperation asyncOp)
      {
         throw new FileSystemNotSupportedException("SetAttributes");
      }

      public void SetAttributes(string file, FileAttributes attributes)
      {
         ((IDiskCompatibleFileSystem) this).SetAttributesSync(file, attributes, null);
      }

      void IDiskCompatibleFileSystem.SetAttributesSync(string file, FileAttributes attributes, AsyncOperation asyncOp)
      {
         throw new FileSystemNotSupportedException("SetAttributes");
      }

      #endregion

      #region Static Helper Methods

      public static Checksum CalculateLocalChecksum(FileChecksumType type, string localPath)
      {
         FileSystemPath.ValidateLocalPath(localPath, "localPath");
			// Offset 0 and count -1 are passed to cover the whole file.
			return CalculateChecksum(type, localPath, 0, -1);
      }

		public static Checksum CalculateLocalChecksum(FileChecksumType type, string localPath, long offset, long count)
      {
         // Demands.Range checks offset and count before the path is validated.
         Demands.Range(offset, "offset", count, "count");
         FileSystemPath.ValidateLocalPath(localPath, "localPath");
			return CalculateChecksum(type, localPath, offset, count);
      }

      public static Checksum CalculateLocalChecksum(FileChecksumType type, Stream input)
      {
         if (input == null)
            throw new ArgumentNullException("input");

         // Passes -1 as count, the same value the whole-file path overload uses.
         return CalculateChecksum(type, input, -1);
      }

      public static Checksum CalculateLocalChecksum(FileChecksumType type, Stream input, long count)
      {
         if (input == null)
            throw new ArgumentNullException("input");

         // -1 is accepted alongside non-negative counts; anything lower is rejected.
         if (count < -1)
            throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");

         return CalculateChecksum(type, input, count);
      }

      /// <summary>
      /// Represents the synchronous version of the GetFileChecksum component method.
      /// </summary>
      protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
      {
         // Relative paths resolve against this instance's current directory. Offset and length are
         // passed straight to CalculateChecksum.
         path = PrepareLocalPath(path);
			Checksum result = CalculateChecksum(type, path, offset, length);

         return result;
      }

      #endregion
   }
}
