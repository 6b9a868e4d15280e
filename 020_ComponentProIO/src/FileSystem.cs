namespace ComponentPro.IO
{
    using System;
    using System.Text;
    using System.Transactions;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    using ComponentPro.Text.RegularExpressions;
    using ComponentPro.Diagnostics;

    #region enums

    #region file/directory manipulation enums

    /// <summary>
    /// Specifies what to do when a data transfer is about overwriting a
    /// file or directory in the destination file system.
    /// </summary>
    public enum FileOverwriteMode
    {
        
        /// <summary>
        /// Raise an event triggering a prompt of whether to overwrite the
        /// existing file or directory.
        /// </summary>
        Confirm = 0,

        /// <summary>
        /// Skip the file or directory copy when the destination already
        /// exists.
        /// </summary>
        /// <remarks>
        /// For the data transfer speed is significantly improved when
        /// this option is enabled, it is strongly recommended to set
        /// <see cref="ComponentPro.IO.TransferOptions.ProgressFileItemLoadStyle"/>
        /// to <see cref="ComponentPro.IO.ProgressFileItemLoadStyle.NewItemsOnly"/>.
        /// </remarks>
        Skip = 1,

        /// <summary>
        /// Overwrites the existing file or directory in the destination
        /// file system unconditionally.
        /// </summary>
        Overwrite = 2,

        /// <summary>
        /// Overwrites the existing file in the destination file system
        /// when the last modified time is older than the one with the same
        /// name in the source file system.
        /// </summary>
        OverwriteOlderFiles = 3,

        /// <summary>
        /// Overwrites the existing file in the destination file system when
        /// the last modified time is newer than the one with the same name
        /// in the source file system.
        /// </summary>
        OverwriteNewerFiles = 4,

        /// <summary>
        /// Overwrites the existing file in the destination file system when
        /// the last modified times are different from the one with the same
        /// name in the source file system.
        /// </summary>
        OverwriteFilesWithDifferentLastModifiedTime = 5,

        /// <summary>
        /// Overwrites the existing file in the destination file system when
        /// the size is different from the one with the same name in the
        /// source file system.
        /// </summary>
        OverwriteFilesWithDifferentSizes = 6,

        /// <summary>
        /// Overwrites the existing file in the destination file system when
        /// the checksum is different from the one with the same name in the
        /// source file system.
        /// </summary>
        /// <remarks>
        /// Use <see cref="ComponentPro.IO.FileSystem.PreferredChecksumType"/>
        /// to designate checksum to be compared.
        /// </remarks>
        OverwriteFilesWithDifferentChecksums = 7,

        /// <summary>
        /// Overwrites the existing file in the destination file system when
        /// the <see cref="ComponentPro.IO.TransferOptions.CustomComparer"/> returns
        /// <see cref="ComponentPro.IO.FileComparisonResult.NotEqual"/>.
        /// </summary>
        CustomCompare = 8,

        /// <summary>
        /// Numeric values are part of the public contract. Renumbering breaks callers that store or
        /// compare the integers.
        /// </summary>
        ResumeFileTransfer = 9,
        
        Rename = 10
    }

    /// <summary>
    /// Defines the type of a file copy.
    /// </summary>
    public enum FileTransferType
    {

        /// <summary>
        /// Usually used for processing binary files.
        /// </summary>
        Binary = 0,

        /// <summary>
        /// Usually used for processing text files.
        /// </summary>
        /// <remarks>
        /// Setting <see cref="ComponentPro.IO.FileSystem.FileTransferType"/>
        /// and <see cref="ComponentPro.IO.FileSystem.InputFileTransferType"/>
        /// to <c>Ascii</c> causes the data transfer respectively in both
        /// the source and destination file systems to be performed in
        /// ASCII mode for text files.
        /// </remarks>
        Ascii = 1,
    }

    /// <summary>
    /// Specifies the result of comparing two files.
    /// </summary>
    public enum FileComparisonResult
    {
        /// <summary>
        /// The files are equal.
        /// </summary>
        Equal = 0,

        /// <summary>
        /// The files are not equal.
        /// </summary>
        NotEqual = 1,

        /// <summary>
        /// The transfer of the file can be resumed.
        /// </summary>
        Resumable = 2,
    }

    /// <summary>
    /// Specifies the property by which file information is compared.
    /// </summary>
    public enum FileInfoComparisonMethod
    {
        Name = 0,

        Size = 1,

        CreationDate = 2,

        LastWriteTime = 3,

        LastAccessTime = 4,

        Attributes = 5,

        Type = 6,
    }

    /// <summary>
    /// Specifies the parts of the item information to retrieve.
    /// </summary>
    [Flags]
    public enum GetItemInfoParts
    {
        /// <summary>
        /// Flag values: 2 is the length and 4 is the time. All is 255, which sets every low bit,
        /// including bits with no named member here, so a test for All matches every named part.
        /// </summary>
        None = 0,

        Length = 2,

        Time = 4,

        All = 255,
    }
    
    #endregion file/directory manipulation enums

    /// <summary>
    /// Each member is a distinct power of two so that features can be combined with bitwise OR.
    /// 0x4000 is 16384. The value 4096 and the 8192 bit are unused between InMemory and
    /// SameSystemFileCopy.
    /// </summary>
    [Flags]
    public enum FileSystemFeatures
    {
        /// <summary>
        /// Both source and destination are disk file system.
        /// </summary>
        /// <remarks>
        /// In this case the file copy binary read or write will both be buffered.
        /// Or if the option tells the 4mb read/write should be made avoiding data
        /// being proceeded in the memory, the read/write won't be buffered explicitly
        /// but use the fast internal disk to disk drive copy instead.
        /// If the options only requires small data
        /// being read/written in memory, the buffered reader or writer will be
        /// used. In a rare case where the source is a <see
        /// cref="ComponentPro.IO.DiskFileSystem"/> but the destination a custom file
        /// system with no memory read acess (like the FTPFileSystem), the source
        /// will not be buffered since the buffering is mainly to save memory from
        /// being double read/write.
        /// </remarks>
        DiskFileSystemCompatible = 1,

        /// <summary>
        /// Indicates that the copy of a file or a single and complete
        /// directory tree can be carried out within the file system explicit
        /// utilities.
        /// </summary>
        /// <remarks>
        /// This copy operation is executed exactly in the manner of creating
        /// a new file with a specified content. The source item is never
        /// locked and it is copied regardless of the binary/text and
        /// update mode in the options.
        /// </remarks>
        DirectFileCopyFromDiskFileSystem = 2,

        /// <summary>
        /// Indicates that the <see cref="ComponentPro.IO.FileSystem"/> can
        /// reconnect itself if a network issue has canceled the current operation.
        /// </summary>
        /// <remarks>
        /// This feature is only implemented for some particular file systems
        /// and this enumeration member is named feature. For instance, <see
        /// cref="ComponentPro.IO.FTPFileSystem"/> could not benefit from this
        /// because there are too many states in the FTP protocol to restore,
        /// even if it does the session on demand.
        /// </remarks>
        ReconnectAfterCancel = 4,

        /// <summary>
        /// Indicates that the file system can list and search a directory.
        /// </summary>
        ListDirectory = 8,

        /// <summary>
        /// Indicates that the file system supports getting streams from a
        /// another <see cref="ComponentPro.IO.FileSystem"/> object.
        /// </summary>
        /// <remarks>
        /// In this case the outside file system may need provide routines
        /// to deal with transactions in order to avoid possible deadlock.
        /// </remarks>
        CopyFileFromAnotherFileSystem = 16,

        /// <summary>
        /// Indicates that the file system can provide a stream for an
        /// upload operation to another <see cref="ComponentPro.IO.FileSystem"/>
        /// object.
        /// </summary>
        /// <remarks>
        /// In this case the outside file system may need provide routines
        /// to deal with transactions in order to avoid possible deadlock.
        /// </remarks>
        CopyFileToAnotherFileSystem = 32,

        /// <summary>
        /// The file system supports resolve symlink.
        /// </summary>
        ResolveSymlink = 64,

        /// <summary>
        /// Indicates that the file system can read from the specified positions
        /// inforf the source item. If the file system does not support this feature,
        /// the resumed files will be copied from scratch.
        /// </summary>
        ResumeCopyFrom = 128,

        /// <summary>
        /// Indicates that the file system supports seeking to specified position
        /// when writing data in order to resume file copying.
        /// </summary>
        ResumeCopyTo = 256,

        /// <summary>
        /// Indicates that the file system requires path normalization before the path is actually used
        /// </summary>
        RequirePathNormalization = 512,

        /// <summary>
        /// Indicates the file system does not support multiple concurrent transfer operation over the same instance.
        /// </summary>
        /// <remarks>
        /// A Common file system always support this feature. Transfer from/to one same instance are actually
        /// identical to those over two different instance in most cases.
        /// </remarks>
        MultipleOperationOnSingleInstance = 1024,

        /// <summary>
        /// Indicates that the file system runs in memory.
        /// </summary>
        InMemory = 2048,

        /// <summary>
        /// Indicates that a file copy in the same file system is supported.
        /// </summary>
        SameSystemFileCopy = 0x4000,
    }

    /// <summary>
    /// Specifies the flag for checksum calculation and comparison.
    /// </summary>
    /// <example>
    /// <para>
    /// Specify <see cref="ComponentPro.IO.FileChecksumType.Crc"/>
    /// as the checksum to check if your data transmitter doesn't
    /// involve an ecryption. Also the CRC32 only takes 4 bytes of
    /// a file info, which is significant smaller than a MD5 or
    /// a SHA1, and is practically good enough in most cases.
    /// </para>
    /// <para>Also, the algorithms in the MD5CryptoServiceProvider,
    /// SHA1CryptoServiceProvider, and SHA256CryptoServiceProvider
    /// classes are specific implementations of these algorithms,
    /// as defined by the Federal Information Processing
    /// Standard (FIPS) publication.
    /// </para>
    /// </example>
    /// <remarks>
    /// Currently both Java and .NET doesn't provide a 32bit checksum
    /// calculation class, we has to implement it ourselves.
    /// </remarks>
    public enum FileChecksumType
    {
        /// <summary>
        /// Specifies 32bit CRC by ECMA 3385 standard.
        /// </summary>
        /// <remarks>
        /// This checksum type does not add obfuscation to your data.
        /// </remarks>
        Crc = 0,
        
        /// <summary>
        /// Specifies the MD5 checksum, which returns a 16 byte checksum.
        /// </summary>
        MD5 = 1,

        /// <summary>
        /// Specifies the SHA1 checksum, which returns a 20 byte checksum.
        /// </summary>
        SHA1 = 2,

        /// <summary>
        /// Specifies the SHA224 checksum, which returns a 28 byte checksum.
        /// </summary>
        SHA224 = 3,

        /// <summary>
        /// Specifies the SHA256 checksum, which returns a 32 byte checksum.
        /// </summary>
        SHA256 = 4,

        SHA384 = 5,

        SHA512 = 6,
    }

    #region event args

    /// <summary>
    /// Defines the type of action to perform with a file system if a
    /// view filter is encountered.
    /// </summary>
    public enum CanGetStreamResult
    {

        /// <summary>
        /// Indicates that required stream is capable of being provided.
        /// </summary>
        Yes,

        /// <summary>
        /// Indicates a source stream cannot be provided.
        /// </summary>
        No,

        /// <summary>
        /// The third result, after Yes and No. Its meaning is decided by the code that consumes
        /// CanGetStreamResult.
        /// </summary>
        TargetFirst,

    }

    /// <summary>
    /// Represents the method to call when filtering current directory contents
    /// during a file system directory operation.
    /// </summary>
    /// <param name="f">The information about the file system entry.</param>
    /// <returns>Returns the action to perform when filtering the file system 
    /// entry.</returns>
    public delegate SearchAction FileFoundDelegate(FileInfoBase f);

    #endregion event args
    #endregion enums
}
