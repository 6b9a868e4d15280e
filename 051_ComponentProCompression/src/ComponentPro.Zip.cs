/*
 * Reads and writes ZIP archives on top of ArchiverBase, including split or spanned multi-volume
 * archives, per-entry encryption, Zip64 sizes and self-extracting stubs. Adding an entry runs
 * AddEntry, then CompressEntry, then UpdateHeader: the source is compressed and optionally
 * encrypted into the archive stream, and the local header is rewritten once sizes and CRC are
 * known. Extraction runs Extract, then ExtractNowDirectly, then DecompressEntry, where the
 * decompressor calls back UpdateInputStreamEvent to write output and accumulate the CRC in
 * nextCrcResult. All archive I/O goes through the shared stream field, which OpenStream replaces
 * whenever another volume is needed, while currentVolumeNumber and currentVolumeFileName track the
 * volume it holds. Passwords, volume names and full disks are settled by raising events, several
 * of which throw ZipException when no handler is attached.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Overrides the ArchiverBase hooks for adding, copying, extracting and re-heading entries, and
    /// adds ZIP-specific volume, encryption, comment, SFX and repair operations.
    /// </summary>
    public class Zip : ArchiverBase
    {
        #region Fields
        /// <summary>
        /// Chunk size in bytes (32768) of copyBuffer and the largest read made per pass by the
        /// stream overloads of WriteSpanned.
        /// </summary>
        private const int constBufSize = 32 * 1024;

        /// <summary>
        /// Always makes AddEntry and CompressEntry attach a Zip64 extra field to entries lacking
        /// one; Disabled makes an entry that requires Zip64 fail with ZipException.
        /// </summary>
        internal Zip64Mode zip64Mode;
        internal bool storeUnicodeName;
        internal bool storeFileTime;
        /// <summary>
        /// Input chunk buffer of UpdateHeader; it and outputBufferCache are reallocated only when
        /// the requested buffer size differs from localBufSizeCache, and EndStream drops both.
        /// </summary>
        private byte[] localBuffer;
        private long localBufSizeCache;
        private byte[] outputBufferCache;
        private long outputBufferSizeCache;
        internal string currentVolumeFileName;
        /// <summary>
        /// Zero-based number of the volume held by stream; OpenArchive sets it to -2 so the first
        /// OpenStream call while opening sees a different volume and asks for one.
        /// </summary>
        internal int currentVolumeNumber;
        /// <summary>
        /// Archive-wide password given to new entries and tried first when decrypting; empty means
        /// none. DecompressEntry overwrites it when a PasswordNeeded handler asks for the archive
        /// password to be updated.
        /// </summary>
        private string password;
        private EncryptionAlgorithm encryptionAlgorithm;
        internal string sfxStubFileName;
        internal SpanningMode spanningMode;
        internal VolumeSettings volumeSettings;
        internal bool bExtractCorruptedFiles;
        /// <summary>
        /// ZIP compression method code written to new entries; 8 (Deflate) by default, and forced
        /// to 0 (stored) whenever compressionMode becomes 0.
        /// </summary>
        internal ushort compressionMethod;
        /// <summary>
        /// Compression strength 0 to 9 as accepted by the CompressionMode setter; kept in step with
        /// compressionLevel by both setters.
        /// </summary>
        internal byte compressionMode;
        internal CompressionLevel compressionLevel;
        /// <summary>
        /// Destination of the current DecompressEntry call, held in a field because
        /// UpdateInputStreamEvent receives only the decompressed buffer and must write it here.
        /// </summary>
        private System.IO.Stream outputStream;
        /// <summary>
        /// Running CRC-32 register of decompressed output; DecompressEntry resets it to
        /// uint.MaxValue per entry and UpdateInputStreamEvent advances it, so the finished CRC is
        /// its bitwise complement.
        /// </summary>
        private uint nextCrcResult;
        /// <summary>
        /// Transfer buffer of the stream overloads of WriteSpanned; it exists only between
        /// BeginStream and EndStream.
        /// </summary>
        private byte[] copyBuffer;
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults: medium compression, automatic Zip64, Unicode names and NTFS times stored, no
        /// password, encryption or spanning, corrupted archives may be opened but corrupted entries
        /// are not extracted.
        /// </summary>
        public Zip()
        {
            zipFileData = null;
            stream = null;
            this.CompressionLevel = CompressionLevel.Medium;
            bOpened = false;
            bExtractCorruptedFiles = false;
            bOpenCorruptedArchives = true;
            spanningMode = SpanningMode.None;
            volumeSettings = new VolumeSettings();
            password = string.Empty;
            SfxStubFileName = string.Empty;
            encryptionAlgorithm = EncryptionAlgorithm.None;
            // Assigned after CompressionLevel, so whatever method that setter chose, a new
            // instance starts with method 8.
            compressionMethod = 8;
            zip64Mode = Zip64Mode.Auto;
            storeUnicodeName = true;
            storeFileTime = true;
        }

        /// <summary>
        /// Runs the default constructor first, so the archive is opened with the default settings
        /// in place.
        /// </summary>
        public Zip(string archiveFile)
            : this()
        {
            Open(archiveFile);
        }
        #endregion

        #region Internal Members
        /// <summary>
        /// Standard ZIP record signatures for the local file header, central directory header and
        /// end of central directory record, as little-endian 32-bit values.
        /// </summary>
        internal uint LocalHeaderSignature()
        {
            return 0x04034b50;
        }

        internal uint CentralHeaderSignature()
        {
            return 0x02014b50;
        }

        /// <summary>
        /// Also compared against ZipFileInfo.Signature in AddEntry and InitZipEntry to choose which
        /// version-needed value new entries get.
        /// </summary>
        internal uint EndOfCentralDirectorySignature()
        {
            return 0x06054b50;
        }

        /// <summary>
        /// Builds the archive model over the stream with the OEM code page; IsZip64 is set to true
        /// here only when Zip64Mode is Always.
        /// </summary>
        internal override ArchiveFileData NewZipFileData(System.IO.Stream stream, bool create)
        {
            return new ZipFileData(stream, create, this) { CodePage = OemCodePage, IsZip64 = this.Zip64Mode == Zip64Mode.Always };
        }

        /// <summary>
        /// Typed view of the inherited zipFileData; null when no archive model has been created.
        /// </summary>
        private ZipFileData ZipData
        {
            get { return zipFileData as ZipFileData; }
        }

        /// <summary>
        /// Handler for each entry's LocalHeaderExtraFieldsNeeded event, attached in OpenArchive and
        /// Open(stream); the sender is the entry whose local extra fields must be read.
        /// </summary>
        private void OnLocalIOChangedEvent(object sender, EventArgs e)
        {
            ZipEntry entry = (ZipEntry)sender;
            LoadLocalExtraFields(entry);
        }

        /// <summary>
        /// Reads the entry's local-header extra fields without disturbing the caller: position and
        /// volume are saved, the entry's start volume is opened, the fixed header is parsed for the
        /// name and extra-field lengths, the name is skipped, the extra fields are read, and the
        /// volume and position are restored.
        /// </summary>
        private void LoadLocalExtraFields(ZipEntry entry)
        {
            long savedPosition = stream.Position;
            int savedVolume = currentVolumeNumber;
            uint volume;
            uint lastVolume = 0;
            ZipEntry localHeader = new ZipEntry();
            // On multi-volume archives the local header may sit on another volume, so the entry's
            // DiskNumberStart volume is opened; lastVolume lets the volume request tell the user
            // when the last volume is wanted.
            if (spanningMode != SpanningMode.None)
            {
                if (ZipData.IsZip64)
                    lastVolume = ZipData.ZipFileInfo64.DiskNumberOfTotalDisk - 1;
                else
                    lastVolume = ZipData.ZipFileInfo.DiskNumberOfTotalDisk;
                volume = entry.DiskNumberStart;
                OpenStream(false, false, (int)volume, (int)lastVolume);
            }
            // The fixed part of the local header is read only to learn LocalFileNameLength and
            // LocalExtraFieldLength; the name bytes themselves are skipped.
            stream.Seek(entry.OffsetOfLocalHeader, SeekOrigin.Begin);
            byte[] headerBytes = new byte[ZipEntry.GetLocalHeaderSize()];
            stream.Read(headerBytes, 0, ZipEntry.GetLocalHeaderSize());
            localHeader.ReadLocalHeader(headerBytes, 0);
            stream.Seek((long)localHeader.LocalFileNameLength, SeekOrigin.Current);
            entry.ReadLocalExtraFields(stream, localHeader.LocalExtraFieldLength);
            // The saved volume is reopened before seeking because savedPosition is an offset
            // within that volume, not within the entry's one.
            if (this.SpanningMode != SpanningMode.None)
                OpenStream(false, false, savedVolume, (int)lastVolume);
            stream.Seek(savedPosition, SeekOrigin.Begin);
        }

        /// <summary>
        /// Returns an empty string rather than touching ZipData when no archive is open.
        /// </summary>
        internal string GetComment()
        {
            if (!bOpened)
                return string.Empty;
            return ZipData.Comment;
        }

        /// <summary>
        /// Buffer size depends only on the entry's compression mode, as computed by
        /// Crc.GetBufferSize.
        /// </summary>
        internal override long GetBufferSize(EntryCommon entry)
        {
            return (int)Crc.GetBufferSize(((ZipEntry)entry).CompressionMode);
        }

        /// <summary>
        /// Compresses one entry through UpdateHeader and judges success by whether every input byte
        /// was consumed: totalWritten reaches the input length only when each chunk was read,
        /// compressed and written. A shortfall throws "Invalid format." unless bTransferError is
        /// set, as when a DiskFull handler cancels, in which case false is returned.
        /// </summary>
        internal override bool CompressEntry(ProgressFileItem fileInfo, System.IO.Stream inputStream, System.IO.Stream outputStream, EntryCommon entryCommon)
        {
            ZipEntry hdr = (ZipEntry)entryCommon;
            bool result;
            long inputLength = inputStream.Length;
            long totalWritten = 0;
            long rawWritten = 0;
            uint crcResult = uint.MaxValue;
            int bufSize = (int)GetBufferSize(hdr);
            inputStream.Position = 0;
            bool secure = !string.IsNullOrEmpty(hdr.Password);
            UpdateHeader(fileInfo, secure, hdr, bufSize, inputStream, outputStream, ref totalWritten, ref rawWritten, ref crcResult);
            if (totalWritten == inputLength)
            {
                result = true;
                // Entries that needed no Zip64 during compression still get a Zip64 extra field
                // when Zip64Mode is Always.
                if (zip64Mode == Zip64Mode.Always && hdr.ExtraFields.Zip64 == null)
                    hdr.ExtraFields.Add(new Zip64ExtraField(), hdr);
                if (hdr.RequiresZip64 && zip64Mode == Zip64Mode.Disabled)
                    throw new ZipException(string.Format("Huge file mode is not enabled: '{0}'.", fileInfo.SourceFileInfo.FullName), ZipExceptionStatus.InvalidOperation);
                // An empty input is recorded as stored (method 0) whatever method the entry was
                // set up with.
                if (inputLength == 0)
                    hdr.CompressionMethod = 0;
            }
            else
            {
                if (!bTransferError)
                    throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Fills buffer with count bytes, moving to the next volume whenever the current one runs
        /// out; OpenStream replaces stream, input is re-pointed at it and rewound, and volumeNumber
        /// is updated for the caller. Example: 100 bytes wanted with 40 left in volume 2 reads 40,
        /// opens volume 3 at position 0, then reads the other 60.
        /// </summary>
        internal bool ReadSpanned(ref byte[] buffer, long count, ref System.IO.Stream input, ref int volumeNumber, int lastVolumeNumber)
        {
            long read = input.Read(buffer, 0, (int)count);
            for (; read < count; read += input.Read(buffer, (int)read, (int)(count - read)))
            {
                volumeNumber = volumeNumber + 1;
                OpenStream(false, false, volumeNumber, lastVolumeNumber);
                input = stream;
                input.Position = 0;
            }
            return read == count;
        }

        /// <summary>
        /// Derives a power-of-two buffer size from the entry's compression ratio. Example:
        /// UncompressedSize 1000, CompressedSize 500 and length 1000 give (1 + 2) * (1000 + 500 +
        /// 12 + 255) = 5301, masked down to a multiple of 256 as 5120, whose base-2 log 12.32
        /// rounds to 12, giving 4096. The ratio uses integer division, so a CompressedSize of 0
        /// raises DivideByZeroException.
        /// </summary>
        internal long EstimateBufferSize(ZipEntry entry, long length)
        {
            long compressedSize = entry.CompressedSize;
            long uncompressedSize = entry.UncompressedSize;
            double invLog2 = 1d / Math.Log(2d);
            long size = (long)Math.Pow(2d, Math.Round(Math.Log((double)((1L + uncompressedSize / compressedSize) * (length + length / 2L + 12L + 255L) & -256L)) * invLog2));
            return size;
        }

        /// <summary>
        /// Decrypts and decompresses one entry's data from input into output. Returns 0 on success,
        /// -1 when the user chose to skip the entry, and -2 when data could not be read or
        /// decompressed or the CRC or authentication check fails; crc receives the un-complemented
        /// CRC register and written the decompressed byte count.
        /// </summary>
        internal long DecompressEntry(ProgressFileItem fileInfo, bool secure, bool encrypted, ref int volumeNumber, int lastVolumeNumber, out long written, ref System.IO.Stream input, System.IO.Stream output, out uint crc, SecureCompressionResult securityObject, ZipEntry hdr)
        {
            outputStream = output;
            byte[] buffer;
            bool skip = false;
            long compressedSize = hdr.CompressedSize;
            long dataStart;
            bool invalidPassword;
            string currentPassword;
            PasswordNeededEventArgs e;
            // The encryption header and authentication trailer surround the compressed data, so
            // their lengths are taken out of the byte count to decompress.
            if (encrypted)
            {
                compressedSize -= securityObject.GetEncryptionHeaderLength() + securityObject.GetAuthenticationLength();
                dataStart = input.Position;
                currentPassword = password;
                do
                {
                    // Each password attempt rewinds to the same data start because Identify reads
                    // the encryption header from there.
                    input.Position = dataStart;
                    securityObject.Identify(input, input.Position);
                    invalidPassword = !securityObject.ValidatePassword(currentPassword, hdr);
                    if (invalidPassword)
                    {
                        // Without a PasswordNeeded handler, OnPasswordNeeded throws "Incorrect
                        // Password.", so a wrong password with no handler ends extraction with an
                        // exception.
                        e = new PasswordNeededEventArgs(eventSource, hdr.EntryName, password);
                        OnPasswordNeeded(e);
                        if (e.Cancel)
                            throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
                        skip = e.SkipFile;
                        currentPassword = e.Password;
                        // UpdateArchivePassword keeps the new password for later entries of this
                        // archive, not only for this one.
                        if (e.UpdateArchivePassword)
                            password = e.Password;
                        if (securityObject.Password != currentPassword && !skip)
                            securityObject.SetPassword(currentPassword);
                    }
                } while (invalidPassword && !skip);
                // A skipped entry reports its full uncompressed size as written so callers see no
                // size shortfall, and returns -1 before any decompressor is created.
                if (skip)
                {
                    written = hdr.UncompressedSize;
                    crc = 0;
                    return -1;
                }
            }
            // Holds one compressed chunk of at most 1048576 bytes per loop pass.
            buffer = new byte[1048578];
            Decompressor decompressor = Decompressors.CreateDecompressor((CompressionMethod)hdr.CompressionMethod, hdr.CompressionMode, DataTransferType.Decompress, false, fileInfo, secure);
            // The decompressor hands each decompressed block to UpdateInputStreamEvent, which
            // writes it to outputStream and advances nextCrcResult.
            decompressor.OnDecompressedBufferReady += new Decompressor.ReadNextBufferProgressEventHandler(this.UpdateInputStreamEvent);
            try
            {
                crc = 0;
                nextCrcResult = uint.MaxValue;
                written = 0;
                long done = 0;
                while (done < compressedSize)
                {
                    base.CheckCancellation(fileInfo);
                    long chunk;
                    // Example: 2500000 compressed bytes are read as 1048576, 1048576 and 402848;
                    // the third flag passed to DecompressNext is true only for the last chunk.
                    if (compressedSize - done > 1048576)
                        chunk = 1048576;
                    else
                        chunk = compressedSize - done;
                    if (!ReadSpanned(ref buffer, chunk, ref input, ref volumeNumber, lastVolumeNumber))
                        return -2;
                    if (encrypted)
                        securityObject.Decrypt(buffer, 0, (int)chunk, buffer, 0);
                    long produced;
                    if (!decompressor.DecompressNext(written, (int)chunk, (done + chunk >= compressedSize), buffer, out produced))
                        return -2;
                    written = written + produced;
                    done += chunk;
                }
            }
            finally
            {
                // Released in finally, so the early -2 returns inside the loop also free the
                // decompressor.
                decompressor.Release();
            }
            crc = nextCrcResult;
            if (encrypted)
            {
                // The authentication data follows the compressed data, so it is read from the
                // current input position once the loop has consumed all chunks.
                securityObject.ReadAuthenticationData(input, input.Position);
                if (hdr.CheckCrcFailed(~crc, securityObject))
                    return -2;
                return 0;
            }
            // Stored CRC-32 values are final CRCs, hence the comparison against the complement of
            // the running register.
            if (hdr.Crc32 != ~crc)
                return -2;
            return 0;
        }

        /// <summary>
        /// Callback for each decompressed block: the block is written through WriteSafe, folded
        /// into nextCrcResult and reported as progress. bErrorOccurred is raised when WriteSafe
        /// returns false, as after a DiskFull handler cancels.
        /// </summary>
        void UpdateInputStreamEvent(ProgressFileItem fileInfo, bool secure, Decompressor sender, byte[] buffer, long progress, int count, out bool bErrorOccurred)
        {
            // update the current status
            ComponentPro.IO.FileSystemProgressEventArgs e;
            // write the output buffer
            bErrorOccurred = (!WriteSafe(buffer, 0, count, this.outputStream));
            // update crc
            Crc.ComputeCrc32(buffer, (uint)count, ref nextCrcResult);
            // report the current status
            e = new ComponentPro.IO.FileSystemProgressEventArgs(eventSource, (secure ? ComponentPro.IO.TransferState.Secure : ComponentPro.IO.TransferState.Transferring), progress, count, sender.FileItem);
            ComponentPro.IO.FileSystemProgressEventArgs.OnProgressChanged(e);
        }

        /// <summary>
        /// Extracts one entry whose local header starts at input's current position. Returns the
        /// uncompressed size on success, -1 when skipped, and -2 for damaged data or a decompressed
        /// length different from UncompressedSize.
        /// </summary>
        internal long ExtractNowDirectly(System.IO.Stream input, System.IO.Stream output, ZipEntry hdr, bool secure, ProgressFileItem fileInfo)
        {
            uint crc;
            SecureCompressionResult securityObject = null;
            int lastVolume;
            long result = 0;
            // General-purpose flag bit 0 marks an encrypted entry.
            bool encrypted = hdr.HasFlag(0);
            if (encrypted)
            {
                // The security object starts with the archive password; DecompressEntry may swap
                // in another one obtained from PasswordNeeded.
                securityObject = Security.CreateSecuringObject(hdr.EncryptionAlgorithm, hdr);
                securityObject.WriteHeader(CompressionResult.Decompress, hdr);
                securityObject.SetPassword(password);
            }
            long written = 0;
            // The last volume index is DiskNumberOfTotalDisk - 1 for Zip64 data and
            // DiskNumberOfTotalDisk otherwise; it is only used to flag the last-volume request.
            lastVolume = (int)(ZipData.IsZip64 ? ZipData.ZipFileInfo64.DiskNumberOfTotalDisk - 1 : ZipData.ZipFileInfo.DiskNumberOfTotalDisk);
            int volume = hdr.DiskNumberStart;
            int headerLength = hdr.GetLocalHeaderLength();
            // Skips the local header, name and extra fields so input points at the entry's data.
            input.Seek((long)headerLength, SeekOrigin.Current);
            long method = hdr.CompressionMethod;
            // Methods of 255 and above are not decompressed: result stays 0 and written stays 0,
            // so the size check returns -2 unless the entry is empty.
            if (method < 255)
                result = DecompressEntry(fileInfo, secure, encrypted, ref volume, lastVolume, out written, ref input, output, out crc, securityObject, hdr);
            if (result < 0)
                return result;
            if (written != hdr.UncompressedSize)
                return -2;
            return hdr.UncompressedSize;
        }

        /// <summary>
        /// Keeps stored mode consistent: a compression mode of 0 forces method 0 before an entry is
        /// added.
        /// </summary>
        internal void CheckCompressionMethod()
        {
            if (compressionMode == 0)
                compressionMethod = 0;
        }

        /// <summary>
        /// Rewrites an unchanged entry into a new archive: a fresh local header, name and local
        /// extra fields are written from the current entry, then the old entry's compressed data
        /// and any data descriptor are copied byte for byte. Input must be positioned at the old
        /// entry's local header.
        /// </summary>
        internal override void CopyEntry(System.IO.Stream input, System.IO.Stream output, int newIndex, int oldIndex)
        {
            ZipEntry e = (ZipEntry)zipFileData.CommonHeaders[newIndex];
            string name = e.Name;
            // Null names and comments become empty strings so the encoding calls below can run.
            name = string.IsNullOrEmpty(name) ? string.Empty : name;
            // If encoding the name in the archive code page and decoding it back changes it, the
            // code page cannot hold it, so flag bit 11 is set and the name is written as UTF-8
            // below.
            if (!string.IsNullOrEmpty(name) && v5streams.GetString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(name)) != name)
                e.SetFlag(11);
            string comment = e.Comment;
            comment = string.IsNullOrEmpty(comment) ? string.Empty : comment;
            if (!string.IsNullOrEmpty(comment) && v5streams.GetString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(comment)) != comment)
                e.SetFlag(11);
            byte[] extraFields = e.ExtraFields.GetBytes(ExtraFieldLocation.Local);
            e.WriteLocalHeader(output, 0);
            byte[] nameBytes = e.HasFlag(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(codePage).GetBytes(name);
            output.Write(nameBytes, 0, (int)e.NameLength);
            output.Write(extraFields, 0, extraFields.Length);
            ZipEntry original = (ZipEntry)zipFileData.OriginalHeaders[oldIndex];
            // The original local header is skipped because a new one has been written. The copy
            // length covers the compressed data and any data descriptor.
            input.Seek(original.HeaderLength, SeekOrigin.Current);
            // Example: 5000 compressed bytes plus a 16-byte data descriptor gives a copy of 5016
            // bytes.
            long length = original.CompressedSize;
            if (original.DataDescriptor != null)
                length += original.DataDescriptor.GetLength();
            SaveProgressEventArgs args = new SaveProgressEventArgs(eventSource, SaveProgressState.PreserveFile, length);
            v5streams.Copy(input, output, length, SaveEvent, this, args);
        }

        /// <summary>
        /// Writes one new or modified entry to the archive. After confirmation the source file or
        /// stream is opened, the local header space is reserved, the data is compressed, and the
        /// header is written over the reserved space with the final sizes and CRC. For multi-volume
        /// archives the entry is first built in a temporary file and then distributed across
        /// volumes. Returns false for skipped or failed entries; errors go to HandleTransferError.
        /// </summary>
        internal override bool AddEntry(int index, System.IO.Stream output, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics)
        {
            System.IO.Stream input = null;
            long inputPosition = 0;
            string tempFileName = null;
            bool result = false;
            CheckCompressionMethod();
            int entryIndex = index;
            ZipEntry entry = (ZipEntry)zipFileData.CommonHeaders[entryIndex];
            ProgressFileItem item = entry.SourceInfo;
            // Items already in the Confirmed state bypass ConfirmTransfer here and
            // OnItemTransferred at the end.
            bool confirmed = item != null && item.State == TransferState.Confirmed;
            try
            {
                bool isDirectory = entry.IsDirectory();
                FileSystemProgressEventArgs e;
                if (bTransferError || !confirmed && !ConfirmTransfer(eventSource, isDirectory, storeFileTime, entry, ref item, statistics))
                {
                    e = new FileSystemProgressEventArgs(eventSource, TransferState.FileSkipped, item);
                    FileSystemProgressEventArgs.OnProgressChanged(e);
                    return false;
                }
                // Same code-page round-trip test as in CopyEntry: a name or comment that does not
                // survive it sets the UTF-8 flag bit 11.
                string name = entry.Name;
                if (v5streams.GetString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(name)) != name)
                    entry.SetFlag(11);
                string comment = entry.Comment;
                if (v5streams.GetString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(comment)) != comment)
                    entry.SetFlag(11);
                // Cleared so only checks made while writing this entry can require Zip64.
                entry.RequiresZip64 = false;
                inputPosition = 0;
                // Directories without a source stream have no input; input stays null and only a
                // header is written.
                if (entry.SourceStream == null)
                {
                    if ((entry.CombinedAttributes & FileAttributes.Directory) == 0)
                    {
                        try
                        {
                            input = new FileStream(item.SourceFileInfo.FullName, FileMode.Open, FileAccess.Read, sourceFileShare);
                        }
                        catch (Exception ex)
                        {
                            throw new ZipException(string.Format("Cannot open file '{0}'.", item.SourceFileInfo.FullName), ZipExceptionStatus.CannotOpenFile, ex);
                        }
                    }
                }
                else
                {
                    input = entry.SourceStream;
                    // The caller's stream position is saved so CloseSourceStream can be given it;
                    // compression starts at SourceStreamOffset.
                    inputPosition = input.Position;
                    input.Position = (long)entry.SourceStreamOffset;
                }
                if (zip64Mode == Zip64Mode.Always && entry.ExtraFields.Zip64 == null)
                    entry.ExtraFields.Add(new Zip64ExtraField(), entry);
                // In a single-volume archive the header goes at the current end of stream; spanned
                // archives replace this offset after the volume copy.
                entry.OffsetOfLocalHeader = stream.Position;
                ushort versionNeeded;
                // Sources shorter than 4294967295 bytes get version 20 unless Zip64 is already
                // required; larger ones get one of two values chosen by the
                // end-of-central-directory signature.
                if (!entry.RequiresZip64 && (input == null || input.Length < 4294967295L))
                    versionNeeded = 20;
                else
                    versionNeeded = ZipData.ZipFileInfo.Signature == EndOfCentralDirectorySignature() ? (ushort)16685 : (ushort)45;
                entry.VersionNeeded = versionNeeded;
                entry.UncompressedSize = (uint)(input != null ? input.Length : 0);
                if (zip64Mode == Zip64Mode.Disabled && entry.RequiresZip64)
                {
                    CloseSourceStream(entryIndex, ref input, inputPosition);
                    throw new ZipException("Huge file mode is not enabled: '{0}'.", ZipExceptionStatus.InvalidOperation);
                }
                // Multi-volume output is built in a temporary file so the header can be rewritten
                // at position 0 before the finished entry is copied onto volumes.
                if (spanningMode != SpanningMode.None)
                {
                    tempFileName = Path.GetTempFileName();
                    output = new FileStream(tempFileName, FileMode.Create);
                }
                else
                {
                    output = stream;
                }
                byte[] nameBytes;
                try
                {
                    if (storeUnicodeName)
                        entry.ExtraFields.Add(new UnicodePathExtraField(name), entry);
                    // An NTFS time extra field (id 10) is added only when the entry does not
                    // already carry one.
                    if (storeFileTime && entry.ExtraFields.Find(10) == null)
                        entry.ExtraFields.Add(new NtfsExtraField(item.SourceFileInfo.FullName), entry);
                    // Reserves room for the local header; after compression the stream returns to
                    // the header offset and writes the header with the real CRC and sizes, then
                    // seeks back to the end.
                    output.Seek((long)entry.GetLocalHeaderLength(), SeekOrigin.Current);
                    if (input != null)
                        CompressEntry(item, input, output, entry);
                    output.Position = spanningMode != SpanningMode.None ? 0 : entry.OffsetOfLocalHeader;
                    entry.WriteLocalHeader(output, 0);
                    nameBytes = entry.HasFlag(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(codePage).GetBytes(name);
                    output.Write(nameBytes, 0, (int)entry.NameLength);
                    entry.ExtraFields.Write(output, 0, ExtraFieldLocation.Local);
                    // A transfer error raised during compression is noticed only after the header
                    // is written; the entry is then abandoned with false.
                    if (bTransferError)
                    {
                        CloseSourceStream(entryIndex, ref input, inputPosition);
                        return false;
                    }
                    output.Seek(0, SeekOrigin.End);
                    if (spanningMode != SpanningMode.None)
                    {
                        output.Position = 0;
                        // reserved 0 makes WriteSpanned move to a fresh volume unless the whole
                        // local header fits in the current one, so the header is never split and
                        // its offset can be taken within one volume.
                        WriteSpanned(output, ref stream, ref currentVolumeNumber, (long)entry.GetLocalHeaderLength(), 0);
                        entry.DiskNumberStart = (ushort)currentVolumeNumber;
                        // After the header is written, the stream position minus the header length
                        // is the header's offset inside the volume it landed on.
                        entry.OffsetOfLocalHeader = stream.Position - entry.GetLocalHeaderLength();
                        WriteSpanned(output, ref stream, ref currentVolumeNumber);
                    }
                }
                finally
                {
                    // The temporary file is closed and deleted whether or not the copy succeeded.
                    if (spanningMode != SpanningMode.None)
                    {
                        output.Close();
                        if (!string.IsNullOrEmpty(tempFileName))
                            File.Delete(tempFileName);
                    }
                }
                CloseSourceStream(entryIndex, ref input, inputPosition);
                if (!confirmed)
                    OnItemTransferred(eventSource, isDirectory, item, entry);
                result = true;
            }
            catch (Exception ex)
            {
                CloseSourceStream(entryIndex, ref input, inputPosition);
                // A null archive stream means no volume could be opened, so the transfer is
                // cancelled before HandleTransferError sees the error.
                if (stream == null)
                    nextAction = TransferConfirmNextActions.Cancel;
                HandleTransferError(entry, index, item, ex, ref nextAction);
            }
            return result;
        }

        /// <summary>
        /// Existing entries keep their original offset; new entries after existing ones start where
        /// the old central directory began; in an archive with no original entries they start at
        /// StartOffset.
        /// </summary>
        internal override void GetEntryOffset(int index, out long offset)
        {
            if (index < zipFileData.OriginalHeaders.Count)
            {
                offset = zipFileData.OriginalHeaders[index].OffsetOfLocalHeader;
                return;
            }
            if (zipFileData.OriginalHeaders.Count > 0)
            {
                offset = GetCentralDirectoryOffset(index);
                return;
            }
            offset = ((ZipFileData)zipFileData).StartOffset;
        }

        internal override long GetCentralDirectoryOffset(int index)
        {
            ZipFileData data = (ZipFileData)zipFileData;
            // A central directory offset of uint.MaxValue in the classic record means the real
            // offset is stored in the Zip64 end of central directory record.
            if (data.ZipFileInfo.CentralDirectoryOffset != uint.MaxValue)
                return data.ZipFileInfo.CentralDirectoryOffset;
            return data.Zip64EndOfCentralDirectory.CentralDirectoryOffset;
        }

        /// <summary>
        /// Resets an entry for adding: archive password and algorithm, current compression mode and
        /// method, and flag bit 0 when a password is set. The CRC starts at uint.MaxValue, or 0 for
        /// password-protected algorithms. Directories are forced to stored, CRC 0 and flag bit 1.
        /// </summary>
        internal override void InitZipEntry(EntryCommon entryCommon, bool isDirectory)
        {
            ZipEntry e = (ZipEntry)entryCommon;
            e.Reset();
            e.Shifting = true;
            e.Password = password;
            if (!isDirectory)
                e.CompressionMode = compressionMode;
            else
                e.CompressionMode = 0;
            e.CompressionMethod = compressionMethod;
            e.Signature = CentralHeaderSignature();
            // One of two version-needed values is chosen by whether the archive's signature is the
            // end-of-central-directory signature.
            e.VersionNeeded = ZipData.ZipFileInfo.Signature == EndOfCentralDirectorySignature() ? (ushort)16660 : (ushort)20;
            e.VersionMadeBy = 20;
            if (password != "")
                e.SetFlag(0);
            e.EncryptionAlgorithm = this.EncryptionAlgorithm;
            e.Crc32 = uint.MaxValue;
            if (Security.IsPasswordProtected(this.EncryptionAlgorithm))
                e.Crc32 = 0;
            if (isDirectory)
            {
                e.CompressionMethod = 0;
                e.Crc32 = 0;
                e.SetFlag(1);
            }
        }

        internal override ArchiveItemInfo CreateArchiveItemInfo()
        {
            return new ArchiveItemInfo(this);
        }

        internal override void SetEntryFileInfo(ArchiveItemInfo fileInfo, EntryCommon entryCommon)
        {
            ((ZipEntry)entryCommon).SetFileInfo(fileInfo, storeFileTime);
        }

        /// <summary>
        /// Overload for plain AbstractFileInfo sources; like the override, it forwards
        /// storeFileTime so times are written only when enabled.
        /// </summary>
        internal virtual void SetEntryFileInfo(AbstractFileInfo fileInfo, EntryCommon entryCommon)
        {
            ((ZipEntry)entryCommon).SetFileInfo(fileInfo, storeFileTime);
        }

        /// <summary>
        /// After the base update, times are shifted by the file system's time offset and stored as
        /// Windows file times in the NTFS extra field, updating an existing one in place or adding
        /// a new one; nothing is written when storeFileTime is false.
        /// </summary>
        internal override void ApplyFileInfo(AbstractFileInfo fileInfo, EntryCommon entryCommon)
        {
            base.ApplyFileInfo(fileInfo, entryCommon);
            ZipEntry e = (ZipEntry)entryCommon;
            TimeSpan offset = FileSystem.GetTimeOffset(fileInfo.FileSystem, this);
            if (storeFileTime)
            {
                NtfsExtraField times = e.ExtraFields.Find(10) as NtfsExtraField;
                if (times != null)
                {
                    times.CreationTime = (fileInfo.CreationTime + offset).ToFileTime();
                    times.LastAccessTime = (fileInfo.LastAccessTime + offset).ToFileTime();
                    times.LastWriteTime = (fileInfo.LastWriteTime + offset).ToFileTime();
                    return;
                }
                // The constructor takes last-write, last-access and creation time, in that order.
                e.ExtraFields.Add(new NtfsExtraField((fileInfo.LastWriteTime + offset).ToFileTime(), (fileInfo.LastAccessTime + offset).ToFileTime(), (fileInfo.CreationTime + offset).ToFileTime()), e);
            }
        }

        /// <summary>
        /// Replaces the archive stream with the named volume file, closing the previous stream
        /// first, and records the name.
        /// </summary>
        internal void OpenVolumeFile(string volumeFileName)
        {
            if (stream != null)
                stream.Close();
            stream = new FileStream(volumeFileName, fileMode, fileAccess, fileShare);
            currentVolumeFileName = volumeFileName;
        }

        /// <summary>
        /// Derives a volume's file name from the archive name; -1 means the last volume. Examples
        /// with "arc.zip": spanning with numbering gives "arc_003.zip" for volume 2; splitting
        /// without numbering gives "arc.Z03", or "arc.F03" for methods of 252 and above; volume 0
        /// of a self-extracting split archive is "arc.exe".
        /// </summary>
        internal void GetVolumeFileName(ref string fileName, int volumeNumber)
        {
            string directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory))
                directory += Path.DirectorySeparatorChar;
            string extension = Path.GetExtension(fileName);
            string name = Path.GetFileName(fileName);
            name = name.Substring(0, name.Length - extension.Length);
            // An archive counts as self-extracting if data starts after offset 0, a stub is set,
            // or the name ends in ".exe".
            bool isSfx = zipFileData != null && ZipData.StartOffset != 0 || SfxStubFileName != "" || IsExecutable(fileName);
            if (volumeNumber != -1)
            {
                switch (spanningMode)
                {
                    case SpanningMode.Spanning:
                        if (isSfx)
                            extension = ".exe";
                        if (volumeSettings.VolumeNumberInFileName)
                        {
                            fileName = directory + name + "_" + string.Format("{0:000}", volumeNumber + 1) + extension;
                            return;
                        }
                        fileName = directory + name + extension;
                        return;
                    case SpanningMode.Splitting:
                        if (volumeNumber == 0 && isSfx)
                        {
                            fileName = directory + name + ".exe";
                            return;
                        }
                        if (volumeSettings.VolumeNumberInFileName)
                        {
                            fileName = directory + name + "_" + string.Format("{0:000}", volumeNumber + 1) + extension;
                            return;
                        }
                        if (compressionMethod < 252)
                        {
                            fileName = directory + name + ".Z" + string.Format("{0:00}", volumeNumber + 1);
                            return;
                        }
                        fileName = directory + name + ".F" + string.Format("{0:00}", volumeNumber + 1);
                        return;
                    default:
                        return;
                }
            }
            // The last volume of a self-extracting split archive takes ".ZIP" or ".ZF", because
            // volume 0 already holds the ".exe" name; every other last-volume name is left
            // unchanged.
            if (isSfx && spanningMode == SpanningMode.Splitting)
            {
                if (compressionMethod < 252)
                    extension = ".ZIP";
                else
                    extension = ".ZF";
                fileName = directory + name + extension;
            }
        }

        /// <summary>
        /// Reports a fixed 1000000 bytes for any file name; WriteSpanned and OpenStream treat this
        /// as the free space of the volume's disk.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal long GetFreeSpace(string fileName)
        {
            return 1000000L;
        }

        internal long WriteSpanned(byte[] buffer, long count, ref System.IO.Stream output, ref int volumeNumber)
        {
            return WriteSpanned(buffer, count, ref output, ref volumeNumber, -1);
        }

        /// <summary>
        /// Writes count bytes, opening further volumes as each fills. Room per pass is the free
        /// space, capped by the configured volume size minus the current volume length unless that
        /// size is -1. Example: size 1000, volume length 900, count 250 writes 100, opens the next
        /// volume, then writes 150. Returns the bytes written, which is short of count only when
        /// room goes negative.
        /// </summary>
        internal virtual long WriteSpanned(byte[] buffer, long count, ref System.IO.Stream output, ref int volumeNumber, int reserved)
        {
            long written;
            if (spanningMode != SpanningMode.None)
            {
                written = 0;
                bool isFile = output is FileStream;
                while (written < count)
                {
                    long available = GetFreeSpace(currentVolumeFileName);
                    long volumeLeft = volumeSettings.GetVolumeSize(volumeNumber) - output.Length;
                    if (volumeSettings.GetVolumeSize(volumeNumber) != -1)
                        available = Math.Min(available, volumeLeft);
                    // A volume already longer than its configured size gives negative room, and
                    // writing stops early.
                    if (available < 0)
                        break;
                    // With reserved set, the remaining bytes plus reserved must fit in the current
                    // volume; otherwise nothing is written to it and the loop moves on to a new
                    // volume.
                    if (reserved == -1 || count - written + reserved <= available)
                    {
                        if (Math.Min(count - written, available) > 0)
                        {
                            long chunk = Math.Min(count - written, available);
                            output.Write(buffer, (int)written, (int)chunk);
                            written += chunk;
                        }
                    }
                    // Spanned file volumes are flushed after each pass.
                    if (isFile && this.SpanningMode == SpanningMode.Spanning)
                        output.Flush();
                    if (written < count)
                    {
                        // The new volume replaces output through the ref parameter, so callers
                        // keep writing to the volume now open.
                        volumeNumber = volumeNumber + 1;
                        OpenStream(false, false, volumeNumber, -1);
                        output = stream;
                        isFile = output is FileStream;
                    }
                }
            }
            else
            {
                output.Write(buffer, 0, (int)count);
                written = count;
            }
            return written;
        }

        internal long WriteSpanned(System.IO.Stream input, ref System.IO.Stream output, ref int volumeNumber)
        {
            return WriteSpanned(input, ref output, ref volumeNumber, -1L, -1);
        }

        internal long WriteSpanned(System.IO.Stream input, ref System.IO.Stream output, ref int volumeNumber, long length)
        {
            return WriteSpanned(input, ref output, ref volumeNumber, length, -1);
        }

        /// <summary>
        /// Copies bytes from input through copyBuffer and the byte-array overload; length -1 means
        /// everything from the current position. Example: length 70000 is read as 32768, 32768 and
        /// 4464. A zero-byte read ends the copy early, so the return value can be below the
        /// requested length.
        /// </summary>
        internal virtual long WriteSpanned(System.IO.Stream input, ref System.IO.Stream output, ref int volumeNumber, long length, int reserved)
        {
            long chunkSize, total;
            if (length == -1L)
            {
                total = input.Length - input.Position;
                chunkSize = constBufSize;
            }
            else
            {
                total = length;
                chunkSize = Math.Min(length, constBufSize);
            }
            long written = 0;
            while (written < total)
            {
                long read = input.Read(copyBuffer, 0, (int)Math.Min(chunkSize, total - written));
                if (read == 0)
                    break;
                written += WriteSpanned(copyBuffer, read, ref output, ref volumeNumber, reserved);
            }
            return written;
        }

        internal void WriteSpannedChecked(byte[] buffer, long count, ref System.IO.Stream output, ref int volumeNumber)
        {
            WriteSpannedChecked(buffer, count, ref output, ref volumeNumber, -1);
        }

        /// <summary>
        /// Turns a short WriteSpanned result into a "Cannot write to stream." exception.
        /// </summary>
        internal virtual void WriteSpannedChecked(byte[] buffer, long count, ref System.IO.Stream output, ref int volumeNumber, int reserved)
        {
            if (WriteSpanned(buffer, count, ref output, ref volumeNumber, reserved) != count)
                throw new ZipException("Cannot write to stream.", ZipExceptionStatus.OperationFailed);
        }

        /// <summary>
        /// Writes a buffer, and on any write exception raises DiskFull and retries from the
        /// original position until the write succeeds or the handler cancels; cancelling sets
        /// bTransferError and returns false. Without a DiskFull handler OnDiskFull throws instead.
        /// </summary>
        internal bool WriteSafe(byte[] buffer, int offset, int count, System.IO.Stream output)
        {
            long position = output.Position;
            bool cancel = false;
            bool failed = true;
            string volumeFileName = archiveFileName;
            do
            {
                try
                {
                    failed = false;
                    output.Write(buffer, offset, count);
                    return true;
                }
                catch
                {
                    failed = true;
                }
                if (failed)
                    RequestDiskSpace(-1, ref volumeFileName, ref cancel);
                if (failed && !cancel)
                    output.Position = position;
            } while (failed && !cancel);
            if (cancel)
                bTransferError = true;
            return !failed;
        }

        /// <summary>
        /// Makes stream hold the requested volume. When creating, a blank volume name is obtained
        /// and disk space checked until enough is free or the user cancels. When reading, the
        /// volume is requested only if it differs from currentVolumeNumber. Non-spanned archives
        /// just open FileName once. Cancelling or a missing volume throws ZipException.
        /// </summary>
        internal void OpenStream(bool firstVolume, bool lastVolume, int volumeNumber, int lastVolumeNumber)
        {
            string previousFileName;
            string volumeFileName = "";
            if (this.SpanningMode != SpanningMode.None)
            {
                long volumeSize, freeSpace;
                Exception error = null;
                bool cancel = false;
                // Creation covers Create, CreateNew, and OpenOrCreate when the archive file does
                // not exist yet.
                if (fileMode == FileMode.Create || fileMode == FileMode.CreateNew || fileMode == FileMode.OpenOrCreate && !File.Exists(FileName))
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    volumeSize = volumeSettings.GetVolumeSize(volumeNumber);
                    do
                    {
                        try
                        {
                            volumeFileName = archiveFileName;
                            RequestBlankVolume(volumeNumber, ref volumeFileName, ref cancel);
                            freeSpace = GetFreeSpace(volumeFileName);
                            // A volume is accepted when more than 65536 bytes are free and, if a
                            // volume size is set, at least that many; otherwise DiskFull is raised
                            // and the loop asks again.
                            if (freeSpace <= 65536L || volumeSize > 0 && freeSpace < volumeSize)
                                RequestDiskSpace(volumeNumber, ref volumeFileName, ref cancel);
                            else
                                break;
                        }
                        catch (Exception ex)
                        {
                            // An exception while choosing the volume ends the loop and becomes the
                            // inner exception of the ZipException thrown below.
                            cancel = true;
                            error = ex;
                        }
                    } while (!cancel);
                    if (!cancel)
                        OpenVolumeFile(volumeFileName);
                }
                else
                {
                    previousFileName = volumeFileName;
                    if (currentVolumeNumber != volumeNumber)
                    {
                        do
                        {
                            volumeFileName = FileName;
                            cancel = true;
                            // Volume numbering starts at 0, so volume 0 is always reported as
                            // first; a volume equal to lastVolumeNumber is reported as last, which
                            // makes RequestExistingVolume ask for the last-volume name.
                            RequestExistingVolume(volumeNumber, firstVolume || volumeNumber == 0, lastVolume || volumeNumber == lastVolumeNumber, ref volumeFileName, ref cancel);
                            if (!cancel)
                            {
                                // In splitting mode a name equal to the one held before the loop
                                // stops without opening anything.
                                if (volumeFileName == previousFileName && spanningMode != SpanningMode.Spanning)
                                    break;
                                // cancel is set to true before each request, so the loop repeats
                                // only if the request was accepted but the file neither exists nor
                                // is being created.
                                if (File.Exists(volumeFileName) || fileMode == FileMode.Create)
                                {
                                    OpenVolumeFile(volumeFileName);
                                    currentVolumeNumber = volumeNumber;
                                    break;
                                }
                            }
                        } while (!cancel);
                    }
                }
                if (cancel)
                    throw new ZipException(string.Format("The opening or creation operation of spanning/splitting archive '{0}' has been cancelled or the requested volume file '{1}' does not exist.", FileName, volumeFileName), ZipExceptionStatus.CannotOpenFile, error);
            }
            else if (stream == null)
            {
                OpenVolumeFile(FileName);
            }
        }

        /// <summary>
        /// Compares the extension case-insensitively, so "ARC.EXE" counts as executable.
        /// </summary>
        internal bool IsExecutable(string fileName)
        {
            return Path.GetExtension(fileName).ToLower().Equals(".exe");
        }

        /// <summary>
        /// Opens the archive starting from its last volume, which holds the end of central
        /// directory record, then detects the spanning mode. The loop asks again while the record
        /// is missing and the archive is multi-volume; with no spanning it runs once.
        /// </summary>
        internal void OpenFromLastVolume()
        {
            zipFileData = null;
            do
            {
                currentVolumeNumber = 0;
                OpenStream(volumeSettings.StartWithFirstVolume, !volumeSettings.StartWithFirstVolume, -1, -1);
                zipFileData = NewZipFileData(stream, false);
                if (ZipData.FindEndOfCentralDirectory())
                    DetectSpanningMode();
            } while (!ZipData.FindEndOfCentralDirectory() && spanningMode != SpanningMode.None);
        }

        /// <summary>
        /// Used for self-extracting archives: volume 0 is tried first, and when it lacks the end of
        /// central directory record the last volume is requested until one has it or spanning is
        /// off.
        /// </summary>
        internal void OpenFromFirstVolume()
        {
            OpenStream(true, false, 0, -1);
            zipFileData = NewZipFileData(stream, false);
            if (!ZipData.FindEndOfCentralDirectory())
            {
                do
                {
                    currentVolumeNumber = 0;
                    OpenStream(false, true, -1, -1);
                    zipFileData = NewZipFileData(stream, false);
                } while (!ZipData.FindEndOfCentralDirectory() && spanningMode != SpanningMode.None);
            }
        }

        /// <summary>
        /// A record with zero total disks means a single-volume archive. Otherwise splitting is
        /// assumed if the last volume's file exists under the current naming scheme or the toggled
        /// one; if neither exists, the naming flag is restored and the archive is treated as
        /// spanned.
        /// </summary>
        internal void DetectSpanningMode()
        {
            if (ZipData.FindEndOfCentralDirectory() && ZipData.ZipFileInfo.DiskNumberOfTotalDisk == 0)
            {
                spanningMode = SpanningMode.None;
                return;
            }
            spanningMode = SpanningMode.Splitting;
            string volumeFileName = archiveFileName;
            GetVolumeFileName(ref volumeFileName, ZipData.ZipFileInfo.DiskNumberOfTotalDisk - 1);
            if (!File.Exists(volumeFileName))
            {
                volumeSettings.VolumeNumberInFileName = !volumeSettings.VolumeNumberInFileName;
                volumeFileName = archiveFileName;
                GetVolumeFileName(ref volumeFileName, ZipData.ZipFileInfo.DiskNumberOfTotalDisk - 1);
                if (!File.Exists(volumeFileName))
                {
                    volumeSettings.VolumeNumberInFileName = !volumeSettings.VolumeNumberInFileName;
                    spanningMode = SpanningMode.Spanning;
                }
            }
        }

        /// <summary>
        /// New archives get an empty model over a MemoryStream or a freshly opened first volume.
        /// Existing ones are opened by first or last volume depending on the ".exe" extension,
        /// rejected as damaged when the record is missing and corrupted archives are not allowed,
        /// scanned, and given the lazy extra-field handler.
        /// </summary>
        internal override void OpenArchive()
        {
            if (fileMode == FileMode.Create || (fileMode == FileMode.OpenOrCreate && !File.Exists(FileName) || bInMemory))
            {
                if (bInMemory)
                {
                    stream = new MemoryStream();
                    zipFileData = NewZipFileData(stream, true);
                }
                else
                {
                    OpenStream(volumeSettings.StartWithFirstVolume, !volumeSettings.StartWithFirstVolume, -1, -1);
                    zipFileData = NewZipFileData(stream, true);
                }
            }
            else
            {
                currentVolumeNumber = -2;
                if (IsExecutable(FileName))
                    OpenFromFirstVolume();
                else
                    OpenFromLastVolume();
                if (!ZipData.FindEndOfCentralDirectory() && !bOpenCorruptedArchives)
                {
                    // A stream supplied by the caller is left open; only a stream opened here is
                    // closed before throwing.
                    if (!isInputStreamOpen)
                    {
                        stream.Close();
                        stream = null;
                    }
                    throw new ZipException(string.Format("Archive '{0}' is damaged.", FileName), ZipExceptionStatus.CannotOpenFile);
                }
                DetectSpanningMode();
                ZipData.ScanExisted();
                // Handlers are attached after ScanExisted because that call builds the
                // CommonHeaders list.
                for (int i = 0; i < ZipData.CommonHeaders.Count; i++)
                {
                    ((ZipEntry)ZipData.CommonHeaders[i]).LocalHeaderExtraFieldsNeeded += new EventHandler(OnLocalIOChangedEvent);
                }
            }
            bOpened = true;
        }

        /// <summary>
        /// Negative numbers are clamped to 0; the event reports one-based volume numbers, and the
        /// handler may replace the proposed name or cancel.
        /// </summary>
        internal virtual void RequestBlankVolume(int volumeNumber, ref string volumeFileName, ref bool cancel)
        {
            if (volumeNumber < 0)
                volumeNumber = 0;
            GetVolumeFileName(ref volumeFileName, volumeNumber);
            BlankVolumeRequestedEventArgs e = new BlankVolumeRequestedEventArgs(eventSource, volumeNumber + 1, volumeFileName);
            OnBlankVolumeRequested(e);
            volumeFileName = e.VolumeFileName;
            cancel = e.Cancel;
        }

        /// <summary>
        /// Treated as cancelled also when the chosen file does not exist, unless the archive is
        /// being created.
        /// </summary>
        internal virtual void RequestExistingVolume(int volumeNumber, bool firstVolume, bool lastVolume, ref string volumeFileName, ref bool cancel)
        {
            GetVolumeFileName(ref volumeFileName, lastVolume ? -1 : volumeNumber);
            ExistingVolumeRequestedEventArgs e = new ExistingVolumeRequestedEventArgs(eventSource, volumeNumber + 1, volumeFileName, firstVolume, lastVolume);
            OnExistingVolumeRequested(e);
            volumeFileName = e.VolumeFileName;
            cancel = e.Cancel || !File.Exists(volumeFileName) && !(fileMode == FileMode.Create);
        }

        /// <summary>
        /// The handler may name another file or cancel; with no handler OnDiskFull throws.
        /// </summary>
        internal virtual void RequestDiskSpace(int volumeNumber, ref string volumeFileName, ref bool cancel)
        {
            DiskFullEventArgs e = new DiskFullEventArgs(eventSource, volumeNumber + 1, volumeFileName);
            OnDiskFull(e);
            volumeFileName = e.VolumeFileName;
            cancel = e.Cancel;
        }
        #endregion

        #region Public Members
        #region Events
        /// <summary>
        /// Raised by DecompressEntry each time the current password fails to validate.
        /// </summary>
        public event PasswordNeededEventHandler PasswordNeeded;

        /// <summary>
        /// Raises the PasswordNeeded Event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnPasswordNeeded(PasswordNeededEventArgs e)
        {
            // The handler is copied to a local first; with an AsyncOp, Send runs it synchronously
            // on the captured context, so e holds the handler's answer when this returns.
            PasswordNeededEventHandler passwordNeeded = this.PasswordNeeded;
            if (passwordNeeded != null)
            {
                if (e.AsyncOp == null)
                {
                    passwordNeeded(this, e);
                }
                else
                {
                    e.AsyncOp.SynchronizationContext.Send(delegate { passwordNeeded(this, e); }, null);
                }
            }
            else
                throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
        }

        public event BlankVolumeRequestedEventHandler BlankVolumeRequested;

        /// <summary>
        /// Raises the BlankVolumeRequested Event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnBlankVolumeRequested(BlankVolumeRequestedEventArgs e)
        {
            // When no handler is attached, spanning mode throws; splitting continues with the name
            // GetVolumeFileName proposed.
            BlankVolumeRequestedEventHandler blankVolumeRequested = this.BlankVolumeRequested;
            if (blankVolumeRequested != null)
            {
                if (e.AsyncOp == null)
                {
                    blankVolumeRequested(this, e);
                }
                else
                {
                    e.AsyncOp.SynchronizationContext.Send(delegate { blankVolumeRequested(this, e); }, null);
                }
            }
            else
                if (this.SpanningMode == Compression.SpanningMode.Spanning)
                    throw new ZipException("Blank volume file name is not specified. BlankVolumeRequested event is not handled.", ZipExceptionStatus.InvalidOperation);
        }

        public event ExistingVolumeRequestedEventHandler ExistingVolumeRequested;

        /// <summary>
        /// Raises the ExistingVolumeRequested Event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnExistingVolumeRequested(ExistingVolumeRequestedEventArgs e)
        {
            // When no handler is attached, spanning mode throws, while splitting keeps the
            // proposed name and RequestExistingVolume checks that it exists.
            ExistingVolumeRequestedEventHandler existingVolumeRequested = this.ExistingVolumeRequested;
            if (existingVolumeRequested != null)
            {
                if (e.AsyncOp == null)
                {
                    existingVolumeRequested(this, e);
                }
                else
                {
                    e.AsyncOp.SynchronizationContext.Send(delegate { existingVolumeRequested(this, e); }, null);
                }
            }
            else
                if (this.SpanningMode == Compression.SpanningMode.Spanning)
                    throw new ZipException("Volume file name is not specified. ExistingVolumeRequested event is not handled.", ZipExceptionStatus.InvalidOperation);
        }

        public event DiskFullEventHandler DiskFull;

        /// <summary>
        /// Raises the DiskFull Event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnDiskFull(DiskFullEventArgs e)
        {
            // Raised by WriteSafe after a failed write and by OpenStream when a new volume lacks
            // space; no handler means "Disk is full." is thrown.
            DiskFullEventHandler diskFull = this.DiskFull;
            if (diskFull != null)
            {
                if (e.AsyncOp == null)
                {
                    diskFull(this, e);
                }
                else
                {
                    e.AsyncOp.SynchronizationContext.Send(delegate { diskFull(this, e); }, null);
                }
            }
            else
            {
                throw new ZipException("Disk is full.", ZipExceptionStatus.DiskFull);
            }
        }
        #endregion

        #region Properties
        public string CurrentVolumeFileName
        {
            get { return currentVolumeFileName; }
        }

        public int CurrentVolumeNumber
        {
            get { return currentVolumeNumber; }
        }

        public bool StoreFileTime
        {
            get { return storeFileTime; }
            set { storeFileTime = value; }
        }

        public bool StoreUnicodeName
        {
            get { return storeUnicodeName; }
            set { storeUnicodeName = value; }
        }

        public Zip64Mode Zip64Mode
        {
            get { return zip64Mode; }
            set { zip64Mode = value; }
        }

        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm; }
            set { encryptionAlgorithm = value; }
        }

        /// <summary>
        /// Fixed while an archive is open, because the stream and volume state depend on it.
        /// </summary>
        public SpanningMode SpanningMode
        {
            get { return spanningMode; }
            set
            {
                if (Opened)
                    throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
                spanningMode = value;
            }
        }

        /// <summary>
        /// Also sets compressionMode; a level mapping to mode 0 switches the method to stored.
        /// </summary>
        public CompressionLevel CompressionLevel
        {
            get { return compressionLevel; }
            set
            {
                compressionLevel = value;
                compressionMode = Crc.ToCompressionMode(value);
                if (compressionMode == 0)
                    compressionMethod = 0;
            }
        }

        public CompressionMethod CompressionMethod
        {
            get { return (CompressionMethod)compressionMethod; }
            set { compressionMethod = (ushort)value; }
        }

        /// <summary>
        /// Values above 9 are rejected; the level is updated to match, and mode 0 switches the
        /// method to stored.
        /// </summary>
        public byte CompressionMode
        {
            get { return compressionMode; }
            set
            {
                if (value > 9)
                    throw new ZipException("Invalid compression mode.", ZipExceptionStatus.InvalidOperation);
                compressionMode = value;
                compressionLevel = Crc.ToCompressionLevel(value);
                if (compressionMode == 0)
                    compressionMethod = 0;
            }
        }

        public VolumeSettings VolumeSettings
        {
            get { return volumeSettings; }
        }

        public string SfxStubFileName
        {
            get { return sfxStubFileName; }
            // Null becomes empty; a non-empty stub makes GetVolumeFileName treat the archive as
            // self-extracting.
            set { sfxStubFileName = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public bool OpenCorruptedArchives
        {
            get { return bOpenCorruptedArchives; }
            set { bOpenCorruptedArchives = value; }
        }

        public bool ExtractCorruptedFiles
        {
            get { return bExtractCorruptedFiles; }
            set { bExtractCorruptedFiles = value; }
        }

        public string Password
        {
            get { return password; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                password = value;
                // A non-empty password with no algorithm chosen selects PkzipClassic; clearing the
                // password leaves the algorithm as it is.
                if (value != "" && encryptionAlgorithm == EncryptionAlgorithm.None)
                    encryptionAlgorithm = EncryptionAlgorithm.PkzipClassic;
            }
        }

        public string Comment
        {
            get { return GetComment(); }
            set
            {
                CheckWriteOperationAllowed();
                CheckModificationAllowed();
                if (value == null)
                    value = string.Empty;
                // Outside an update on a single-volume archive the headers are rewritten at once;
                // otherwise the new comment waits for the update to finish.
                ZipFileData data = (ZipFileData)zipFileData;
                data.Comment = value;
                if (!InUpdate && spanningMode == SpanningMode.None)
                    data.WriteEmptyHeaders(false);
            }
        }
        #endregion

        #region Member functions
        public void SetFileComment(ArchiveItemInfo fileInfo, string comment)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            SetFileComment(fileInfo.FullName, comment);
        }

        /// <summary>
        /// Changes an entry's comment inside an update so EndUpdate rewrites the archive; any
        /// failure cancels the update and rethrows. Entries already shifting keep their status;
        /// others become CommentModified.
        /// </summary>
        public void SetFileComment(string archiveItemPath, string comment)
        {
            CheckPath(archiveItemPath, "archiveItemPath");
            ZipEntry e = (ZipEntry)this.FindEntryCommon(archiveItemPath);
            if (e == null)
                throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
            CheckWriteOperationAllowed();
            CheckModificationAllowed();

            BeginUpdate();
            try
            {
                //change comment
                e.Comment = comment;

                // reorganization
                if (!e.Shifting)  //if item not deleted, set shifting
                {
                    e.Shifting = true;
                    e.ItemStatus = ArchivedItemStatus.CommentModified;
                }

                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        public void SetMultipleFilesComment(SearchCondition searchCondition, string comment)
        {
            // Only files are changed; the loop stops early if cancellation is requested.
            FileInfoCollection coll = ListAll(searchCondition);
            for (int i = 0; i < coll.Count; i++)
            {
                var item = (ArchiveItemInfo)coll[i];
                if (IsCancelling())
                    return;
                if (item.IsFile)
                {
                    this.SetFileComment(item, comment);
                }
            }
        }

        public void SetMultipleFilesComment(string searchPattern, string comment)
        {
            this.SetMultipleFilesComment(new NameSearchCondition(searchPattern), comment);
        }

        /// <summary>
        /// Adds a directory entry unless one with the combined path already exists. Times come from
        /// the source directory when it is given and its value is not DateTime.MinValue, else the
        /// current time.
        /// </summary>
        internal override void AddDirectory(string path, ProgressFileItem progressFileItem, System.ComponentModel.AsyncOperation asyncOp)
        {
            path = this.CombinePaths(path);
            ZipEntry e = this.zipFileData.CommonHeaders.Find(path) as ZipEntry;
            if (e != null)
                return;
            var srcDirectory = progressFileItem != null ? progressFileItem.SourceFileInfo : null;
            ArchiveItemInfo fileInfo = new ArchiveItemInfo(this);
            var now = System.DateTime.Now;
            fileInfo.creationTime = (srcDirectory != null) && (srcDirectory.CreationTime != System.DateTime.MinValue) ? srcDirectory.CreationTime : now;
            fileInfo.SetLastWriteTime((srcDirectory != null) && (srcDirectory.LastWriteTime != System.DateTime.MinValue) ? srcDirectory.LastWriteTime : now);
            fileInfo.lastAccessTime = (srcDirectory != null) && (srcDirectory.LastAccessTime != System.DateTime.MinValue) ? srcDirectory.LastAccessTime : now;
            fileInfo.attributes = System.IO.FileAttributes.Directory;
            fileInfo.UpdateFullName(path);
            fileInfo.length = 0;
            this.BeginUpdate();
            e = new ZipEntry();
            this.zipFileData.CommonHeaders.Add(e);
            this.InitZipEntry(e, true);
            e.SetFileInfo(fileInfo, this.storeFileTime);
            e.ItemStatus = ArchivedItemStatus.New;
            e.CombinedAttributes = System.IO.FileAttributes.Directory;
            e.SourceInfo = progressFileItem;
            this.EndUpdate();
        }

        public override ArchiveItemInfoCollection ListAll(SearchCondition searchCondition)
        {
            ArchiveItemInfoCollection list = new ArchiveItemInfoCollection();
            for (int i = 0; i < this.zipFileData.CommonHeaders.Count; ++i)
            {
                ZipEntry hdr = (ZipEntry)this.zipFileData.CommonHeaders[i];
                ArchiveItemInfo fileInfo = hdr.GetFileInfo(this);
                // Entries with an empty name are left out of the listing.
                if ((fileInfo.Name.Length > 0) && fileInfo.Matches(searchCondition))
                    list.Add(fileInfo);
            }
            return list;
        }

        public override FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            DirectoryCommon.CheckParameterAndData(destinationFileSystem, destinationDirectoryPath);
            List<AbstractFileInfo> fileList = new List<AbstractFileInfo>();
            for (int i = 0; i < zipFileData.CommonHeaders.Count; ++i)
            {
                ZipEntry hdr = (ZipEntry)zipFileData.CommonHeaders[i];
                if (!hdr.IsDirectory())
                {
                    var fileInfo = hdr.GetFileInfo(this);
                    fileList.Add(fileInfo);
                }
            }
            // Directory entries are left out; TransferFiles copies each file from the archive root
            // into the destination.
            return FileSystem.TransferFiles(this, "", fileList.ToArray(), destinationFileSystem, destinationDirectoryPath, options);
        }

        /// <summary>
        /// Extracts one entry into streamDest: the entry's start volume is opened, stream is moved
        /// to its local header, and ExtractNowDirectly does the work. A -2 result throws "Invalid
        /// checksum." unless a transfer error occurred or corrupted files may be extracted, in
        /// which case -2 is returned.
        /// </summary>
        internal override long Extract(bool secure, ProgressFileItem sourceFile, System.IO.Stream streamDest, System.ComponentModel.AsyncOperation asyncOp)
        {
            CheckWriteOperationAllowed();
            if (sourceFile.SourceOffset > 0)
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            ArchiveItemInfo fileInfo = sourceFile.SourceFileInfo as ArchiveItemInfo;
            if (fileInfo == null)
                throw new ArgumentException("Invalid ZIP file info.", "sourceFile");
            ZipEntry hdr = (ZipEntry)FindEntryCommon(fileInfo.FullName);
            if (hdr == null)
                throw new FileSystemItemNotFoundException(fileInfo);
            // Cleared so a transfer error left over from an earlier operation does not hide a
            // checksum failure.
            bTransferError = false;
            // position on source data
            uint digit;
            if (ZipData.IsZip64)
            {
                digit = ZipData.ZipFileInfo64.DiskNumberOfTotalDisk - 1;
            }
            else
            {
                digit = ZipData.ZipFileInfo.DiskNumberOfTotalDisk;
            }
            uint nv = hdr.DiskNumberStart;
            OpenStream(false, false, (int)nv, (int)digit);
            stream.Position = hdr.OffsetOfLocalHeader;
            var result = ExtractNowDirectly(stream, streamDest, hdr, secure, sourceFile);
            if ((result == -2) && !this.bTransferError && !this.bExtractCorruptedFiles)
                throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
            return result;
        }

        /// <summary>
        /// Existing multi-volume archives are read-only; new multi-volume archives may still be
        /// written.
        /// </summary>
        internal override void CheckModificationAllowed()
        {
            if (this.bExistingArchive && spanningMode != SpanningMode.None)
            {
                throw new ZipException("Modification of a Split/Spanned Archive is not allowed.", ZipExceptionStatus.InvalidOperation);
            }
        }

        internal override EntryCommon CreateDerivedEntryCommon()
        {
            return new ZipEntry();
        }

        /// <summary>
        /// Reads fileSize bytes in bufSize chunks only to fold them into crcResult, stopping
        /// silently at the first short read. Example: bufSize 32768 and fileSize 70000 read 32768,
        /// 32768 and 4464.
        /// </summary>
        internal static void SkipEntryContent(System.IO.Stream stream, byte[] localBuffer, int bufSize, long fileSize, ref uint crcResult)
        {
            long sizeRead = 0;
            while (sizeRead < fileSize)
            {
                long todo = fileSize - sizeRead;
                int sizeDesired = (int)((todo > bufSize) ? bufSize : todo);

                // read source
                int iRead = stream.Read(localBuffer, 0, sizeDesired);
                if (iRead != sizeDesired)
                {
                    return;
                }
                Crc.ComputeCrc32(localBuffer, (uint)iRead, ref crcResult);
                sizeRead += iRead;
            }
        }

        /// <summary>
        /// Allocates the buffer used by the stream overloads of WriteSpanned; EndStream releases it
        /// with the other work buffers.
        /// </summary>
        internal override void BeginStream()
        {
            this.copyBuffer = new byte[constBufSize];
        }

        internal override void EndStream(bool normal)
        {
            this.copyBuffer = null;
            this.localBuffer = null;
            this.outputBufferCache = null;
        }

        /// <summary>
        /// Compresses inputStream chunk by chunk into outputStream, updating totalWritten (input
        /// bytes consumed), rawWritten (bytes written) and crcResult. For secured entries the whole
        /// input is read once first to get its CRC, the encryption header is written, each
        /// compressed chunk is encrypted in place, and the authentication data is appended. The
        /// header's CompressedSize, UncompressedSize and Crc32 are set at the end.
        /// </summary>
        internal override void UpdateHeader(ComponentPro.IO.ProgressFileItem fileInfo, bool bSecure, EntryCommon headerGeneric, int bufSize, System.IO.Stream inputStream, System.IO.Stream outputStream, ref long totalWritten, ref long rawWritten, ref uint crcResult)
        {
            ComponentPro.IO.FileSystemProgressEventArgs e;
            // loop the chunks
            long fileWanted;
            long sizeDone = 0;
            int outputOffset = 0;
            Int64 fileSize = inputStream.Length;
            SecureCompressionResult secure = null;

            if ((bufSize != this.localBufSizeCache) || (this.localBuffer == null))
            {
                this.localBuffer = new byte[bufSize];
                this.localBufSizeCache = bufSize;
                // The output buffer is 110 percent of the chunk size; for 32768 that is 36044
                // bytes.
                this.outputBufferCache = new byte[bufSize * 110 / 100];
                this.outputBufferSizeCache = bufSize;
            }
            ZipEntry hdr = (ZipEntry)headerGeneric;

            Decompressor compressor = Decompressors.CreateDecompressor((CompressionMethod)hdr.CompressionMethod, hdr.CompressionMode, DataTransferType.Compress, false, fileInfo, false);

            // encrypting
            if (bSecure)
            {
                if (Security.IsPasswordProtected(hdr.EncryptionAlgorithm))
                    hdr.Crc32 = 0;
                secure = Security.CreateSecuringObject(hdr.EncryptionAlgorithm, hdr);
                // prepare the encryption header
                uint crcSource = uint.MaxValue;
                // The encryption header is written only once hdr.Crc32 holds the finished CRC of
                // the whole input, so the input is read fully here before any compression.
                SkipEntryContent(inputStream, this.localBuffer, bufSize, fileSize, ref crcSource);
                hdr.Crc32 = ~crcSource;
                if (bSecure)
                    secure.WriteHeader(CompressionResult.Compress, hdr);
                secure.SetPassword(hdr.Password);
                // The encryption header counts toward the compressed size stored in the entry.
                rawWritten += secure.GetEncryptionHeaderLength();
                outputStream.Write(secure.GetEncryptionHeaderAndSalt(), 0, secure.GetEncryptionHeaderLength());
            }

            // Rewinds after the CRC pass so compression starts from the first byte.
            inputStream.Seek(0, SeekOrigin.Begin);
            while (!fileInfo.IsCanceling() && totalWritten < fileSize)
            {
                // calculate left and wanted size
                Int64 fileLeft = fileSize - totalWritten;
                fileWanted = (fileLeft > bufSize) ? bufSize : fileLeft;

                // read the buffer
                if (
                    (this.bTransferError) ||
                    inputStream.Read(this.localBuffer, 0, (int)fileWanted) != fileWanted
                )
                    break;

                try
                {
                    // continue with measuring crc
                    Crc.ComputeCrc32(this.localBuffer, (uint)fileWanted, ref crcResult);
                    // The flag is true for the chunk that reaches the end of the file; sizeDone
                    // receives the compressed byte count for this chunk.
                    if (!compressor.CompressNext((uint)bufSize, fileWanted, (totalWritten + fileWanted >= fileSize), this.localBuffer, ref sizeDone, ref this.outputBufferCache))
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    totalWritten += fileWanted;

                    // encrypt
                    if (bSecure)
                        secure.Encrypt(this.outputBufferCache, outputOffset, (int)sizeDone, this.outputBufferCache, outputOffset);
                }
                catch
                {
                    // Any compression or encryption error releases the compressor and returns
                    // without setting the sizes; CompressEntry then sees totalWritten short of the
                    // input length.
                    compressor.Release();
                    return;
                }
                // report the current status
                e = new ComponentPro.IO.FileSystemProgressEventArgs(eventSource, ComponentPro.IO.TransferState.Transferring, totalWritten, fileWanted, fileInfo);
                ComponentPro.IO.FileSystemProgressEventArgs.OnProgressChanged(e);

                // write the output buffer
                if (!this.WriteSafe(outputBufferCache, outputOffset, (int)sizeDone, outputStream))
                {
                    // roll back
                    totalWritten -= fileWanted;
                    // Rolling totalWritten back makes CompressEntry see a shortfall, and
                    // bTransferError set by WriteSafe turns it into a false result rather than an
                    // exception.
                    break;
                }
                rawWritten += sizeDone;
            }
            compressor.Release();
            if (bSecure)
            {
                WriteSafe(secure.GetAuthenticationData(), 0, secure.GetAuthenticationLength(), outputStream);
                rawWritten += secure.GetAuthenticationLength();
            }
            // Example: a 12-byte encryption header, 5000 compressed bytes and a 10-byte trailer
            // give CompressedSize 5022.
            hdr.CompressedSize = rawWritten;
            hdr.UncompressedSize = fileSize;
            // complete the CRC
            hdr.Crc32 = ~crcResult;
        }

        /// <summary>
        /// Change the attributes of the item.
        /// </summary>
        /// <param name="archiveItemPath">The path of the archived item will be changed.</param>
        internal override void ModifyAttributes(ComponentPro.IO.AbstractFileInfo tmpInfo, string archiveItemPath)
        {
            ZipEntry zProc = (ZipEntry)FindEntryCommon(archiveItemPath);
            if (zProc == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(this, archiveItemPath, tmpInfo.IsFile);
            // Same update pattern as SetFileComment: entries not already shifting are marked
            // Modified, and a failure cancels the update and rethrows.
            BeginUpdate();
            try
            {
                //the new attributes
                zProc.SetFileInfo(tmpInfo, this.storeFileTime);

                // reorganization
                if (!zProc.Shifting)  //if item not deleted, set shifting
                {
                    zProc.Shifting = true;
                    zProc.ItemStatus = ArchivedItemStatus.Modified;
                }

                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        /// <summary>
        /// Change the last write time of the item.
        /// </summary>
        /// <param name="archiveItemPath">The path of the archived item will be changed.</param>
        internal override void SetLastWriteTime(string archiveItemPath, DateTime dateTime, System.ComponentModel.AsyncOperation asyncOp)
        {
            CheckWriteOperationAllowed();
            ZipEntry hdr = (ZipEntry)FindEntryCommon(archiveItemPath);
            if (hdr == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(archiveItemPath);
            // The new time is applied inside an update so EndUpdate rewrites the entry; a failure
            // cancels the update and rethrows.
            BeginUpdate();
            try
            {
                //the new time
                hdr.SetLastWriteTime(dateTime);
                // reorganization
                if (!hdr.Shifting)  //if item not deleted, set shifting
                {
                    hdr.Shifting = true;
                    hdr.ItemStatus = ArchivedItemStatus.Modified;
                }
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        public override void Close()
        {
            string fileName = archiveFileName;
            // Pending updates on an existing multi-volume archive are dropped so base.Close sees
            // none to write.
            if (this.SpanningMode != SpanningMode.None && updateCount > 0 && bExistingArchive)
                updateCount = 0;
            base.Close();
            // When a new multi-volume archive ends on a volume with another name, that volume is
            // renamed to the last-volume name from GetVolumeFileName, replacing any file of that
            // name.
            if (this.SpanningMode != SpanningMode.None && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(currentVolumeFileName) && currentVolumeFileName != fileName && !bExistingArchive)
            {
                string lastVolumeFileName = fileName;
                GetVolumeFileName(ref lastVolumeFileName, -1);
                File.Delete(lastVolumeFileName);
                File.Move(currentVolumeFileName, lastVolumeFileName);
                currentVolumeFileName = lastVolumeFileName;
            }
        }

        /// <summary>
        /// Returns true for an open archive. Otherwise the file is opened read-only, and it is
        /// valid if the end of central directory record is found or a scan with corrupted archives
        /// disallowed succeeds; flags, the model and the stream are restored or released before
        /// returning. A missing file is invalid.
        /// </summary>
        public bool IsValidArchiveFile()
        {
            bool valid;
            if (!bOpened)
            {
                if (File.Exists(archiveFileName))
                {
                    stream = new FileStream(archiveFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    try
                    {
                        zipFileData = NewZipFileData(stream, false);
                        bool saveOpenCorruptFlag = bOpenCorruptedArchives;
                        bOpenCorruptedArchives = false;
                        try
                        {
                            if (ZipData.FindEndOfCentralDirectory())
                            {
                                valid = true;
                            }
                            else
                            {
                                try
                                {
                                    ZipData.ScanExisted();
                                    valid = true;
                                }
                                catch
                                {
                                    valid = false;
                                }
                            }
                        }
                        finally
                        {
                            bOpenCorruptedArchives = saveOpenCorruptFlag;
                            zipFileData = null;
                        }
                    }
                    finally
                    {
                        stream.Close();
                        stream = null;
                    }
                }
                else
                {
                    valid = false;
                }
            }
            else
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Uses a caller-supplied stream as the archive; multi-volume mode is refused. create
        /// truncates the stream and writes empty headers; otherwise the entries are scanned and
        /// given the lazy extra-field handler. isInputStreamOpen marks the stream as the caller's.
        /// </summary>
        public override void Open(System.IO.Stream stream, bool create)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (this.SpanningMode != SpanningMode.None)
                throw new ZipException("Multi-volume archive is not allowed for creating/opening archive in stream.", ZipExceptionStatus.InvalidOperation);
            this.Close();
            isInputStreamOpen = true;
            if (create)
            {
                stream.SetLength(0);
            }
            this.zipFileData = NewZipFileData(stream, create);
            this.stream = stream;
            if (create)
            {
                this.ZipData.WriteEmptyHeaders(true);
            }
            else
            {
                this.ZipData.ScanExisted();
            }
            // attach event
            for (int i = 0; i < this.ZipData.CommonHeaders.Count; i++)
            {
                ((ZipEntry)(this.ZipData.CommonHeaders[i])).LocalHeaderExtraFieldsNeeded += OnLocalIOChangedEvent;
            }
            bOpened = true;
            base.currentDirectory = "/";
        }

        /// <summary>
        /// Creates a self-extracting archive from the current archive and the stub.
        /// </summary>
        /// <param name="sfxFileName"> A valid sfx executable file name name.</param>
        public void CreateSfx(string sfxFileName)
        {
            if (this.SfxStubFileName == "")
            {
                throw new ZipException("Stub not specified.", ZipExceptionStatus.InvalidOperation);
            }
            if (!System.IO.File.Exists(this.SfxStubFileName))
            {
                throw new ZipException(string.Format("File '{0}' not found.", SfxStubFileName), ZipExceptionStatus.FileNotFound);
            }
            if (SpanningMode != SpanningMode.None)
            {
                throw new ZipException("Making SFX in conjunction with spanning mode enabled is not allowed.", ZipExceptionStatus.InvalidOperation);
            }
            if (InUpdate)
                this.FinishUpdate();
            // A position other than 0 is taken as a sign of changes since opening, and is refused.
            if (this.bOpened && this.stream.Position != 0)
            {
                throw new ZipException("Archive has been modified. To make an SFX archive, please make sure the archive has not been modified since it's opened.", ZipExceptionStatus.InvalidOperation);
            }
            // Prepends SfxStubFileName to the archive and writes the result to sfxFileName;
            // archives that already have a stub are refused. An unopened archive is read from
            // archiveFileName in a stream opened and later closed here.
            System.IO.Stream srcArchStream = this.stream;
            System.IO.Stream fileInput = null;
            System.IO.Stream fileOutput = null;
            bool exists;
            try
            {
                fileInput = new System.IO.FileStream(SfxStubFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                fileOutput = new System.IO.FileStream(sfxFileName, System.IO.FileMode.Create);
                ZipFileData zFd;
                if (this.bOpened)
                {
                    srcArchStream = this.stream;
                    exists = this.ZipData.HasSfxStub();
                }
                else
                {
                    // read the archive
                    srcArchStream = new System.IO.FileStream(this.archiveFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                    zFd = (ZipFileData)NewZipFileData(srcArchStream, false);
                    zFd.ScanExisted();
                    exists = zFd.HasSfxStub();
                    srcArchStream.Position = 0;
                }
                if (exists)
                {
                    throw new ZipException("Archive already has SFX stub.", ZipExceptionStatus.InvalidOperation);
                }

                //  set link and event
                SaveProgressEventArgs e = new SaveProgressEventArgs(eventSource, SaveProgressState.SaveArchive, fileInput.Length + srcArchStream.Length);

                // The archive stream's position is restored after the copy so an open archive's
                // stream is left as it was.
                long priorPosition = srcArchStream.Position;

                // copy file 1
                v5streams.Copy(fileInput, fileOutput, fileInput.Length, SaveEvent, this, e);
                // copy file 2
                v5streams.Copy(srcArchStream, fileOutput, srcArchStream.Length, SaveEvent, this, e);

                srcArchStream.Position = priorPosition;

                // Scanning and rewriting headers on the new file moves the recorded offsets past
                // the stub bytes now in front of the archive.
                zFd = (ZipFileData)NewZipFileData(fileOutput, false);
                zFd.ScanExisted();
                zFd.WriteEmptyHeaders(false);
            }
            finally
            {
                if (!this.bOpened)
                    srcArchStream.Close();
                fileInput.Close();
                fileOutput.Close();
            }
        }

        /// <summary>
        /// Returns true for entries without flag bit 0; for encrypted ones the encryption header
        /// after the local header is read and the given password is checked against it. The stream
        /// is left after that header.
        /// </summary>
        public bool TestPassword(string fileName, string password)
        {
            CheckWriteOperationAllowed();
            SecureCompressionResult securityObject;
            ZipEntry tmpInfo = (ZipEntry)FindEntryCommon(fileName);
            if (tmpInfo == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(this, fileName, true);
            if (tmpInfo.HasFlag(0))
            {
                securityObject = Security.CreateSecuringObject(tmpInfo.EncryptionAlgorithm, tmpInfo);
                securityObject.WriteHeader(CompressionResult.Decompress, tmpInfo);
                stream.Position = tmpInfo.OffsetOfLocalHeader;
                stream.Seek(tmpInfo.GetLocalHeaderLength(), System.IO.SeekOrigin.Current);
                securityObject.SetPassword(password);
                securityObject.Identify(stream, stream.Position);
                return securityObject.ValidatePassword(password, tmpInfo);
            }
            return true;
        }

        /// <summary>
        /// Returns the name of this Archiver object.
        /// </summary>
        /// <returns>The name of the instance.</returns>
        public override string ToString()
        {
            return this.ToString("Zip");
        }

        public void Repair(string sourceFileName)
        {
            Repair(sourceFileName, null);
        }

        /// <summary>
        /// Rebuilds a damaged archive. The output name is first checked to be creatable; the source
        /// is opened allowing corrupted archives and extraction of corrupted entries; directory
        /// entries are copied as they are, and each file is extracted to a temporary file and
        /// re-added to a new archive with this instance's password, mode and method. Without an
        /// output name the repaired copy replaces the source file.
        /// </summary>
        public void Repair(string sourceFileName, string outputFileName)
        {
            bool bSaveExtractFail = false;
            bool saveOpenCorruptFlag;
            string outFileName;
            string tmpFileName = string.Empty;
            if (this.bOpened)
                throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
            outFileName = outputFileName;
            if (string.IsNullOrEmpty(outputFileName))
            {
                outFileName = System.IO.Path.GetTempFileName();
            }
            try
            {
                if (string.IsNullOrEmpty(outputFileName))
                {
                    tmpFileName = outFileName;
                    // The file from GetTempFileName is opened, closed and deleted, then created
                    // and deleted again, so failures surface as "Cannot create file" and Create
                    // later finds no file there.
                    System.IO.Stream fs = new System.IO.FileStream(tmpFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                    fs.Close();
                    System.IO.File.Delete(outFileName);
                    fs = new System.IO.FileStream(outFileName, System.IO.FileMode.Create);
                    fs.Close();
                    System.IO.File.Delete(outFileName);
                }
                else
                {
                    tmpFileName = outputFileName;
                    System.IO.File.Delete(tmpFileName);
                    System.IO.Stream fs = new System.IO.FileStream(tmpFileName, System.IO.FileMode.Create);
                    fs.Close();
                    System.IO.File.Delete(tmpFileName);
                }
            }
            catch (System.Exception e)
            {
                throw new ZipException(string.Format("Cannot create file '{0}'.", tmpFileName), ZipExceptionStatus.CannotOpenFile, e);
            }
            System.IO.Stream streamForGetHeader = null;
            string tempFile = null;
            try
            {
                // open source file
                saveOpenCorruptFlag = this.OpenCorruptedArchives;
                this.OpenCorruptedArchives = true;
                this.Open(sourceFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                bSaveExtractFail = this.ExtractCorruptedFiles;
                this.ExtractCorruptedFiles = true;
                // prepare new file
                var ziperObject = new Zip();
                ziperObject.Create(outFileName);
                tempFile = System.IO.Path.GetTempFileName();
                streamForGetHeader = new System.IO.FileStream(tempFile, System.IO.FileMode.Open);

                try
                {
                    for (int i = 0; i < this.ZipData.CommonHeaders.Count; ++i)
                    {
                        ZipEntry e = (ZipEntry)this.ZipData.CommonHeaders[i];
                        if ((e.CombinedAttributes & System.IO.FileAttributes.Directory) != 0)
                        {
                            // add entry directly
                            ziperObject.ZipData.CommonHeaders.Add(e);
                        }
                        else
                        {
                            // create temp file
                            ArchiveItemInfo tmpInfo = e.GetFileInfo(this);
                            streamForGetHeader.SetLength(0);
                            try
                            {
                                // An entry whose extraction or re-adding throws is skipped and the
                                // loop goes on, so the repaired archive holds only the entries
                                // that could be recovered.
                                this.CopyTo(tmpInfo, -1, streamForGetHeader, 0, 0);
                                // compress to new file
                                ziperObject.Password = this.Password;
                                ziperObject.compressionMode = this.compressionMode;
                                ziperObject.compressionMethod = this.compressionMethod;
                                ziperObject.AddFile(streamForGetHeader, e.EntryName);
                                ziperObject.SetFileAttributes(e.EntryName, e.CombinedAttributes, e.ExternalFileAttributes);
                            }
                            catch { }
                        }
                    }
                }
                finally
                {
                    // The new archive is closed and the corrupted-archive flag restored even if
                    // the loop throws.
                    ziperObject.Close();
                    this.bOpenCorruptedArchives = saveOpenCorruptFlag;
                }
            }
            finally
            {
                if (streamForGetHeader != null)
                    streamForGetHeader.Close();
                if (tempFile != null)
                    System.IO.File.Delete(tempFile);
                this.Close();
                this.ExtractCorruptedFiles = bSaveExtractFail;
            }
            if (string.IsNullOrEmpty(outputFileName))
            {
                // The source is deleted and replaced by the repaired temporary copy; copying does
                // not overwrite, so this relies on the delete succeeding first.
                System.IO.File.Delete(this.FileName);
                System.IO.File.Copy(outFileName, this.FileName, false);
            }
        }
        #endregion
        #endregion
    }
}
