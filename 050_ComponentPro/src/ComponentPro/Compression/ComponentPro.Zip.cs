using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using ComponentPro.IO;
using ComponentPro.IO.LongPath;


namespace ComponentPro.Compression
{
  /// <summary>
  ///   Provides properties and methods for creating and extracting GZip (GNU ZIP) archives.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
  [System.ComponentModel.ToolboxItem(true)]
  [System.ComponentModel.Description("Gzip class provides essential members to create and open GZip archive.")]
  public partial class Gzip : ArchiverBase
  {
    /// <summary>
    ///   Initializes a new instance of the Gzip class.
    /// </summary>
    public Gzip()
    {
      // Zero lengths and empty arrays make the first FinishExtractFile call allocate buffers of
      // the requested size.
      BufferLengthForCompressedStream = 0;
      BufferTempFull = new byte[0];
      BytesLengthForTruncatedCompressedStream = 0;
      CompressedLocalHeaderTruncated = new byte[0];

      // Set through the property, which rejects CompressionLevel.None. Low matches the
      // DefaultValue declared on it.
      this.CompressionLevel = CompressionLevel.Low;
    }

    /// <summary>
    ///   Initializes a new instance of the Gzip class and loads the .gzip, .gz or .z file.
    /// </summary>
    /// <param name="archiveFile">Path of the file to load as an existing archive.</param>
    public Gzip(string archiveFile) : this()
    {
      Open(archiveFile);
    }

    #region Protected (ArchiverBase) Members

    internal override void SaveAsIs(System.IO.Stream inputStream, System.IO.Stream destinationStream, int indexInCurrentArray,
      int indexInBackupArray)
    {
      _items.ItemsArray[indexInCurrentArray].SeekToDataStart(destinationStream, 0);
      // Copies the compressed data plus 8 more bytes. In gzip those 8 bytes are the trailer:
      // CRC-32 and uncompressed length, 4 bytes each. A CompressedSize of 1,000 copies 1,008
      // bytes. The size comes from the backup array, while the positioning uses the current array.
      long totalBytesToSave = ((GzipItem) _items.ItemsArrayBackup[indexInBackupArray]).CompressedSize + 8;
      SaveProgressEventArgs progress =
        new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, totalBytesToSave);
      ZippingUtility.CopyStreamData(inputStream, destinationStream, totalBytesToSave, progressInfo, this, progress);
    }

    internal override long GetLocalHeaderOffsetForEvents(int fileIndex)
    {
      // Past the end of the list, or before an item has its own destination stream, the offset is
      // reported as 0.
      if (fileIndex >= _items.ItemsArray.Count) return 0L;

      GzipItem item = (GzipItem) _items.ItemsArray[fileIndex];
      if (item.DestinationStream == null) return 0L;

      // The current end of the destination stream stands for the position reached so far.
      return item.DestinationStream.Length;
    }

    /// <summary>
    ///   Update progress info during extraction.
    /// </summary>
    /// <param name="currentProgressFileItem">Current progress item.</param>
    /// <param name="goingToBeDecrypted">Whether or not file data should be 
    ///   decrypted.</param>
    /// <param name="item">Item to be updated.</param>
    /// <param name="bufferSize">Size of buffer for properly reading 
    ///   interstream.</param>
    /// <param name="inputStream">Source stream.</param>
    /// <param name="outputStream">Destination stream.</param>
    /// <param name="dataComputedInStream">Computed amount of data in stream.</param>
    /// <param name="compressedSizeComputedInStream">Size used in stream.</param>
    /// <param name="crc32">Crc of stream.</param>
    internal override void FinishExtractFile(ProgressFileItem currentProgressFileItem, bool goingToBeDecrypted,
      ZippedFileItem item, int bufferSize, System.IO.Stream inputStream, System.IO.Stream outputStream,
      ref long dataComputedInStream, ref long compressedSizeComputedInStream, ref uint crc32)
    {
      long uncompressedBytesProcessed = 0;

      long totalBytesToRead = inputStream.Length;

      // prepare the buffer
      if ((BufferLengthForCompressedStream != bufferSize) || (BufferTempFull == null))
      {
        // Buffers are kept between calls and replaced only when bufferSize changes, so repeated
        // entries of the same size allocate once.
        BufferTempFull = new byte[bufferSize];
        BufferLengthForCompressedStream = bufferSize;
      }

      if ((BytesLengthForTruncatedCompressedStream != bufferSize) || (CompressedLocalHeaderTruncated == null))
      {
        // The output buffer is 10% larger than an input block, so deflated data that grows past
        // the input size still fits. A 524,288-byte block gives a 576,716-byte buffer, with the
        // fraction truncated.
        CompressedLocalHeaderTruncated = new byte[(int) (1.1 * bufferSize)];
        BytesLengthForTruncatedCompressedStream = bufferSize;
      }

      GzipDeflater gzipDeflater = new GzipDeflater(ProductInfo.DistributorCompanyId,
        (byte) this.CompressionLevel, false, currentProgressFileItem, false);

      // The input is always compressed from its start, and its full Length is the amount expected,
      // so a partly consumed stream is still processed whole.
      inputStream.Seek(0L, SeekOrigin.Begin);

      while (!currentProgressFileItem.CheckForCancellation() && (dataComputedInStream < totalBytesToRead))
      {
        // progress counting
        long bytesRemainingInInput = totalBytesToRead - dataComputedInStream;
        // Blocks are at most bufferSize long. 1,200,000 input bytes with a 524,288-byte buffer
        // give blocks of 524,288, 524,288 and 151,424.
        long currentBlockSize = bytesRemainingInInput > bufferSize ? bufferSize : bytesRemainingInInput;

        // Hitting the demo limit or a short read ends the loop quietly, without raising an error.
        if (this.DemoLimitationReached || inputStream.Read(BufferTempFull, 0, (int) currentBlockSize) != currentBlockSize)
          break;

        // calculate CRC for the source stream.
        try
        {
          // CRC-32 is taken over the raw input before deflating, so it describes the uncompressed
          // data.
          CrcHelper.CalculateCrc(BufferTempFull, (uint) currentBlockSize, ref crc32);

          // The third argument is true only for the block that reaches the end of the input, which
          // tells the deflater to finish the stream. uncompressedBytesProcessed receives the
          // number of bytes placed in CompressedLocalHeaderTruncated, which is the count written
          // out below.
          if (!gzipDeflater.Deflate
                ((uint) bufferSize, currentBlockSize,
                  (dataComputedInStream + currentBlockSize >= totalBytesToRead),
                  BufferTempFull, ref uncompressedBytesProcessed, ref CompressedLocalHeaderTruncated))
          {
            throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
          }

          dataComputedInStream += currentBlockSize;
        }
        catch
        {
          // Any failure in this block finishes the deflater and passes the exception on. That
          // includes the invalid-format exception just above. The item's sizes and CRC are then
          // left as they were.
          gzipDeflater.ForceFinish();
          throw;
        }

        if (!StreamBufferUtility.WriteBufferToStream(CompressedLocalHeaderTruncated, 0, (int) uncompressedBytesProcessed,
          outputStream))
        {
          // On a failed write the block is taken back out of the count, so dataComputedInStream
          // covers only bytes that reached the output.
          dataComputedInStream -= currentBlockSize;
          break;
        }
        // progress: notify writing completed
        FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(AsyncOperation,
          TransferState.TransferingInProgress, dataComputedInStream, currentBlockSize, currentProgressFileItem);
        FileSystemProgressEventArgs.RaiseEvent(e);

        // The compressed size grows by the output byte count of each block, not by the input block
        // size.
        compressedSizeComputedInStream += uncompressedBytesProcessed;
      }

      ((GzipItem) item).CompressedSize = compressedSizeComputedInStream;
      // The uncompressed size is the full input length. The CRC is complemented at the end, as
      // CRC-32 requires.
      item.UncompressedSize = totalBytesToRead;
      ((GzipItem) item).Crc32 = ~crc32;
    }

