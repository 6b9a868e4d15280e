using System.Collections.Generic;

namespace ComponentPro.IO {
	/// <summary>
	/// Specifies options that will be used by all copy and move operations performed by the
	/// <see cref="FileSystem"/> class and its members.
	/// </summary>
	public sealed class TransferOptions : MultiFileOperationOptions {
		/// <summary>
		/// The default pattern used to rename a transferring file that already exists at the destination.
		/// </summary>
		internal const string DefaultRenamingPattern = "{name}({num}).{ext}";

		/// <summary>
		/// When true, the destination directory structure is dropped and every file lands in the
		/// single destination directory.
		/// </summary>
		private bool flatten;
		private OptionValue createEmptyDirectories;
		/// <summary>
		/// Overwrite is the field default, but every constructor assigns FileOverwriteMode again,
		/// so the value passed by the caller always wins.
		/// </summary>
		private FileOverwriteMode fileExistsAction = FileOverwriteMode.Overwrite;
		/// <summary>
		/// Null unless a caller supplies one; the shorter constructors pass null explicitly.
		/// </summary>
		private FileComparer comparer;
		private bool moveFiles;
		/// <summary>
		/// Defaults to true, unlike the other flags; it is consulted after a move and only affects
		/// directories emptied by the transfer.
		/// </summary>
		private bool deleteEmptyDirectories = true;
		/// <summary>
		/// Left at the enum's zero value, which the property documentation describes as letting the
		/// file system choose the algorithm.
		/// </summary>
		private FileChecksumType preferredChecksumType;
		private bool autoSelectFallbackChecksumAlgorithm = true;
		private TimeResolution timeResolution;
		/// <summary>
		/// Starts as null rather than DefaultRenamingPattern; code reading this property must treat
		/// null as "use the default pattern".
		/// </summary>
		private string renamingPattern;
		private bool recheckItemExistence;
		/// <summary>
		/// Internal switch with no public accessor; Clone copies it along with every other field.
		/// </summary>
		internal bool internalFlag;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferOptions"/> class.
		/// </summary>
		/// <param name="buildTree">Specifies whether the directory tree should be built.</param>
		/// <param name="recursive">Specifies whether subdirectories should be processed.</param>
		/// <param name="createEmptyDirectory">Specifies whether empty directories should be created.</param>
		/// <param name="searchCondition">The search condition used to select files.</param>
		/// <param name="fileExistsAction">Specifies how existing destination files are handled.</param>
		/// <param name="symlinksResolveAction">Specifies how symbolic links are handled.</param>
		/// <param name="comparer">The file comparer to use.</param>
		public TransferOptions(bool buildTree, bool recursive, OptionValue createEmptyDirectory, SearchCondition searchCondition, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, FileComparer comparer) {
			// These assignments go through the public setters and base members, so a setter with
			// side effects runs during construction too.
			BuildDirectoryTree = buildTree;
			Recursive = recursive;
			// OptionValue is stored unchanged; the shorter constructors pass OptionValue.Auto
			// here.
			CreateEmptyDirectories = createEmptyDirectory;
			this.SearchCondition = searchCondition;
			// This setter writes the fileExistsAction field, so the initializer's Overwrite
			// default is always replaced here.
			this.FileOverwriteMode = fileExistsAction;
			this.SymlinksResolveAction = symlinksResolveAction;
			// A null comparer is accepted; nothing here checks that a comparer exists before
			// checksum comparison.
			Comparer = comparer;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferOptions"/> class.
		/// </summary>
		/// <param name="buildTree">Specifies whether the directory tree should be built.</param>
		/// <param name="recursive">Specifies whether subdirectories should be processed.</param>
		/// <param name="createEmptyDirectory">Specifies whether empty directories should be created.</param>
		/// <param name="searchCondition">The search condition used to select files.</param>
		/// <param name="fileExistsAction">Specifies how existing destination files are handled.</param>
		/// <param name="symlinksResolveAction">Specifies how symbolic links are handled.</param>
		public TransferOptions(bool buildTree, bool recursive, OptionValue createEmptyDirectory, SearchCondition searchCondition, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
			: this(buildTree, recursive, createEmptyDirectory, searchCondition, fileExistsAction, symlinksResolveAction, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferOptions"/> class.
		/// </summary>
		/// <param name="searchCondition">The search condition used to select files.</param>
		/// <param name="fileExistsAction">Specifies how existing destination files are handled.</param>
		public TransferOptions(SearchCondition searchCondition, FileOverwriteMode fileExistsAction)
			: this(true, true, OptionValue.Auto, searchCondition, fileExistsAction, SymlinksResolveAction.Skip, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferOptions"/> class.
		/// </summary>
		public TransferOptions()
			: this(true, true, OptionValue.Auto, null, FileOverwriteMode.Overwrite, SymlinksResolveAction.Skip, null) {
		}

        /// <summary>
		/// Specifies whether the transferring files should be created
		/// at destination without keeping their source directory structure. Default is <b>false</b>.
		/// When <see cref="Flatten"/> is set to <b>true</b>, all files
		/// are recreated in a single directory specified by the destination path.
		/// <para>
		/// Flatten only applies to transfer operations recursively performed
		/// on a hierarchy of directories. Set the <see cref="S:MultiFileOperationOptions.BuildDirectoryTree"/> property
		/// to <b>false</b> to achieve the same result by a non-recursive transfer.
		/// </para>
		/// </summary>
		public bool Flatten {
			// Has effect only for recursive transfers; a non-recursive transfer already puts all
			// files in one directory.
			get { return flatten; }
			set { flatten = value; }
		}

        /// <summary>
		/// Gets or sets whether the destination file should be re-checked for existence before
		/// a transfer operation begins. Default value is <b>false</b>.
		/// </summary>
		public bool RecheckItemExistence {
			// False by default, so a transfer relies on existence information gathered earlier
			// unless this is set.
			get { return recheckItemExistence; }
			set { recheckItemExistence = value; }
		}

        /// <summary>
		/// Specifies whether the transferring files should
		/// create remote empty directories for local empty directories or the other way around.
		/// </summary>
		public OptionValue CreateEmptyDirectories {
			get { return createEmptyDirectories; }
			set { createEmptyDirectories = value; }
		}

        /// <summary>
		/// Gets or sets how a file system copy or move operation should handle existing destination files. Default is
		/// <see cref="FileOverwriteMode.Overwrite" />.
		/// </summary>
		public FileOverwriteMode FileOverwriteMode {
			// Read by the transfer logic each time a destination file already exists; changing it
			// between transfers changes later conflict handling.
			get { return fileExistsAction; }
			set { fileExistsAction = value; }
		}

        /// <summary>
		/// Gets or sets the file comparer object to use when a transfer operation
		/// is configured to compare files by their checksums.
		/// </summary>
		public FileComparer Comparer {
			get { return comparer; }
			set { comparer = value; }
		}

        /// <summary>
		/// Gets or sets the preferred file checksum algorithm used by a file comparer when comparing files by their checksums.
		/// </summary>
		/// <remarks>
		/// If the value of this property is set to a checksum that is unavailable on the source file system the file
		/// comparer may use a different checksum value to compare the file.
		/// </remarks>
		/// <value>
		/// The preferred file checksum type. The default value is <see cref="FileChecksumType.UnknownOrNotSupported">FileChecksumType.UnknownOrNotSupported</see>
		/// which means that the file system decides what checksum algorithm to use.
		/// </value>
		/// <seealso cref="PreferredChecksumType"/>
		public FileChecksumType PreferredChecksumType {
			// A preference only; with AutoSelectFallbackChecksumAlgorithm true, another algorithm
			// may be used when this one is not available.
			get { return preferredChecksumType; }
			set { preferredChecksumType = value; }
		}

        /// <summary>
		/// Gets or sets a value that indicates whether a fallback checksum algorithm should be selected
		/// if the <see cref="PreferredChecksumType">preferred</see> checksum is not supported by file system. Default value is
		/// <b>true</b>.
		/// </summary>
		public bool AutoSelectFallbackChecksumAlgorithm {
			get { return autoSelectFallbackChecksumAlgorithm; }
			set { autoSelectFallbackChecksumAlgorithm = value; }
		}

        /// <summary>
		/// Specifies the time resolution of both the source and destination file systems, and is used by certain
		/// transfer operations when comparing the local and remote times of transferring files. You can manually
		/// specify the resolution in order to achieve better results.
		/// </summary>
		/// <seealso cref="TimeSearchCondition.TimeResolution"/>
		public TimeResolution TimeResolution {
			// Zero by default; TimeSearchCondition keeps its own resolution, so setting it here
			// does not change a search condition's comparisons.
			get { return timeResolution; }
			set { timeResolution = value; }
		}

        /// <summary>
		/// Gets or sets the pattern used to rename the transferring file when it already exists at the destination
		/// and <see cref="FileOverwriteMode" /> is set to <see cref="FileOverwriteMode.Rename" /> or
		/// <see cref="FileOverwriteMode.ConfirmAction" />.
		/// <para>
		/// The pattern may contain the following .NET format items: '{name}' for the file name, '{ext}' for
		/// the extension and '{num}' for the number of the copy. There is one exception when the '{num}' is
		/// surrounded with braces which means that when the item does not already exist at the destination the
		/// braces will be removed e.g. "{name}{{num}}.{ext}" will copy the file as "File1.txt" if the "File.txt"
		/// does not exist at destination. ".{num}" will also be turned to "" for the first copy. "{num}0}" matches
		/// the format used by Windows Explorer when a copy is created.
		/// </para>		
		/// </summary>
		/// <value>
		/// Default value is "{name}({num}).{ext}".
		/// </value>
		/// <remarks>
		/// If you specify a value for this property you cannot use the pattern reserved for
		/// resuming a transfer "{transferring}". A resume pattern must be used as hint for the
		/// file system so that it can determine that you want to resume transferring the file.
		/// </remarks>
		public string RenamingPattern {
			// No validation on set; null means the default pattern, and "{transferring}" is
			// reserved for resume and must not be used here.
			get { return renamingPattern; }
			set { renamingPattern = value; }
		}

        /// <summary>
		/// Gets or sets a value that indicates whether the transferring files should be deleted from source
		/// after a transfer operation has completed.
		/// </summary>
		/// <value>
		/// The default value is <b>false</b> which means that files won't be deleted after copy.
		/// </value>
		/// <example>
		/// This example shows how to move a single file from a local file system to a remote one.
		/// <code><![CDATA[
		///		LocalFileSystem fs1 = new LocalFileSystem();
		///		fs1.Connect();
		///		FileTransferOptions transferOptions = new FileTransferOptions()
		///		transferOptions.MoveFiles = true;
		///
		///		FTPServerFileSystem fs2 = new FTPFileSystem();
		///		fs2.ConnectionString="Server=localhost;User ID=Administrator;Password=secret;";
		///		fs2.Connect();
		///
		///		fs1.OpenFile(@"c:\installation.ini", FileAccess.Read), fs2.getRemoteStream(@"installation.ini")
		///		fileSystem.Copy();
		///		fs1.Close();
		///		fs2.Disconnect();
		/// ]]>
		/// </code>
		/// More examples for moving files and directories are also available in the documentation of the
		/// <see cref="FileSystem.Move(FileInfoBase, FileInfoBase, bool)"/> method of the <see cref="FileSystem"/> class.
		/// </example>
		public bool MoveFiles {
			// When true, each source file is deleted after a successful copy, which turns the copy
			// into a move.
			get { return moveFiles; }
			set { moveFiles = value; }
		}

        /// <summary>
		/// Gets or sets a value that indicates whether empty directories that have files or subdirectories deleted from
		/// should be deleted after a transfer operation. This property only works if the Recursive property is true and
		/// all the sub directories don't have searched out files in them.
		/// Default value is true.
		/// </summary>
		public bool DeleteEmptyDirectories
		{
			// Applies only with Recursive set, and only to directories left empty after their
			// files were moved out.
			get { return deleteEmptyDirectories; }
			set { deleteEmptyDirectories = value; }
		}

		/// <summary>
		/// Creates a shallow copy of this <see cref="TransferOptions"/> object.
		/// </summary>
		/// <returns>A new <see cref="TransferOptions"/> object with the same values.</returns>
		public TransferOptions Clone() {
			// MemberwiseClone is shallow: Comparer and SearchCondition stay shared with the
			// original, so mutating them affects both copies.
			return (TransferOptions)MemberwiseClone();
		}
	}
}
