using System;
using System.Collections;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Orders file information objects by one of their properties, and compares times at a given
    /// precision.
    /// </summary>
    internal sealed class FileInfoComparer : IComparer
    {
        private readonly FileInfoComparisonMethod method;

        internal FileInfoComparer(FileInfoComparisonMethod method)
        {
            this.method = method;
        }

        public int Compare(object x, object y)
        {
            FileInfoBase a = (FileInfoBase)x;
            FileInfoBase b = (FileInfoBase)y;
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            switch (method)
            {
                case FileInfoComparisonMethod.Size:
                    return a.Length.CompareTo(b.Length);
                case FileInfoComparisonMethod.CreationDate:
                    return a.CreationTime.CompareTo(b.CreationTime);
                case FileInfoComparisonMethod.LastWriteTime:
                    return a.LastWriteTime.CompareTo(b.LastWriteTime);
                case FileInfoComparisonMethod.LastAccessTime:
                    return a.LastAccessTime.CompareTo(b.LastAccessTime);
                case FileInfoComparisonMethod.Attributes:
                    return ((int)a.Attributes).CompareTo((int)b.Attributes);
                case FileInfoComparisonMethod.Type:
                    // Directories first, then files.
                    return b.IsDirectory.CompareTo(a.IsDirectory);
                default:
                    return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Compares two times after cutting both to the given resolution. Returns a negative
        /// number, zero or a positive number as <paramref name="a"/> is earlier than, equal to or
        /// later than <paramref name="b"/>.
        /// </summary>
        internal static int CompareTime(DateTime a, DateTime b, TimeResolution resolution)
        {
            switch (resolution)
            {
                case TimeResolution.Milliseconds:
                    return Truncate(a, TimeSpan.TicksPerMillisecond).CompareTo(Truncate(b, TimeSpan.TicksPerMillisecond));
                case TimeResolution.TwoSeconds:
                    // FAT file systems keep write times in two-second steps.
                    return Truncate(a, 2 * TimeSpan.TicksPerSecond).CompareTo(Truncate(b, 2 * TimeSpan.TicksPerSecond));
                case TimeResolution.Minutes:
                    return Truncate(a, TimeSpan.TicksPerMinute).CompareTo(Truncate(b, TimeSpan.TicksPerMinute));
                default:
                    // No resolution given: whole seconds, which every file system keeps.
                    return Truncate(a, TimeSpan.TicksPerSecond).CompareTo(Truncate(b, TimeSpan.TicksPerSecond));
            }
        }

        private static long Truncate(DateTime time, long step)
        {
            return time.Ticks - time.Ticks % step;
        }
    }

    /// <summary>
    /// Compares files by reading and comparing their contents.
    /// </summary>
    public class FileContentComparer : IoFileComparer
    {
        private const int BufferSize = 64 * 1024;
        private readonly bool checkResumability;

        /// <summary>
        /// Initializes a new instance that reports equal or not equal contents.
        /// </summary>
        public FileContentComparer()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance. With <paramref name="checkResumability"/>, a target that
        /// holds the beginning of the master file is reported as <see cref="FileComparisonResult.Resumable"/>.
        /// </summary>
        public FileContentComparer(bool checkResumability)
        {
            this.checkResumability = checkResumability;
        }

        /// <summary>
        /// Gets or sets the statistics of the operation the comparison is part of.
        /// </summary>
        public FileSystemTransferStatistics MasterTransferStatistics { get; set; }

        protected override void OnCompareFiles(FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, bool[] overrideResults)
        {
            for (int i = 0; i < targetFiles.Length; i++)
            {
                if (overrideResults[i])
                    continue;
                FileInfoBase target = targetFiles[i];
                if (target == null)
                {
                    results[i] = FileComparisonResult.NotEqual;
                    continue;
                }
                results[i] = CompareContents(masterFile, target);
            }
        }

        private FileComparisonResult CompareContents(FileInfoBase master, FileInfoBase target)
        {
            long masterLength = master.Length;
            long targetLength = target.Length;
            if (!checkResumability && masterLength >= 0 && targetLength >= 0 && masterLength != targetLength)
                return FileComparisonResult.NotEqual;
            if (checkResumability && masterLength >= 0 && targetLength > masterLength)
                return FileComparisonResult.NotEqual;

            byte[] masterBuffer = new byte[BufferSize];
            byte[] targetBuffer = new byte[BufferSize];
            using (Stream masterStream = master.OpenRead(FileShare.Read))
            using (Stream targetStream = target.OpenRead(FileShare.Read))
            {
                while (true)
                {
                    int targetRead = ReadFull(targetStream, targetBuffer);
                    int masterRead = ReadFull(masterStream, masterBuffer);
                    if (targetRead == 0)
                    {
                        if (masterRead == 0)
                            return FileComparisonResult.Equal;
                        return checkResumability ? FileComparisonResult.Resumable : FileComparisonResult.NotEqual;
                    }
                    if (masterRead < targetRead)
                        return FileComparisonResult.NotEqual;
                    for (int j = 0; j < targetRead; j++)
                    {
                        if (masterBuffer[j] != targetBuffer[j])
                            return FileComparisonResult.NotEqual;
                    }
                    if (masterRead > targetRead)
                        return checkResumability ? FileComparisonResult.Resumable : FileComparisonResult.NotEqual;
                }
            }
        }

        private static int ReadFull(Stream stream, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = stream.Read(buffer, total, buffer.Length - total);
                if (read <= 0)
                    break;
                total += read;
            }
            return total;
        }
    }
}