    internal override ArchiveBinaryReader CreateBinaryReader(Stream inputStream, bool buffered)
    {
      // The buffered flag has no effect for gzip.
      return new GzipBinaryReader(inputStream);
    }

    internal override void FlushArchive(ZippedFileItem archiveItemFromFileInfo)
    {
      int itemIndex = GetIndexInTempCollection(archiveItemFromFileInfo);
      GzipItem item = (GzipItem) _items.ItemsArrayBackup[itemIndex];
      // The temp file name is kept on the backup item so GetAmountOfDataInFile can reopen it once
      // the destination stream can no longer be read. GetTempFileName creates an empty file, which
      // FileMode.Create then truncates and overwrites.
      item.TempFile = System.IO.Path.GetTempFileName();

      FileStream st = LongFile.Open(item.TempFile, FileMode.Create);
      // Rewound so the whole destination stream is copied, not just what follows the current
      // position.
      item.DestinationStream.Seek(0, SeekOrigin.Begin);
      ZippingUtility.CopyStreamData(item.DestinationStream, st, item.DestinationStream.Length, null, null,
        null);

      // Closing flushes the copy to disk; only the file name is kept.
      st.Close();

      base.FlushArchive(archiveItemFromFileInfo);
    }

    /// <summary>
    ///   Get amount of data in stream.
    /// </summary>
    /// <param name="fileIndex">File index.</param>
    /// <param name="dataSourceFileName">Source file to find in it.</param>
    /// <param name="destStream">Stream with data.</param>
    internal override void GetAmountOfDataInFile(int fileIndex, ref string dataSourceFileName, ref Stream destStream)
    {
      GzipItem bytesSource = (GzipItem) _items.ItemsArrayBackup[fileIndex];

      // The saved temp file is used only when the destination stream is unreadable and the file
      // still exists. Otherwise the data is rebuilt from the archive reader.
      if ((!bytesSource.DestinationStream.CanRead) &&
          (!string.IsNullOrEmpty(bytesSource.TempFile)) &&
          (DiskFileSystem.Default.FileExists(bytesSource.TempFile)))
      {
        dataSourceFileName = bytesSource.TempFile;
        destStream = LongFile.Open(dataSourceFileName, FileMode.Open);
      }
      else
      {
        // The stream opened here is handed to the caller and left open.
        dataSourceFileName = System.IO.Path.GetTempFileName();
        destStream = LongFile.Open(dataSourceFileName, FileMode.Create);

        long localHeaderOffset = bytesSource.RelativeLocalHeaderOffset;
        reader.Seek(localHeaderOffset, SeekOrigin.Begin);
        SaveProgressEventArgs progress = new SaveProgressEventArgs(AsyncOperation,
          SaveProgressState.BackupArchive, reader.Length - localHeaderOffset);
        // Everything from the entry's header offset to the end of the archive is copied. With a
        // 10,000-byte archive and an offset of 10, that is 9,990 bytes.
        ZippingUtility.CopyStreamData(reader, destStream, reader.Length - localHeaderOffset, 
          progressInfo, this, progress);
      }
    }

    internal override void UpdateStreamWithModification(int fileIndex, Stream changedToStream, long backupBytesLength,
      Stream bytesSource)
    {
      GzipItem item = (GzipItem) _items.ItemsArray[fileIndex];
      bool needToDeleteHelperFile = item.NeedToDestroyDestinationStream;

      string helperFileToDelete = string.Empty;
      Stream oldDataStream = item.DestinationStream;

      if (item.IsModified)
      {
        // Seeking and truncating to backupBytesLength keeps the preserved prefix and drops
        // anything after it, so the base update writes from that point on.
        item.DestinationStream.Seek(backupBytesLength, SeekOrigin.Begin);
        item.DestinationStream.SetLength(backupBytesLength);
        base.UpdateStreamWithModification(fileIndex, changedToStream, backupBytesLength, item.DestinationStream);

        if (item.IsModified)
        {
          if (needToDeleteHelperFile)
          {
            // The old stream is closed only when the item is marked as owning it. Items that share
            // the archive reader are marked otherwise.
            if (oldDataStream != null)
              oldDataStream.Close();

            if (!string.IsNullOrEmpty(helperFileToDelete) &&
              DiskFileSystem.Default.FileExists(helperFileToDelete))
            {
              try
              {
                DeleteDiskFile(helperFileToDelete);
              }
              // ignored on update
              catch { }
            }
          }
        }
      }
    }

    internal override bool UpdateSourceStreamByRecord(int fileIndex, Stream compressedValue,
      ref TransferConfirmNextActions totalFlags, FileSystemTransferStatistics transferStatistics)
    {
      // Gzip Item can have only 1 stream
      GzipItem tempItem = (GzipItem) _items.ItemsArray[fileIndex];

      if (tempItem.DestinationStream == null)
      {
        // A gzip item holds a single stream. With none of its own, it reads straight from the
        // archive reader. Marking it as not owned keeps Close from closing the reader through the
        // item.
        tempItem.DestinationStream = reader;
        tempItem.NeedToDestroyDestinationStream = false;
      }

      return base.UpdateSourceStreamByRecord(fileIndex, tempItem.DestinationStream, ref totalFlags,
        transferStatistics);
    }

