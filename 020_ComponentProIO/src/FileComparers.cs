using System;
using System.IO;

using ComponentPro.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provides predefined file comparers.
    /// </summary>
    public static class FileComparers
    {
        /// <summary>
        /// Gets file comparer that compares the size of the files. Returns a new <see cref="FileSizeComparer"/> instance.
        /// </summary>
        public static FileComparer FileSizeComparer
        {
            get { return new FileSizeComparer(); }
        }

        /// <summary>
        /// Gets file comparer that compares the size of the files. Returns a new <see cref="FileSizeComparer"/> instance.
        /// <para/>
        /// Differs from <see cref="FileSizeComparer"/>, files are checked for their resumability. That is, 
        /// if a target file length is smaller than source file length, 
        /// <see cref="FileComparisonResult.Resumable"/> value is returned. 
        /// </summary>
        public static FileComparer FileSizeComparerWithResumabilityCheck
        {
            get { return new FileSizeComparer(true); }
        }

        /// <summary>
        /// Gets file comparer that compares the content of the files. Returns a new <see cref="FileContentComparer"/> instance.
        /// <para/>
        /// Files are checked for their resumability. That is, if a target file length is smaller than source file length, 
        /// <see cref="FileComparisonResult.Resumable"/> value is returned. 
        /// </summary>
        public static FileComparer FileContentComparer
        {
            get { return new FileContentComparer(); }
        }

        /// <summary>
        /// Gets file comparer that compares the content of the files. Returns a new <see cref="FileContentComparer"/> instance.
        /// <para/>
        /// Final operation is taken as 'resumed copy'. All files will be resumable.
        /// </summary>
        public static FileComparer FileContentComparerWithResumabilityCheck
        {
            get { return new FileContentComparer(true); }
        }        

        /// <summary>
        /// Gets file comparer that compares the attributes of the files. Returns a new <see cref="FileAttributesComparer"/> instance.
        /// </summary>
        public static FileComparer FileAttributesComparer
        {
            get { return new FileAttributesComparer(); }
        }

        /// <summary>
        /// Gets file comparer that compares the CRC checksum of the files. Returns a new <see cref="FileChecksumComparer"/> instance.
        /// </summary>
        public static FileComparer FileCrcChecksumComparer
        {
            get { return new FileChecksumComparer(FileChecksumType.Crc); }
        }

        /// <summary>
        /// Gets file comparer that compares the SHA1 checksum of the files. Returns a new <see cref="FileChecksumComparer"/> instance.
        /// </summary>
        public static FileComparer FileSha1ChecksumComparer
        {
            get { return new FileChecksumComparer(FileChecksumType.SHA1); }
        }

        /// <summary>
        /// Gets file comparer that compares the MD5 checksum of the files. Returns a new <see cref="FileChecksumComparer"/> instance.
        /// </summary>
        public static FileComparer FileMd5ChecksumComparer
        {
            get { return new FileChecksumComparer(FileChecksumType.MD5); }
        }

        /// <summary>
        /// Gets file comparer that compares the name of the files using an case insensitive comparison.
        /// </summary>
        public static FileComparer FileNameComparer
        {
            get { return new FileNameComparer(); }
        }

        /// <summary>
        /// Gets file comparer that compares the case senstive name of the files.
        /// </summary>
        public static FileComparer FileNameComparerCaseSensitive
        {
            get { return new FileNameComparer(false); }
        }

        /// <summary>
        /// Gets file comparer that compares last modification date and time of the files.
        /// </summary>
        /// <remarks>
        /// The comparison is made through millisecond approach. For comparison between items of different file systems
        /// <see cref="FileComparers.FileLastWriteTimeComparerMinuteGranularity"/> property should be used.
        /// </remarks>
        public static FileComparer FileLastWriteTimeComparer
        {
            get { return new FileLastWriteTimeComparer(); }
        }

        /// <summary>
        /// Gets file comparer that compares last modification date and time of the files with minute granularity.
        /// </summary>
        public static FileComparer FileLastWriteTimeComparerMinuteGranularity
        {
            get { return new FileLastWriteTimeComparer(TimeResolution.Minutes); }
        }
    }

    /// <summary>
    /// The file size comparer class that compares two files using their size.
    /// </summary>
    /// <remarks>
    /// By default, resumability control is disabled. You might check explicitly if you need to.
    /// </remarks>
    public class FileSizeComparer : FileComparer
    {
        readonly bool checkForResumability;

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        public FileSizeComparer()
        {
        }

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        /// <param name="checkForResumability">If true, a target file length smaller than source file 
        /// will return <see cref="FileComparisonResult.Resumable"/>. Set this parameter to false if you
        /// are not sure about the resumability.</param>
        public FileSizeComparer(bool checkForResumability)
        {
            this.checkForResumability = checkForResumability;
        }

        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            FileComparisonResult[] retVal = new FileComparisonResult[targetFiles.Length];

            for (int i = 0; i < targetFiles.Length; i++)
            {
                FileInfoBase target = targetFiles[i];

                // Resumable means the target is shorter than the source, so the copy can continue
                // from the target's length; a longer target can never be resumed.
                if (checkForResumability && target != null)
                {
                    if (masterFile.Length == target.Length)
                        retVal[i] = FileComparisonResult.Equal;
                    else if (masterFile.Length > target.Length)
                        retVal[i] = FileComparisonResult.Resumable;
                    else
                        retVal[i] = FileComparisonResult.NotEqual;
                }
                else
                    retVal[i] = target != null && masterFile.Length == target.Length
                                    ? FileComparisonResult.Equal
                                    : FileComparisonResult.NotEqual;
            }

            return retVal;
        }
    }

    public class FileAttributesComparer : FileComparer
    {
        /// <summary>
        /// Only these flags are compared; other attributes such as Temporary or Offline are masked
        /// off on both sides.
        /// </summary>
        private const FileAttributes ComparedAttributes =
            FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory |
            FileAttributes.Archive | FileAttributes.Normal | FileAttributes.Compressed | FileAttributes.Encrypted;

        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            FileComparisonResult[] retVal = new FileComparisonResult[targetFiles.Length];

            for (int i = 0; i < retVal.Length; i++)
            {
                FileInfoBase target = targetFiles[i];

                retVal[i] = target != null && (masterFile.Attributes & ComparedAttributes) == 
                    (target.Attributes & ComparedAttributes) ? FileComparisonResult.Equal :
                    FileComparisonResult.NotEqual;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Provides file name comparisons.
    /// </summary>
    /// <remarks>
    /// By default, a case insensitive comparison is made. To modify this behaviour, please see <see cref="FileNameComparer(bool)"/> constructor.
    /// </remarks>
    public class FileNameComparer : FileComparer
    {
        readonly bool ignoreCase;

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        public FileNameComparer() : this(true)
        {
        }

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        /// <param name="ignoreCase">Specifies whether to ignore case in comparison.</param>
        public FileNameComparer(bool ignoreCase)
        {
            this.ignoreCase = ignoreCase;
        }

        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            FileComparisonResult[] retVal = new FileComparisonResult[targetFiles.Length];

            for (int i = 0; i < retVal.Length; i++)
            {
                FileInfoBase target = targetFiles[i];

                // A null target is never equal; the string.Compare overload with a bool uses the
                // current culture.
                retVal[i] = target != null && string.Compare(masterFile.Name, target.Name, ignoreCase) == 0
                                ? FileComparisonResult.Equal
                                : FileComparisonResult.NotEqual;
            }

            return retVal;
        }
    }

    /// <summary>
    /// Provides comparison of file checksum values.
    /// </summary>
    /// <remarks>
    /// <see cref="Checksum"/> class is currently supported on local disk and on SFTP file systems.
    /// </remarks>
    public class FileChecksumComparer : IoFileComparer
    {
        readonly FileChecksumType type;

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        public FileChecksumComparer(FileChecksumType type)
        {
            this.type = type;
        }

        protected override void OnCompareFiles(FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, bool[] overrideResults)
        {
            for (int i = 0; i < results.Length; i++)
            {
                // Results that the base class has already decided are left alone here.
                if (overrideResults[i])
                    continue;

                FileInfoBase target = targetFiles[i];

                results[i] = target != null &&
                          masterFile.FileSystem.GetFileChecksum(type, masterFile.FullName) == target.FileSystem.GetFileChecksum(type, target.FullName) ?
                          FileComparisonResult.Equal : FileComparisonResult.NotEqual;
            }
        }
    }

    /// <summary>
    /// Provides comparison of last modified date and time values.
    /// </summary>
    public class FileLastWriteTimeComparer : FileComparer
    {
        TimeResolution resolution;
        /// <summary>
        /// checkDone is an instance field that is reset at the start of every Compare call on
        /// this comparer.
        /// </summary>
        bool checkDone;

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        public FileLastWriteTimeComparer()
        {
        }

        /// <summary>
        /// Constructs the comparer.
        /// </summary>
        /// <param name="granularity"><see cref="TimeResolution"/> of last modified date and time values.</param>
        public FileLastWriteTimeComparer(TimeResolution granularity)
        {
            this.resolution = granularity;
        }

        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

            DateTime masterLastModified = masterFile.LastWriteTime;
            TimeResolution effectiveResolution = resolution;
            checkDone = false;

            if (masterFile.FileSystem != null)
            {
                // Both times are shifted by their file system's server time-zone offset so that
                // times from different time zones compare on one scale.
                masterLastModified += masterFile.FileSystem.ServerTimeZoneOffset;
                if (!checkDone)
                {
                    // checkDone becomes true only when the file system is not disk-compatible; a
                    // disk one leaves it false, so the next file system is checked too.
                    checkDone = (masterFile.FileSystem.FileSystemFeatures & FileSystemFeatures.DiskFileSystemCompatible) == 0;

                    // Millisecond resolution is relaxed to two seconds against non-disk systems,
                    // which may store coarser times; a 1.5 s difference then counts as equal.
                    if (checkDone && effectiveResolution == TimeResolution.Milliseconds)
                        effectiveResolution = TimeResolution.TwoSeconds;
                }
            }

            for (int i = 0; i < results.Length; i++)
            {
                FileInfoBase target = targetFiles[i];

                // A missing target is never equal to the master.
                if (target == null)
                {
                    results[i] = FileComparisonResult.NotEqual;
                    continue;
                }

                DateTime targetLastModified = target.LastWriteTime;

                if (target.FileSystem != null)
                {
                    targetLastModified += target.FileSystem.ServerTimeZoneOffset;
                    if (!checkDone)
                    {
                        checkDone = (target.FileSystem.FileSystemFeatures & FileSystemFeatures.DiskFileSystemCompatible) == 0;

                        if (checkDone && effectiveResolution == TimeResolution.Milliseconds)
                            effectiveResolution = TimeResolution.TwoSeconds;
                    }
                }
                
                results[i] = FileInfoComparer.CompareTime(masterLastModified, targetLastModified, effectiveResolution) == 0
                    ? FileComparisonResult.Equal
                    : FileComparisonResult.NotEqual;
            }

            return results;
        }
    }
}
