/*
 * Reads and writes single-entry GZIP archives on top of the shared archiver base. When opened,
 * loaded items with a blank name are named through the BlankArchiveItemNameDetected event, and
 * extraction decompresses the whole archive stream through a GzipStreamReader. When writing, new
 * items get fixed gzip header values, data is compressed block by block with a running CRC-32, and
 * unchanged entries are copied as raw compressed bytes plus their trailer. Comment and timestamp
 * edits only mark the item modified inside BeginUpdate/EndUpdate, and Close runs WriteChanges
 * before releasing streams when the archive was opened for writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// The Gzip class implements RFC 1952 GZIP file format specification version 4.3.
    /// </summary>
    public partial class Gzip : ArchiverBase
    {
        private uint crcValue;
        /// <summary>
        /// Capacity the input buffer was last allocated for, compared with the block size so the
        /// buffer is reused while the block size stays the same.
        /// </summary>
        private long inputBufferSize;
        private byte[] outputBuffer;
        /// <summary>
        /// Block size the output buffer was sized for; the buffer itself is 10% larger than this
        /// value.
        /// </summary>
        private long outputBufferSize;
        private byte[] inputBuffer;
        private Stream sourceStream;
        /// <summary>
        /// Backing field for CompressionLevel; the setter keeps NoCompression out of it.
        /// </summary>
        private CompressionLevel compressionLevel;
        /// <summary>
        /// Copied into NeedToStoreHeaderCRC of every item prepared by InitializeItem.
        /// </summary>
        internal bool storeHeaderCrc;

        public Gzip()
            : base()
        {
            // Zero sizes with empty arrays make the first CompressData call allocate buffers of
            // the real block size.
            inputBufferSize = 0;
            inputBuffer = new byte[0];
            outputBufferSize = 0;
            outputBuffer = new byte[0];
            // Goes through the property setter, so the default level passes the same NoCompression
            // check as user values.
            this.CompressionLevel = ComponentPro.Compression.CompressionLevel.Low;
        }

        public Gzip(string archiveFile)
            : this()
        {
            Open(archiveFile);
        }

        internal override void PreserveEntry(Stream srcStream, Stream destStream, int availableStreamIndex, int entryIndex)
        {
            // The header is written from the current item, so a changed name, comment or time
            // reaches the output even though the data is not recompressed.
            this.archiveInfo.ItemsArray[availableStreamIndex].WriteHeader(destStream, 0);
            long length = ((GzipInternalArchiveItem)this.archiveInfo.ItemsArrayBackup[entryIndex]).CompressedSize;
            // The 8 extra bytes are the gzip trailer (CRC-32 and ISIZE, 4 bytes each), e.g. a
            // compressed size of 1000 copies 1008 bytes.
            length += 8;
            SaveProgressEventArgs e = new SaveProgressEventArgs(this.AsyncOperation,
               SaveProgressState.PreserveFile, length);
            // Copies raw bytes from srcStream's current position with progress events in the
            // PreserveFile state.
            StreamCopier.Copy(srcStream, destStream, length, copyBuffer, this, e);
        }

        internal override long GetDestinationStreamLength(int entryIndex)
        {
            // An index past the item list, or an item without a destination stream, reports a
            // length of 0 instead of throwing.
            if (entryIndex >= this.archiveInfo.ItemsArray.Count)
            {
                return 0;
            }
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)this.archiveInfo.ItemsArray[entryIndex];
            if (item.DestinationStream == null)
            {
                return 0;
            }
            return item.DestinationStream.Length;
        }

        /// <summary>
        /// Write compressed data in GZIP format.
        /// </summary>
        internal override void CompressData(ProgressFileItem item, bool flag, InternalArchiveItem archiveItem,
            int blockSize, Stream inStream, Stream outStream,
            ref long bytesProcessed, ref long compressedSize, ref uint crc)
        {
            // Set by CompressBlock through its ref argument to the number of bytes produced for
            // the current block.
            long outputLength = 0;
            long inputLength = inStream.Length;
            // Buffers are replaced only when the block size changes or a buffer is missing, so
            // repeated calls at the same level reuse them.
            bool needNewInputBuffer = inputBufferSize != blockSize || inputBuffer == null;
            if (needNewInputBuffer)
            {
                inputBuffer = new byte[blockSize];
                inputBufferSize = blockSize;
            }
            if (outputBufferSize != blockSize || outputBuffer == null)
            {
                // Sized at 1.1 × blockSize so a block that does not shrink still fits, e.g. 524288
                // gives 576716 bytes after truncation.
                outputBuffer = new byte[(long)(1.1 * blockSize)];
                outputBufferSize = blockSize;
            }
            GzipStreamWriter gzipStream = new GzipStreamWriter(CompressionFormat.Gzip, (byte)(int)
                this.CompressionLevel, false, item, false);
            // Rewinds the input, while the loop bound uses the caller's bytesProcessed together
            // with the input length.
            inStream.Seek(0, SeekOrigin.Begin);
            for (; (!item.CheckForCancellation()) && (bytesProcessed < inputLength); )
            {
                long remaining = inputLength - bytesProcessed;
                // The last block takes only what is left, e.g. 1,200,000 bytes with 524288-byte
                // blocks gives 524288, 524288 and 151424.
                long blockLength = (remaining > blockSize) ? blockSize : remaining;

                // An abort or a short read stops the loop, leaving bytesProcessed at the end of
                // the last block that was fully handled.
                if (aborted || inStream.Read(inputBuffer, 0, (int)blockLength) != blockLength)
                {
                    break;
                }

                try
                {
                    // The CRC runs over the uncompressed bytes before compression; the caller's
                    // crc is carried across blocks by reference.
                    CommonMethods.Crc32Update(inputBuffer, (uint)blockLength, ref crc);
                    // The third argument is true for the block that reaches the input length,
                    // letting the writer finish the compressed stream.
                    if (!gzipStream.CompressBlock((uint)blockSize, blockLength,
                        (bytesProcessed + blockLength >= inputLength), inputBuffer, ref outputLength, ref outputBuffer))
                    {
                        throw new ZipException("Invalid format.",
                            ZipExceptionStatus.FileError);
                    }
                    bytesProcessed = bytesProcessed + blockLength;

                }
                catch
                {
                    // The writer is aborted before the exception is rethrown to the caller.
                    gzipStream.Abort();
                    throw;
                }

                if (!StreamHelper.TryWrite(outputBuffer, 0, (int)outputLength, outStream))
                {
                    // When the write fails the block is subtracted again, so bytesProcessed counts
                    // only data that reached outStream.
                    bytesProcessed = bytesProcessed - blockLength;
                    break;
                }
                FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(this.AsyncOperation,
                    TransferState.Uncompressing, bytesProcessed, blockLength, item);
                FileSystemProgressEventArgs.RaiseEvent(e);
                // compressedSize grows only by output that was actually written.
                compressedSize += outputLength;

            }
            
            ((GzipInternalArchiveItem)archiveItem).CompressedSize = compressedSize;
            // The item's CRC is stored as the bitwise complement of the running value, the final
            // step of CRC-32.
            archiveItem.UncompressedSize = inputLength;
            ((GzipInternalArchiveItem)archiveItem).Crc32 = ~crc;
        }

        internal override ArchiveReader CreateReader(Stream stream, bool flag)
        {
            return new GzipArchiveReader(stream);
        }

        internal override void UpdateEntry(int entryIndex, Stream srcStream, long seekLength,
            Stream otherStream)
        {
            // needToDestroyDestinationStream and destinationStream are read before the base call,
            // so cleanup uses the values the item had on entry.
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)this.archiveInfo.ItemsArray[entryIndex];
            bool needToDestroyDestinationStream = item.NeedToDestroyDestinationStream;
            string dstTempFile = string.Empty;
            Stream destinationStream = item.DestinationStream;
            if (item.IsModified)
            {
                // Truncates the destination at seekLength so the rewritten entry replaces
                // everything after that point.
                item.DestinationStream.Seek(seekLength, SeekOrigin.Begin);
                item.DestinationStream.SetLength(seekLength);
                base.UpdateEntry(entryIndex, srcStream, seekLength, item.DestinationStream);

                // IsModified is checked again after the base call, and cleanup runs only while it
                // is still set.
                if (item.IsModified)
                {
                    if (needToDestroyDestinationStream)
                    {
                        if (destinationStream != null)
                        {
                            // The stream is closed only when the item owns it, as flagged by
                            // NeedToDestroyDestinationStream.
                            destinationStream.Close();
                        }
                        // Temp file removal runs only for a non-empty path that exists, and any
                        // error from the delete is ignored.
                        if (!string.IsNullOrEmpty(dstTempFile) &&
                            ((FileSystem)DiskFileSystem.Default).FileExists(dstTempFile))
                        {
                            try
                            {
                                ArchiverBase.TryDeleteFile(dstTempFile);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        internal override bool PrepareItemForTransfer(int entryIndex, Stream stream,
            ref TransferConfirmNextActions confirmResult, FileSystemTransferStatistics transferStats)
        {
            // Gzip can have only one item in an archive file
            // Always uses the same stream
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)this.archiveInfo.ItemsArray[entryIndex];
            // Items without a stream write into the archive stream itself and are marked as not
            // owning it, so Close and UpdateEntry leave it open.
            if (item.DestinationStream == null)
            {
                item.DestinationStream = archiveStream;
                item.NeedToDestroyDestinationStream = false;
            }
            return base.PrepareItemForTransfer(entryIndex, item.DestinationStream, ref confirmResult, transferStats);
        }

        public override void Close()
        {          
            // Read-only branch: closes the archive stream unless leaveStreamOpen is set, and
            // closes item streams the items own.
            if (!openedForWrite)
            {
                if (!leaveStreamOpen && archiveStream != null)
                {
                    archiveStream.Close();
                }
                archiveStream = null;
                if (archiveInfo != null)
                {
                    for (int i = 0; i < archiveInfo.ItemsArray.Count; i++)
                    {
                        GzipInternalArchiveItem item = (GzipInternalArchiveItem)archiveInfo.ItemsArray[i];
                        if (item.NeedToDestroyDestinationStream)
                        {
                            item.DestinationStream.Close();
                        }
                    }
                }
                archiveInfo = null;
            }else
            {
                // Write branch: pending changes are written before any stream is released.
                WriteChanges();

                if (archiveStream != null)
                {
                    // A writable archive stream still at length 0 after WriteChanges has its item
                    // info reset.
                    if (archiveStream.CanWrite && archiveStream.Length == 0)
                    {
                        archiveInfo.Reset();
                    }
                }
                if (archiveInfo != null)
                {
                    for (int i = 0; i < archiveInfo.ItemsArray.Count; i++)
                    {
                        GzipInternalArchiveItem item = (GzipInternalArchiveItem)archiveInfo.ItemsArray[i];
                        if (item.DestinationStream != null && item.NeedToDestroyDestinationStream)
                        {
                            item.DestinationStream.Close();
                        }
                    }
                }
                // Clearing openedForWrite means a later Close takes the read-only branch.
                openedForWrite = false;
            }
            // Shared final release for both branches; archiveStream and archiveInfo end up null
            // whatever path was taken.
            if (!leaveStreamOpen && archiveStream != null)
            {
                archiveStream.Close();
            }
            archiveStream = null;
            archiveInfo = null;
        }

        internal override void InitializeItem(InternalArchiveItem archiveItem, bool flag)
        {
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)archiveItem;
            item.Initialize();
            item.IsModified = true;
            // 8 is the RFC 1952 compression method value for deflate.
            item.CompressionMethod = 8;
            // Starting CRC value; CompressData later stores the complement of the running value.
            item.Crc32 = (uint)0xFFffFFff;
            // RFC 1952 XFL value 4 marks the fastest compression algorithm.
            item.ExtraFlags = 4;
            // Id1 and Id2 are the gzip magic bytes 0x1f and 0x8b.
            item.Id1 = 0x1f;
            item.Id2 = 0x8b;
            item.NeedToStoreHeaderCRC = storeHeaderCrc;
        }

        internal override long GetBlockSize(InternalArchiveItem item)
        {
            // Block sizes: High 1.5 MiB, Low 512 KiB, anything else 1 MiB; CompressData allocates
            // its buffers from this value.
            switch (this.CompressionLevel)
            {
                case ComponentPro.Compression.CompressionLevel.High:
                    return 1572864;
                case ComponentPro.Compression.CompressionLevel.Low:
                    return 524288;
                default:
                    return 1048576;
            }
        }

        internal override void OnItemsLoaded()
        {
            base.OnItemsLoaded();
            // Each loaded item with a null or empty name is passed to HandleBlankItemName.
            for (int i=0; i < this.archiveInfo.ItemsArray.Count; i++)
            {
                if (string.IsNullOrEmpty(this.archiveInfo.ItemsArray[i].Name))
                {
                    HandleBlankItemName(i);
                }
            }
        }

        /// <summary>
        /// The event handler can remove the item, cancel, or supply a name; a name is required for
        /// the header written later.
        /// </summary>
        private void HandleBlankItemName(int index)
        {
            BlankArchiveItemNameDetectedEventArgs args =
                new BlankArchiveItemNameDetectedEventArgs(this.AsyncOperation);
            OnBlankArchiveItemNameDetected(args);
            if (args.Remove)
            {
                // Removal returns at once, so neither a name nor header flags are set.
                this.archiveInfo.ItemsArray.RemoveAt(index);
                return;
            }
            if (args.Cancel || string.IsNullOrEmpty(args.ArchiveItemName))
            {
                // Cancel or no supplied name falls back to the archive file name without its last
                // extension, e.g. "report.txt.gz" gives "report.txt".
                this.archiveInfo.ItemsArray[index].Name = Path.GetFileNameWithoutExtension(this.FileName);
            }
            else
            {
                this.archiveInfo.ItemsArray[index].Name = args.ArchiveItemName;
            }
            ((GzipInternalArchiveItem)this.archiveInfo.ItemsArray[index]).SetHeaderFlags(3);
        }

        internal override InternalArchiveItem CreateInternalItem()
        {
            return new GzipInternalArchiveItem();
        }

        internal override ArchiveItem CreateArchiveItem()
        {
            return new ArchiveItem(this);
        }
        /// <summary>
        /// Fires when the file name is empty.
        /// </summary>
        public event EventHandler<BlankArchiveItemNameDetectedEventArgs> BlankArchiveItemNameDetected;

        /// <summary>
        /// Sets the file comment.
        /// </summary>
        /// <param name="fileInfo">The file whose comment to set.</param>
        /// <param name="comment">The file comment to set.</param>
        public void SetFileComment(ArchiveItem fileInfo, string comment)
        {
            // Null is rejected here, before the path overload is called with the item's full name.
            if (fileInfo is null)
            {
                throw new ArgumentNullException("fileInfo");
            }
            SetFileComment(fileInfo.FullName, comment);
        }

        /// <summary>
        /// Sets the file comment.
        /// </summary>
        /// <param name="archiveItemPath">The archive file whose comment to set.</param>
        /// <param name="comment">The file comment to set.</param>
        public void SetFileComment(string archiveItemPath, string comment)
        {
            // The path is validated and the item looked up before checking that the archive is
            // open and writable.
            ValidatePath(archiveItemPath, "archiveItemPath");
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)this.FindItem(archiveItemPath);
            if (item is null)
            {
                throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
            }
            EnsureOpened();
            EnsureWritable();

            BeginUpdate();
            try
            {
                item.Comment = comment;
                // Operation is recorded only on the first change, so an item already modified
                // keeps its earlier operation kind.
                if (!item.IsModified)
                {
                    item.IsModified = true;
                    item.Operation = ItemOperation.SetComment;
                }
                // EndUpdate sits inside the try, so a failure while ending the update also cancels
                // it before rethrowing.
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        /// <summary>
        /// Gzip holds a single file with no folders, so directory creation is refused.
        /// </summary>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "CreateDirectory"));
        }

        /// <summary>
        /// Deleting the single entry is not supported, so this always throws.
        /// </summary>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "DeleteFile"));
        }

        /// <summary>
        /// No directories exist in a gzip archive, so deleting one always throws.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
        }

        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            // Any existing item blocks a new one; the status tells callers to use a separate
            // archiver per file.
            if (this.archiveInfo.ItemsArray.Count >= 1)
            {
                throw new ZipException("Gzip does not support adding more than one file to an archive.",
                    ZipExceptionStatus.ShouldCreateSeparateArchivers);
            }
            return base.TransferDataFromStreamToFileSync(currentProgressFileItem, source, asyncOp);
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
        {
            EnsureOpened();
            // Reading from an offset is refused because the decompressed data can only be read
            // from the start.
            if (currentProgressFileItem.SourceOffset > 0)
            {
                throw new FileSystemNotSupportedException(
                    string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            // Rewinds the archive stream so decompression starts at the gzip header.
            this.archiveStream.Position = 0;
            using (GzipStreamReader gzipStream = new GzipStreamReader(this.archiveStream,
                StreamFormat.Gzip, true))
            {
                // Decompresses in 1 MiB chunks, writing each chunk to output and raising a
                // progress event.
                byte[] dataArray = new byte[1048576];
                int bytesInTempArray;
                long position = 0L;
                // The loop ends when Read returns 0, and the total decompressed byte count is
                // returned.
                while ((bytesInTempArray = gzipStream.Read(dataArray, 0, 1048576)) > 0)
                {
                    output.Write(dataArray, 0, bytesInTempArray);
                    position += bytesInTempArray;
                    // The progress state is Comparing when the transfer is used for comparison,
                    // otherwise Uncompressing.
                    FileSystemProgressEventArgs transferEvent = new FileSystemProgressEventArgs(this.AsyncOperation,
                        forComparison ? TransferState.Comparing : TransferState.Uncompressing, position, bytesInTempArray,
                        currentProgressFileItem);
                    FileSystemProgressEventArgs.RaiseEvent(transferEvent);
                }
                return position;
            }
        }                        

        /// <summary>
        /// Gets or sets the level of compression.
        /// </summary>
        /// <remarks>
        /// Gzip does not support no compression level.
        /// </remarks>
        public CompressionLevel CompressionLevel
        {
            get
            {
                return compressionLevel;
            }
            set
            {
                // NoCompression throws, both for callers and for the constructor's own assignment.
                if (value == CompressionLevel.NoCompression)
                {
                    throw new ArgumentException(
                        string.Format("Gzip does not support no compression level."));
                }
                compressionLevel = value;
            }
        }

        /// <summary>
        /// Sets the last modification date and time of the specified file system item.
        /// </summary>
        /// <param name="path">The path to the file system item whose file time to set.</param>
        /// <param name="lastWriteTime">The 'lastWriteTime' to set.</param>
        public override void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            // Validates the path and checks the archive is open before the sync method does the
            // work.
            ValidatePath(path, "path");
            EnsureOpened();
            SetLastWriteTimeSync(path, lastWriteTime, this.AsyncOperation);
        }


        #region Common helper routines

        /// <summary>
        /// Extracts the data of the archive file to the destination file.
        /// </summary>
        /// <param name="destinationFileInfo">A FileInfoBase object representing the destination file.</param>
        /// <returns>Return the number of bytes written to the destination file.</returns>
        public long Extract(FileInfoBase destinationFileInfo)
        {
            // Null is rejected before delegating with no file system and no path.
            if (destinationFileInfo == null)
            {
                throw new ArgumentNullException("destinationFileInfo");
            }
            return InternalExtract(null, destinationFileInfo, null, this.AsyncOperation);
        }

        /// <summary>
        /// Extracts the data of the archive file to the destination file.
        /// </summary>
        /// <param name="destinationFilePath">The path to the destination file.</param>
        /// <returns>Return the number of bytes written to the destination file.</returns>
        public long Extract(string destinationFilePath)
        {
            FileSystemPath.ValidateLocalPath(destinationFilePath, "destinationFilePath");
            // A local path is written through a new DiskFileSystem.
            return InternalExtract(new DiskFileSystem(), null, destinationFilePath, this.AsyncOperation);
        }

        /// <summary>
        /// Extracts the data of the archive file to the destination file.
        /// </summary>
        /// <param name="destinationFileSystem">The file system containing the destination file or null.</param>
        /// <param name="destinationFileInfo">A FileInfoBase object representing the destination file.</param>
        /// <param name="destinationFilePath">The path to the destination file.</param>
        /// <param name="asyncOp">The asynchronous operation.</param>
        /// <returns>Return the number of bytes written to the destination file.</returns>
        private long InternalExtract(FileSystem destinationFileSystem, FileInfoBase destinationFileInfo,
            string destinationFilePath, AsyncOperation asyncOp)
        {
            // Index 0 is used because a gzip archive holds one item; an empty archive throws
            // FileNotFound.
            ArchiveItem item = this.GetArchiveItem(0);
            if (item == null)
            {
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);
            }
            // With ProgressFileItem
            ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem(asyncOp,
                this, item,
                null, null, 0,
                destinationFileSystem, destinationFileInfo, destinationFilePath,
                null, 0, -1);
            // CopyToSync performs the transfer and returns the number of bytes written to the
            // destination.
            return FileSystem.CopyToSync(fileItem, asyncOp);
        }

        /// <summary>
        /// Extracts the data of the archive file to the destination stream.
        /// </summary>
        /// <param name="destStream">A stream representing the destination file.</param>
        /// <returns>Return the number of bytes written to the destination file.</returns>
        public long Extract(Stream destStream)
        {
            // Null is rejected before delegating to the stream overload of InternalExtract.
            if (destStream == null)
            {
                throw new ArgumentNullException("destStream");
            }
            return InternalExtract(destStream, this.AsyncOperation);
        }

        /// <summary>
        /// Extracts the data of the archive file to the destination stream.
        /// </summary>
        /// <param name="destinationStream">A stream representing the destination file.</param>
        /// <param name="asyncOp">The asynchronous operation.</param>
        /// <returns>Return the number of bytes written to the destination file.</returns>
        private long InternalExtract(Stream destinationStream, AsyncOperation asyncOp)
        {
            // Same single-item lookup as the file overload, but the progress item targets
            // destinationStream instead of a file.
            ArchiveItem item = this.GetArchiveItem(0);
            if (item == null)
            {
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);
            }
            ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem(asyncOp,
                this, item, null, null, 0,
                null, null, null, destinationStream, 0, -1);
            return FileSystem.CopyToSync(fileItem, asyncOp);
        }

        #endregion

        #region Modification methods

        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            EnsureOpened();
            // Lookup happens after EnsureOpened, and a missing item throws before an update is
            // started.
            GzipInternalArchiveItem item = (GzipInternalArchiveItem)this.FindItem(path);
            if (item == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }

            this.BeginUpdate();

            try
            {
                item.LastFileModificationTime = lastWriteTime;
                // Like SetFileComment, the operation kind is set only when the item was not
                // already modified.
                if (!item.IsModified)
                {
                    item.IsModified = true;
                    item.Operation = ItemOperation.SetLastWriteTime;
                }

                this.EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Returns a string that represents the archive.
        /// </summary>
        /// <returns>A string that represents the archive.</returns>
        public override string ToString()
        {            
            // The archive name is built with "Gzip" as the type label.
            return ValidateThisArchiveName("Gzip");
        }

    }
    
}
