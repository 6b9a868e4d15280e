using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.IO;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Represents the Gzip file system.
    /// </summary>
    /// <remarks>
    /// <para>
    /// You use the <see cref="Gzip"/> to create, open, modify and read Gzip archives.
    /// </para>
    /// <para>
    /// Gzip only supports one file in an archive, however it does not store this file in a container like Tar. So, to create an archive with more
    /// than one file, you need to wrap your file in a container. The class checks the name of the extracted file to know that the file is a tar file.
    /// You can change this behavior with the <see cref="ComponentPro.IO.FileSystem.FileExtractionCompleted"/> event.
    /// </para>
    /// </remarks>
    public partial class Gzip : ArchiverBase
    {
        #region Field(s)

        /// <summary>
        /// Running CRC32 field of the archiver; the per-item CRC that is written out is computed in
        /// CompressData through its ref parameter.
        /// </summary>
        private uint _crc;
        private long _bufferLength;
        private byte[] _toCompressOut;
        private long _toCompressOutLength;
        private byte[] _buffer;
        private System.IO.Stream _stream;
        internal bool NeedToStoreHeaderCRC;

        #endregion

        #region Constructor(s)

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.#ctor"]/*' />
        public Gzip() : base()
        {
            // Zero lengths and empty arrays make the first CompressData call allocate buffers of
            // the requested size, because 0 never equals a real buffer size.
            _bufferLength = 0;
            _buffer = new byte[] { };
            _toCompressOutLength = 0;
            _toCompressOut = new byte[] { };
            // Goes through the property setter, so the default level must be one the setter
            // accepts. Store would throw.
            this.CompressionLevel = Compression.CompressionLevel.Low;
        }

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.#ctor(System.String)"]/*' />
        public Gzip(string archiveFile)
            : this()
        {
            // Opening happens after the parameterless constructor has set up the buffers and the
            // compression level.
            this.Open(archiveFile);
        }

        #endregion

        #region Event(s)



        #region BlankArchiveItemNameDetected
        public event EventHandler<BlankArchiveItemNameDetectedEventArgs> BlankArchiveItemNameDetected;
        #endregion


        #endregion

        #region Method(s)

        /// <summary>
        /// Writes a fresh local header for the item, then copies the existing compressed data and
        /// the gzip trailer unchanged from the old archive.
        /// </summary>
        internal override void SaveCentralDirectoryItem(System.IO.Stream archiveStream, System.IO.Stream existingStream, int itemsPos, int itemsBackupPos)
        {
            this.m_centralDirectory.ItemsArray[itemsPos].WriteLocalHeader(existingStream, 0);
            // The size comes from the backup copy of the item, which describes the data as it sits
            // in the old archive stream.
            long length = ((GzipEntry)this.m_centralDirectory.ItemsArrayBackup[itemsBackupPos]).CompressedSize;
            length += 8; // the CRC32 and size.

            #region Savings progress...

            SaveProgressEventArgs savingProgressInfo = new SaveProgressEventArgs(this.AsyncOperation, SaveProgressState.PreserveFile, length);
            ZipUtil.CopyStream(archiveStream, existingStream, length, m_saveProgress, this, savingProgressInfo);

            #endregion
        }

        /// <summary>
        /// Returns 0 for an index past the end or for an item with no destination stream. Otherwise
        /// the whole destination stream length counts as the compressed size.
        /// </summary>
        internal override long CalcOffsetForWriteData(int index)
        {
            if (index >= this.m_centralDirectory.ItemsArray.Count)
                return 0;
            GzipEntry itemToCheck = (GzipEntry)this.m_centralDirectory.ItemsArray[index];
            if (itemToCheck.DestinationStream == null)
                return 0;

            return itemToCheck.DestinationStream.Length;
        }

        /// <summary>
        /// Deflates the whole buffered stream chunk by chunk into destinationStream. On return the
        /// item holds the compressed size, the uncompressed size and the final CRC.
        /// </summary>
        internal override void CompressData(ProgressFileItem baseProgressItem, bool crcRequired, CentralDirectoryItem newItem, int bufferSize, System.IO.Stream bufferedStream, System.IO.Stream destinationStream, ref long amountProcessed, ref long totalAmount, ref uint newCrc)
        {
            long thisCompressOut = 0;
            long totalLength = bufferedStream.Length;

            // Buffers are reused across calls and reallocated only when the requested chunk size
            // changes.
            if (this._bufferLength != bufferSize || this._buffer == null)
            {
                this._buffer = new byte[bufferSize];
                this._bufferLength = bufferSize;
            }

            if (this._toCompressOutLength != bufferSize || this._toCompressOut == null)
            {
                // The output buffer is 10% larger than a chunk because deflate output can exceed
                // its input on incompressible data. For example, 524288 gives 576716 bytes. The
                // stored length stays the input size, so the check above compares against
                // bufferSize.
                this._toCompressOut = new byte[(long)(1.1 * bufferSize)];
                this._toCompressOutLength = bufferSize;
            }

            CompressionEngine dsc = new DeflateEngine(InitializationMode.a, (byte)this.CompressionLevel, false, baseProgressItem, false);
            // Reading always restarts at the beginning of the buffered stream.
            bufferedStream.Seek(0, System.IO.SeekOrigin.Begin);
            // An empty input still gets one pass, so the member holds the final empty deflate block.
            while (!baseProgressItem.CheckForCancellation() && (amountProcessed < totalLength || totalAmount == 0))
            {
                long currentBufferAmount = totalLength - amountProcessed;
                long amountToRead = currentBufferAmount > bufferSize ? bufferSize : currentBufferAmount;
                // A short read ends the loop quietly. The size and CRC fields below are still
                // assigned.
                if (this.m_canceled || bufferedStream.Read(this._buffer, 0, (int)amountToRead) != amountToRead)
                    break;

                try
                {
                    // The CRC covers the uncompressed bytes, as the gzip trailer requires.
                    ZipIntUtil.ComputeCrc32(this._buffer, (uint)amountToRead, ref newCrc);
                    // The final-chunk flag is true only when this chunk reaches the end of the
                    // input, so the deflate stream is finished exactly once.
                    if (!dsc.Compress((uint)bufferSize, amountToRead, (amountProcessed + amountToRead >= totalLength), this._buffer, ref thisCompressOut, ref this._toCompressOut))
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);

                    amountProcessed = amountProcessed + amountToRead;
                }
                catch
                {
                    // Any failure, including the format exception above, releases the compressor
                    // and returns early. The item's size and CRC fields are not updated on this
                    // path.
                    dsc.Dispose();
                    return;
                }

                if (!ArchiverCommon.WriteToStream(this._toCompressOut, 0, (int)thisCompressOut, destinationStream))
                {
                    // Rolls back the count so amountProcessed reflects only data actually written.
                    amountProcessed -= amountToRead;
                    break;
                }

                // Progress reports uncompressed bytes, while totalAmount accumulates compressed
                // bytes.
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(this.AsyncOperation, TransferState.Copying, amountProcessed, amountToRead, baseProgressItem));
                totalAmount = totalAmount + thisCompressOut;
            }

            ((GzipEntry)newItem).CompressedSize = totalAmount;
            // UncompressedSize is the full input length even if the loop stopped early. The CRC
            // stored next is complemented, which completes a CRC32 that began from all ones.
            newItem.UncompressedSize = totalLength;
            ((GzipEntry)newItem).Crc32 = ~newCrc;
        }

        internal override CentralDirectory ReadCentralDirectory(System.IO.Stream stream, bool isComment)
        {
            return new GzipCentralDirectory(stream);
        }

        /// <summary>
        /// Copies the item's compressed output into a temp file. BackupArchive
        /// reuses this copy when the destination stream can no longer be read.
        /// </summary>
        internal void AfterAddInternal(CentralDirectoryItem itemDetails)
        {
            int baseItemPos = GetBackupIndex(itemDetails);
            GzipEntry cdh = (GzipEntry)this.m_centralDirectory.ItemsArrayBackup[baseItemPos];
            // GetTempFileName creates an empty file, and FileMode.Create below truncates and
            // reuses it.
            cdh.TempLocalHeaderFile = System.IO.Path.GetTempFileName();
            FileStream copiedStream = new FileStream(cdh.TempLocalHeaderFile, FileMode.Create);
            cdh.DestinationStream.Seek(0, SeekOrigin.Begin);
            ZipUtil.CopyStream(cdh.DestinationStream, copiedStream, cdh.DestinationStream.Length, null, null, null);
            copiedStream.Close();
        }

        /// <summary>
        /// The caller receives an open stream and its temp path and becomes responsible for both.
        /// </summary>
        internal override void BackupArchive(int itemPos, ref string archiveItemPath, ref System.IO.Stream archiveItemStream)
        {
            GzipEntry origItem = (GzipEntry)this.m_centralDirectory.ItemsArrayBackup[itemPos];
            if ((!origItem.DestinationStream.CanRead) &&
                (!string.IsNullOrEmpty(origItem.TempLocalHeaderFile)) &&
                (((FileSystem)DiskFileSystem.Default).FileExists(origItem.TempLocalHeaderFile)))
            {
                // copy only the header prejpared in AfterAdd.
                archiveItemPath = origItem.TempLocalHeaderFile;
                archiveItemStream = new FileStream(archiveItemPath, FileMode.Open);
            }
            else
            {
                // re-copy all the data from the container.
                archiveItemPath = System.IO.Path.GetTempFileName();
                // Copies everything from the item's header offset to the end of the container,
                // which means header, compressed data and trailer.
                archiveItemStream = new FileStream(archiveItemPath, FileMode.Create);
                long originalPosition = origItem.RelativeLocalHeaderOffset;
                this.m_mainStream.Seek(originalPosition, SeekOrigin.Begin);
                SaveProgressEventArgs savingProgressInfo = new SaveProgressEventArgs(this.AsyncOperation, SaveProgressState.BackupArchive, this.m_mainStream.Length - originalPosition);
                ZipUtil.CopyStream(this.m_mainStream, archiveItemStream, this.m_mainStream.Length - originalPosition, this.m_saveProgress, this, savingProgressInfo);
            }
        }

        /// <summary>
        /// Runs only for modified items. The destination stream is cut back to position so that
        /// everything after it is written again on restart.
        /// </summary>
        internal override void CopyUnchangedItem(int itemPos, Stream archiveStream, long position, Stream stream)
        {
            GzipEntry itemToAdd = (GzipEntry)this.m_centralDirectory.ItemsArray[itemPos];

            bool destinationStreamNeedsDestroy = itemToAdd.NeedToDestroyDestinationStream;
            // Captured before the base call, so the stream owned on entry is the one closed
            // afterwards.
            Stream destinationStreamOld = itemToAdd.DestinationStream;

            if (itemToAdd.IsModified)
            {
                // move to previous position, truncate any data that should be rewritten and itemsArray.
                itemToAdd.DestinationStream.Seek(position, System.IO.SeekOrigin.Begin);
                itemToAdd.DestinationStream.SetLength(position);

                // read the rest (any data from previous items directories and central directory) and write to be the stream.
                // the Anything in the archive stream before this position that is related to previous added items, will 
                // be lost and not detected after the file will be reopened.
                base.CopyUnchangedItem(itemPos, archiveStream, position, itemToAdd.DestinationStream);
                if (itemToAdd.IsModified && destinationStreamNeedsDestroy)
                {
                    if (destinationStreamOld != null)
                    {
                        destinationStreamOld.Close();
                    }
                }
            }
        }

        internal override bool WriteModifiedItem(int itemPos, Stream archiveStream, ref TransferConfirmNextActions lastAction, FileSystemTransferStatistics transferStats)
        {
            GzipEntry itemToRestore = (GzipEntry)this.m_centralDirectory.ItemsArray[itemPos];
            // reopen the stream before calling items restart since this function depends on the container stream not the items stream.
            if (itemToRestore.DestinationStream == null)
            {
                // Falls back to the container stream. It is marked as not owned so that Close and
                // Remove never close the container through the item.
                itemToRestore.DestinationStream = this.m_mainStream;
                itemToRestore.NeedToDestroyDestinationStream = false;
            }
            return base.WriteModifiedItem(itemPos, itemToRestore.DestinationStream, ref lastAction, transferStats);
        }

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.Close"]/*' />
        public override void Close()
        {
            // Without a pending save, the container and every item-owned stream are closed and
            // nothing is written.
            if (!this.m_opened)
            {
                if (this.m_mainStream != null)
                    this.m_mainStream.Close();
                m_mainStream = null;

                if (this.m_centralDirectory != null)
                {
                    for (int i = 0; i < this.m_centralDirectory.ItemsArray.Count; i++)
                    {
                        GzipEntry item = (GzipEntry)this.m_centralDirectory.ItemsArray[i];
                        if (item.NeedToDestroyDestinationStream)
                            item.DestinationStream.Close();
                    }
                }
                this.m_centralDirectory = null;
            }
            else
            {
                // Saving must happen before the streams it reads from are closed below.
                this.CommitUpdate();

                // Zip creates an empty zip archive without the tail if we didn't modify the archive.
                // We need to make sure the archive contains at least the archive tail to be a valid zip archive.
                if (((this.m_mainStream != null) && (this.m_mainStream.CanWrite) && (this.m_mainStream.Length == 0)))
                    this.m_centralDirectory.WriteCentralDirectory();

                if (this.m_centralDirectory != null)
                    for (int i = 0; i < this.m_centralDirectory.ItemsArray.Count; i++)
                    {
                        GzipEntry item = (GzipEntry)this.m_centralDirectory.ItemsArray[i];
                        if (item.DestinationStream != null && item.NeedToDestroyDestinationStream)
                            item.DestinationStream.Close();
                    }

                // Cleared so that a later Close does not save again.
                this.m_opened = false;
            }

            // A container opened from a caller's stream is left open here, and the reference is
            // dropped either way.
            if (!this.m_isStreamCreated && this.m_mainStream != null)
                this.m_mainStream.Close();

            this.m_mainStream = null;
            this.m_centralDirectory = null;
        }

        internal override void InitializeItem(CentralDirectoryItem item, bool directory)
        {
            GzipEntry cdh = (GzipEntry)item;
            cdh.Clear();
            cdh.IsModified = true;
            cdh.CompressionMethod = ZipDefinitions.DEFLATE;
            // Standard CRC32 starting value, all ones. CompressData complements the running value
            // at the end.
            cdh.Crc32 = 0xFFFFFFFF;
            cdh.m_byCompressionMode = 4;
            // The gzip magic bytes 0x1f and 0x8b.
            cdh.m_byZipVersion = 31;
            cdh.m_byHostOS = 139;

            // Copied at reset time, so a later change to the archiver flag affects only items
            // reset afterwards.
            cdh.NeedToStoreHeaderCRC = this.NeedToStoreHeaderCRC;
        }

        internal override long CalcOffsetForNewCentralDirectoryItem(CentralDirectoryItem item)
        {
            #region Calculating the best stream size to read.

            // Chunk size per level: Low 524288, Normal 1048576, High 1572864 bytes. Unknown levels
            // get the Normal size.
            CompressionLevel compLevel = this.CompressionLevel;
            switch (compLevel)
            {
                case CompressionLevel.Low:
                    return 1 * 512 * 1024;
                case CompressionLevel.Medium:
                    return 2 * 512 * 1024;
                case CompressionLevel.High:
                    return 3 * 512 * 1024;
                default:
                    return 2 * 512 * 1024;
            }
            #endregion
        }

        /// <summary>
        /// Blank names are resolved only after the base class has finished adding.
        /// </summary>
        internal void FinalizeAdd()
        {
            for (int i = 0; i < this.m_centralDirectory.ItemsArray.Count; i++)
            {
                if (String.IsNullOrEmpty(this.m_centralDirectory.ItemsArray[i].Name))
                    ChangeItemNameIfBlank(i);
            }
        }

        /// <summary>
        /// Raises BlankArchiveItemNameDetected. Remove takes precedence over everything else and
        /// drops the item.
        /// </summary>
        private void ChangeItemNameIfBlank(int i)
        {
            BlankArchiveItemNameDetectedEventArgs eventArgs = new BlankArchiveItemNameDetectedEventArgs(this.AsyncOperation);
            this.OnBlankArchiveItemNameDetected(eventArgs);

            if (eventArgs.Remove)
            {
                this.m_centralDirectory.ItemsArray.RemoveAt(i);
                return;
            }

            // Cancel or an empty answer falls back to the archive file name without its last
            // extension. For example, "data.tar.gz" gives "data.tar".
            if (eventArgs.Cancel || String.IsNullOrEmpty(eventArgs.ArchiveItemName))
                this.m_centralDirectory.ItemsArray[i].Name = System.IO.Path.GetFileNameWithoutExtension(this.FileName);
            else
                this.m_centralDirectory.ItemsArray[i].Name = eventArgs.ArchiveItemName;

            ((GzipEntry)this.m_centralDirectory.ItemsArray[i]).AddToCropMode(Compression.ItemCropMode.Path);
        }

        internal override CentralDirectoryItem CreateCentralDirectoryItem()
        {
            return new GzipEntry();
        }

        internal override ArchiveItem CreateArchiveItem()
        {
            return new ArchiveItem(this);
        }

        #region Helper function(s)

        /// <summary>
        /// Sets the Comment of the archive item specified by fileInfo.
        /// </summary>
        /// <param name="fileInfo">The <see cref="ArchiveItem"/> to set the comment to.</param>
        /// <param name="comment">The comment to set on the specified item.</param>
        public void SetFileComment(ArchiveItem fileInfo, string comment)
        {
            if (fileInfo == null)
                throw new ArgumentNullException("fileInfo");

            SetFileComment(fileInfo.FullName, comment);
        }

        /// <summary>
        /// Sets the Comment of an archive item specified by archiveItemPath.
        /// </summary>
        /// <param name="archiveItemPath">The path of the archive item to set its comment.</param>
        /// <param name="comment">The comment to set on the specified item.</param>
        public void SetFileComment(string archiveItemPath, string comment)
        {
            ValidatePath(archiveItemPath, "archiveItemPath");

            GzipEntry zdh = (GzipEntry)this.GetCentralDirItem(archiveItemPath);
            if(zdh==null)
                throw new FileSystemItemNotFoundException(this, archiveItemPath, true);

            // The item is looked up before the archive check. An unknown path therefore throws the
            // not-found exception first.
            this.CheckOpened();
            this.CancelAsyncThreadIfRunning();

            this.BeginUpdate();
            try
            {
                zdh.Comment = comment;
                // The operation kind is set only on the first change, so an earlier pending
                // operation on the item is kept.
                if (!zdh.IsModified)
                {
                    zdh.IsModified = true;
                    zdh.Operation = ItemOperation.Comment;
                }

                // EndUpdate is inside the try, so a failure while committing also rolls back
                // through CancelUpdate.
                EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }

        }

        #endregion

        #region Unsupported operations

        /// <summary>
        /// Not supported by the <see cref="Gzip"/> file system.
        /// </summary>
        /// <param name="path">The name of the file to create.</param>
        /// <param name="item">Can be null.</param>
        /// <param name="asyncOp">The asynchronous operation.</param>
        /// <returns>The path of the returned directory.</returns>
        /// <exception cref="NotSupportedException">Mkdir is not supported by the file system.</exception>
        protected internal override string CreateDirectorySync(string path, ComponentPro.IO.ProgressFileItem item, System.ComponentModel.AsyncOperation asyncOp)
        {
            throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "CreateDirectory"));
        }


        /// <summary>
        /// Not supported by the <see cref="Gzip"/> file system.
        /// </summary>
        /// <param name="path">The path of the item to remove. Files and directories inside a non-empty directory are also removed.</param>
        /// <param name="item">The progress items related to the file or directory to delete. It also contains the progress items related to items inside a non-empty directory.</param>
        /// <param name="asyncOp">Represents an asynchronous operation.</param>
        /// <exception cref="NotSupportedException">Remove is not supported by the file system.</exception>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, System.ComponentModel.AsyncOperation asyncOp)
        {
            throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "DeleteFile"));
        }

        /// <summary>
        /// Not supported by the <see cref="Gzip"/> file system.
        /// </summary>
        /// <param name="path">The file or directory to delete.</param>
        /// <param name="item">The progress items related to the file or directory to delete. It also contains the progress items related to items inside a non-empty directory.</param>
        /// <param name="asyncOp">Represents an asynchronous operation.</param>
        /// <exception cref="NotSupportedException">RemoveDir is not supported by the file system.</exception>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, System.ComponentModel.AsyncOperation asyncOp)
        {
            throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
        }

        #endregion

        #region Protected Methods

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.TransferDataFromStreamToFileSync(ComponentPro.IO.ProgressFileItem,System.IO.Stream,System.ComponentModel.AsyncOperation)"]/*' />
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, System.IO.Stream source, System.ComponentModel.AsyncOperation asyncOp)
        {
            // A gzip archive holds exactly one item. The status value lets callers detect this and
            // create a separate archiver for each further file.
            // Items deleted in the pending update (a Tgz rewriting its tar) no longer count.
            int items = 0;
            for (int i = 0; i < this.m_centralDirectory.ItemsArray.Count; i++)
                if (this.m_centralDirectory.ItemsArray[i].Operation != ItemOperation.Delete)
                    items++;
            if(items>=1)
            {
                // Gzip archives take one file.
                throw new ZipException("Gzip does not support adding more than one file to an archive.", ZipExceptionStatus.ShouldCreateSeparateArchivers);
            }

            return base.TransferDataFromStreamToFileSync(currentProgressFileItem, source, asyncOp);
        }

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.TransferDataFromFileToStreamSync(System.Boolean,ComponentPro.IO.ProgressFileItem,System.IO.Stream,System.ComponentModel.AsyncOperation)"]/*' />
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, System.IO.Stream output, System.ComponentModel.AsyncOperation asyncOp)
        {
            this.CheckOpened();

            // Inflating cannot start mid-stream, so a nonzero source offset is rejected.
            if (currentProgressFileItem.SourceOffset > 0)
                throw new FileSystemNotSupportedException(String.Format("The '{0}' operation is not supported.", "Seek"));

            // Gzip only supports reading all the archive file.
            this.m_mainStream.Position = 0;

            // Decodes the whole container from position 0, whichever item was requested.
            using (Decoder dec = new Decoder(m_mainStream, CompressionAlgorithmType.Inflater, true))
            {
                const int recbufflen = (1 << 20); // use 1Mb.
                byte[] inflatedbuffer = new byte[recbufflen];
                int amountProcessed = 0;
                long totalProcessed = 0;
                while ((amountProcessed = dec.Read(inflatedbuffer, 0, recbufflen)) > 0)
                {
                    output.Write(inflatedbuffer, 0, amountProcessed);
                    totalProcessed += amountProcessed;
                    FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(this.AsyncOperation, forComparison ? TransferState.Comparing : TransferState.Copying, totalProcessed, (long)amountProcessed, currentProgressFileItem));
                }

                // Returns the number of decompressed bytes written to output.
                return totalProcessed;
            }
        }

        #endregion

        #region Properties

        CompressionLevel ct;

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="P:Gzip.CompressionLevel"]/*' />
        public CompressionLevel CompressionLevel
        {
            get
            {
                return ct;
            }
            set
            {
                // Rejected because items are always written with the DEFLATE method.
                if (value == CompressionLevel.None)
                    throw new ArgumentException("Gzip does not support no compression level.");

                ct = value;
            }
        }

        #endregion

        #region Functions that operate internally, are needed to be provided, but it is better not to be used directly by the user.

        #region Functions (SetLastWriteTime) - WriteTimeEnable

        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.SetLastWriteTime(System.String,System.DateTime)"]/*' />
        public override void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            ValidatePath(path, "path");
            CheckOpened();
            this.SetLastWriteTimeSync(path, lastWriteTime, this.AsyncOperation);
        }

        #endregion




        /// <summary>
        /// Extracts the archived file to the specified the file path.
        /// </summary>
        /// <param name="destinationFileInfo">The destination file. You can specify the destination file using any of the following objects:
        /// <list type="bullet">
        /// <item>
        /// <description>String (with path): Initializes a new instance of the System.IO.FileInfo class, which acts as a wrapper for a file path.</description>
        /// </item>
        /// <item>
        /// <description>System.IO.FileInfo: Represents the file to copy at the specified path for the specified asynchronous operation.</description>
        /// </item>
        /// <item>
        /// <description>ComponentPro.IO.LocalFileInfo: Represents the file to copy at the specified path for the specified asynchronous operation.</description>
        /// </item>
        /// </list>
        /// If the destinationFileInfo parameter is a string, no exception will be thrown if a file already exists with the same path as the specified file,
        /// the existing file will be overwritten. However, if the destinationFileInfo parameter is System.IO.FileInfo or ComponentPro.IO.LocalFileInfo,
        /// an exception will be thrown if a file already exists with the same path as the specified file.
        /// </param>
        /// <returns>The number of bytes copied.</returns>
        /// <exception cref="ZipException">If no files found in the Gzip archive.</exception>
        /// <remarks>
        /// You can also use the <see cref="ComponentPro.IO.FileSystem.FileExtractionCompleted"/> event with the <see cref="Gzip"/> file system
        /// to modify the extracted file. For example: if you are extracting a single tar file (not included in a wrapper archive like Tar),
        /// you can use the event to change the extracted file name to end in any of the following extensions: tar, ustar, gnutar to let the class
        /// detect the file as a tar file and use the <see cref="Tar"/> file system to list the extracted file without calling the Extract method again.
        /// </remarks>
        public long Extract(FileInfoBase destinationFileInfo)
        {
            if (destinationFileInfo == null)
                throw new ArgumentNullException("destinationFileInfo");

            // A null file system makes the copy use the given FileInfoBase as the destination.
            // Only item 0 is ever extracted.
            return this.ExtractInternal(null, destinationFileInfo, null, this.AsyncOperation);
        }

        /// <summary>
        /// Extracts the archived file to the specified the file path.
        /// </summary>
        /// <param name="destinationFilePath">The path of the destination file. The specified path can be local [drive:]path or UNC \\computer\\share\\path.</param>
        /// <returns>The number of bytes copied.</returns>
        /// <exception cref="ZipException">If no files found in the Gzip archive.</exception>
        /// <remarks>
        /// You can also use the <see cref="ComponentPro.IO.FileSystem.FileExtractionCompleted"/> event with the <see cref="Gzip"/> file system
        /// to modify the extracted file. For example: if you are extracting a single tar file (not included in a wrapper archive like Tar),
        /// you can use the event to change the extracted file name to end in any of the following extensions: tar, ustar, gnutar to let the class
        /// detect the file as a tar file and use the <see cref="Tar"/> file system to list the extracted file without calling the Extract method again.
        /// </remarks>
        public long Extract(string destinationFilePath)
        {
            FileSystemPath.ValidateLocalPath(destinationFilePath, "destinationFilePath");
            // A string path always goes to the local disk, and an existing file there is
            // overwritten.
            return this.ExtractInternal(new DiskFileSystem(), null, destinationFilePath, this.AsyncOperation);
        }

        private long ExtractInternal(FileSystem destinationFileSystem, FileInfoBase destinationFileInfo, string destinationPath, System.ComponentModel.AsyncOperation asyncOp)
        {
            ArchiveItem fileInfo = this.GetItem(0);

            if (fileInfo == null)
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

            // All of the following parameters (except the destination file info) are like the current file system which is ok.
            return FileSystem.CopyToSync(FileSystemTransferStatistics.CreateStreamItem(asyncOp, this, fileInfo, null, null, 0, destinationFileSystem, destinationFileInfo, destinationPath, null, 0, -1), asyncOp);
        }

        /// <summary>
        /// Extracts the archived file to the specified stream.
        /// </summary>
        /// <param name="destStream">The location to extract the file to.</param>
        /// <returns>The number of bytes copied.</returns>
        /// <exception cref="ZipException">If no files found in the Gzip archive.</exception>
        public long Extract(System.IO.Stream destStream)
        {
            if (destStream == null)
                throw new ArgumentNullException("destStream");
            return this.ExtractInternal(destStream, this.AsyncOperation);
        }

        private long ExtractInternal(System.IO.Stream destStream, System.ComponentModel.AsyncOperation asyncOp)
        {
            ArchiveItem fileInfo = this.GetItem(0);

            if (fileInfo == null)
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

            // All of the following parameters (except the destination file info) are like the current file system which is ok.
            return FileSystem.CopyToSync(FileSystemTransferStatistics.CreateStreamItem(asyncOp, this, fileInfo, null, null, 0, null, null, null, destStream, 0, -1), asyncOp);
        }

        /// <summary>
        /// Same update pattern as SetFileComment: mark the item modified once, and commit or roll
        /// back.
        /// </summary>
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, System.ComponentModel.AsyncOperation asyncOp)
        {
            this.CheckOpened();
            GzipEntry cdh = (GzipEntry)this.GetCentralDirItem(path);
            if (cdh == null)
                throw new FileSystemItemNotFoundException(path);

            this.BeginUpdate();

            try
            {
                cdh.LastFileModificationTime = lastWriteTime;
                if (!cdh.IsModified)
                {
                    cdh.IsModified = true;
                    cdh.Operation = ItemOperation.LastWriteTime;
                }

                EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }
        }

        #endregion

        #region ToString
        /// <include file='Gzip-include.xml' path='Doc/Gzip/member[@name="M:Gzip.ToString"]/*' />
        public override string ToString()
        {
            return this.ToString("Gzip");
        }

        #endregion

        #endregion
    }
}
