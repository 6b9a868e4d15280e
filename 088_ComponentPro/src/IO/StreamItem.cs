/*
 * Presents an already open Stream as a file item, so code that works with FileInfoBase can carry a
 * stream in place of a real file. Only the stream, its file system and a length read once in the
 * constructor are kept. Every query is answered from those fields or from fixed values: it is
 * always a file that exists, with no name or path, zero attributes and DateTime.MinValue times.
 * Operations that would touch a stored file throw NotSupportedException: copy to a file item,
 * create, delete, open and applying properties.
 */
#pragma warning disable 1591, 419, 3016, 1587, 1573

using System;
using System.ComponentModel;
using System.IO;
using ComponentPro.Globalization;

namespace ComponentPro.IO
{
    /// <summary>
    /// This class is returned by many functions instead of FileInfoBase to avoid creating accessing the file system to determine whether the file exists or is a directory. 
    /// </summary>
    public class StreamItem : FileInfoBase
    {
        private readonly FileSystem fileSystem;
        private readonly Stream stream;
        /// <summary>
        /// Read once in the constructor and never refreshed; -1 means the length is unknown.
        /// </summary>
        private readonly long length;

        public StreamItem(Stream stream, FileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
            this.stream = stream;
            if (stream != null)
            {
                // Stream.Length throws on streams that cannot seek; any exception, like a null
                // stream, leaves the length at -1.
                try
                {
                    this.length = stream.Length;
                }
                catch
                {
                    this.length = -1;
                }
            }
            else
            {
                this.length = -1;
            }
        }

        protected override void Reset()
        {
        }

        public override string ToString()
        {
            // For example, a 2048-byte MemoryStream prints "Stream File - 2048 byte(s)", while a
            // stream whose length threw prints the unknown-length text.
            if (this.length == -1)
            {
                return "Stream File - Unknown length";
            }

            return string.Format("Stream File - {0} byte(s)", this.length);
        }

        public Stream Stream
        {
            get
            {
                return stream;
            }
        }
        
        protected internal override void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        public override FileAttributes Attributes
        {
            // Zero means no FileAttributes flags are set.
            get { return 0; }
        }

        public override long CopyTo(FileInfoBase destinationFileInfo, bool overwriteIfExists)
        {
            throw new NotSupportedException();
        }

        public override void Create()
        {
            throw new NotSupportedException();
        }

        public override DateTime CreationTime
        {
            get { return DateTime.MinValue; }
        }

        public override FileSystemTransferStatistics Delete()
        {
            throw new NotSupportedException();
        }

        public override bool Exists
        {
            get
            {
                // Reported without looking at the stream, so this is true even when the stream is
                // null.
                return true;
            }
        }

        public override FileSystem FileSystem
        {
            get
            {
                return fileSystem;
            }
            // Ignores the value, so the file system passed to the constructor cannot be replaced.
            protected internal set
            {
            }
        }

        public override string FullName
        {
            get
            {
                // A null FullName makes the inherited DirectoryName return null.
                return null;
            }
        }

        public override bool IsDirectory
        {
            get { return false; }
        }

        public override bool IsFile
        {
            get { return true; }
        }

        public override bool IsSameAs(FileInfoBase target)
        {
            // Never reports a match, not even against this same instance.
            return false;
        }

        public override bool IsSymlink
        {
            get { return false; }
        }

        public override DateTime LastAccessTime
        {
            get { return DateTime.MinValue; }
        }

        public override DateTime LastWriteTime
        {
            get { return DateTime.MinValue; }
        }

        public override long Length
        {
            get { return this.length; }
        }

        public override string Name
        {
            get { return null; }
        }

        public override string SymlinkPath
        {
            get { return null; }
        }

        public override FileInfoBase ParentFolder
        {
            // Returns null directly instead of letting the base property split a null FullName.
            get { return null; }
        }

        /// <summary>
        /// Ignored, because FullName is always null.
        /// </summary>
        public override void UpdateFullName(string newFullName)
        {
        }

        protected internal override bool RefreshSync(AsyncOperation asyncOp)
        {
            // There is nothing to reload, so it always reports success.
            return true;
        }
        
        public override Stream OpenRead(FileShare share)
        {
            throw new NotSupportedException();
        }

        public override Stream OpenWrite(bool overwrite, FileShare share)
        {
            throw new NotSupportedException();
        }
    }
}
