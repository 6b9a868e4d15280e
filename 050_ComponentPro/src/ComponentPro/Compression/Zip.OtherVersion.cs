/*
 * Implements a ZIP archiver on top of ArchiverBase. It opens or creates archives on disk, in
 * memory or in a caller's stream, and writes new items by compressing and, when a password is set,
 * encrypting them behind a local header. Existing items are copied across as raw bytes, and items
 * are extracted by decrypting, decompressing and checking their CRC. Multi-volume (split or
 * spanned) archives are driven by openStream, CreateVolumeName and the WriteAll overloads, which
 * replace mainStream and advance the shared iVol counter as volumes fill or are requested.
 * Password, compression, Zip64 and name/time settings live on the instance and are copied into
 * each item by InitArchiveContentItem before it is written.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Security;
using ComponentPro.IO;
using ComponentPro.IO.LongPath;

// Disable XML Comment warnings
#pragma warning disable 1591

namespace ComponentPro.Compression
{
    /// <summary>
    /// Only one mainStream is open at a time; for multi-volume archives iVol records which volume
    /// it belongs to, and several methods save and restore both around their work.
    /// </summary>
    [Description( "Zip class provides essential members to create and open ZIP archive." )]
	[ToolboxBitmap( typeof( Zip ), "Zip.bmp" )]
	[ToolboxItem( true )]

	public class Zip : ArchiverBase
	{
		// constants and members

		private const int BUFFER_SIZE = 65536;

		// data

		internal Zip64Mode ZIP64MODE;
		/// <summary>
		/// When true, WriteNewItem adds a Unicode name extra field to every new item.
		/// </summary>
		internal bool fSaveUnicodeNames;
		/// <summary>
		/// When true, new items get an NTFS extra field carrying creation, access and write times,
		/// and SynchronizeFileTime keeps it current.
		/// </summary>
		internal bool fStoreFileTime;
		/// <summary>
		/// Input block buffer for Compress, also lent to ComputeChecksum; reallocated whenever the
		/// requested block length differs from m_KeyBufferLen or the buffer was released.
		/// </summary>
		private byte[]				m_Keys0;
		/// <summary>
		/// Length m_Keys0 was last allocated for; compared in Compress to decide whether to
		/// reallocate.
		/// </summary>
		private long				m_KeyBufferLen;
		/// <summary>
		/// Output buffer the compression engine fills, sized at 110% of the block length with
		/// integer math, so 65536 gives 72089 bytes; encryption runs in place on it.
		/// </summary>
		private byte[]				m_Nonce;
		private long				m_nonceLen;
		/// <summary>
		/// Name of the file currently open as mainStream, set by openStream(string) and renamed by
		/// Close for created multi-volume archives.
		/// </summary>
		internal string				strVolume;
		/// <summary>
		/// Index of the open volume; set to -2 before opening an existing archive so openStream
		/// never treats a requested volume as already open.
		/// </summary>
		internal int				iVol;
		/// <summary>
		/// Archive-wide password, never null after the setter; copied into each new item and
		/// offered first when decrypting.
		/// </summary>
		private string				m_sPassword;
		private EncryptionAlgorithm m_EncryptionAlgorithm;

		/// <summary>
		/// Stub path for CreateSfx; the setter keeps it non-null, so comparisons with "" are
		/// meaningful.
		/// </summary>
		internal string				m_sSfxStubFileName;
		internal SpanningMode		spanningMode;
		internal VolumeSettings		volSettings;
		/// <summary>
		/// When true, a checksum failure during extraction returns -2 to the caller instead of
		/// throwing.
		/// </summary>
		internal bool				fExtractCorruptedFiles;
		/// <summary>
		/// Raw method code applied to new items; forced to Store whenever the level becomes 0, and
		/// values of 252 and above change the split volume extension in CreateVolumeName.
		/// </summary>
		internal UInt16				compressionMethod;
		internal byte				iCompressLevel;
		internal CompressionLevel	compLevel;

		// write datasource
		private Stream      m_dataSource;
		/// <summary>
		/// Running CRC fed by engine_DataAvailable while DecompressData runs; starts at
		/// uint.MaxValue and is complemented before comparing with the stored CRC.
		/// </summary>
		private uint        m_crc;
		
		// write buffer
		private byte[] m_WriteBuffer;
		// Unique signatures of the ZIP records
		internal UInt32  signatureLocalFileHeader()     { return 0x04034b50; }
		/// <summary>
		/// Standard ZIP signatures for the central directory entry and the end-of-central-directory
		/// record; signatureEnd is compared with end.sigEnd to choose versionMadeBy values.
		/// </summary>
		internal UInt32  signatureArchiveItem()  { return 0x02014b50; }
		internal UInt32  signatureEnd()          { return 0x06054b50; }

		/// <summary>
		/// Initializes a new instance of the Zip class.
		/// </summary>
		public Zip()
		{
			// Setting CompressionLevel through its property also fills iCompressLevel, so the
			// numeric level and the enum start in step.
			archiveContent = null;
			mainStream = null;
			this.CompressionLevel = CompressionLevel.Medium;
			bOpened = false;
			fExtractCorruptedFiles = false;
			bOpenCorrupted = true;
			spanningMode = SpanningMode.None;
			volSettings = new VolumeSettings();
			m_sPassword = string.Empty;
			// Assigned through the property, which turns null or empty into string.Empty.
			SfxStubFileName = string.Empty;
			m_EncryptionAlgorithm = EncryptionAlgorithm.None;
			compressionMethod = (UInt16) CompressionMethod.Deflate;
			ZIP64MODE = Zip64Mode.Auto;
			fSaveUnicodeNames = true;
			fStoreFileTime = true;
		}

		/// <summary>
		/// Initializes a new instance of the Zip class and opens the specified archive file.
		/// </summary>
		/// <param name="archiveFile">The archive file to open.</param>
		public Zip( string archiveFile ) : this()
		{
			// Runs after this() has applied all defaults, so the archive is opened with default
			// settings and settings changed later only affect later work.
			Open( archiveFile );
		}

		/// <summary>
		/// Wraps the stream in Zip_ArchiveContent and passes the OEM code page; the content's ZIP64
		/// flag is forced on only in Always mode and otherwise left to the content itself.
		/// </summary>
		internal override ArchiveContentBase CreateArchiveContent( Stream stream, bool isCreate )
		{
			Zip_ArchiveContent ac = new Zip_ArchiveContent( stream, isCreate, this );
			ac.OEMCodePage = OemCodePage;
			ac.ZIP64 = this.Zip64Mode == Zip64Mode.Always;
			return ac;
		}

		/// <summary>
		/// Typed view of archiveContent; yields null when there is no content, because of the
		/// as-cast.
		/// </summary>
		private Zip_ArchiveContent archiveContent4Read
		{
			get
			{
				return archiveContent as Zip_ArchiveContent;
			}
		}

        /// <summary>
        /// Subscribed to each item's Changed event when an archive is opened, so an item change is
        /// written into its local header in place.
        /// </summary>
        void archiveItem_ZipItem_Changed (object sender, EventArgs e)
        {
			Zip_ZipItem item = (Zip_ZipItem) sender;

			UpdateZipItem4Update( item );
        }

        /// <summary>
        /// Rewrites an item's local header without disturbing the caller: it saves the stream
        /// position and volume, moves to the volume holding the header for split archives, reads
        /// the fixed header into a scratch item to learn the name and extra field lengths, then
        /// lets item.Update write from just past the name. The old volume is reopened before the
        /// position is restored, because openStream replaces mainStream.
        /// </summary>
        void UpdateZipItem4Update( Zip_ZipItem item )
        {
			long pos = mainStream.Position;
			int iVOld = iVol;
			UInt32 dwOldCenDirEnd = 0;
			Zip_ZipItem zip_RARItem = new Zip_ZipItem();

			if( this.spanningMode != SpanningMode.None )
			{
				if( archiveContent4Read.ZIP64 )
				{
					// Both branches produce the index of the last volume, which openStream uses to
					// tell the volume request handler which volume is the last.
					dwOldCenDirEnd = this.archiveContent4Read.endZIP64Locator.totalNumberOfDisk - 1u;
				}
				else
				{
					dwOldCenDirEnd = this.archiveContent4Read.end.numberOfDisk;
				}

				UInt32 iVNew = item.headerNumber;
				openStream( false, false, (int)iVNew, (int)dwOldCenDirEnd );
			}

			mainStream.Seek( item.localFileHeaderPosition, SeekOrigin.Begin );
			// The fixed part is parsed only to obtain fileNameLength and extraFieldLength; the
			// scratch item is then discarded.
			byte[] data = new byte[ Zip_ZipItem.LocalHeaderSize() ];
			mainStream.Read( data, 0, Zip_ZipItem.LocalHeaderSize() );
			zip_RARItem.getInfo( data, 0 );
			// Skipping the name leaves the stream at the extra field, which is where item.Update
			// expects to begin.
			mainStream.Seek( zip_RARItem.fileNameLength, SeekOrigin.Current );
			item.Update( mainStream, zip_RARItem.extraFieldLength );

			if( this.spanningMode != SpanningMode.None )
			{
				openStream( false, false, iVOld, (int)dwOldCenDirEnd );
			}

			mainStream.Seek( pos, SeekOrigin.Begin );
        }

		/// <summary>
		/// Returns an empty string before the archive is opened, so the Comment getter never
		/// dereferences missing content.
		/// </summary>
		internal string strComment()
		{
			if( !bOpened )
			{
				return string.Empty;
			}
			return archiveContent4Read.comment;
		}

		/// <summary>
		/// The buffer size depends only on the item's own compression level; the value goes through
		/// int and back to long.
		/// </summary>
		internal override long GetCompressionBufferSize( ArchiveContentItem archiveContentItem )
		{
			return (int) CompressionHelper.GetBufferSize( ( (Zip_ZipItem) archiveContentItem ).compressionLevel );
		}

		/// <summary>
		/// Compresses the whole source into output and reports success only when every source byte
		/// was consumed. On success it adds a Zip64 field in Always mode, rejects items that became
		/// Zip64 while Zip64 is disabled, and records empty sources as stored. A short read throws,
		/// unless a cancelled disk-full prompt set fExtractCorrupted, in which case it returns
		/// false.
		/// </summary>
		internal override bool CompressFileData( ProgressFileItem fileItem, Stream source, Stream output, ArchiveContentItem archiveContentItem )
		{
			Zip_ZipItem item = (Zip_ZipItem) archiveContentItem;
			bool result;
			long sourceLength = source.Length;
			long bytesRead = 0;
			long compressedSize = 0;
			// The CRC starts with all bits set; Compress complements it when it stores item.crc32.
			uint crc = uint.MaxValue;
			int bufferSize = (int) GetCompressionBufferSize( item );
			source.Position = 0;
			// Encryption is decided by the item's own password, captured when the item was
			// initialised, not by the archive's current Password.
			bool encrypt = !string.IsNullOrEmpty( item.password );
			Compress( fileItem, encrypt, item, bufferSize, source, output, ref bytesRead, ref compressedSize, ref crc );
			if( bytesRead == sourceLength )
			{
				result = true;
				if( ZIP64MODE == Zip64Mode.Always && item.extraFields.Zip64Field == null )
				{
					item.extraFields.Add( new Zip64ExtraField(), item );
				}
				if( item.isZip64 && ZIP64MODE == Zip64Mode.Disabled )
				{
					throw new ZipException( string.Format( "Huge file mode is not enabled: '{0}'.", fileItem.SourceFileInfo.FullName ), ZipExceptionStatus.InvalidOperation );
				}
				// A zero-length source is recorded with the Store method, whatever method was
				// configured.
				if( sourceLength == 0 )
				{
					item.compressionMethod = (UInt16) CompressionMethod.Store;
				}
			}
			else
			{
				// fExtractCorrupted is set by WriteEx when the user cancels a disk-full prompt, so
				// a short compression then ends quietly with false instead of a format error.
				if( !fExtractCorrupted )
				{
					throw new ZipException( "Invalid format.", ZipExceptionStatus.FileError );
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Fills buffer with exactly len bytes and moves on to the next volume whenever the current
		/// one runs out. The new stream and volume index go back through the ref parameters, so the
		/// caller keeps reading from the right place. Example: 100 bytes needed with 40 left in
		/// volume 2 reads 40, opens volume 3 at position 0 and reads the remaining 60.
		/// </summary>
		internal bool ReadAll( ref byte[] buffer, long len, ref Stream input, ref int currentVol, int lastVolume )
		{
			long read = input.Read( buffer, 0, (int) len );
			while( read < len )
			{
				currentVol = currentVol + 1;
				openStream( false, false, currentVol, lastVolume );
				input = mainStream;
				input.Position = 0;
				read += input.Read( buffer, (int) read, (int) ( len - read ) );
			}
			return read == len;
		}

		/// <summary>
		/// Builds a power-of-two size from the integer ratio 1 + uncompressed/compressed times (len
		/// + len/2 + 267), rounded down to a multiple of 256, then rounds log2 to the nearest
		/// integer. Example: sizes 1000/500 give ratio 3; len 1000 gives 1767, times 3 is 5301,
		/// masked to 5120, log2 is about 12.32, so the result is 4096.
		/// </summary>
		internal long GetDictionarySize( Zip_ZipItem item, long len )
		{
			long compressedSize = item.compressedSize;
			long uncompressedSize = item.uncompressedSize;
			double invLog2 = 1d / Math.Log( 2d );
			long size = (long) Math.Pow( 2d, Math.Round( Math.Log( (double) ( ( 1L + uncompressedSize / compressedSize ) * ( len + len / 2L + 12L + 255L ) & -256L ) ) * invLog2 ) );
			return size;
		}

		/// <summary>
		/// Returns 0 on success, -1 when the password handler chose to skip the file, and -2 on a
		/// short read, a decompression failure or a CRC mismatch. Decompressed data does not come
		/// back from here: the engine pushes it through engine_DataAvailable into output, which
		/// also keeps m_crc.
		/// </summary>
		internal long DecompressData( ProgressFileItem fileItem, bool forComparison, bool encrypted, ref int currentVol, int lastVolume, out long uncompressedLength, ref Stream input, Stream output, out uint crc, EncryptionProcessor processor, Zip_ZipItem item )
		{
			// engine_DataAvailable writes to this field, so only one extraction can run per
			// instance at a time.
			m_dataSource = output;
			byte[] buffer;
			bool skipFile = false;
			long len = item.compressedSize;
			long startPosition;
			bool passwordInvalid;
			string password;
			PasswordNeededEventArgs e;
			if( encrypted )
			{
				// The stored compressed size includes the encryption header and trailer, so only
				// the bytes between them are fed to the engine.
				len -= processor.HeaderLength() + processor.TrailerLength();
				startPosition = input.Position;
				password = m_sPassword;
				// Each attempt rewinds to the start of the encryption header and re-reads it.
				// Without a PasswordNeeded handler, OnPasswordNeeded throws, so a wrong password
				// fails at once; with a handler, the loop repeats until the password verifies or
				// the user skips the file.
				do
				{
					input.Position = startPosition;
					processor.ReadHeader( input, input.Position );
					passwordInvalid = !processor.IsPasswordVerified( password, item );
					if( passwordInvalid )
					{
						e = new PasswordNeededEventArgs( AsyncOperation, item.fileName, m_sPassword );
						OnPasswordNeeded( e );
						if( e.Cancel )
						{
							throw new ZipException( "Incorrect Password.", ZipExceptionStatus.IncorrectPassword );
						}
						skipFile = e.SkipFile;
						password = e.Password;
						// UpdateArchivePassword makes the new password the default for later
						// items, which start with m_sPassword.
						if( e.UpdateArchivePassword )
						{
							m_sPassword = e.Password;
						}
						// The processor is re-keyed only when the password actually changed and
						// the file is not being skipped.
						if( processor.password != password && !skipFile )
						{
							processor.SetPassword( password );
						}
					}
				}
				while( passwordInvalid && !skipFile );

				// A skipped file reports its expected size with CRC 0 and returns -1, which
				// ExtractItem passes straight through.
				if( skipFile )
				{
					uncompressedLength = item.uncompressedSize;
					crc = 0;
					return -1;
				}
			}

			// Holds one read block of up to 1048576 bytes, with two bytes spare.
			buffer = new byte[ 1048578 ];
			CompressionEngine engine = CompressionEngineFactory.Create( (CompressionMethod) item.compressionMethod, item.compressionLevel, CompressionDirection.Decompress, false, fileItem, forComparison );
			engine.DataAvailable += new CompressionEngine.DataAvailableHandler( engine_DataAvailable );
			try
			{
				crc = 0;
				// Reset before the engine produces output, because the callback accumulates into
				// it.
				m_crc = uint.MaxValue;
				uncompressedLength = 0;
				long processed = 0;
				while( processed < len )
				{
					base.CheckForCancel( fileItem );
					long blockLen;
					// Data goes in blocks of at most 1 MiB; 2.5 MiB is read as 1 MiB, 1 MiB and
					// 0.5 MiB, and only the last block is flagged as final to Decompress.
					if( len - processed > 1048576 )
					{
						blockLen = 1048576;
					}
					else
					{
						blockLen = len - processed;
					}
					if( !ReadAll( ref buffer, blockLen, ref input, ref currentVol, lastVolume ) )
					{
						return -2;
					}
					if( encrypted )
					{
						// Decryption works in place on the raw block, before it reaches the
						// decompressor.
						processor.Decrypt( buffer, 0, (int) blockLen, buffer, 0 );
					}
					long written;
					if( !engine.Decompress( uncompressedLength, (int) blockLen, processed + blockLen >= len, buffer, out written ) )
					{
						return -2;
					}
					uncompressedLength = uncompressedLength + written;
					processed += blockLen;
				}
			}
			finally
			{
				// The engine is closed on every path, including the early -2 returns and
				// exceptions.
				engine.Close();
			}

			// m_crc holds the uncomplemented running value, so it is compared as ~crc.
			crc = m_crc;
			if( encrypted )
			{
				// For encrypted items the trailer follows the data, and the checksum test is
				// delegated to the item together with the processor that read that trailer.
				processor.ReadTrailer( input, input.Position );
				if( item.IsChecksumInvalid( ~crc, processor ) )
				{
					return -2;
				}
				return 0;
			}
			if( item.crc32 != ~crc )
			{
				return -2;
			}
			return 0;
		}

		/// <summary>
		/// Called by the engine for each decompressed chunk: it writes the chunk, folds it into
		/// m_crc and raises a progress event. It asks the engine to stop when WriteEx could not
		/// write, which means a disk-full prompt was cancelled.
		/// </summary>
		private void engine_DataAvailable( ProgressFileItem fileItem, bool forComparison, CompressionEngine engine, byte[] buffer, long position, int len, out bool cancel )
		{
			cancel = !WriteEx( buffer, 0, len, m_dataSource );
			CompressionHelper.CalculateCRC32( buffer, (uint) len, ref m_crc );
			FileSystemProgressEventArgs e = new FileSystemProgressEventArgs( AsyncOperation, forComparison ? TransferState.Comparing : TransferState.Copying, position, (long) len, engine.FileItem );
			FileSystemProgressEventArgs.RaiseEvent( e );
		}

		/// <summary>
		/// Expects input at the item's local header. It skips the header, sets up decryption with
		/// the archive password, then decompresses. It returns the uncompressed size, or the
		/// negative code from DecompressData, or -2 when the produced length differs from the
		/// stored size.
		/// </summary>
		internal long ExtractItem( Stream input, Stream output, Zip_ZipItem item, bool forComparison, ProgressFileItem fileItem )
		{
			uint crc;
			EncryptionProcessor processor = null;
			int lastVolume;
			long result = 0;
			// General-purpose flag bit 0 marks an encrypted item; InitArchiveContentItem sets it
			// whenever a password is present.
			bool encrypted = item.HasFlag( 0 );
			if( encrypted )
			{
				processor = EncryptionProcessorFactory.Create( item.encryptionAlgorithm, item );
				processor.Initialize( EncryptionMode.Decrypt, item );
				processor.SetPassword( m_sPassword );
			}
			long uncompressedLength = 0;
			// Same last-volume index as in UpdateZipItem4Update; ReadAll needs it when a read
			// crosses volumes.
			lastVolume = (int) ( archiveContent4Read.ZIP64 ? archiveContent4Read.endZIP64Locator.totalNumberOfDisk - 1u : archiveContent4Read.end.numberOfDisk );
			int currentVol = (int) item.headerNumber;
			int headerLength = item.GetLocalHeaderLength();
			input.Seek( headerLength, SeekOrigin.Current );
			long method = item.compressionMethod;
			// Method codes of 255 and above are not decompressed; result and uncompressedLength
			// stay 0, so the size check returns -2 unless the item is empty.
			if( method < 255 )
			{
				result = DecompressData( fileItem, forComparison, encrypted, ref currentVol, lastVolume, out uncompressedLength, ref input, output, out crc, processor, item );
			}
			if( result < 0 )
			{
				return result;
			}
			if( uncompressedLength != item.uncompressedSize )
			{
				return -2;
			}
			return item.uncompressedSize;
		}

		/// <summary>
		/// Level 0 forces Store; called before each new item is written, so a method set after the
		/// level cannot override a level of 0.
		/// </summary>
		internal void ResetCompressionMethod()
		{
			if( iCompressLevel == 0 )
			{
				compressionMethod = (UInt16) CompressionMethod.Store;
			}
		}

		/// <summary>
		/// Rewrites an existing item's local header, with its name possibly re-encoded, then copies
		/// a byte count from source unchanged: the original's extraDataSize plus its compressed
		/// size plus any data descriptor. A progress event tracks the copied bytes.
		/// </summary>
		internal override void CopyExistingItem( Stream source, Stream output, int index, int originalIndex )
		{
			Zip_ZipItem item = (Zip_ZipItem) archiveContent.ZipItems[ index ];
			Encoding oemEncoding = Encoding.GetEncoding( m_oemCodePage );

			string name = item.headerName;
			name = string.IsNullOrEmpty( name ) ? string.Empty : name;
			// Bit 11 (the ZIP UTF-8 flag) is set when the name does not survive a round trip
			// through the OEM code page, for example a name with characters the code page lacks;
			// the name is then written as UTF-8.
			if( !string.IsNullOrEmpty( name ) && StreamFunctions.DecodeString( oemEncoding, oemEncoding.GetBytes( name ) ) != name )
			{
				item.SetFlag( 11 );
			}

			string comment = item.comment;
			comment = string.IsNullOrEmpty( comment ) ? string.Empty : comment;
			if( !string.IsNullOrEmpty( comment ) && StreamFunctions.DecodeString( oemEncoding, oemEncoding.GetBytes( comment ) ) != comment )
			{
				item.SetFlag( 11 );
			}

			byte[] extraData = item.extraFields.ToBytes( ExtraFieldLocation.Local );
			item.WriteLocalHeader( output, 0 );
			byte[] nameBytes = item.HasFlag( 11 ) ? Encoding.UTF8.GetBytes( name ) : oemEncoding.GetBytes( name );
			// Exactly fileNameSize bytes are written, so the item's recorded name size must equal
			// the length of the chosen encoding.
			output.Write( nameBytes, 0, (int) item.fileNameSize );
			output.Write( extraData, 0, extraData.Length );

			Zip_ZipItem originalItem = (Zip_ZipItem) archiveContent.OriginalItems[ originalIndex ];
			long len = originalItem.extraDataSize;
			len += originalItem.compressedSize;
			if( originalItem.dataDescriptor != null )
			{
				len += originalItem.dataDescriptor.GetLength();
			}
			SaveProgressEventArgs e = new SaveProgressEventArgs( AsyncOperation, SaveProgressState.PreserveFile, len );
			StreamFunctions.AppendStreamBinary( source, output, len, BufferThreshold, this, e );
		}

		/// <summary>
		/// Writes one new item: it opens the source, reserves room for the local header, compresses
		/// the data after it, then goes back and writes the final header. Split and spanned
		/// archives build the item in a temporary file and copy it across volumes. Returns true on
		/// success and false when skipped or cancelled; exceptions go to OnItemFailed, which sets
		/// nextAction.
		/// </summary>
		internal override bool WriteNewItem( int index, Stream output, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics )
		{
			Stream source = null;
			long sourcePosition = 0;
			string tempFileName = null;
			bool result = false;
			ResetCompressionMethod();
			int itemIndex = index;
			Zip_ZipItem item = (Zip_ZipItem) archiveContent.ZipItems[ itemIndex ];
			ProgressFileItem fileItem = item.ProgressFileItem;
			// A progress item already in StartCopyingFile means its start was reported elsewhere,
			// so this method raises neither the starting nor the completed notification.
			bool started = fileItem != null && fileItem.State == TransferState.StartCopyingFile;
			long originalSize = item.uncompressedSize;
			try
			{
				bool isDirectory = item.IsDirectory();
				FileSystemProgressEventArgs e;
				// The item is skipped when a disk-full prompt was cancelled earlier or when
				// OnItemStarting declines it.
				if( fExtractCorrupted || !started && !OnItemStarting( AsyncOperation, isDirectory, fStoreFileTime, item, ref fileItem, statistics ) )
				{
					e = new FileSystemProgressEventArgs( AsyncOperation, TransferState.FileSkipped, fileItem );
					FileSystemProgressEventArgs.RaiseEvent( e );
					return false;
				}

				Encoding oemEncoding = Encoding.GetEncoding( m_oemCodePage );
				string name = item.headerName;
				// Same UTF-8 flag rule as in CopyExistingItem, applied to both name and comment.
				if( StreamFunctions.DecodeString( oemEncoding, oemEncoding.GetBytes( name ) ) != name )
				{
					item.SetFlag( 11 );
				}
				string comment = item.comment;
				if( StreamFunctions.DecodeString( oemEncoding, oemEncoding.GetBytes( comment ) ) != comment )
				{
					item.SetFlag( 11 );
				}

				item.isZip64 = false;
				sourcePosition = 0;
				// The source is the file on disk unless the item carries its own stream;
				// directories get no source. A carried stream's position is saved so
				// ReleaseSourceStream can restore it.
				if( item.sourceStream == null )
				{
					if( ( item.attributes & FileAttributes.Directory ) == 0 )
					{
						try
						{
							source = LongFile.Open( fileItem.SourceFileInfo.FullName, FileMode.Open, FileAccess.Read, m_sourceFileShare );
						}
						catch( Exception ex )
						{
							throw new ZipException( string.Format( "Cannot open file '{0}'.", fileItem.SourceFileInfo.FullName ), ZipExceptionStatus.CannotOpenFile, ex );
						}
					}
				}
				else
				{
					source = item.sourceStream;
					sourcePosition = source.Position;
					source.Position = (long) item.sourceOffset;
				}

				// Always mode adds the Zip64 field before the header length is computed, so the
				// reserved header space includes it.
				if( ZIP64MODE == Zip64Mode.Always && item.extraFields.Zip64Field == null )
				{
					item.extraFields.Add( new Zip64ExtraField(), item );
				}

				// Recorded before any byte of the item is written; the final header is written
				// back at this position.
				item.localFileHeaderPosition = mainStream.Position;
				// A smaller versionMadeBy is used for non-Zip64 items with sources under 4 GiB;
				// otherwise one of two values is chosen depending on whether the end record
				// signature is present.
				if( !item.isZip64 && ( source == null || source.Length < 4294967295L ) )
				{
					item.versionMadeBy = 20;
				}
				else
				{
					item.versionMadeBy = archiveContent4Read.end.sigEnd == signatureEnd() ? (ushort) 16685 : (ushort) 45;
				}
				item.uncompressedSize = source != null ? (uint) source.Length : 0u;

				if( ZIP64MODE == Zip64Mode.Disabled && item.isZip64 )
				{
					ReleaseSourceStream( itemIndex, ref source, sourcePosition );
					throw new ZipException( string.Format( "Huge file mode is not enabled: '{0}'.", item.fileName ), ZipExceptionStatus.InvalidOperation );
				}

				// For split or spanned archives the item is assembled in a temporary file, so its
				// header can be finished before the bytes are distributed over volumes.
				if( spanningMode != SpanningMode.None )
				{
					tempFileName = Path.GetTempFileName();
					output = LongFile.Open( tempFileName, FileMode.Create );
				}
				else
				{
					output = mainStream;
				}

				byte[] nameBytes;
				try
				{
					if( fSaveUnicodeNames )
					{
						// Extra fields are added before the header length is taken, so the space
						// skipped below matches the header written afterwards.
						item.extraFields.Add( new Zip_UnicodeExtraField( name ), item );
					}
					if( fStoreFileTime && item.extraFields.GetItem( (short) ExtraFieldHeaderID.NTFS ) == null )
					{
						item.extraFields.Add( new Zip_NTFSExtraField( fileItem.SourceFileInfo.FullName ), item );
					}

					// Skips the header area; the compressed data follows it, and the header is
					// written once sizes and CRC are known.
					output.Seek( item.GetLocalHeaderLength(), SeekOrigin.Current );
					if( source != null )
					{
						CompressFileData( fileItem, source, output, item );
					}

					// Returns to the header slot, which is the start of the temporary file or the
					// recorded position in the main stream.
					output.Position = spanningMode != SpanningMode.None ? 0 : item.localFileHeaderPosition;
					item.WriteLocalHeader( output, 0 );
					nameBytes = item.HasFlag( 11 ) ? Encoding.UTF8.GetBytes( name ) : oemEncoding.GetBytes( name );
					output.Write( nameBytes, 0, (int) item.fileNameSize );
					item.extraFields.Write( output, 0, ExtraFieldLocation.Local );

					// A cancelled disk-full prompt during compression abandons the item after its
					// header has been written.
					if( fExtractCorrupted )
					{
						ReleaseSourceStream( itemIndex, ref source, sourcePosition );
						return false;
					}

					// Moves back to the end so the next item, or the copy below, follows this
					// item's data.
					output.Seek( 0, SeekOrigin.End );
					if( spanningMode != SpanningMode.None )
					{
						output.Position = 0;
						// The header is copied separately first, so headerNumber and
						// localFileHeaderPosition record the volume and offset where the header
						// actually landed; the rest of the temporary file follows.
						WriteAll( output, ref mainStream, ref iVol, (long) item.GetLocalHeaderLength(), 0 );
						item.headerNumber = (ushort) iVol;
						item.localFileHeaderPosition = mainStream.Position - item.GetLocalHeaderLength();
						WriteAll( output, ref mainStream, ref iVol );
					}
				}
				finally
				{
					// The temporary file is closed and deleted whether or not writing succeeded.
					if( spanningMode != SpanningMode.None )
					{
						output.Close();
						if( !string.IsNullOrEmpty( tempFileName ) )
						{
							ArchiverBase.DeleteIfExists( tempFileName );
						}
					}
				}

				ReleaseSourceStream( itemIndex, ref source, sourcePosition );
				if( !started )
				{
					OnItemCompleted( AsyncOperation, isDirectory, fileItem, item );
				}
				result = true;
			}
			catch( Exception ex )
			{
				// A null mainStream means the archive can no longer be written, so the remaining
				// transfer is cancelled before the failure is reported.
				ReleaseSourceStream( itemIndex, ref source, sourcePosition );
				if( mainStream == null )
				{
					nextAction = TransferConfirmNextActions.Cancel;
				}
				OnItemFailed( item, index, fileItem, ex, ref nextAction, originalSize );
			}
			return result;
		}

		/// <summary>
		/// Original items sit at their recorded header offset. Items beyond the originals start
		/// where the central directory begins, so new data is appended after existing items. In an
		/// archive with no original items, data starts just after any SFX stub.
		/// </summary>
		internal override void GetItemPosition( int index, out long position )
		{
			if( index < archiveContent.OriginalItems.Count )
			{
				position = archiveContent.OriginalItems[ index ].localFileHeaderPosition;
				return;
			}
			if( archiveContent.OriginalItems.Count > 0 )
			{
				position = GetCentralDirectoryPosition( index );
				return;
			}
			position = ( (Zip_ArchiveContent) archiveContent ).stubLength;
		}

		/// <summary>
		/// An end-record start of uint.MaxValue means the real offset is kept in the Zip64 end
		/// record, which is read instead.
		/// </summary>
		internal override long GetCentralDirectoryPosition( int index )
		{
			Zip_ArchiveContent content = (Zip_ArchiveContent) archiveContent;
			if( content.end.startPos != uint.MaxValue )
			{
				return content.end.startPos;
			}
			return content.end64.cenDirStart;
		}

		/// <summary>
		/// Gets the name of the current volume while inserting blank volume for spanning or splitting archive.
		/// </summary>
		/// <seealso cref="BlankVolumeRequested"/>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public string CurrentVolumeFileName
		{
			get
			{
				return this.strVolume;
			}
		}

		/// <summary>
		/// Gets the number of the current volume while inserting volume for spanning or splitting archive.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int CurrentVolumeNumber
		{
			get
			{
				return this.iVol;
			}
		}

		/// <summary>
        /// Indicates whether to save NTFS Extra Field containing file modification, last access and creation time of source file.
		/// </summary>
		/// <remarks>
		/// For ZIP archive, standard DOS time includes only the last write time. This property allow the class to preserve the other two time, i.e. the last access time and creation time. The created Zip archive will only be interoperated with 3rd party applications capable of reading and decoding NTFS Extra Field.
		/// </remarks>

		[Description( "Indicates whether to save NTFS Extra Field containing file modification, last access and creation time of source file." )]
		[DefaultValue( true )]
		[Category( "File System" )]
		public bool StoreFileTime
		{
			get
			{
				return this.fStoreFileTime;
			}
			set
			{
				this.fStoreFileTime = value;
			}
		}

        /// <summary>
		/// Indicates whether unicode file names are saved addition to filenames in standard OEM encoding.
        /// </summary>
		[Category( "File System" )]
		[Description( "Indicates whether unicode file names are saved addition to filenames in standard OEM encoding." )]
		[DefaultValue( true )]
		public bool StoreUnicodeName
		{
			get
			{
				return this.fSaveUnicodeNames;
			}
			set
			{
				this.fSaveUnicodeNames = value;
			}
		}

		[Category( "Behavior" )]
		[DefaultValue( Zip64Mode.Auto )]
		[Description( "Specifies whether to use Zip64 format to create archives over 4GB." )]
		public Zip64Mode Zip64Mode
		{
			get
			{
				return this.ZIP64MODE;
			}
			set
			{
				this.ZIP64MODE = value;
			}
		}

		/// <summary>
		/// Specifies the archive encryption algorithm
		/// </summary>
		[Description( "Specifies the archive encryption algorithm" )]
		[Category( "Security" )]
		[DefaultValue( EncryptionAlgorithm.None )]
		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return this.m_EncryptionAlgorithm;
			}
			set
			{
				this.m_EncryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// Specifies the spanning mode describling how the archive file will be stored on disk.
		/// </summary>
		[DefaultValue( SpanningMode.None )]
		[Category( "Spanning" )]
		[Description( "Specifies the spanning mode describling how the archive file will be stored on disk." )]
		public SpanningMode SpanningMode
		{
			get
			{
				return spanningMode;
			}
			set
			{
				// The spanning mode cannot change while an archive is open, because volume naming
				// and stream switching depend on it.
				if( this.Opened )
				{
					throw new ZipException( "Archive is open.", ZipExceptionStatus.InvalidOperation );
				}
				this.spanningMode = value;
			}

		}

		/// <summary>
		/// Specifies the compression level used for adding files to the archive.
		/// </summary>
		/// <seealso cref="CompressionMode"/>

		[Category( "Behavior" )]
		[DefaultValue( CompressionLevel.Medium )]
		[Description( "Specifies the compression level used for adding files to the archive." )]
		public CompressionLevel CompressionLevel
		{
			get
			{
				return this.compLevel;
			}
			// Keeps the enum level and the numeric level in step; level 0 also forces Store, and a
			// later nonzero level does not restore the previous method.
			set
			{
				this.compLevel = value;
				this.iCompressLevel = value.ToByte();
				if( iCompressLevel == 0 )
				{
					this.compressionMethod = (UInt16) CompressionMethod.Store;
				}
			}
		}

		/// <summary>
		/// Specifies the compression algorithm used to compress archive items.
		/// </summary>

		[Category( "Behavior" )]
		[DefaultValue( CompressionMethod.Deflate )]
		[Description( "Specifies the compression algorithm used to compress archive items." )]
		public CompressionMethod CompressionMethod
		{
			get
			{
				return (CompressionMethod) this.compressionMethod;
			}
			set
			{
				this.compressionMethod = (UInt16) value;
			}
		}

		/// <summary>
		/// Specifies the compression level used for adding files to the archive (from 0 to 9). 
		/// </summary>
		/// <seealso cref="CompressionLevel"/>
		[Description( "Specifies the compression level used for adding files to the archive (from 0 to 9)." )]
		[Category( "Behavior" )]
		[DefaultValue( (byte) 6 )]
		public byte CompressionMode
		{
			get
			{
				return this.iCompressLevel;
			}
			// Accepts 0 to 9 and throws above that; the enum level is derived from the number, and
			// 0 forces Store as in the CompressionLevel setter.
			set
			{
				if( value > 9 )
				{
					throw new ZipException( "Invalid compression mode.", ZipExceptionStatus.InvalidOperation );
				}
				this.iCompressLevel = value;
				this.compLevel = value.ToCompressionLevel();
				if( iCompressLevel == 0 )
				{
					this.compressionMethod = (UInt16) CompressionMethod.Store;
				}
			}
		}

		/// <summary>
		/// Specifies how the archive will be splitted or spanned.
		/// </summary>
		[Category( "Spanning" )]
		[Description( "Specifies how the archive will be splitted or spanned." )]
		public VolumeSettings VolumeSettings
		{
			get
			{
				return volSettings;
			}
		}

		/// <summary>
		/// Specifies the file name of the executable stub.
		/// </summary>

		[Category( "Behavior" )]
		[Description( "Specifies the file name of the executable stub." )]
		[DefaultValue( "" )]
		public string SfxStubFileName
		{
			get
			{
				return m_sSfxStubFileName;
			}
			set
			{
				// Normalised so CreateSfx and CreateVolumeName can compare with "".
				this.m_sSfxStubFileName = string.IsNullOrEmpty( value ) ? string.Empty : value;
			}
		}

		/// <summary>
		/// Specifies whether the corrupted archives can be opened.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Specifies whether the corrupted archives can be opened." )]
		[Category( "Behavior" )]
		public bool OpenCorruptedArchives
		{
			get
			{
				return this.bOpenCorrupted;
			}
			set
			{
				this.bOpenCorrupted = value;
			}

		}

		/// <summary>
		/// Specifies whether the partially corrupted files can be extracted from damaged archive.
		/// </summary>
		[Description( "Specifies whether the partially corrupted files can be extracted from damaged archive." )]
		[DefaultValue( false )]
		[Category( "Behavior" )]
		public bool ExtractCorruptedFiles
		{
			get
			{
				return this.fExtractCorruptedFiles;
			}
			set
			{
				this.fExtractCorruptedFiles = value;
			}
		}

		/// <summary>
		/// Specifies the password for files stored within the archive.
		/// </summary>

		[DefaultValue( "" )]
		[Description( "Specifies the password for files stored within the archive." )]
		[Category( "Security" )]
		public string Password
		{
			get
			{
				return this.m_sPassword;
			}
			// A non-empty password with no algorithm selected switches the algorithm to
			// PkzipClassic; clearing the password leaves the algorithm unchanged.
			set
			{
				if( string.IsNullOrEmpty( value ) )
				{
                    value = string.Empty;
				}
				this.m_sPassword = value;
				if( value != "" && m_EncryptionAlgorithm == EncryptionAlgorithm.None )
				{
					m_EncryptionAlgorithm = EncryptionAlgorithm.PkzipClassic;
				}
			}
		}

		/// <summary>
		/// Gets or sets the current archive comment.
		/// </summary>
		/// <remarks>
		/// Not applicable to multi-volume archives.
		/// </remarks>

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public string Comment
		{
			get
			{
				return strComment();
			}
			// Requires an open, modifiable archive. Outside a batch update on a single-volume
			// archive, the end record is rewritten at once; otherwise the comment is saved with
			// the update.
			set
			{
				OpenCheck();
				UpdateCheck();
				if( value == null )
				{
                    value = string.Empty;
				}
				Zip_ArchiveContent c = (Zip_ArchiveContent) archiveContent;
				c.comment = value;
				if( !InUpdate && this.spanningMode == SpanningMode.None )
				{
					c.UpdateArchiveEnd( false );
				}
			}
		}

		// events

		/// <summary>
		/// Occurs when application needs password for the encrypted file.
		/// </summary>
		[Description( "Occurs when application needs password for the encrypted file." )]
		public event EventHandler<PasswordNeededEventArgs> PasswordNeeded;

		/// <summary>
		/// Without a handler this throws IncorrectPassword, which makes a failed password check
		/// fatal.
		/// </summary>
		protected virtual void OnPasswordNeeded( PasswordNeededEventArgs e )
		{
			EventHandler<PasswordNeededEventArgs> handler = this.PasswordNeeded;
			if( handler == null )
			{
				throw new ZipException( "Incorrect Password.", ZipExceptionStatus.IncorrectPassword );
			}
			EventRaiser.Raise( handler, this, e );
		}

		/// <summary>
		/// Occurs when a blank volume is needed while creating a multi-volume archive.
		/// </summary>
		[Description( "Occurs when application needs password for the encrypted file." )]
		public event EventHandler<BlankVolumeRequestedEventArgs> BlankVolumeRequested;

		/// <summary>
		/// Without a handler, spanning throws because no blank volume name can be obtained, while
		/// splitting continues with the generated name.
		/// </summary>
		protected virtual void OnBlankVolumeRequested( BlankVolumeRequestedEventArgs e )
		{
			EventHandler<BlankVolumeRequestedEventArgs> handler = this.BlankVolumeRequested;
			if( handler != null )
			{
				EventRaiser.Raise( handler, this, e );
			}
			else if( spanningMode == SpanningMode.Spanning )
			{
				throw new ZipException( "Blank volume file name is not specified. BlankVolumeRequested event is not handled.", ZipExceptionStatus.InvalidOperation );
			}
		}

		/// <summary>
		/// Occurs when a volume should be inserted while extracting or testing a multi-volume archive.
		/// </summary>

		[Description( "Occurs when a volume should be inserted while extracting or testing a multi-volume archive." )]
		public event EventHandler<ExistingVolumeRequestedEventArgs> ExistingVolumeRequested;

		/// <summary>
		/// Without a handler, spanning throws; splitting continues with the name CreateVolumeName
		/// produced.
		/// </summary>
		protected virtual void OnExistingVolumeRequested( ExistingVolumeRequestedEventArgs e )
		{
			EventHandler<ExistingVolumeRequestedEventArgs> handler = this.ExistingVolumeRequested;
			if( handler != null )
			{
				EventRaiser.Raise( handler, this, e );
			}
			else if( spanningMode == SpanningMode.Spanning )
			{
				throw new ZipException( "Volume file name is not specified. ExistingVolumeRequested event is not handled.", ZipExceptionStatus.InvalidOperation );
			}
		}

		/// <summary>
		/// Occurs when disk is full.
		/// </summary>
		[Description( "Occurs when disk is full." )]
		public event EventHandler<DiskFullEventArgs> DiskFull;

		/// <summary>
		/// Without a handler this throws DiskFull; WriteEx calls it outside its try block, so the
		/// exception leaves WriteEx.
		/// </summary>
		protected virtual void OnDiskFull( DiskFullEventArgs e )
		{
			EventHandler<DiskFullEventArgs> handler = this.DiskFull;
			if( handler == null )
			{
				throw new ZipException( "Disk is full.", ZipExceptionStatus.DiskFull );
			}
			EventRaiser.Raise( handler, this, e );
		}

		/// <summary>
		/// Delegates by the item's full path, so the item is looked up again in this archive.
		/// </summary>
		public void SetFileComment( ArchiveItem fileInfo, string comment )
		{
			if( fileInfo == null )
			{
				throw new ArgumentNullException( "fileInfo" );
			}
			SetFileComment( fileInfo.FullName, comment );
		}

		/// <summary>
		/// The comment change is queued inside a Begin/EndUpdate pair, and any failure cancels the
		/// update and rethrows. The Comment update mode is set only on items not already marked
		/// updated, so a pending fuller update is not narrowed.
		/// </summary>
		public void SetFileComment( string archiveItemPath, string comment )
		{
			ValidatePath( archiveItemPath, "archiveItemPath" );

			Zip_ZipItem item = (Zip_ZipItem) GetContentItem( archiveItemPath );
			if( item == null )
			{
				throw new FileSystemItemNotFoundException( this, archiveItemPath, true );
			}

			OpenCheck();
			UpdateCheck();
			this.BeginUpdate();
			try
			{
				item.comment = comment;

				if( !item.IsUpdated )
				{
					item.IsUpdated = true;
					item.updateMode = Zip_UpdateMode.Comment;
				}
				this.EndUpdate();

			}
			catch( Exception )
			{
				this.CancelUpdate();
				throw;
			}
		}

		/// <summary>
		/// Applies the comment to matching files only, one update each, and stops quietly when
		/// cancellation is requested.
		/// </summary>
		public void SetMultipleFilesComment( SearchCondition searchCondition, string comment )
		{
			FileInfoCollection matchedItems = ListAll( searchCondition );

			for( int i = 0; i < matchedItems.Count; i++ )
			{
				ArchiveItem archiveItem = (ArchiveItem) matchedItems[ i ];
				if( this.IsCanceling() )
				{
					return;
				}

				if( archiveItem.IsFile )
				{
					this.SetFileComment( archiveItem, comment );
				}
			}

		}

		public void SetMultipleFilesComment( string searchPattern, string comment )
		{
			SetMultipleFilesComment( new NameSearchCondition( searchPattern ), comment );
		}

		/// <summary>
		/// Returns null when the directory already exists, otherwise the adjusted path. Times come
		/// from the source when it has real values (not MinValue) and default to now, and the new
		/// item is added as a stored directory marked AddNewItem.
		/// </summary>
		internal override string AddDirectoryToZipArchive( string directoryPath, ProgressFileItem fileItem, AsyncOperation asyncOp )
		{
			directoryPath = this.AdjustPath( directoryPath );

			Zip_ZipItem existingZipItem = (Zip_ZipItem) archiveContent.ZipItems.GetItemSorted( directoryPath );
			if( existingZipItem != null )
			{
				return null;
			}

			FileInfoBase fromFile = fileItem != null ? fileItem.SourceFileInfo : null;
			ArchiveItem archiveItem = new ArchiveItem( this );
			DateTime now = DateTime.Now;
			archiveItem.creationTime = fromFile != null && fromFile.CreationTime != DateTime.MinValue ? fromFile.CreationTime : now;
			archiveItem.SetLastWriteTime( fromFile != null && fromFile.LastWriteTime != DateTime.MinValue ? fromFile.LastWriteTime : now );
			archiveItem.lastAccessTime = fromFile != null && fromFile.LastAccessTime != DateTime.MinValue ? fromFile.LastAccessTime : now;
			archiveItem.attributes = FileAttributes.Directory;
			archiveItem.UpdateFullName( directoryPath );
			archiveItem.length = 0;

			this.BeginUpdate();

			// InitArchiveContentItem with addDir true gives level 0, the Store method, CRC 0 and
			// flag bit 1.
			existingZipItem = new Zip_ZipItem();
			archiveContent.ZipItems.Add( existingZipItem );
			InitArchiveContentItem( existingZipItem, true );
			existingZipItem.FillFromFileInfo( archiveItem, fStoreFileTime );
			existingZipItem.updateMode = Zip_UpdateMode.AddNewItem;
			existingZipItem.attributes = FileAttributes.Directory;
			existingZipItem.ProgressFileItem = fileItem;

			this.EndUpdate();

			return directoryPath;
		}

		/// <summary>
		/// Builds an ArchiveItem for every content item and keeps the matches; entries with an
		/// empty name are never returned.
		/// </summary>
		public override ArchiveItemCollection ListAll( SearchCondition searchCondition )
		{
			int i = 0;
			ArchiveItemCollection matchedItems = new ArchiveItemCollection();
			for( ; i < archiveContent.ZipItems.Count; i++ )
			{
				Zip_ZipItem item = (Zip_ZipItem) archiveContent.ZipItems[ i ];
				ArchiveItem aItem = item.getInfo( this );

				if (aItem.Name.Length > 0 && aItem.Matches( searchCondition ))
					matchedItems.Add( aItem );
			}
			return matchedItems;
		}

		/// <summary>
		/// Extracts one archive item into output. Source offsets are rejected because the data
		/// cannot be seeked into. For split archives the volume holding the item's header is opened
		/// first, and a -2 result throws unless corrupted files may be extracted.
		/// </summary>
		protected internal override long TransferDataFromFileToStreamSync( bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp )
		{
			this.OpenCheck();

			if( currentProgressFileItem.SourceOffset > 0 )
			{
				throw new FileSystemNotSupportedException( string.Format( "The '{0}' operation is not supported.", "Seek" ) );

			}
			ArchiveItem archiveItem = currentProgressFileItem.SourceFileInfo as ArchiveItem;
			if( archiveItem == null )
			{
				throw new ArgumentException( "Invalid ZIP file info.", "sourceFile" );
			}

			Zip_ZipItem existingZipItem = (Zip_ZipItem) GetContentItem( archiveItem.FullName );
			if( existingZipItem == null )
			{
				throw new FileSystemItemNotFoundException( archiveItem );
			}

			// Clears a disk-full cancellation left over from an earlier operation, so it does not
			// cut this extraction short.
			fExtractCorrupted = false;

			UInt32 currentHeaderNumber;
			if( archiveContent4Read.ZIP64 )
			{
				currentHeaderNumber = archiveContent4Read.endZIP64Locator.totalNumberOfDisk - 1u;
			}
			else
			{
				currentHeaderNumber = archiveContent4Read.end.numberOfDisk;
			}

			UInt32 n = existingZipItem.headerNumber;
			openStream( false, false, (int)n, (int)currentHeaderNumber );
			mainStream.Position = existingZipItem.localFileHeaderPosition;
			long ret = ExtractItem( mainStream, output, existingZipItem,
				forComparison, currentProgressFileItem );

			if( ret == -2 && !fExtractCorrupted && !fExtractCorruptedFiles )
			{
				throw new ZipException( "Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed );
			}

			return ret;

		}

		internal override void UpdateCheck()
		{
			// Updates made through a backup copy are refused for split or spanned archives.
			if( m_isCreateBackup && spanningMode != SpanningMode.None )
			{
				throw new ZipException( "Modification of a Split/Spanned Archive is not allowed.", ZipExceptionStatus.InvalidOperation );
			}
		}

		internal override ArchiveContentItem CreateArchiveContentItem()
		{
			return new Zip_ZipItem();
		}

		// Computing a checksum in blocks
		internal static void ComputeChecksum( Stream input, byte[] buf, int bufLen, long dwLen, ref UInt32 dwCrc )
		{
			// Reads dwLen bytes in chunks of bufLen and folds each into dwCrc; the caller seeds
			// and complements the value. Example: 150000 bytes with a 65536 buffer reads 65536,
			// 65536 and 18928. A short read stops early and leaves a partial CRC.
			long i = 0;
			int l;
			while( i < dwLen )
			{
				long j = dwLen - i;
				l = (int) ( j > bufLen ? bufLen : j );
				if( input.Read( buf, 0, l ) != l )
				{
					return;
				}

				CompressionHelper.CalculateCRC32( buf, (uint) l, ref dwCrc );
				i += l;

			}

		}

		internal override void InitCompressionBuffer()
		{
			// Must run before the stream overload of WriteAll, which reads through this buffer.
			m_WriteBuffer = new byte[BUFFER_SIZE]; // 64KB
		}

		internal override void ReleaseExtractionBuffers( bool disposing )
		{
			// m_KeyBufferLen is kept, but the null m_Keys0 makes Compress reallocate both buffers.
			m_WriteBuffer = null;

			this.m_Keys0 = null;
			this.m_Nonce = null;
		}

		/// <summary>
		/// Reads input block by block, updates crc, compresses, encrypts in place and writes each
		/// block, raising progress per block. When encrypting, a full first pass computes the CRC
		/// before the processor is initialised with the item, and the encryption header and trailer
		/// are written around the data. Sizes and the complemented CRC are stored on the item at
		/// the end.
		/// </summary>
		internal override void Compress( ProgressFileItem fileItem, bool encrypt, ArchiveContentItem archiveContentItem, int bufLen, Stream input, Stream output, ref long bytesRead, ref long compressedSize, ref uint crc )
		{
			FileSystemProgressEventArgs e;
			long blockLen;
			long outputLen = 0;
			int outputOffset = 0;
			long inputLength = input.Length;
			EncryptionProcessor processor = null;

			if( bufLen != m_KeyBufferLen || m_Keys0 == null )
			{
				m_Keys0 = new byte[ bufLen ];
				m_KeyBufferLen = bufLen;
				m_Nonce = new byte[ bufLen * 110 / 100 ];
				m_nonceLen = bufLen;
			}

			Zip_ZipItem item = (Zip_ZipItem) archiveContentItem;
			CompressionEngine engine = CompressionEngineFactory.Create( (CompressionMethod) item.compressionMethod, item.compressionLevel, CompressionDirection.Compress, false, fileItem, false );

			if( encrypt )
			{
				if( EncryptionProcessorFactory.UsesZeroCrc( item.encryptionAlgorithm ) )
				{
					item.crc32 = 0;
				}
				processor = EncryptionProcessorFactory.Create( item.encryptionAlgorithm, item );
				uint inputCrc = uint.MaxValue;
				ComputeChecksum( input, m_Keys0, bufLen, inputLength, ref inputCrc );
				item.crc32 = ~inputCrc;
				processor.Initialize( EncryptionMode.Encrypt, item );
				processor.SetPassword( item.password );
				// The encryption header counts toward compressedSize, matching how DecompressData
				// subtracts it.
				compressedSize = compressedSize + processor.HeaderLength();
				output.Write( processor.GetHeader(), 0, processor.HeaderLength() );
			}

			// Rewinds after the CRC pass of the encrypted path, so compression reads the input
			// from its start.
			input.Seek( 0, SeekOrigin.Begin );
			while( !fileItem.CheckForCancellation() && bytesRead < inputLength )
			{
				long left = inputLength - bytesRead;
				blockLen = left > bufLen ? bufLen : left;
				// Stops on a disk-full cancellation or a short read; bytesRead then stays below
				// the input length, which CompressFileData treats as failure.
				if( fExtractCorrupted || input.Read( m_Keys0, 0, (int) blockLen ) != blockLen )
				{
					break;
				}

				try
				{
					CompressionHelper.CalculateCRC32( m_Keys0, (uint) blockLen, ref crc );
					// The final-block flag is set once this block reaches the end of the input.
					if( !engine.Compress( (uint) bufLen, blockLen, bytesRead + blockLen >= inputLength, m_Keys0, ref outputLen, ref m_Nonce ) )
					{
						throw new ZipException( "Invalid format.", ZipExceptionStatus.FileError );
					}
					bytesRead = bytesRead + blockLen;
					if( encrypt )
					{
						processor.Encrypt( m_Nonce, outputOffset, (int) outputLen, m_Nonce, outputOffset );
					}
				}
				catch
				{
					// Any exception here closes the engine and returns without setting the item's
					// sizes or CRC.
					engine.Close();
					return;
				}

				e = new FileSystemProgressEventArgs( AsyncOperation, TransferState.Copying, bytesRead, blockLen, fileItem );
				FileSystemProgressEventArgs.RaiseEvent( e );
				if( !WriteEx( m_Nonce, outputOffset, (int) outputLen, output ) )
				{
					// A failed write takes the block back out of bytesRead, so the caller sees the
					// input as not fully consumed.
					bytesRead = bytesRead - blockLen;
					break;
				}
				compressedSize = compressedSize + outputLen;
			}

			if( encrypt )
			{
				WriteEx( processor.GetTrailer(), 0, processor.TrailerLength(), output );
				compressedSize = compressedSize + processor.TrailerLength();
			}

			item.compressedSize = compressedSize;
			item.uncompressedSize = inputLength;
			item.crc32 = ~crc;
		}

		/// <summary>
		/// Resets the item and copies the archive's password, level, method and algorithm into it.
		/// Encryption is flagged with bit 0 when a password exists, and the CRC is preset to
		/// uint.MaxValue, or 0 for algorithms that use a zero CRC. Directories are forced to Store
		/// with CRC 0 and flag bit 1.
		/// </summary>
		internal override void InitArchiveContentItem( ArchiveContentItem archiveContentItem, bool addDir )
		{
			Zip_ZipItem item = (Zip_ZipItem) archiveContentItem;
			item.Reset();
			item.IsUpdated = true;
			item.password = m_sPassword;
			if( !addDir )
			{
				item.compressionLevel = iCompressLevel;
			}
			else
			{
				item.compressionLevel = 0;
			}
			item.compressionMethod = compressionMethod;
			item.signature = signatureArchiveItem();
			item.versionMadeBy = archiveContent4Read.end.sigEnd == signatureEnd() ? (ushort) 16660 : (ushort) 20;
			item.versionNeeded = 20;
			if( m_sPassword != "" )
			{
				item.SetFlag( 0 );
			}
			item.encryptionAlgorithm = this.EncryptionAlgorithm;
			item.crc32 = uint.MaxValue;
			if( EncryptionProcessorFactory.UsesZeroCrc( this.EncryptionAlgorithm ) )
			{
				item.crc32 = 0;
			}
			if( addDir )
			{
				item.compressionMethod = (UInt16) CompressionMethod.Store;
				item.crc32 = 0;
				item.SetFlag( 1 );
			}
		}

		internal override ArchiveItem GetNewArchiveItemInstance()
		{
			return new ArchiveItem( this );
		}

		internal override void CopyArchiveItemToArchiveContentItem( ArchiveItem archiveItem, ArchiveContentItem archiveContentItem )
		{
			( (Zip_ZipItem) archiveContentItem ).FillFromFileInfo( archiveItem, fStoreFileTime );
		}

		internal virtual void CopyIFileInfoChildToArchiveContentItem( FileInfoBase fileInfoChild, ArchiveContentItem archiveContentItem )
		{
			( (Zip_ZipItem) archiveContentItem ).FillFromFileInfo( fileInfoChild, fStoreFileTime );
		}

		/// <summary>
		/// Times are shifted by the offset between the source file system and this archive. When
		/// file times are stored, the existing NTFS field is updated, or a new one is added with
		/// write, access and creation times in that argument order.
		/// </summary>
		internal override void SynchronizeFileTime( FileInfoBase fileInfoBaseChild, ArchiveContentItem archiveContentItem )
		{
			base.SynchronizeFileTime( fileInfoBaseChild, archiveContentItem );

			Zip_ZipItem zipItem = (Zip_ZipItem) archiveContentItem;
			System.TimeSpan addTimeSpan = FileSystem.CalculateTimeDiff( fileInfoBaseChild.FileSystem, this );

			if( fStoreFileTime )
			{
				Zip_NTFSExtraField extraField = zipItem.extraFields.GetItem( (short) ExtraFieldHeaderID.NTFS ) as Zip_NTFSExtraField;
				if( extraField != null )
				{
					extraField.creationTime = ( fileInfoBaseChild.CreationTime + addTimeSpan ).ToFileTime();
					extraField.lastAccessTime = ( fileInfoBaseChild.LastAccessTime + addTimeSpan ).ToFileTime();
					extraField.modificationTime = ( fileInfoBaseChild.LastWriteTime + addTimeSpan ).ToFileTime();
				}
				else
				{
					zipItem.extraFields.Add( new Zip_NTFSExtraField( ( fileInfoBaseChild.LastWriteTime + addTimeSpan ).ToFileTime(),
						( fileInfoBaseChild.LastAccessTime + addTimeSpan ).ToFileTime(),
						( fileInfoBaseChild.CreationTime + addTimeSpan ).ToFileTime() ), zipItem );
				}
			}
		}

		/// <summary>
		/// Closes the current stream, opens the named volume with the archive's mode, access and
		/// share settings, and records its name in strVolume.
		/// </summary>
		internal void openStream( string strVolumeName )
		{
			if( mainStream != null )
			{
				mainStream.Close();
			}

			mainStream = LongFile.Open( strVolumeName, m_openMode, m_accessMode, m_openShare );

			this.strVolume = strVolumeName;
		}

		/// <summary>
		/// Derives a volume file name from the archive name. For splitting, volume index 2 of
		/// "arc.zip" becomes "arc_003.zip" with numbers in names, otherwise "arc.Z03", or "arc.F03"
		/// for methods of 252 and above. Index -1 names the last volume, which keeps the base name,
		/// except that a split SFX archive gets ".ZIP" or ".ZF". Spanned volumes of an SFX archive
		/// use ".exe".
		/// </summary>
		internal void CreateVolumeName( ref string strVolumeName, int currentVol )
		{
			string sDir = DiskFileSystem.Default.GetDirectoryName( strVolumeName );
			// A trailing backslash is added so the directory can be joined directly to the file
			// name.
			if( sDir != "" )
			{
				sDir = sDir + "\\";
			}
			string sOldExtName = FileSystemPath.GetExtension( strVolumeName );
			string sOldFileName = DiskFileSystem.Default.GetFileName( strVolumeName );
			sOldFileName = sOldFileName.Substring( 0, sOldFileName.Length - sOldExtName.Length );
			// The archive counts as SFX if the open content has a stub, a stub file is configured,
			// or the name ends in .exe.
			bool isSfx = ( ( archiveContent != null && archiveContent4Read.stubLength != 0 ) || m_sSfxStubFileName != "" || IsExe( strVolumeName ) );

			if( currentVol != -1 )
			{
				switch( spanningMode )
				{
					case SpanningMode.Spanning:
						if( isSfx )
						{
							sOldExtName = ".exe";
						}

						if( volSettings.VolumeNumberInFileName )
						{
							strVolumeName = sDir + sOldFileName + "_" + string.Format( "{0:000}", currentVol + 1 ) + sOldExtName;
						}
					else
						{
							strVolumeName = sDir + sOldFileName + sOldExtName;
						}
						break;

					case SpanningMode.Splitting:
						// Only the first split volume of an SFX archive keeps the ".exe" name;
						// other volumes fall through to the numbered naming below.
						if( currentVol == 0 )
							if( isSfx )
							{
								strVolumeName = sDir + sOldFileName + ".exe";
								break;
							}
						if( volSettings.VolumeNumberInFileName ) 
						{
							strVolumeName = sDir + sOldFileName + "_" + string.Format( "{0:000}", currentVol + 1 ) + sOldExtName;
						}
						else if( compressionMethod < 252 )
						{
							strVolumeName = sDir + sOldFileName + ".Z" + string.Format( "{0:00}", currentVol + 1 );
						}
						else
						{
							strVolumeName = sDir + sOldFileName + ".F" + string.Format( "{0:00}", currentVol + 1 );
						}
						break;
				}

			}
			else
			{
				if( isSfx && spanningMode == SpanningMode.Splitting )
				{
					if( compressionMethod < 252 )
					{
						sOldExtName = ".ZIP";
					}
					else
					{
						sOldExtName = ".ZF";
					}
					strVolumeName = sDir + sOldFileName + sOldExtName;
				}
			}
		}

		[SecuritySafeCritical]
		internal long GetVFree( string strName )
		{
			// Spanning reports a fixed 1,000,000,000 bytes. Otherwise free space is read from
			// WMI's Win32_LogicalDisk for the drive letter of the full path, so paths without a
			// drive letter throw.
			if( spanningMode == SpanningMode.Spanning )
			{
				return 1000000000;
			}
			string FullPath = DiskFileSystem.Default.GetFullPath( strName );
			int nIndex = FullPath.IndexOf( ':' );
			if( nIndex == -1 )
			{
				throw new ZipException( "Invalid volume name.", ZipExceptionStatus.InvalidOperation );
			}
			string RootDir = FullPath.Substring( 0, nIndex + 1 );
			ManagementObject mo = new ManagementObject( "Win32_LogicalDisk.DeviceID='" + RootDir + "'" );
			return Int64.Parse( mo.Properties[ "FreeSpace" ].Value.ToString() );
		}

		internal long WriteAll( byte[] buffer, long len, ref Stream mainStream, ref int currentVol )
		{
			// totalSize -1 means the data may be split across volumes freely.
			return WriteAll( buffer, len, ref mainStream, ref currentVol, -1 );
		}

		/// <summary>
		/// Without spanning this is a plain write. With volumes, each pass limits room to free disk
		/// space and to the configured volume size minus the current length, unless that size is
		/// -1. It writes what fits, then opens the next volume. Example: size 1000, length 900, 250
		/// bytes gives 100 here and 150 in the next volume. A non-negative totalSize writes nothing
		/// unless the rest fits. Returns the bytes written, fewer if room is negative.
		/// </summary>
		internal virtual long WriteAll( byte[] buffer, long len, ref Stream mainStream, ref int currentVol, int totalSize )
		{
			long lenTransfered;
			if( spanningMode != SpanningMode.None )
			{
				lenTransfered = 0;
				bool isFileStream = (mainStream is FileStream);
				while ( lenTransfered < len )
				{
					long volumeSize = GetVFree( strVolume );
					long len2Left = volSettings.GetVolumeSize( currentVol ) - mainStream.Length;
					if( volSettings.GetVolumeSize( currentVol ) != -1 ) volumeSize = Math.Min( volumeSize, len2Left );
					if( volumeSize < 0 ) break;

				if( ( totalSize == -1 ) || ( ( len - lenTransfered + totalSize ) <= volumeSize ) )
					{
						if( Math.Min( ( len - lenTransfered ), volumeSize ) > 0 )
						{
							long sizeTemp = Math.Min( ( len - lenTransfered ), volumeSize );
							mainStream.Write( buffer, (int) lenTransfered, (int) sizeTemp );
							lenTransfered += sizeTemp;
						}
					}
					// Spanned file volumes are flushed after each pass, so their data is on disk
					// before the next volume is requested.
					if (isFileStream && this.SpanningMode == SpanningMode.Spanning)
					{
						mainStream.Flush ();
					}
					if( lenTransfered < len )
					{
						currentVol = currentVol + 1;
						// openStream replaces the field mainStream, so the ref parameter of the
						// same name is refreshed from it.
						openStream( false, false, currentVol, -1 );
						mainStream = this.mainStream;
						isFileStream = (mainStream is FileStream);
					}
				}
				 
			}
			else
			{
				mainStream.Write( buffer, 0, (int) len );
				lenTransfered = len;
			}
			return lenTransfered;
		}

		internal long WriteAll( Stream input, ref Stream mainStream, ref int currentVol )
		{
			return WriteAll( input, ref mainStream, ref currentVol, -1, -1 );
		}

		internal long WriteAll( Stream input, ref Stream mainStream, ref int currentVol, long len )
		{
			return WriteAll( input, ref mainStream, ref currentVol, len, -1 );
		}

		internal virtual long WriteAll( Stream input, ref Stream mainStream, ref int currentVol, long len, int totalSize )
		{
			long nLen;
			long inputLen;
			long lenTransfered;

			// A len of -1 copies from the current position to the end of input; reads go through
			// m_WriteBuffer in chunks of at most 64 KiB.
			if( len == -1 )
			{
				inputLen = input.Length - input.Position;
				nLen = BUFFER_SIZE;
			}
			else
			{
				inputLen = len;
				nLen = Math.Min( len, BUFFER_SIZE ); // 64kb
			}
			lenTransfered = 0;
			while ( lenTransfered < inputLen )
			{
				long readLen = input.Read( m_WriteBuffer, 0, (int) nLen );
				lenTransfered += WriteAll( m_WriteBuffer, readLen, ref mainStream, ref currentVol, totalSize );
			}
			return lenTransfered;
		}

		internal void WriteAllChecked( byte[] buffer, long len, ref Stream mainStream, ref int currentVol )
		{
			WriteAllChecked( buffer, len, ref mainStream, ref currentVol, -1 );
		}

		internal virtual void WriteAllChecked( byte[] buffer, long len, ref Stream mainStream, ref int currentVol, int totalSize )
		{
			// Throws when fewer bytes than requested were written, for example when a volume ran
			// out of room.
			if( WriteAll( buffer, len, ref mainStream, ref currentVol, totalSize ) != len )
			{
				throw new ZipException( "Cannot write to stream.", ZipExceptionStatus.OperationFailed );
			}
		}

		/// <summary>
		/// Writes the buffer, and on any exception raises DiskFull for volume -1, reported as
		/// volume 0. It rewinds to the starting position and retries until a write succeeds or the
		/// user cancels. A cancel sets fExtractCorrupted, which Compress and WriteNewItem check
		/// later, and the method then returns false.
		/// </summary>
		internal bool WriteEx( byte[] buffer, int offset, int len, Stream output )
		{
			long pos = output.Position;
			bool bCancel = false;
			bool isDiskFull = true;
			string volumeName = m_fileName;
			do
			{
				try
				{
					isDiskFull = false;
					output.Write( buffer, offset, len );
					return true;
				}
				catch
				{
					isDiskFull = true;
				}

				if( isDiskFull )
				{
					OnDiskFull( -1, ref volumeName, ref bCancel );
				}

				if( isDiskFull && !bCancel )
				{
					output.Position = pos;
				}
			}
			while ( isDiskFull && !bCancel );
			if( bCancel )
			{
				fExtractCorrupted = true;
			}
			return !isDiskFull;
		}

		[SecuritySafeCritical]
		private void InVolumeRequestBlank( int currentVol, string volumeName )
		{
			string volLabel;
			if( currentVol < 0 )
			{
				volLabel = "pkback# " + string.Format( "##0", 1 );
			}
			else
			{
				volLabel = "pkback# " + string.Format( "##0", currentVol + 1 );
			}

			Win32.SetVolumeLabel( StreamFunctions.ChangeFileNameWidthRootDirectory( volumeName ), volLabel );
		}

		/// <summary>
		/// Opens the volume with index currentVol. In create modes it asks for a blank volume until
		/// one has more than 64 KiB free and at least the configured size (or the size is 0 or
		/// less), raising DiskFull otherwise; any exception counts as a cancel. In open modes it
		/// asks only when iVol differs, until a file exists (or the archive is being created).
		/// Cancelling throws; single-volume archives just open FileName once.
		/// </summary>
		internal void openStream( bool firstVolume, bool lastVolume, int currentVol, int lastVolumeNumber )
		{
			string volumeName = "";
			if( spanningMode != SpanningMode.None )
			{
				long lVolumeSize;
				Exception ex = null;
				bool bCanceled = false;
				if( m_openMode == FileMode.Create || m_openMode == FileMode.CreateNew || ( m_openMode == FileMode.OpenOrCreate && !DiskFileSystem.Default.FileExists( FileName ) ) )
				{

					if( mainStream != null )
					{
						mainStream.Close();
						mainStream = null;
					}
					long bVolumeSize = volSettings.GetVolumeSize( currentVol );

					do
					{
						try
						{
							volumeName = m_fileName;
							OnBlankVolumeRequested( currentVol, ref volumeName, ref bCanceled );
							lVolumeSize = GetVFree( volumeName );
							if( ( lVolumeSize > 65536 ) && ( ( bVolumeSize <= 0 ) || ( lVolumeSize >= bVolumeSize ) ) )
							{
								break;
							}
							OnDiskFull( currentVol, ref volumeName, ref bCanceled );
						}
						catch( Exception e )
						{
							bCanceled = true;
							ex = e;
						}
					}
					while ( !bCanceled );

					if( !bCanceled )
					{
						openStream( volumeName );
						if( spanningMode == SpanningMode.Spanning )
						{
							InVolumeRequestBlank( currentVol, volumeName );
						}
					}
				}
				else
				{
					// t is empty here, so the loop exits without opening only when the handler
					// returns an empty name while splitting.
					string t = volumeName;
					if( iVol != currentVol )
						do
						{
							volumeName = FileName;
							// The cancel flag starts true, so only a handler that clears it lets
							// the loop continue.
							bCanceled = true;
							OnExistingVolumeRequested( currentVol, firstVolume || ( currentVol == 0 ), lastVolume || ( currentVol == lastVolumeNumber ), ref volumeName, ref bCanceled );

							if( !bCanceled )
							{
								if( ( volumeName != t ) || ( spanningMode == SpanningMode.Spanning ) )
								{
									if( DiskFileSystem.Default.FileExists( volumeName ) || m_openMode == FileMode.Create )
									{
										openStream( volumeName );
										iVol = currentVol;
										break;
									}
								}
								else
								{
									break;
								}
							}
						}
						while ( !bCanceled );
				}

				if( bCanceled )
				{
					throw new ZipException( string.Format( "The opening or creation operation of spanning/splitting archive '{0}' has been cancelled or the requested volume file '{1}' does not exist.", FileName, volumeName ), ZipExceptionStatus.CannotOpenFile, ex );
				}
			}
			else
			{
				if( mainStream == null )
				{
					openStream( FileName );
				}
			}
		}

		internal bool IsExe( string sName )
		{
			return Path.GetExtension( sName ).ToLower().Equals( ".exe" );
		}

		/// <summary>
		/// to guess the volume mode
		/// </summary>
		internal void openExistingStream()
		{
			// Opens the volume holding the end record (index -1 names it as the last volume) and
			// parses it, and CheckSpanning guesses the volume mode from it. The loop asks again
			// while the content is invalid and the archive is multi-volume.
			archiveContent = null;
			do
			{
				iVol = 0;
				openStream( volSettings.RemovableDrivePrompt, !volSettings.RemovableDrivePrompt, -1, -1 );
				archiveContent = CreateArchiveContent( mainStream, false );
				archiveContent4Read.IsValidArchiveFile();
				CheckSpanning();
			}
			while ( !archiveContent4Read.IsValidArchiveFile() && spanningMode != SpanningMode.None );
		}

		/// <summary>
		/// to guess the volume mode
		/// </summary>
		internal void openExistingStreamEXE()
		{
			// An SFX archive is first read as volume 0; if that holds no valid archive, the last
			// volume is requested repeatedly as in openExistingStream.
			openStream( true, false, 0, -1 );
			archiveContent = CreateArchiveContent( mainStream, false );

			if( !archiveContent4Read.IsValidArchiveFile() )
			{
				do
				{
					iVol = 0;
					openStream( false, true, -1, -1 );
					archiveContent = CreateArchiveContent( mainStream, false );
				}
				while ( !archiveContent4Read.IsValidArchiveFile() && spanningMode != SpanningMode.None );
			}
		}

		internal void CheckSpanning()
		{
			// A valid archive whose end record shows disk 0 is a single volume. Otherwise
			// splitting is assumed, and the file name for volume numberOfDisk - 1 is probed in the
			// current naming style, then in the other. If neither exists, the style is restored
			// and spanning is assumed. Example: "arc.zip" with numberOfDisk 3 probes "arc.Z03",
			// then "arc_003.zip".
			if( archiveContent4Read.IsValidArchiveFile() && archiveContent4Read.end.numberOfDisk == 0 )
			{
				spanningMode = SpanningMode.None; //a single volume archive
			}
			else
			{
				spanningMode = SpanningMode.Splitting; //may spanning or splitting
				string testFileName = m_fileName;
				CreateVolumeName( ref testFileName, archiveContent4Read.end.numberOfDisk - 1 );
				if( !DiskFileSystem.Default.FileExists( testFileName ) )
				{
					volSettings.VolumeNumberInFileName = !volSettings.VolumeNumberInFileName;
					testFileName = m_fileName;
					CreateVolumeName( ref testFileName, archiveContent4Read.end.numberOfDisk - 1 );
					if( !DiskFileSystem.Default.FileExists( testFileName ) )
					{
						volSettings.VolumeNumberInFileName = !volSettings.VolumeNumberInFileName;
						spanningMode = SpanningMode.Spanning; //may spanning or splitting
					}
				}
			}
		}
		
		internal override void OpenArchiveFileForNormalMode()
		{
			// Create mode builds empty content in memory or in a new file. Otherwise it opens and
			// validates the existing archive, refuses damaged ones unless bOpenCorrupted is set,
			// loads the items and subscribes to their Changed events.
			if( m_openMode == FileMode.Create || ( m_openMode == FileMode.OpenOrCreate && !DiskFileSystem.Default.FileExists( FileName ) ) || toCreateMem )
			{
				if( toCreateMem )
				{
					mainStream = new MemoryStream();
					archiveContent = CreateArchiveContent( mainStream, true );
				}
				else
				{
					openStream( volSettings.RemovableDrivePrompt, !volSettings.RemovableDrivePrompt, -1, -1 );
					archiveContent = CreateArchiveContent( mainStream, true );
				}
			}
			else
			{
				// -2 never matches a requested index, so the first openStream call always asks for
				// the volume.
				iVol = -2;
				if( IsExe( FileName ) )
				{
					openExistingStreamEXE();
				}
				else
				{
					openExistingStream();
				}
				if( !archiveContent4Read.IsValidArchiveFile() && !bOpenCorrupted )
				{
					// bCreate is set by Open(Stream); in that case the caller's stream is left
					// open.
					if( !bCreate )
					{
						mainStream.Close();
						mainStream = null;
					}
					throw new ZipException( string.Format( "Archive '{0}' is damaged.", FileName ), ZipExceptionStatus.CannotOpenFile );
				}

				CheckSpanning();
				archiveContent4Read.GetZipItems();
				for( int i = 0 ; i < archiveContent4Read.ZipItems.Count; i++ )
				{
					( (Zip_ZipItem) archiveContent4Read.ZipItems[ i ] ).Changed += new EventHandler( archiveItem_ZipItem_Changed );
				}
			}
			bOpened = true;
		}

		internal virtual void OnBlankVolumeRequested( int currentVol, ref string volumeName, ref bool cancel )
		{
			// A negative index is treated as the first volume; the handler sees a 1-based number
			// and a suggested name, and may replace either the name or the decision to cancel.
			if( currentVol < 0 )
			{
				currentVol = 0;
			}
			CreateVolumeName( ref volumeName, currentVol );
			BlankVolumeRequestedEventArgs e = new BlankVolumeRequestedEventArgs( AsyncOperation, currentVol + 1, volumeName );
			OnBlankVolumeRequested( e );
			volumeName = e.VolumeFileName;
			cancel = e.Cancel;
		}

		internal virtual void OnExistingVolumeRequested( int currentVol, bool firstVolume, bool lastVolume, ref string volumeName, ref bool cancel )
		{
			// The last volume is named with index -1. A name that does not exist counts as a
			// cancel unless the archive is being created.
			CreateVolumeName( ref volumeName, lastVolume ? -1 : currentVol );
			ExistingVolumeRequestedEventArgs e = new ExistingVolumeRequestedEventArgs( AsyncOperation, currentVol + 1, volumeName, firstVolume, lastVolume );
			OnExistingVolumeRequested( e );
			volumeName = e.VolumeFileName;
			cancel = e.Cancel || !DiskFileSystem.Default.FileExists( volumeName ) && !( m_openMode == FileMode.Create );
		}

		internal virtual void OnDiskFull( int currentVol, ref string volumeName, ref bool cancel )
		{
			DiskFullEventArgs e = new DiskFullEventArgs( AsyncOperation, currentVol + 1, volumeName );
			OnDiskFull( e );
			volumeName = e.VolumeFileName;
			cancel = e.Cancel;
		}

		/// <summary>
		/// Closes the archive.
		/// </summary>
		public override void Close()
		{
			// Whether volumes were being created is decided before base.Close runs; for backup
			// updates of multi-volume archives the pending update level is dropped first.
			string fileName = m_fileName;
			bool volumesCreated = m_openMode == FileMode.Create || m_openMode == FileMode.CreateNew || ( m_openMode == FileMode.OpenOrCreate && !string.IsNullOrEmpty( fileName ) && !DiskFileSystem.Default.FileExists( fileName ) );
			if( spanningMode != SpanningMode.None && m_updateLevel > 0 && m_isCreateBackup )
			{
				m_updateLevel = 0;
			}

			base.Close();

			// When volumes were created, the volume written last is renamed to the last-volume
			// name, replacing any file already there. Backup updates keep their names.
			if( volumesCreated && spanningMode != SpanningMode.None && !string.IsNullOrEmpty( fileName ) && !string.IsNullOrEmpty( strVolume ) && strVolume != fileName && !m_isCreateBackup )
			{
				string lastVolumeName = fileName;
				CreateVolumeName( ref lastVolumeName, -1 );
				ArchiverBase.DeleteIfExists( lastVolumeName );
				LongFile.Move( strVolume, lastVolumeName );
				strVolume = lastVolumeName;
			}
		}

		/// <summary>
		/// Determines whether the archive file is a valid ZIP archive.
		/// </summary>
		public bool IsValidArchiveFile()
		{
			// An open archive is reported valid. Otherwise the file is opened exclusively and
			// counts as valid if its end record checks out or its items can be read.
			// bOpenCorrupted is turned off meanwhile, and the flag, content and stream are
			// restored or closed afterwards.
			bool result;
			if( !bOpened )
			{
				if( DiskFileSystem.Default.FileExists( m_fileName ) )
				{
					mainStream = LongFile.Open( m_fileName, FileMode.Open, FileAccess.Read, FileShare.None );
					try
					{
						archiveContent = CreateArchiveContent( mainStream, false );
						bool openCorrupted = bOpenCorrupted;
						bOpenCorrupted = false;
						try
						{
							if( archiveContent4Read.IsValidArchiveFile() )
							{
								result = true;
							}
							else
							{
								try
								{
									archiveContent4Read.GetZipItems();
									result = true;
								}
								catch
								{
									result = false;
								}
							}
						}
						finally
						{
							bOpenCorrupted = openCorrupted;
							archiveContent = null;
						}
					}
					finally
					{
						mainStream.Close();
						mainStream = null;
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		internal override void UpdateFileInfo( FileInfoBase fileInfo, string path )
		{
			// Same update pattern as SetFileComment, using the FileInfo update mode and refreshing
			// the stored attributes and times from fileInfo.
			Zip_ZipItem item = (Zip_ZipItem) GetContentItem( path );
			if( item == null )
			{
				throw new FileSystemItemNotFoundException( this, path, fileInfo.IsFile );
			}

			this.BeginUpdate();
			try
			{
				item.FillFromFileInfo( fileInfo, fStoreFileTime );
				if( !item.IsUpdated )
				{
					item.IsUpdated = true;
					item.updateMode = Zip_UpdateMode.FileInfo;
				}
				this.EndUpdate();
			}
			catch( Exception )
			{
				this.CancelUpdate();
				throw;
			}
		}

		protected internal override void SetLastWriteTimeSync( string path, DateTime lastWriteTime, AsyncOperation asyncOp )
		{
			// Only the write time changes; the FileInfo update mode is set on items not already
			// marked updated.
			OpenCheck();
			Zip_ZipItem item = (Zip_ZipItem) GetContentItem( path );
			if( item == null )
			{
				throw new FileSystemItemNotFoundException( path );
			}

			this.BeginUpdate();
			try
			{
				item.SetLastWriteTime( lastWriteTime );
				if( !item.IsUpdated )
				{
					item.IsUpdated = true;
					item.updateMode = Zip_UpdateMode.FileInfo;
				}
				this.EndUpdate();
			}
			catch( Exception )
			{
				this.CancelUpdate();
				throw;
			}
		}

		/// <summary>
		/// Creates or opens an archive in the specified stream.
		/// </summary>
		/// <param name="stream">The stream containing the archive.</param>
		/// <param name="create">true to create a new archive in the stream; false to open the existing one.</param>
		public override void Open( Stream stream, bool create )
		{
			// Works only for single-volume archives. It closes any current archive and marks the
			// stream as caller-owned with bCreate. Create truncates the stream and writes an empty
			// end record; open reads the existing items. Items are then subscribed to Changed and
			// the current directory is reset to "/".
			if( stream == null )
			{
				throw new ArgumentNullException( "stream" );
			}
			if( spanningMode != SpanningMode.None )
			{
				throw new ZipException( "Multi-volume archive is not allowed for creating/opening archive in stream.", ZipExceptionStatus.InvalidOperation );
			}

			Close();
			bCreate = true;
			if( create )
			{
				stream.SetLength( 0 );
			}
			archiveContent = CreateArchiveContent( stream, create );
			mainStream = stream;
			if( create )
			{
				archiveContent4Read.UpdateArchiveEnd( true );
			}
			else
			{
				archiveContent4Read.GetZipItems();
			}
			for( int i = 0; i < archiveContent4Read.ZipItems.Count; i++ )
			{
				( (Zip_ZipItem) archiveContent4Read.ZipItems[ i ] ).Changed += new EventHandler( archiveItem_ZipItem_Changed );
			}
			bOpened = true;
			m_currentDirectory = "/";
		}

        /// <summary>
        /// Create self-extracting archive.
        /// </summary>
        /// <param name="sfxFileName">The file name of the self-extracting archive to create.</param>

		public void CreateSfx( string sfxFileName )
		{
			// Builds a self-extracting file by copying the stub and then the archive bytes into
			// sfxFileName. The new file is then parsed and its end record rewritten, so offsets
			// account for the stub. The archive must not be multi-volume or already SFX, and an
			// open archive's stream must still be at position 0.
			Stream mainStream0;
			Stream mainStream2 = null;
			Stream mainStream3 = null;

			if( m_sSfxStubFileName == "" )
			{
				throw new ZipException( "Stub not specified.", ZipExceptionStatus.InvalidOperation );
			}

			if( !DiskFileSystem.Default.FileExists( m_sSfxStubFileName ) )
			{
				throw new ZipException( string.Format( "File '{0}' not found.", m_sSfxStubFileName ), ZipExceptionStatus.FileNotFound );
			}

			if( spanningMode != SpanningMode.None )
			{
				throw new ZipException( "Making SFX in conjunction with spanning mode enabled is not allowed.", ZipExceptionStatus.InvalidOperation );
			}

			if( this.InUpdate )
			{
				this.AbortUpdate();
			}
			if( bOpened && mainStream.Position != 0 )
			{
				throw new ZipException( "Archive has been modified. To make an SFX archive, please make sure the archive has not been modified since it's opened.", ZipExceptionStatus.InvalidOperation );
			}
			mainStream0 = mainStream;
			try
			{
				mainStream2 = LongFile.Open( m_sSfxStubFileName, FileMode.Open, FileAccess.Read, FileShare.None );
				mainStream3 = LongFile.Open( sfxFileName, FileMode.Create );

				Zip_ArchiveContent archiveContent2;
				bool isExe;
				if( bOpened )
				{
					mainStream0 = mainStream;
					isExe = archiveContent4Read.IsExe();
				}
				else
				{
					mainStream0 = new FileStream( m_fileName, FileMode.Open, FileAccess.Read, FileShare.None );
					archiveContent2 = (Zip_ArchiveContent) CreateArchiveContent( mainStream0, false );
					archiveContent2.GetZipItems();
					isExe = archiveContent2.IsExe();
					mainStream0.Position = 0;
				}

				if( isExe )
				{
					throw new ZipException( "Archive already has SFX stub.", ZipExceptionStatus.InvalidOperation );
				}

				// One progress total covers both copies: stub length plus archive length.
				SaveProgressEventArgs e = new SaveProgressEventArgs( AsyncOperation, SaveProgressState.SaveArchive, mainStream2.Length + mainStream0.Length );
				StreamFunctions.AppendStreamBinary( mainStream2, mainStream3, mainStream2.Length, BufferThreshold, this, e );
				// The opened archive's stream position is restored after copying, so the open
				// archive is left as it was.
				long ppp = mainStream0.Position;
				StreamFunctions.AppendStreamBinary( mainStream0, mainStream3, mainStream0.Length, BufferThreshold, this, e );
				mainStream0.Position = ppp;
				archiveContent2 = (Zip_ArchiveContent) CreateArchiveContent( mainStream3, false );
				archiveContent2.GetZipItems();
				archiveContent2.UpdateArchiveEnd( false );
			}
			finally
			{
				// Only a stream opened here is closed; an open archive's main stream stays open.
				if( !bOpened && mainStream0 != null )
				{
					mainStream0.Close();
				}
				if( mainStream2 != null )
				{
					mainStream2.Close();
				}
				if( mainStream3 != null )
				{
					mainStream3.Close();
				}
			}
		}

        /// <summary>
        /// Test whether the specified password matches the password of the file in the archive.
        /// </summary>

		public bool TestPassword( string fileName, string password )
		{
			// Unencrypted items accept any password. For encrypted items the encryption header
			// after the local header is read and checked against the given password; the archive
			// password is not changed.
			OpenCheck();

			EncryptionProcessor ddp;
			Zip_ZipItem item = (Zip_ZipItem) GetContentItem( fileName );
			if( item == null )
			{
				throw new FileSystemItemNotFoundException( this, fileName, true );
			}
			if( item.HasFlag( 0 ) )
			{
				ddp = EncryptionProcessorFactory.Create( item.encryptionAlgorithm, item );
				ddp.Initialize( EncryptionMode.Decrypt, item );
				mainStream.Position = item.localFileHeaderPosition;
                mainStream.Seek( item.GetLocalHeaderLength(), SeekOrigin.Current );
                ddp.SetPassword( password );
				ddp.ReadHeader( mainStream, mainStream.Position );
				return ddp.IsPasswordVerified( password, item );
			}
			else
			{
				return true;
			}
		}

		/// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current string.
		/// </summary>

		public override string ToString()
		{
			return ( base.ToString( "Zip" ) );
		}

		/// <summary>
		/// Tries to repair the archive and saving it to the same archive.
		/// </summary>
		/// <param name="sourceFileName">The file to be repaired.</param>
		public void Repair( string sourceFileName )
		{
			Repair( sourceFileName, null );
		}

		/// <summary>
		/// Tries to repair the archive and output to a specified file.
		/// </summary>
		/// <param name="sourceFileName">The file to be repairs.</param>
		/// <param name="outputFileName">The file name of the repaired output archive file. If outputFileName is omitted, the sourceFileName file will be repaired and be replaced by the output file.</param>
		public void Repair( string sourceFileName, string outputFileName )
		{
			// Confirms the output path can be created (creating and deleting it), then opens the
			// source with corruption tolerated. Each file is extracted into a temporary file and
			// added to a new Zip with the same password, method, level and attributes. Directory
			// items are carried over directly, and a failing file is left out. Without an output
			// name, the result replaces the source file.
			bool oFileSave = false;
			bool blockCorrupt;
			string strOutput1;
			string strTemp2 = string.Empty;

			if( bOpened )
			{
				throw new ZipException( "Archive is open.", ZipExceptionStatus.InvalidOperation );
			}

			strOutput1 = outputFileName;
			if( string.IsNullOrEmpty( outputFileName ) )
			{				
				// With no output name the repaired archive is first written to a fresh temporary
				// file.
				strOutput1 = Path.GetTempFileName();
			}

			FileStream output;

			try
			{
				if( string.IsNullOrEmpty( outputFileName ) )
				{
					strTemp2 = strOutput1;
					output = LongFile.Open( strTemp2, FileMode.Open, FileAccess.ReadWrite, FileShare.None );
					output.Close();
					ArchiverBase.DeleteIfExists( strOutput1 );

					output = LongFile.Open( strOutput1, FileMode.Create );
					output.Close();
					ArchiverBase.DeleteIfExists( strOutput1 );
				}
				else
				{
					strTemp2 = outputFileName;
					ArchiverBase.DeleteIfExists( strTemp2 );

					output = LongFile.Open( strTemp2, FileMode.Create );
					output.Close();
					ArchiverBase.DeleteIfExists( strTemp2 );
				}
			}
			catch( Exception ee )
			{
				throw new ZipException( string.Format( "Cannot create file '{0}'.", strTemp2 ), ZipExceptionStatus.CannotOpenFile, ee );
			}

			try
			{
				blockCorrupt = this.bOpenCorrupted;
				this.bOpenCorrupted = true;
				this.Open( sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
				oFileSave = this.ExtractCorruptedFiles;
				this.ExtractCorruptedFiles = true;

				Zip zip = new Zip();
				zip.Create( strOutput1 );
				// One temporary file is reused for every item and truncated before each
				// extraction.
				string strTempFile = Path.GetTempFileName();
				output = LongFile.Open( strTempFile, FileMode.Open );
		
				try
				{
					for( int index = 0; index < this.archiveContent4Read.ZipItems.Count; index++ )
					{
						Zip_ZipItem zipitem = ( Zip_ZipItem ) this.archiveContent4Read.ZipItems[ index ];
						// Directory items have no data, so the same item object is added to the
						// new archive.
						if( ( zipitem.attributes & FileAttributes.Directory ) != 0 )
						{
							zip.archiveContent4Read.ZipItems.Add( zipitem );
							continue;
						}

						ArchiveItem archiveItem = zipitem.getInfo( this );
						output.SetLength( 0 );
						try
						{
							// ExtractCorruptedFiles was turned on above, so damaged data is still
							// extracted instead of throwing on a checksum error.
							this.CopyTo( archiveItem, -1, output, 0, 0 );
							zip.Password = this.Password;

							zip.compressionMethod = this.compressionMethod;
							zip.iCompressLevel = this.iCompressLevel;

							zip.AddFile( output, zipitem.fileName);
							zip.SetAttributes( zipitem.fileName, zipitem.attributes, zipitem.lastAccessTime );
						}
						catch( Exception)
						{
						}
					}
				}
				finally
				{
					// The new archive is closed, which saves it, before the corruption setting is
					// restored.
					zip.Close();
					this.bOpenCorrupted = blockCorrupt;
				}
			}
			finally
			{
                output.Close();
				this.Close();
				this.ExtractCorruptedFiles = oFileSave;
			}
			if( string.IsNullOrEmpty( outputFileName ) )
			{
				// The original is deleted and the repaired copy takes its name; the temporary file
				// stays where it is.
				ArchiverBase.DeleteIfExists( this.FileName );
				LongFile.Copy( strOutput1, this.FileName, false );

			}
		}
	}
}
