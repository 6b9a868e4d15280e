using System; 
using System.IO;
using ComponentPro.Zip;
 
namespace ComponentPro.Compression
{
	/// <summary>
	/// Holds the directory state of one archive: entry list, end record, optional Zip64 records and
	/// the archive comment. cdHeaderOffset is the byte shift applied to entry offsets, for example
	/// the length of a stub written before the first entry.
	/// </summary>
	internal class ArchiveInfo : CentralDirectory
	{
		public const ushort Zip64ExtInfo = 1;
		public const ushort CustomExtInfo = 21838;

		public int systemCodePageIdentifier;
		internal Stream stream;
		internal bool isMemoryStream;
		internal Zip owner;
		private ArchiveEntryCollection itemsArrayBackup;
		private ArchiveEntryCollection itemsArray;
		public string zipComment;
		public Zip64EndOfCentralDirectoryLocator zip64Locator;
		public Zip64EndOfCentralDirectoryRecord zip64EndOfCdHeader;
		public EndOfCentralDirectoryRecord endRecord;
		public int cdHeaderOffset;
		public bool isZip64;

		public ArchiveInfo(Stream stream, bool create, Zip owner)
		{
            this.owner = owner;

			ItemsArray = new ArchiveEntryCollection(); 
			ItemsArrayBackup = new ArchiveEntryCollection();

			this.stream = stream;

			// Any stream other than the owner's GeneralStream counts as in-memory.
			// ChangeArchiveFile then leaves it in place instead of switching volumes.
			this.isMemoryStream = !(this.stream == this.owner.m_mainStream);

			this.isZip64 = false;
			cdHeaderOffset = 0;
			this.zipComment = ""; 

			InitializeEndOfCdHeader(); 

			if (create)
			{
				// A new archive starts at volume zero. The stub goes first, so every entry is
				// written after it.
				this.owner.m_CurrentVolumeNo = 0;
				if (!String.IsNullOrEmpty(this.owner.SfxStubFileName))
				{
					AddSfxStub(); 
				}
			}   
		}

		# region public and internal properties 

		public override ArchiveEntryCollection ItemsArrayBackup
		{
			get { return itemsArrayBackup; }
			set { itemsArrayBackup = value; }											
		} 

		public override ArchiveEntryCollection ItemsArray
		{
			get { return itemsArray; }
			set { itemsArray = value; }			
		}

		# endregion end of public and internal properties
		
