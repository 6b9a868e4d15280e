/*
 * Implements ZIP reading and writing on top of ArchiverBase: creating and opening archives
 * (single-file, self-extracting, or split or spanned across volumes), compressing items, and
 * extracting, decrypting and CRC-checking them. An items handler built by CreateItemsHandler holds
 * the central directory and item list. archiveStream, currentVolumeNumber and
 * currentVolumeFileName track the volume in use; SwitchVolume changes all three, and WriteData and
 * ReadVolumeData call it when a volume runs out. Saving runs SaveItem, then CompressFile, then
 * CompressData. Extraction runs TransferDataFromFileToStreamSync, then ExtractItem, then
 * DecompressData, whose decompressor feeds HandleDecompressedBuffer through the shared
 * outputStream and runningCrc fields.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Management;
using ComponentPro.IO;
using ComponentPro.Compression;
using ComponentPro.IO.LongPath;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security;
using System.Runtime.CompilerServices;
using FileMode = System.IO.FileMode;
namespace ComponentPro.Compression
{
	/// <include file='../../../../Xml/Doc.xml' path='//Zip/Description/*'/>
	[ToolboxItem(true)]
	[Description("Zip class provides essential members to create and open ZIP archive.")]
	public partial class Zip:ArchiverBase
	{
		/// <summary>
		/// Fixed ZIP record signatures. The end-of-central-directory value is also compared with
		/// EndRecord.Signature to choose ExtractVersion values in InitializeItem and SaveItem.
		/// </summary>
		internal uint GetLocalHeaderSignature() {
			return 0x04034B50;
		}

		internal uint GetCentralHeaderSignature() {
			return 0x02014B50;
		}

		internal uint GetEndOfCentralDirSignature() {
			return 0x06054B50;
		}

		/// <summary>
		/// Builds the handler that parses or writes the central directory over stream. IsZip64 is
		/// set true here only when Zip64Mode is Always.
		/// </summary>
		internal override ArchiveItemsHandler CreateItemsHandler(Stream stream, bool create) {
			ZipItemsHandler handler=new ZipItemsHandler(stream, create, this);
			handler.OemCodePage=OemCodePage;
			handler.IsZip64=Zip64Mode==Zip64Mode.Always;
			return handler;
		}

		/// <summary>
		/// Typed view of the inherited itemsHandler; null when there is no handler or it is not a
		/// ZipItemsHandler.
		/// </summary>
		private ZipItemsHandler CurrentItemsHandler {
			get { return itemsHandler as ZipItemsHandler; }
		}

		/// <summary>
		/// Hooked to every item's LocalHeaderExtraFieldsNeeded in OpenArchive and Open(Stream), so
		/// local-header extra fields are read on demand rather than while the archive is opened.
		/// </summary>
		void OnLocalHeaderExtraFieldsNeeded(object sender, EventArgs args) {
			ZipItem item=(ZipItem)sender;
			ReadLocalExtraFields(item);
		}

		/// <summary>
		/// Reads an item's local-header extra fields without disturbing the current read. It saves
		/// the stream position and volume, moves to the item's start volume, and reads the
		/// fixed-size local header only to learn the name and extra-field lengths. It then skips
		/// the name, lets the item parse the extras, switches back and restores the position.
		/// </summary>
		void ReadLocalExtraFields(ZipItem item) {
			long position=archiveStream.Position;
			int volumeNumber=currentVolumeNumber;
			uint startVolume;
			uint lastVolume=0;
			ZipItem localHeader=new ZipItem();
			// For multi-volume archives, the last volume index comes from the Zip64 locator (disk
			// count minus one) or from the classic end record. It is passed on so SwitchVolume can
			// flag a request for the last volume.
			if(spanningMode!=SpanningMode.None) {
				if(CurrentItemsHandler.IsZip64)
					lastVolume=CurrentItemsHandler.Zip64Locator.TotalNumberOfDisks-1;
				else
					lastVolume=CurrentItemsHandler.EndRecord.DiskNumber;
				startVolume=item.DiskStartNumber;
				SwitchVolume(false, false, (int)startVolume, (int)lastVolume);
			}
			archiveStream.Seek(item.RelativeLocalHeaderOffset, SeekOrigin.Begin);
			byte[] header=new byte[ZipItem.GetLocalHeaderSize()];
			archiveStream.Read(header, 0, ZipItem.GetLocalHeaderSize());
			localHeader.ReadLocalHeader(header, 0);
			// The name is skipped with a relative seek, which leaves the stream at the first extra
			// field.
			archiveStream.Seek(localHeader.NameLengthToRead, SeekOrigin.Current);
			item.ReadLocalExtraFields(archiveStream, localHeader.ExtraFieldsLenRead);
			// Return to the volume that was current on entry before restoring the saved position,
			// because that position belongs to that volume.
			if(SpanningMode!=SpanningMode.None) {
				SwitchVolume(false, false, volumeNumber, (int)lastVolume);
			}
			archiveStream.Seek(position, SeekOrigin.Begin);
		}

		/// <summary>
		/// Archive comment from the central directory, or an empty string before the archive is
		/// opened.
		/// </summary>
		internal string GetComment() {
			if(!isOpened)
				return string.Empty;
			return CurrentItemsHandler.Comment;
		}

		internal override long GetBufferSize(ArchiveItemRaw item) {
			return (int)ZipHelpers.GetBufferSize(((ZipItem)item).CompressionMode);
		}

		/// <summary>
		/// Compresses the whole input into output for one item and judges the outcome. It returns
		/// true when every input byte was consumed and false when the operation was aborted; any
		/// other shortfall throws a ZipException.
		/// </summary>
		internal override bool CompressFile(ProgressFileItem progressItem, Stream input, Stream output, ArchiveItemRaw rawItem) {
			ZipItem item=(ZipItem)rawItem;
			bool result;
			long length=input.Length;
			long processed=0;
			long written=0;
			// The CRC register starts at all ones; CompressData stores its complement in
			// item.CRC32.
			uint crc=0xFFFFFFFF;
			int bufferSize=(int)GetBufferSize(item);
			input.Position=0;
			bool encrypt=!string.IsNullOrEmpty(item.Password);
			CompressData(progressItem, encrypt, item, bufferSize, input, output, ref processed, ref written, ref crc);
			if(processed==length) {
				result=true;
				// A Zip64 extra field is attached after compression when Always mode needs one.
				// Never mode rejects items flagged as huge.
				if(zip64Mode==Zip64Mode.Always&&item.ExtraFields.Zip64ExtraField==null)
					item.ExtraFields.Add(new Zip64ExtraField(), item);
				if(item.IsHugeFile&&zip64Mode==Zip64Mode.Never)
					throw new ZipException(string.Format("Huge file mode is not enabled: '{0}'.", progressItem.SourceFileInfo.FullName), ZipExceptionStatus.InvalidOperation);
				// An empty input is recorded as method 0, whatever method was requested.
				if(length==0)
					item.ActualCompressionMethod=0;
			}
			else if(aborted)
				result=false;
			else
				throw new ZipException(string.Format("Invalid format."), ZipExceptionStatus.FileError);
			return result;
		}

		/// <summary>
		/// Fills buffer with count bytes that may cross volume boundaries. After a short read it
		/// advances volumeNumber, switches to that volume, rewinds it to offset 0 and reads the
		/// rest. Because stream and volumeNumber are by ref, the caller continues on whichever
		/// volume the read ended. Example: 1000 bytes with 300 left on volume 2 reads 300 there and
		/// 700 from the start of volume 3.
		/// </summary>
		internal bool ReadVolumeData(ref byte[] buffer, long count, ref Stream stream, ref int volumeNumber, int lastVolume) {
			long read=stream.Read(buffer, 0, (int)count);
			while(read<count) {
				volumeNumber++;
				SwitchVolume(false, false, volumeNumber, lastVolume);
				stream=archiveStream;
				stream.Position=0;
				read+=stream.Read(buffer, (int)read, (int)(count-read));
			}
			return read==count;
		}

		/// <summary>
		/// Estimates a power-of-two buffer size from the item's ratio (integer division of
		/// uncompressed by compressed size) and size. &amp; binds after *, so the product is masked
		/// down to a multiple of 256 before its log2 is rounded. Example: sizes 300/100 give ratio
		/// 3; size 1000 gives 4*(1000+500+267)=7068, masked to 6912; log2 is about 12.75, rounded
		/// to 13, giving 8192.
		/// </summary>
		internal long EstimateBufferSize(ZipItem item, long size) {
			long compressedSize=item.CompressedSize;
			long uncompressedSize=item.UncompressedSize;
			double inverseLog2=1.0/Math.Log(2.0);
			long result=(long)Math.Pow(2.0, Math.Round(Math.Log((1+uncompressedSize/compressedSize)*(size+size/2+12+255)&-256L)*inverseLog2));
			return result;
		}

		/// <summary>
		/// Decrypts when needed, decompresses item.CompressedSize bytes of input and verifies the
		/// CRC. Returns 0 on success, -1 when the user skips a file whose password is wrong, and -2
		/// on a short read, a decompressor failure or a CRC mismatch. Output never passes through
		/// this method: the decompressor hands each block to HandleDecompressedBuffer.
		/// </summary>
		internal long DecompressData(ProgressFileItem progressItem, bool forComparison, bool encrypted, ref int volumeNumber, int lastVolume, out long decompressed, ref Stream input, Stream output, out uint crc, ZipCipher cipher, ZipItem item) {
			// HandleDecompressedBuffer writes to this field, so it must be set before the
			// decompressor starts producing output.
			outputStream=output;
			byte[] buffer;
			bool skip=false;
			long remaining=item.CompressedSize;
			if(encrypted) {
				// The encryption header and trailer are counted in CompressedSize but are not
				// compressed data, so they are excluded from the bytes to decompress.
				remaining-=cipher.GetHeaderSize()+cipher.GetTrailerSize();
				long start=input.Position;
				string currentPassword=password;
				bool wrongPassword;
				// Each attempt rewinds to the encryption header and checks the current password.
				// On failure, PasswordNeeded can cancel (which throws), skip the file, or supply
				// another password. It can also make that password the archive password for later
				// items.
				do {
					input.Position=start;
					cipher.ReadHeader(input, input.Position);
					wrongPassword=!cipher.CheckPassword(currentPassword, item);
					if(wrongPassword) {
						PasswordNeededEventArgs args=new PasswordNeededEventArgs(AsyncOperation, item.SystemFileName, password);
						OnPasswordNeeded(args);
						if(args.Cancel)
							throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
						skip=args.SkipFile;
						currentPassword=args.Password;
						if(args.UpdateArchivePassword)
							password=args.Password;
						// The cipher is re-keyed only when the password actually changed and the
						// file is not being skipped.
						if(cipher.Password!=currentPassword&&!skip)
							cipher.SetPassword(currentPassword);
					}
				}
				while(wrongPassword&&!skip);
				// A skipped file returns -1 with decompressed set to the declared size;
				// ExtractItem passes the -1 straight back.
				if(skip) {
					decompressed=item.UncompressedSize;
					crc=0;
					return -1;
				}
			}
			buffer=new byte[1048576+2];
			Compressor decompressor=CompressorFactory.Create((CompressionMethod)item.ActualCompressionMethod, item.CompressionMode, DeflateMode.Decompress, false, progressItem, forComparison);
			decompressor.OnDecompressedBufferReady+=new Compressor.BufferReadyHandler(HandleDecompressedBuffer);
			try {
				long position;
				crc=0;
				// runningCrc is the shared register that HandleDecompressedBuffer updates, so it
				// restarts at all ones for each item.
				runningCrc=0xFFFFFFFF;
				decompressed=0;
				// Input is consumed in chunks of at most 1048576 bytes, and the decompressor is
				// told which chunk is the last. Example: 2621440 remaining bytes give chunks of
				// 1048576, 1048576 and 524288, with the third flagged final.
				for(position=0;position<remaining;) {
					CheckCancellation(progressItem);
					long chunk;
					if(remaining-position>1048576)
						chunk=1048576;
					else
						chunk=remaining-position;
					if(!ReadVolumeData(ref buffer, chunk, ref input, ref volumeNumber, lastVolume))
						return -2;
					// Decryption works in place on the same buffer, before the bytes reach the
					// decompressor.
					if(encrypted)
						cipher.Decrypt(buffer, 0, (int)chunk, buffer, 0);
					long produced;
					if(!decompressor.Decompress(decompressed, (int)chunk, (position+chunk>=remaining), buffer, out produced))
						return -2;
					decompressed+=produced;
					position+=chunk;
				}
			}
			finally {
				// Finish runs even when a read or decompress step returns early or throws.
				decompressor.Finish();
			}
			// The stored CRC is compared with the complement of the running register, the usual
			// CRC-32 final step.
			crc=runningCrc;
			if(encrypted) {
				// Encrypted items read the cipher trailer after the data and let the item decide,
				// together with the cipher, whether the CRC matches.
				cipher.ReadTrailer(input, input.Position);
				if(item.IsCrcMismatch(~crc, cipher))
					return -2;
				return 0;
			}
			if(item.CRC32!=~crc)
				return -2;
			return 0;
		}

		/// <summary>
		/// Decompressor callback for each block of output. It writes the block to outputStream
		/// through SafeWrite, so cancel is set only when a failed write is cancelled from DiskFull.
		/// It also folds the block into runningCrc and raises a progress event, whose state depends
		/// on forComparison.
		/// </summary>
		void HandleDecompressedBuffer(ProgressFileItem progressItem, bool forComparison, Compressor compressor, byte[] data, long position, int count, out bool cancel) {
			cancel=!SafeWrite(data, 0, count, outputStream);
			ZipHelpers.UpdateCrc32(data, unchecked((uint)count), ref runningCrc);
			FileSystemProgressEventArgs args=new FileSystemProgressEventArgs(AsyncOperation,
				forComparison ? TransferState.DecompressingFromFileToStream : TransferState.CompressingFromFileToStream, position, count, compressor.FileItem);
			FileSystemProgressEventArgs.RaiseEvent(args);
		}

		/// <summary>
		/// Extracts one item whose local header starts at input's current position: it skips the
		/// header, then decompresses. Returns the uncompressed size on success, or DecompressData's
		/// negative code (-1 skipped, -2 damaged). For method values of 255 and above nothing is
		/// decompressed, so decompressed stays 0 and the result is -2 unless the item is empty.
		/// </summary>
		internal long ExtractItem(Stream input, Stream output, ZipItem item, bool forComparison, ProgressFileItem progressItem) {
			uint crc;
			ZipCipher cipher=null;
			int lastVolume;
			long result=0;
			// Flag bit 0 marks encryption. The cipher is built and keyed with the archive password
			// before any data is read.
			bool encrypted=item.IsFlagSet(0);
			if(encrypted) {
				cipher=EncryptionAlgorithmHelpers.CreateCipher(item.EncryptionAlgorithm, item);
				cipher.Initialize(EncryptionDirection.Decrypt, item);
				cipher.SetPassword(password);
			}
			long decompressed=0;
			// The last volume index is passed to ReadVolumeData, whose SwitchVolume calls need it
			// when data continues past the current volume.
			lastVolume=(int)(CurrentItemsHandler.IsZip64
				? CurrentItemsHandler.Zip64Locator.TotalNumberOfDisks-1
					: CurrentItemsHandler.EndRecord.DiskNumber);
			int volumeNumber=(int)item.DiskStartNumber;
			int headerLength=item.GetLocalHeaderLength();
			input.Seek(headerLength, SeekOrigin.Current);
			long method=item.ActualCompressionMethod;
			if(method<255)
				result=DecompressData(progressItem, forComparison, encrypted, ref volumeNumber, lastVolume, out decompressed, ref input, output, out crc, cipher, item);
			if(result<0)
				return result;
			if(decompressed!=item.UncompressedSize)
				return -2;
			return item.UncompressedSize;
		}

		/// <summary>
		/// Compression mode 0 means storing, so the method is forced to 0 before an item is saved.
		/// </summary>
		internal void CheckStoredMethod() {
			if(compressionMode==0)
				compressionMethod=0;
		}

		/// <summary>
		/// Carries an unchanged item into the rewritten archive. It writes a fresh local header,
		/// name and local extra fields to output, then copies the item's remaining bytes straight
		/// from input without recompressing.
		/// </summary>
		internal override void PreserveItem(Stream input, Stream output, int index, int backupIndex) {
			ZipItem item=(ZipItem)itemsHandler.ItemsArray[index];
			string name=item.Name;
			name=string.IsNullOrEmpty(name)?string.Empty:name;
			// If the name does not survive a round trip through the archive code page, flag 11 is
			// set and the name bytes below are produced with UTF-8 instead. The comment is tested
			// the same way.
			if(!string.IsNullOrEmpty(name)&&FileSystemHelpers.DecodeString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(name))!=name) {
				item.SetFlag(11);
			}
			string comment=item.Comment;
			comment=string.IsNullOrEmpty(comment)?string.Empty:comment;
			if(!string.IsNullOrEmpty(comment)&&FileSystemHelpers.DecodeString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(comment))!=comment) {
				item.SetFlag(11);
			}
			byte[] extraFields=item.ExtraFields.ToBytes(HeaderKind.Local);

			item.WriteLocalHeader(output, 0);
			byte[] nameBytes=item.IsFlagSet(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(codePage).GetBytes(name);
			output.Write(nameBytes, 0, (int)item.NameLength);
			output.Write(extraFields, 0, extraFields.Length);
			ZipItem backupItem=(ZipItem)itemsHandler.ItemsArrayBackup[backupIndex];
			// Bytes copied from input: the backup item's CommentLength plus CompressedSize, plus
			// the data descriptor size when one exists.
			long size=backupItem.CommentLength;
			size+=backupItem.CompressedSize;
			if(backupItem.DataDescriptor!=null)
				size+=backupItem.DataDescriptor.GetSize();
			SaveProgressEventArgs args=new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, size);
			FileSystemHelpers.CopyStream(input, output, (long)size, transferBufferSize, this, args);
		}

		/// <summary>
		/// Writes one pending item. It opens the item's source (a file on disk or an attached
		/// stream), reserves room for the local header, compresses, then seeks back and writes the
		/// header with the final sizes and CRC. Multi-volume items are built in a temporary file
		/// first and then copied into volumes. Returns true when saved; on error HandleItemError
		/// may update nextAction, and false is returned.
		/// </summary>
		internal override bool SaveItem(int index, Stream output, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics) {
			long originalPosition=0;
			string tempFileName=null;
			bool saved=false;
			CheckStoredMethod();
			int itemIndex=index;
			ZipItem item=(ZipItem)(itemsHandler.ItemsArray[itemIndex]);
			ProgressFileItem progressItem=item.ProgressFileItem;
			// An item whose progress entry is already Skipped bypasses BeginItemProgress and
			// EndItemProgress but is still written.
			bool skipped=progressItem!=null&&progressItem.State==TransferState.Skipped;
			long uncompressedSize=item.UncompressedSize;
			Stream source=null;
			try {
				bool isDirectory=item.IsDirectoryEntry();
				if(aborted||(!skipped&&!BeginItemProgress(AsyncOperation, isDirectory, storeFileTime, item, ref progressItem, statistics))) {
					FileSystemProgressEventArgs canceledArgs=new FileSystemProgressEventArgs(AsyncOperation, TransferState.Canceled, progressItem);
					FileSystemProgressEventArgs.RaiseEvent(canceledArgs);
					return false;
				}

				string name=item.Name;
				Encoding encoding=Encoding.GetEncoding(codePage);
				// Same code-page round-trip test as in PreserveItem: a name or comment the code
				// page cannot represent sets flag 11, so UTF-8 bytes are written.
				if(FileSystemHelpers.DecodeString(encoding, encoding.GetBytes(name))!=name)
					item.SetFlag(11);
				string comment=item.Comment;
				if(FileSystemHelpers.DecodeString(encoding, encoding.GetBytes(comment))!=comment)
					item.SetFlag(11);
				item.IsHugeFile=false;
				originalPosition=0;
				// Directories have no source stream. An item with an attached Stream is read from
				// StreamPosition, and its original position is kept so ReleaseSourceStream can put
				// it back.
				if(item.Stream==null) {
					if((item.ExternalAttributes&FileAttributes.Directory)==0) {
						try {
							source=LongFile.Open(progressItem.SourceFileInfo.FullName, System.IO.FileMode.Open, FileAccess.Read, sourceFileShare);
						}
						catch(Exception ex) {
							throw new ZipException(string.Format("Cannot open file '{0}'.", progressItem.SourceFileInfo.FullName), ZipExceptionStatus.CannotOpenFile, ex);
						}
					}
				}
				else {
					source=item.Stream;
					originalPosition=source.Position;
					source.Position=item.StreamPosition;
				}
				if(zip64Mode==Zip64Mode.Always&&item.ExtraFields.Zip64ExtraField==null)
					item.ExtraFields.Add(new Zip64ExtraField(), item);
				// The header offset is taken before anything is written; for multi-volume archives
				// it is replaced once the item has been copied into volumes.
				item.RelativeLocalHeaderOffset=archiveStream.Position;
				// ExtractVersion is chosen from three constants by two tests. The first asks
				// whether the item is huge or its source holds at least 0xFFFFFFFF bytes; the
				// second asks whether the end record carries the end-of-central-directory
				// signature.
				item.ExtractVersion=item.IsHugeFile||(source!=null&&source.Length>=0xFFFFFFFF)?
					CurrentItemsHandler.EndRecord.Signature==GetEndOfCentralDirSignature()
						? (ushort)0x412D
							: (ushort)45
								: (ushort)20;
				item.UncompressedSize=(uint)(source!=null?source.Length:0);
				if(zip64Mode==Zip64Mode.Never&&item.IsHugeFile) {
					ReleaseSourceStream(itemIndex, ref source, originalPosition);
					throw new ZipException("Huge file mode is not enabled: '{0}'.", ZipExceptionStatus.InvalidOperation);
				}
				// Multi-volume output is assembled in a temporary file, so the header can be
				// rewritten at offset 0 before the bytes are spread across volumes.
				if(spanningMode!=SpanningMode.None) {
					tempFileName=Path.GetTempFileName();
					output=LongFile.Open(tempFileName, System.IO.FileMode.Create);
				}
				else
					output=archiveStream;
				try {
					if(storeUnicodeName)
						item.ExtraFields.Add(new UnicodeNameExtraField(name), item);
					// An NTFS time field is added only when no field with id 0xA is present, so a
					// field already set by UpdateItemTimes is kept.
					if(storeFileTime&&item.ExtraFields.Find(0xA)==null)
						item.ExtraFields.Add(new NtfsExtraField(progressItem.SourceFileInfo.FullName), item);
					// Space for the local header is skipped first, because its sizes and CRC are
					// known only after compression.
					output.Seek(item.GetLocalHeaderLength(), SeekOrigin.Current);
					if(source!=null) {
						CompressFile(progressItem, source, output, item);
					}
					// Back to the header start: offset 0 of the temporary file, or the recorded
					// offset in the archive.
					output.Position=spanningMode!=SpanningMode.None ? 0 : item.RelativeLocalHeaderOffset;
					item.WriteLocalHeader(output, 0);
					byte[] nameBytes=item.IsFlagSet(11) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(codePage).GetBytes(name);
					output.Write(nameBytes, 0, (int)item.NameLength);
					item.ExtraFields.Write(output, 0, HeaderKind.Local);
					// An abort during compression returns false after the header is written but
					// before the stream is moved to its end.
					if(aborted) {
						ReleaseSourceStream(itemIndex, ref source, originalPosition);
						return false;
					}
					// Leaves the stream at the end of the item, so the next item is appended after
					// it.
					output.Seek(0, SeekOrigin.End);
					if(spanningMode!=SpanningMode.None) {
						output.Position=0;
						// The header is copied with requiredSpace 0, so WriteData puts it whole
						// onto a volume that can hold it. The start volume and header offset are
						// then read back from where it landed, and the data follows with no space
						// requirement.
						WriteData(output, ref archiveStream, ref currentVolumeNumber, item.GetLocalHeaderLength(), 0);
						item.DiskStartNumber=(ushort)currentVolumeNumber;
						item.RelativeLocalHeaderOffset=archiveStream.Position-item.GetLocalHeaderLength();
						WriteData(output, ref archiveStream, ref currentVolumeNumber);
					}
				}
				finally {
					// The temporary file is closed and removed whether or not the item was
					// written.
					if(spanningMode!=SpanningMode.None) {
						output.Close();
						if(!string.IsNullOrEmpty(tempFileName))
							ArchiverBase.RemoveFile(tempFileName);
					}
				}
				ReleaseSourceStream(itemIndex, ref source, originalPosition);
				if(!skipped)
					EndItemProgress(AsyncOperation, isDirectory, progressItem, item);
				saved=true;
			}
			catch(Exception ex) {
				// The source is released on failure too. A missing archiveStream forces
				// StopWithError before HandleItemError picks the next action.
				ReleaseSourceStream(itemIndex, ref source, originalPosition);
				if(archiveStream==null)
					nextAction=TransferConfirmNextActions.StopWithError;
				HandleItemError(item, index, progressItem, ex, ref nextAction, uncompressedSize);
			}
			return saved;
		}

		/// <summary>
		/// Offset where item index starts. Existing items keep their recorded header offset, and
		/// items past the backup list start where the central directory began. In an archive with
		/// no earlier items, writing starts just after any SFX stub.
		/// </summary>
		internal override void GetItemOffset(int index, out long offset) {
			if(index<itemsHandler.ItemsArrayBackup.Count)
				offset=itemsHandler.ItemsArrayBackup[index].RelativeLocalHeaderOffset;
			else if(itemsHandler.ItemsArrayBackup.Count>0)
				offset=GetCentralDirectoryOffset(index);
			else {
				offset=CurrentItemsHandler.StubLength;
			}
		}

		/// <summary>
		/// 0xFFFFFFFF in the classic end record means the real offset is held in the Zip64 end
		/// record.
		/// </summary>
		internal override long GetCentralDirectoryOffset(int index) {
			ZipItemsHandler handler=CurrentItemsHandler;
			if(handler.EndRecord.OffsetStartDir!=0xFFFFFFFF)
				return handler.EndRecord.OffsetStartDir;
			return handler.Zip64EndRecord.OffsetStartDir;
		}

		/// <summary>
		/// Resets a new item to archive defaults: password, compression mode (0 for directories),
		/// method, encryption algorithm and version fields. CRC32 starts at all ones, or at 0 for
		/// AES encryption and for directories. Directories also get method 0 and flag 1.
		/// </summary>
		internal override void InitializeItem(ArchiveItemRaw rawItem, bool isDirectory) {
			ZipItem item=(ZipItem)rawItem;

			item.Reset();
			item.IsModified=true;
			item.Password=password;
			if(!isDirectory)
				item.CompressionMode=compressionMode;
			else
				item.CompressionMode=0;
			item.ActualCompressionMethod=compressionMethod;
			item.Signature=GetCentralHeaderSignature();
			item.ExtractVersion=(ushort)(
				(
					CurrentItemsHandler.EndRecord.Signature
					==GetEndOfCentralDirSignature())
					? 0x4114
						: 20);
			item.VersionMadeBy=(ushort)20;
			// A non-empty archive password sets encryption flag bit 0.
			if(password!="")
				item.SetFlag(0);
			item.EncryptionAlgorithm=EncryptionAlgorithm;
			item.CRC32=0xFFFFFFFF;
			if(EncryptionAlgorithmHelpers.IsAesEncryption(EncryptionAlgorithm))
				item.CRC32=0;
			if(isDirectory) {
				item.ActualCompressionMethod=0;
				item.CRC32=0;
				item.SetFlag(1);
			}
		}

		internal override ArchiveItem CreateArchiveItem() {
			return new ArchiveItem(this);
		}

		internal override void CopyItemInfo(ArchiveItem info, ArchiveItemRaw rawItem) {
			((ZipItem)rawItem).CopyFrom(info, storeFileTime);
		}

		internal virtual void CopyItemInfo(FileInfoBase info, ArchiveItemRaw rawItem) {
			((ZipItem)rawItem).CopyFrom(info, storeFileTime);
		}

		/// <summary>
		/// After the base update, it stores creation, access and write times shifted by the time
		/// difference between the source file system and this archive. They go into the field with
		/// id 0xA when that is an NtfsExtraField, otherwise into a newly added one.
		/// </summary>
		internal override void UpdateItemTimes(FileInfoBase info, ArchiveItemRaw rawItem) {
			base.UpdateItemTimes(info, rawItem);
			ZipItem item=(ZipItem)rawItem;
			TimeSpan timeDiff=FileSystem.CalculateTimeDiff(info.FileSystem, this);
			if(storeFileTime) {
				NtfsExtraField field=item.ExtraFields.Find(0xA) as NtfsExtraField;
				if(field!=null) {
					field.FileCreationTime=(info.CreationTime+timeDiff).ToFileTime();
					field.FileLastAccessTime=(info.LastAccessTime+timeDiff).ToFileTime();
					field.FileModificationTime=(info.LastWriteTime+timeDiff).ToFileTime();
				}
				else
					item.ExtraFields.Add(new NtfsExtraField((long)(info.LastWriteTime+timeDiff).ToFileTime(), (long)(info.LastAccessTime+timeDiff).ToFileTime(),
						(long)(info.CreationTime+timeDiff).ToFileTime()), item);
			}
		}

		/// <summary>
		/// Closes any open volume before opening fileName with the archive's mode, access and share
		/// settings, and records it as the current volume file.
		/// </summary>
		internal void OpenVolumeFile(string fileName) {
			if(archiveStream!=null)
				archiveStream.Close();
			archiveStream=LongFile.Open(fileName, fileMode, fileAccess, fileShare);
			currentVolumeFileName=fileName;
		}

		/// <summary>
		/// Turns the archive name into the name of a 0-based volume, where -1 means the main file,
		/// according to spanning mode and VolumeNumberInFileName. Example with arc and .zip:
		/// Spanning volume 2 gives arc_003.zip with numbering and arc.zip without. Splitting volume
		/// 2 without numbering gives arc.Z03 when compressionMethod is below 252, else arc.F03.
		/// </summary>
		internal void GetVolumeFileName(ref string fileName, int volume) {
			string directory=DiskFileSystem.Default.GetDirectoryName(fileName);
			if(directory!="")
				directory+=DiskFileSystem.Default.DirectorySeparators[0].ToString();
			string extension=FileSystemPath.GetExtension(fileName);
			string baseName=DiskFileSystem.Default.GetFileName(fileName);
			baseName=baseName.Substring(0, baseName.Length-extension.Length);
			// The archive counts as self-extracting when the open handler has a stub, an SFX stub
			// file is set, or the file name ends in .exe.
			bool isSfx=itemsHandler!=null&&CurrentItemsHandler.StubLength!=0||SfxStubFileName!=""||IsExecutable(fileName);
			// Self-extracting sets give volume 0 of a split set, and every spanned volume index of
			// 0 or more, an .exe extension.
			if(volume!=-1) {
				switch (spanningMode) {
					case SpanningMode.Spanning:
						if(isSfx)
							extension=".exe";
						if(volumeSettings.VolumeNumberInFileName)
							fileName=directory+baseName+'_'+String.Format("{0:000}", volume+1)+extension;
						else
							fileName=directory+baseName+extension;
						break;
					case SpanningMode.Splitting:
						if(volume==0) {
							if(isSfx) {
								fileName=directory+baseName+".exe";
								break;
							}
						}
						if(volumeSettings.VolumeNumberInFileName)
							fileName=directory+baseName+'_'+String.Format("{0:000}", volume+1)+extension;
						else if(compressionMethod<252)
							fileName=directory+baseName+".Z"+String.Format("{0:00}", volume+1);
						else
							fileName=directory+baseName+".F"+String.Format("{0:00}", volume+1);
						break;
					default:
						break;
				}
			}
			else if(isSfx&&spanningMode==SpanningMode.Splitting) {
				if(compressionMethod<252)
					extension=".ZIP";
				else
					extension=".ZF";
				fileName=directory+baseName+extension;
			}
		}

		/// <summary>
		/// Free space for the current volume's drive, found from the path up to and including its
		/// first directory separator. Spanning returns a fixed 1000000000 instead of asking the
		/// drive.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal long GetFreeSpace(string fileName) {
			if(SpanningMode==ComponentPro.Compression.SpanningMode.Spanning)
				return 1000000000;
			int separatorIndex=fileName.IndexOfAny(DirectorySeparators);
			DriveInfo drive=new DriveInfo(fileName.Substring(0, separatorIndex+1));
			return drive.AvailableFreeSpace;
		}

		internal long WriteData(byte[] buffer, long count, ref Stream stream, ref int volumeNumber) {
			return WriteData(buffer, count, ref stream, ref volumeNumber, -1);
		}

		/// <summary>
		/// Writes count bytes, moving to new volumes as each fills. Available space is the drive's
		/// free space, capped by what remains of the configured size unless that size is -1. With
		/// requiredSpace -1, as much as fits is written; otherwise nothing is written unless the
		/// rest plus requiredSpace fits. Example: 100000 bytes with 30000 free writes 30000,
		/// switches volume, then writes 70000.
		/// </summary>
		internal virtual long WriteData(byte[] buffer, long count, ref Stream stream, ref int volumeNumber, int requiredSpace) {
			long written;
			if(spanningMode!=SpanningMode.None) {
				written=0;
				bool isFileStream=stream is FileStream;
				while(written<count) {
					long available=GetFreeSpace(currentVolumeFileName);
					long volumeRemaining=volumeSettings.GetVolumeSize(volumeNumber)-stream.Length;
					if(volumeSettings.GetVolumeSize(volumeNumber)!=-1)
						available=Math.Min(available, volumeRemaining);

					// A negative available space stops the loop, so the returned count is then
					// short of count.
					if(available<0)
						break;
					if((requiredSpace==-1||(count-written+requiredSpace<=available))) {
						if(Math.Min(count-written, available)>0) {
							long chunk=Math.Min(count-written, available);
							stream.Write(buffer, (int)written, (int)chunk);
							written+=chunk;
						}
					}
					// Spanned volumes on file streams are flushed after each write, before any
					// volume switch.
					if(isFileStream&&SpanningMode==ComponentPro.Compression.SpanningMode.Spanning)
						stream.Flush();
					// stream and volumeNumber are by ref, so the caller keeps writing to the new
					// volume.
					if(written<count) {
						volumeNumber++;
						SwitchVolume(false, false, volumeNumber, -1);
						stream=archiveStream;
						isFileStream=stream is FileStream;
					}
				}
			}
			else {
				stream.Write(buffer, 0, (int)count);
				written=count;
			}
			return written;
		}

		internal long WriteData(Stream input, ref Stream stream, ref int volumeNumber) {
			return WriteData(input, ref stream, ref volumeNumber, -1L, -1);
		}

		internal long WriteData(Stream input, ref Stream stream, ref int volumeNumber, long count) {
			return WriteData(input, ref stream, ref volumeNumber, count, -1);
		}

		/// <summary>
		/// Copies from input's current position through copyBuffer in pieces of up to 65536 bytes,
		/// passing each to the byte-array WriteData with the same requiredSpace. A count of -1
		/// means everything left in input. copyBuffer must have been allocated by AllocateBuffers.
		/// </summary>
		internal virtual long WriteData(Stream input, ref Stream stream, ref int volumeNumber, long count, int requiredSpace) {
			long chunkSize, total;
			if(count==-1) {
				total=input.Length-input.Position;
				chunkSize=65536;
			}
			else {
				total=count;
				chunkSize=Math.Min(count, 65536);
			}
			long written=0;
			while(written<total) {
				// A read that returns 0 means the input has ended, so copying stops short of total.
				long read = input.Read(copyBuffer, 0, (int)Math.Min(chunkSize, total-written));
				if(read==0)
					break;
				written += WriteData(copyBuffer, read, ref stream, ref volumeNumber, requiredSpace);
			}
			return written;
		}

		internal void WriteAll(byte[] buffer, long count, ref Stream stream, ref int volumeNumber) {
			WriteAll(buffer, count, ref stream, ref volumeNumber, -1);
		}

		/// <summary>
		/// Same as WriteData, but throws a ZipException when fewer than count bytes were written.
		/// </summary>
		internal virtual void WriteAll(byte[] buffer, long count, ref Stream stream, ref int volumeNumber, int requiredSpace) {
			if(WriteData(buffer, count, ref stream, ref volumeNumber, requiredSpace)!=count)
				throw new ZipException("Cannot write to stream.", ZipExceptionStatus.OperationFailed);
		}

		/// <summary>
		/// Writes one block. If the write throws, it raises DiskFull so the application can free
		/// space or cancel. Unless the write is cancelled, the stream is rewound to where it began
		/// and the write is tried again. A cancel sets aborted and returns false.
		/// </summary>
		internal bool SafeWrite(byte[] buffer, int offset, int count, Stream stream) {
			long position=stream.Position;
			bool cancel=false;
			bool failed;
			string volumeFileName=archiveFileName;
			do {
				failed=false;
				try {
					failed=false;
					stream.Write(buffer, offset, count);
					return true;
				}
				catch {
					failed=true;
				}
				if(failed)
					HandleDiskFull(-1, ref volumeFileName, ref cancel);

				if(failed&&!cancel)
					stream.Position=position;
			}
			while(failed&&!cancel);
			if(cancel)
				aborted=true;
			return !failed;
		}

		/// <summary>
		/// Labels the drive that holds fileName with "pkback# " and the 1-based volume number; a
		/// negative volume is labelled 1. Example: volume 2 gives "pkback# 3".
		/// </summary>
		[System.Security.SecuritySafeCritical]

		void SetVolumeLabel(int volume, string fileName) {
			string label;
			if(volume<0)
				label="pkback# "+String.Format("{0:##0}", 1);
			else
				label="pkback# "+String.Format("{0:##0}", volume+1);
			VolumeLabelHelper.SetVolumeLabel(FileSystemHelpers.GetDriveRoot(fileName), label);
		}

		/// <summary>
		/// Makes volume the open archiveStream. When creating (Create, CreateNew, or OpenOrCreate
		/// with no existing file), it closes the current stream. It then asks for a blank volume
		/// until the drive has more than 65536 bytes free and at least the configured volume size,
		/// raising DiskFull otherwise. When reading, it asks for an existing volume only if volume
		/// differs from currentVolumeNumber. Without spanning it only opens FileName once.
		/// </summary>
		internal void SwitchVolume(bool firstVolume, bool lastVolume, int volume, int lastVolumeNumber) {
			string previousFileName;
			string volumeFileName="";
			if(spanningMode!=SpanningMode.None) {
				long volumeSize, freeSpace;
				Exception error=null;
				bool cancel=false;
				if(fileMode==FileMode.Create||fileMode==FileMode.CreateNew||(fileMode==FileMode.OpenOrCreate&&!DiskFileSystem.Default.FileExists(FileName))) {
					if(archiveStream!=null) {
						archiveStream.Close();
						archiveStream=null;
					}
					volumeSize=volumeSettings.GetVolumeSize(volume);
					do {
						try {
							volumeFileName=archiveFileName;
							RequestBlankVolume(volume, ref volumeFileName, ref cancel);
							freeSpace=GetFreeSpace(volumeFileName);
							if(freeSpace>65536&&(volumeSize<=0||(freeSpace>=volumeSize))) //disk is not full
								break;
							else
								HandleDiskFull(volume, ref volumeFileName, ref cancel);
						}
						catch(Exception ex) {
							cancel=true;
							error=ex;
						}
					}
					while(!cancel);
					if(!cancel) {
						OpenVolumeFile(volumeFileName);
						if(SpanningMode==SpanningMode.Spanning)
							SetVolumeLabel(volume, volumeFileName);
					}
				}
				else {
					previousFileName=volumeFileName;
					if(currentVolumeNumber!=volume) {
						do {
							volumeFileName=FileName;
							cancel=true;
							// Volume 0 is always requested as the first volume and
							// lastVolumeNumber as the last; RequestExistingVolume maps the last to
							// the main archive name.
							RequestExistingVolume(volume, firstVolume || volume==0, lastVolume || volume==lastVolumeNumber, ref volumeFileName, ref cancel);
							if(!cancel) {
								if(volumeFileName==previousFileName&&spanningMode!=SpanningMode.Spanning)
									break;
								// Once opened, the volume becomes current and currentVolumeNumber
								// follows it.
								if(DiskFileSystem.Default.FileExists(volumeFileName)||fileMode==FileMode.Create) {
									OpenVolumeFile(volumeFileName);
									currentVolumeNumber=volume;
									break;
								}
							}
						}
						while(!cancel);
					}
				}
				if(cancel)
					throw new ZipException(string.Format("The opening or creation operation of spanning/splitting archive '{0}' has been cancelled or the requested volume file '{1}' does not exist.", FileName, volumeFileName), ZipExceptionStatus.CannotOpenFile, error);
			}
			else if(archiveStream==null)
				OpenVolumeFile(FileName);
		}

		/// <summary>
		/// Case-insensitive check for an .exe extension, used to treat the archive as
		/// self-extracting.
		/// </summary>
		internal bool IsExecutable(string fileName) {
			return Path.GetExtension(fileName).ToLower().Equals(".exe");
		}

		/// <summary>
		/// Opens a possibly multi-volume archive by requesting volume -1, the main archive name,
		/// and looking there for the end of central directory. A found record lets
		/// DetectSpanningMode set the mode. The request repeats while no record is found and the
		/// archive is multi-volume.
		/// </summary>
		internal void OpenArchiveVolumes() {
			itemsHandler=null;
			do {
				// Reset to 0, which differs from the requested -1, so SwitchVolume always asks for
				// the volume.
				currentVolumeNumber=0;
				SwitchVolume(volumeSettings.AskFirstVolume, !volumeSettings.AskFirstVolume, -1, -1);

				itemsHandler=CreateItemsHandler(archiveStream, false);
				if(CurrentItemsHandler.FindEndOfCentralDirectory())
					DetectSpanningMode();
			}
			while(!CurrentItemsHandler.FindEndOfCentralDirectory()&&SpanningMode!=SpanningMode.None);
		}

		/// <summary>
		/// A self-extracting archive is first opened as volume 0. If that file has no end of
		/// central directory, the last volume is requested repeatedly until one with a directory is
		/// found or spanning is off.
		/// </summary>
		internal void OpenSfxArchive() {
			SwitchVolume(true, false, 0, -1);
			itemsHandler=CreateItemsHandler(archiveStream, false);
			if(!CurrentItemsHandler.FindEndOfCentralDirectory()) {
				do {
					currentVolumeNumber=0;
					SwitchVolume(false, true, -1, -1);
					itemsHandler=CreateItemsHandler(archiveStream, false);
				}
				while(!CurrentItemsHandler.FindEndOfCentralDirectory()&&SpanningMode!=SpanningMode.None);
			}
		}

		/// <summary>
		/// An end record naming disk 0 means a single-file archive. Otherwise it assumes Splitting
		/// and looks for the volume before the last, first under the current naming, then with
		/// VolumeNumberInFileName flipped. If neither exists, the naming is restored and Spanning
		/// is assumed. Example: DiskNumber 3 with base arc looks for index 2, arc.Z03 or
		/// arc_003.zip.
		/// </summary>
		internal void DetectSpanningMode() {
			if(CurrentItemsHandler.FindEndOfCentralDirectory()&&CurrentItemsHandler.EndRecord.DiskNumber==0) {
				spanningMode=SpanningMode.None;
				return;
			}
			spanningMode=SpanningMode.Splitting;
			string fileName=archiveFileName;
			GetVolumeFileName(ref fileName, CurrentItemsHandler.EndRecord.DiskNumber-1);
			if(!DiskFileSystem.Default.FileExists(fileName)) {
				volumeSettings.VolumeNumberInFileName=!volumeSettings.VolumeNumberInFileName;
				fileName=archiveFileName;
				GetVolumeFileName(ref fileName, CurrentItemsHandler.EndRecord.DiskNumber-1);
				if(DiskFileSystem.Default.FileExists(fileName))
					return;
				volumeSettings.VolumeNumberInFileName=!volumeSettings.VolumeNumberInFileName;
				spanningMode=SpanningMode.Spanning;
			}
		}

		/// <summary>
		/// Creates a new archive, in memory or through the first blank volume, or opens an existing
		/// one. Opening chooses the SFX or volume path by extension and fails as damaged when no
		/// end of central directory is found, unless OpenCorruptedArchives is set. It then detects
		/// spanning, reads the central directory and hooks the on-demand extra-field reader to
		/// every item.
		/// </summary>
		internal override void OpenArchive() {
			if(fileMode==FileMode.Create||(fileMode==FileMode.OpenOrCreate&&!DiskFileSystem.Default.FileExists(FileName))||inMemory) {
				if(inMemory) {
					archiveStream=new MemoryStream();
					itemsHandler=CreateItemsHandler(archiveStream, true);
				}
				else {
					SwitchVolume(volumeSettings.AskFirstVolume, !volumeSettings.AskFirstVolume, -1, -1);
					itemsHandler=CreateItemsHandler(archiveStream, true);
				}
			}
			else {
				// -2 differs from volume 0, so SwitchVolume in the SFX path treats volume 0 as not
				// yet open and asks for it.
				currentVolumeNumber=-2;
				if(IsExecutable(FileName))
					OpenSfxArchive();
				else
					OpenArchiveVolumes();
				if(!CurrentItemsHandler.FindEndOfCentralDirectory()&&!openCorruptedArchives) {
					// A stream supplied by the caller is left open; only a stream opened here is
					// closed.
					if(!openedFromStream) {
						archiveStream.Close();
						archiveStream=null;
					}
					throw new ZipException(string.Format("Archive '{0}' is damaged.", FileName), ZipExceptionStatus.CannotOpenFile);
				}
				DetectSpanningMode();
				CurrentItemsHandler.ReadCentralDirectory();
				for(int index=0;index<CurrentItemsHandler.ItemsArray.Count;index++)
					((ZipItem)CurrentItemsHandler.ItemsArray[index]).LocalHeaderExtraFieldsNeeded+=new EventHandler(OnLocalHeaderExtraFieldsNeeded);
			}
			isOpened=true;
		}

		/// <summary>
		/// Works out the file name for a blank volume, treating a negative volume as 0.
		/// BlankVolumeRequested can then change the name or cancel; the event reports a 1-based
		/// number.
		/// </summary>
		internal virtual void RequestBlankVolume(int volume, ref string volumeFileName, ref bool cancel) {
			if(volume<0)
				volume=0;
			GetVolumeFileName(ref volumeFileName, volume);
			BlankVolumeRequestedEventArgs args=new BlankVolumeRequestedEventArgs(AsyncOperation, volume+1, volumeFileName);
			OnBlankVolumeRequested(args);
			volumeFileName=args.VolumeFileName;
			cancel=args.Cancel;
		}

		/// <summary>
		/// For the last volume, the default name is the main archive name (GetVolumeFileName with
		/// -1). The request counts as cancelled if the handler cancels or, outside Create mode, the
		/// chosen file does not exist.
		/// </summary>
		internal virtual void RequestExistingVolume(int volume, bool isFirst, bool isLast, ref string volumeFileName, ref bool cancel) {
			GetVolumeFileName(ref volumeFileName, isLast ? -1 : volume);
			ExistingVolumeRequestedEventArgs args=new ExistingVolumeRequestedEventArgs(AsyncOperation, volume+1, volumeFileName, isFirst, isLast);
			OnExistingVolumeRequested(args);
			volumeFileName=args.VolumeFileName;
			cancel=(args.Cancel || (!DiskFileSystem.Default.FileExists(volumeFileName) && fileMode != FileMode.Create));
		}

		/// <summary>
		/// DiskFull can supply another file name or cancel; the volume -1 passed by SafeWrite is
		/// reported as 0.
		/// </summary>
		internal virtual void HandleDiskFull(int volume, ref string volumeFileName, ref bool cancel) {
			DiskFullEventArgs args=new DiskFullEventArgs(AsyncOperation, volume+1, volumeFileName);
			OnDiskFull(args);
			volumeFileName=args.VolumeFileName;
			cancel=args.Cancel;
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/PasswordNeeded/*'/>

		[Description("Occurs when application needs password for the encrypted file.")]
		public event EventHandler<PasswordNeededEventArgs> PasswordNeeded {
			// Subscribes without a lock: it combines with the current delegate and publishes with
			// CompareExchange, retrying when another thread changed the field in between.
			add {
				EventHandler<PasswordNeededEventArgs> current=passwordNeeded;
				EventHandler<PasswordNeededEventArgs> original;
				do {
					original=current;
					EventHandler<PasswordNeededEventArgs> combined=(EventHandler<PasswordNeededEventArgs>)
						Delegate.Combine(original, value);
					current=Interlocked.CompareExchange(ref passwordNeeded, combined, original);
				}
				while(current!=original);
			}
			// Unsubscribing uses the same retry loop with Delegate.Remove.
			remove {
				EventHandler<PasswordNeededEventArgs> current=passwordNeeded;
				EventHandler<PasswordNeededEventArgs> original;
				do {
					original=current;
					EventHandler<PasswordNeededEventArgs> combined=(EventHandler<PasswordNeededEventArgs>)
						Delegate.Remove(original, value);
					current=Interlocked.CompareExchange(ref passwordNeeded, combined, original);
				}
				while(current!=original);
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/BlankVolumeRequested/*'/>

		[Description("Occurs when application needs password for the encrypted file.")]
		public event EventHandler<BlankVolumeRequestedEventArgs> BlankVolumeRequested {
			// The remaining events use the same compare-and-retry accessors on their own backing
			// fields.
			add {
				EventHandler<BlankVolumeRequestedEventArgs> current=blankVolumeRequested;
				EventHandler<BlankVolumeRequestedEventArgs> original;
				do {
					original=current;
					EventHandler<BlankVolumeRequestedEventArgs> combined=(EventHandler<BlankVolumeRequestedEventArgs>)
						Delegate.Combine(original, value);
					current=Interlocked.CompareExchange(ref blankVolumeRequested, combined, original);
				}
				while(current!=original);
			}
			remove {
				EventHandler<BlankVolumeRequestedEventArgs> current=blankVolumeRequested;
				EventHandler<BlankVolumeRequestedEventArgs> original;
				do {
					original=current;
					EventHandler<BlankVolumeRequestedEventArgs> combined=(EventHandler<BlankVolumeRequestedEventArgs>)
						Delegate.Remove(original, value);
					current=Interlocked.CompareExchange(ref blankVolumeRequested, combined, original);
				}
				while(current!=original);
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/ExistingVolumeRequested/*'/>

		[Description("Occurs when a volume should be inserted while extracting or testing a multi-volume archive.")]
		public event EventHandler<ExistingVolumeRequestedEventArgs> ExistingVolumeRequested {
			add {
				EventHandler<ExistingVolumeRequestedEventArgs> current=existingVolumeRequested;
				EventHandler<ExistingVolumeRequestedEventArgs> original;
				do {
					original=current;
					EventHandler<ExistingVolumeRequestedEventArgs> combined=(EventHandler<ExistingVolumeRequestedEventArgs>)
						Delegate.Combine(original, value);
					current=Interlocked.CompareExchange(ref existingVolumeRequested, combined, original);
				}
				while(current!=original);
			}
			remove {
				EventHandler<ExistingVolumeRequestedEventArgs> current=existingVolumeRequested;
				EventHandler<ExistingVolumeRequestedEventArgs> original;
				do {
					original=current;
					EventHandler<ExistingVolumeRequestedEventArgs> combined=(EventHandler<ExistingVolumeRequestedEventArgs>)
						Delegate.Remove(original, value);
					current=Interlocked.CompareExchange(ref existingVolumeRequested, combined, original);
				}
				while(current!=original);
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/DiskFull/*'/>

		[Description("Occurs when disk is full.")]
		public event EventHandler<DiskFullEventArgs> DiskFull {
			add {
				EventHandler<DiskFullEventArgs> current=diskFull;
				EventHandler<DiskFullEventArgs> original;
				do {
					original=current;
					EventHandler<DiskFullEventArgs> combined=(EventHandler<DiskFullEventArgs>)
						Delegate.Combine(original, value);
					current=Interlocked.CompareExchange(ref diskFull, combined, original);
				}
				while(current!=original);
			}
			remove {
				EventHandler<DiskFullEventArgs> current=diskFull;
				EventHandler<DiskFullEventArgs> original;
				do {
					original=current;
					EventHandler<DiskFullEventArgs> combined=(EventHandler<DiskFullEventArgs>)
						Delegate.Remove(original, value);
					current=Interlocked.CompareExchange(ref diskFull, combined, original);
				}
				while(current!=original);
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SetFileComment_a/*'/>

		public void SetFileComment(ArchiveItem fileInfo, string comment) {
			if(fileInfo==null)
				throw new ArgumentNullException("fileInfo");
			SetFileComment(fileInfo.FullName, comment);
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SetFileComment_b/*'/>

		public void SetFileComment(string archiveItemPath, string comment) {
			// The change is made inside BeginUpdate/EndUpdate; if anything throws, CancelUpdate
			// runs and the exception is rethrown.
			ValidatePath(archiveItemPath, "archiveItemPath");
			ZipItem item=(ZipItem)FindItem(archiveItemPath);
			if(item==null)
				throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
			CheckOpened();
			CheckModifiable();
			BeginUpdate();
			try {
				item.Comment=comment;
				// UpdateComment is recorded only for an item with no pending change, so an earlier
				// operation such as Add is not replaced.
				if(!item.IsModified) {
					item.IsModified=true;
					item.Operation=ItemOperation.UpdateComment;
				}
				EndUpdate();
			}
			catch {
				CancelUpdate();
				throw;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SetMultipleFilesComment_a/*'/>

		public void SetMultipleFilesComment(SearchCondition searchCondition, string comment) {
			// Only files get the comment, and a cancel request stops the loop between items.
			ComponentPro.IO.FileInfoCollection items=ListAll(searchCondition);
			for(int index=0;index<items.Count;index++) {
				ArchiveItem item=(ArchiveItem)(items[index]);
				if(IsCanceling())
					return;
				if(item.IsFile)
					SetFileComment(item, comment);
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SetMultipleFilesComment_b/*'/>

		public void SetMultipleFilesComment(string searchPattern, string comment) {
			SetMultipleFilesComment(new NameSearchCondition(searchPattern), comment);
		}

		/// <summary>
		/// Adds a directory entry for path and returns path, or returns null when an item with that
		/// path already exists. Times come from the progress item's source when present and not
		/// DateTime.MinValue, otherwise from the current time.
		/// </summary>
		internal override string CreateDirectoryItem(string path, ProgressFileItem progressItem, AsyncOperation asyncOp) {
			path=NormalizePath(path);
			ZipItem item=(ZipItem)itemsHandler.ItemsArray.Find(path);
			if(item!=null)
				return null;
			FileInfoBase sourceInfo=progressItem!=null?progressItem.SourceFileInfo:null;
			ArchiveItem archiveItem=new ArchiveItem(this);
			DateTime now=DateTime.Now;
			archiveItem.creationTime=(sourceInfo!=null&&sourceInfo.CreationTime!=DateTime.MinValue)?sourceInfo.CreationTime:now;
			archiveItem.SetLastWriteTime((sourceInfo!=null&&sourceInfo.LastWriteTime!=DateTime.MinValue)?sourceInfo.LastWriteTime:now);
			archiveItem.lastAccessTime=(sourceInfo!=null&&sourceInfo.LastAccessTime!=DateTime.MinValue)?sourceInfo.LastAccessTime:now;
			archiveItem.attributes=FileAttributes.Directory;
			archiveItem.UpdateFullName(path);
			archiveItem.length=0;
			BeginUpdate();
			item=new ZipItem();
			// The item joins the list before InitializeItem and CopyFrom fill it, all within one
			// BeginUpdate/EndUpdate batch.
			itemsHandler.ItemsArray.Add(item);
			InitializeItem(item, true);
			item.CopyFrom(archiveItem, storeFileTime);
			item.Operation=ItemOperation.Add;
			item.ExternalAttributes=FileAttributes.Directory;
			item.ProgressFileItem=progressItem;
			EndUpdate();
			return path;
		}

		///  <include file='../../../../Xml/Doc.xml' path='//Zip/ListAll/*'/>

		public override ArchiveItemCollection ListAll(SearchCondition searchCondition) {
			// Builds a fresh ArchiveItem for every raw item and skips empty names. It keeps the
			// items the condition matches recursively from the root "/"; a null condition keeps
			// all of them.
			int index;
			ArchiveItemCollection result=new ArchiveItemCollection();
			for(index=0;index<itemsHandler.ItemsArray.Count;index++) {
				ZipItem item=(ZipItem)itemsHandler.ItemsArray[index];
				ArchiveItem archiveItem=item.ToArchiveItem(this, null);
				if(archiveItem.Name.Length>0) {
					if(searchCondition==null||searchCondition.Matches(archiveItem, "/", MatchOptions.Recursive)==MatchResult.Match)
						result.Add(archiveItem);
				}
			}
			return result;
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/TransferDataFromFileToStreamSync/*'/>

		protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, AsyncOperation asyncOp) {
			// Extracts the item named by the progress entry into output; reads starting at a
			// SourceOffset above 0 are refused. After switching to the item's start volume and
			// seeking to its local header, a -2 from ExtractItem becomes an exception. When the
			// operation was aborted or ExtractCorruptedFiles is on, -2 is returned instead.
			CheckOpened();
			if(currentProgressFileItem.SourceOffset>0)
				throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
			ArchiveItem archiveItem=currentProgressFileItem.SourceFileInfo as ArchiveItem;
			if(archiveItem==null)
				throw new ArgumentException("Invalid ZIP file info.", "sourceFile");
			ZipItem item=(ZipItem)FindItem(archiveItem.FullName);
			if(item==null)
				throw new FileSystemItemNotFoundException(archiveItem);
			aborted=false;
			uint lastVolume;
			if(CurrentItemsHandler.IsZip64)
				lastVolume=CurrentItemsHandler.Zip64Locator.TotalNumberOfDisks-1;
			else
				lastVolume=CurrentItemsHandler.EndRecord.DiskNumber;
			uint startVolume=item.DiskStartNumber;
			SwitchVolume(false, false, (int)startVolume, (int)lastVolume);
			archiveStream.Position=item.RelativeLocalHeaderOffset;
			long result=ExtractItem(archiveStream, output, item, forComparison, currentProgressFileItem);
			if(result==-2&&(!aborted&&!extractCorruptedFiles)) {
				throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
			}
			return result;
		}

		internal override void CheckModifiable() {
			// Existing split or spanned archives are read-only; new multi-volume archives can
			// still be written.
			if(openedExisting && spanningMode!=SpanningMode.None)
				throw new ZipException("Modification of a Split/Spanned Archive is not allowed.", ZipExceptionStatus.InvalidOperation);
		}

		internal override ArchiveItemRaw CreateRawItem() {
			return new ZipItem();
		}

		/// <summary>
		/// Adds length bytes read from input to crc in chunks of at most bufferSize. A short read
		/// stops early without error, so crc covers only what was read.
		/// </summary>
		internal static void ComputeCrc(Stream input, byte[] buffer, int bufferSize, long length, ref uint crc) {
			long processed=0;
			while(processed<length) {
				long left=length-processed;
				int chunk=(int)(left>bufferSize?bufferSize:left);
				if(input.Read(buffer, 0, chunk)!=chunk)
					return;
				ZipHelpers.UpdateCrc32(buffer, (uint)chunk, ref crc);
				processed+=chunk;
			}
		}

		internal override void AllocateBuffers() {
			// copyBuffer is the 65536-byte staging buffer used by the stream overload of
			// WriteData.
			copyBuffer = new byte[65536];
		}

		internal override void ReleaseBuffers(bool disposing) {
			copyBuffer=null;
			readBuffer=null;
			compressedBuffer=null;
		}

		/// <summary>
		/// Compresses input from its start into output and sets the item's CompressedSize,
		/// UncompressedSize and CRC32. processed counts input bytes; written counts output bytes,
		/// including any cipher header and trailer. CompressFile compares processed with the input
		/// length to judge success. A cancel, abort, short read or failed write stops the loop with
		/// processed short.
		/// </summary>
		internal override void CompressData(ProgressFileItem progressItem, bool encrypt, ArchiveItemRaw rawItem, int bufferSize, Stream input, Stream output,
				ref long processed, ref long written, ref uint crc) {
			long compressedLength=0, chunk;
			int offset=0;
			long length=input.Length;
			ZipCipher cipher=null;
			// The read and compressed buffers are reused across items and reallocated only when
			// the size changes. The compressed buffer gets 10% extra room; for example, 65536
			// gives 72089 bytes.
			if(bufferSize!=readBufferLength||readBuffer==null) {
				readBuffer=new byte[bufferSize];
				readBufferLength=bufferSize;
				compressedBuffer=new byte[bufferSize*110/100];
				compressedBufferLength=bufferSize;
			}
			byte[] buffer=readBuffer;
			ZipItem item=(ZipItem)rawItem;
			Compressor compressor=CompressorFactory.Create((CompressionMethod)item.ActualCompressionMethod, item.CompressionMode, DeflateMode.Compress, false, progressItem, false);
			// Encryption needs the plaintext CRC before any data is written. The input is
			// therefore read once in full to compute it, and the cipher is initialised after
			// item.CRC32 is set. Its header goes out first and counts toward written.
			if(encrypt) {
				if(EncryptionAlgorithmHelpers.IsAesEncryption(item.EncryptionAlgorithm))
					item.CRC32=0;
				cipher=EncryptionAlgorithmHelpers.CreateCipher(item.EncryptionAlgorithm, item);
				uint plainCrc=0xFFFFFFFF;
				ComputeCrc(input, buffer, (int)bufferSize, length, ref plainCrc);
				item.CRC32=~plainCrc;
				if(encrypt)
					cipher.Initialize(EncryptionDirection.Encrypt, item);
				cipher.SetPassword(item.Password);
				written+=cipher.GetHeaderSize();
				output.Write(cipher.GetHeader(), 0, cipher.GetHeaderSize());
			}
			// Rewinds after the CRC pass so compression reads from the beginning.
			input.Seek(0, System.IO.SeekOrigin.Begin);
			while(!progressItem.CheckForCancellation()&&processed<length) {
				long left=length-processed;
				chunk= left>bufferSize ? bufferSize : left;
				if(aborted||input.Read(buffer, 0, (int)chunk)!=chunk)
					break;
				try {
					ZipHelpers.UpdateCrc32(buffer, (uint)chunk, ref crc);
					if(!compressor.Compress((uint)bufferSize, chunk, (processed+chunk>=length), buffer, ref compressedLength, ref compressedBuffer))
						throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
					processed+=chunk;
					if(encrypt)
						cipher.Encrypt(compressedBuffer, offset, (int)compressedLength, compressedBuffer, offset);
				}
				catch {
					compressor.Finish();
					return;
				}
				FileSystemProgressEventArgs args=new FileSystemProgressEventArgs(AsyncOperation, TransferState.CompressingFromFileToStream, processed, chunk, progressItem);
				FileSystemProgressEventArgs.RaiseEvent(args);
				// If the write is cancelled, the chunk is taken back out of processed, so
				// CompressFile sees an incomplete result.
				if(!SafeWrite(compressedBuffer, offset, (int)compressedLength, output)) {
					processed-=chunk;
					break;
				}
				written+=compressedLength;
			}
			compressor.Finish();
			// The cipher trailer follows the compressed data and is counted in CompressedSize.
			if(encrypt) {
				SafeWrite(cipher.GetTrailer(), 0, cipher.GetTrailerSize(), output);
				written+=cipher.GetTrailerSize();
			}
			item.CompressedSize=written;
			item.UncompressedSize=length;
			// crc covers the uncompressed bytes and is stored complemented.
			item.CRC32=~crc;
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CurrentVolumeFileName/*'/>

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CurrentVolumeFileName {
			get {
				return currentVolumeFileName;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CurrentVolumeNumber/*'/>

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentVolumeNumber {
			get {
				return currentVolumeNumber;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/StoreFileTime/*'/>

		[Description("Indicates whether to save NTFS Extra Field containing file modification, last access and creation time of source file.")]
		[DefaultValue(true)]
		[Category("File System")]
		public bool StoreFileTime {
			get {
				return storeFileTime;
			}
			set {
				storeFileTime=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/StoreUnicodeName/*'/>

		[Description("Indicates whether unicode file names are saved addition to filenames in standard OEM encoding.")]
		[DefaultValue(true)]
		[Category("File System")]
		public bool StoreUnicodeName {
			get {
				return storeUnicodeName;
			}
			set {
				storeUnicodeName=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Zip64Mode/*'/>

		[Category("Behavior")]
		[Description("Specifies whether to use Zip64 format to create archives over 4GB.")]
		[DefaultValue(Zip64Mode.Auto)]
		public Zip64Mode Zip64Mode {
			get {
				return zip64Mode;
			}
			set {
				zip64Mode=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/EncryptionAlgorithm/*'/>

		[Category("Security")]
		[Description("Specifies the archive encryption algorithm")]
		[DefaultValue(EncryptionAlgorithm.None)]
		public EncryptionAlgorithm EncryptionAlgorithm {
			get {
				return encryptionAlgorithm;
			}
			set {
				encryptionAlgorithm=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Spanning/*'/>

		[Category("Spanning")]
		[DefaultValue(SpanningMode.None)]
		[Description("Specifies the spanning mode describling how the archive file will be stored on disk.")]
		public SpanningMode SpanningMode {
			get {
				return spanningMode;
			}
			set {
				// Spanning mode can be changed only while the archive is closed.
				if(Opened)
					throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
				spanningMode=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CompressionLevel/*'/>

		[DefaultValue(CompressionLevel.Medium)]
		[Description("Specifies the compression level used for adding files to the archive.")]
		[Category("Behavior")]
		public CompressionLevel CompressionLevel {
			get {
				return compressionLevel;
			}
			set {
				// Level and numeric mode are kept in step through ZipHelpers, and mode 0 also
				// forces method 0.
				compressionLevel=value;
				compressionMode=ZipHelpers.LevelToMode(value);
				if(compressionMode==0)
					compressionMethod=0;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CompressionMethod/*'/>

		[Category("Behavior")]
		[Description("Specifies the compression algorithm used to compress archive items.")]
		[DefaultValue(ComponentPro.Compression.CompressionMethod.Deflate)]
		public CompressionMethod CompressionMethod {
			get {
				return (CompressionMethod)compressionMethod;
			}
			set {
				compressionMethod=(ushort)value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CompressionMode/*'/>

		[DefaultValue((byte)6)]
		[Category("Behavior")]
		[Description("Specifies the compression level used for adding files to the archive (from 0 to 9).")]
		public byte CompressionMode {
			get {
				return compressionMode;
			}
			set {
				// Accepts 0 to 9 and updates the matching level in the other direction.
				if(value>9)
					throw new ZipException("Invalid compression mode.", ZipExceptionStatus.InvalidOperation);
				compressionMode=value;
				compressionLevel=ZipHelpers.ModeToLevel(value);
				if(compressionMode==0)
					compressionMethod=0;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/VolumeSettings/*'/>

		[Category("Spanning")]
		[Description("Specifies how the archive will be splitted or spanned.")]
		public VolumeSettings VolumeSettings {
			get {
				return volumeSettings;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SfxStubFileName/*'/>

		[Description("Specifies the file name of the executable stub.")]
		[DefaultValue("")]
		[Category("Behavior")]
		public string SfxStubFileName {
			get {
				return sfxStubFileName;
			}
			set {
				// null is stored as empty, which GetVolumeFileName and CreateSfx compare against.
				sfxStubFileName=string.IsNullOrEmpty(value)?string.Empty:value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/OpenCorruptedArchives/*'/>

		[Category("Behavior")]
		[Description("Specifies whether the corrupted archives can be opened.")]
		[DefaultValue(true)]
		public bool OpenCorruptedArchives {
			get {
				return openCorruptedArchives;
			}
			set {
				openCorruptedArchives=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/ExtractCorruptedFiles/*'/>

		[Description("Specifies whether the partially corrupted files can be extracted from damaged archive.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool ExtractCorruptedFiles {
			get {
				return extractCorruptedFiles;
			}
			set {
				extractCorruptedFiles=value;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Password/*'/>

		[DefaultValue("")]
		[Description("Specifies the password for files stored within the archive.")]
		[Category("Security")]
		public string Password {
			get {
				return password;
			}
			set {
				// A non-empty password with no algorithm chosen switches encryption to
				// PkzipClassic; clearing the password leaves the algorithm unchanged.
				if(string.IsNullOrEmpty(value))
					value=string.Empty;
				password=value;
				if(value!="" && encryptionAlgorithm==ComponentPro.Compression.EncryptionAlgorithm.None)
					encryptionAlgorithm=ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Comment/*'/>

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Comment {
			get {
				return GetComment();
			}
			set {
				CheckOpened();
				CheckModifiable();
				if(value==null)
					value=string.Empty;
				ZipItemsHandler handler=CurrentItemsHandler;
				handler.Comment=value;
				// The comment goes to disk at once only outside an update batch and for
				// single-file archives; otherwise only the handler's value changes here.
				if(!InUpdate&&spanningMode==SpanningMode.None)
					handler.WriteCentralDirectory(false);
			}
		}

		public Zip() {
			itemsHandler=null;
			archiveStream=null;
			// CompressionLevel is set through its property so compressionMode follows it;
			// compressionMethod is assigned afterwards and is not overridden.
			CompressionLevel=ComponentPro.Compression.CompressionLevel.Medium;
			isOpened=false;
			extractCorruptedFiles=false;
			openCorruptedArchives=true;
			spanningMode=ComponentPro.Compression.SpanningMode.None;
			volumeSettings=new VolumeSettings();
			password=string.Empty;
			SfxStubFileName=string.Empty;
			encryptionAlgorithm=ComponentPro.Compression.EncryptionAlgorithm.None;
			compressionMethod=8;
			zip64Mode=ComponentPro.Compression.Zip64Mode.Auto;
			storeUnicodeName=true;
			storeFileTime=true;
		}

		public Zip(string archiveFile):this() {
			Open(archiveFile);
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Close/*'/>

		public override void Close() {
			// Pending changes to an existing multi-volume archive are dropped first, since such
			// archives cannot be modified. After the base close, a new multi-volume archive's
			// last-written volume is renamed to the main name from GetVolumeFileName(-1),
			// replacing any file there. This happens only when that volume's name differs from the
			// archive name.
			string fileName=this.archiveFileName;
			if(SpanningMode!=SpanningMode.None && pendingChanges > 0 && openedExisting)
				pendingChanges = 0;
			base.Close();
			if(spanningMode!=SpanningMode.None && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(currentVolumeFileName) && currentVolumeFileName!=fileName && !openedExisting) {
				string lastVolumeFileName=fileName;
				GetVolumeFileName(ref lastVolumeFileName, -1);
				ArchiverBase.RemoveFile(lastVolumeFileName);
				LongFile.Move(currentVolumeFileName, lastVolumeFileName);
				currentVolumeFileName=lastVolumeFileName;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/IsValidArchiveFile/*'/>

		public bool IsValidArchiveFile() {
			// Checks an unopened archive file: finding an end of central directory means valid;
			// otherwise reading the central directory must succeed, with OpenCorruptedArchives off
			// for the check. The flag is restored, and itemsHandler and archiveStream are cleared,
			// in finally blocks. An open archive always counts as valid and a missing file as
			// invalid.
			bool valid;
			if(!isOpened) {
				if(DiskFileSystem.Default.FileExists(archiveFileName)) {
					archiveStream=LongFile.Open(archiveFileName, FileMode.Open, FileAccess.Read, FileShare.None);
					try {
						itemsHandler=CreateItemsHandler(archiveStream, false);
						bool openCorrupted=openCorruptedArchives;
						openCorruptedArchives=false;
						try {
							if(CurrentItemsHandler.FindEndOfCentralDirectory()) {
								valid=true;
							}
							else {
								try {
									CurrentItemsHandler.ReadCentralDirectory();
									valid=true;
								}
								catch {
									valid=false;
								}
							}
						}
						finally {
							openCorruptedArchives=openCorrupted;
							itemsHandler=null;
						}
					}
					finally {
						archiveStream.Close();
						archiveStream=null;
					}
				}
				else
					valid=false;
			}
			else
				valid=true;
			return valid;
		}

		/// <summary>
		/// Copies properties from info into the item inside an update batch, and marks
		/// UpdateProperties only if the item had no pending operation.
		/// </summary>
		internal override void UpdateItemInfo(FileInfoBase info, string path) {
			ZipItem item=(ZipItem)FindItem(path);
			if(item==null)
				throw new FileSystemItemNotFoundException(this, path, info.IsFile);
			BeginUpdate();
			try {
				item.CopyFrom(info, storeFileTime);
				if(!item.IsModified) {
					item.IsModified=true;
					item.Operation=ItemOperation.UpdateProperties;
				}
				EndUpdate();
			}
			catch {
				CancelUpdate();
				throw;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/SetLastWriteTimeSync/*'/>

		protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp) {
			// Uses the same batch pattern as UpdateItemInfo, but changes only the last write time.
			CheckOpened();
			ZipItem item=(ZipItem)FindItem(path);
			if(item==null)
				throw new FileSystemItemNotFoundException(path);
			BeginUpdate();
			try {
				item.SetLastWriteTime(lastWriteTime);
				if(!item.IsModified) {
					item.IsModified=true;
					item.Operation=ItemOperation.UpdateProperties;
				}
				EndUpdate();
			}
			catch {
				CancelUpdate();
				throw;
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Open_c/*'/>

		public override void Open(Stream stream, bool create) {
			// Opens or creates an archive on a caller-owned stream; multi-volume modes are
			// refused. Close runs first. Create truncates the stream and writes an empty central
			// directory. openedFromStream stops OpenArchive's damaged-archive path from closing
			// the stream.
			if(stream==null)
				throw new ArgumentNullException("stream");
			if(SpanningMode!=SpanningMode.None)
				throw new ZipException("Multi-volume archive is not allowed for creating/opening archive in stream.", ZipExceptionStatus.InvalidOperation);
			Close();
			openedFromStream=true;
			if(create)
				stream.SetLength(0);
			itemsHandler=CreateItemsHandler(stream, create);
			archiveStream=stream;
			if(create)
				CurrentItemsHandler.WriteCentralDirectory(true);
			else
				CurrentItemsHandler.ReadCentralDirectory();
			for(int index=0;index<CurrentItemsHandler.ItemsArray.Count;index++)
				((ZipItem)CurrentItemsHandler.ItemsArray[index]).LocalHeaderExtraFieldsNeeded+=new EventHandler(OnLocalHeaderExtraFieldsNeeded);
			isOpened=true;
			currentDirectory="/";
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/CreateSfx/*'/>

		public void CreateSfx(string sfxFileName) {
			// Writes sfxFileName as the stub file followed by the whole archive, then reads and
			// rewrites the central directory through a handler over the combined file. It requires
			// a stub file, no spanning and an archive with no stub yet. Pending updates are
			// committed first, and an open archive must still be at position 0.
			if(SfxStubFileName=="")
				throw new ZipException("Stub not specified.", ZipExceptionStatus.InvalidOperation);
			if(!DiskFileSystem.Default.FileExists(SfxStubFileName))
				throw new ZipException(string.Format("File '{0}' not found.", SfxStubFileName), ZipExceptionStatus.FileNotFound);
			if(SpanningMode!=SpanningMode.None)
				throw new ZipException("Making SFX in conjunction with spanning mode enabled is not allowed.", ZipExceptionStatus.InvalidOperation);
			if(InUpdate)
				CommitUpdate();
			if(isOpened&&archiveStream.Position!=0)
				throw new ZipException("Archive has been modified. To make an SFX archive, please make sure the archive has not been modified since it's opened.", ZipExceptionStatus.InvalidOperation);
			Stream source=archiveStream;
			Stream stub=null;
			Stream target=null;
			try {
				stub=LongFile.Open(SfxStubFileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.None);
				target=LongFile.Open(sfxFileName, System.IO.FileMode.Create);
				ZipItemsHandler handler;
				bool hasStub;
				// An unopened archive is read through a temporary handler only to check for an
				// existing stub; that stream is closed in the finally block.
				if(isOpened) {
					source=archiveStream;
					hasStub=CurrentItemsHandler.HasSfxStub();
				}
				else {
					source=new FileStream(archiveFileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.None);
					handler=(ZipItemsHandler)CreateItemsHandler(source, false);
					handler.ReadCentralDirectory();
					hasStub=handler.HasSfxStub();
					source.Position=0;
				}
				if(hasStub) {
					throw new ZipException("Archive already has SFX stub.", ZipExceptionStatus.InvalidOperation);
				}

				SaveProgressEventArgs args=new SaveProgressEventArgs(AsyncOperation, SaveProgressState.SaveArchive, stub.Length+source.Length);
				FileSystemHelpers.CopyStream(stub, target, stub.Length, transferBufferSize, this, args);
				// The open archive's stream position is restored after the copy.
				long position=source.Position;
				FileSystemHelpers.CopyStream(source, target, source.Length, transferBufferSize, this, args);
				source.Position=position;
				handler=(ZipItemsHandler)CreateItemsHandler(target, false);
				handler.ReadCentralDirectory();
				handler.WriteCentralDirectory(false);
			}
			finally {
				if(!isOpened)
					source.Close();
				stub.Close();
				target.Close();
			}
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/TestPassword/*'/>

		public bool TestPassword(string fileName, string password) {
			// Tests password against an encrypted item by reading its encryption header just past
			// the local header; this moves archiveStream. Unencrypted items always pass.
			CheckOpened();
			ZipCipher cipher;
			ZipItem item=(ZipItem)FindItem(fileName);
			if(item==null)
				throw new FileSystemItemNotFoundException(this, fileName, true);
			if(item.IsFlagSet(0)) {
				cipher=EncryptionAlgorithmHelpers.CreateCipher(item.EncryptionAlgorithm, item);
				cipher.Initialize(EncryptionDirection.Decrypt, item);
				archiveStream.Position=item.RelativeLocalHeaderOffset;
				archiveStream.Seek(item.GetLocalHeaderLength(), System.IO.SeekOrigin.Current);
				cipher.SetPassword(password);
				cipher.ReadHeader(archiveStream, archiveStream.Position);
				return cipher.CheckPassword(password, item);
			}
			else
				return true;
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/ToString/*'/>

		public override string ToString() {
			return FormatToString("Zip");
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Repair_a/*'/>

		public void Repair(string sourceFileName) {
			Repair(sourceFileName, null);
		}

		/// <include file='../../../../Xml/Doc.xml' path='//Zip/Repair_b/*'/>

		public void Repair(string sourceFileName, string outputFileName) {
			// Rebuilds sourceFileName into a new archive by extracting each file with corrupted
			// data tolerated and adding it again; files that fail are left out. Without
			// outputFileName, a temporary file is used and finally copied over the source.
			bool extractCorrupted=false;
			bool openCorrupted;
			string targetFileName;
			string createdFileName="";
			if(isOpened)
				throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
			targetFileName = outputFileName;
			if(string.IsNullOrEmpty(outputFileName))
				targetFileName = Path.GetTempFileName();
			Stream stream;
			try {
				// These open, close and delete steps only test that the target path can be
				// created, so a bad path fails before the source is opened.
				if(string.IsNullOrEmpty(outputFileName)) {
					createdFileName=targetFileName;
					stream=LongFile.Open(createdFileName, System.IO.FileMode.Open, FileAccess.ReadWrite, FileShare.None);
					stream.Close();
					ArchiverBase.RemoveFile(targetFileName);
					stream=LongFile.Open(targetFileName, System.IO.FileMode.Create);
					stream.Close();
					ArchiverBase.RemoveFile(targetFileName);
				}
				else {
					createdFileName=outputFileName;
					ArchiverBase.RemoveFile(createdFileName);
					stream=LongFile.Open(createdFileName, System.IO.FileMode.Create);
					stream.Close();
					ArchiverBase.RemoveFile(createdFileName);
				}
			}
			catch(Exception ex) {
				throw new ZipException(string.Format("Cannot create file '{0}'.", createdFileName),
					ZipExceptionStatus.CannotOpenFile, ex);
			}
			try {

				// OpenCorruptedArchives and ExtractCorruptedFiles are turned on for the run and
				// restored in the finally blocks.
				openCorrupted=openCorruptedArchives;
				openCorruptedArchives=true;
				Open(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				extractCorrupted=ExtractCorruptedFiles;
				ExtractCorruptedFiles=true;
				Zip repaired=new Zip();
				repaired.Create(targetFileName);
				string tempFileName=System.IO.Path.GetTempFileName();
				stream=LongFile.Open(tempFileName, System.IO.FileMode.Open);
				try {
					for(int index=0;index<CurrentItemsHandler.ItemsArray.Count;index++) {
						ZipItem item=(ZipItem)CurrentItemsHandler.ItemsArray[index];
						// Directory entries move across as raw items. Files go through a temporary
						// stream and are re-added with the source's password and compression
						// settings.
						if((item.ExternalAttributes&FileAttributes.Directory)!=0)
							repaired.CurrentItemsHandler.ItemsArray.Add(item);
						else {
							ArchiveItem archiveItem=item.ToArchiveItem(this, null);
							stream.SetLength(0);
							try {
								// Any failure while extracting or re-adding a file is swallowed,
								// so that file is skipped.
								CopyTo(archiveItem, -1, stream, 0L, 0L);
								repaired.Password=Password;
								repaired.compressionMode=compressionMode;
								repaired.compressionMethod=compressionMethod;
								repaired.AddFile(stream, item.SystemFileName);
								repaired.SetAttributes(item.SystemFileName, item.ExternalAttributes, item.InternalAttributes);
							}
							catch {}
						}
					}
				}
				finally {
					this.openCorruptedArchives=openCorrupted;
					repaired.Close();
				}
			}
			finally {
				stream.Close();
				Close();
				ExtractCorruptedFiles=extractCorrupted;
			}
			// Repair in place: the source file is deleted and replaced by the repaired copy.
			if(string.IsNullOrEmpty(outputFileName)) {
				ArchiverBase.RemoveFile(FileName);
				LongFile.Copy(targetFileName, FileName, false);
			}
		}

	}

}
