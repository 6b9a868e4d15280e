using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provides all file information that a <see cref="FileSystem"/> object supports for any 
    /// file such as, name, size, date/time, and attributes. 
    /// </summary>
    /// <seealso cref="FileInfoCollection"/>
    public abstract class FileInfoBase
    {
        /// <summary>
        /// Gets the name of the file or directory. 
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the full path of the file or directory. The symlink
        /// of this file or folder (if it is a symbolic link). 
        /// </summary>
        /// <remarks>
        /// <para>
        /// Note that file system object models always represent the file or folder 
        /// detected as symlink (<see cref="IsSymlink"/> property returns true) using its
        /// original nature in the file system. For example, if the symlink shortcut
        /// is a file shortcut, the model will deal with the symlink as a file and raise
        /// methods or events accordingly (such as, <see cref="FileSystem.OpenReadStreamSync"/>, 
        /// <see cref="FileSystem.Delete"/>, etc). If the symlink shortcut is a folder,
        /// the model will deal with it as a folder, retrieving its content, 
        /// uploading/downloading it, etc. In all cases, <see cref="FullName"/> property will
        /// return the full path of the symlink (the path of the shortcut itself). If 
        /// you need to perform an operation on the symlink target, <see cref="SymlinkPath"/>
        /// property will include the path of the symlink target. 
        /// </para>
        /// <para>
        /// Note that <see cref="SymlinkPath"/> will always include a symlink target path which is different from the
        /// returned object path. It returns null if the object is of Directory or File type
        /// (not Symlink).
        /// </para>
        /// </remarks>
        /// <example>
        /// <para>
        /// The following example deletes a file or a folder only if their size is 
        /// greater than 1,000,000 bytes. 
        /// </para>
        /// <code>
        /// string ftpDirectory = "/folder/";
        /// FTPFileSystem ftpFileSystem = new FTPFileSystem("ftp.server.com");
        /// foreach (FileInfoBase fileInfo in ftpFileSystem.GetChildrenSync(ftpDirectory, SearchConditionFileTypes.Any, 
        ///                                                                     null))
        /// {
        ///     if (fileInfo.IsSymlink)
        ///         Console.WriteLine("File Symlink BasePath: " + fileInfo.FullName);
        ///         Console.WriteLine("File Symlink TargetPath: " + fileInfo.SymlinkPath);
        ///     else
        ///         Console.WriteLine("File/Folder BasePath: " + fileInfo.FullName);
        ///     if (fileInfo.Length > 1000000)
        ///         fileInfo.Delete();
        /// }
        /// </code>
        /// </example>
        public abstract string SymlinkPath { get; }

        /// <summary>
        /// Gets the full path of the file or directory. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// The value returned is based on the file system being used and the separator set in its
        /// <see cref="FileSystem.Separator"/>.
        /// </para>
        /// <para>
        /// For symbolic links (<see cref="IsSymlink"/>), the
        /// path will point to the original item pointed to by the shortcut, 
        /// with the new name if you are using of a destination object of a rename 
        /// operation. 
        /// </para>
        /// <para>
        /// Note that file system object models always represent the file or folder 
        /// detected as symlink (<see cref="IsSymlink"/> property returns true) using its
        /// original nature in the file system. For example, if the symlink shortcut
        /// is a file shortcut, the model will deal with the symlink as a file and raise
        /// methods or events accordingly (such as, <see cref="FileSystem.OpenReadStreamSync"/>, 
        /// <see cref="FileSystem.Delete"/>, etc). If the symlink shortcut is a folder,
        /// the model will deal with it as a folder, retrieving its content, 
        /// uploading/downloading it, etc. In all cases, <see cref="FullName"/> property will
        /// return the full path of the symlink (the path of the shortcut itself). If 
        /// you need to perform an operation on the actual symlink target path, <see cref="SymlinkPath"/>
        /// property will return its path, if available. 
        /// </para>
        /// </remarks>
        public abstract string FullName { get; }

        /// <summary>
        /// Updates the full name of the file or directory, together with the full name
        /// of any child objects if this object has children in the file system. 
        /// </summary>
        /// <param name="newFullName">The full path to assign.</param>
        /// <remarks>
        /// This method will not rename the actual file or directory represented by 
        /// this object. It only alters the value of the <see cref="FullName"/> property. 
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public abstract void UpdateFullName(string newFullName);

        /// <summary>
		/// Gets the directory that contains this file or directory. 
		/// </summary>
		/// <remarks>
		/// The value returned is based on the file system being used and the separator set in its
         /// <see cref="FileSystem.Separator"/>.
		/// </remarks>
		public virtual string DirectoryName
        {
            get
            {
                // Returns null when there is no path or no owning file system, instead of
                // throwing.
                if (FullName != null && FileSystem != null)
                    return FileSystem.GetDirectoryName(FullName);
                return null;
            }
        }

        /// <summary>
		/// Gets the date and time the file system item was created. 
		/// </summary>
        public abstract DateTime CreationTime { get; }

        /// <summary>
		/// Gets the last time the file system item was accessed. 
		/// </summary>
        public abstract DateTime LastAccessTime { get; }

        /// <summary>
		/// Gets the date and time the file system item was last written to. 
		/// </summary>
        public abstract DateTime LastWriteTime { get; }

        /// <summary>
		/// Gets the attributes for this file system item. 
		/// </summary>
        public abstract FileAttributes Attributes { get; }

        /// <summary>
		/// Gets the length in bytes of the file or directory. 
		/// </summary>
		/// <remarks>
		/// Directory sizes will always be 0 since different implementations have 
		/// different methods to calculate the directory sizes. For example, local 
		/// file system stores a special value for the directory size internally, where
        /// the FTP file system doesn't even provide the directory size.
		/// </remarks>
        public abstract long Length { get; }

        /// <summary>
        /// Gets the original path of the file. The original path is the path used to obtain 
        /// this file or folder. This path is not altered as the object moves, renames to another
        /// location, etc. This path never changes unless the object is refreshed
        /// (resulting in a different instance of <see cref="FileInfoBase"/>).
        /// </summary>
        public virtual string OriginalPath
        {
            get
            {
                // By default the original path is the same as FullName, so after UpdateFullName it
                // follows the new name unless an override keeps the first path.
                return FullName;
            }
        }

        /// <summary>
		/// Gets a boolean value indicating whether this object represents a file. 
		/// </summary>
        public abstract bool IsFile { get; }

        /// <summary>
		/// Gets a boolean value indicating whether this object represents a directory. 
		/// </summary>
        public abstract bool IsDirectory { get; }

        /// <summary>
        /// Gets a boolean value indicating whether this object represents a symbolic link. 
        /// </summary>
        public abstract bool IsSymlink { get; }

        /// <summary>
        /// Resets the cached information of this object.
        /// </summary>
        protected abstract void Reset();

        /// <summary>
        /// Refreshes this file or directory information.
        /// </summary>
        /// <param name="asyncOp">The asynchronous operation context, or null.</param>
        /// <returns>True if file or directory was refreshed successfully, false otherwise. </returns>
        protected internal abstract bool RefreshSync(AsyncOperation asyncOp);

        /// <summary>
		/// Determines whether two <see cref="FileInfoBase"/> object point to the 
		/// same file system item. This method will match file paths. It has
		/// no side effects. 
		/// </summary>
		/// <param name="target">A reference to a different <see cref="FileInfoBase"/> to compare this one to. </param>
		/// <returns>True if two <see cref="FileInfoBase"/> object point to the 
		/// same file system item, file false otherwise. </returns>
		/// <seealso cref="Matches(SearchCondition)"/> 
		/// <seealso cref="FileInfoCollection.IndexOf(FileInfoBase)"/>
		public abstract bool IsSameAs(FileInfoBase target);

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        /// <param name="share">The sharing mode to open the file with.</param>
        /// <returns>A stream to read the file contents from.</returns>
        public abstract Stream OpenRead(FileShare share);

        /// <summary>
        /// Opens the file for writing.
        /// </summary>
        /// <param name="overwrite">True to overwrite an existing file.</param>
        /// <param name="share">The sharing mode to open the file with.</param>
        /// <returns>A stream to write the file contents to.</returns>
        public abstract Stream OpenWrite(bool overwrite, FileShare share);

        /// <summary>
        /// Copies the properties from the specified <see cref="FileInfoBase"/> object to this object.
        /// </summary>
        /// <param name="source">The source file to copy the properties from.</param>
        /// <param name="asyncOp">The asynchronous operation context, or null.</param>
        protected internal abstract void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp);

		/// <summary>
        /// Evalautes whether match this file's info with the specified
        /// search and filter conditions. This method will return false if 
        /// the file shouldn't be chosen and true if it should. This method
        /// will always return true if <c>conditions</c> is null. 
        /// </summary>
        /// <param name="conditions">contains the search conditions and 
        /// filters to evaluate this file against. This parameter
        /// can be set to null to bypass filter evaluation. </param>
        /// <returns>False if the file shouldn't be chosen and true if
        /// it should. </returns>
        /// <seealso cref="MatchesOne(SearchCondition[])"/> 
        /// <seealso cref="MatchesAll(SearchCondition[])"/> 
        /// <seealso cref="IsSameAs(FileInfoBase)"/>
        public virtual bool Matches(SearchCondition conditions)
        {
            // A null condition matches everything.
            return conditions == null ? true : conditions.Matches(this);
        }

        /// <summary>
        /// Evaluates this file info against the specified rules. 
        /// This method will return true if the file info abides by ANY 
        /// filter condition in the specified array. 
        /// This method will always return true if <c>conditions</c> is null. 
        /// </summary>
        /// <param name="conditions">contains the rules to evaluate this 
        /// file info against. This parameter
        /// can be set to null to bypass rule evaluation. </param>
        /// <returns>False if the passed in conditions are not met and true if
        /// any is. </returns>
        /// <seealso cref="MatchesAll(SearchCondition[])"/> 
        /// <seealso cref="Matches(SearchCondition)"/> 
        /// <seealso cref="IsSameAs(FileInfoBase)"/>
        public virtual bool MatchesOne(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesOneCondition(this, conditions);
        }

        /// <summary>
        /// Evaluates this file info against the specified rules. 
        /// This method will return true if the file info abides by ALL 
        /// filter conditions in the specified array. 
        /// This method will always return true if <c>conditions</c> is null. 
        /// </summary>
        /// <param name="conditions">contains the rules to evaluate this 
        /// file info against. This parameter
        /// can be set to null to bypass rule evaluation. </param>
        /// <returns>False if the passed in conditions are not met and true if
        /// any is. </returns>
        /// <seealso cref="MatchesOne(SearchCondition[])"/> 
        /// <seealso cref="Matches(SearchCondition)"/> 
        /// <seealso cref="IsSameAs(FileInfoBase)"/>
        public virtual bool MatchesAll(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesAllConditions(this, conditions);
        }
        
        /// <summary>
		/// Returns a boolean value indicating whether the name of this local file 
		/// matches the case-sensitive search pattern using wildcard 
		/// characters: * matches zero or more characters, + matches one
		/// or more characters, ? matches a single character. This method only matches
		/// the last part in the pattern (e.g. in the "d:*.txt" pattern, it matches 
		/// "*.txt" only. 
		/// </summary>
		/// <param name="pattern">The search pattern to match the file name to.
        /// C# like regular expressions can also be used by prepending "regex:" to
        /// the string. This allows advanced search options not supported by
        /// partial wildcards, for example:
        /// /[abc]/ - matches files with a,b or c in their names.
		/// </param>
		/// <remarks>
        /// <P>
		/// Pattern should not be null. If null, File.Exists(fullFilePath) is 
		/// used to determine whether the file exists. This method is more efficient 
		/// than utilizing regular expressions.
        /// </P>
        /// <P>
        /// C# like regular expressions can also be used by prepending "regex:" to
        /// the string. This allows advanced search options not supported by
        /// partial wildcards, for example:
        /// /[abc]/ - matches files with a,b or c in their names.
        /// See http://www.codeproject.com/KB/string/regexpintro.aspx
        /// </P>
		/// </remarks>
		/// <seealso cref="FullName"/>
		/// <seealso cref="Matches(string, bool)"/>
		/// <returns>True if the file path matches the pattern, false otherwise. </returns>
		public bool Matches(string pattern)
        {
            // The string overloads match against Name only and never against FullName, so a
            // directory part in the pattern is matched against the bare name. This overload is
            // case-insensitive, because it passes true to the ignoreCase argument.
            return WildcardMatcher.IsMatch(pattern, Name, true);
        }

        /// <summary>
		/// Determines whether the name of this local file matches the given pattern using 
		/// wildcard characters: * matches zero or more characters, + matches one
		/// or more characters, ? matches a single character. This method only matches
		/// the last part in the pattern (e.g. in the "d:*.txt" pattern, it matches 
		/// "*.txt" only. 
		/// </summary>
		/// <param name="pattern">The search pattern to match the file name to.
        /// C# like regular expressions can also be used by prepending "regex:" to
        /// the string. This allows advanced search options not supported by
        /// partial wildcards, for example:
        /// /[abc]/ - matches files with a,b or c in their names.
		/// </param>
		/// <param name="ignoreCase">True to match case insensitively. </param>
		/// <remarks>
        /// <P>
		/// Unlike the Matches(pattern) method, this method does accept
		/// null patterns. If <B>pattern</B> is null, this method 
		/// returns true and is equivalent to File.Exists(fullFilePath).
        /// </P>
        /// <P>
		/// This method is more efficient than utilizing regular expressions. Note that
		/// it is recommended that you put the path of the file in pattern
		/// so that it is checked that the file belongs to the same directory as well.
        /// </P>
        /// <P>
        /// C# like regular expressions can also be used by prepending "regex:" to
        /// the string. This allows advanced search options not supported by
        /// partial wildcards, for example:
        /// /[abc]/ - matches files with a,b or c in their names.
        /// See http://www.codeproject.com/KB/string/regexpintro.aspx
        /// </P>
		/// </remarks>
		/// <seealso cref="FullName"/>
		/// <seealso cref="Matches(string)"/>
		/// <returns>True if the file path matches the pattern, false otherwise. </returns>
		public bool Matches(string pattern, bool ignoreCase)
        {
            return WildcardMatcher.IsMatch(pattern, Name, ignoreCase);
        }

        /// <summary>
		/// Indicates whether the file or directory exists.  System links that 
		/// point to an invalid system entry, for example, are reported as 
		/// nonexistent. For example, if the directory has been deleted, it returns false. 
		/// In the case of a directory, if it can't be verified on the file system, it returns false.
		/// </summary>
		/// <example>
		/// <para>
		/// The following example demonstrates how to delete a file or 
		/// directory only if it exists.
		/// </para>
		/// <code>
		/// DiskFileSystem diskFileSystem = new DiskFileSystem();
		/// FileInfoBase diskFileInfo = diskFileSystem.CreateFileInfo("c:\\a.txt");
		/// if (diskFileInfo.Exists)
		///     diskFileInfo.Delete();
		/// </code>
		/// </example>
		public virtual bool Exists
        {
            get
            {
                // Existence is checked by kind: a directory only as a directory and a file only as
                // a file. An item of the wrong kind at the same path therefore reports false. No
                // async context is passed.
                if (IsDirectory)
                    return FileSystem.DirectoryExistsSync(FullName, null);
                return FileSystem.FileExistsSync(FullName, null);
            }
        }

        /// <summary>
		/// Deletes the file or directory.
		/// </summary>
		/// <returns>A reference to the transfer statistics structure that contains 
		/// a summary of the delete operation. If the directory and all subdirectories doesn't
		/// already exist, null is returned. Note that this method 
		/// returns null if you're deleting a file. </returns>
		/// <exception cref="FileSystemItemNotFoundException">The file item couldn't be found (a 
		/// FileSystemException was thrown with an inner FileSystemItemNotFoundException exception. </exception>
		/// <exception cref="FileSystemIOException">An I/O operation failed (a 
		/// FileSystemException was thrown with an inner FileSystemIOException exception. </exception>
		/// <exception cref="FileSystemSecurityException">A security operation failed (a 
		/// FileSystemException was thrown with an inner FileSystemSecurityException exception. </exception>
		/// <exception cref="FileSystemException">A file system generic exception.</exception>
		/// <example>
		/// <para>
		/// The following example deletes a file or a folder only if their size is 
		/// greater then 1,000,000 bytes. 
		/// </para>
		/// <code>
		/// ZipFileSystem zipFileSystem = new ZipFileSystem("file.zip");
		/// FileInfoBase[] zipRootFiles = zipFileSystem.GetChildrenSync(zipFileSystem.ZipPath.Separator, 
		///                                                                         SearchConditionFileTypes.FileOrDirectory, null);
		/// // delete the first file or folder in the zip that is larger then 1,000,000 bytes
		/// foreach (FileInfoBase fileInfo in zipRootFiles)
		/// {
		///      if (fileInfo.Length > 1000000)
		///         fileInfo.Delete();
		/// }
		/// </code>
		/// </example>
		public virtual FileSystemTransferStatistics Delete()
        {
            // A directory is deleted recursively and the statistics are returned. A file returns
            // null, and its cached information is reset because the item is gone.
            if (IsDirectory)
                return FileSystem.DeleteDirectory(FullName, true);
            FileSystem.DeleteFileSync(FullName, null, null);
            Reset();
            return null;
        }

		/// <summary>
		/// If this file or directory object doesn't exist, this
		/// method creates it. If the object exists, this method throws a <see cref="FileSystemItemAlreadyExistsException"/>. 
		/// </summary>
		public virtual void Create()
		{
			// The existence check and the creation are separate calls, so an item created in
			// between is not detected here.
			if (Exists)
				throw new FileSystemItemAlreadyExistsException(this);
			if (IsDirectory)
				FileSystem.CreateDirectorySync(FullName, null, null);
			else
			{
				// A file is created by copying an empty stream into it, which leaves a zero-length
				// file.
				byte[] data = new byte[0];
				using (MemoryStream ms = new MemoryStream(data))
					FileSystem.CopyFrom(ms, this);
			}
			// Refreshes the cached properties so that Exists and Length describe the new item.
			this.Refresh();
		}

		/// <summary>
        /// Refreshes this file or directory information. This method should 
        /// be called if the underlying represented file or directory properties are
        /// changed by methods other than these of the class, for example.
        /// This method should be called to get the latest updated information
        /// orelse cached information returned by the object properties
        /// is returned and may decrease performance.
        /// </summary>
        /// <returns>True if file or directory was refreshed successfully, false otherwise. </returns>
		public bool Refresh()
        {
            return RefreshSync(null);
        }

        /// <summary>
		/// Copies this file to the specified target file using the
		/// data of this object only, not data from the underlying file system item. If
		/// this object is not a file, an <see cref="InvalidOperationException"/> is thrown.
		/// </summary>
		/// <param name="destinationFileInfo">A <see cref="FileInfoBase"/> object referring 
		/// to the destination file. The object can be a different file system object (for example,
		/// a <see cref="DiskFileInfo"/> object and a <see cref="ZipFileInfo"/> object). </param>
		/// <param name="overwriteIfExists">If the target file exists, specify whether to 
		/// overwrite it. If true, the existing file will be overwritten if it exists. 
		/// If false, an exception will be thrown if the file exists.</param>
		/// <returns>The length of the copied file. </returns>
		public virtual long CopyTo(FileInfoBase destinationFileInfo, bool overwriteIfExists)
        {
            // The overwrite check only looks at whether the item exists. The copy itself is built
            // as a single ProgressFileItem with no statistics list, a zero offset and a length of
            // -1.
            if (destinationFileInfo == null)
                throw new ArgumentNullException("destinationFileInfo");
            if (this.IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            if (overwriteIfExists == false && destinationFileInfo.Exists)
                throw new FileSystemItemAlreadyExistsException(destinationFileInfo);
            ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(null,
                this.FileSystem, this, null, null, 0, destinationFileInfo.FileSystem, destinationFileInfo,
                null, null, 0, -1);
            return FileSystem.CopyToSync(item, null);
        }

		/// <summary>
        /// Copies this file to the specified destination file using the data of this 
        /// object only, not data from the underlying file system item. If this
        /// object is not a file, an <see cref="InvalidOperationException"/> is thrown.
        /// </summary>
		/// <param name="localDestinationFile">A path to the destination file. It can point
		/// to any object compatible with the local file system (e.g. DiskFileSystem,
		/// ZipFileSystem, CachedZipFileSystem, or even a DataInputStreamFileSystem). The object
		/// pointed to can be a different file system object (for example,
		/// a <see cref="DiskFileInfo"/> object and a <see cref="ZipFileInfo"/> object).</param>
		/// <param name="overwriteIfExists">If the target file exists, specify whether to 
		/// overwrite it. If true, the existing file will be overwritten if it exists. 
		/// If false, an exception will be thrown if a file with the same path exists.</param>
		/// <returns>The length of the copied file. </returns>
		/// <remarks>
		/// Examples are copying a remote one to local one, copying a local file to a Zip file, etc.
		/// All source file properties are available through this object, plus all open methods 
		/// for the source only. The destination path is used to determine the destination 
		/// file system compatible with the local file system. Currently, this includes 
		/// <see cref="DiskFileSystem"/>, <see cref="ZipFileSystem"/>, and 
		/// <see cref="CachedZipFileSystem"/>. For remote locations, you can wrap a 
		/// DataInput/Output streams in a <see cref="DataInputStreamFileSystem"/> 
		/// and pass it in. 
		/// </remarks>
		public virtual long CopyTo(string localDestinationFile, bool overwriteIfExists)
        {
            if (localDestinationFile == null)
                throw new ArgumentNullException("localDestinationFile");
            // The destination is always taken to be a path on the local disk.
            FileInfoBase destinationFileInfo = new DiskFileInfo(localDestinationFile);
            return CopyTo(destinationFileInfo, overwriteIfExists);
        }

        /// <summary>
        /// Copies the property from the specified <see cref="FileInfoBase"/> object to 
        /// the destination of this object. If the object doesn't exist, no exceptions will be thrown. 
        /// </summary>
        /// <param name="sourceFile">The source file to copy the properties from. </param>
		/// <seealso cref="CopyTo(FileInfoBase, bool)"/>
		/// <seealso cref="CopyTo(string, bool)"/>
		public virtual void ApplyPropertiesFrom(FileInfoBase sourceFile)
        {
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            ApplyPropertiesFromSync(sourceFile, null);
        }

		/// <summary>
		/// Reads the current file and copies its contents to the specified output stream.
		/// </summary>
		/// <param name="outputStream">The destination stream. </param>
		/// <returns>The length of the entire file read written to the specified output stream.</returns>
		/// <exception cref="FileSystemItemNotFoundException">The file item couldn't be found. </exception>
		/// <exception cref="FileSystemIOException">An I/O operation failed. </exception>
		/// <exception cref="FileSystemSecurityException">A security operation failed. </exception>
		/// <exception cref="FileSystemException">A file system exception. </exception>
		public virtual long Read(Stream outputStream)
        {
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            // An offset of 0 and a length of -1 are passed, which here stand for the whole file.
            return FileSystem.CopyToSync(this, null, outputStream, 0, -1, null);
        }

        /// <summary>
        /// Reads the current file in its entirety and returns the file contents as a byte array.
        /// </summary>
        /// <returns>A byte array containing the contents of the file.</returns>
        /// <exception cref="FileSystemItemNotFoundException">The file item couldn't be found. </exception>
        /// <exception cref="FileSystemIOException">An I/O operation failed. </exception>
        /// <exception cref="FileSystemSecurityException">A security operation failed. </exception>
        /// <exception cref="FileSystemException">A file system exception. </exception>
        public virtual byte[] Read()
        {
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            // The whole file is buffered in memory, so memory use grows with the file size.
            using (MemoryStream outputStream = new MemoryStream())
            {
                FileSystem.CopyToSync(this, null, outputStream, 0, -1, null);
                return outputStream.ToArray();
            }
        }

        /// <summary>
		/// Writes the the specified data into the current file. The 
		/// file is created if it doesn't exist, overwritten otherwise. 
		/// </summary>
		/// <param name="data">A byte array containing the new file data to write. </param>
		/// <returns>The length of the written file. </returns>
		/// <exception cref="FileSystemItemNotFoundException">The file item couldn't be found. </exception>
		/// <exception cref="FileSystemIOException">An I/O operation failed. </exception>
		/// <exception cref="FileSystemSecurityException">A security operation failed. </exception>
		/// <exception cref="FileSystemException">A file system exception. </exception>
		public virtual long Write(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            using (MemoryStream inputStream = new MemoryStream(data))
                return FileSystem.CopyFromStream(inputStream, 0, FileSystem, this, null, 0, -1, null);
        }

        /// <summary>
		/// Writes the the specified data into the current file. The 
		/// file is created if it doesn't exist, overwritten otherwise. 
		/// The output is written in the specified <see cref="System.Text.Encoding"/>. 
		/// Note that <see cref="Write(string,Encoding)"/> doesn't support
		/// writing data offsets. 
		/// </summary>
		/// <param name="data">A String containing the new file data to write. </param>
		/// <param name="encoding">The <see cref="System.Text.Encoding "/> to output
		/// the results in.</param>
		/// <returns>The length of the written file. </returns>
		/// <exception cref="FileSystemItemNotFoundException">The file item couldn't be found. </exception>
		/// <exception cref="FileSystemIOException">An I/O operation failed. </exception>
		/// <exception cref="FileSystemSecurityException">A security operation failed. </exception>
		/// <exception cref="FileSystemException">A file system exception. </exception>
        public virtual long Write(string data, System.Text.Encoding encoding)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (encoding == null)
                throw new ArgumentNullException("encoding");
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            // Only the encoded bytes are written; no byte-order mark is added by this code.
            byte[] bytes = encoding.GetBytes(data);
            using (MemoryStream inputStream = new MemoryStream(bytes))
                return FileSystem.CopyFromStream(inputStream, 0, FileSystem, this, null, 0, -1, null);
        }

        /// <summary>
		/// Writes the the specified data into the current file. The 
		/// file is created if it doesn't exist, overwritten otherwise. 
		/// </summary>
		/// <param name="inputStream">A stream containing the new file data to write from.
		/// This parameter must not be null.</param>
		/// <returns>The length of the written file. </returns>
        public virtual long Write(Stream inputStream)
        {
            if (inputStream == null)
                throw new ArgumentNullException("inputStream");
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");

            return FileSystem.CopyFromStream(inputStream, 0, FileSystem, this, null, 0, -1, null);
        }

		/// <summary>
            /// Returns the checksum (number the represents the file contents using some algorithm) of this file complete contents.
		/// The checksum parameter determines what algorithm to use to compute the 
		/// checksum.
		/// </summary>
        /// <param name="type">A <see cref="FileChecksumType"/> indicating what checksum algorithm to use. The selected option should be supported
		/// by the file system being used and it should not be <see cref="FileChecksumType.Undefined"/>. </param>
		/// <returns>A string containing the checksum of this file file contents. The length of the
		/// string depends on the file system or checksum algorithm. </returns>
		/// <exception cref="FileChecksumTypeException">The specified checksum type is not of a 
		/// supported type. </exception>
		/// <exception cref="FileSystemIOException">An I/O operation failed. </exception>
		public virtual string GetChecksum(FileChecksumType type)
        {
            if (IsFile == false)
                throw new InvalidOperationException("The item must be a file.");
            // The result is cast to string, so if the file system returns a value of another type
            // this throws InvalidCastException.
            return (string)
                FileSystem.GetFileChecksumSync(type, FullName, 0, -1, null);
        }

        /// <summary>
        /// Copies this directory to the specified destination directory using the data of this 
        /// object only, not data from the underlying file system item.
        /// </summary>
        /// <param name="destinationFileSystem">The file system to transfer the data on.</param>
        /// <param name="destinationDirectoryPath">The path to the destination on the specified file system.
        /// This path must point to the directory itself, not the parent of the directory.</param>
        /// <param name="options">Operation options. To include subdirectories, set the 
        /// Recursive option Flag. This method only uses the DateModified, Queue, Abort,
        /// DestinationOffset, Length, WriteReadBufSize flags and skips the rest. Use 
        /// the TransferFiles static method for full control over the transfer options.</param>
        /// <returns>Transfer statistics.</returns>
        /// <seealso cref="CopyTo(string, TransferOptions)"/>
        public virtual FileSystemTransferStatistics CopyTo(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
			if (this.IsDirectory == false)
                throw new InvalidOperationException("The item must be a directory.");
			// The copy is made from this folder's own file system and path. The false argument and
			// the null condition are forwarded unchanged.
			return FileSystem.TransferFiles(this.FileSystem, this.FullName, false, null, destinationFileSystem,
                destinationDirectoryPath, options);
		}

		/// <summary>
		/// Copies this directory to the specified destination directory using the data of this 
		/// object only, not data from the underlying file system item.
        /// </summary>
        /// <param name="destinationDirectoryPath">The path to the destination on DiskFileSystem.
        /// This path must point to the directory itself, not the parent of the directory.</param>
        /// <param name="options">Operation options. To include subdirectories, set the 
        /// Recursive option Flag. This method only uses the DateModified, Queue, Abort,
        /// DestinationOffset, Length, WriteReadBufSize flags and skips the rest. Use 
        /// the TransferFiles static method for full control over the transfer options.</param>
        /// <returns>Transfer statistics.</returns>
        /// <seealso cref="CopyTo(FileSystem, string, TransferOptions)"/>
        public virtual FileSystemTransferStatistics CopyTo(string destinationDirectoryPath, TransferOptions options)
        {
            if (this.IsDirectory == false)
                throw new InvalidOperationException("The item must be a directory.");
            // The destination is always a new DiskFileSystem, so destinationDirectoryPath is read
            // as a local disk path.
            return FileSystem.TransferFiles(this.FileSystem, this.FullName, false, null, new DiskFileSystem(),
                destinationDirectoryPath, options);
        }

        /// <summary>
		/// Gets or sets a reference to the file system that this object belongs to. 
		/// </summary>
		/// <seealso cref="FileInfoBase.FileSystem"/>
		public abstract FileSystem FileSystem { get; protected internal set; }

		/// <summary>
        /// Gets the parent folder of the file represented by this object, or null if
        /// there is no parent folder or this object in fact represents 
        /// the root object. 
        /// </summary>
        /// <seealso cref="ParentFolder"/> 
        public virtual FileInfoBase ParentFolder
        {
            get
            {
                // Only the directory part is used. The root has no parent: that is when the split
                // gives an empty directory, or the same path back.
                FileSystemPath.SplitPath(FullName, FileSystem.DirectorySeparators, out string parentFolderPath, out _);
                if (parentFolderPath.Length == 0 || parentFolderPath == FullName)
                    return null;
                return FileSystem.CreateFileInfo(parentFolderPath);
            }
        }

		/// <summary>
		/// If this object represents a folder, this method creates a <see cref="FileInfoBase"/>
        /// object that represents a file within this folder having the specified name. 
		/// The file doesn't necessarily exist after calling this method. 
		/// </summary>
		/// <param name="childName">A name of the file that is direct child of this folder object. </param>
		/// <returns> A <see cref="FileInfoBase"/> object representing the specified file name. </returns>
        internal FileInfoBase CreateChildFileInfo(string childName)
        {
            // An existing item is looked up first, so its real properties are returned when it
            // exists. Otherwise a file placeholder is created that does not touch the disk.
            string childPath = FileSystem.CombinePath(FullName, childName);
            FileInfoBase result = FileSystem.GetItemInfoSync(childPath, GetItemInfoParts.All, null);
            
		    if (result == null)
                result = FileSystem.CreateFileInfo(childPath, true);
            return result;
		}

		/// <summary>
        /// If this object represents a folder, this method creates a <see cref="FileInfoBase"/>
        /// object that represents a folder within this folder having the specified name. 
		/// The folder doesn't necessarily exist after calling this method. 
		/// </summary>
        /// <param name="childName">A name of the folder that is direct child of this folder object. </param>
		/// <returns>A <see cref="FileInfoBase"/> object representing the specified directory. </returns>
        internal FileInfoBase CreateChildFolderInfo(string childName)
		{
			string childPath = FileSystem.CombinePath(FullName, childName);
            // Same lookup as for a child file, but the placeholder created is a directory.
            FileInfoBase result = FileSystem.GetItemInfoSync(childPath, GetItemInfoParts.All, null);
		    if (result == null)
                result = FileSystem.CreateFileInfo(childPath, false);
            return result; 
		}

        /// <summary>
        /// If this object represents a directory, this method returns all
        /// sub-files rooted at this directory info that match the specified search condition, 
        /// performed on this folder and its subfolders are recursive is set to true. To get
        /// non-recursive results, pass in false for the recursive parameter.
        /// </summary>
        /// <param name="recursive">True if all file rooted at this directory info should be
        /// searched. Set this parameter to false to get only direct children of the immeidate information. </param>
        /// <param name="searchCondition">A search condition used to get only specific
        /// files. This parameter can be set to null for no conditions.</param>
        /// <returns>A files collection of all found results. The method returns
        /// an empty collection if no file is found. </returns>
        public FileInfoCollection GetFiles(bool recursive, SearchCondition searchCondition)
        {
            // GetFiles, GetFolders and GetItems differ only in the file-type filter they pass. No
            // found-item callback and no async context are given.
            return FileSystem.SearchImpl(FullName, recursive, SearchConditionFileTypes.File, searchCondition, null, null);
        }

        /// <summary>
		/// If this object represents a directory, this method returns all direct 
		/// sub-folders rooted at this directory that match the specified filters. 
		/// To get all sub-folders (recursive) search, set the parameter to true.
		/// </summary>
        /// <param name="recursive">True if all sub folders rooted at this directory info should be
        /// searched. Set this parameter to false to get only direct children of the immeidate information. </param>
        /// <param name="searchCondition">A search condition used to get only specific
        /// sub-folders. This parameter can be set to null for no conditions.</param>
        /// <returns>A folders collection of all found results. The method returns
        /// an empty collection if no folder is found. </returns>
        public FileInfoCollection GetFolders(bool recursive, SearchCondition searchCondition)
        {
			return FileSystem.SearchImpl(FullName, recursive, SearchConditionFileTypes.Directory, searchCondition, null, null);
		}

        /// <summary>
		/// If this object represents a directory, this method returns all direct 
		/// sub-files rooted at this directory that match the specified filters. 
		/// To get all sub-files (recursive) search, set the parameter to true.
		/// </summary>
        /// <param name="recursive">True if all items rooted at this directory info should be
        /// searched. Set this parameter to false to get only direct children of the immeidate information. </param>
        /// <param name="searchCondition">A search condition used to get only specific
        /// items. This parameter can be set to null for no conditions.</param>
        /// <returns>A items collection of all found results. The method returns
        /// an empty collection if no item is found. </returns>
        public FileInfoCollection GetItems(bool recursive, SearchCondition searchCondition)
        {
            return FileSystem.SearchImpl(FullName, recursive, SearchConditionFileTypes.Any, searchCondition, null, null);
        }
    }
}