    public override void Close()
    {
      // An unmodified archive just releases its streams; only a modified one is finalized.
      if (!modified)
      {
        if (reader != null)
          reader.Close();
        reader = null;
        if (_items != null)
        {
          for (int fileIndex = 0; fileIndex < _items.ItemsArray.Count; fileIndex++)
          {
            GzipItem item = (GzipItem) _items.ItemsArray[fileIndex];
            // Only streams the item owns are closed; streams shared with the reader are handled by
            // the reader code below.
            if (item.NeedToDestroyDestinationStream)
              item.DestinationStream.Close();
          }
        }
        _items = null;
      }
      else
      {
        // close modified archive
        FinalizeArchiveUpdateInProgress();

        // solve situation with empty archive saving
        if ((reader != null) && (reader.CanWrite) && (reader.Length == 0))
          _items.DeleteAllFiles();

        // Item streams are closed only after FinalizeArchiveUpdateInProgress has run.
        if (_items != null)
        {
          for (int fileIndex = 0; fileIndex < _items.ItemsArray.Count; fileIndex++)
          {
            GzipItem item = (GzipItem) _items.ItemsArray[fileIndex];
            if ((item.DestinationStream != null) && (item.NeedToDestroyDestinationStream))
              item.DestinationStream.Close();
          }
        }

        // Cleared so a later Close takes the unmodified path.
        modified = false;
      }

      // On the unmodified path reader is already null here, so KeepReaderOpenAfterClose matters
      // only after a modified archive was finalized.
      if (!KeepReaderOpenAfterClose && (reader != null))
        reader.Close();

      // Both are always cleared, so the instance holds no archive after Close.
      reader = null;
      _items = null;
    }

    internal override void GetCompressionOptions(ZippedFileItem metaData, bool flag)
    {
      GzipItem metaDataInfo = (GzipItem) metaData;
      // Reset first, so the fixed gzip values below are not overwritten by defaults.
      metaDataInfo.ResetToDefaultValues();
      metaDataInfo.IsModified = true;
      // Method 8 is deflate in the gzip format.
      metaDataInfo.CompressionMethod = 8;
      // The running CRC starts from all ones, as CRC-32 requires.
      metaDataInfo.Crc32 = 0xffffffff;
      metaDataInfo.HeaderLength = 4;
      // 0x1f and 0x8b are the two fixed gzip identification bytes.
      metaDataInfo.CompressionSignature1 = 0x1f;
      metaDataInfo.CompressionSignature2 = 0x8b;
      // Whether the header carries its own CRC follows the archiver's storeHeaderCRC setting.
      metaDataInfo.NeedToStoreHeaderCRC = storeHeaderCRC;
    }

    internal override long GetLargestSupportedBufferSize(ZippedFileItem item)
    {
      // Buffer size grows with the level: High gives 1,572,864 bytes, Low 524,288, and any other
      // level, such as Medium, 1,048,576.
      switch (this.CompressionLevel)
      {
        case CompressionLevel.High:
          return 1536 * 1024;
        case CompressionLevel.Low:
          return 512 * 1024;
        default:
          return 1024 * 1024;
      }
    }

    internal override void PostOpenValidation()
    {
      base.PostOpenValidation();

      for (int i = 0; i < _items.ItemsArray.Count; i++)
      {
        // Entries opened without a stored name are named, or removed, through ExtractMissingName.
        if (string.IsNullOrEmpty(_items.ItemsArray[i].Name))
        {
          ExtractMissingName(i);
        }
      }
    }

    private void ExtractMissingName(int i)
    {
      BlankArchiveItemNameDetectedEventArgs e = new BlankArchiveItemNameDetectedEventArgs(
        AsyncOperation);
      OnBlankArchiveItemNameDetected(e);

      // Remove takes precedence over both Cancel and any name the handler supplied.
      if (e.Remove)
      {
        _items.ItemsArray.RemoveAt(i);
        return;
      }

      // Cancelling, or leaving the name blank, falls back to the archive file name without its
      // last extension. An archive named backup.mdb.gz gives backup.mdb.
      if ((e.Cancel) || (string.IsNullOrEmpty(e.ArchiveItemName)))
      {
        _items.ItemsArray[i].Name = System.IO.Path.GetFileNameWithoutExtension(FileName);
      }
      else
      {
        _items.ItemsArray[i].Name = e.ArchiveItemName;
      }

      ((GzipItem) _items.ItemsArray[i]).AddDelimedSubItem(NameDelimiters.Empty);
    }

    internal override ZippedFileItem CreateZippedFileItem()
    {
      // Every item in a Gzip archiver is a GzipItem, which the casts throughout this class depend
      // on.
      return new GzipItem();
    }

    internal override ArchiveItem CreateArchiveItem()
    {
      return new ArchiveItem(this);
    }
    #endregion

    #region Events
    /// <summary>
    ///   Occurs when a blank archive item name detected.
    /// </summary>
    [System.ComponentModel.Description("Occurs when a blank archive item name detected.")]
    public event EventHandler<BlankArchiveItemNameDetectedEventArgs> BlankArchiveItemNameDetected;
    #endregion

    /// <summary>
    ///   Sets the comment for the specified archive item.
    /// </summary>
    /// <param name="fileInfo">
    ///   An ArchiveItem that specifies the archive item to set the comment.
    /// </param>
    /// <param name="comment">
    ///   String that contains the new comment.
    /// </param>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <para>The parameter <i>fileInfo</i> is null.</para>
    /// </exception>
    /// <exception cref="FileSystemItemNotFoundException">
    ///   <para>
    ///     An archive item matching the specified path could not be found.
    ///   </para>
    /// </exception>
    /// <exception cref="FileSystemNotSupportedException">
    ///   <para>
    ///     The file system on which this archiver is working on does not 
    ///     support changes to archive items.
    ///   </para>
    /// </exception>
    /// <exception cref="ModifyAfterArchiveUpdatedException">
    ///   <para>
    ///     An attempt has been made to open a source for reading or 
    ///     writing after archive modification has already been done.
    ///   </para>
    /// </exception>
    /// <exception cref="ModifyWriteOnlyArchiverException">
    ///   <para>
    ///     An attempt has been made to modify a archive which 
    ///     is opened for writing only.
    ///   </para>
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    ///   <para>
    ///     <paramref name="fileInfo"/> is read only and does not support setting attributes.
    ///   </para>
    /// </exception>
    /// <exception cref="ZipException">
    ///   <para>
    ///     <paramref name="fileInfo"/> does not exist.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     The file header is invalid.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     Stream is unreadable.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     <paramref name="fileInfo"/> does not exist in the gzip source stream.
    ///   </para>
    /// </exception>
    /// <exception cref="T:System.IO.UnauthorizedAccessException">
    ///   <para>
    ///     The caller does not have the required permission.
    ///   </para>
    /// </exception>
    /// <exception cref="T:System.IO.FileNotFoundException">
    ///   <para>The parameter <i>fileInfo</i> does not exist.</para>
    /// </exception>
    /// <exception cref="T:System.ArgumentException">
    ///   <para>Invalid characters found in comment.</para>
    /// </exception>
    /// <exception cref="T:System.IO.IOException">
    ///   <para>I/O error occurred.</para>
    /// </exception>
    public void SetFileComment(ArchiveItem fileInfo, string comment)
    {
      if (fileInfo == null)
        throw new ArgumentNullException("fileInfo");

      this.SetFileComment(fileInfo.FullName, comment);
    }

