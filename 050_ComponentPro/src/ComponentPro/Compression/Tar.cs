/*
 * Adds TAR archive handling to ArchiverBase by overriding its hooks for creating items, writing
 * headers, copying data and working out offsets. Item data is stored uncompressed and padded to
 * 512-byte blocks. CompressData writes new data through TarWriterBase, SaveCentralDirectoryItem
 * carries existing padded blocks over when an archive is rewritten, and
 * TransferDataFromFileToStreamSync reads data back from just after each local header. Before an
 * item is added, its name must survive a round trip through the archive's code page. Reading and
 * timestamp changes call CheckOpened first, and no checksum types are offered.
 */
namespace ComponentPro.Compression
{
    using ComponentPro.IO;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;

    [Description("Tar class provides essential members to create and open TAR archive."), ToolboxItem(true), ToolboxBitmap(typeof(ComponentPro.Compression.Tar), "Tar.bmp")]
    public class Tar : ArchiverBase
    {
        /// <summary>
        /// Raised by AddOrUpdateItem each time a name fails the code-page round trip. A handler
        /// either sets Skip or supplies a replacement FullName, which is checked again.
        /// </summary>
        [Description("Occurs when an archive item with incorrect name or path detected.")]
        public event EventHandler<IncorrectArchiveItemNameDetectedEventArgs> IncorrectArchiveItemNameDetected;

        public Tar()
        {
        }

        /// <summary>
        /// Opens the given archive file straight away, so the instance is ready for reads without a
        /// separate Open call.
        /// </summary>
        public Tar(string archiveFile) : this()
        {
            this.Open(archiveFile);
        }

        internal override void CopyItemInfo(FileInfoBase fileInfo, CentralDirectoryItem entry)
        {
            base.CopyItemInfo(fileInfo, entry);
            TarArchiveItem tarEntry = (TarArchiveItem) entry;
            // Any entry with the Directory attribute gets type flag '5', the TAR type for a
            // directory entry.
            if ((tarEntry.ExternalAttributes & FileAttributes.Directory) != ((FileAttributes) 0))
            {
                tarEntry.TypeFlag = '5';
            }
        }

        internal override void SaveCentralDirectoryItem(Stream dataOutput, Stream headerOutput, int sourceIndex, int targetIndex)
        {
            this.m_centralDirectory.ItemsArray[sourceIndex].WriteLocalHeader(headerOutput, 0);
            long size = this.m_centralDirectory.ItemsArrayBackup[targetIndex].UncompressedSize;
            // Rounds the size up to a whole number of 512-byte blocks. For example, 1000 becomes
            // 512 + 512 = 1024, while 1024 stays 1024.
            long count = ((size / 0x200L) * 0x200L) + (((size % 0x200L) == 0L) ? 0 : 0x200);
            // The padded count is transferred rather than the raw size, so the next header still
            // starts on a block boundary.
            ZipUtil.CopyStream(dataOutput, this.m_mainStream, count, this.m_saveProgress, this, new SaveProgressEventArgs(this.AsyncOperation, SaveProgressState.PreserveFile, count));
        }

        internal override long CalcOffsetForWriteData(int index)
        {
            // The offset comes from the last item in the backup list, whatever index is passed in.
            // It is the end of that item's header plus its padded data. For example, offset 0,
            // header length 512 and size 100 give 0 + 512 + 512 = 1024.
            int lastIndex = this.m_centralDirectory.ItemsArrayBackup.Count - 1;
            CentralDirectoryItem item = this.m_centralDirectory.ItemsArrayBackup[lastIndex];
            long size = item.UncompressedSize;
            long paddedSize = ((size / 0x200L) * 0x200L) + (((size % 0x200L) == 0L) ? 0 : 0x200);
            return ((item.RelativeLocalHeaderOffset + item.GetLocalHeaderLength()) + paddedSize);
        }

        internal override void CompressData(ProgressFileItem progressItem, bool forComparison, CentralDirectoryItem entry, int bufferSize, Stream input, Stream output, ref long bytesProcessed, ref long totalBytesProcessed, ref uint crc)
        {
            TarWriterBase writer = new TarWriterBase(output, this.m_codePage);
            long size = entry.UncompressedSize;
            // Reads the input in chunks of at most bufferSize bytes, until the item's full size is
            // written or cancellation is requested.
            while (!progressItem.CheckForCancellation() && (bytesProcessed < size))
            {
                long remaining = size - bytesProcessed;
                long count = (remaining > bufferSize) ? ((long) bufferSize) : remaining;
                if (this.m_canceled)
                {
                    break;
                }
                byte[] buffer = new byte[count];
                // A short read ends the loop early instead of writing a partial chunk.
                if (input.Read(buffer, 0, (int) count) != count)
                {
                    break;
                }
                MemoryStream inputStream = new MemoryStream(buffer);
                writer.Write(count, inputStream);
                bytesProcessed += count;
                totalBytesProcessed += count;
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(this.AsyncOperation, TransferState.Copying, bytesProcessed, count, progressItem));
            }
            // Called with the entry's full UncompressedSize after the loop, including when the
            // loop stopped early.
            writer.PackRecordBytes(entry.UncompressedSize, false);
            // No data CRC is computed for TAR items, so zero is reported back.
            crc = 0;
        }