		internal void AddSfxStub()
		{
            using (FileStream file = new FileStream(owner.SfxStubFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {				
					// When spanning with a size limit, the stub must fit on the first volume. A
					// volume size of -1 skips this check.
					if (owner.SpanningMode != SpanningMode.None && owner.VolumeSettings.GetVolumeSize(0) != -1 && file.Length > owner.VolumeSettings.GetVolumeSize(0)) 
					{
						throw new ZipException("Cannot fit SFX stub on volume.", ZipExceptionStatus.CannotFitSfxStubOnVolume); 
					} 

					SaveProgressEventArgs progressEventArgs = new SaveProgressEventArgs(owner.AsyncOperation, SaveProgressState.SaveArchive, file.Length); 
					ZipUtil.CopyStream(file, stream, file.Length, owner.m_saveProgress, owner, progressEventArgs); 
					
					// Entries written from here on start after the stub.
					// UpdateEntriesOffsetFromStub later adds this length to local header offsets.
					cdHeaderOffset = (int)file.Length; 
			} 
			
		}

		internal void InitializeEndOfCdHeader()
		{
			endRecord.Signature = owner.ZipEndOfCentralDirSignature();			
		}

		/// <summary>
		/// Seeks and reads the end of directory record. 
		/// Returns whether end of directory record was successfully read or not.
		/// </summary>
		/// <returns></returns>
		internal bool FindEndOfCdHeader(ref EndOfCentralDirectoryRecord endRecord, ref long endDirOffset)
		{
			endDirOffset = -1; 
			endRecord.Reset(); 
			byte[] signature = BitConverter.GetBytes(owner.ZipEndOfCentralDirSignature());

			int size = (int)Math.Min(65600L, stream.Length);

			if (size == 0) 
			{
				// the spanning file is empty.
				return false; 
			}

			if (stream.Length < size)
			{
				// It is impossible to find end of central directory record.
				return false;
			}
 
			byte[] endDirHeader = new byte[size];
			stream.Seek(stream.Length - size, SeekOrigin.Begin);			
			stream.Read(endDirHeader, 0, size);

			long i = size - 1;
			// EOCentDir signature  
			long foundPosition = -1;
			
			// Candidates nearest the end are found first. One is accepted only if IsValidEndRecord
			// agrees; otherwise the scan keeps moving backward.
			for (; i >= 0; i--)
			{
				// The last signature byte is matched first, then bytes 2, 1 and 0 going backward.
				// Example: the fourth byte at index 100 gives a record starting at 97.
				if (endDirHeader[i] == signature[3])
				{
					long j = 2;
					while (j >= 0)
					{
						if (i - (3 - j) < 0 || endDirHeader[i - (3 - j)] != signature[j])
						{
							// Signature does not match. 
							break; 
						}

						j--;

						if (j < 0) 
						{
							// Signature matches. 
							foundPosition = i - 3; 
						}
					}

					if (j < 0 && IsValidEndRecord(endRecord, stream.Length - size + foundPosition))
					{								
						endDirOffset = stream.Length - size + foundPosition; 
						break; 
					}
				}
			} 

            // Fails when no candidate was accepted or fewer bytes than a full record remain after
            // it.
            if (foundPosition < 0 || endDirOffset < 0 || stream.Length - foundPosition < EndOfCentralDirectoryRecord.GetLength())
            {
                endDirHeader = null;
                return false;
            }
            else
            {
                endRecord.Read(endDirHeader, (uint)foundPosition);
			}
 
			endDirHeader = null; 

			if (endRecord.CommentLength > 0) 
			{
				// The comment directly follows the fixed record. On .NET Standard, most code pages
				// are only available through GetEncoding after the CodePages provider is
				// registered.
				stream.Position = endDirOffset + ZipConstants.EndOfCentralDirectorySize;
				byte[] commentBytes = new byte[endRecord.CommentLength]; 
				try 
				{
					stream.Read(commentBytes, 0, endRecord.CommentLength); 								
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding(systemCodePageIdentifier); 
					zipComment = enc.GetString(commentBytes, 0, commentBytes.Length); 
				} 
				finally 
				{
					commentBytes = null; 
				}
				
			}  

			return true; 
		}


		/// <summary>
		/// Accepts a candidate when a full record fits after the offset and its declared comment
		/// length fits in the bytes after the record. The caller's stream position is restored.
		/// </summary>
		internal bool IsValidEndRecord(EndOfCentralDirectoryRecord record, long offset)
		{
			bool ret = false; 
			long savedPosition = stream.Position;
			stream.Position = offset; 
			if (stream.Length - stream.Position >= EndOfCentralDirectoryRecord.GetLength())
			{
				byte[] headerBytes = new byte[EndOfCentralDirectoryRecord.GetLength()]; 
				stream.Read(headerBytes, 0, EndOfCentralDirectoryRecord.GetLength());
				record.Read(headerBytes, 0u); 
				ret = record.CommentLength <= stream.Length - stream.Position;
			} 
			stream.Position = savedPosition;
			return ret;  
		}
		
		/// <summary>
		/// Scans forward from the first entry's recorded local header offset for a local header
		/// that SeekExtraFields accepts. cdHeaderOffset becomes its distance from that recorded
		/// offset. With no entries, the given position is used instead. The stream is left at the
		/// first entry's offset. Entries must already be loaded when the directory count is
		/// nonzero.
		/// </summary>
		internal void UpdateOffsetFromExtra(long position)
		{
			if (endRecord.EntriesCentralDir == 0) 
			{
				cdHeaderOffset = (int)position; 
				return; 
			}
            byte[] localSign = BitConverter.GetBytes(owner.FileDataSignature()); 
			string name = ""; 
			byte[] buffer = new byte[65535]; 
			long off = ItemsArray[0].RelativeLocalHeaderOffset; 
			stream.Position = off;
			while (stream.Position < stream.Length)
			{
				long pos = stream.Position; 
				long read = Math.Min(65535, stream.Length - stream.Position);
			
				if (stream.Read(buffer, 0, (int)read) < read) 
				{ 
					break; // we don't get the number of bytes we want
				}              
										 
				int i = 0; 	
				long foundPos = -1;
				for (; i < read; i++)
				{
					foundPos = -1; 
					if (buffer[i] == localSign[0])
					{
						long j = 1;
						while (j <= 3)
						{
							if ((i + j) >= read || buffer[i + j] != localSign[j])
							{
								// its not the signature, break from the inner loop. 
								break;
							}
							j++;
							if (j > 3)
							{
								// signature matches. 
								foundPos = i;
							}
						}
						if (foundPos >= 0)
						{
							if (SeekExtraFields((ItemsArray[0] as ZipEntry), ref name, foundPos + pos)) 
							{
								break; 
							} 

							foundPos = -1; 
						}
					
					} 
				}
			
				if (foundPos >= 0)
				{
					// Example: a recorded offset of 0 and a match at 1024 give a shift of 1024.
					cdHeaderOffset = (int)(foundPos + pos - off);
					break; 
				} 
           	
				else
				{
					// set the position back to the end of the block we read minus the size of the signature, 
					// in case it begins before r and continues in the next block.
					stream.Position = pos + read - 4; 
					if (stream.Position <= pos)
					{
						break;   
					}
				} 
			}
			
			stream.Position = off;
			buffer = null; 					
		}


		/// <summary>
		/// Reads the fixed local header and the name at position, then lets the entry decide
		/// whether they match. Nothing is read unless a full fixed header fits. The stream position
		/// is restored.
		/// </summary>
		private bool SeekExtraFields(ZipEntry ZipEntry, ref string name, long position)
		{
			ZipLocalHeader header = default(ZipLocalHeader);
			long savedPos;
			bool found = false; 

			savedPos = stream.Position; 
			stream.Position = position; 

			if (stream.Length - stream.Position >= ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength())
			{
				byte[] headerBytes = new byte[ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength()];
				stream.Read(headerBytes, 0, ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength());				
				header.Read(headerBytes, 0u); 

				byte[] nameBytes = new byte[header.FileNameLength];
				stream.Read(nameBytes, 0, header.FileNameLength);
				name = ZipUtil.DecodeBytes(nameBytes, systemCodePageIdentifier);

				found = ZipEntry.IsLocalHeaderMatching(header, name); 
			}

			stream.Position = savedPos; 
			return found;
		}
		
		/// <summary>
		/// Searches for the next local file header signature, starting at the specified position. 
		/// </summary>
		internal long FindStartOfFirstEntryHeader(long startPosition)
		{
			long read, pos, foundPos, j;
			int i;
			byte[] buffer;
			byte[] thisSignatureArray;
			long endPosition = -1;

			long savedPosition = stream.Position;
			stream.Position = startPosition;

            thisSignatureArray = BitConverter.GetBytes(owner.FileDataSignature());
			buffer = new byte[65535]; 

			while (stream.Position < stream.Length)
			{
				pos = stream.Position; 
				read = Math.Min(65535, stream.Length - stream.Position); 
				
				stream.Read(buffer, 0, (int)read);

				i = 0;

				foundPos = -1; 
				for (; i < read; i++)
				{
					foundPos = -1; 
					if (buffer[i] == thisSignatureArray[0])
					{
						j = 1;
						while (j <= 3)
						{
							if ((i + j) >= read || buffer[i + j] != thisSignatureArray[j])
							{
								break;
							}
							j++;
							if (j > 3)
							{
								foundPos = i;
							}
						}
						if (foundPos >= 0)
						{
							break;
						}
					}
				} 

				if (foundPos >= 0)
				{
					endPosition = foundPos + pos ; 
					break; 
				} 
			                  	
				else
				{
					// set the position back to the end of the block we read minus the size of the signature, 
					// in case it begins before r and continues in the next block.
					
					stream.Position = pos + read - 4; 
					// Prevent infinite loop.
					if (stream.Position <= pos)
					{
						break;   
					}
				} 
			}

			if (endPosition >= 0 && stream.Length - endPosition < ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength()) 
			{
				// we cannot read a zip entry.
				endPosition = -1; 
			}

			stream.Position = savedPosition; 
			buffer = null; 		
			return endPosition;
		}
		
		# region private and internal methods
		
		/// <summary>
		/// Defines whether the ArchiveEntryCollection are already written to archive.
		/// </summary>
		internal bool IsWritten()
		{
			for (int i = 0; i < ItemsArray.Count; i++) 
			{
				ZipEntry item = (ZipEntry)ItemsArray[i];

				if (item.CompressedSize > 0)
				{
					return item.RelativeLocalHeaderOffset >= cdHeaderOffset;
				}
			}

			return true; 
		}

		/// <summary>
		/// Builds the entry list by scanning the local file headers when no central directory is available.
		/// </summary>
		private void GetZipCentralDir(byte[] name)
		{
			ushort length;
			long localFileOffset = FindStartOfFirstEntryHeader(0);
			
			if (localFileOffset < 0)
			{
				throw new ZipException("Invalid format.", ZipExceptionStatus.FileError); 
			}

			while (localFileOffset >= 0)
			{
				stream.Position = localFileOffset;
				byte[] header = new byte[ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength()];
				stream.Read(header, 0, ComponentPro.Zip.ZipEntry.GetLocalHeaderEntryFixedLength());

				ZipEntry ZipEntry = new ZipEntry();
				ZipEntry.GetLocalHeaderData(header, 0u);
				ZipEntry.DiskStartNumber = 0u;
				ZipEntry.InternalAttributes = 0;
				// Without a central directory, attributes are guessed: the Name setter below marks a
				// name ending in a slash as a directory.
				ZipEntry.ExternalAttributes = FileAttributes.Archive;
				ZipEntry.RelativeLocalHeaderOffset = (uint)localFileOffset;

				length = ZipEntry.NameLengthToRead;
				if (length > 0 && stream.Length - stream.Position >= length)
				{
					header = new byte[length];
					stream.Read(header, 0, length);
					Array.Copy(header, 0, name, 0, header.Length);

					if (ZipEntry.DecodeBit(11))
					{
						ZipEntry.Name = ZipUtil.DecodeString(System.Text.Encoding.UTF8, header);
					}
					else
					{
						ZipEntry.Name = ZipUtil.DecodeString(System.Text.Encoding.GetEncoding(systemCodePageIdentifier), header);
					}
				}
				else
				{
					ZipEntry.Name = "";
				}

				// Names are stored with forward slashes only.
				ZipEntry.Name = ZipEntry.Name.Replace('\\', '/');

				length = ZipEntry.ExtraFieldsLenRead;
				ZipEntry.EncryptionAlgorithm = EncryptorFactory.GetAlgorithm(ZipEntry);
				if (length > 0)
				{
					ZipEntry.ReadLocalHeaderExtraFields(stream, length);
				}

				// The search restarts 4 bytes past this signature so the same header is not found
				// again. The loop ends on -1.
				localFileOffset = FindStartOfFirstEntryHeader(localFileOffset + 4);
				ItemsArray.Add(ZipEntry);
			}
		}

		/// <summary>
		/// The locator must sit directly before the end record. On success, endDirOffset moves back
		/// to the start of the locator.
		/// </summary>
		private bool FindZip64Info(ref long endDirOffset)
		{
			bool found = false;
			if (endDirOffset > ZipConstants.Zip64LocatorSize)
			{
				stream.Position = endDirOffset - ZipConstants.Zip64LocatorSize;
				byte[] locatorBytes = new byte[ZipConstants.Zip64LocatorSize];
				stream.Read(locatorBytes, 0, ZipConstants.Zip64LocatorSize);
				zip64Locator.Read(locatorBytes, 0u);
				if (zip64Locator.Signature == ZipConstants.Zip64LocatorSignature)
				{
					found = true;
					endDirOffset = endDirOffset - ZipConstants.Zip64LocatorSize;
				}
			}
			return found;
		}

		/// <summary>
		/// The offset stored in the locator is bounds-checked before it is read. On success,
		/// endDirOffset moves back by the size of the Zip64 end record. LoadOrCreate subtracts the
		/// directory size from this adjusted offset.
		/// </summary>
		private bool FindZip64EndOfCdHeader(ref long endDirOffset)
		{
			bool found = false;
			if (endDirOffset > ZipConstants.Zip64EndOfCentralDirectorySize
				&& zip64Locator.OffsetStartDirEnd >= 0
				&& zip64Locator.OffsetStartDirEnd <= stream.Length - ZipConstants.Zip64EndOfCentralDirectorySize)
			{
				stream.Position = zip64Locator.OffsetStartDirEnd;
				byte[] dirEndBytes = new byte[ZipConstants.Zip64EndOfCentralDirectorySize];
				stream.Read(dirEndBytes, 0, ZipConstants.Zip64EndOfCentralDirectorySize);
				zip64EndOfCdHeader.Read(dirEndBytes, 0u);
				if (ZipConstants.Zip64EndOfCentralDirectorySignature == zip64EndOfCdHeader.Signature)
				{
					found = true;
					endDirOffset = endDirOffset - ZipConstants.Zip64EndOfCentralDirectorySize;
				}
			}
			return found;
		}

		/// <summary>
		/// Initializes the Zip64 end of central directory record.
		/// In case of zip32, number of entries and the size of central directory is not 
		/// guaranteed to be correct at the time this method is called. 
		/// </summary>
		/// <param name="cdHeaderOffset"> 
		/// Offset of central directory header. 
		/// </param>
		internal void AddZip64EndOfCdHeader(long cdHeaderOffset)
		{
			long position = this.stream.Position;
			
			zip64Locator.OffsetStartDirEnd = position; // the offset of this header itself 
			
			zip64EndOfCdHeader.Signature	= ZipConstants.Zip64EndOfCentralDirectorySignature;
			// The size field excludes the leading 12 bytes of the record: the 4-byte signature and
			// the 8-byte size field itself.
			zip64EndOfCdHeader.CentralDirEndSize	= ZipConstants.Zip64EndOfCentralDirectorySize - 12;			
			// 45 means version 4.5, the format version that defines the Zip64 records.
			zip64EndOfCdHeader.VersionMadeBy		= 45;
			zip64EndOfCdHeader.VersionNeededToExtract = 45;

			zip64EndOfCdHeader.DiskNumber		= endRecord.DiskNumber == 0xFFFF ? zip64EndOfCdHeader.DiskNumber : endRecord.DiskNumber;
			zip64EndOfCdHeader.StartDiskNumber	= endRecord.StartDiskNumber == 0xFFFF ? zip64EndOfCdHeader.StartDiskNumber : endRecord.StartDiskNumber;
			zip64EndOfCdHeader.EntriesOnDisk	= ItemsArray.Count;
			zip64EndOfCdHeader.EntriesCentralDir = ItemsArray.Count;
			zip64EndOfCdHeader.CentralDirSize	= this.stream.Position - cdHeaderOffset; 
			zip64EndOfCdHeader.OffsetStartDir	= cdHeaderOffset;

			this.stream.Write(zip64EndOfCdHeader.ToByteArray(), 0, ZipConstants.Zip64EndOfCentralDirectorySize);
		}
		
		internal void AddZip64EndOfCdLocator()
		{
			zip64Locator.Signature			= ZipConstants.Zip64LocatorSignature;
            zip64Locator.StartDiskNumber		= 0u;
			zip64Locator.TotalNumberOfDisks	= 1u;

			this.stream.Write(zip64Locator.ToByteArray(), 0, ZipConstants.Zip64LocatorSize);
		}
		
		/// <summary>
		///  Calculates the extra length of (zip64 extra header + size of unknown) data for a single item, 
		///  just before serialization. 
		///  Note: This calculation excludes the size of unknown extra data because there is no way to know about 
		///  the unknown extra data apart from a ZipEntry instance. Instead of creating a new instance, 
		///  just add this calculation with the calculation in ZipEntry.  
		/// </summary>
		/// <param name="Index">
		/// index of item.
		/// </param>
		internal ushort CalculateNeededExtraLengthForItem(int Index)
		{
			ZipEntry ZipEntry = (ZipEntry)ItemsArray[Index];
			ushort Need = 0; 
			if (ZipEntry.UncompressedSize == 0xFFFFFFFF)
			{
				Need += 8; 
			}
			if (ZipEntry.CompressedSize == 0xFFFFFFFF)
			{
				Need += 8; 
			}
			if (ZipEntry.RelativeLocalHeaderOffset == 0xFFFFFFFF)
			{
				Need += 8;
			}
			if (ZipEntry.DiskStartNumber == 0xFFFF)
			{
				Need += 4; 
			}
			if (Need > 0)
			{
				// add the zip64 header length 
				Need += 4; 
			}
			return Need; 
		}
		
		/// <summary>
		/// Gets the size of (zip64 extra header + size of unknown) data from a single item.  
		/// </summary>
		/// <param name="index">
		/// Index of item.
		/// </param>
		internal ushort GetZip64ExtraSizeFromItem(int index)
		{
			return ((ZipEntry)ItemsArray[index]).ExtraFields.GetTotalSize(ExtraFieldLocation.CentralDirectory); 
		}

		/// <summary>
		/// Adds zip64 extra header with unknown extra data from a single item.  
		/// </summary>
		/// <param name="index">
		/// Index of item.
		/// </param>
		internal void AddZip64HeaderFromItem(int index)
		{
			((ZipEntry)ItemsArray[index]).ExtraFields.Write(this.stream, 0L, ExtraFieldLocation.CentralDirectory);  
		}
		
		# endregion end of private and internal memebers
						
		# region public and internal methods
		
		public override void WriteCentralDirectory()
		{
			this.FinishSave(true); 
		}

		public override void WriteCentralDirectory(Stream outStream)
		{
			FinishSave(true, outStream); 
		}
		/// <summary>
		/// Fills and adds the end of directory record to the end of current stream. 
		/// It also creates a new zip64end of directory record if necessary.   
		/// </summary>		
		public void FinishSave(bool loadArchive)
		{
			FinishSave(loadArchive, (Stream)null); 
			
		}

		/// <summary>
		/// When loadArchive is false and an end record already exists, the directory is rewritten
		/// from pos minus the stored directory size. The stream is truncated there first so no
		/// stale directory bytes remain. A stream that cannot seek and has no end record is left
		/// untouched.
		/// </summary>
		public void FinishSave(bool loadArchive, Stream outStream)
		{ 
			long pos = 0;
			EndOfCentralDirectoryRecord oldEndRecord = default(EndOfCentralDirectoryRecord); 

			if (outStream != null) 
			{
				stream = outStream;
			}			

			byte[] arr; 
			// FindEndOfCdHeader overwrites zipComment with the stored comment, so the current one
			// is kept and restored afterwards.
			string OldComment = zipComment; 

			bool existing = false; 
			if (!loadArchive)
			{
                existing = FindEndOfCdHeader(ref oldEndRecord, ref pos);
			}

			if (!existing)
			{
				if (!stream.CanSeek) 
				{
					// the end of a stream which does not support seeking cannot be located. 
					return; 
				}
				
				stream.Position = stream.Length; 
			}
			else 
			{
				// the archive already has a central directory, overwrite it; 
				// all entries' info is already in memory. With Zip64 records the directory ends
				// where the Zip64 end record starts.
				long zip64Pos = pos;
				if (FindZip64Info(ref zip64Pos) && FindZip64EndOfCdHeader(ref zip64Pos))
					stream.Position = zip64Pos - zip64EndOfCdHeader.CentralDirSize;
				else
					stream.Position = pos - endRecord.CentralDirSize;		
			}
			
			zipComment = OldComment; 
			stream.SetLength(stream.Position);

			pos = stream.Position; 

			// Volume numbers from 0xFFFF upward do not fit the 16-bit field and are stored as
			// 0xFFFF.
			if (owner.m_CurrentVolumeNo < 0xFFFF) 
			{
				// for non spanned zip, disk number is always zero. 
				endRecord.StartDiskNumber = (ushort)owner.m_CurrentVolumeNo; 
			}
			else 
			{
				endRecord.StartDiskNumber = 0xFFFF; 
				zip64EndOfCdHeader.StartDiskNumber = (uint)owner.m_CurrentVolumeNo; 
			}
			
			bool IsZip64;
			for (int i = 0; i < ItemsArray.Count; i++)
			{
				ZipEntry ZipEntry = (ZipEntry)ItemsArray[i];
				// WriteData may switch volumes. Jn carries the new volume number back, so
				// owner.m_CurrentVolumeNo is refreshed after every write.
				int Jn = owner.m_CurrentVolumeNo;
				ZipEntry.RelativeCentralDirectoryOffset = stream.Position;
				
				owner.WriteArchiveData(ZipEntry.GetCentralDirectoryEntryData(), ComponentPro.Zip.ZipEntry.GetCentralDirectoryEntryFixedLength(), ref stream, ref Jn, ZipEntry.GetExtraFieldsLength(ExtraFieldLocation.CentralDirectory) + ZipEntry.NameLength); 
				
				owner.m_CurrentVolumeNo = Jn; 
				
				if (ZipEntry.DecodeBit(11))
				{
					arr = (System.Text.Encoding.UTF8).GetBytes(ZipEntry.Name);
				}
				else
				{
					arr = (System.Text.Encoding.GetEncoding(this.systemCodePageIdentifier)).GetBytes(ZipEntry.Name); 
				}

				owner.WriteArchiveData(arr, ZipEntry.NameLength, ref stream, ref Jn);

				owner.m_CurrentVolumeNo = Jn; 

				// Each central record is written as fixed header, name, extra fields and then
				// comment, matching the lengths declared in the header.
				AddZip64HeaderFromItem(i);

				if (ZipEntry.Comment != "")
				{
					byte[] commentBytes; 
					if (ZipEntry.DecodeBit(11))
					{
						commentBytes = (System.Text.Encoding.UTF8).GetBytes(ZipEntry.Comment);
					}
					else 
					{
						commentBytes = (System.Text.Encoding.GetEncoding(this.systemCodePageIdentifier)).GetBytes(ZipEntry.Comment); 
					}

					owner.WriteArchiveData(commentBytes, commentBytes.Length, ref stream, ref Jn);				
					owner.m_CurrentVolumeNo = Jn; 
				}
			}
			long cdRecordSize = stream.Position - pos;
			IsZip64 = isZip64;

			// Counts of 65535 or more do not fit 16 bits. The 65535 marker is stored and the Zip64
			// records are forced. Example: 70000 entries are stored as 65535.
			if (ItemsArray.Count < 65535) 
			{
				endRecord.EntriesOnDisk = (ushort)ItemsArray.Count; 
			}
			else 
			{
				endRecord.EntriesOnDisk = 65535; 
				IsZip64 = true; 
			}

			if(ItemsArray.Count < 65535) 
			{
				endRecord.EntriesCentralDir = (ushort)ItemsArray.Count; 
			}
			else 
			{
				endRecord.EntriesCentralDir = 65535; 
				IsZip64 = true;
			}

			// The directory size and offset use the 0xFFFFFFFF marker the same way for 32-bit
			// fields.
			if (cdRecordSize < 0xffffffff)
			{
				endRecord.CentralDirSize = (uint)cdRecordSize; 
			}				
			else
			{
				endRecord.CentralDirSize = 0xffffffff; 
				IsZip64 = true; 
			}

			if (pos < 0xffffffff)
			{ 
				endRecord.OffsetStartDir = (uint)pos; 
			} 
			else 
			{
				endRecord.OffsetStartDir = 0xffffffff; 
				IsZip64 = true; 
			}

			if (zipComment != null) 
			{
				endRecord.CommentLength = (ushort)ZipUtil.EncodeName(zipComment, systemCodePageIdentifier).Length; 
			}
			else 
			{
				endRecord.CommentLength = 0; 
			}
			if (owner.m_CurrentVolumeNo < (ushort)0xFFFF)
			{
				endRecord.DiskNumber = (ushort)owner.m_CurrentVolumeNo; 
			}
			else 
			{
				endRecord.DiskNumber = 0xFFFF;
				zip64EndOfCdHeader.DiskNumber = (uint)owner.m_CurrentVolumeNo;  
				IsZip64 = true;
			}

			// The non-short-circuit | evaluates both operands. The Zip64 end record and its
			// locator are written before the classic end record, because FindZip64Info expects the
			// locator directly before it.
			if (stream.Position >= 0xffffffff | IsZip64)  
			{
				AddZip64EndOfCdHeader(pos);
				AddZip64EndOfCdLocator();
			}

			endRecord.ToByteArray();

			stream.Write(endRecord.ToByteArray(), 0, ZipConstants.EndOfCentralDirectorySize);
			
			if (!String.IsNullOrEmpty(zipComment))
			{
				arr = new byte[endRecord.CommentLength];
				Array.Copy(ZipUtil.EncodeName(zipComment, systemCodePageIdentifier), 0, arr, 0, arr.Length);
				stream.Write(arr, 0, endRecord.CommentLength);
			}			
		}
		
		/// <summary>
		/// Updates the offsets of the already written entries which are written while creating the stub. 
		/// </summary>
		public void UpdateEntriesOffsetFromStub()
		{						
			for (int i = 0; i < ItemsArray.Count; i++)
			{
				if((this.ItemsArray[i].ExternalAttributes & FileAttributes.Directory) == 0)
				{
					CentralDirectoryItem item = ItemsArray[i]; 
					item.RelativeLocalHeaderOffset = item.RelativeLocalHeaderOffset + (uint)cdHeaderOffset;
				}
			}
		}

		/// <summary>
		/// While a volume is being initialized, the search result is ignored and true is always
		/// returned.
		/// </summary>
		public bool LoadArchive()
		{
			long lastFoundPosition = 0;
			if (!owner.initializingVolume)
			{ 		
				// Normal loading, read end of central directory. 		
                return FindEndOfCdHeader(ref endRecord, ref lastFoundPosition);
			}
			else 
			{
				// Load archive on last volume, just after the read of the final volume. 
				FindEndOfCdHeader(ref endRecord, ref lastFoundPosition); 
				return true; 
			}
		}

		/// <summary> 
		/// Reads the central directory into the entry list. If no end of central directory record 
		/// is found in a non-spanned archive, the local file headers are scanned instead.  
		/// </summary>
		public override void EnsureCentralDirectoryRead()
		{
			EndOfCentralDirectoryRecord record = new EndOfCentralDirectoryRecord();
			long endDirOffset = 0;
			byte[] Buffer = new byte[4097];

			InitializeEndOfCdHeader(); 
			cdHeaderOffset = 0;

			if (!FindEndOfCdHeader(ref record, ref endDirOffset))
			{
				if (owner.SpanningMode == SpanningMode.None)
				{
					GetZipCentralDir(Buffer); 
					return; 
				}
				else 
				{
					throw new ZipException("Cannot open file '{0}'.", ZipExceptionStatus.CannotOpenFile); 
				}				
			} 

			endRecord = record;

			// Zip64 handling depends only on whether a locator is present, not on marker values in
			// the end record.
			isZip64 = FindZip64Info(ref endDirOffset);
			
			if (isZip64 && !FindZip64EndOfCdHeader(ref endDirOffset))
			{
				throw new ZipException("Unable to find zip 64 dir end.", ZipExceptionStatus.FileError); 
			}

            uint startDisk, lastDisk;

			if (isZip64)			
			{ 
				startDisk = zip64EndOfCdHeader.StartDiskNumber; 
				// The locator stores the total number of disks. Example: 3 disks give a last index
				// of 2.
				lastDisk = zip64Locator.TotalNumberOfDisks - 1u;
			}
			else 
			{
				startDisk = endRecord.StartDiskNumber;
				lastDisk = endRecord.DiskNumber;  				
			}

			if (owner.SpanningMode != SpanningMode.None)
			{
				// read the last split file 
				ChangeArchiveFile(false, false, (int)startDisk, (int)lastDisk); 
			}

			int count; 
			
			if (isZip64) 
			{
				// Non-spanned archives locate the directory backward from the end records rather
				// than through the stored offset, so bytes prepended to the archive do not shift
				// it. Spanned archives use the stored offset on the volume just opened.
				if (owner.SpanningMode == SpanningMode.None)
				{ 
					SetDirectoryPosition(endDirOffset - zip64EndOfCdHeader.CentralDirSize);
				}
				else
				{
					SetDirectoryPosition(zip64EndOfCdHeader.OffsetStartDir); 
				}

				count = (int)zip64EndOfCdHeader.EntriesCentralDir; 
			}
			else 
			{
				if (owner.SpanningMode == SpanningMode.None)
				{
					SetDirectoryPosition(endDirOffset - (int)record.CentralDirSize);  
				}
				else				
				{
					SetDirectoryPosition(record.OffsetStartDir); 
				}

				ItemsArray.Clear(); 
				count = record.EntriesCentralDir; 
			}

			byte[] Header = new byte[ComponentPro.Zip.ZipEntry.GetCentralDirectoryEntryFixedLength()];
			byte[] textBuffer = new byte[1024];

			// read all the zip entries. 
			for (int i = 0; i < count; i++)
			{
				ZipEntry ZipEntry = new ZipEntry();

				// A fixed central header that does not fit in what remains of this volume means
				// moving to the next volume, or failing when the archive is not spanned.
				if (stream.Length - stream.Position < ComponentPro.Zip.ZipEntry.GetCentralDirectoryEntryFixedLength())
				{ 
					if (owner.SpanningMode == SpanningMode.None)
					{
						throw new ZipException("Invalid format.", ZipExceptionStatus.FileError); 
					}
					startDisk++; 
					ChangeArchiveFile(false, false, (int)startDisk, (int)lastDisk); 
				}

				ZipEntry.RelativeCentralDirectoryOffset = stream.Position;

				stream.Read(Header, 0, ComponentPro.Zip.ZipEntry.GetCentralDirectoryEntryFixedLength());
				ZipEntry.GetCentralDirectoryEntryData(Header, 0u); 

				long Length = ZipEntry.NameLengthToRead; 
				if (Length > 0)
				{
					// The buffer grows only when needed and is reused for every entry.
					if (Length > textBuffer.Length)
					{
						textBuffer = new byte[Length]; 
					}

					stream.Read(textBuffer, 0, (int)Length);					

					if (ZipEntry.DecodeBit(11))
					{
						ZipEntry.Name = PathHelper.CleanPath((System.Text.Encoding.UTF8).GetString(textBuffer, 0, (int)Length), ZipEntry.VersionMadeBy >> 8); 
					}
					else
					{
						ZipEntry.Name = PathHelper.CleanPath((System.Text.Encoding.GetEncoding(systemCodePageIdentifier)).GetString(textBuffer, 0, (int)Length), ZipEntry.VersionMadeBy >> 8); 
					}

				}
				else 
				{
					ZipEntry.Name = String.Empty; 
				}				

				ItemsArray.Add(ZipEntry); 

				// Index i is the entry just added only when the list was empty before the loop.
				ZipEntry ItemsArrayItem = (ZipEntry) ItemsArray[i];

				Length = ItemsArrayItem.ExtraFieldsLenRead; 

				// The comment is read right after this call, so the stream must end up past the
				// extra fields.
				ItemsArrayItem.ReadExtraFields(stream, (ushort) Length);
				ItemsArrayItem.LocalHeaderExtraFieldsNeeded += owner.On_GetLocalHeaderExtraFields;

				Length = ItemsArrayItem.CommentLengthToRead; 
				if (Length > 0)
				{
					if (Length > textBuffer.Length)
					{
						textBuffer = new byte[Length]; 
					}

					stream.Read(textBuffer, 0, (int)Length); 
					
					if (ItemsArrayItem.DecodeBit(11)) 
					{
						ItemsArrayItem.Comment = (System.Text.Encoding.UTF8).GetString(textBuffer, 0, (int)Length);
					}
					else 
					{
						ItemsArrayItem.Comment = (System.Text.Encoding.GetEncoding(systemCodePageIdentifier)).GetString(textBuffer, 0, (int)Length); 
					}
				}
				else  
				{
					ItemsArrayItem.Comment = String.Empty; 
				} 

				ItemsArrayItem.EncryptionAlgorithm = EncryptorFactory.GetAlgorithm(ItemsArrayItem); 
			}

			// The stub shift is only detected on single-volume archives.
			if (lastDisk == 0)
			{ 
				UpdateOffsetFromExtra(endDirOffset); 
			}
			
			if (!IsWritten()) 
			{
				UpdateEntriesOffsetFromStub(); 
			}					
		}

		private void SetDirectoryPosition(long position)
		{
			// Offsets outside 0 through the stream length are rejected as an invalid format.
			if (position < 0 || position > stream.Length)
			{
				throw new ZipException("Invalid format.", ZipExceptionStatus.FileError); 
			}
			stream.Position = position;
		}

		internal void ChangeArchiveFile(bool forWriting, bool createNew, int volumeIndex)
		{
			ChangeArchiveFile(forWriting, createNew, volumeIndex, -1);
		}

		internal void ChangeArchiveFile(bool forWriting, bool createNew, int volumeIndex, int lastVolumeIndex)
		{
			// Only the owner's file stream switches volumes. stream is then refreshed, because the
			// owner's GeneralStream may have been replaced.
			if (!isMemoryStream)
			{
				owner.SeekVolume(forWriting, createNew, volumeIndex, lastVolumeIndex);
				stream = owner.m_mainStream;
			}
		}
	
		/// <summary>
		/// True when the first entry does not start at offset 0, meaning data precedes it.
		/// </summary>
		public bool SfxStubExists()
		{
			return (ItemsArray.Count > 0 && ItemsArray[0].RelativeLocalHeaderOffset > 0); 
		}

		# endregion end of public and internal methods

	}
	
}