    /// <summary>
    ///   Sets the comment of the specified archive item.
    /// </summary>
    /// <param name="archiveItemPath">
    ///   String that specifies the name and path for the specified archive item to set the comment.
    /// </param>
    /// <param name="comment">
    ///   String that contains the new comment.
    /// </param>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <para>The parameter <i>archiveItemPath</i> is null.</para>
    /// </exception>
    /// <exception cref="FileSystemItemNotFoundException">
    ///   <para>
    ///     An archive item matching the specified path could not be found.
    ///   </para>
    /// </exception>
    /// <exception cref="FileSystemNotSupportedException">
    ///   <para>
    ///     The file system on which this archiver is working on does not 
    ///     support changes to archive items.
    ///   </para>
    /// </exception>
    /// <exception cref="ModifyAfterArchiveUpdatedException">
    ///   <para>
    ///     An attempt has been made to open a source for reading or 
    ///     writing after archive modification has already been done.
    ///   </para>
    /// </exception>
    /// <exception cref="ModifyWriteOnlyArchiverException">
    ///   <para>
    ///     An attempt has been made to modify a archive which 
    ///     is opened for writing only.
    ///   </para>
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    ///   <para>
    ///     The specified item is read only and does not support setting attributes.
    ///   </para>
    /// </exception>
    /// <exception cref="ZipException">
    ///   <para>
    ///     <paramref name="archiveItemPath"/> does not exist.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     The file header is invalid.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     Stream is unreadable.
    ///   </para>
    ///   <para>-or-</para>
    ///   <para>
    ///     <paramref name="archiveItemPath"/> does not exist in the gzip source stream.
    ///   </para>
    /// </exception>
    /// <exception cref="T:System.IO.UnauthorizedAccessException">
    ///   <para>
    ///     The caller does not have the required permission.
    ///   </para>
    /// </exception>
    /// <exception cref="T:System.ArgumentException">
    ///   <para>Invalid characters found in comment.</para>
    /// </exception>
    /// <exception cref="T:System.IO.IOException">
    ///   <para>I/O error occurred.</para>
    /// </exception>
    public void SetFileComment(string archiveItemPath, string comment)
    {
      // The item is looked up, and stream and write access are checked, before BeginUpdate, so
      // these failures need no CancelUpdate.
      ValidatePath(archiveItemPath, "archiveItemPath");
      GzipItem itemLocal = (GzipItem)GetBackupItem(archiveItemPath);

      if (itemLocal == null)
      {
        throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
      }

      ValidateSourceStream();
      ValidateWriting();

      BeginUpdate();

      try
      {
        itemLocal.Comment = comment;

        // Update status.
        if (!itemLocal.IsModified)
        {
          // An operation recorded by an earlier change is kept. Only an item not yet modified gets
          // SetFileComment as its operation.
          itemLocal.IsModified = true;
          itemLocal.Operation = ZippedFileOperation.SetFileComment;
        }

        EndUpdate();
      }
      catch
      {
        // Any failure after BeginUpdate cancels the update before the exception is passed on.
        CancelUpdate();
        throw;
      }
    }


    /// <summary>
    /// Creates a directory at the specified path.
    /// </summary>
    /// <remarks>
    /// This method is not supported by the Gzip class.
    /// </remarks>
    /// <param name="path">The directory path to create.</param>
    /// <param name="item">Reference to the current file item in the transfer.</param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously 
    ///   to the proper thread.</param>
    /// <returns>The path of the created directory.</returns>
    /// <exception cref="System.NotSupportedException">
    ///   Gzip does not support this operation.
    /// </exception>
    protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
    {
      throw new NotSupportedException(
        string.Format("The '{0}' operation is not supported.", "CreateDirectory"));
    }

    /// <summary>
    ///   Deletes the file at the specified path. Files marked read only are deleted without confirmation from 
    /// the user.
    /// </summary>
    /// <remarks>
    /// This method is not supported by the Gzip class.
    /// </remarks>
    /// <param name="path">The path of the file to delete.</param>
    /// <param name="item">Reference to the current file item in the transfer.</param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously 
    ///   to the proper thread.</param>
    /// <exception cref="System.NotSupportedException">
    ///   Gzip does not support this operation.
    /// </exception>
    protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
    {
      throw new NotSupportedException(
        string.Format("The '{0}' operation is not supported.", "DeleteFile"));
    }

    /// <summary>
    /// Deletes the specified directory and, if indicated, any subdirectories recursively 
    /// (currently only non recursive delete is valid).
    /// </summary>
    /// <remarks>
    /// This method is not supported by the Gzip class.
    /// </remarks>
    /// <param name="path">The name of the directory to remove.</param>
    /// <param name="item">Reference to the current file item in the transfer.</param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously 
    ///   to the proper thread.</param>
    /// <exception cref="System.NotSupportedException">
    ///   Gzip does not support this operation.
    /// </exception>
    protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
    {
      throw new NotSupportedException(
        string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
    }

    /// <summary>
    ///   Transfer data from a stream to a file. Currently, our gzip archiver does not support adding 
    ///   more than one file to an archive.
    /// </summary>
    /// <param name="currentProgressFileItem">Instance of a ProgressFileItem containing the required metadata.</param>
    /// <param name="source">Input stream for reading.</param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    /// <returns>The number of bytes transferred.</returns>
    protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem,
      Stream source, AsyncOperation asyncOp)
    {
      // Since we do not support adding more than one file to an archive
      if (_items.ItemsArray.Count >= 1)
        throw new ZipException("Gzip does not support adding more than one file to an archive.", 
          ZipExceptionStatus.ShouldCreateSeparateArchivers);

      // Reached only while the archive has no entry yet, which keeps gzip to a single file.
      return base.TransferDataFromStreamToFileSync(currentProgressFileItem, source, asyncOp);
    }