        internal override ArchiveItem CreateArchiveItem()
        {
            return new ArchiveItem(this);
        }

        internal override CentralDirectory ReadCentralDirectory(Stream stream, bool create)
        {
            return new ZipArchiveManipulation(stream);
        }

        internal override long CalcOffsetForNewCentralDirectoryItem(CentralDirectoryItem entry)
        {
            return 0x200000L;
        }

        internal override CentralDirectoryItem AddOrUpdateItem(ArchiveItem item)
        {
            string fullName = item.FullName;
            Encoding encoding = Encoding.GetEncoding(this.m_codePage);
            // A name with characters the code page cannot represent decodes to a different string,
            // and this comparison catches that. The loop repeats until the name matches or the
            // handler asks to skip.
            while (!fullName.Equals(encoding.GetString(encoding.GetBytes(fullName))))
            {
                IncorrectArchiveItemNameDetectedEventArgs e = new IncorrectArchiveItemNameDetectedEventArgs(fullName, this.AsyncOperation);
                this.OnIncorrectArchiveItemNameDetected(e);
                if (e.Skip)
                {
                    // Returning null leaves the item out of the archive.
                    return null;
                }
                fullName = e.FullName;
            }
            item.UpdateFullName(fullName);
            return base.AddOrUpdateItem(item);
        }

        internal override CentralDirectoryItem CreateCentralDirectoryItem()
        {
            return new TarArchiveItem();
        }

        protected virtual void OnIncorrectArchiveItemNameDetected(IncorrectArchiveItemNameDetectedEventArgs e)
        {
            EventHandler<IncorrectArchiveItemNameDetectedEventArgs> eventHandler = this.IncorrectArchiveItemNameDetected;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
            else
            {
                // With no subscribers, any unrepresentable name causes its item to be skipped.
                e.Skip = true;
            }
        }

        public override ArchiveItemCollection ListAll(SearchCondition searchCondition)
        {
            int num = 0;
            ArchiveItemCollection items = new ArchiveItemCollection();
            while (num < this.m_centralDirectory.ItemsArray.Count)
            {
                TarArchiveItem entry = (TarArchiveItem) this.m_centralDirectory.ItemsArray[num];
                ArchiveItem ai = entry.AsArchiveItem(this, null);
                // Entries whose Name is empty are left out of the listing, whatever the search
                // condition.
                if ((ai.Name.Length > 0) && ai.Matches(searchCondition))
                {
                    items.Add(ai);
                }
                num++;
            }
            return items;
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
        {
            this.CheckOpened();
            // Only whole-item reads from offset 0 are supported. A resume offset throws.
            if (currentProgressFileItem.SourceOffset > 0L)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            FileInfoBase sourceFileInfo = currentProgressFileItem.SourceFileInfo;
            TarArchiveItem entry = this.GetCentralDirItem(sourceFileInfo.FullName) as TarArchiveItem;
            if (entry == null)
            {
                throw new FileSystemItemNotFoundException(sourceFileInfo);
            }
            long remaining = entry.UncompressedSize;
            // An item's data begins right after its local header.
            this.m_mainStream.Seek(entry.RelativeLocalHeaderOffset + entry.GetLocalHeaderLength(), SeekOrigin.Begin);
            byte[] buffer = new byte[0x200];
            // Copies at most 512 bytes per pass. For example, a 1300-byte item is read as 512, 512
            // and then 276 bytes.
            long count = Math.Min(buffer.Length, remaining);
            while (!currentProgressFileItem.CheckForCancellation() && ((count > 0L) && !this.m_canceled))
            {
                int bytesRead;
                if (!ArchiverCommon.ReadFromStream(buffer, 0, (int) count, out bytesRead, this.m_mainStream))
                {
                    throw new ZipException("Read from stream failed.");
                }
                remaining -= bytesRead;
                if (!ArchiverCommon.WriteToStream(buffer, 0, (int) count, output))
                {
                    throw new ZipException("Cannot write to stream.");
                }
                count = Math.Min(buffer.Length, remaining);
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(this.AsyncOperation, forComparison ? TransferState.Comparing : TransferState.Copying, entry.UncompressedSize - remaining, bytesRead, currentProgressFileItem));
            }
            return entry.UncompressedSize;
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            // An empty array, because no checksum types are supported; GetFileChecksumSync throws.
            return new FileChecksumType[0];
        }

        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetFileChecksum");
        }

        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            this.CheckOpened();
            TarArchiveItem entry = this.GetCentralDirItem(path) as TarArchiveItem;
            if (entry == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }
            // The change is made between BeginUpdate and EndUpdate. If anything throws,
            // CancelUpdate runs before the exception is rethrown.
            this.BeginUpdate();
            try
            {
                entry.LastFileModificationTime = lastWriteTime;
                // Only the first change to an entry records LastWriteTime as its Operation. An
                // entry that is already modified keeps its earlier Operation and only gets the new
                // time.
                if (!entry.IsModified)
                {
                    entry.IsModified = true;
                    entry.Operation = ItemOperation.LastWriteTime;
                }
                this.EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }
        }

        public override string ToString()
        {
            return this.ToString("Tar");
        }
    }
}
