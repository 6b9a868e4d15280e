/*
 * Reads and writes single-member GZIP archives. The deflate data is followed by an 8-byte footer
 * that holds a CRC and the original size. CompressFile deflates the input in chunks, keeping a
 * running CRC, and stores the compressed size, original size and inverted CRC on the item. For
 * extraction, CopyFromArchiveCall positions the archive stream and calls ExtractCurrentFile, which
 * calls InflateCurrentFile. Decompressed chunks reach OnDecompressedBufferReady through the shared
 * dataStream and checksum fields. The footer is then read and checked. Metadata edits are wrapped
 * in BeginUpdate/EndUpdate, with CancelUpdate on failure, and Close commits pending changes when
 * the archive is in update mode.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    public class Gzip : ArchiverBase
    {
        /// <summary>
        /// Despite its name, this records the length of mBuffer, so CompressFile can reuse the
        /// input buffer while the requested buffer size stays the same.
        /// </summary>
        private long mStreamPos;
        private byte[] mBuffer;
        /// <summary>
        /// Holds the buffer size that mOutBuffer was last sized for; the output buffer itself is
        /// 1.1 times that size.
        /// </summary>
        private long mOutSize;
        private byte[] mOutBuffer;

        private CompressionLevel compressionLevel = CompressionLevel.Low;

        /// <summary>
        /// Copied into each new item's UseExtraOption by InitializeNewItem.
        /// </summary>
        internal bool useExtraOption = false;

        /// <summary>
        /// Running CRC of the decompressed output, shared by InflateCurrentFile (which seeds and
        /// reads it) and OnDecompressedBufferReady (which updates it).
        /// </summary>
        private uint checksum;

        /// <summary>
        /// Destination for decompressed bytes. It must be set by InflateCurrentFile before
        /// inflating, because the buffer-ready handler writes here.
        /// </summary>
        private Stream dataStream;
        #region -----Event Section-----

        private BlankArchiveItemNameDetectedEventHandler BlankArchiveItemNameDetectedEvent;

        /// <summary>
        /// Occurs when a blank archive item name detected.
        /// </summary>
        [Description("Occurs when a blank archive item name detected.")]
        public event BlankArchiveItemNameDetectedEventHandler BlankArchiveItemNameDetected
        {
            add
            {
                // Lock-free subscribe: combine against a snapshot and retry if another thread
                // replaced the delegate between the read and the compare-exchange.
                BlankArchiveItemNameDetectedEventHandler oldValue;
                BlankArchiveItemNameDetectedEventHandler latestValue = this.BlankArchiveItemNameDetectedEvent;
                do
                {
                    oldValue = latestValue;
                    BlankArchiveItemNameDetectedEventHandler newValue = (BlankArchiveItemNameDetectedEventHandler)Delegate.Combine(oldValue, value);
                    latestValue = Interlocked.CompareExchange(ref this.BlankArchiveItemNameDetectedEvent, newValue, oldValue);
                } while (latestValue != oldValue);
            }
            remove
            {
                // Same retry loop as add, with Delegate.Remove, so concurrent unsubscribes are not
                // lost.
                BlankArchiveItemNameDetectedEventHandler oldValue;
                BlankArchiveItemNameDetectedEventHandler latestValue = this.BlankArchiveItemNameDetectedEvent;
                do
                {
                    oldValue = latestValue;
                    BlankArchiveItemNameDetectedEventHandler newValue = (BlankArchiveItemNameDetectedEventHandler)Delegate.Remove(oldValue, value);
                    latestValue = Interlocked.CompareExchange(ref this.BlankArchiveItemNameDetectedEvent, newValue, oldValue);
                } while (latestValue != oldValue);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Gzip.BlankArchiveItemNameDetected" /> event.
        /// </summary>
        /// <param name="e">A <see cref="BlankArchiveItemNameDetectedEventArgs" /> that contains the event data.</param>
        protected virtual void OnBlankArchiveItemNameDetected(BlankArchiveItemNameDetectedEventArgs e)
        {
            // Raises the event only when at least one handler is attached; with none, the event
            // arguments keep their defaults, which RemoveBlankArchiveItemName then treats as "name
            // the item file".
            if (this.BlankArchiveItemNameDetectedEvent != null)
            {
                this.BlankArchiveItemNameDetectedEvent(this, e);
            }
        }

        #endregion -----Event Section-----

        #region -----Constructors and Destructor-----
        /// <summary>
        /// Initializes a new instance of the <see cref="Gzip" /> class.
        /// </summary>
        public Gzip()
            : base()
        {
            mStreamPos = 0;
            mBuffer = new byte[0];
            mOutSize = 0;
            mOutBuffer = new byte[0];
            // Goes through the property setter, so the None check also applies to the initial
            // value.
            this.CompressionLevel = CompressionLevel.Low;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Gzip" /> class.
        /// The specified archive file is opened.
        /// </summary>
        /// <param name="archiveFile">The GZIP file.</param>
        public Gzip(string archiveFile)
            : this()
        {
            this.Open(archiveFile);
        }
        #endregion -----Constructors and Destructor-----

        #region -----Properties-----

        /// <summary>
        /// Gets or sets the compression level used for archive updating.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies the compression level used for archive updating (Low, Medium, and High).")]
        [DefaultValue(CompressionLevel.Low)]
        public CompressionLevel CompressionLevel
        {
            get
            {
                return compressionLevel;
            }
            set
            {
                // None is rejected because items are always written with method 8 and deflated;
                // every other level is passed to the Deflater as a byte.
                if (value == CompressionLevel.None)
                {
                    throw new ArgumentException("Gzip does not support no compression level.");
                }
                compressionLevel = value;
            }
        }

        #endregion -----Properties-----

        #region -----Internal Methods-----
        /// <summary>
        /// Saves a file to the archive.
        /// </summary>
        /// <param name="inStream">The input stream.</param>
        /// <param name="outStream">The output stream.</param>
        /// <param name="archiveItemIndex">The archive item index.</param>
        /// <param name="centralHeaderIndex">The central header index.</param>
        internal override void SaveCurrentFile(Stream inStream, Stream outStream, int archiveItemIndex, int centralHeaderIndex)
        {

            // Copies the stored compressed data unchanged instead of recompressing it. The 8 extra
            // bytes are the footer (CRC and original size) that follows the deflate data. For
            // example, a CompressedSize of 1000 copies 1008 bytes.
            this.archiverHeader.Items[archiveItemIndex].PrepareToCopy(outStream, 0);


            // Get file compressed size.
            long size = ((GZipHeader)this.archiverHeader.CentralHeaders[centralHeaderIndex]).CompressedSize;

            // Add footer size.
            size += 8;

            SaveProgressEventArgs saveProgressEventArgs = new SaveProgressEventArgs(this.asyncOperation, SaveProgressState.PreserveFile, size);
            StreamHelper.Copy(inStream, outStream, size, this.progressCountIntervalValue, this, saveProgressEventArgs);

        }

        /// <summary>
        /// Returns 0 when the index is past the end or the item has no data stream; otherwise the
        /// data stream's length.
        /// </summary>
        internal override long GetOriginalFileSize(int archiveIndex)
        {
            if (archiveIndex >= this.archiverHeader.Items.Count)
                return 0;

            GZipHeader archiveItem = (GZipHeader)this.archiverHeader.Items[archiveIndex];
            if (archiveItem.DataStream == null)
                return 0;

            return archiveItem.DataStream.Length;
        }

        /// <summary>
        /// Deflates inStream from its start in chunks of at most bufferSize bytes. inputOffset,
        /// compressedSize and crc are ref parameters: the caller supplies the starting values and
        /// sees partial progress if the loop stops early. For example, with length 1,200,000 and
        /// bufferSize 524288, the chunks are 524288, 524288 and 151424, and only the last one is
        /// marked as final.
        /// </summary>
        internal override void CompressFile(ProgressFileItem sourceFile, bool useCallback, ArchiveItem archiveItem, int bufferSize, Stream inStream, Stream outStream, ref long inputOffset, ref long compressedSize, ref uint crc)
        {

            // Loop until end of file.
            long outputSize = 0;
            long length = inStream.Length;
            // Reallocates the input buffer only when the buffer size changes, so repeated calls
            // with the same size reuse it.
            if ((mStreamPos != bufferSize) || (mBuffer == null))
            {
                mBuffer = new byte[bufferSize];
                mStreamPos = bufferSize;
            }
            if (((this.mOutSize != bufferSize) || (this.mOutBuffer == null)))
            {
                // The output buffer is sized 10% larger than the input chunk to give headroom for
                // deflate output. For example, 524288 becomes (int)576716.8 = 576716 bytes.
                this.mOutBuffer = new byte[((int)(1.1 * bufferSize))];
                this.mOutSize = bufferSize;
            }
            Deflater deflater = new Deflater(DeflaterMode.Compress, (byte)this.CompressionLevel, false, sourceFile, false);
            inStream.Seek(0L, SeekOrigin.Begin);
            while (!sourceFile.IsAborted() && inputOffset < length)
            {

                long remaining = length - inputOffset;
                long count = remaining > bufferSize ? bufferSize : remaining;

                // A stop request or a short read ends the loop. The sizes and CRC below are still
                // stored, with OriginalSize set to the full stream length.
                if (stopTransferOption || inStream.Read(mBuffer, 0, (int)count) != count)
                {
                    break;
                }

                try
                {
                    // The CRC covers the uncompressed bytes and is updated before deflating. It is
                    // inverted only once, when stored at the end.
                    ChecksumCalculator.ComputeConventionalCrc32(mBuffer, (uint)count, ref crc);

                    // The third argument flags the final chunk, so the deflater can finish the
                    // stream on the last pass.
                    if (!deflater.Deflate((uint)bufferSize, count, inputOffset + count >= length
                        , mBuffer, ref outputSize, ref mOutBuffer))
                    {
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    }

                    inputOffset += count;
                }
                catch
                {
                    // Releases the deflater's state before the exception propagates, since the
                    // normal cleanup after the loop would be skipped.
                    deflater.CleanupStream();
                    throw;
                }
                if (!StreamOperations.Write(mOutBuffer, 0, (int)outputSize, outStream))
                {
                    // When the write fails, the chunk is rolled back from inputOffset, so the
                    // caller's offset reflects only data that reached outStream.
                    inputOffset -= count;
                    break;
                }


                FileSystemProgressEventArgs progressEventArgs = new FileSystemProgressEventArgs(this.asyncOperation, TransferState.CompressingFile, inputOffset, count,
                    sourceFile);
                FileSystemProgressEventArgs.Raise(progressEventArgs);


                compressedSize += outputSize;
            }
            // The stored CRC is the bitwise complement of the running value, matching the
            // comparison InflateCurrentFile makes against the footer.
            deflater.CleanupStream();
            ((GZipHeader)archiveItem).CompressedSize = compressedSize;
            archiveItem.OriginalSize = length;
            ((GZipHeader)archiveItem).CRC = ~crc;
        }

        internal override ArchiverHeader GetArchiverHeader(Stream archiveStream, bool useCallBack)
        {
            // Builds the container by parsing the given archive stream.
            return new GZipContainer(archiveStream);
        }

        /// <summary>
        /// Precondition: inStream is already at the item's PosToCompressedData, because the seek
        /// below is relative to the current position. Returns a negative code from inflation, -2 on
        /// a size mismatch, and otherwise the footer's original size.
        /// </summary>
        internal long ExtractCurrentFile(Stream inStream, Stream outStream, GZipHeader archiveItem, ProgressFileItem destinationFile, bool useCallBack)
        {
            // Get file original size.
            long size;
            int byteOffset = archiveItem.GetPosToData();
            inStream.Seek(byteOffset, SeekOrigin.Current);
            long method = archiveItem.MethodId;
            // Check compression method.
            uint crc;
            // Method 8 is the only method this code inflates; any other value throws instead of
            // returning an error code.
            if (method == 0x8)
            {
                long ret = InflateCurrentFile(destinationFile, useCallBack, out size, ref inStream, outStream, out crc, archiveItem);
                if (ret < 0)
                {
                    return ret;
                }
            }
            else
            {
                throw new ZipException("Unknown compression method.");
            }

            // The footer holds only 32 bits of the size, so the decompressed byte count is reduced
            // modulo 2^32 before comparing. For example, 5,368,709,120 bytes becomes
            // 1,073,741,824.
            if ((size % 4294967296L) != archiveItem.OriginalSize)
            {
                return -2;
            }
            return archiveItem.OriginalSize;
        }


        /// <summary>
        /// crc32CheckSumF returns the total decompressed byte count, and crc32CheckSumC returns the
        /// raw CRC before inversion. Returns 0 on success and -2 on a read, inflate or CRC failure.
        /// </summary>
        internal long InflateCurrentFile(ProgressFileItem destinationFile, bool useCallBack, out long crc32CheckSumF, ref Stream inStream, Stream outStream, out uint crc32CheckSumC, GZipHeader archiveItem)
        {
            dataStream = outStream;
            // Compressed length: the stream length minus GetPosToFooter and the 8 footer bytes.
            long length = inStream.Length - archiveItem.GetPosToFooter() - 8;

            // Two bytes larger than the 1 MiB read size used below. Each pass reads at most
            // 1,048,576 bytes.
            byte[] inputBuffer = new byte[1048578];
            Deflater inflater = new Deflater(DeflaterMode.Decompress, archiveItem.CompressionLevel, false, destinationFile, useCallBack);
            // The handler is attached to a fresh Deflater on each call, so handlers never
            // accumulate.
            inflater.OnDecompressedBufferReady += new DeflaterBase.DecompressedBufferReadyEventHandler(OnDecompressedBufferReady);

            try
            {
                crc32CheckSumC = 0;
                // Seeds the CRC at all ones. OnDecompressedBufferReady updates it as output
                // arrives, and it is inverted when compared against the footer.
                this.checksum = uint.MaxValue;
                crc32CheckSumF = 0;
                long offs = 0;
                while (offs < length)
                {
                    long bytesToRead;
                    if ((length - offs) > 1048576L)
                    {
                        bytesToRead = 1048576L;
                    }
                    else
                    {
                        bytesToRead = length - offs;
                    }

                    int bytesRead;
                    bool state = StreamOperations.Read(inputBuffer, 0, (int)bytesToRead, out bytesRead, inStream);
                    if (!state)
                    {
                        return -2;
                    }

                    long bytesProceeded;
                    // The running output count is passed as the first argument, and the final
                    // chunk is flagged when offs plus this read reaches the compressed length.
                    if (!inflater.Inflate(crc32CheckSumF, (int)bytesToRead, offs + bytesToRead >= length, inputBuffer, out bytesProceeded))
                    {
                        return -2;
                    }

                    crc32CheckSumF += bytesProceeded;
                    offs += bytesToRead;
                }
            }
            finally
            {
                // Runs on every exit path, including the early -2 returns and exceptions.
                inflater.CleanupStream();
            }

            crc32CheckSumC = this.checksum;
            // The footer is read from archiveStream. In CopyFromArchiveCall that is the same
            // stream as inStream, so it continues right after the compressed bytes: the CRC first,
            // then the size.
            ReadFooterCrc(ref archiveItem);
            ReadFooterOriginalSize(ref archiveItem);

            if (archiveItem.CRC != ~crc32CheckSumC)
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Writes the decompressed data to the output stream and updates the checksum.
        /// </summary>
        private void OnDecompressedBufferReady(
            ProgressFileItem destinationFile, bool useCallBack, DeflaterBase sender, byte[] buffer, long offset, int count, out bool cancel)
        {
            // Requests cancellation from the inflater when the write fails. The CRC below still
            // covers the buffer.
            cancel = !StreamOperations.Write(buffer, 0, count, dataStream);
            ChecksumCalculator.ComputeConventionalCrc32(buffer, (uint)count, ref this.checksum);

            // The reported state is DecompressingFile only when useCallBack is true; otherwise
            // CompressingFile is reported.
            FileSystemProgressEventArgs progressEventArgs =
                new FileSystemProgressEventArgs(this.asyncOperation,
                useCallBack == true ? TransferState.DecompressingFile
                : TransferState.CompressingFile,
                offset, count, destinationFile);
            FileSystemProgressEventArgs.Raise(progressEventArgs);
        }

        /// <summary>
        /// Reads 4 bytes as a little-endian UInt32 (BinaryReader's byte order) and throws if the
        /// read fails instead of returning -2.
        /// </summary>
        private void ReadFooterCrc(ref GZipHeader archiveItem)
        {
            // Read CRC.
            byte[] _buffer = new byte[4];
            int bytesRead;
            bool state = StreamOperations.Read(_buffer, 0, _buffer.Length, out bytesRead, archiveStream);
            if (!state)
            {
                throw new ZipException("Read from stream failed.");
            }

            MemoryStream stream = new MemoryStream(_buffer);
            BinaryReader reader = new BinaryReader(stream);
            archiveItem.CRC = reader.ReadUInt32();
        }

        /// <summary>
        /// Must run after ReadFooterCrc, because the size field follows the CRC in the footer. The
        /// 32-bit value is widened into OriginalSize.
        /// </summary>
        private void ReadFooterOriginalSize(ref GZipHeader archiveItem)
        {
            // Read original size.
            byte[] _buffer = new byte[4];
            int bytesRead;
            bool state = StreamOperations.Read(_buffer, 0, _buffer.Length, out bytesRead, archiveStream);
            if (!state)
            {
                throw new ZipException("Read from stream failed.");
            }

            MemoryStream stream = new MemoryStream(_buffer);
            BinaryReader reader = new BinaryReader(stream);
            archiveItem.OriginalSize = reader.ReadUInt32();
        }

        /// <summary>
        /// Snapshots the item's data stream into a new temp file, records its name in TempFileName,
        /// then lets the base class continue. BackupArchiveItem can reopen that file later.
        /// </summary>
        internal override void PrepareArchiveItemContentToCopy(ArchiveItem archiveItem)
        {
            int archiveIndex = this.IndexOfItem(archiveItem);
            GZipHeader fileInfo = (GZipHeader)this.archiverHeader.CentralHeaders[archiveIndex];

            // GetTempFileName creates an empty file; FileMode.Create below overwrites it.
            fileInfo.TempFileName = System.IO.Path.GetTempFileName ();

            FileStream fileStream = new FileStream(fileInfo.TempFileName, FileMode.Create);

            fileInfo.DataStream.Seek(0L, SeekOrigin.Begin);
            StreamHelper.Copy(fileInfo.DataStream, fileStream, fileInfo.DataStream.Length, null, null, null);

            ((Stream)fileStream).Close ();

            base.PrepareArchiveItemContentToCopy(archiveItem);
        }

        /// <summary>
        /// Gets a stream holding a backup of the archive item's data.
        /// </summary>
        /// <param name="archiveItemIndex">Index of the archive item.</param>
        /// <param name="backupFileName">The name of the backup file.</param>
        /// <param name="backupStream">The backup stream.</param>
        internal override void BackupArchiveItem(int archiveItemIndex, ref string backupFileName, ref Stream backupStream)
        {
            GZipHeader fileInfo = (GZipHeader)this.archiverHeader.CentralHeaders[archiveItemIndex];
            // Reuses the earlier snapshot only when the item's stream is no longer readable and
            // the temp file still exists; otherwise it copies from the archive.
            if (!fileInfo.DataStream.CanRead && !string.IsNullOrEmpty(fileInfo.TempFileName) && System.IO.File.Exists(fileInfo.TempFileName))
            {
                backupFileName = fileInfo.TempFileName;
                backupStream = new FileStream(backupFileName, FileMode.Open);
                return;
            }

            // Copies everything from PosToCompressedData to the end of the archive, which includes
            // the footer, into a new temp file, with progress reporting.
            backupFileName = System.IO.Path.GetTempFileName();
            backupStream = new FileStream(backupFileName, FileMode.Create);
            long position = fileInfo.PosToCompressedData;
            this.archiveStream.Seek(position, SeekOrigin.Begin);
            SaveProgressEventArgs saveProgressEventArgs = new SaveProgressEventArgs(this.asyncOperation, SaveProgressState.BackupArchive, this.archiveStream.Length - position);
            StreamHelper.Copy(this.archiveStream, backupStream, this.archiveStream.Length - position, this.progressCountIntervalValue, this, saveProgressEventArgs);
        }

        /// <summary>
        /// Copies the source data to the archive item's data stream.
        /// </summary>
        /// <param name="archiveItemIndex">Index of the archive item.</param>
        /// <param name="sourceStream">The source stream.</param>
        /// <param name="offset">The offset in the item's data stream.</param>
        /// <param name="outStream">The output stream.</param>
        internal override void CopyArchiveToDestinationFile(int archiveItemIndex, Stream sourceStream, long offset, Stream outStream)
        {
            // Takes the temp flag and stream reference before the base copy, so the stream that
            // was in place at entry is the one closed afterwards.
            GZipHeader fileInfo = (GZipHeader)this.archiverHeader.Items[archiveItemIndex];
            bool tempFileDefined = fileInfo.IsTempDataStream;
            Stream itemStream = fileInfo.DataStream;

            // Only altered items are rewritten; unaltered ones are left untouched.
            if (fileInfo.WasAltered)
            {
                // Truncates the data stream at offset so stale bytes past the new content do not
                // remain.
                fileInfo.DataStream.Seek(offset, SeekOrigin.Begin);
                fileInfo.DataStream.SetLength(offset);
                base.CopyArchiveToDestinationFile(archiveItemIndex, sourceStream, offset, fileInfo.DataStream);

                if (fileInfo.WasAltered)
                {

                    if (tempFileDefined == true)
                    {
                        if (itemStream != null)
                            itemStream.Close ();
                    }

                }
            }
        }

        internal override bool WriteArchiveItem(int archiveItemIndex, Stream outStream, ref TransferConfirmNextActions confirmAction, FileSystemTransferStatistics stats)
        {
            // Without its own data stream, an item reads from the archive stream itself. It is
            // marked not temporary so Close does not close the archive through the item loop.
            GZipHeader fileInfo = (GZipHeader)this.archiverHeader.Items[archiveItemIndex];
            if (fileInfo.DataStream == null)
            {
                fileInfo.DataStream = this.archiveStream;
                fileInfo.IsTempDataStream = false;
            }
            return base.WriteArchiveItem(archiveItemIndex, fileInfo.DataStream, ref confirmAction, stats);
        }

        /// <summary>
        /// Sets up a new item as altered, with method 8, a CRC seeded at all ones, and header bytes
        /// matching the GZIP_RES1, GZIP_RES2 and GZIP_RES3 constants.
        /// </summary>
        internal override void InitializeNewItem(ArchiveItem archiveItem, bool option)
        {
            GZipHeader header = (GZipHeader)archiveItem;
            header.Initialize();
            header.WasAltered = true;
            header.MethodId = (byte)8;

            // Initialize flags.
            header.CRC = uint.MaxValue;
            header.Reserved1 = 4;
            header.Reserved2 = 31;
            header.Reserved3 = 139;
            header.UseExtraOption = this.useExtraOption;
        }


        /// <summary>
        /// Maps the level to buffer sizes equal to MaxBufferSize, MinBufferSize and
        /// DefaultBufferSize. High gives 1572864, Low gives 524288, and any other level, such as
        /// Medium, gives 1048576.
        /// </summary>
        internal override long GetBufferSize(ArchiveItem fileInfo)
        {
            switch (this.CompressionLevel)
            {
                case CompressionLevel.High:
                    {
                        return 1572864;
                    }
                case CompressionLevel.Low:
                    {
                        return 524288;
                    }
                default:
                    {
                        return 1048576;
                    }
            }
        }

        internal override ArchiveItem CreateArchiveItem()
        {
            return new GZipHeader();
        }

        internal override ArchiveItemInfo CreateArchiveItemInfo()
        {
            return new ArchiveItemInfo(this);
        }


        #endregion -----Internal Methods-----

        #region -----ValidateArchive-----

        /// <summary>
        /// Runs the base validation first, then resolves items with a null or empty name through
        /// RemoveBlankArchiveItemName.
        /// </summary>
        internal override void ValidateArchive()
        {
            base.ValidateArchive();
            for (int archiveIndex = 0; archiveIndex < this.archiverHeader.Items.Count; ++archiveIndex)
            {
                // Handle the blank archive item name.
                if (string.IsNullOrEmpty(this.archiverHeader.Items[archiveIndex].Name))
                {
                    RemoveBlankArchiveItemName(archiveIndex);
                }
            }
        }

        #endregion -----ValidateArchive-----

        #region -----Protected Methods-----

        /// <summary>
        /// Handlers choose what happens. Remove deletes the item. Cancel, or an empty replacement,
        /// falls back to the name "file". Otherwise the handler's name is used. Any kept item is
        /// marked renamed (UpdateStateRenamed, 3) so the change is saved.
        /// </summary>
        private void RemoveBlankArchiveItemName(int archiveIndex)
        {
            BlankArchiveItemNameDetectedEventArgs blankArchiveItemNameDetectedEventArgs = new BlankArchiveItemNameDetectedEventArgs();
            OnBlankArchiveItemNameDetected(blankArchiveItemNameDetectedEventArgs);
            if (blankArchiveItemNameDetectedEventArgs.Remove == true)
            {
                this.archiverHeader.Items.RemoveItem(archiveIndex);
                return;
            }

            if (blankArchiveItemNameDetectedEventArgs.Cancel == true || String.IsNullOrEmpty(blankArchiveItemNameDetectedEventArgs.ArchiveItemName) == true)
            {
                this.archiverHeader.Items[archiveIndex].Name = "file";
            }
            else
            {
                this.archiverHeader.Items[archiveIndex].Name = blankArchiveItemNameDetectedEventArgs.ArchiveItemName;
            }
            ((GZipHeader)this.archiverHeader.Items[archiveIndex]).SetUpdateState(ArchiveHeaderConstants.UpdateStateRenamed);
        }
        #endregion -----Protected Methods-----

        /// <summary>
        /// Closes the archive.
        /// </summary>
        public override void Close()
        {
            // In read mode, the archive stream is closed unless leaveArchiveStreamOpen is set,
            // then each item's temporary data stream is closed.
            if (this.IsArchiveOpenedInUpdateMode == false)
            {
                #region CloseWhenArchiveIsOpenedInReadMode

                // Archive opened in read mode.

                if (this.archiveStream != null && this.leaveArchiveStreamOpen == false)
                    this.archiveStream.Close();

                this.archiveStream = null;
                
                if (this.archiverHeader != null)
                    for (int archiveIndex = 0; archiveIndex < this.archiverHeader.Items.Count; ++archiveIndex)
                    {
                        GZipHeader archiveItem = (GZipHeader)this.archiverHeader.Items[archiveIndex];

                        if (archiveItem.IsTempDataStream)
                            archiveItem.DataStream.Close();
                    }

                this.archiverHeader = null;
                #endregion

            }
            else
            {
                #region CloseWhenArchiveIsOpenedInUpdateMode

                // Archive opened in update mode.

                // Commit unsaved changes.
                this.CommitArchive();

                // If everything is deleted when open a 0 length file, clear the items.
                if (archiveStream != null && archiveStream.CanWrite == true && archiveStream.Length == 0)
                    this.archiverHeader.ClearItems();

                if (this.archiverHeader != null)
                    for (int archiveIndex = 0; archiveIndex < this.archiverHeader.Items.Count; ++archiveIndex)
                    {
                        GZipHeader archiveItem = (GZipHeader)this.archiverHeader.Items[archiveIndex];
                        if (archiveItem.DataStream != null && archiveItem.IsTempDataStream)
                            archiveItem.DataStream.Close();
                    }

                this.IsArchiveOpenedInUpdateMode = false;

                #endregion
            }

            // Applies to both modes. In read mode archiveStream is already null here, so only the
            // update path can close it at this point.
            if (this.leaveArchiveStreamOpen == false && this.archiveStream != null)
            {
                this.archiveStream.Close();
            }
            archiveStream = null;

            this.archiverHeader = null;
        }


        #region -----Operations-----

        /// <summary>
        /// Sets the last write time of the specified archive item.
        /// </summary>
        /// <param name="path">The path of the archive item.</param>
        /// <param name="lastWriteTime">The value of the last write time.</param>
        public override void SetLastWriteTime (string path, DateTime lastWriteTime)
        {
            // Checks the path and open state, then forwards with the instance's async operation.
            this.ValidateNonNullPath(path, "path");
            this.EnsureArchiveOpened();

            this.SetLastWriteTimeCall(path, lastWriteTime, this.asyncOperation);
        }

        /// <summary>
        /// Extracts all the archived items to the specified file system
        /// with the specified options.
        /// </summary>
        /// <param name="destinationFileSystem">The destination file system.</param>
        /// <param name="destinationDirectoryPath">The path of the destination directory.</param>
        /// <param name="options">The specified transfer options.</param>
        /// <returns>The transfer statistics.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// destinationFileSystem is null.
        /// </exception>
        /// <exception cref="FileSystemException">Destination file system does not support getting a stream for writing.
        /// </exception>
        public override FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ValidateDirectoryPath(destinationDirectoryPath, "destinationDirectoryPath");

            if (destinationFileSystem.SupportedStreamType == SupportedStreamType.None)
                throw new FileSystemException("Destination file system does not support getting a stream for writing."
                    , FileSystemExceptionStatus.NotSupportedOperation);

            // Only unencrypted items are collected and handed to FileSystem.TransferFiles.
            List<AbstractFileInfo> archiveItems = new List<AbstractFileInfo>();
            int totalCount = 0;
            for (int i = 0; i < this.archiverHeader.Items.Count; ++i)
            {
                GZipHeader fileInfo = (GZipHeader)this.archiverHeader.Items[i];

                if (!fileInfo.IsEncrypted())
                {
                    ArchiveItemInfo archiveItem = fileInfo.GetArchiveItemInfo(this);
                    archiveItems.Add(archiveItem);
                    ++totalCount;
                }
            }

            return FileSystem.TransferFiles(this, String.Empty,
             archiveItems.ToArray(), destinationFileSystem, destinationDirectoryPath, options);
        }

        /// <summary>
        /// Every Extract overload takes the item at index 0, since a GZIP archive here holds one
        /// item. This overload passes no file system, so the destination comes from
        /// destinationFileInfo alone.
        /// </summary>
        public long Extract(AbstractFileInfo destinationFileInfo)
        {
            if (destinationFileInfo == null)
                throw new ArgumentNullException("destinationFileInfo");

            return this.Extract((FileSystem)null, destinationFileInfo, null, this.asyncOperation);
        }

        /// <summary>
        /// Writes to a local path through a new DiskFileSystem.
        /// </summary>
        public long Extract(string destinationFilePath)
        {
            FileSystemPath.ValidateLocalPath(destinationFilePath, "destinationFilePath");

            return this.Extract(new DiskFileSystem(), (AbstractFileInfo)null, destinationFilePath, this.asyncOperation);
        }

        /// <summary>
        /// Builds a progress item for the single item and copies it to whichever destination is
        /// non-null. Throws when the archive has no item.
        /// </summary>
        private long Extract(FileSystem destFS, AbstractFileInfo destinationFileInfo, string destinationFilePath, AsyncOperation asyncOp)
        {
            ArchiveItemInfo fileInfo = this.GetItemInfoAt(0);
            if (fileInfo == null)
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

            ProgressFileItem sourceFile =
                FileSystemTransferStatistics.CreateRelativeProgressFileItem(
                asyncOp,
                this,
                fileInfo,
                null,
                null,
                0L,
                destFS, destinationFileInfo, destinationFilePath,
                null, 0L, -1L);
            return FileSystem.Copy(sourceFile, asyncOp);
        }

        public long Extract(Stream destStream)
        {
            if (destStream == null)
                throw new ArgumentNullException("destStream");

            return this.Extract(destStream, this.asyncOperation);
        }

        /// <summary>
        /// Same as the file-based overload, except the destination is the given stream.
        /// </summary>
        private long Extract(Stream destStream, AsyncOperation asyncOp)
        {
            ArchiveItemInfo fileInfo = this.GetItemInfoAt(0);
            if (fileInfo == null)
                throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

            ProgressFileItem sourceFile =
                FileSystemTransferStatistics.CreateRelativeProgressFileItem(
                asyncOp,
                this,
                fileInfo,
                null,
                null,
                0L,
                (FileSystem)null, (AbstractFileInfo)null, (string)null,
                destStream, 0L, -1L);
            return FileSystem.Copy(sourceFile, asyncOp);
        }

        /// <summary>
        /// Marks the item altered and records SetLastWriteTime only when it was not already
        /// altered, so an earlier altering method is kept. On failure, the update is cancelled
        /// before rethrowing.
        /// </summary>
        internal override void SetLastWriteTimeCall(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            this.EnsureArchiveOpened();
            GZipHeader fileInfo = (GZipHeader)this.FindFileByNameForRead(path);
            if (fileInfo == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }
            this.BeginUpdate();
            try
            {
                fileInfo.LastWriteTime = lastWriteTime;
                if (!fileInfo.WasAltered)
                {
                    fileInfo.WasAltered = true;
                    fileInfo.AlteringMethod = AlteringMethod.SetLastWriteTime;
                }
                this.EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }
        }

        #endregion

        public void SetFileComment(ArchiveItemInfo fileInfo, string comment)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }
            this.SetFileComment(fileInfo.FullName, comment);
        }

        /// <summary>
        /// Item streams are closed before the update begins. The altering method is recorded only
        /// on the first alteration, and the update is cancelled and the exception rethrown on
        /// failure.
        /// </summary>
        public void SetFileComment(string archiveItemPath, string comment)
        {
            this.ValidateNonNullPath(archiveItemPath, "archiveItemPath");
            GZipHeader fileInfo = (GZipHeader)this.FindFileByNameForRead(archiveItemPath);
            if (fileInfo == null)
            {
                throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
            }
            this.EnsureArchiveOpened();
            this.EnsureAllItemStreamsAreClosed();
            this.BeginUpdate();
            try
            {
                fileInfo.Comment = comment;
                if (!fileInfo.WasAltered)
                {
                    fileInfo.WasAltered = true;
                    fileInfo.AlteringMethod = AlteringMethod.SetFileComment;
                }
                this.EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }
        }

        /// <summary>
        /// Directories and deletion have no GZIP equivalent here, so these calls always throw
        /// NotSupportedException.
        /// </summary>
        internal override void CreateDirectoryCall(string path, ProgressFileItem destinationDirectory, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "CreateDirectory"));
        }

        internal override void DeleteFileCall(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "DeleteFile"));
        }

        internal override void DeleteDirectoryCall(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(
                string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
        }

        /// <summary>
        /// Adding is refused once any item exists, which keeps each archive to a single member.
        /// </summary>
        internal override long CopyCall(ProgressFileItem sourceFile, Stream destStream, AsyncOperation asyncOp)
        {
            if (this.archiverHeader.Items.Count >= 1)
            {
                throw new ZipException("Gzip does not support adding more than one file to an archive.", ZipExceptionStatus.ShouldCreateSeparateArchivers);
            }

            return base.CopyCall(sourceFile, destStream, asyncOp);
        }

        internal override long CopyFromArchiveCall(bool useCallBack, ProgressFileItem sourceFile, Stream destStream, AsyncOperation asyncOp)
        {
            this.EnsureArchiveOpened();
            // Extraction always starts at the beginning of the decompressed data, so a non-zero
            // source offset is rejected.
            if (sourceFile.SourceOffset > 0)
            {
                throw new FileSystemNotSupportedException(
                string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            
            ArchiveItemInfo fileInfo = sourceFile.SourceFileInfo as ArchiveItemInfo;
            if (fileInfo == null)
                throw new ArgumentException("Invalid GZIP file info.", "sourceFile");
            GZipHeader gzipFileInfo = (GZipHeader)this.FindFileByNameForRead(fileInfo.FullName);
            if (gzipFileInfo == null)
            {
                throw new FileSystemItemNotFoundException(fileInfo);
            }

            // Positions the archive stream at PosToCompressedData, because ExtractCurrentFile
            // seeks relative to the current position.
            this.archiveStream.Position = gzipFileInfo.PosToCompressedData;
            long result = this.ExtractCurrentFile(this.archiveStream, destStream, gzipFileInfo, sourceFile, useCallBack);

            // A -2 result becomes an exception only when no stop was requested; after a stop, the
            // code is returned to the caller instead.
            if (result == -2 && stopTransferOption == false)
                throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);

            return result;
        }

        public override string ToString()
        {
            // Delegates formatting, with "Gzip" as the label.
            return this.FormatToString("Gzip");
        }
    }
}
