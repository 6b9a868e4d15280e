/// <summary>
/// User-facing error texts kept as compile-time string constants, so each value is built into the
/// calling code. Entries containing {0} or {1} are composite format strings for string.Format-style
/// calls, which must supply one argument per placeholder index. The other entries are complete
/// sentences used as they stand.
/// </summary>
static class Messages
{
	public const string CannotExtractForeignSource = "Cant extract the source file which does not belong to this file system.";
	/// <summary>
	/// Each of these three takes one argument, inserted at {0} between the quotes.
	/// </summary>
	public const string CannotAddFile = "Cannot add file '{0}'.";
	public const string CannotCreateFile = "Cannot create file '{0}'.";
	public const string NotAnArchiveItem = "The provided FileInfoBase object is not an instance of ArchiveItem.";
	public const string HeaderNotFullyRead = "Not all header bytes was read.";
	public const string PreviousDataNotFullyRead = "Not all previsious data was read.";
	/// <summary>
	/// {0} is the length limit, placed before the word characters.
	/// </summary>
	public const string NameTooLong = "Name too long. It must be less than '{0}' characters.";
	public const string GzipSingleFileOnly = "Gzip does not support adding more than one file to an archive.";
	public const string DiskFull = "Disk is full.";
	public const string CompressionMethodNone = "Compression method cannot be None.";
	public const string StreamReadFailed = "Read from stream failed.";
	public const string StreamNotWritable = "Stream does not support writing.";
	public const string GzipNoCompressionLevel = "Gzip does not support no compression level.";
    /// <summary>
    /// Needs two arguments, shown as {0}:{1}; supplying only one makes string.Format throw
    /// FormatException instead of producing the message.
    /// </summary>
    public const string InvalidReadByteCount = "The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.";
	public const string InvalidFileHeaderSignature = "File header signature invalid '{0}'.";
	public const string LastExtractItemNotFound = "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.";
	public const string CompressFileFailed = "Failed to compress file '{0}'.";
	public const string SaveFileStreamFailed = "Error occurs during saving file stream to '{0}' in the archive.";
	/// <summary>
	/// {0} receives the encryption algorithm's name.
	/// </summary>
	public const string RealTimeZipEncryptionNotSupported = "RealTimeZip does not support '{0}' encryptional gorithm.";
	/// <summary>
	/// Two arguments: {0} is the operation and {1} is the mode.
	/// </summary>
	public const string RealTimeZipOperationNotSupported = "RealTimeZip does not support '{0}' operation in {1} mode.";
	public const string CompressedStreamNotSpecified = "CompressedStream not specified.";
	public const string CompressedStreamNotReadable = "CompressedStream does not support reading.";
	public const string BlankVolumeNotHandled = "Blank volume file name is not specified. BlankVolumeRequested event is not handled.";
	public const string ExistingVolumeNotHandled = "Volume file name is not specified. ExistingVolumeRequested event is not handled.";
	/// <summary>
	/// {0} is the directory name; the text points callers to the DeleteDirectory method that takes
	/// options.
	/// </summary>
	public const string DirectoryNotEmpty = "Directory '{0}' is not empty. Please use another DeleteDirectory method with options to delete files and directories recursively.";
	public const string ArchiveModifiedForSfx = "Archive has been modified. To make an SFX archive, please make sure the archive has not been modified since it's opened.";
	public const string UnknownEncryptionMethod = "Unknown encryption method.";
	public const string UnknownEncryptionMethodInFile = "Unknown encryption method in file '{0}'.";
	public const string SfxWithSpanningNotAllowed = "Making SFX in conjunction with spanning mode enabled is not allowed.";
	public const string StubNotSpecified = "Stub not specified.";
	public const string MultiVolumeInStreamNotAllowed = "Multi-volume archive is not allowed for creating/opening archive in stream.";
	public const string SfxStubExists = "Archive already has SFX stub.";
	public const string ArchiveDamaged = "Archive '{0}' is damaged.";
	public const string CannotWriteToStream = "Cannot write to stream.";
	public const string InvalidVolumeName = "Invalid volume name.";
	public const string InvalidChecksum = "Invalid checksum. The archive is damaged.";
	/// <summary>
	/// {0} names the checksum type being refused.
	/// </summary>
	public const string ChecksumTypeNotSupported = "UltimateZip does not support {0} checksum type.";
	public const string CompressionEngineNotInitialized = "Compression engine is not initialized.";
	public const string UnknownCompressionMethod = "Unknown compression method.";
	public const string HugeFileModeNotEnabled = "Huge file mode is not enabled: '{0}'.";
	public const string ArchiveIsOpen = "Archive is open.";
	public const string InvalidCompressionMode = "Invalid compression mode.";
	public const string SplitArchiveModificationNotAllowed = "Modification of a Split/Spanned Archive is not allowed.";
	public const string IncorrectPassword = "Incorrect Password.";
	public const string InvalidUnicodeExtraField = "Invalid unicode extra field signature.";
	public const string Zip64DirEndNotFound = "Unable to find zip 64 dir end.";
	public const string SfxStubDoesNotFit = "Cannot fit SFX stub on volume.";
	public const string FileAlreadyExists = "File '{0}' already exists.";
	public const string InMemoryArchiveOnly = "In memory archive can be created only: '{0}'.";
	public const string InvalidFormat = "Invalid format.";
	public const string TarSpecialCharacters = "File name '{0}' contains special characters that are not supported by Tar.";
	public const string CannotOpenFile = "Cannot open file '{0}'.";
	/// <summary>
	/// Two arguments: {0} is the archive and {1} is the volume file requested.
	/// </summary>
	public const string VolumeOpenCancelled = "The opening or creation operation of spanning/splitting archive '{0}' has been cancelled or the requested volume file '{1}' does not exist.";
	public const string FileNotFound = "File '{0}' not found.";
	public const string NoFilesFound = "No files found in the archive.";
	public const string FileIndexNotSet = "File index not set.";
	public const string UnclassifiableZipError = "Unclassifiable ZIP error.";
	/// <summary>
	/// These three have no placeholders and name the BeginUpdate/EndUpdate pairing.
	/// </summary>
	public const string NotInTransaction = "Not in transaction process. The BeginUpdate was not called.";
	public const string InTransaction = "In transaction process. The EndUpdate needs to be called.";
    public const string SyncInTransaction = "Synchronization is not allowed while in transaction process. The EndUpdate needs to be called.";
    /// <summary>
    /// Fixed texts with no placeholders.
    /// </summary>
    public const string ArchiveNotOpened = "The archive is not opened.";
    public const string ReadOnlyMode = "File is in read-only mode.";
}
