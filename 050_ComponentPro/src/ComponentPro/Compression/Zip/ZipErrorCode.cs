using System.Resources;

namespace ComponentPro.Compression.Zip
{
    /// <summary>
    /// Members are numbered from zero in declaration order, so Unexpected is 0 and is what an
    /// unassigned value holds. Add new codes only at the end, because reordering shifts the number
    /// of every later member.
    /// </summary>
    internal enum ZipErrorCode
    {

        /// <summary>
        /// Indicates an unexpected error.
        /// </summary>
        Unexpected,

        /// <summary>
        /// Indicates an invalid compression type.
        /// </summary>
        InvalidCompressionType,

        /// <summary>
        /// Indicates a corrupt archive.
        /// </summary>
        CorruptArchive,

        /// <summary>
        /// Indicates an unsupported drive.
        /// </summary>
        UnsupportedDrive,

        /// <summary>
        /// Indicates an unsupported archive file.
        /// </summary>
        UnsupportedArchiveFile,

        /// <summary>
        /// Indicates an unsupported tape file.
        /// </summary>
        UnsupportedTapeFile,

        /// <summary>
        /// Indicates an unsupported feature error.
        /// </summary>
        UnsupportedFeature,

        /// <summary>
        /// Indicates an archiving error.
        /// </summary>
        ArchivingError,

        /// <summary>
        /// Indicates an encryption or decryption error.
        /// </summary>
        EncryptionError,

        /// <summary>
        /// Indicates an extraction error.
        /// </summary>
        ExtractionError
    }
}