    /// <summary>
    ///   Transfer data from a file/folder to a stream.
    /// </summary>
    /// <param name="currentProgressFileItem">Instance of a ProgressFileItem containing the required metadata.</param>
    /// <param name="output">Output stream for writing.</param>
    /// <returns>The number of bytes transferred.</returns>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    protected internal override long TransferDataFromFileToStreamSync(bool forComparison,
      ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
    {
      ValidateSourceStream();

      // Reading always starts at the beginning of the archive, so a nonzero source offset is
      // refused.
      if (currentProgressFileItem.SourceOffset > 0)
      {
        throw new FileSystemNotSupportedException(
          string.Format("The '{0}' operation is not supported.", "Seek"));
      }

      // Decompression must begin at the gzip header at the start of the archive.
      this.reader.Position = 0;
      using (GzipInflateStream inflateStream = new GzipInflateStream(reader, GzipStreamMode.Decompress, true))
      {
        byte[] buffer = new byte[1024 * 1024];
        int bytesRead;
        long dataComputedInStream = 0;
        while ((bytesRead = inflateStream.Read(buffer, 0, buffer.Length)) > 0)
        {
          output.Write(buffer, 0, bytesRead);
          dataComputedInStream += bytesRead;
          // progress: notify writing completed
          FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(AsyncOperation,
            forComparison ? TransferState.ComparingInProgress : TransferState.TransferingInProgress,
            dataComputedInStream, bytesRead, currentProgressFileItem);
          FileSystemProgressEventArgs.RaiseEvent(e);
        }
  
        // The result counts decompressed bytes written, not bytes read from the archive.
        return dataComputedInStream;
      }
    }

    /// <summary>
    /// Specifies the compression level used for archive updating (Low, Medium, and High).
    /// Default: Low.
    /// </summary>
    /// <value>
    /// One of the <see cref="ComponentPro.Compression.CompressionLevel"/> values.
    /// </value>
    [System.ComponentModel.Description("Specifies the compression level used for archive updating (Low, Medium, and High).")]
    [System.ComponentModel.DefaultValue(CompressionLevel.Low)]
    [System.ComponentModel.Category("Behavior")]
    public CompressionLevel CompressionLevel
    {
      get => level;
      set
      {
        // None is refused because gzip data here is always deflated.
        if (value == CompressionLevel.None)
          throw new ArgumentException("Gzip does not support no compression level.");

        level = value;
      }
    }

    /// <summary>
    /// Sets the time the specified file or directory was last written to.
    /// </summary>
    /// <param name="path">The file or directory for which to set the date and time information.</param>
    /// <param name="lastWriteTime">The time to set.</param>
    public override void SetLastWriteTime(string path, DateTime lastWriteTime)
    {
      ValidatePath(path, "path");
      ValidateSourceStream();
      this.SetLastWriteTimeSync(path, lastWriteTime, AsyncOperation);
    }

    /// <summary>
    ///   Extracts all files from an open archive to a file.
    /// </summary>

    /// <example>
    ///   Use <see cref="Gzip.Extract(FileInfoBase)"/> to extract an .gzip archive to an existing file:
    ///   <code>
    /// using System;
    /// using System.Collections.Generic;
    /// using System.Text;
    /// 
    /// using ComponentPro.Compression;
    /// using ComponentPro.IO;
    /// 
    /// namespace ComponentPro.Examples
    /// {
    ///   class Program
    ///   {
    ///     static void Main(string[] args)
    ///     {
    ///       string pathToSearch = @"c:\BackupOffice.mdb.gz";
    ///       Gzip archive = new Gzip();
    /// 
    ///       DiskFileSystem diskFs = new DiskFileSystem();
    ///       if (diskFs.FileExists(@"c:\BackupOffice.mdb"))
    ///        diskFs.DeleteFile(@"c:\BackupOffice.mdb");
    /// 
    ///       // Open gzip archive for reading.
    ///       archive.Open(pathToSearch);
    ///       if (archive.ArchiveOperation != ArchiveOperation.Open)
    ///       {
    ///         Console.WriteLine("Unable to open archive '{0}'.", pathToSearch);
    ///         return;
    ///       }
    /// 
    ///       // extract archive to a file
    ///       archive.Extract(@"c:\BackupOffice.mdb");
    ///      
    ///     }
    ///   }
    /// }
    ///   </code>
    /// </example>
    /// <param name="destinationFileInfo">
    ///   The instance of a <see cref="FileInfoBase"/> to create.
    /// </param>
    /// <returns>
    ///   The total length of extracted compressed data.
    /// </returns>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <para>The <i>destinationFileInfo</i> is null.</para>
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    ///   <para>Destination file is read only.</para>
    /// </exception>
    /// <exception cref="T:System.IO.UnauthorizedAccessException">
    ///   <para>The caller does not have the required permission.</para>
    /// </exception>
    /// <exception cref="T:System.IO.PathTooLongException">
    ///   <para>The specified path, file name, or both exceed the system-defined 
    ///     maximum length.</para>
    ///   <para>For example, for NTFS file system, paths exceeding 248 characters.</para>
    /// </exception>
    public long Extract(FileInfoBase destinationFileInfo)
    {
      if (destinationFileInfo == null)
        throw new ArgumentNullException("destinationFileInfo");

      return this.ExtractFileSync(null, destinationFileInfo, null, AsyncOperation);
    }

    /// <summary>
    ///   Extracts all files from an open archive to a file.
    /// </summary>

    /// <example>
    ///   Use <see cref="Gzip.Extract(string)"/> to extract an .gzip archive to an existing file:
    ///   <code>
    /// using System;
    /// using System.Collections.Generic;
    /// using System.Text;
    /// 
    /// using ComponentPro.Compression;
    /// using ComponentPro.IO;
    /// 
    /// namespace ComponentPro.Examples
    /// {
    ///   class Program
    ///   {
    ///     static void Main(string[] args)
    ///     {
    ///       string pathToSearch = @"c:\BackupOffice.mdb.gz";
    ///       Gzip archive = new Gzip();
    /// 
    ///       DiskFileSystem diskFs = new DiskFileSystem();
    ///       if (diskFs.FileExists(@"c:\BackupOffice.mdb"))
    ///        diskFs.DeleteFile(@"c:\BackupOffice.mdb");
    /// 
    ///       // Open gzip archive for reading.
    ///       archive.Open(pathToSearch);
    ///       if (archive.ArchiveOperation != ArchiveOperation.Open)
    ///       {
    ///         Console.WriteLine("Unable to open archive '{0}'.", pathToSearch);
    ///         return;
    ///       }
    /// 
    ///       // extract archive to a file
    ///       archive.Extract(@"c:\BackupOffice.mdb");
    ///      
    ///     }
    ///   }
    /// }
    ///   </code>
    /// </example>
    /// <param name="destinationFilePath">
    ///   The full path of the file to create.
    /// </param>
    /// <returns>
    ///   The total length of extracted compressed data.
    /// </returns>
    /// <exception cref="UnauthorizedAccessException">
    ///   <para>Destination file is read only.</para>
    /// </exception>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <para>The <i>destinationFilePath</i> is null.</para>
    /// </exception>
    /// <exception cref="T:System.IO.UnauthorizedAccessException">
    ///   <para>The caller does not have the required permission.</para>
    /// </exception>
    /// <exception cref="T:System.IO.PathTooLongException">
    ///   <para>The specified path, file name, or both exceed the system-defined 
    ///     maximum length.</para>
    ///   <para>For example, for NTFS file system, paths exceeding 248 characters.</para>
    /// </exception>
    public long Extract(string destinationFilePath)
    {
      FileSystemPath.ValidateLocalPath(destinationFilePath, "destinationFilePath");

      // A plain path is written through a new DiskFileSystem, so it always refers to local disk.
      return this.ExtractFileSync(new DiskFileSystem(), null, destinationFilePath, AsyncOperation);
    }

