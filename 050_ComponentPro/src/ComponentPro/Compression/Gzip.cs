using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;

using ComponentPro;
using ComponentPro.IO;
using ComponentPro.IO.LongPath;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Represents a Gzip compression format archiver.
	/// Use it to view, create, update and extract GZip (.gz) archives.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Gzip), "Gzip.bmp")]
	[Description("Gzip class provides essential members to create and open GZip archive.")]
	public class Gzip : ArchiverBase
	{
		private uint m_crc;
		private long m_sourceCrcBufferLength;
		private byte[] m_sourceBuffer;
		private long m_sourceBufferLength;
		private byte[] m_sourceCrcBuffer;
		private Stream m_stream;
		private CompressionLevel m_CompressionLevel;
		internal bool m_IsFileCompressed;

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the Gzip class.
		/// </summary>
		public Gzip()
		{
			// Zero lengths make DoWrite allocate both buffers on its first call, since no
			// bufferLength is zero.
			m_sourceCrcBufferLength = 0;
			m_sourceCrcBuffer = new byte[0];
			m_sourceBufferLength = 0;
			m_sourceBuffer = new byte[0];

			// Set through the property, so the default passes the same check as any later value.
			CompressionLevel = CompressionLevel.Low;
		}

		/// <summary>
		/// Initializes a new instance of the Gzip class based on the specified archive file.
		/// </summary>
		/// <param name="archiveFile">The archive file to create or open.</param>
		/// <exception cref="ArgumentException">The file name is invalid. For example, it refers to a non file-based file system or empty file name.</exception>
		/// <exception cref="ArgumentNullException">archiveFile is a null reference (<b>Nothing</b> in Visual Basic).</exception>
		/// <exception cref="PathTooLongException">The path is too long.</exception>
		/// <exception cref="FileNotFoundException">The archive cannot be found.</exception>
		/// <exception cref="FileLoadException">The archive cannot be loaded.</exception>
		/// <exception cref="DirectoryNotFoundException">The specified path is invalid (for example, it is on an unmapped drive).</exception>
		/// <exception cref="IOException">An I/O error occurred.</exception>
		/// <exception cref="FileSystemSecurityException">The calling thread does not have the access requested by FileSystemRights, or FileSystemRights contains an invalid flag.</exception>
		public Gzip(string archiveFile)
			: this()
		{
			Open(archiveFile);
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when a blank archive item name detected.
		/// </summary>
		[Description("Occurs when a blank archive item name detected.")]
		public event EventHandler<BlankArchiveItemNameDetectedEventArgs> BlankArchiveItemNameDetected;

		/// <summary>
		/// Raises the BlankArchiveItemNameDetected event.
		/// </summary>
		/// <param name="e">A BlankArchiveItemNameDetectedEventArgs that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnBlankArchiveItemNameDetected(BlankArchiveItemNameDetectedEventArgs e)
		{
			EventHelper.RaiseEvent(BlankArchiveItemNameDetected, this, e);
		}


		#endregion


		internal override void SaveHeader(System.IO.Stream dest, System.IO.Stream source, int i, int j)
		{
			m_Archive.Files[i].GetLocalFileHeadersFixedAlignment(source, 0);

			// Copies the compressed data plus the 8-byte gzip trailer (CRC-32 and input size, 4
			// bytes each). For example, a Size of 1000 copies 1008 bytes.
			long depth = ((GzipArchiveItem)m_Archive.Items[j]).Size;
			depth += 8;

			SaveProgressEventArgs e = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, depth);
			FileSystemIO.CopyStream(dest, source, depth, m_preciseProgressInterval, this, e);
		}

		internal override long GetArchiveItemCrcBufferLength(int i)
		{
			// An index past the last file, or a file with no buffer, reports 0.
			if (i >= m_Archive.Files.Count)
				return 0;

			GzipArchiveItem item = (GzipArchiveItem)m_Archive.Files[i];
			if (item.Buffer == null)
				return 0;

			return item.Buffer.Length;
		}

		#region Protected members

		internal override void DoWrite(ProgressFileItem currentProgressFileItem, bool preserveFileLastWriteTimeForUpdate, AbaZipper abaZipper, int bufferLength, Stream source, Stream dest, ref long sourceProcessedBytes, ref long destProcessedBytes, ref uint crc32)
		{
			long destLength = 0;
			long length = source.Length;

			if (m_sourceCrcBufferLength != bufferLength || m_sourceCrcBuffer == null)
			{
				m_sourceCrcBuffer = new byte[bufferLength];
				m_sourceCrcBufferLength = bufferLength;
			}

			if (m_sourceBufferLength != bufferLength || m_sourceBuffer == null)
			{
				// Sized 10% above the input block so a block that deflates larger than it started
				// still fits. For example, Low gives 524288 * 1.1 = 576716 bytes after truncation.
				m_sourceBuffer = new byte[(long)(1.1 * bufferLength)];
				// Records the input block size rather than the array length, so the check above
				// compares like with like against bufferLength.
				m_sourceBufferLength = bufferLength;
			}

			DeflateFormat deflater = new DeflateFormat(DeflateOptions.Default, (byte)CompressionLevel,
													   false, currentProgressFileItem, false);

			source.Seek(0, SeekOrigin.Begin);
			while (!currentProgressFileItem.CheckForCancellation() && sourceProcessedBytes < length)
			{
				long available = length - sourceProcessedBytes;
				long count = available > bufferLength ? bufferLength : available;
				// A short read ends the loop without counting the block, and so does disposal
				// during the write.
				if (m_disposed || source.Read(m_sourceCrcBuffer, 0, (int)count) != count)
					break;

				try
				{
					// The checksum is taken over the uncompressed block before it is compressed.
					Crc32Helper.ComputeSourceChecksum(m_sourceCrcBuffer, (uint)count, ref crc32);

					// The third argument is true only for the block that reaches the end of the
					// source, so the deflater knows to finish the stream there. With 1200000 bytes
					// and 524288-byte blocks, only the third block, of 151424 bytes, is final.
					if (!deflater.CompressStream((uint)bufferLength, count, (sourceProcessedBytes + count >= length),
												  m_sourceCrcBuffer, ref destLength, ref m_sourceBuffer))
						throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);

					sourceProcessedBytes += count;

				}
				catch
				{
					// Any failure while checksumming or compressing ends the write here. Size,
					// UncompressedSize and Crc32 are then left as they were.
					deflater.DisposeInternal();
					throw;
				}

				if (!StreamUtil.CopyStream(m_sourceBuffer, 0, (int)destLength, dest))
				{
					// Out of disk space.
					sourceProcessedBytes -= count;
					break;
				}

				FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, TransferState.CompressingData, sourceProcessedBytes, (long)count, currentProgressFileItem));
				destProcessedBytes += destLength;

			}

			((GzipArchiveItem)abaZipper).Size = destProcessedBytes;
			abaZipper.UncompressedSize = length;
			((GzipArchiveItem)abaZipper).Crc32 = ~crc32;
		}

		internal override ArchiveItemIO CreateLocalHeaderIO(Stream stream, bool putSignature)
		{
			return new GzipFile(stream);
		}

		internal override void OnProcessingItem(AbaZipper abaZipper)
		{
			int i = GetIndexOf(abaZipper);
			GzipArchiveItem item = (GzipArchiveItem)m_Archive.Items[i];

			// The buffer is copied to a temp file before the base call. GetContent reopens this
			// file when Buffer can no longer be read.
			item.Content = Path.GetTempFileName();
			FileStream contentStream = LongFile.Open(item.Content, FileMode.Create);
			item.Buffer.Seek(0, SeekOrigin.Begin);
			FileSystemIO.CopyStream(item.Buffer, contentStream,
									item.Buffer.Length, null, null, null);
			contentStream.Close();

			base.OnProcessingItem(abaZipper);
		}

		internal override void GetContent(int i, ref String fileName, ref Stream stream)
		{
			GzipArchiveItem item = (GzipArchiveItem)m_Archive.Items[i];
			if (!item.Buffer.CanRead && !String.IsNullOrEmpty(item.Content)
				&& DiskFileSystem.Default.FileExists(item.Content))
			{
				fileName = item.Content;
				stream = LongFile.Open(fileName, FileMode.Open);
			}
			else
			{
				fileName = Path.GetTempFileName();
				stream = LongFile.Open(fileName, FileMode.Create);
				// Copies everything from the item offset to the end of the archive into a new temp
				// file. For example, Offset 10 in a 1010-byte archive copies 1000 bytes.
				long available = item.Offset;
				m_ioContext.Seek(available, SeekOrigin.Begin);
				SaveProgressEventArgs e = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.BackupArchive, m_ioContext.Length - available);
				FileSystemIO.CopyStream(m_ioContext, stream, m_ioContext.Length - available, m_preciseProgressInterval, this, e);
			}
		}

		internal override void PutContent(int i, Stream sourceStream, long length, Stream dest)
		{
			GzipArchiveItem item = (GzipArchiveItem)m_Archive.Files[i];
			// Captured before base.PutContent, so the close below acts on the buffer and flag as
			// they were on entry.
			bool isTempStream = item.IsTempStream;

			Stream temp = item.Buffer;

			// An unmodified item is left untouched.
			if (item.IsModified)
			{
				// Seek, then SetLength, truncates the buffer to exactly length bytes before the
				// base call writes into it.
				item.Buffer.Seek(length, SeekOrigin.Begin);
				item.Buffer.SetLength(length);

				base.PutContent(i, sourceStream, length, item.Buffer);

				if (item.IsModified)
				{
					if (isTempStream)
					{
						if (temp != null)
							temp.Close();
					}
				}
			}
		}

		internal override bool CopyOtherSegments(int j, Stream dest, ref TransferConfirmNextActions nextActions, FileSystemTransferStatistics stats)
		{
			GzipArchiveItem item = (GzipArchiveItem)m_Archive.Files[j];
			if (item.Buffer == null)
			{
				// An item with no buffer of its own reads straight from the archive stream.
				// IsTempStream is false so that Close and RemoveAt never close the shared stream
				// through this item.
				item.Buffer = m_ioContext;
				item.IsTempStream = false;
			}

			return base.CopyOtherSegments(j, item.Buffer, ref nextActions, stats);
		}

		public override void Close()
		{
			// Not done: release the archive stream and the temp buffers, then drop the archive
			// without the finishing steps below.
			if (!m_done)
			{
				if (m_ioContext != null)
					m_ioContext.Close();
				m_ioContext = null;

				if (m_Archive != null)
				{
					for (int i = 0; i < m_Archive.Files.Count; i++)
					{
						GzipArchiveItem item = (GzipArchiveItem)m_Archive.Files[i];
						if (item.IsTempStream)
							item.Buffer.Close();
					}
				}
				m_Archive = null;

				return;
			}

			DeleteCentralDirectoryBackupFile();

			// A writable archive stream that is still empty ends with no items.
			if (m_ioContext != null && m_ioContext.CanWrite && m_ioContext.Length == 0)
			{
				m_Archive.Clear();
			}

			if (m_Archive != null)
			{
				for (int i = 0; i < m_Archive.Files.Count; i++)
				{
					GzipArchiveItem item = (GzipArchiveItem)m_Archive.Files[i];
					if (item.Buffer != null && item.IsTempStream)
						item.Buffer.Close();

				}
			}
			// Reset so that a second Close takes the short path above.
			m_done = false;


			// A stream supplied by the caller is left open here.
			if (!m_userIOContext && m_ioContext != null)
				m_ioContext.Close();
			m_ioContext = null;
			m_Archive = null;
		}

		internal override void InitArchiveItem(AbaZipper archiveItem, bool putNumbersInLittleEndian)
		{
			GzipArchiveItem item = (GzipArchiveItem)archiveItem;
			item.ResetInfo();

			item.IsModified = true;
			// Matches GzipFormat.DefaultMethod.
			item.CompressionMethod = (byte)8;

			item.Crc32 = UInt32.MaxValue;
			item.ExtractVersion = (byte)4;

			item.CMF = (byte)0x1f;
			// Matches GzipFormat.DefaultFG, the byte that follows DefaultCMF.
			item.FG = (byte)0x8B;
			item.IsFileCompressed = m_IsFileCompressed;
		}

		internal override long GetBufferLength(AbaZipper item)
		{
			// Block size per level: High 1572864 (1.5 MiB), Low 524288 (512 KiB), Medium and
			// anything else 1 MiB.
			switch (CompressionLevel)
			{
				case CompressionLevel.High:
					return 1572864;
				case CompressionLevel.Low:
					return 524288;
				case CompressionLevel.Medium:
				default:
					return (1024 * 1024);
			}
		}


		internal override void GetCentralDirectoryRecords()
		{
			base.GetCentralDirectoryRecords();

			for (int i = 0; i < m_Archive.Files.Count; i++)
			{
				// Every blank-named item is offered to the host through
				// BlankArchiveItemNameDetected.
				if (String.IsNullOrEmpty(m_Archive.Files[i].Name))
					ProcessBlankArchiveItemName(i);
			}
		}

		private void ProcessBlankArchiveItemName(int i)
		{
			BlankArchiveItemNameDetectedEventArgs e = new BlankArchiveItemNameDetectedEventArgs(
				AsyncOperation);

			OnBlankArchiveItemNameDetected(e);
			// Removal takes precedence over any name the handler supplied.
			if (e.Remove)
			{
				m_Archive.Files.RemoveAt(i);
				return;
			}

			// If it has been cancelled or the user does not specify a file name.
			if (e.Cancel || String.IsNullOrEmpty(e.ArchiveItemName))
				m_Archive.Files[i].Name = Path.GetFileNameWithoutExtension(FileName);
			else
				m_Archive.Files[i].Name = e.ArchiveItemName;

			((GzipArchiveItem)m_Archive.Files[i]).CheckGzipExtraField(CheckGzipExtraFieldOptions.SetFileName);
		}

		internal override AbaZipper CreateArchiveItem()
		{
			return new GzipArchiveItem();
		}

		internal override ArchiveItem CreateArchiveItemRecord()
		{
			return new ArchiveItem(this);
		}
		#endregion

		#region Public members

		/// <summary>
		/// Sets the comment of the specified Gzip archive item. 
		/// </summary>
		/// <param name="fileInfo">An ArchiveItem that specifies the Gzip archive item.</param>
		/// <param name="comment">The comment of the archive item.</param>
		public void SetFileComment(ArchiveItem fileInfo, string comment)
		{
			if (fileInfo == null)
				throw new ArgumentNullException("fileInfo");

			SetFileComment(fileInfo.FullName, comment);
		}

		/// <summary>
		/// Sets the comment of the Gzip archive item.
		/// </summary>
		/// <param name="archiveItemPath">The path of the Gzip archive item.</param>
		/// <param name="comment">The comment to set for the archive item.</param>
		/// <exception cref="ArgumentNullException">path is a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ArgumentException">The path string contains one or more of invalid characters; or path is an empty string "" or contains whitespace.</exception>
		/// <exception cref="ProcessingFileException">An error occurred while processing the file.</exception>
		/// <exception cref="FileSystemSecurityException">The caller does not have the permission required to perform this operation.</exception>
		/// <exception cref="FileSystemItemNotFoundException">path cannot be found.</exception>
		public void SetFileComment(string archiveItemPath, string comment)
		{
			ValidatePath(archiveItemPath, "archiveItemPath");

			GzipArchiveItem item = (GzipArchiveItem)GetArchiveItem(archiveItemPath);
			if (item == null)
				throw new FileSystemItemNotFoundException(this, archiveItemPath, true);

			CheckDisposed();
			CheckIfBufferIsNull();

			BeginUpdate();
			try
			{
				item.Comment = comment;
				// An item that is already modified keeps its earlier ModificationActions; only the
				// first change records this action.
				if (!item.IsModified)
				{
					item.IsModified = true;
					item.ModificationActions = RfcGzipArchiveItemModificationActions.SetGzipFileComment;
				}

				EndUpdate();
			}
			catch
			{
				// Undoes the BeginUpdate before rethrowing, so a failed change leaves no update
				// open.
				CancelUpdate();
				throw;
			}
		}

		#region Handle folders

		/// <summary>
		/// Creating directories is not supported.
		/// </summary>
		/// <param name="path">The path of directory to create.</param>
		/// <exception cref="NotSupportedException">The file system does not support the operation.</exception>
		protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "CreateDirectory"));
		}

		/// <summary>
		/// Deleting files is not supported.
		/// </summary>
		/// <param name="path">The path to the file to delete.</param>
		/// <exception cref="System.NotSupportedException">The file system does not support the operation.</exception>
		protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "DeleteFile"));
		}

		/// <summary>
		/// Deleting directories is not supported.
		/// </summary>
		/// <param name="path">The path to the directory to delete.</param>
		/// <exception cref="System.NotSupportedException">The file system does not support the operation.</exception>
		protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			throw new NotSupportedException(String.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
		}

		#endregion

		/// <summary>
		/// Transfers data from the specified source stream to the file.
		/// </summary>
		/// <param name="source">The Stream that contains the file data.</param>
		/// <param name="currentProgressFileItem">Information about the progress of a file being processed by the component used to transfer data.</param>
		/// <param name="asyncOp">
		/// The AsyncOperation is used to track lifetime of the asynchronous operation. The System.ComponentModel.AsyncOperation class 
		/// represents an asynchronous operation. A single instance of the System.ComponentModel.AsyncOperation class could be used across 
		/// multiple threads. Each thread that works on behalf of a given System.ComponentModel.AsyncOperation must call the
		/// System.ComponentModel.AsyncOperation.Post or System.ComponentModel.AsyncOperation.PostOperationCompleted
		/// to raise an event (ProgressChanged/Completed) on the proper thread.
		/// </param>
		/// <returns>The number of bytes transferred.</returns>
		/// <exception cref="ZipException">The archive already contains a file.</exception>
		protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, System.IO.Stream source, AsyncOperation asyncOp)
		{
			// A gzip archive holds a single file, so adding to a non-empty archive throws
			// ShouldCreateSeparateArchivers.
			if (m_Archive.Files.Count >= 1)
			{
				throw new ZipException("Gzip does not support adding more than one file to an archive."
										  , ZipExceptionStatus.ShouldCreateSeparateArchivers);
			}

			return base.TransferDataFromStreamToFileSync(currentProgressFileItem, source, asyncOp);
		}

		/// <summary>
		/// You should not call this member directly. It's for internal use only.
		/// </summary>
		/// <remarks>
		/// This member extracts the file from the Gzip archive to a given stream.
		/// </remarks>
		protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
		{
			CheckDisposed();
			// The data is decompressed from the start of the archive stream, so starting at a
			// nonzero offset is rejected.
			if (currentProgressFileItem.SourceOffset > 0)
				throw new FileSystemNotSupportedException(String.Format("The '{0}' operation is not supported.", "Seek"));

			// Decompression always begins at position 0 of the archive stream, whatever an earlier
			// read left behind.
			m_ioContext.Position = 0;
			using (DeflateStream assembler = new DeflateStream(m_ioContext, CompressionMode.Decompress, true))
			{
				byte[] buffer = new byte[1024 * 1024];
				int count;

				long processedBytes = 0;
				// Reads in 1 MiB chunks and raises progress after each write. The return value
				// counts decompressed bytes.
				while ((count = assembler.Read(buffer, 0, 1024 * 1024)) > 0)
				{
					output.Write(buffer, 0, count);
					processedBytes += count;

					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, forComparison ? TransferState.ComparingData : TransferState.CompressingData
															  , processedBytes, count, currentProgressFileItem));

				}

				return processedBytes;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the compression level used for archive updating (Low, Medium, and High).
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(CompressionLevel.Low)]
		[Description("Specifies the compression level used for archive updating (Low, Medium, and High).")]
		public CompressionLevel CompressionLevel
		{
			get
			{
				return m_CompressionLevel;
			}
			set
			{
				// Every level except No is accepted.
				if (value == CompressionLevel.No)
					throw new ArgumentException("Gzip does not support no compression level.");

				m_CompressionLevel = value;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Sets the time the specified file or directory was last written to. 
		/// </summary>
		/// <param name="path">The file or directory for which to set the time.</param>
		/// <param name="lastWriteTime">A DateTime containing the value to set for the last write time of path.</param>
		/// <exception cref="ArgumentNullException">Path is a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ProcessingFileException">An error occurred while processing the file.</exception>
		/// <exception cref="ArgumentException">The path is an empty string "" or contains whitespace.</exception>
		///	<exception cref="FileSystemSecurityException">The caller does not have the permission required to perform this operation.</exception>
		/// <exception cref="FileSystemItemNotFoundException">The file or directory cannot be found.</exception>
		public override void SetLastWriteTime(string path, DateTime lastWriteTime)
		{
			ValidatePath(path, "path");
			CheckDisposed();
			SetLastWriteTimeSync(path, lastWriteTime, AsyncOperation);
		}

		/// <summary>
		/// Extracts the archived file to the specified file.
		/// </summary>
		/// <param name="destinationFileInfo">The destination file.</param>
		/// <returns>The number of bytes transferred.</returns>
		public long Extract(FileInfoBase destinationFileInfo)
		{
			if (destinationFileInfo == null)
				throw new ArgumentNullException("destinationFileInfo");

			return CopyToFile(null, destinationFileInfo, null, AsyncOperation);
		}

		/// <summary>
		/// Extracts the archived file to the specified local file path.
		/// </summary>
		/// <param name="destinationFilePath">The path of the destination file.</param>
		/// <returns>The number of bytes transferred.</returns>
		public long Extract(string destinationFilePath)
		{
			FileSystemPath.ValidateLocalPath(destinationFilePath, "destinationFilePath");

			return CopyToFile(new DiskFileSystem(),
								null, destinationFilePath, AsyncOperation);
		}

		private long CopyToFile(FileSystem destFs, FileInfoBase destFile, string destRelativePath, AsyncOperation asyncOp)
		{
			// A gzip archive holds one file, so extraction always takes item 0. An empty archive
			// throws FileNotFound.
			ArchiveItem sourceItem = GetArchiveItem(0);
			if (sourceItem == null)
				throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

			ProgressFileItem item = FileSystemTransferStatistics.CalcFileToFileTransferStatistics(asyncOp,
												this, sourceItem, null, null, 0,
												 destFs, destFile, destRelativePath,
												null, 0, -1);

			return CopyToSync(item, asyncOp);
		}

		/// <summary>
		/// Extracts the archived file to the specified stream.
		/// </summary>
		/// <param name="destStream">The destination stream.</param>
		/// <returns>The number of bytes transferred.</returns>
		public long Extract(Stream destStream)
		{
			if (destStream == null)
				throw new ArgumentNullException("destStream");

			return CopyToStream(destStream, AsyncOperation);
		}

		private long CopyToStream(Stream destStream, AsyncOperation asyncOp)
		{
			ArchiveItem sourceItem = GetArchiveItem(0);
			if (sourceItem == null)
				throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);

			ProgressFileItem item = FileSystemTransferStatistics.CalcFileToFileTransferStatistics(asyncOp,
												this, sourceItem, null, null, 0,
												 null, null, null,
												destStream, 0, -1);

			return CopyToSync(item, asyncOp);
		}

		/// <summary>
		/// Sets the time the specified file or directory was last written to. 
		/// </summary>
		/// <param name="path">The file or directory for which to set the time.</param>
		/// <param name="lastWriteTime">A DateTime containing the value to set for the last write time of path.</param>
		/// <param name="asyncOp">
		/// The AsyncOperation is used to track lifetime of the asynchronous operation. The System.ComponentModel.AsyncOperation class 
		/// represents an asynchronous operation. A single instance of the System.ComponentModel.AsyncOperation class could be
		/// used across multiple threads. Each thread that works on behalf of a given System.ComponentModel.AsyncOperation must call
		/// System.ComponentModel.AsyncOperation.Post or System.ComponentModel.AsyncOperation.PostOperationCompleted
		/// to raise an event (ProgressChanged/Completed) on the proper thread.
		/// </param>
		/// <exception cref="FileSystemItemNotFoundException">The file or directory cannot be found.</exception>
		protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
		{
			CheckDisposed();
			GzipArchiveItem item = (GzipArchiveItem)GetArchiveItem(path);
			if (item == null)
				throw new FileSystemItemNotFoundException(path);

			BeginUpdate();
			try
			{
				item.LastWriteTime = lastWriteTime;
				// Same rule as SetFileComment: only the first change on an unmodified item sets
				// ModificationActions.
				if (!item.IsModified)
				{
					item.IsModified = true;
					item.ModificationActions = RfcGzipArchiveItemModificationActions.SetGzipLastWriteTime;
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
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return base.ToString("Gzip");
		}

		#endregion
	}
}
