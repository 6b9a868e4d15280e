/*
 * Provides the local-disk side of file transfers and checksums. GetStreamForReading and
 * GetStreamForWriting open a file and position it at a resume offset. The two synchronous transfer
 * methods open the file, pass both streams to MemoryFileSystem's copy helpers, and dispose the
 * file stream afterwards. CalculateChecksum hashes a byte range of a file or stream, using Crc32
 * for CRC and a framework hash algorithm for MD5 and the SHA family. DiskFileInfo supplies the
 * path comparison and the FileStream openers these rely on.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO
{
    public partial class DiskFileSystem
    {
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // FileShare.ReadWrite lets other processes keep reading and writing the file while it
            // is read; an offset of zero or below skips the seek and reads from the start.
            Stream stream = file.OpenRead(FileShare.ReadWrite);
            if (offset > 0)
                stream.Seek(offset, SeekOrigin.Begin);
            return stream;
        }

        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // An offset of 0 means overwrite, which truncates the file through FileMode.Create.
            // Any other offset opens or creates the file without truncating, so bytes before the
            // resume point are kept. A negative offset therefore writes from position 0 over the
            // existing content.
            Stream stream = file.OpenWrite(offset == 0, FileShare.ReadWrite);
            if (offset > 0)
                stream.Seek(offset, SeekOrigin.Begin);
            return stream;
        }

        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            // The using block disposes the destination stream even when pasting throws; the
            // helper's result is returned unchanged.
            using (Stream fileStream = GetStreamForWriting(currentProgressFileItem.DestinationFileInfo, currentProgressFileItem.DestinationOffset, asyncOp))
            {
                return MemoryFileSystem.PasteDataFromStreamToFile(currentProgressFileItem, source, fileStream, asyncOp);
            }
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp)
        {
            // The source is opened with FileShare.Read, so other writers are refused while it is
            // copied. No offset is applied here; forComparison is passed straight to the helper.
            using (Stream fileStream = currentProgressFileItem.SourceFileInfo.OpenRead(FileShare.Read))
            {
                return MemoryFileSystem.CopyDataFromFileToStream(forComparison, currentProgressFileItem, fileStream, destinationStream, asyncOp);
            }
        }
    }

    public partial class DiskFileSystem
    {
        /// <summary>
        /// Calculates the checksum of <paramref name="length"/> bytes (-1: to the end) of a local
        /// file, starting at <paramref name="offset"/>.
        /// </summary>
        internal static Checksum CalculateChecksum(FileChecksumType type, string localPath, long offset, long length)
        {
            using (FileStream stream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The position is set before the length is resolved: for a 1000-byte file with
                // offset 200 and length -1, hashing covers the last 800 bytes.
                stream.Position = offset;
                if (length < 0)
                    length = stream.Length - offset;
                return CalculateChecksum(type, stream, length);
            }
        }

        /// <summary>
        /// Calculates the checksum of the next <paramref name="length"/> bytes (-1: to the end) of a stream.
        /// </summary>
        internal static Checksum CalculateChecksum(FileChecksumType type, Stream stream, long length)
        {
            // The type is validated first, so an invalid value fails before any bytes are read.
            Checksum.ValidateAlgorithm(type, "type");
            {
                // A negative length becomes long.MaxValue, so the loop below ends only when Read
                // returns no bytes.
                if (length < 0)
                    length = long.MaxValue;
                if (type == FileChecksumType.Crc)
                {
                    Crc32 crc = new Crc32();
                    crc.Update(stream, length);
                    uint value = (uint)crc.Value;
                    // The CRC is packed most significant byte first: a value of 0x12345678 becomes
                    // the bytes 12 34 56 78.
                    return new Checksum(type, new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
                }
                using (System.Security.Cryptography.HashAlgorithm hash = CreateHashAlgorithm(type))
                {
                    byte[] buffer = new byte[64 * 1024];
                    while (length > 0)
                    {
                        // Each read is capped at the bytes still wanted, so nothing past the range
                        // is hashed; taking the minimum with the 64 KiB buffer length also keeps
                        // the cast to int in range.
                        int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
                        // If the stream ends early, the hash covers only the bytes actually read,
                        // and no error is raised.
                        if (read <= 0)
                            break;
                        hash.TransformBlock(buffer, 0, read, null, 0);
                        length -= read;
                    }
                    // A zero-length final block completes the hash so that hash.Hash can be read.
                    hash.TransformFinalBlock(buffer, 0, 0);
                    return new Checksum(type, hash.Hash);
                }
            }
        }

        private static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(FileChecksumType type)
        {
            switch (type)
            {
                case FileChecksumType.MD5:
                    return System.Security.Cryptography.MD5.Create();
                case FileChecksumType.SHA1:
                    return System.Security.Cryptography.SHA1.Create();
                case FileChecksumType.SHA256:
                    return System.Security.Cryptography.SHA256.Create();
                case FileChecksumType.SHA384:
                    return System.Security.Cryptography.SHA384.Create();
                case FileChecksumType.SHA512:
                    return System.Security.Cryptography.SHA512.Create();
                default:
                    // Crc is handled before this method is called; any other type not listed
                    // throws NotSupportedException.
                    throw new NotSupportedException(string.Format("The {0} checksum is not supported on the local disk.", type));
            }
        }
    }

    public partial class DiskFileInfo
    {
        public override bool IsSameAs(FileInfoBase target)
        {
            DiskFileInfo other = target as DiskFileInfo;
            // Both paths are made absolute before comparing. Where the separator is a backslash,
            // the comparison ignores case, so "C:\a\..\B.txt" equals "c:\b.TXT"; elsewhere case
            // matters. A target that is not a DiskFileInfo is never the same.
            return other != null && string.Equals(Path.GetFullPath(FullName), Path.GetFullPath(other.FullName),
                Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public override Stream OpenRead(FileShare share)
        {
            return new FileStream(FullName, FileMode.Open, FileAccess.Read, share);
        }

        public override Stream OpenWrite(bool overwrite, FileShare share)
        {
            // Without overwrite, OpenOrCreate keeps the existing bytes and starts writing at
            // position 0, which is why GetStreamForWriting seeks afterwards.
            return new FileStream(FullName, overwrite ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write, share);
        }
    }

    public partial class SearchFileList
    {
        /// <summary>
        /// Returns an enumerator over the found items (running the search first when needed).
        /// </summary>
        public System.Collections.Generic.IEnumerator<FileInfoBase> GetEnumerator()
        {
            // The enumerator comes straight from InnerList through the generic IEnumerable
            // interface.
            return ((System.Collections.Generic.IEnumerable<FileInfoBase>)InnerList).GetEnumerator();
        }
    }
}
