/*
 * Implements the ZIP format on top of ArchiverBase: it opens or creates an archive on a file, a
 * caller's stream or memory, reads the central directory through ArchiveInfo, compresses entries
 * into local-header-plus-data records, and decompresses them back with CRC and password checks.
 * Multi-volume archives go through SeekVolume, which replaces m_mainStream with another volume
 * file after asking handlers via BlankVolumeRequested, ExistingVolumeRequested or DiskFull.
 * ArchiveData and ReadFile carry a write or read across volume boundaries. The m_mainStream,
 * m_CurrentVolumeNo and m_CurrentVolumeFileName fields are shared by all these paths.
 * InitializeBuffers must run before ArchiveData uses m_BlockArchiving, and the public properties
 * set the defaults that InitializeItem copies onto each new entry.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Zip;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Provides ZIP compression and decompression functionalities.
    /// </summary>
    /// <seealso cref="ArchiverBase"/>
    public partial class Zip : ArchiverBase
    {
        /// <summary>
        /// Always makes every compressed or rewritten entry carry a Zip64 extra field and makes
        /// ReadCentralDirectory mark the directory as Zip64; Disabled makes CompressItem and
        /// WriteModifiedItem throw for entries flagged as huge.
        /// </summary>
        internal Zip64Mode m_Zip64Mode;
        /// <summary>
        /// When true, WriteModifiedItem adds a Unicode path extra field built from the entry name,
        /// on top of whatever encoding the general-purpose bit 11 selects for the header name.
        /// </summary>
        internal bool m_StoreUnicodeName;
        /// <summary>
        /// When true, new and rewritten entries get an NTFS-times extra field (ID 10) and
        /// UpdateItemTimes keeps its three timestamps in step with the source file.
        /// </summary>
        internal bool m_StoreFileTime;
        /// <summary>
        /// Input chunk buffer reused across CompressData calls; it is only reallocated when the
        /// requested chunk size differs from m_InputBufferLength, so consecutive entries with the
        /// same compression mode share it.
        /// </summary>
        private byte[] m_InputBuffer;
        private long m_InputBufferLength;
        /// <summary>
        /// Receives compressed (and, when encrypting, encrypted in place) output for one chunk;
        /// allocated 10% larger than the input buffer so a chunk that does not shrink still fits.
        /// </summary>
        private byte[] m_OutputBuffer;
        private long m_OutputBufferLength;
        /// <summary>
        /// Path of the volume currently open in m_mainStream; OpenArchiveFile sets it and Close may
        /// rename that file to the base archive name.
        /// </summary>
        internal string m_CurrentVolumeFileName;
        /// <summary>
        /// Index of the volume open in m_mainStream; SeekVolume compares a requested number against
        /// it and only switches files on a mismatch, so it must stay in step with the stream
        /// actually open.
        /// </summary>
        internal int m_CurrentVolumeNo;
        internal bool initializingVolume;
        /// <summary>
        /// Archive-wide password: InitializeItem copies it onto new entries, DecompressFile tries
        /// it first for encrypted entries, and a PasswordNeeded handler may replace it.
        /// </summary>
        private string m_Password;
        private EncryptionAlgorithm m_EncryptionAlgorithm;

        /// <summary>
        /// Self-extractor stub path, normalised to empty by the property; a non-empty value makes
        /// volume naming use the .exe extension.
        /// </summary>
        internal string m_SfxStubFileName;
        /// <summary>
        /// None keeps everything in one file; Splitting and Spanning make SeekVolume, ArchiveData
        /// and ReadFile switch volume files and make existing archives read-only.
        /// </summary>
        internal SpanningMode m_SpanningMode;
        internal VolumeSettings m_VolumeSettings;
        /// <summary>
        /// When true, TransferDataFromFileToStreamSync returns -2 for a failed CRC or decompression
        /// instead of throwing.
        /// </summary>
        internal bool m_ExtractCorruptedFiles;
        /// <summary>
        /// Method id written into new entries; UpdateCompressionMethod forces it to None when the
        /// mode is 0, and volume naming compares it with 0xFC to choose between .Z/.ZIP and .F/.ZF
        /// extensions.
        /// </summary>
        internal ushort m_CompressionMethod;
        /// <summary>
        /// Mode 0–9 and the matching level are kept in step by the CompressionLevel and
        /// CompressionMode setters, each deriving one from the other.
        /// </summary>
        internal byte m_CompressionModeCurrent;
        internal CompressionLevel m_CompressionLevelCurrent;
        /// <summary>
        /// Destination for decompressed bytes; DecompressFile sets it because the engine's
        /// callback, onCompressedBufferReady, receives no stream argument.
        /// </summary>
        private Stream m_OutputStream;
        /// <summary>
        /// Running CRC of decompressed data, reset to uint.MaxValue per entry and updated by
        /// onCompressedBufferReady; the final value is inverted before it is compared with the
        /// stored CRC.
        /// </summary>
        private uint m_Crc32;
        /// <summary>
        /// Chunk size of m_BlockArchiving used by the stream form of ArchiveData, and also the
        /// minimum free space SeekVolume demands before accepting a new blank volume.
        /// </summary>
        private const int BlockSize = 65536;
        /// <summary>
        /// Staging buffer for copying stream data across volumes; allocated by InitializeBuffers
        /// and released by ReleaseBuffers.
        /// </summary>
        private byte[] m_BlockArchiving;

        #region Events

        /// <summary>
        /// Occurs when a password is needed. 
        /// </summary>
        /// <remarks>
        /// 	<para>
        ///         The <see cref="PasswordNeeded" /> event is raised when the password of an encrypted
        /// 		<see cref="ArchiveItem" /> is not specified (including <see cref="Zip.Password"/>). This event is also raised
        ///         when the password specified is incorrect. </para>
        /// 	<note>
        ///         This event is raised in all <b>sync</b> and <b>async</b> operations. 
        /// 	</note></remarks>
        /// <seealso cref="PasswordNeededEventArgs" />
        public event EventHandler<PasswordNeededEventArgs> PasswordNeeded;

        /// <summary>
        /// Occurs when a blank volume is requested. 
        /// </summary>
        /// <remarks>
        /// The <see cref="BlankVolumeRequested" /> event is raised to request a blank volume file when an empty/non-exist volume is required.
        /// <note>This event is raised in all <b>sync</b> and <b>async</b> operations.
        /// <note>This event is used when spanning/splitting feature is enabled. The <see cref="Zip.SpanningMode" /> property 
        /// determines whether this feature is enabled. </note></note></remarks>
        /// <seealso cref="BlankVolumeRequestedEventArgs" />
        public event EventHandler<BlankVolumeRequestedEventArgs> BlankVolumeRequested;

        /// <summary>
        /// Occurs when a volume file is requested.
        /// </summary>
        /// <remarks>
        /// 	<para>The <see cref="ExistingVolumeRequested" /> event is raised to request a volume file when a volume file is required.  </para>
        /// 	<note type="inherit">This event is raised in all <b>sync</b> and <b>async</b> operations.<note>This event is used when spanning/splitting feature is enabled. The <see cref="Zip.SpanningMode" /> property determines whether this feature is enabled.</note></note></remarks>
        /// <seealso cref="ExistingVolumeRequestedEventArgs" />
        public event EventHandler<ExistingVolumeRequestedEventArgs> ExistingVolumeRequested;

        /// <summary>
        /// Occurs when the output disk is full.
        /// </summary>
        /// <remarks>
        /// 	<para>The <see cref="DiskFull" /> event is raised when a disk or volume is full.  </para>
        /// 	<note type="inherit">This event is raised in all <b>sync</b> and <b>async</b> operations.<note>This event is used when spanning/splitting feature is enabled. The <see cref="Zip.SpanningMode" /> property determines whether this feature is enabled.</note></note></remarks>
        /// <seealso cref="DiskFullEventArgs" />
        public event EventHandler<DiskFullEventArgs> DiskFull;
        #endregion Events
        #region Zip Format Signature

        /// <summary>
        /// Local file header signature written in front of each entry's data.
        /// </summary>
        internal uint FileDataSignature()
        {
            return 0x04034b50;
            //PK 3 4(0x04034b50)
        }

        /// <summary>
        /// InitializeItem stamps this value as the signature of every new central directory entry.
        /// </summary>
        internal uint CentralDirSignature()
        {
            return 0x02014b50;
            //PK 1 2(0x02014b50)
        }

        /// <summary>
        /// InitializeItem and WriteModifiedItem compare the end record's Signature with this value
        /// to pick an extract version.
        /// </summary>
        internal uint ZipEndOfCentralDirSignature()
        {
            return 0x06054b50;
            //PK 5 6(0x06054b50)
        }
        #endregion



        /// <summary>
        /// Wraps the stream in an ArchiveInfo that either parses an existing central directory or
        /// starts an empty one when create is true; OEM code page and the Zip64-Always flag are
        /// copied in at construction so later loading and saving use them.
        /// </summary>
        internal override CentralDirectory ReadCentralDirectory(Stream stream, bool create)
        {
            return new ArchiveInfo(stream, create, this)
            {
                systemCodePageIdentifier = this.OemCodePage,
                isZip64 = this.Zip64Mode == Zip64Mode.Always
            };
        }

        /// <summary>
        /// Returns null when no directory is loaded, so callers must only use it after
        /// CreateFileStream or Open has built m_centralDirectory.
        /// </summary>
        private ArchiveInfo m_CurrentItemsHandler
        {
            get { return this.m_centralDirectory as ArchiveInfo; }
        }

        /// <summary>
        /// Subscribed to LocalHeaderExtraFieldsNeeded on every loaded entry by CreateFileStream and
        /// Open(Stream); the raising entry arrives as sender.
        /// </summary>
        internal void On_GetLocalHeaderExtraFields(object sender, EventArgs e)
        {
            var item = (ZipEntry)sender;
            this.CopyRelatedCentralDirExtraField(item);
        }

        /// <summary>
        /// Reads an entry's local-header extra fields without disturbing the caller: it saves the
        /// stream position and current volume, moves to the entry's start volume for multi-volume
        /// archives, parses the fixed header into a scratch entry to learn the name and extra
        /// lengths, skips the name, lets the real entry parse its extras, then returns to the saved
        /// volume and position.
        /// </summary>
        private void CopyRelatedCentralDirExtraField(ZipEntry fileItem)
        {
            var p = m_mainStream.Position;
            var n = this.m_CurrentVolumeNo;
            var diskNumber = 0U;
            var ch = new ZipEntry();
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None)
            {
                // The Zip64 locator stores a disk count while the classic end record stores a disk
                // index, so one is subtracted from the count; three disks give last index 2 in
                // both forms.
                if (this.m_CurrentItemsHandler.isZip64)
                    diskNumber = this.m_CurrentItemsHandler.zip64Locator.TotalNumberOfDisks - 1;
                else
                    diskNumber = this.m_CurrentItemsHandler.endRecord.DiskNumber;
                var diskStartNumber = fileItem.DiskStartNumber;
                // maxVolNo tells SeekVolume which index is last so the volume request can be
                // flagged accordingly.
                this.SeekVolume(false, false, (int)diskStartNumber, (int)diskNumber);
            }

            m_mainStream.Seek(fileItem.RelativeLocalHeaderOffset, SeekOrigin.Begin);

            // Read signature
            var buffer = new byte[ZipEntry.GetLocalHeaderEntryFixedLength()];
            m_mainStream.Read(buffer, 0, ZipEntry.GetLocalHeaderEntryFixedLength());

            // Parsing into the scratch entry ch keeps the real entry's fields untouched; only its
            // name length and extra-field length are used below.
            ch.GetLocalHeaderData(buffer, 0);

            // Skips the variable-length file name relative to the end of the fixed header so the
            // stream lands on the extra fields.
            m_mainStream.Seek(ch.NameLengthToRead, SeekOrigin.Current);

            fileItem.ReadLocalHeaderExtraFields(m_mainStream, ch.ExtraFieldsLenRead);
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None)
            {
                // Only going back to end of central directory header if spanning/splitting archive created.
                this.SeekVolume(false, false, n, (int)diskNumber);
            }
            // The position is restored only after the original volume is back, because the saved
            // offset belongs to that volume's stream.
            m_mainStream.Seek(p, SeekOrigin.Begin);
        }

        internal string GetComment()
        {
            // Returns empty instead of touching m_CurrentItemsHandler, which is null before an
            // archive is open.
            if (!m_opened)
                return string.Empty;
            return m_CurrentItemsHandler.zipComment;
        }

        /// <summary>
        /// Gets or sets the comment of the archive.
        /// </summary>
        public string Comment
        {
            get
            {
                return GetComment();
            }
            // Setting requires an open, writable archive; null becomes empty. Outside an update
            // batch and for single-file archives, FinishSave(false) rewrites the directory at
            // once; otherwise only the in-memory value changes here.
            set
            {
                CheckOpened();
                CheckReadOnlyMode();
                if (value == null)
                    value = string.Empty;
                var m_CurItemsHandler = (ArchiveInfo)m_centralDirectory;
                m_CurItemsHandler.zipComment = value;
                if (!InUpdate && SpanningMode == ComponentPro.Compression.SpanningMode.None)
                    m_CurItemsHandler.FinishSave(false);
            }
        }

        /// <summary>
        /// Returns the buffer size ZipIntUtil derives from the entry's compression mode;
        /// CompressItem passes it to CompressData as the per-chunk size.
        /// </summary>
        internal override long CalcOffsetForNewCentralDirectoryItem(CentralDirectoryItem fileItem)
        {
            return (int)ZipIntUtil.GetBufferSize(((ZipEntry)fileItem).CompressionMode);
        }

        /// <summary>
        /// Compresses the whole input into output and finishes the entry's metadata. It succeeds
        /// only if CompressData consumed every input byte; a shortfall returns false when the
        /// operation was cancelled and otherwise throws a FileError ZipException.
        /// </summary>
        internal override bool CompressItem(ProgressFileItem progressFileInfo, Stream input, Stream output, CentralDirectoryItem fileItem)
        {
            var item = (ZipEntry)fileItem;
            bool result;
            var inLen = input.Length;
            long readLen = 0;
            long totalWrittenLen = 0;
            // CRC starts at all ones as the ZIP CRC-32 requires; CompressData stores its inverted
            // value in the entry.
            var crc = uint.MaxValue;
            var selectedCompressionMode = (int)CalcOffsetForNewCentralDirectoryItem(item);
            input.Position = 0;
            bool usingEncryption = !string.IsNullOrEmpty(item.Password);
            CompressData(progressFileInfo, usingEncryption, item, selectedCompressionMode, input, output, ref readLen, ref totalWrittenLen, ref crc);
            // Compares bytes consumed against the input length; CompressData leaves readLen short
            // on cancellation, a short read, a failed write or an engine error.
            if (readLen == inLen)
            {
                result = true;
                // If Zip64.Always, need to keep a space for Zip64 extraField anyway.
                if (this.m_Zip64Mode == Zip64Mode.Always &&
                    item.ExtraFields.Zip64ExtraField == null)
                    item.ExtraFields.AddExtraField(new CompressorExtraFieldZip64(), item);
                // Checked after compression because IsHugeFile is only known once the data has
                // been processed.
                if (item.IsHugeFile && this.m_Zip64Mode == ComponentPro.Compression.Zip64Mode.Disabled)
                    throw new ZipException(
                            string.Format("Huge file mode is not enabled: '{0}'.",
                            progressFileInfo.SourceFileInfo.FullName),
                            ZipExceptionStatus.InvalidOperation);
                // An empty input is recorded as stored (method None) whatever method was
                // configured.
                if (inLen == 0) item.ActualCompressionMethod = (ushort)CompressionMethod.None;
            }
            else
            {
                if (m_canceled)
                    result = false;
                else
                    throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
            }

            return result;
        }

        /// <summary>
        /// Compresses input chunk by chunk: it sizes the shared buffers, creates the engine, and
        /// for encrypted entries first makes a full CRC pass and writes the cipher header. Each
        /// chunk is CRC'd, compressed, optionally encrypted in place, reported as progress and
        /// written through WriteBlock. The cipher trailer follows, and sizes and CRC are stored on
        /// the entry.
        /// </summary>
        internal override void CompressData(ProgressFileItem progressFileInfo, bool usingEncryption, CentralDirectoryItem fileItem, int bufferSize, Stream input, Stream output, ref long readLen, ref long totalWrittenLen, ref uint crc)
        {
            long readBytes;
            long compressedLen = 0;
            int outputOffset = 0;
            long inLen = input.Length;
            EntryCipher pkzipClassEncryption = null;
            if (bufferSize != m_InputBufferLength || m_InputBuffer == null)
            {
                m_InputBuffer = new byte[bufferSize];
                m_InputBufferLength = bufferSize;
                // Integer arithmetic: a 65536-byte input buffer gives 65536 * 110 / 100 = 72089
                // output bytes.
                m_OutputBuffer = new byte[bufferSize * 110 / 100];
                m_OutputBufferLength = bufferSize;
            }
            var item = (ZipEntry)fileItem;
            // The final false argument here matches the forComparison flag that DecompressFile
            // passes when reading.
            var comp = CompressionEngineFactory.Create((CompressionMethod)item.ActualCompressionMethod, item.CompressionMode,
                InitializationMode.a, false, progressFileInfo, false);
            if (usingEncryption)
            {
                // ignore crc if wrapped with WinZip AES
                if (EncryptorFactory.IsAes(item.EncryptionAlgorithm))
                    item.CRC32 = 0;
                pkzipClassEncryption = EncryptorFactory.Create(item.EncryptionAlgorithm, item);
                // A separate pass over the whole input computes the CRC before Initialize, so the
                // cipher sees the entry with its final CRC32; the input is rewound afterwards for
                // the compression pass.
                uint fileCrc = uint.MaxValue;
                ComputeCrc32(input, m_InputBuffer, bufferSize, inLen, ref fileCrc);
                item.CRC32 = ~fileCrc;
                pkzipClassEncryption.Initialize(EncryptMode.Encrypt, item);
                pkzipClassEncryption.SetPassword(item.Password);
                // The cipher header counts toward the compressed size recorded for the entry.
                totalWrittenLen += pkzipClassEncryption.GetHeaderSize();
                output.Write(pkzipClassEncryption.GetHeader(), 0, pkzipClassEncryption.GetHeaderSize());
            }
            input.Seek(0, SeekOrigin.Begin);
            // The loop ends on cancellation, at end of input, or below on a short read, an engine
            // error or a failed write.
            while (!progressFileInfo.CheckForCancellation() && readLen < inLen)
            {
                long remaining = inLen - readLen;
                // Chunks are min(remaining, bufferSize); 150000 bytes with 65536-byte chunks are
                // read as 65536, 65536 and 18928.
                readBytes = remaining > bufferSize ? bufferSize : remaining;
                if (m_canceled || input.Read(m_InputBuffer, 0, (int)readBytes) != readBytes)
                    break;
                try
                {
                    ZipIntUtil.ComputeCrc32(m_InputBuffer, (uint)readBytes, ref crc);
                    // The third argument marks the last chunk so the engine can flush;
                    // compressedLen receives the number of output bytes now in m_OutputBuffer.
                    if (!comp.Compress((uint)bufferSize, readBytes, (readLen + readBytes) >= inLen, m_InputBuffer, ref compressedLen, ref m_OutputBuffer))
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    readLen += readBytes;
                    if (usingEncryption)
                        pkzipClassEncryption.Encrypt(m_OutputBuffer, outputOffset, (int)compressedLen, m_OutputBuffer, outputOffset);
                }
                catch
                {
                    // Any exception in the chunk step disposes the engine and returns before the
                    // trailer, sizes and CRC are set; CompressItem then checks readLen against the
                    // input length.
                    comp.Dispose();
                    return;
                }
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, TransferState.Copying, readLen, readBytes, progressFileInfo));
                // WriteBlock only returns false after a DiskFull handler cancels, which also sets
                // m_canceled; undoing readLen makes CompressItem see an incomplete entry and
                // return false.
                if (!WriteBlock(m_OutputBuffer, outputOffset, (int)compressedLen, output))
                {
                    readLen -= readBytes;
                    break;
                }
                totalWrittenLen += compressedLen;
            }
            comp.Dispose();
            if (usingEncryption)
            {
                WriteBlock(pkzipClassEncryption.GetTrailer(), 0, pkzipClassEncryption.GetTrailerSize(), output);
                totalWrittenLen += pkzipClassEncryption.GetTrailerSize();
            }
            // Compressed size includes the cipher header and trailer; uncompressed size is the
            // full input length.
            item.CompressedSize = totalWrittenLen;
            item.UncompressedSize = inLen;
            item.CRC32 = ~crc;
        }

        /// <summary>
        /// Feeds up to length bytes from the stream's current position into the running CRC in
        /// bufferSize chunks, stopping silently at the first short read; the CRC is left uninverted
        /// for the caller.
        /// </summary>
        internal static void ComputeCrc32(Stream input, byte[] buffer, int bufferSize, long length, ref uint crc)
        {
            long totalRead = 0;
            while (totalRead < length)
            {
                long remaining = length - totalRead;
                int count = (int)(remaining > bufferSize ? bufferSize : remaining);
                if (input.Read(buffer, 0, count) != count)
                    break;
                ZipIntUtil.ComputeCrc32(buffer, (uint)count, ref crc);
                totalRead += count;
            }
        }

        internal void InitializeBuffers()
        {
            m_BlockArchiving = new byte[BlockSize];
        }

        internal void ReleaseBuffers(bool disposing)
        {
            m_BlockArchiving = null;
            m_InputBuffer = null;
            m_OutputBuffer = null;
        }

        /// <summary>
        /// Fills block with readLen bytes, continuing into following volumes: whenever the current
        /// volume runs out, volNo is incremented, SeekVolume opens it and inputStream is replaced
        /// by m_mainStream rewound to 0. Needing 1000 bytes with 600 left reads 600, switches, then
        /// reads 400. Returns true only when the full count was read.
        /// </summary>
        internal bool ReadFile(ref byte[] block, long readLen, ref Stream inputStream, ref int volNo, int maxVolNo)
        {
            long byteRead = inputStream.Read(block, 0, (int)readLen);
            while (byteRead < readLen)
            {
                ++volNo;
                SeekVolume(false, false, volNo, maxVolNo);
                inputStream = m_mainStream;
                inputStream.Position = 0;
                byteRead += inputStream.Read(block, (int)byteRead, (int)(readLen - byteRead));
            }
            return byteRead == readLen;
        }

        /// <summary>
        /// Returns a power of two near ((1 + uncompressed/compressed) * (rem + rem/2 + 267)) with
        /// the low 8 bits cleared, all in integer arithmetic. For compressed 100, uncompressed 400
        /// and rem 1000: 5 * 1767 = 8835, masked to 8704, log2 about 13.09 rounds to 13, giving
        /// 8192.
        /// </summary>
        internal long EstimateCompressedFileSize(ZipEntry item, long rem)
        {
            long compressedSize = item.CompressedSize;
            long uncompressedSize = item.UncompressedSize;
            double idivLog1 = 1.0 / Math.Log(2);
            var outSize = (long)Math.Pow(2, (Math.Round(Math.Log(((1 + (uncompressedSize / compressedSize)) *
                                                                   (rem + (rem / 2) + 12 + 255)) & ~(long)0xff) *
                                                        idivLog1)));
            return outSize;
        }

        /// <summary>
        /// Decompresses one entry from inputStream (positioned at its data) into outputStream. It
        /// returns 0 on success, -1 when a PasswordNeeded handler chose to skip the file, and -2
        /// when a read fails, the engine fails or the CRC or cipher check fails. readLen receives
        /// the decompressed byte count, and inputStream and readVolNo come back updated if reading
        /// crossed volumes.
        /// </summary>
        internal long DecompressFile(ProgressFileItem progressFileInfo, bool forComparison, bool usingEncryption, ref int readVolNo, int maxVolNo, out long readLen, ref Stream inputStream, Stream outputStream, out uint crc32, EntryCipher pkzipClassEncryption, ZipEntry item)
        {
            m_OutputStream = outputStream;
            byte[] block;
            bool cancelRead = false;
            // exclude header
            var inLen = item.CompressedSize;
            if (usingEncryption)
            {
                // Only the payload between the cipher header and trailer is fed to the
                // decompressor.
                inLen -= pkzipClassEncryption.GetHeaderSize() + pkzipClassEncryption.GetTrailerSize();

                // Each attempt rewinds to the same position because ReadHeader consumes the header
                // bytes.
                long pos = inputStream.Position;
                bool wrongPassword;
                string pwd = m_Password;
                do
                {
                    inputStream.Position = pos;
                    pkzipClassEncryption.ReadHeader(inputStream, inputStream.Position);
                    wrongPassword = !pkzipClassEncryption.CheckPassword(pwd, item);
                    if (wrongPassword)
                    {
                        PasswordNeededEventArgs e = new PasswordNeededEventArgs(AsyncOperation, item.SystemFileName, m_Password);
                        OnPasswordNeeded(e);
                        // Cancel aborts with IncorrectPassword; otherwise the handler's password
                        // is tried next, or SkipFile ends the loop.
                        if (e.Cancel)
                            throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
                        else
                        {
                            cancelRead = e.SkipFile;
                            pwd = e.Password;
                            // With UpdateArchivePassword the new password also becomes the archive
                            // default for later entries and for new entries created afterwards.
                            if (e.UpdateArchivePassword)
                                m_Password = e.Password;
                            if ((pkzipClassEncryption.Password != pwd) && !cancelRead)
                                pkzipClassEncryption.SetPassword(pwd);
                        }
                    }
                } while (wrongPassword && !cancelRead);
                if (cancelRead)
                {
                    // A skipped entry reports its full uncompressed size as read and a zero CRC.
                    readLen = item.UncompressedSize;
                    crc32 = 0;
                    return -1;
                }
            }

            // Up to 0x100000 bytes (1 MiB) of compressed input are read per iteration into this
            // slightly larger block.
            block = new byte[0x100002];
            var comp = CompressionEngineFactory.Create((CompressionMethod)item.ActualCompressionMethod, item.CompressionMode,
                InitializationMode.b, false, progressFileInfo, forComparison);
            // Decompressed output is pushed through this callback, which writes to m_OutputStream
            // and updates m_Crc32; DecompressFile itself only sees output counts.
            comp.OnDecompressedBufferReady += onCompressedBufferReady;
            try
            {
                crc32 = 0;
                m_Crc32 = uint.MaxValue;
                readLen = 0;
                long s = 0;
                while (s < inLen)
                {
                    progressFileInfo.CheckForCancellation();
                    long readBytes = 0;
                    if ((inLen - s) > 0x100000)
                        readBytes = 0x100000;
                    else
                        readBytes = inLen - s;
                    // ReadFile may advance to later volumes, changing inputStream and readVolNo
                    // for the caller too.
                    if (!ReadFile(ref block, readBytes, ref inputStream, ref readVolNo, maxVolNo))
                        return -2;
                    if (usingEncryption)
                    {
                        // Decryption happens in place before decompression, so the engine only
                        // sees plaintext.
                        pkzipClassEncryption.Decrypt(block, 0, (int)readBytes, block, 0);

                    }
                    long outLen;
                    // The fourth argument marks the last compressed chunk; outLen is the number of
                    // bytes produced for this chunk.
                    if (!comp.Decompress(readLen, (int)readBytes, (s + readBytes) >= inLen, block, out outLen))
                        return -2;
                    readLen += outLen;
                    s += readBytes;
                }
            }
            finally
            {
                // The engine is disposed even when the loop returns -2 early.
                comp.Dispose();
            }
            crc32 = m_Crc32;

            if (usingEncryption)
            {
                pkzipClassEncryption.ReadTrailer(inputStream, inputStream.Position);
                // For encrypted entries the cipher judges integrity from its trailer together with
                // the final CRC instead of the plain CRC comparison.
                if (pkzipClassEncryption.IsCorrupted(item, ~crc32))
                    return -2;
                return 0;
            }
            else
            {
                // The running CRC is kept uninverted, so it is inverted before matching the stored
                // value.
                if (item.CRC32 != ~crc32)
                    return -2;
                return 0;
            }
        }

        private void onCompressedBufferReady(ProgressFileItem progressFileInfo, bool forComparison, CompressionEngine comp, byte[] outputBuffer, long outLen, int count, out bool cancel)
        {
            // The CRC is still updated when the write fails; cancel tells the engine to stop,
            // which happens only after a DiskFull handler cancels.
            cancel = !WriteBlock(outputBuffer, 0, count, m_OutputStream);
            ZipIntUtil.ComputeCrc32(outputBuffer, (uint)count, ref m_Crc32);
            var eventArgs = new FileSystemProgressEventArgs(AsyncOperation, forComparison ? TransferState.Comparing : TransferState.Copying, outLen, count, comp.fileItem);
            FileSystemProgressEventArgs.RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Extracts one entry whose local header is at the stream's current position:
        /// general-purpose bit 0 marks encryption, so a decrypting cipher is set up with the
        /// archive password; the header is skipped and the data decompressed. Returns the
        /// uncompressed size, the negative code from DecompressFile, or -2 when the produced length
        /// differs from the recorded size.
        /// </summary>
        internal long ArchiveFileData_Split(Stream inputStream, Stream outputStream, ZipEntry item, bool forComparison, ProgressFileItem progressFileInfo)
        {
            EntryCipher pkzipClassEncryption = null;
            long readLen = 0;
            long writeReturn = 0;
            bool eoWriting = item.DecodeBit(0);
            if (eoWriting)
            {
                pkzipClassEncryption = EncryptorFactory.Create(item.EncryptionAlgorithm, item);
                pkzipClassEncryption.Initialize(EncryptMode.Decrypt, item);
                pkzipClassEncryption.SetPassword(m_Password);
            }
            int totalVolNo;
            // Same last-volume index rule as in CopyRelatedCentralDirExtraField: Zip64 count minus
            // one, or the classic disk index.
            if (this.m_CurrentItemsHandler.isZip64)
                totalVolNo = (int)(this.m_CurrentItemsHandler.zip64Locator.TotalNumberOfDisks - 1);
            else
                totalVolNo = (int)this.m_CurrentItemsHandler.endRecord.DiskNumber;
            var startingVolIndex = (int)item.DiskStartNumber;
            var localHeaderLen = item.GetLocalHeaderTotalLen();
            // Seeks relative to the current position, so the caller must have placed the stream on
            // the entry's local header.
            inputStream.Seek(localHeaderLen, SeekOrigin.Current);
            // Methods of 255 and above are not decompressed; readLen then stays 0, so the size
            // check returns -2 unless the entry is empty.
            if (item.ActualCompressionMethod < 255)
                writeReturn = DecompressFile(progressFileInfo, forComparison, eoWriting, ref startingVolIndex, totalVolNo, out readLen, ref inputStream, outputStream, out _, pkzipClassEncryption, item);
            if (writeReturn < 0)
                return writeReturn;
            if (readLen != item.UncompressedSize)
            {
                return -2;
            }
            return item.UncompressedSize;

        }

        internal void UpdateCompressionMethod()
        {
            // Mode 0 forces the stored method, but a nonzero mode does not restore the previous
            // method; CompressionMethod has to be set again after leaving mode 0.
            if (this.m_CompressionModeCurrent == 0)
                this.m_CompressionMethod = (ushort)CompressionMethod.None;
        }

        /// <summary>
        /// Copies an unchanged entry into the new output: it recomputes the UTF-8 flag, writes a
        /// fresh local header, name and local extra fields, then copies the rest of the old record
        /// verbatim from inputStream's current position using sizes from the backup entry.
        /// </summary>
        internal override void SaveCentralDirectoryItem(Stream inputStream, Stream outputStream, int fileItemIndex, int backupItemIndex)
        {
            var item = (ZipEntry)m_centralDirectory.ItemsArray[fileItemIndex];
            var fileNameWithPath = item.Name;
            fileNameWithPath = (string.IsNullOrEmpty(fileNameWithPath) ? string.Empty : fileNameWithPath);
            // Bit 11 is set when the name does not survive an encode/decode round trip through the
            // OEM code page, for example a character missing from that page that becomes a
            // substitute; the name is then written as UTF-8.
            if (!string.IsNullOrEmpty(fileNameWithPath))
            {
                if (ZipUtil.DecodeString(Encoding.GetEncoding(OemCodePage), Encoding.GetEncoding(OemCodePage).GetBytes(fileNameWithPath)) !=
                    fileNameWithPath)
                    item.SetBit(11);
            }

            var comment = item.Comment;
            comment = (string.IsNullOrEmpty(comment) ? string.Empty : comment);
            if (!string.IsNullOrEmpty(comment))
            {
                if (ZipUtil.DecodeString(Encoding.GetEncoding(OemCodePage), Encoding.GetEncoding(OemCodePage).GetBytes(comment)) !=
                    comment)
                    item.SetBit(11);
            }

            var localHeaderExtraFields = item.ExtraFields.GetBytes(ExtraFieldLocation.LocalHeader);

            item.WriteLocalHeader(outputStream, 0);

            // Filename is written to the file AFTER the local header
            var itemName = item.DecodeBit(11) ? Encoding.UTF8.GetBytes(fileNameWithPath) : Encoding.GetEncoding(OemCodePage).GetBytes(fileNameWithPath);
            // Exactly NameLength bytes are written, using UTF-8 or the OEM page according to bit
            // 11.
            outputStream.Write(itemName, 0, (int)item.NameLength);

            // Extra fields are written to output file after local header
            outputStream.Write(localHeaderExtraFields, 0, localHeaderExtraFields.Length);

            var fileItem = (ZipEntry)m_centralDirectory.ItemsArrayBackup[backupItemIndex];

            // Accumulate length to write accurately
            long overallLens = fileItem.CommentLength;

            // The compressed size plus any data descriptor following the data is what gets copied
            // verbatim, added to the comment length counted above.
            overallLens += fileItem.CompressedSize;
            if (fileItem.DataDescriptor != null)
                overallLens += fileItem.DataDescriptor.Size();
            var saveProgressEventArgs = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, overallLens);
            ZipUtil.CopyStream(inputStream, outputStream, overallLens, m_saveProgress, this, saveProgressEventArgs);
        }

        /// <summary>
        /// Writes a new or modified entry from a source file or stream: it starts progress, picks
        /// the name encoding, opens the source, records header offset and extract version, then
        /// compresses the data after a reserved header area and writes the local header last, once
        /// sizes and CRC are known. Multi-volume output is built in a temp file and then spread
        /// across volumes. Returns true on success; failures go to HandleItemError.
        /// </summary>
        internal override bool WriteModifiedItem(int fileItemIndex, Stream outputStream, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics)
        {
            Stream inputStream = null;
            long inputStreamPosition = 0;
            string tempFileName = null;
            bool result = false;
            UpdateCompressionMethod();
            int index = fileItemIndex;
            var item = (ZipEntry)m_centralDirectory.ItemsArray[index];
            ProgressFileItem progressFileItem = item.ProgressFileItem;
            // When progress was already started elsewhere, this method neither starts nor ends it.
            bool alreadyStarted = progressFileItem != null && progressFileItem.State == TransferState.StartCopyingFile;
            long uncompressedSize = item.UncompressedSize;
            try
            {
                bool isNew = item.IsDirectory();
                // A cancelled operation or a declined StartItemProgress raises ItemSkipped and
                // returns false without writing anything.
                if (m_canceled || !alreadyStarted && !StartItemProgress(AsyncOperation, isNew, m_StoreFileTime, item, ref progressFileItem, statistics))
                {
                    FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, TransferState.ItemSkipped, progressFileItem));
                    return false;
                }
                string name = item.Name;
                Encoding encoding = Encoding.GetEncoding(OemCodePage);
                if (ZipUtil.DecodeString(encoding, encoding.GetBytes(name)) != name)
                    item.SetBit(11);
                string comment = item.Comment;
                if (ZipUtil.DecodeString(encoding, encoding.GetBytes(comment)) != comment)
                    item.SetBit(11);
                item.IsHugeFile = false;
                inputStreamPosition = 0;
                // Entries without a caller stream read their source file with m_shareMode, except
                // directories, which keep a null stream and get no data; a caller stream is
                // positioned at StreamPosition after saving its old position so ReleaseItemStream
                // can restore it.
                if (item.Stream == null)
                {
                    if ((item.ExternalAttributes & FileAttributes.Directory) == 0)
                    {
                        try
                        {
                            inputStream = new FileStream(progressFileItem.SourceFileInfo.FullName, FileMode.Open, FileAccess.Read, m_shareMode);
                        }
                        catch (Exception ex)
                        {
                            throw new ZipException(string.Format("Cannot open file '{0}'.", progressFileItem.SourceFileInfo.FullName), ZipExceptionStatus.CannotOpenFile, ex);
                        }
                    }
                }
                else
                {
                    inputStream = item.Stream;
                    inputStreamPosition = inputStream.Position;
                    inputStream.Position = (long)item.StreamPosition;
                }
                if (m_Zip64Mode == Zip64Mode.Always && item.ExtraFields.Zip64ExtraField == null)
                    item.ExtraFields.AddExtraField(new CompressorExtraFieldZip64(), item);
                // For single-file output this is the header's final offset; multi-volume output
                // corrects it after the copy below.
                item.RelativeLocalHeaderOffset = m_mainStream.Position;
                ushort extractVersion;
                // 0x0014 is used when the data fits under 0xFFFFFFFF, the 32-bit ZIP size limit,
                // or there is no data; otherwise the end record's signature picks between the two
                // larger values.
                if (!item.IsHugeFile && (inputStream == null || inputStream.Length < 0xFFFFFFFFL))
                    extractVersion = 0x0014;
                else
                    extractVersion = m_CurrentItemsHandler.endRecord.Signature == ZipEndOfCentralDirSignature() ? (ushort)0x412D : (ushort)0x002D;
                item.ExtractVersion = extractVersion;
                item.UncompressedSize = (uint)(inputStream != null ? inputStream.Length : 0);
                if (m_Zip64Mode == Zip64Mode.Disabled && item.IsHugeFile)
                {
                    ReleaseItemStream(index, ref inputStream, inputStreamPosition);
                    throw new ZipException("Huge file mode is not enabled: '{0}'.", ZipExceptionStatus.InvalidOperation);
                }
                // Multi-volume records are first built complete in a temp file because their size
                // is unknown until compression finishes; single-file archives are written straight
                // into m_mainStream.
                if (m_SpanningMode != ComponentPro.Compression.SpanningMode.None)
                {
                    tempFileName = Path.GetTempFileName();
                    outputStream = new FileStream(tempFileName, FileMode.Create);
                }
                else
                    outputStream = m_mainStream;
                try
                {
                    if (m_StoreUnicodeName)
                        item.ExtraFields.AddExtraField(new ZipExtraFieldUnicodePath(name), item);
                    if (m_StoreFileTime && item.ExtraFields.GetExtraField(10) == null)
                        item.ExtraFields.AddExtraField(new CompressorExtraFieldNTFSTimes(progressFileItem.SourceFileInfo.FullName), item);
                    // Reserves room for the local header so data follows it; the header is filled
                    // in afterwards, when CRC and sizes are known.
                    outputStream.Seek(item.GetLocalHeaderTotalLen(), SeekOrigin.Current);
                    if (inputStream != null)
                        CompressItem(progressFileItem, inputStream, outputStream, item);
                    // Returns to where the header belongs: 0 in the temp file, or the recorded
                    // offset in the main stream.
                    outputStream.Position = m_SpanningMode != ComponentPro.Compression.SpanningMode.None ? 0 : item.RelativeLocalHeaderOffset;
                    item.WriteLocalHeader(outputStream, 0);
                    byte[] nameBytes = item.DecodeBit(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(OemCodePage).GetBytes(name);
                    outputStream.Write(nameBytes, 0, (int)item.NameLength);
                    item.ExtraFields.Write(outputStream, 0, ExtraFieldLocation.LocalHeader);
                    if (m_canceled)
                    {
                        ReleaseItemStream(index, ref inputStream, inputStreamPosition);
                        return false;
                    }
                    // Leaves the stream at the end of the entry so the next entry or the central
                    // directory follows it.
                    outputStream.Seek(0, SeekOrigin.End);
                    if (m_SpanningMode != ComponentPro.Compression.SpanningMode.None)
                    {
                        outputStream.Position = 0;
                        // The header is copied alone with extraLen 0, which moves to a fresh
                        // volume instead of splitting it; the disk number and offset are then read
                        // off where it actually landed.
                        ArchiveData(outputStream, ref m_mainStream, ref m_CurrentVolumeNo, item.GetLocalHeaderTotalLen(), 0);
                        item.DiskStartNumber = (ushort)m_CurrentVolumeNo;
                        item.RelativeLocalHeaderOffset = m_mainStream.Position - item.GetLocalHeaderTotalLen();
                        // Copies the rest of the temp file, the data, letting it run across
                        // volumes freely.
                        ArchiveData(outputStream, ref m_mainStream, ref m_CurrentVolumeNo);
                    }
                }
                finally
                {
                    if (m_SpanningMode != ComponentPro.Compression.SpanningMode.None)
                    {
                        // Runs in finally so the temp stream is released on both the success and
                        // exception paths.
                        outputStream.Close();
                        if (!string.IsNullOrEmpty(tempFileName))
                            AdjustFileAttributesBeforeDelete(tempFileName);
                    }
                }
                ReleaseItemStream(index, ref inputStream, inputStreamPosition);
                if (!alreadyStarted)
                    EndItemProgress(AsyncOperation, isNew, progressFileItem, item);
                result = true;
            }
            catch (Exception ex)
            {
                // m_mainStream can be null after a cancelled volume request, in which case the
                // rest of the operation is cancelled before HandleItemError decides the next
                // action.
                ReleaseItemStream(index, ref inputStream, inputStreamPosition);
                if (m_mainStream == null)
                    nextAction = TransferConfirmNextActions.Cancel;
                HandleItemError(item, fileItemIndex, progressFileItem, ex, ref nextAction, uncompressedSize);
            }
            return result;
        }

        /// <summary>
        /// Entries that already existed keep their old offset; an index past the old entries starts
        /// where the old central directory began, because new data is written over it; an archive
        /// with no old entries uses cdHeaderOffset.
        /// </summary>
        internal override void GetStartOffset(int index, out long fileHeaderOffset)
        {
            if (index < m_centralDirectory.ItemsArrayBackup.Count)
            {
                fileHeaderOffset = m_centralDirectory.ItemsArrayBackup[index].RelativeLocalHeaderOffset;
            }
            else if (m_centralDirectory.ItemsArrayBackup.Count > 0)
                fileHeaderOffset = CalcOffsetForWriteData(index);
            else
                fileHeaderOffset = ((ArchiveInfo)m_centralDirectory).cdHeaderOffset;
        }

        internal override long CalcOffsetForWriteData(int fileItemIndex)
        {
            var curItemHandler = (ArchiveInfo)m_centralDirectory;
            // uint.MaxValue in the classic end record means the real offset is in the Zip64 end
            // record.
            if (curItemHandler.endRecord.OffsetStartDir != uint.MaxValue)
                return curItemHandler.endRecord.OffsetStartDir;
            return curItemHandler.zip64EndOfCdHeader.OffsetStartDir;
        }

        /// <summary>
        /// Resets an entry and stamps it with the archive's current defaults: password, compression
        /// mode and method, signature, versions, encryption algorithm and a CRC placeholder.
        /// Directories are forced to no data: stored method, zero CRC, encryption flag cleared and
        /// bit 1 set.
        /// </summary>
        internal override void InitializeItem(CentralDirectoryItem fileItem, bool isDirectory)
        {
            var item = (ZipEntry)fileItem;
            item.Clear();

            item.IsModified = true;

            item.Password = m_Password;
            if (isDirectory == false)
                item.CompressionMode = m_CompressionModeCurrent;
            else
                item.CompressionMode = 0; // compression level turned off
            item.ActualCompressionMethod = m_CompressionMethod;

            item.Signature = this.CentralDirSignature();  // header signature 

            // Same signature test as in WriteModifiedItem selects the entry's extract version.
            item.ExtractVersion =
                m_CurrentItemsHandler.endRecord.Signature == ZipEndOfCentralDirSignature() ? (ushort)0x4114 : (ushort)0x0014;

            item.VersionMadeBy = 0x0014;
            // Any non-empty archive password marks the entry encrypted through bit 0; directories
            // clear it again below.
            if (this.m_Password != "")
                item.SetBit(0);

            item.EncryptionAlgorithm = EncryptionAlgorithm;
            // All-ones placeholder until compression fills in the real CRC; AES entries store 0.
            item.CRC32 = 0xFFFFFFFF;
            // ignore crc if wrapped with WinZip AES
            if (EncryptorFactory.IsAes(this.EncryptionAlgorithm)) item.CRC32 = 0;
            if (isDirectory)
            {
                item.ActualCompressionMethod = (ushort)CompressionMethod.None;
                item.CRC32 = 0;
                // A directory has no data, so no encryption header: it is not marked encrypted.
                item.GeneralPurposeFlag = (ushort)(item.GeneralPurposeFlag & ~1);
                item.SetBit(1);
            }
        }

        internal override ArchiveItem CreateArchiveItem()
        {
            return new ArchiveItem(this);
        }

        internal override CentralDirectoryItem CreateCentralDirectoryItem()
        {
            return new ZipEntry();
        }

        internal override void CopyItemInfo(ArchiveItem archiveItem, CentralDirectoryItem fileItem)
        {
            ((ZipEntry)fileItem).UpdateProperties(archiveItem, m_StoreFileTime);
        }

        internal virtual void CopyItemInfo(FileInfoBase fileInfo, CentralDirectoryItem fileItem)
        {
            ((ZipEntry)fileItem).UpdateProperties(fileInfo, m_StoreFileTime);
        }

        /// <summary>
        /// After the base update, shifts the source's three timestamps by the time offset between
        /// the source file system and this archive and stores them as Windows FILETIME values in
        /// the NTFS-times extra field, updating an existing field or adding one.
        /// </summary>
        internal override void UpdateItemTimes(FileInfoBase fileInfo, CentralDirectoryItem fileItem)
        {
            base.UpdateItemTimes(fileInfo, fileItem);
            ZipEntry zipItem = (ZipEntry)fileItem;
            // Time information
            TimeSpan offset = FileSystem.CalculateTimeDiff(fileInfo.FileSystem, this);
            if (this.m_StoreFileTime)
            {
                CompressorExtraFieldNTFSTimes field = zipItem.ExtraFields.GetExtraField(10) as CompressorExtraFieldNTFSTimes;
                if (field != null)
                {
                    field.FileCreationTime = (fileInfo.CreationTime + offset).ToFileTime();
                    field.FileLastAccessTime = (fileInfo.LastAccessTime + offset).ToFileTime();
                    field.FileModificationTime = (fileInfo.LastWriteTime + offset).ToFileTime();
                }
                else
                    zipItem.ExtraFields.AddExtraField(new CompressorExtraFieldNTFSTimes(
                        (long)(fileInfo.LastWriteTime + offset).ToFileTime(),
                        (long)(fileInfo.LastAccessTime + offset).ToFileTime(),
                        (long)(fileInfo.CreationTime + offset).ToFileTime()), zipItem);
            }
        }
        /// <summary>
        /// Closes any open volume first so only one volume file is held open at a time.
        /// </summary>
        internal void OpenArchiveFile(string fileName)
        {
            if (m_mainStream != null)
                m_mainStream.Close();
            m_mainStream = new FileStream(fileName, m_fileMode, m_fileAccess, m_fileShareMode);
            m_CurrentVolumeFileName = fileName;
        }
        /// <summary>
        /// Rewrites fileName into the name of volume volNumber, or of the base archive when
        /// volNumber is -1. For "backup.zip": Spanning with numbered names gives "backup_003.zip"
        /// for index 2; Splitting without numbers gives "backup.Z03", and index 0 with needExe
        /// gives "backup.exe". With -1 and needExe, Splitting renames to "backup.ZIP".
        /// </summary>
        internal void ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref string fileName, int volNumber)
        {
            string dir = DiskFileSystem.Default.GetDirectoryName(fileName);
            if (dir != "")
                dir += DiskFileSystem.Default.DirectorySeparators[0].ToString();
            string backupfileExtension = FileSystemPath.GetExtension(fileName);
            string backupfileName = DiskFileSystem.Default.GetFileName(fileName);
            backupfileName = backupfileName.Substring(0, (backupfileName.Length - backupfileExtension.Length));
            // The exe extension is wanted when a stub is configured, the name already ends in
            // .exe, or a loaded directory has a nonzero cdHeaderOffset.
            bool needExe = (m_centralDirectory != null && m_CurrentItemsHandler.cdHeaderOffset != 0)
                         || SfxStubFileName != "" || this.IsSfxStub(fileName);
            if (volNumber != -1)
            {
                if (this.m_SpanningMode == SpanningMode.Spanning)
                {
                    if (needExe)
                        backupfileExtension = ".exe";
                    if (m_VolumeSettings.VolumeNumberInFileName)
                        fileName = dir + backupfileName + "_" + string.Format("{0:000}", (volNumber + 1)) + backupfileExtension;
                    else
                        fileName = dir + backupfileName + backupfileExtension;
                }
                else if (this.m_SpanningMode == SpanningMode.Splitting)
                {
                    if (volNumber == 0 & needExe)
                        fileName = dir + backupfileName + ".exe";
                    else
                    {
                        if (m_VolumeSettings.VolumeNumberInFileName)
                            fileName = dir + backupfileName + "_" + string.Format("{0:000}", (volNumber + 1)) + backupfileExtension;
                        else
                        {
                            if (m_CompressionMethod < 0xFC)
                                fileName = dir + backupfileName + ".Z" + string.Format("{0:00}", (volNumber + 1));
                            else
                                fileName = dir + backupfileName + ".F" + string.Format("{0:00}", (volNumber + 1));
                        }
                    }

                }
                return;
            }

            if (needExe && (m_SpanningMode == SpanningMode.Splitting))
            {
                if (m_CompressionMethod < 0xFC)
                    backupfileExtension = ".ZIP";
                else
                    backupfileExtension = ".ZF";
                fileName = dir + backupfileName + backupfileExtension;
            }
        }

        /// <summary>
        /// Spanning reports a fixed 1,000,000,000 bytes so free space never limits it; otherwise
        /// free space is read from the drive root taken up to the first separator, so "D:\x\a.zip"
        /// queries "D:\".
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal long GetAvailableDriveSpacePlusCurrentBufferLength(string fileName)
        {

            if (this.SpanningMode == ComponentPro.Compression.SpanningMode.Spanning)
                return 1000000000L;
            var index = fileName.IndexOfAny(DirectorySeparators);
            var vol = new DriveInfo(fileName.Substring(0, index + 1));
            return vol.AvailableFreeSpace;
        }
        internal long ArchiveData(byte[] block, long data_len, ref Stream outputStream, ref int volNo)
        {
            return ArchiveData(block, data_len, ref outputStream, ref volNo, -1);
        }

        /// <summary>
        /// Writes block to the output; multi-volume output is written volume by volume. Each pass
        /// allows min(free space, space left under the volume's size limit, if set) and moves to
        /// the next volume whenever data remains. With a 1000-byte limit, 900 used and 250 to
        /// write, 100 bytes go here and 150 to the next volume. Returns the bytes written, which is
        /// short when space goes negative.
        /// </summary>
        internal virtual long ArchiveData(byte[] block, long data_len, ref Stream outputStream, ref int volNo, int extraLen)
        {

            long actualLenToWrite;
            if (m_SpanningMode != ComponentPro.Compression.SpanningMode.None)
            {
                actualLenToWrite = 0;
                var IsWriteToStreamLocal = (outputStream is System.IO.FileStream);
                while (actualLenToWrite < data_len)
                {
                    var blockSize = GetAvailableDriveSpacePlusCurrentBufferLength(this.m_CurrentVolumeFileName);
                    // GetVolumeSize returns -1 for no limit, checked below before this value is
                    // used.
                    var remainingVolumeSpace = this.m_VolumeSettings.GetVolumeSize(volNo) - outputStream.Length;
                    if (this.m_VolumeSettings.GetVolumeSize(volNo) != -1)
                        blockSize = Math.Min(blockSize, remainingVolumeSpace);
                    if (blockSize < 0)
                        break;
                    // With extraLen -1 data may be split anywhere; otherwise the remainder plus
                    // extraLen must fit entirely, or nothing is written and the loop moves to a
                    // new volume.
                    if ((extraLen == -1) || (((data_len - actualLenToWrite) + extraLen) <= blockSize))
                    {
                        if (Math.Min((data_len - actualLenToWrite), blockSize) > 0)
                        {
                            var dataLen = Math.Min((data_len - actualLenToWrite), blockSize);
                            outputStream.Write(block, (int)actualLenToWrite, (int)dataLen);
                            actualLenToWrite += dataLen;
                        }
                    }
                    // Spanned file volumes are flushed before a possible switch so their data is
                    // on disk when the next volume is requested.
                    if (IsWriteToStreamLocal && (this.SpanningMode == ComponentPro.Compression.SpanningMode.Spanning))
                        outputStream.Flush();
                    if (actualLenToWrite < data_len)
                    {
                        ++volNo;
                        // maxVolNo -1 here; the new volume becomes m_mainStream and replaces
                        // outputStream for the caller.
                        SeekVolume(false, false, volNo, -1);
                        outputStream = m_mainStream;
                        IsWriteToStreamLocal = (outputStream is System.IO.FileStream);
                    }
                }
            }
            else
            {
                outputStream.Write(block, 0, (int)data_len);
                actualLenToWrite = data_len;
            }
            return actualLenToWrite;
        }

        internal long ArchiveData(Stream inputStream, ref Stream outputStream, ref int volNo)
        {
            return ArchiveData(inputStream, ref outputStream, ref volNo, -1, -1);
        }

        internal long ArchiveData(Stream inputStream, ref Stream outputStream, ref int volNo, long dataLen)
        {
            return ArchiveData(inputStream, ref outputStream, ref volNo, dataLen, -1);
        }

        /// <summary>
        /// Copies from inputStream in chunks of up to 64 KiB through m_BlockArchiving, sending each
        /// through the byte form of ArchiveData; dataLen -1 means everything from the current
        /// position to the end. Requires InitializeBuffers to have run.
        /// </summary>
        internal virtual long ArchiveData(Stream inputStream, ref Stream outputStream, ref int volNo, long dataLen, int extraLen)
        {
            long thisRead;
            long isAvailableLen;
            int len;
            if (dataLen == -1)
            {
                isAvailableLen = inputStream.Length - inputStream.Position;
                len = 0x10000;
            }
            else
            {
                isAvailableLen = dataLen;
                len = (int)Math.Min(dataLen, 0x10000);
            }
            long totalWrittenLen = 0;
            while (totalWrittenLen < isAvailableLen)
            {
                thisRead = inputStream.Read(m_BlockArchiving, 0, len);
                totalWrittenLen += ArchiveData(this.m_BlockArchiving, thisRead, ref outputStream, ref volNo, extraLen);
            }

            return totalWrittenLen;
        }

        internal void WriteArchiveData(byte[] block, long dataLen, ref Stream outputStream, ref int volNo)
        {
            WriteArchiveData(block, dataLen, ref outputStream, ref volNo, -1);
        }

        internal virtual void WriteArchiveData(byte[] block, long dataLen, ref Stream outputStream, ref int volNo, int extraLen)
        {
            // Turns a short write, such as negative remaining space, into an OperationFailed
            // ZipException.
            if (ArchiveData(block, dataLen, ref outputStream, ref volNo, extraLen) != dataLen)
                throw new ZipException("Cannot write to stream.", ZipExceptionStatus.OperationFailed);
        }

        /// <summary>
        /// Any write exception raises DiskFull with volume -1, rewinds to the starting position and
        /// tries the same block again. This repeats until a write succeeds or the handler cancels.
        /// Cancelling sets m_canceled and returns false.
        /// </summary>
        internal bool WriteBlock(byte[] block, int startPos, int count, Stream outputStream)
        {
            bool isError = true;
            bool actCancel = false;
            // The starting position is saved so each retry rewrites the same span instead of
            // appending after a partial write.
            long pos = outputStream.Position;
            string filename = FileName;

            do
            {
                try
                {
                    isError = false;
                    outputStream.Write(block, startPos, count);
                    return true;
                }
                catch
                {
                    isError = true;
                }
                if (isError)
                    OnDiskFull(-1, ref filename, ref actCancel);
                if (isError && !actCancel)
                    outputStream.Position = pos;
            } while (isError && !actCancel);
            if (actCancel)
                m_canceled = true;
            return !isError;
        }

        /// <summary>
        /// Makes m_mainStream the requested volume. When creating, it closes the current file, asks
        /// for a blank volume until one has enough free space, and opens it. When reading an
        /// existing archive, it asks for the existing volume only if the number differs from
        /// m_CurrentVolumeNo. A cancelled request throws CannotOpenFile. Single-file archives just
        /// open FileName if nothing is open.
        /// </summary>
        internal void SeekVolume(bool skipBlank, bool parseFormat, int volumeNumber, int maxVolNo)
        {
            string fileName = string.Empty;
            if (SpanningMode != ComponentPro.Compression.SpanningMode.None)
            {
                System.Exception ex = null;
                bool cancel = false;
                if (m_fileMode == FileMode.Create ||
                    m_fileMode == FileMode.CreateNew ||
                    (m_fileMode == FileMode.OpenOrCreate
                     && !DiskFileSystem.Default.FileExists(FileName)))
                {
                    if (m_mainStream != null)
                    {
                        m_mainStream.Close();
                        m_mainStream = null;
                    }
                    // Free space at or below BlockSize, or below a set preferred volume size,
                    // raises DiskFull and asks again; for example a 2,000,000-byte preferred size
                    // with 1,000,000 bytes free keeps prompting until space is made or the handler
                    // cancels.
                    long preferedVolSize = m_VolumeSettings.GetVolumeSize(volumeNumber);
                    do
                    {
                        try
                        {
                            fileName = FileName; // backup archive file name
                            OnBlankVolumeRequested(volumeNumber, ref fileName, ref cancel);
                            long availSpaceWithCurrentBufferLen = GetAvailableDriveSpacePlusCurrentBufferLength(fileName);
                            if (availSpaceWithCurrentBufferLen <= BlockSize ||
                                (preferedVolSize > 0 &&
                                availSpaceWithCurrentBufferLen < preferedVolSize))
                                OnDiskFull(volumeNumber, ref fileName, ref cancel);
                            else
                                break;
                        }
                        catch (System.Exception e)
                        {
                            // Any exception, from a handler or the drive query, stops the loop and
                            // becomes the inner exception of the thrown ZipException.
                            cancel = true;
                            ex = e;
                        }
                    } while (!cancel);
                    if (!cancel)
                        OpenArchiveFile(fileName);
                }
                else
                {
                    // An existing archive is being extended...
                    string backupFileName = fileName;
                    if (m_CurrentVolumeNo != volumeNumber)
                    {
                        do
                        {
                            fileName = this.FileName;
                            cancel = true;
                            // Volume 0 or skipBlank set the event's isSpanning flag; the last
                            // volume or parseFormat set moveForward, which makes the suggested
                            // name the base archive name.
                            OnExistingVolumeRequested(volumeNumber, skipBlank || volumeNumber == 0, parseFormat || volumeNumber == maxVolNo, ref fileName, ref cancel);
                            if (!cancel)
                            {
                                if (fileName == backupFileName && m_SpanningMode != ComponentPro.Compression.SpanningMode.Spanning)
                                    break;
                                // A missing file is only acceptable in Create mode; otherwise the
                                // request loop runs again until the handler cancels.
                                if ((DiskFileSystem.Default.FileExists(fileName) || m_fileMode == FileMode.Create))
                                {
                                    OpenArchiveFile(fileName);
                                    // Only an actually opened volume updates m_CurrentVolumeNo,
                                    // keeping it in step with m_mainStream.
                                    m_CurrentVolumeNo = volumeNumber;
                                    break;
                                }
                            }
                        } while (!cancel);
                    }
                }
                if (cancel)
                {
                    throw new ZipException(string.Format("The opening or creation operation of spanning/splitting archive '{0}' has been cancelled or the requested volume file '{1}' does not exist.",
                        FileName, fileName), ZipExceptionStatus.CannotOpenFile, ex);
                }
            }
            else
            {
                if (m_mainStream == null)
                    OpenArchiveFile(FileName);
            }
        }



        internal bool IsSfxStub(string fileName)
        {
            // Case-insensitive test on the extension alone, so "setup.EXE" counts as a stub.
            return System.IO.Path.GetExtension(fileName).ToLower().Equals(".exe");
        }

        /// <summary>
        /// Opens the archive's base (last) volume and loads the directory, resetting
        /// m_CurrentVolumeNo to 0 so SeekVolume sees the request for volume -1 as a change. The
        /// loop repeats while loading fails and the archive is multi-volume; in single-file mode it
        /// runs once.
        /// </summary>
        internal void GetItemsArray()
        {
            m_centralDirectory = null;
            do
            {
                m_CurrentVolumeNo = 0;
                SeekVolume(this.m_VolumeSettings.m_SkipEmptyLastVolume,
                    !this.m_VolumeSettings.m_SkipEmptyLastVolume, -1, -1);
                m_centralDirectory = ReadCentralDirectory(m_mainStream, false);
                m_CurrentItemsHandler.LoadArchive();
                DetermineSpanningType();
            } while (!m_CurrentItemsHandler.LoadArchive() &&
                     (this.m_SpanningMode != ComponentPro.Compression.SpanningMode.None));

        }

        /// <summary>
        /// Used when the archive name ends in .exe: first tries volume 0, where a stub archive
        /// keeps its directory, and falls back to the base-volume loop when that fails.
        /// </summary>
        internal void LocateEndOfCentralDir()
        {
            SeekVolume(true, false, 0, -1);
            m_centralDirectory = ReadCentralDirectory(m_mainStream, false);
            if (!m_CurrentItemsHandler.LoadArchive())
            {
                do
                {
                    m_CurrentVolumeNo = 0;
                    SeekVolume(false, true, -1, -1);
                    m_centralDirectory = ReadCentralDirectory(m_mainStream, false);
                } while (!m_CurrentItemsHandler.LoadArchive() &&
                         (this.m_SpanningMode != ComponentPro.Compression.SpanningMode.None));
            }
        }



        /// <summary>
        /// Disk number 0, or no end record found (a damaged archive), means a single file. Otherwise
        /// split naming is tried with both settings of
        /// VolumeNumberInFileName; if neither file exists, the setting is restored and spanning is
        /// assumed.
        /// </summary>
        internal void DetermineSpanningType()
        {
            if (!m_CurrentItemsHandler.LoadArchive() || m_CurrentItemsHandler.endRecord.DiskNumber == 0)
                m_SpanningMode = ComponentPro.Compression.SpanningMode.None;
            else
            {
                m_SpanningMode = ComponentPro.Compression.SpanningMode.Splitting;
                string fn = FileName;
                // Formats the name of the volume before the one holding the end record; with
                // DiskNumber 2 that is index 1, such as "backup_002.zip" or "backup.Z02", and its
                // existence confirms splitting.
                ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref fn, (int)m_CurrentItemsHandler.endRecord.DiskNumber - 1);

                if (!DiskFileSystem.Default.FileExists(fn))
                {
                    // Tries the other naming scheme before giving up on splitting.
                    m_VolumeSettings.VolumeNumberInFileName = !m_VolumeSettings.VolumeNumberInFileName;
                    fn = FileName;

                    ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref fn, (int)m_CurrentItemsHandler.endRecord.DiskNumber - 1);
                    if (!DiskFileSystem.Default.FileExists(fn))
                    {
                        m_VolumeSettings.VolumeNumberInFileName = !m_VolumeSettings.VolumeNumberInFileName;
                        m_SpanningMode = ComponentPro.Compression.SpanningMode.Spanning;
                    }
                }
            }
        }

        /// <summary>
        /// Allocates buffers and then either starts a new archive (in memory, or on a fresh file or
        /// first volume) or opens an existing one, locating its directory, rejecting damage unless
        /// OpenCorruptedArchives is set, detecting the spanning type and hooking each entry's
        /// extra-field request. Sets m_opened at the end.
        /// </summary>
        internal override void CreateFileStream()
        {
            InitializeBuffers();
            if (m_fileMode == FileMode.Create || (m_fileMode == FileMode.OpenOrCreate && !DiskFileSystem.Default.FileExists(FileName) || m_inMemoryArchive))
            {
                if (m_inMemoryArchive)
                {
                    m_mainStream = new MemoryStream();
                    m_centralDirectory = ReadCentralDirectory(m_mainStream, true);
                }
                else
                {
                    SeekVolume(m_VolumeSettings.m_SkipEmptyLastVolume, !m_VolumeSettings.m_SkipEmptyLastVolume, -1, -1);
                    m_centralDirectory = ReadCentralDirectory(m_mainStream, true);
                }
            }
            else
            {
                // -2 matches no real volume number, so the first volume request always opens a
                // file.
                m_CurrentVolumeNo = -2;
                if (IsSfxStub(FileName))
                    LocateEndOfCentralDir();
                else
                    GetItemsArray();
                if (!m_CurrentItemsHandler.LoadArchive() && !m_OpenCorruptedArchives)
                {
                    // The stream is only closed when this object opened it; a caller's stream is
                    // left open.
                    if (m_isStreamCreated == false)
                    {
                        m_mainStream.Close();
                        m_mainStream = null;
                    }
                    throw new ZipException(string.Format("Archive '{0}' is damaged.", FileName), ZipExceptionStatus.CannotOpenFile);
                }
                else
                {
                    DetermineSpanningType();

                    // The full directory is read before handlers are attached, so every entry gets
                    // the subscription.
                    m_CurrentItemsHandler.EnsureCentralDirectoryRead();

                    for (int i = 0; i < m_CurrentItemsHandler.ItemsArray.Count; i++)
                        ((ZipEntry)m_CurrentItemsHandler.ItemsArray[i]).LocalHeaderExtraFieldsNeeded += On_GetLocalHeaderExtraFields;
                }
            }
            m_opened = true;
        }

        internal virtual void OnBlankVolumeRequested(int volNumber, ref string volumeFileName, ref bool cancel)
        {
            // Negative volume numbers are reported as the first volume; the event's number is
            // 1-based, so index 0 is shown as 1.
            if (volNumber < 0)
                volNumber = 0;
            ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref volumeFileName, volNumber);
            BlankVolumeRequestedEventArgs eventArgs = new BlankVolumeRequestedEventArgs(AsyncOperation, volNumber + 1, volumeFileName);
            OnBlankVolumeRequested(eventArgs);
            volumeFileName = eventArgs.VolumeFileName;
            cancel = eventArgs.Cancel;
        }

        internal virtual void OnExistingVolumeRequested(int volumeNumber, bool isSpanning, bool moveForward,
                                                    ref string volumeFileName, ref bool cancel)
        {
            ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref volumeFileName, moveForward ? -1 : volumeNumber);
            ExistingVolumeRequestedEventArgs eventArgs = new ExistingVolumeRequestedEventArgs(AsyncOperation, volumeNumber + 1, volumeFileName, isSpanning, moveForward);
            OnExistingVolumeRequested(eventArgs);

            volumeFileName = eventArgs.VolumeFileName;
            // A chosen file that does not exist counts as cancel unless the archive is being
            // created.
            cancel = eventArgs.Cancel || (!DiskFileSystem.Default.FileExists(volumeFileName) && (m_fileMode != FileMode.Create));
        }

        internal virtual void OnDiskFull(int volumeNumber, ref string volumeFileName, ref bool cancel)
        {
            // Event volume numbers are 1-based; WriteBlock passes -1, which reaches handlers as 0.
            DiskFullEventArgs eventArgs = new DiskFullEventArgs(AsyncOperation, volumeNumber + 1, volumeFileName);
            OnDiskFull(eventArgs);
            volumeFileName = eventArgs.VolumeFileName;
            cancel = eventArgs.Cancel;
        }

        #region Methods
        /// <summary>
        /// Sets the <see cref="ArchiveItem.Comment">file comment</see> in archive on given file.
        /// </summary>
        /// <param name="fileInfo">A <see cref="ArchiveItem" /> object that represents the file on which to set the comment. Cannot be <strong>null</strong>.</param>
        /// <param name="comment">The comment.</param>
        /// <seealso cref="ArchiveItem.Comment" />
        public void SetFileComment(ArchiveItem fileInfo, string comment)
        {
            if (fileInfo == null)
                throw new ArgumentNullException("fileInfo");
            SetFileComment(fileInfo.FullName, comment);
        }

        /// <summary>
        /// Sets the <see cref="ArchiveItem.Comment">file comment</see> in archive on given file.
        /// </summary>
        /// <param name="archiveItemPath">The path of the <see cref="ArchiveItem" /> on which to set the comment.</param>
        /// <param name="comment">The comment.</param>
        public void SetFileComment(string archiveItemPath, string comment)
        {
            // The entry is looked up before the open and read-only checks, so a missing path
            // throws FileSystemItemNotFoundException first.
            ValidatePath(archiveItemPath, "archiveItemPath");
            ZipEntry fileItem = (ZipEntry)GetCentralDirItem(archiveItemPath);
            if (fileItem == null)
                throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
            CheckOpened();
            CheckReadOnlyMode();
            BeginUpdate();
            try
            {
                fileItem.Comment = comment;
                // An entry already pending, for example as an Add, keeps its operation; only
                // untouched entries are marked as comment-only changes.
                if (!fileItem.IsModified)
                {
                    fileItem.IsModified = true;
                    fileItem.Operation = ItemOperation.Comment;
                }
                EndUpdate();
            }
            catch
            {
                // Any failure discards the pending batch before rethrowing.
                CancelUpdate();
                throw;
            }
        }

        /// <summary>
        /// Sets the file comments in archive on all file entries matching the given search condition.
        /// </summary>
        /// <param name="searchCondition">A search condition for searching the files to be updated.</param>
        /// <param name="comment">The comment</param>
        public void SetMultipleFilesComment(SearchCondition searchCondition, string comment)
        {
            // Stops at the first cancellation check that succeeds; directories are skipped because
            // only file entries take comments here.
            FileInfoCollection files = ListAll(searchCondition);
            for (int i = 0; i < files.Count; i++)
            {
                ArchiveItem f = (ArchiveItem)files[i];
                if (IsCanceling())
                    break;
                if (f.IsFile)
                    SetFileComment(f, comment);
            }
        }

        /// <summary>
        /// Sets the file comments in archive on all <see cref="ArchiveItem.IsFile">file</see> entries matching the given search pattern.
        /// </summary>
        public void SetMultipleFilesComment(string searchPattern, string comment)
        {
            this.SetMultipleFilesComment(new NameSearchCondition(searchPattern), comment);
        }

        #endregion Methods

        /// <summary>
        /// Adds a directory entry unless one with the resolved path already exists, in which case
        /// null is returned. Missing source times (MinValue) fall back to now; the entry is
        /// initialised as a directory, stamped with the item's properties, marked Add and tied to
        /// the progress item inside an update batch. Returns the resolved path.
        /// </summary>
        internal override string CreateDirectoryItem(string directoryName, ProgressFileItem item, AsyncOperation asyncOp)
        {
            directoryName = BuildCurrentDirectoryPath(directoryName);
            ZipEntry fileInfo = (ZipEntry)m_centralDirectory.ItemsArray.Find(directoryName);
            if (fileInfo != null)
                return null;
            FileInfoBase sourceFileInfo = item != null ? item.SourceFileInfo : null;
            ArchiveItem archiveDir = new ArchiveItem(this);
            DateTime currentTime = DateTime.Now;
            archiveDir.m_creationTime = (sourceFileInfo != null && sourceFileInfo.CreationTime != DateTime.MinValue) ?
                sourceFileInfo.CreationTime : currentTime;
            archiveDir.SetModificationTime((sourceFileInfo != null && sourceFileInfo.LastWriteTime != DateTime.MinValue) ?
                sourceFileInfo.LastWriteTime : currentTime);

            archiveDir.m_lastAccessTime = (sourceFileInfo != null && sourceFileInfo.LastAccessTime != DateTime.MinValue) ?
                sourceFileInfo.LastAccessTime : currentTime;
            archiveDir.m_attributes = FileAttributes.Directory;
            archiveDir.UpdateFullName(directoryName);
            archiveDir.m_length = 0;
            BeginUpdate();
            fileInfo = new ZipEntry();
            m_centralDirectory.ItemsArray.Add(fileInfo);
            InitializeItem(fileInfo, true);
            fileInfo.UpdateProperties(archiveDir, m_StoreFileTime);
            fileInfo.Operation = ItemOperation.Add;
            fileInfo.ExternalAttributes = FileAttributes.Directory;
            fileInfo.ProgressFileItem = item;
            EndUpdate();
            return directoryName;
        }

        /// <summary>
        /// Returns the entries of the archive matching the given search condition.
        /// </summary>
        public override ArchiveItemCollection ListAll(SearchCondition searchCondition)
        {
            // Entries with empty names are never listed; a null condition lists every other entry,
            // and matching uses "/" as the separator.
            int i = 0;
            ArchiveItemCollection items = new ArchiveItemCollection();
            for (; i < m_centralDirectory.ItemsArray.Count; i++)
            {
                ArchiveItem fi = ((ZipEntry)m_centralDirectory.ItemsArray[i]).AsArchiveItem(this, null);
                if (fi.Name.Length > 0)
                {
                    if (searchCondition == null || searchCondition.Matches(fi, "/", MatchOptions.Default) == MatchResult.Yes)
                        items.Add(fi);
                }
            }
            return items;
        }

        /// <summary>
        /// Transfers the data of an archive entry to the given stream.
        /// </summary>
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
        {
            // Extracts one entry into output: seeking inside entry data is rejected, the entry's
            // start volume is opened and its local header located, then ArchiveFileData_Split does
            // the work. A -2 result throws DecompressionFailed unless cancelled or
            // ExtractCorruptedFiles is set, in which case -2 is returned.
            CheckOpened();
            if (currentProgressFileItem.SourceOffset > 0)
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            ArchiveItem sourceFile = currentProgressFileItem.SourceFileInfo as ArchiveItem;
            if (sourceFile == null)
                throw new ArgumentException("Invalid ZIP file info.", "sourceFile");
            ZipEntry item = (ZipEntry)GetCentralDirItem(sourceFile.FullName);
            if (item == null)
                throw new FileSystemItemNotFoundException(sourceFile);
            m_canceled = false;
            uint lastDiskNumber;
            if (m_CurrentItemsHandler.isZip64)
                lastDiskNumber = m_CurrentItemsHandler.zip64Locator.TotalNumberOfDisks - 1;
            else
                lastDiskNumber = m_CurrentItemsHandler.endRecord.DiskNumber;
            uint diskStartNumber = item.DiskStartNumber;
            SeekVolume(false, false, (int)diskStartNumber, (int)lastDiskNumber);
            m_mainStream.Position = item.RelativeLocalHeaderOffset;
            long result = ArchiveFileData_Split(m_mainStream, output, item, forComparison, currentProgressFileItem);
            if (result == -2 && !m_canceled && !m_ExtractCorruptedFiles)
                throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
            return result;
        }

        internal override void CheckReadOnlyMode()
        {
            // Only archives opened from existing multi-volume files are read-only; a multi-volume
            // archive being created can still be changed.
            if (m_OpenedExistingArchive && m_SpanningMode != ComponentPro.Compression.SpanningMode.None)
                throw new ZipException("Modification of a Split/Spanned Archive is not allowed.", ZipExceptionStatus.InvalidOperation);
        }

        /// <summary>
        /// Gets the current volume file name.
        /// </summary>
        /// <value>The current volume file name.</value>
        public string CurrentVolumeFileName
        {
            get { return m_CurrentVolumeFileName; }
        }

        /// <summary>
        /// Gets the current volume number.
        /// </summary>
        /// <value>The current volume number.</value>
        public int CurrentVolumeNumber
        {
            get { return m_CurrentVolumeNo; }
        }

        /// <summary>
        /// True to store file entries' timestamps during file compression and creation.
        /// </summary>
        public bool StoreFileTime
        {
            get { return m_StoreFileTime; }
            set { m_StoreFileTime = value; }
        }

        /// <summary>
        /// True to store file entries' names in Unicode (UTF-8).
        /// </summary>
        public bool StoreUnicodeName
        {
            get { return m_StoreUnicodeName; }
            set { m_StoreUnicodeName = value; }
        }

        /// <summary>
        /// Gets or sets whether to use Zip64 extensions when creating a new Zip archive.
        /// </summary>
        /// <value>One of the values of <see cref="Zip64Mode" />. The default value is <see cref="Zip64Mode.Auto" />.</value>
        /// <remarks>Zip64 extensions allow to create an archive that contains a file or entire archive
        /// with a size greater than 4 GB.
        /// </remarks>
        public Zip64Mode Zip64Mode
        {
            get { return m_Zip64Mode; }
            set { m_Zip64Mode = value; }
        }

        /// <summary>
        /// Gets or sets the encryption algorithm of all subsequent creating/adding/updating operations. This property affects the way that
        /// the items are to be encrypted.
        /// </summary>
        /// <value>One of the values of <see cref="EncryptionAlgorithm"/>.
        /// The default value is <see cref="EncryptionAlgorithm">EncryptionAlgorithm.None</see>.</value>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return m_EncryptionAlgorithm; }
            set { m_EncryptionAlgorithm = value; }
        }

        /// <summary>
        /// Gets or sets the spanning mode when an archive is created. This property determines whether an archive will be
        /// split into multiple volume files.
        /// </summary>
        /// <value>One of the values of <see cref="SpanningMode"/>.
        /// The default value is <see cref="SpanningMode">SpanningMode.None</see>.</value>
        /// <remarks>
        /// Use <see cref="VolumeSettings" /> to define more settings of multi-volume archive properties.
        /// </remarks>
        /// <seealso cref="VolumeSettings" />
        public SpanningMode SpanningMode
        {
            get { return m_SpanningMode; }
            // Spanning mode cannot change while an archive is open, because volume naming and
            // streams depend on it.
            set { if (Opened) throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation); m_SpanningMode = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="CompressionLevel">compression level</see> of all
        /// subsequent creating/adding/updating operations.
        /// The <see cref="CompressionLevel"/> and <see cref="CompressionMode"/> properties are equivalent.
        /// </summary>
        public CompressionLevel CompressionLevel
        {
            get { return m_CompressionLevelCurrent; }
            set
            {
                m_CompressionLevelCurrent = value;
                // Setting the level also derives the 0–9 mode and may force the stored method when
                // that mode is 0.
                m_CompressionModeCurrent = ZipIntUtil.CalculateCompressionLevel(value);
                UpdateCompressionMethod();
            }
        }

        /// <summary>
        /// Gets or sets the compression method of all subsequent creating/adding/updating operations. This property affects the way that
        /// the files will be compressed.
        /// </summary>
        /// <value>One of the values of <see cref="CompressionMethod"/>.
        /// The default value is <see cref="CompressionMethod.Deflate"/>.</value>
        public CompressionMethod CompressionMethod
        {
            get { return (CompressionMethod)m_CompressionMethod; }
            set
            {
                m_CompressionMethod = (ushort)value;
            }
        }



        /// <summary>
        /// Gets or sets the compression mode (0 to 9) of all
        /// subsequent creating/adding/updating operations. 
        /// The <see cref="CompressionLevel"/> and <see cref="CompressionMode"/> properties are equivalent.
        /// </summary>
        public byte CompressionMode
        {
            get { return m_CompressionModeCurrent; }
            set
            {
                // Values above 9 throw; 0 forces the stored method through
                // UpdateCompressionMethod.
                if (value > 9)
                    throw new ZipException("Invalid compression mode.", ZipExceptionStatus.InvalidOperation);
                m_CompressionModeCurrent = value;
                m_CompressionLevelCurrent = ZipIntUtil.CompressionLevelFromCompressionMode(value);
                UpdateCompressionMethod();
            }
        }

        /// <summary>
        /// Gets the volume-based settings.
        /// </summary>
        public VolumeSettings VolumeSettings
        {
            get { return m_VolumeSettings; }
        }

        /// <summary>
        /// Gets or sets self-extraction stub executable (SFX) file name.
        /// SFX feature attaches a self extraction stub to an archive therefore the
        /// file is extractable when it is redistributed.
        /// </summary>
        /// <remarks>
        /// Define <see cref="SfxStubFileName" /> and call <see cref="CreateSfx(string)" /> method to make
        /// an SFX archive.
        /// </remarks>
        public string SfxStubFileName
        {
            get { return m_SfxStubFileName; }
            set { m_SfxStubFileName = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }



        /// <summary>
        /// Gets or sets whether to open an archive if the archive has been corrupted or damaged.
        /// </summary>
        public bool OpenCorruptedArchives
        {
            get { return m_OpenCorruptedArchives; }
            set { m_OpenCorruptedArchives = value; }
        }

        /// <summary>
        /// True to extract files with corrupted data or files which cannot pass the CRC check.
        /// </summary>
        public bool ExtractCorruptedFiles
        {
            get { return m_ExtractCorruptedFiles; }
            set { m_ExtractCorruptedFiles = value; }
        }

        /// <summary>
        /// Gets or sets password for all subsequent creating/adding/updating operations.
        /// </summary>
        /// <remarks>
        /// <para>Setting the value to null or empty string
        /// means clearing the currently set password. When a password is set and
        /// <see cref="EncryptionAlgorithm"/> is <see cref="EncryptionAlgorithm">EncryptionAlgorithm.None</see>,
        /// PKWare traditional encryption is used.
        /// </para>
        /// </remarks>
        public string Password
        {
            get
            {
                return m_Password;
            }
            set
            {
                // Null becomes empty; a non-empty password with no algorithm selected switches to
                // PkzipClassic, while clearing the password leaves the algorithm as it is.
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                m_Password = value;
                if (value != "" && m_EncryptionAlgorithm == ComponentPro.Compression.EncryptionAlgorithm.None)
                    m_EncryptionAlgorithm = ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic;

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Zip"/> class.
        /// After the instance is created, an archive can be created or an existing archive
        /// can be opened in this instance by calling a <see cref="ArchiverBase.Open(String)" /> method.
        /// </summary>
        public Zip()
        {
            m_centralDirectory = null;
            m_mainStream = null;
            // Set through the property so mode and method are derived; method 8 is assigned
            // afterwards, so it stands whatever UpdateCompressionMethod did.
            this.CompressionLevel = ComponentPro.Compression.CompressionLevel.Medium;
            m_opened = false;
            m_ExtractCorruptedFiles = false;
            m_OpenCorruptedArchives = true;
            m_SpanningMode = ComponentPro.Compression.SpanningMode.None;
            m_VolumeSettings = new VolumeSettings();
            m_Password = string.Empty;
            SfxStubFileName = string.Empty;
            m_EncryptionAlgorithm = ComponentPro.Compression.EncryptionAlgorithm.None;
            m_CompressionMethod = 8;
            m_Zip64Mode = ComponentPro.Compression.Zip64Mode.Auto;
            m_StoreUnicodeName = true;
            m_StoreFileTime = true;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Zip" /> class and opens the specified archive.
        /// </summary>
        /// <param name="archiveFile">The path of archive to be opened.</param>
        public Zip(string archiveFile)
            : this()
        {
            Open(archiveFile);
        }

        /// <summary>
        /// Writes archive data to the archive file(s) and closes the archive in this instance, if any.
        /// </summary>
        public override void Close()
        {
            // FileName is captured before base.Close, because afterwards the last volume of a
            // newly created multi-volume archive is renamed to the base archive name (the name
            // formatted with -1) when it was written under a different name.
            string sFileNameTemp = FileName;
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None && m_AppendSfxToArchiveLen > 0 && m_OpenedExistingArchive)
                m_AppendSfxToArchiveLen = 0;
            base.Close();
            ReleaseBuffers(true);
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None
                && !string.IsNullOrEmpty(sFileNameTemp) && !string.IsNullOrEmpty(m_CurrentVolumeFileName)
                && m_CurrentVolumeFileName != sFileNameTemp
                && !m_OpenedExistingArchive)
            {
                string tempFileName = sFileNameTemp;
                ReformatCurrentVolumeFileNameBasedOnNameAndNumber(ref tempFileName, -1);
                AdjustFileAttributesBeforeDelete(tempFileName);
                System.IO.File.Move(m_CurrentVolumeFileName, tempFileName);
                m_CurrentVolumeFileName = tempFileName;
            }
        }


        /// <summary>
        /// Indicates whether the archive file is valid.
        /// </summary>
        /// <returns><strong>true</strong> if the archive file is valid; otherwise, <strong>false</strong>.</returns>
        /// <remarks>
        /// It verifies if archive header and the central directory are readable.
        /// </remarks>
        public bool IsValidArchiveFile()
        {
            // An open archive counts as valid. Otherwise the file is opened read-only and
            // exclusively, and is valid when the directory loads or can be read in full.
            // OpenCorruptedArchives is forced off during the check, then that flag,
            // m_centralDirectory and the stream are restored or closed. A missing file is invalid.
            if (!m_opened)
            {
                if (DiskFileSystem.Default.FileExists(FileName))
                {
                    m_mainStream = new FileStream(FileName, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                    try
                    {
                        m_centralDirectory = ReadCentralDirectory(m_mainStream, false);
                        bool oldOpenCorrArc = m_OpenCorruptedArchives;
                        m_OpenCorruptedArchives = false;
                        try
                        {
                            if (m_CurrentItemsHandler.LoadArchive())
                                return true;
                            try
                            {
                                m_CurrentItemsHandler.EnsureCentralDirectoryRead();
                                return true;
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        finally
                        {
                            m_OpenCorruptedArchives = oldOpenCorrArc;
                            m_centralDirectory = null;
                        }
                    }
                    finally
                    {
                        m_mainStream.Close();
                        m_mainStream = null;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the properties of the archive entry at the given path from the given <see cref="FileInfoBase" /> instance.
        /// </summary>
        internal override void UpdateItemInfo(FileInfoBase fileInfo, string path)
        {
            // Copies properties from fileInfo inside an update batch; an entry not yet modified is
            // marked as a LastWriteTime change, while one already pending keeps its operation.
            ZipEntry file = (ZipEntry)GetCentralDirItem(path);
            if (file == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(this, path, fileInfo.IsFile);
            BeginUpdate();
            try
            {
                file.UpdateProperties(fileInfo, m_StoreFileTime);
                if (!file.IsModified)
                {
                    file.IsModified = true;
                    file.Operation = ItemOperation.LastWriteTime;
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
        /// Sets the date and time a directory or file was last written to.
        /// </summary>
        /// <param name="path">The path of the file or directory.</param>
        /// <param name="lastWriteTime">The last write date and time that is applied.</param>
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            CheckOpened();
            ZipEntry file = (ZipEntry)GetCentralDirItem(path);
            if (file == null)
                throw new FileSystemItemNotFoundException(path);
            BeginUpdate();
            try
            {
                // Applied inside an update batch; any failure cancels the batch before rethrowing.
                file.UpdateLastWriteTime(lastWriteTime);
                if (!file.IsModified)
                {
                    file.IsModified = true;
                    // Metadata-only changes are recorded as FileNameChanged, the same as
                    // UpdateItemInfo.
                    file.Operation = ItemOperation.LastWriteTime;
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
        /// Creates a new archive or opens an existing archive based on a given '<see cref="System.IO.Stream" />' object.
        /// </summary>
        /// <param name="stream">A <see cref="System.IO.Stream" /> object that represents the archive to open or create. The stream has to be a random access stream.</param>
        /// <param name="create">
        /// Pass <strong>true</strong> to create a new archive based on the given stream.
        /// </param>
        /// <exception cref="ZipException">Multi-volume mode is enabled.</exception>
        public override void Open(Stream stream, bool create)
        {
            // Multi-volume mode is rejected for streams. Close runs first, then create truncates
            // the stream and FinishSave(true) writes an empty directory, while opening reads the
            // full directory. m_isStreamCreated is set, and CreateFileStream only closes
            // m_mainStream on damage when that flag is false.
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None)
                throw new ZipException("Multi-volume archive is not allowed for creating/opening archive in stream.", ZipExceptionStatus.InvalidOperation);
            Close();
            InitializeBuffers();
            m_isStreamCreated = true;
            if (create)
                stream.SetLength(0);
            m_centralDirectory = ReadCentralDirectory(stream, create);
            m_mainStream = stream;
            if (create)
            {
                this.m_CurrentItemsHandler.FinishSave(true);
            }
            else
            {
                this.m_CurrentItemsHandler.EnsureCentralDirectoryRead();
            }
            for (int i = 0; i < m_CurrentItemsHandler.ItemsArray.Count; i++)
                ((ZipEntry)m_CurrentItemsHandler.ItemsArray[i]).LocalHeaderExtraFieldsNeeded += On_GetLocalHeaderExtraFields;

            m_opened = true;
            m_curDir = "/";
        }

        /// <summary>
        /// Creates a self-extractable executable (SFX) by attaching the <see cref="SfxStubFileName" /> stub to the archive.
        /// </summary>
        /// <param name="sfxFileName">The path of the SFX file to create.</param>
        public void CreateSfx(string sfxFileName)
        {

            // Prepends the stub to the archive in a new file: stub bytes first, then the whole
            // archive, after which the directory is read back from the combined file and saved
            // with FinishSave(false). Requires a stub, no spanning, pending updates committed, an
            // archive without a stub, and m_mainStream at position 0.
            if (SfxStubFileName == "")
                throw new ZipException("Stub not specified.", ZipExceptionStatus.InvalidOperation);
            if (!DiskFileSystem.Default.FileExists(SfxStubFileName))
                throw new ZipException(string.Format("File '{0}' not found.",
                    SfxStubFileName), ZipExceptionStatus.FileNotFound);
            if (this.SpanningMode != ComponentPro.Compression.SpanningMode.None)
                throw new ZipException("Making SFX in conjunction with spanning mode enabled is not allowed.", ZipExceptionStatus.InvalidOperation);
            if (InUpdate)
                CommitUpdate();
            if (m_mainStream.Position != 0)
                throw new ZipException("Archive has been modified. To make an SFX archive, please make sure the archive has not been modified since it's opened.", ZipExceptionStatus.InvalidOperation);

            Stream srcStm = m_mainStream;
            Stream archiveStm = null;
            Stream sfxStm = null;
            try
            {
                archiveStm = new FileStream(SfxStubFileName, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                sfxStm = new FileStream(sfxFileName, FileMode.Create);
                bool alreadySfx;
                if (m_opened)
                {
                    srcStm = m_mainStream;
                    alreadySfx = m_CurrentItemsHandler.SfxStubExists();
                }
                else
                {
                    // Create another pair of stream and handler to avoid destroying current opened archive...
                    srcStm = new FileStream(FileName, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                    ArchiveInfo srcHandler = (ArchiveInfo)ReadCentralDirectory(srcStm, false);
                    srcHandler.EnsureCentralDirectoryRead();
                    alreadySfx = srcHandler.SfxStubExists();
                    srcStm.Position = 0;
                }
                if (alreadySfx)
                    throw new ZipException("Archive already has SFX stub.", ZipExceptionStatus.InvalidOperation);

                SaveProgressEventArgs e = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.SaveArchive, archiveStm.Length + srcStm.Length);
                ZipUtil.CopyStream(archiveStm, sfxStm, archiveStm.Length, m_saveProgress, this, e);

                // The source position is restored after copying so the open archive's stream is
                // left where it was.
                long pos = srcStm.Position;
                ZipUtil.CopyStream(srcStm, sfxStm, srcStm.Length, m_saveProgress, this, e);
                srcStm.Position = pos;
                ArchiveInfo sfxArchive = ((ArchiveInfo)ReadCentralDirectory(sfxStm, false));
                sfxArchive.EnsureCentralDirectoryRead();
                sfxArchive.FinishSave(false);
            }
            finally
            {
                if (!m_opened)
                    srcStm.Close();
                archiveStm.Close();
                sfxStm.Close();
            }
        }

        /// <summary>
        /// Tests the password of an entry in the archive.
        /// </summary>
        public bool TestPassword(string fileName, string password)
        {
            CheckOpened();
            ZipEntry file = (ZipEntry)(this.GetCentralDirItem(fileName));
            if (file == null)
                throw new FileSystemItemNotFoundException(this, fileName, true);
            // Bit 0 marks an encrypted entry; unencrypted entries always pass.
            if (file.DecodeBit(0x00))
            {
                EntryCipher pkzipClassEncryption = EncryptorFactory.Create(file.EncryptionAlgorithm, file);
                pkzipClassEncryption.Initialize(EncryptMode.Decrypt, file);
                // Moves m_mainStream to the encryption header after the local header and leaves it
                // positioned after that header.
                m_mainStream.Position = file.RelativeLocalHeaderOffset;
                m_mainStream.Seek(file.GetLocalHeaderTotalLen(), SeekOrigin.Current);
                pkzipClassEncryption.SetPassword(password);
                pkzipClassEncryption.ReadHeader(m_mainStream, m_mainStream.Position);
                return pkzipClassEncryption.CheckPassword(password, file);
            }
            return true;
        }

        /// <summary>
        /// Returns a System.String that represents the current Zip object.
        /// </summary>
        public override string ToString()
        {
            return ToString("Zip");
        }


        /// <summary>
        /// Repairs the zip archive specified by the <paramref name="sourceFileName" />.
        /// </summary>
        public void Repair(string sourceFileName)
        {
            Repair(sourceFileName, null);
        }

        /// <summary>
        /// Repairs the zip archive specified by the <paramref name="sourceFileName" /> and saves the repaired archive to the <paramref name="outputFileName" />.
        /// The readable entries of the damaged archive are copied into a new archive.
        /// </summary>
        public void Repair(string sourceFileName, string outputFileName)
        {
            // Repairs by copying readable entries into a new archive. With no output name, a temp
            // file is the target and its result is copied over the source; otherwise the named
            // file is created empty first. Fails if this instance already has an archive open.
            bool oldExtractCorruptedFile = false;
            bool oldOpenCorruptedArchives;
            string targetArchivePath;
            string tempFileName = string.Empty;
            if (m_opened)
                throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
            // Validate output file
            targetArchivePath = outputFileName;
            if (string.IsNullOrEmpty(outputFileName))
                targetArchivePath = System.IO.Path.GetTempFileName();
            try
            {
                if (string.IsNullOrEmpty(outputFileName))
                {
                    tempFileName = targetArchivePath;
                    var f0 = new System.IO.FileStream(tempFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                    f0.Close();
                    AdjustFileAttributesBeforeDelete(targetArchivePath);
                    var f1 = new System.IO.FileStream(targetArchivePath, System.IO.FileMode.Create);
                    f1.Close();
                    AdjustFileAttributesBeforeDelete(targetArchivePath);
                }
                else
                {
                    tempFileName = outputFileName;
                    AdjustFileAttributesBeforeDelete(tempFileName);
                    var f = new System.IO.FileStream(tempFileName, System.IO.FileMode.Create);
                    f.Close();
                    AdjustFileAttributesBeforeDelete(tempFileName);
                }
            }
            catch (Exception ex)
            {
                throw new ZipException(string.Format("Cannot create file '{0}'.", tempFileName), ZipExceptionStatus.CannotOpenFile, ex);
            }
            System.IO.FileStream tempStream = null;
            try
            {
                oldOpenCorruptedArchives = m_OpenCorruptedArchives;
                m_OpenCorruptedArchives = true;

                // Opening with OpenCorruptedArchives and ExtractCorruptedFiles on lets damaged
                // directories load and lets entries with bad CRCs still be extracted.
                this.Open(sourceFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                oldExtractCorruptedFile = this.ExtractCorruptedFiles;
                this.ExtractCorruptedFiles = true;
                var newZip = new Zip();
                newZip.Create(targetArchivePath);
                tempStream = new System.IO.FileStream(System.IO.Path.GetTempFileName(), System.IO.FileMode.Open);
                try
                {
                    for (int i = 0; i < this.m_CurrentItemsHandler.ItemsArray.Count; i++)
                    {
                        var item = (ZipEntry)(m_CurrentItemsHandler.ItemsArray[i]);
                        if ((item.ExternalAttributes & FileAttributes.Directory) != 0)
                            newZip.CreateDirectory(item.SystemFileName);
                        else
                        {
                            var fi = item.AsArchiveItem(this, null);

                            // The one temp stream is truncated per entry and refilled by CopyTo
                            // before AddFile reads it.
                            tempStream.SetLength(0);
                            try
                            {
                                this.CopyTo(fi, -1, tempStream, 0, 0);
                                tempStream.Flush();
                                // Password, compression mode and method of the source instance are
                                // reapplied for each entry, so the new archive uses this
                                // instance's current settings.
                                newZip.Password = this.Password;
                                newZip.m_CompressionModeCurrent = this.m_CompressionModeCurrent;
                                newZip.m_CompressionMethod = this.m_CompressionMethod;
                                newZip.AddFile(tempStream, item.SystemFileName);
                                newZip.SetAttributes(item.SystemFileName, item.ExternalAttributes, item.InternalAttributes);
                            }
                            catch { }
                        }
                    }
                    newZip.Close();
                }
                finally
                {
                    this.m_OpenCorruptedArchives = oldOpenCorruptedArchives;
                }
            }
            finally
            {
                if (tempStream != null)
                    tempStream.Close();
                // Closing this instance and restoring ExtractCorruptedFiles happen even when the
                // copy fails.
                this.Close();
                this.ExtractCorruptedFiles = oldExtractCorruptedFile;
            }
            if (string.IsNullOrEmpty(outputFileName))
            {
                AdjustFileAttributesBeforeDelete(sourceFileName);
                System.IO.File.Copy(tempFileName, sourceFileName, false);
            }

        }

    }
}