    /// <summary>
    ///   Extracts the currently selected file from an open Gzip archive to the destination stream.
    /// </summary>
    /// <param name="destinationFileSystem">
    ///   The destination <see cref="FileSystem"/> to extract the file or directory to, if <i>destFileInfo.FullName</i> 
    ///   is a relative path.
    /// </param>
    /// <param name="destFileInfo">
    ///   The instance of the <see cref="FileInfoBase"/> to create.
    /// </param>
    /// <param name="destPath">
    ///   The path name of the file to create.
    /// </param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    /// <returns>		
    ///   The total length of extracted uncompressed data.
    /// </returns>
    private long ExtractFileSync(FileSystem destinationFileSystem, FileInfoBase destFileInfo, string destPath,
      AsyncOperation asyncOp)
    {
      // Always entry 0, since a gzip archive holds one file. An empty archive raises an error
      // instead.
      ArchiveItem item = GetFileInfo(0);
      if (item == null)
      {
        throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);
      }

      ProgressFileItem transferItem = FileSystemTransferStatistics.CreateStatisticsForTransfer(asyncOp, 
        this, item, null, null, 0L, destinationFileSystem, destFileInfo, destPath, null, 0L, -1);
      return FileSystem.CopyToSync(transferItem, asyncOp);
    }

    /// <summary>
    ///   Extracts all files from an open archive to a stream.
    /// </summary>

    /// <example>
    ///   Use <see cref="Gzip.Extract(Stream)"/> to extract an .gz archive to an existing file:
    ///   <code>
    /// using System;
    /// using System.Collections.Generic;
    /// using System.Text;
    /// using System.IO;
    /// 
    /// using ComponentPro.Compression;
    /// using ComponentPro.IO;
    /// 
    /// namespace ComponentPro.Examples
    /// {
    ///   class Program
    ///   {
    ///     static void Main(string[] args)
    ///     {
    ///       string pathToSearch = @"c:\BackupOffice.mdb.gz";
    ///       Gzip archive = new Gzip();
    /// 
    ///       FileStream destStream = File.Create(@"c:\BackupOffice.mdb");
    /// 
    ///       // Open gzip archive for reading.
    ///       archive.Open(pathToSearch);
    ///       if (archive.ArchiveOperation != ArchiveOperation.Open)
    ///       {
    ///         Console.WriteLine("Unable to open archive '{0}'.", pathToSearch);
    ///         return;
    ///       }
    /// 
    ///       // extract archive to a file
    ///       archive.Extract(destStream);
    ///      
    ///     }
    ///   }
    /// }
    ///   </code>
    /// </example>
    /// <param name="destStream">
    ///   The <see cref="T:System.IO.Stream" /> of type <see cref="T:System.IO.FileMode">IO.FileMode.Open</see> or 
    ///   <see cref="T:System.IO.FileMode">Open or Truncate</see>, 
    ///   <see cref="T:System.IO.FileMode">Open or Create</see>,
    ///   <see cref="T:System.IO.FileMode">Create, Create New or Truncate</see>
    ///   for access <see cref="T:System.IO.FileAccess">Read or Write</see>.
    /// </param>
    /// <returns>
    ///   The total length of extracted compressed data.
    /// </returns>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <para>The <i>destStream</i> is null.</para>
    /// </exception>
    /// <exception cref="T:System.IO.IOException">
    ///   <para>I/O error occurred.</para>
    /// </exception>
    /// <exception cref="T:System.IO.PathTooLongException">
    ///   <para>The specified path, file name, or both exceed the system-defined  maximum length.</para>
    ///   <para>For example, for NTFS file system, paths exceeding 248 characters.</para>
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    ///   <para>Destination stream is unwritable.</para>
    /// </exception>
    /// <exception cref="T:System.IO.UnauthorizedAccessException">
    ///   <para>The caller does not have the required permission.</para>
    /// </exception>
    public long Extract(Stream destStream)
    {
      if (destStream == null)
        throw new ArgumentNullException("destStream");

      return this.ExtractFileSync(destStream, AsyncOperation);
    }

    /// <summary>
    ///   Extracts the currently selected file from an open Gzip archive to the destination stream.
    /// </summary>
    /// <param name="destStream">
    ///   The destination <see cref="Stream"/> to extract the file or directory to.
    /// </param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    /// <returns>		
    ///   The total length of extracted uncompressed data.
    /// </returns>
    private long ExtractFileSync(Stream destStream, AsyncOperation asyncOp)
    {
      // As in the path overload, entry 0 is extracted, here into the caller's stream.
      ArchiveItem item = GetFileInfo(0);
      if (item == null)
      {
        throw new ZipException("No files found in the archive.", ZipExceptionStatus.FileNotFound);
      }

      ProgressFileItem transferItem = FileSystemTransferStatistics.CreateStatisticsForTransfer(asyncOp, 
        this, item, null, null, 0L, null, null, null, destStream, 0L, -1);
      return FileSystem.CopyToSync(transferItem, asyncOp);
    }

    /// <summary>
    /// Sets the time the specified file or directory was last written to.
    /// </summary>
    /// <param name="path">The file or directory for which to set the date and time information.</param>
    /// <param name="lastWriteTime">The time to set.</param>
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
    {
      ValidateSourceStream();

      // Get target item from "backup" array - we modify the same array.
      GzipItem itemLocal = (GzipItem)GetBackupItem(path);
      if (itemLocal == null)
      {
        throw new FileSystemItemNotFoundException(path);
      }

      BeginUpdate();

      try
      {
        // Set Last Modification Time.
        itemLocal.LastFileModificationTime = lastWriteTime;

        // An operation recorded earlier is kept. SetLastWriteTime is stored only on an item not
        // yet modified.
        if (!itemLocal.IsModified)
        {
          itemLocal.IsModified = true;
          itemLocal.Operation = ZippedFileOperation.SetLastWriteTime;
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
    ///   Returns a <see cref="System.String"/> that represents the current object.
    /// </summary>
    /// <returns>
    ///   A <see cref="System.String"/> that represents the current object.
    /// </returns>
    public override string ToString()
    {
      return this.ToString("Gzip");
    }
  }
}

namespace ComponentPro.Compression
{
  /// <summary>
  ///   Provides properties and methods for creating and extracting Unix TAR (Tape Archive) archives.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
  [System.ComponentModel.ToolboxItem(true)]
  [System.ComponentModel.Description("Tar class provides essential members to create and open TAR archive.")]
  public partial class Tar : ArchiverBase
  {
    /// <summary>
    ///   Initializes a new instance of the Tar class.
    /// </summary>
    public Tar()
    {
    }

    /// <summary>
    ///   Initializes a new instance of the Tar class and loads the .tar file.
    /// </summary>
    /// <param name="archiveFile">Path of the file to load as an existing archive.</param>
    public Tar(string archiveFile) : this()
    {
      Open(archiveFile);
    }

    #region Protected (ArchiverBase) Members

    internal override void CodepageDetector(FileInfoBase file, ZippedFileItem newMetaData)
    {
      base.CodepageDetector(file, newMetaData);

      TarItem tarItem = (TarItem) newMetaData;
      // A directory entry gets tar type flag '5', which marks it as a directory rather than a
      // regular file.
      if ((tarItem.ExternalAttributes & FileAttributes.Directory) != 0)
        tarItem.TypeFlag = '5';
    }

    internal override void SaveAsIs(System.IO.Stream inputStream, System.IO.Stream destinationStream, int indexInCurrentArray,
      int indexInBackupArray)
    {
      _items.ItemsArray[indexInCurrentArray].SeekToDataStart(destinationStream, 0);
      long totalBytesToSave = _items.ItemsArrayBackup[indexInBackupArray].UncompressedSize;
      // Tar data is stored in 512-byte blocks, so the size is rounded up to a whole block. 1,000
      // bytes copy 1,024, 1,024 bytes copy 1,024, and 0 copies nothing.
      long totalBytesToCopy =
        totalBytesToSave/512*512 +
        (totalBytesToSave%512 == 0 ? 0 : 512);

      SaveProgressEventArgs progress =
        new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, totalBytesToCopy);
      ZippingUtility.CopyStreamData(inputStream, destinationStream, totalBytesToCopy, progressInfo, this, progress);
    }

    internal override long GetLocalHeaderOffsetForEvents(int fileIndex)
    {
      // fileIndex is not used. The offset always comes from the last backup item, so the backup
      // array must hold at least one item.
      int lastItemInBackupArray = _items.ItemsArrayBackup.Count - 1; // new added item is last now
      ZippedFileItem lastItem = _items.ItemsArrayBackup[lastItemInBackupArray];
      long uncompressedSize = lastItem.UncompressedSize;
      long totalBytesToSave = uncompressedSize/512*
                              512 +
                              (uncompressedSize%512 == 0 ? 0 : 512);
      // The next offset follows the header and the block-padded data. At offset 0, with
      // GetHeaderLength returning 512 and 1,000 data bytes, it is 0 + 512 + 1,024 = 1,536.
      return lastItem.RelativeLocalHeaderOffset + lastItem.GetHeaderLength() + totalBytesToSave;
    }

    /// <summary>
    /// Update progress info during extraction and write file header.
    /// </summary>
    /// <param name="currentProgressFileItem">Current progress item.</param>
    /// <param name="goingToBeDecrypted">Whether or not file data should be 
    /// decrypted.</param>
    /// <param name="item">Item to be updated.</param>
    /// <param name="bufferSize">Size of buffer for properly reading 
    /// interstream.</param>
    /// <param name="inputStream">Source stream.</param>
    /// <param name="outputStream">Destination stream.</param>
    /// <param name="dataComputedInStream">Computed amount of data in stream.</param>
    /// <param name="compressedSizeComputedInStream">Size used in stream.</param>
    /// <param name="crc32">Crc of stream.</param>
    internal override void FinishExtractFile(ProgressFileItem currentProgressFileItem, bool goingToBeDecrypted, 
      ZippedFileItem item, int bufferSize, 
      System.IO.Stream inputStream, System.IO.Stream outputStream,
      ref long dataComputedInStream, ref long compressedSizeComputedInStream, 
      ref uint crc32)
    {
      // Tar stores data uncompressed. Each block is handed to TarInflateStream as read, and the
      // compressed size grows by the same amount as the data size.
      TarInflateStream inflateStream = new TarInflateStream(outputStream, this.encoding);
      long bytesToWrite = item.UncompressedSize;

      while (!currentProgressFileItem.CheckForCancellation() &&
        (dataComputedInStream < bytesToWrite))
      {
        // progress counting
        long bytesRemainingInInput = bytesToWrite -
          dataComputedInStream;
        long currentBlockSize = bytesRemainingInInput >
          bufferSize ? bufferSize : bytesRemainingInInput;

        if (this.DemoLimitationReached)
        {
          break;
        }

        // A new array is allocated for each block, sized to that block.
        byte[] newData = new byte[currentBlockSize];
        if (inputStream.Read(newData,
          0, (int)currentBlockSize) != currentBlockSize)
        {
          break;
        }

        MemoryStream newDataStream = new MemoryStream(newData);
        inflateStream.InflateDataFromCompressedStream(currentBlockSize, newDataStream);

        dataComputedInStream += currentBlockSize;
        compressedSizeComputedInStream += currentBlockSize;

        FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(AsyncOperation,
          TransferState.TransferingInProgress, dataComputedInStream, currentBlockSize, currentProgressFileItem);
        FileSystemProgressEventArgs.RaiseEvent(e);
      }

      // Finish receives the entry's full size, whatever ended the loop.
      inflateStream.Finish(item.UncompressedSize, false);

      // Tar entries carry no CRC-32, so zero is reported.
      crc32 = 0;
    }

    internal override ArchiveItem CreateArchiveItem()
    {
      return new ArchiveItem(this);
    }

    internal override ArchiveBinaryReader CreateBinaryReader(Stream inputStream, bool buffered)
    {
      return new TarBinaryReader(inputStream);
    }

    internal override long GetLargestSupportedBufferSize(ZippedFileItem item)
    {
      // A fixed 2,097,152-byte buffer, independent of the item.
      return 2048 * 1024;
    }

    /// <summary>
    ///   Checks file name to whether it has correct encoding.
    /// </summary>
    /// <param name="archiveItemFile">Source file to check.</param>
    /// <exception cref="FileSystemItemNotFoundException">
    ///    Item not found in archive.
    /// </exception>
    internal override ZippedFileItem CheckApplyEncoding(ArchiveItem archiveItemFile)
    {
      string newFileName = archiveItemFile.FullName;
      Encoding encoding = Encoding.GetEncoding(this.encoding);
      // A name that changes when encoded and decoded in the archive's encoding cannot be stored as
      // it is. The event is raised again for as long as the returned name still fails this round
      // trip, until the handler supplies one that survives or asks to skip.
      while (!(newFileName.Equals(encoding.GetString(encoding.GetBytes(newFileName)))))
      {
        IncorrectArchiveItemNameDetectedEventArgs e = new IncorrectArchiveItemNameDetectedEventArgs
          (newFileName, AsyncOperation);

        OnIncorrectArchiveItemNameDetected(e);

        if (e.Skip)
        {
          // Null tells the caller to leave this item out.
          return null;
        }

        newFileName = e.FullName;
      }

      archiveItemFile.UpdateFullName(newFileName);
      return base.CheckApplyEncoding(archiveItemFile);
    }

    internal override ZippedFileItem CreateZippedFileItem()
    {
      return new TarItem();
    }

    #endregion

    /// <summary>
    ///   Returns all files and directories in an archive using the specified search string.
    /// </summary>
    /// <remarks>
    ///   A search for "&lt;dir&gt;\*" will return all files and directories directly within dir. To also include 
    ///   everything from the sub-dirs, you need to call returned directories recursively.
    ///   This getter does not include meta entries in the result, i.e. "." and "..".
    /// </remarks>
    /// <param name="searchCondition">
    ///   Specifies search conditions.
    /// </param>
    /// <returns>
    ///   An <see cref="ArchiveItemCollection"/> containing information about the paths of all files and 
    ///   subdirectories within the specified directory in this archive.
    /// </returns>
    /// <exception cref="ComponentPro.IO.FileSystemIOException">
    ///   An I/O error occurred.
    /// </exception>
    public override ArchiveItemCollection ListAll(SearchCondition searchCondition)
    {
      int i = 0;

      ArchiveItemCollection result = new ArchiveItemCollection();
      while (i < _items.ItemsArray.Count)
      {
        TarItem tar = (TarItem) _items.ItemsArray[i];
        ArchiveItem item = tar.ToArchiveItem(this, null);

        // Entries whose name is empty are never listed.
        if (item.Name.Length > 0)
        {
          // A null condition matches every entry. Names are matched with '/' as the separator.
          if ((searchCondition == null) || (searchCondition.Matches(item, "/", ComponentPro.IO.MatchOptions.Value) == ComponentPro.IO.MatchResult.Success))
          {
            result.Add(item);
          }
        }

        i++;
      }
      return result;
    }

    #region Events
    /// <summary>
    ///   Occurs when an archive item with incorrect name or path detected.
    /// </summary>
    [System.ComponentModel.Description("Occurs when an archive item with incorrect name or path detected.")]
    public event EventHandler<IncorrectArchiveItemNameDetectedEventArgs> IncorrectArchiveItemNameDetected;
    #endregion

    #region Protected Functions
    /// <summary>
    ///   Transfer data from a file/folder to a stream.
    /// </summary>
    /// <param name="currentProgressFileItem">Instance of a ProgressFileItem containing the required metadata.</param>
    /// <param name="output">The output stream.</param>
    /// <returns>
    ///   The number of bytes extracted.
    /// </returns>    
    /// <param name="asyncOp">Used for marshaling events and callbacks asynchronously to the proper thread.</param>
    protected internal override long TransferDataFromFileToStreamSync(bool forComparison, 
      ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp)
    {
      ValidateSourceStream();

      if (currentProgressFileItem.SourceOffset > 0)
      {
        throw new FileSystemNotSupportedException(
          string.Format("The '{0}' operation is not supported.", "Seek"));
      }

      FileInfoBase fileInfo = currentProgressFileItem.SourceFileInfo;

      // Get target item from "backup" array - we modify the same array.
      TarItem itemLocal = (TarItem)GetBackupItem(fileInfo.FullName);
      if (itemLocal == null)
      {
        throw new FileSystemItemNotFoundException(fileInfo);
      }

      long bytesToRead = itemLocal.UncompressedSize;

      // Data starts right after the entry's header.
      reader.Seek(itemLocal.RelativeLocalHeaderOffset + itemLocal.GetHeaderLength(), SeekOrigin.Begin);

      byte[] buffer = new byte[512];
      // Data is copied in 512-byte chunks, the last one shorter. 1,000 bytes go as 512, then 488.
      long bytesChunk = Math.Min(buffer.Length, bytesToRead);
      while (!currentProgressFileItem.CheckForCancellation() && (bytesChunk > 0 && !this.DemoLimitationReached))
      {
        int bytesReaded;

        bool result = StreamBufferUtility.ReadBufferFromStreamInChunks(buffer, 0, (int)bytesChunk, out bytesReaded, reader);

        if (!result)
        {
          throw new ZipException("Read from stream failed.");
        }

        // Progress is reported as the entry size minus what remains.
        bytesToRead -= bytesReaded;

        if (!StreamBufferUtility.WriteBufferToStream(buffer, 0, (int) (bytesChunk), output))
        {
          throw new ZipException("Cannot write to stream.");
        }
        bytesChunk = Math.Min(buffer.Length, bytesToRead);
        // progress: notify writing completed
        FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(AsyncOperation,
          forComparison ? TransferState.ComparingInProgress : TransferState.TransferingInProgress,
          itemLocal.UncompressedSize - bytesToRead, bytesReaded, currentProgressFileItem);
        FileSystemProgressEventArgs.RaiseEvent(e);
      }
      // Returns the entry size from the header rather than a running count.
      return itemLocal.UncompressedSize;
    }

    #endregion

    #region Checksums
    /// <summary>
    /// Gets the supported checksum types.
    /// </summary>
    /// <returns>An array of <see cref="FileChecksumType"/> that contains the checksum types supported by the implementation.</returns>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public override FileChecksumType[] GetSupportedChecksumTypes()
    {
      // No checksum types are supported, which matches GetFileChecksumSync always throwing.
      return new FileChecksumType[0];
    }

    protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path,
      long offset, long length, AsyncOperation asyncOp)
    {
      throw new FileSystemNotSupportedException("GetFileChecksum");
    }

    /// <summary>
    /// Sets the time the specified file or directory was last written to.
    /// </summary>
    /// <param name="path">The file or directory for which to set the date and time information.</param>
    /// <param name="lastWriteTime">The time to set.</param>
    protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
    {
      ValidateSourceStream();

      // Get target item from "backup" array - we modify the same array.
      TarItem itemLocal = (TarItem)GetBackupItem(path);
      if (itemLocal == null)
      {
        throw new FileSystemItemNotFoundException(path);
      }

      BeginUpdate();

      try
      {
        // Set Last Modification Time.
        itemLocal.LastFileModificationTime = lastWriteTime;

        // An operation recorded earlier is kept. SetLastWriteTime is stored only on an item not
        // yet modified.
        if (!itemLocal.IsModified)
        {
          itemLocal.IsModified = true;
          itemLocal.Operation = ZippedFileOperation.SetLastWriteTime;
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
    ///   Returns a <see cref="System.String"/> that represents the current object.
    /// </summary>
    /// <returns>
    ///   A <see cref="System.String"/> that represents the current object.
    /// </returns>
    public override string ToString()
    {
      return this.ToString("Tar");
    }
    #endregion
  }
}
