/*
 * Reads and writes the directory part of a zip archive held in ArchiveStream, on behalf of Owner.
 * Read finds the end record by scanning backwards from the stream's end, follows the zip64 locator
 * and record when present, parses every central directory entry into CentralHeaders, then works
 * out DataOffset and shifts entry offsets if needed. When a single-file archive has no end record,
 * Read instead rebuilds CentralHeaders by scanning forward for local header signatures.
 * WriteDirectory reverses this: it truncates at the old directory or appends at the end, then
 * writes the entries, the optional zip64 end record and locator, the end record and the comment.
 * Multi-volume access goes through SwitchVolume, which swaps ArchiveStream for Owner's current
 * stream unless the stream was supplied from outside.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;

namespace ComponentPro.Zip.Internal
{
		/// <summary>
		/// Contains information about the zip archive.
		/// </summary>
		internal class ZipArchiveInfo : c_J7
		{
				/// <summary>
				/// Represents the stream for zip archive.
				/// </summary>
				internal System.IO.Stream ArchiveStream = null;
				
				/// <summary>
				/// Indicates whether the stream differs from the owner's own stream.
				/// </summary>
				internal bool IsExternalStream = false;

				/// <summary>
				/// Represents a ZipFile that has initialized this object.
				/// </summary>
				internal ComponentPro.Compression.Zip Owner = null;

				/// <summary>
				/// Represents the end of central dir flag.
				/// </summary>
				public const ushort EndOfCentralDirFlag = 1;

				/// <summary>
				/// Represents the modified subfield signature of extra field.
				/// </summary>
				public const ushort ModifiedSubfieldSignature = 0x554E;

				/// <summary>
				/// Represents the code page number used to encode file names in a zip archive.
				/// </summary>
				public int CodePage = 0;

				/// <summary>
				/// Backing field for LocalHeaders; the constructor gives it a fresh c_T5.
				/// </summary>
				private c_H7 localHeaders;
				
				/// <summary>
				/// Backing field for CentralHeaders. Read and ReadLocalHeaders append to it, and
				/// WriteDirectory writes entries in index order, so the list order is the order
				/// entries appear in the written directory.
				/// </summary>
				private c_H7 centralHeaders;

				/// <summary>
				/// Represents the archive comment.
				/// </summary>
				public string Comment = "";

				/// <summary>
				/// Represents the zip64 end of central directory locator.
				/// </summary>
				public c_G9 Zip64Locator;

				/// <summary>
				/// Represents the zip64 end of central directory record.
				/// </summary>
				public c_E9 Zip64End;

				/// <summary>
				/// Represents the end of central directory record.
				/// </summary>
				public c_F9 EndRecord;

				/// <summary>
				/// Represents the number of bytes that precede the zip data.
				/// </summary>
				public int DataOffset;

				/// <summary>
				/// Indicates whether the archive uses zip64 records.
				/// </summary>
				public bool IsZip64;
				
				/// <summary>
				/// Initializes a new instance of the ZipArchiveInfo class.
				/// </summary>
				/// <param name="stream">Zip file stream.</param>
				/// <param name="initialize">Indicates whether to set to initial format.</param>
				/// <param name="owner">ZipFile that initialize this object.</param>
				public ZipArchiveInfo( System.IO.Stream stream, bool initialize, ComponentPro.Compression.Zip owner)
				{
						// Owner has to be assigned first, because the stream comparison and
						// InitSignature below both read from it.
						Owner = owner;
						CentralHeaders = new c_T5();
						LocalHeaders = new c_T5();
						ArchiveStream = stream;
						// When the stream is not the very object held in Owner.c_VYK, SwitchVolume
						// leaves ArchiveStream untouched.
						IsExternalStream = !object.ReferenceEquals( ArchiveStream, Owner.c_VYK );
						this.IsZip64 = false;
						DataOffset = 0;
						Comment = "";
						// Seeds EndRecord.c_UBE with the value FindEndRecord searches for, so a
						// record written later carries the same signature the reader looks for.
						InitSignature();
						if (initialize)
						{
								// Resets the Owner counter that WriteDirectory copies into
								// EndRecord.c_O5M and c_D6M.
								Owner.c_NEL = 0;
                if (!string.IsNullOrEmpty(Owner.SfxStubFileName))
								{
										// The stub goes first in the stream, and WriteSfxStub sets
										// DataOffset to its length.
										WriteSfxStub();
								}
						}
				}
        				
				/// <summary>
				/// Parses a candidate end record at position into record. It accepts the candidate
				/// only when the c_C6M count, which FindEndRecord reads as the comment length, fits
				/// in the bytes left after the fixed part. For example, with 30 bytes left, 30
				/// passes and 31 fails. The method returns false without parsing when fewer than
				/// c_F9.c_ESM() bytes remain, and it always restores the stream position.
				/// </summary>
				internal bool IsEndRecordAt( c_F9 record, long position )
				{
						bool result = false;
						long curpos = ArchiveStream.Position;
						ArchiveStream.Position = position;
						
						// Got the record.
						if( ArchiveStream.Length - ArchiveStream.Position >= c_F9.c_ESM() )
						{
								byte[] EOFRecord = new byte[c_F9.c_ESM()];
								ArchiveStream.Read( EOFRecord, 0, c_F9.c_ESM() );
								record.c_DSM( EOFRecord, 0 );
								
								if( record.c_C6M <= (ArchiveStream.Length - ArchiveStream.Position) )
								{
										result = true;
								}
								else
								{
										result = false;
								}
						}
						
						ArchiveStream.Position = curpos;
						return result;
				}
				
				/// <summary>
				/// Reads the last min(65600, Length) bytes and scans them backwards for the four
				/// bytes of Owner.c_UEL(). The first match counting from the end that IsEndRecordAt
				/// accepts wins. On success, position holds the match's absolute offset, record is
				/// parsed from the buffer, and Comment is decoded with CodePage. The stream
				/// position is not restored.
				/// </summary>
				internal bool FindEndRecord( ref c_F9 record, ref long position )
				{
						// A position of -1 means no record was found; c_FPA resets record before
						// the search.
						position = -1;
						record.c_FPA();
						
						// Convert to bytes.
						byte[] toBytes = BitConverter.GetBytes( Owner.c_UEL() );
						// A 100-byte stream is read whole; for a 1,000,000-byte stream only the
						// last 65600 bytes are read.
						long seg = Math.Min( 65600, ArchiveStream.Length );
						int recordSize = (int)seg;
						// An empty stream has nothing to search.
						if( recordSize == 0 )
						{
								return false;
						}
						
						if (ArchiveStream.Length < recordSize)
						{
								return false;
						}
						
						// Read record.
						byte[] buffer = new byte[recordSize];
						// Start from the end of 'buffer'.
						ArchiveStream.Seek( ArchiveStream.Length - recordSize, SeekOrigin.Begin );
						ArchiveStream.Read( buffer, 0, recordSize );
						
						// Search for the match.
						long i = recordSize - 1;
						long matchDir = -1;
						for( ; i >= 0; i-- )
						{
								// The last signature byte is matched at i, then toBytes[2], [1]
								// and [0] against buffer[i-1], [i-2] and [i-3]. A full match at i
								// = 103 therefore starts at matchDir = 100.
								if( buffer[i] == toBytes[3] )
								{
										long j = 2;
										while( j >= 0 )
										{
												// Stops when the pattern would run past the start of
												// the buffer.
												if( i - ( 3 - j ) < 0 || buffer[i - ( 3 - j )] != toBytes[j])
												{
														break;
												}
												else
												{
														j--;
														if( j < 0 )
														{
																matchDir = i - 3;
														}
												}
										}
										
										if( j < 0 )
										{
												// Converts to an absolute offset. For example,
												// Length 200000, recordSize 65600 and matchDir 65500
												// give 134400. A rejected candidate lets the loop
												// continue towards the start, so signature bytes
												// that sit inside a comment are passed over.
												if( IsEndRecordAt( record, ArchiveStream.Length - recordSize + matchDir ))
												{
														// Get the place to go.
														position = ArchiveStream.Length - recordSize + matchDir;
														// The first accepted match is the one nearest the
														// end of the stream.
														break;
												}
										}
								}
						}
						// position stays negative when every signature hit was rejected, even
						// though matchDir was set.
						if( matchDir < 0 || position < 0 || (ArchiveStream.Length - matchDir < c_F9.c_ESM()) )
						{
								buffer = null;
								return false;
						}
						else
						{
								// Parses the same bytes IsEndRecordAt already checked, this time
								// from the in-memory buffer.
								record.c_DSM( buffer, (uint)matchDir );
						}
						buffer = null;
						
						if( record.c_C6M > 0 )
						{
								// The comment starts c_J9.c_G6M bytes after the record start,
								// which is exactly where WriteDirectory writes it.
								ArchiveStream.Position = position + c_J9.c_G6M;
								
								byte[] comment = new byte[record.c_C6M];
								try
								{
										ArchiveStream.Read( comment, 0, (int)record.c_C6M );
										System.Text.Encoding _encoding = System.Text.Encoding.GetEncoding(this.CodePage);
										Comment = _encoding.GetString( comment, 0, comment.Length );
								}
								finally
								{
										comment = null;
								}
						}
						return true;
				}

				/// <summary>
				/// Reads a c_H9 header at position, then reads c_Y4D name bytes, decodes them with
				/// CodePage through c_U5.c_K4K, and asks header.c_RDL whether the two agree.
				/// fileName is only assigned when at least c_J8.c_LAL() bytes remain. The stream
				/// position is restored.
				/// </summary>
				private bool IsLocalHeaderMatch( c_J8 header, ref string fileName, long position )
				{
						c_H9 h = new c_H9();
						long curpos = 0;
						bool ret = false;

						// Save position.
						curpos = ArchiveStream.Position;

						// Seek to local header
						ArchiveStream.Position = position;

						// Got the local header record...
						if (ArchiveStream.Length - ArchiveStream.Position >= c_J8.c_LAL())
						{
								byte[] localHeader = new byte[c_J8.c_LAL()];
								ArchiveStream.Read(localHeader, 0, c_J8.c_LAL());
								h.c_DSM(localHeader, 0);

								byte[] returnfilename = new byte[(int)h.c_Y4D];
								ArchiveStream.Read(returnfilename, 0, (int)h.c_Y4D);
								fileName = c_U5.c_K4K(returnfilename, CodePage);
								ret = header.c_RDL(h, fileName);
						}

						// Reset position.
						ArchiveStream.Position = curpos;

						return ret;
				}

				/// <summary>
				/// Finds how far the first entry's local header really lies from the offset stored
				/// for it. The search starts at CentralHeaders[0].c_HXK and looks for
				/// Owner.c_CFL()'s bytes, accepting a hit only if IsLocalHeaderMatch agrees with
				/// that entry. For example, a stored offset of 0 and a header found at 5000 give a
				/// DataOffset of 5000. The stream is left at the stored offset.
				/// </summary>
				internal void FindDataOffset( long centralDirPos )
				{
						// With no entries, everything before the central directory counts as
						// leading data.
						if( EndRecord.c_A6M == 0 )
						{
								DataOffset = (int)centralDirPos;
								return;
						}
						
						long readn;
						long recordIdx, offset, j;
						byte[] sigByte = null;
						string filename = "";
						
						byte[] buf = BitConverter.GetBytes( Owner.c_CFL() );
						
						sigByte = new byte[65535];
						long savelh = (CentralHeaders[0] as c_J8 ).c_HXK;
						ArchiveStream.Position = savelh;
						while( ArchiveStream.Position < ArchiveStream.Length)
						{
								offset = ArchiveStream.Position;
								readn = Math.Min( 65535, ArchiveStream.Length - ArchiveStream.Position );
								// A short read ends the search, leaving DataOffset unchanged.
								if( ArchiveStream.Read( sigByte, 0, (int)readn ) < readn )
								{
										break;
								}
								
								recordIdx = -1;
								for( int i = 0; i < readn; i++ )
								{
										// recordIdx is reset for each byte, so after the loop it
										// is non-negative only if the loop broke on an accepted
										// match.
										recordIdx = -1;
										if( sigByte[i] == buf[0] )
										{
												j = 1;
												while( j <= 3 )
												{
														// A signature cut off at the block end is not
														// matched here; the next block starts 4 bytes
														// earlier and sees it whole.
														if( ( i + j ) >= readn || sigByte[i + j] != buf[j] )
														{
																break;
														}
														
														j++;
														if( j > 3 )
														{
																recordIdx = i;
														}
												}
												
												if( recordIdx >= 0 )
												{
														// A signature whose header does not match the first
														// central entry is ignored and the scan goes on.
														if( IsLocalHeaderMatch( CentralHeaders[0] as c_J8, ref filename, offset + recordIdx ) )
														{
																break;
														}
														
														recordIdx = -1;
												}
										}
								}
								if( recordIdx >= 0 )
								{
										// offset + recordIdx is the absolute position of the
										// matching header.
										DataOffset = (int)(recordIdx + offset - savelh);
										break;
								}
								
								// Check next block
								ArchiveStream.Position = offset + readn - 4;
								// When 4 or fewer bytes were read, the position would not advance,
								// so the loop stops instead of repeating.
								if( ArchiveStream.Position <= offset )
								{
										break;
								}
						}
						
						ArchiveStream.Position = savelh;
						sigByte = null;
				}
				
				public c_H7 LocalHeaders
				{
						get
						{
								return localHeaders;
						}
						set
						{
								localHeaders = value;
						}
				}
				
				public c_H7 CentralHeaders
				{
						get
						{
								return centralHeaders;
						}
						set
						{
								centralHeaders = value;
						}
				}
				
				/// <summary>
				/// Copies the whole file named by Owner.SfxStubFileName into ArchiveStream at its
				/// current position through c_U5.c_PXK, reporting SaveArchive progress against the
				/// stub length. DataOffset then equals the stub length, so entry offsets account
				/// for it.
				/// </summary>
				internal void WriteSfxStub()
				{
						using( c_LE s = new c_LE( Owner.SfxStubFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite ) )
						{
                // In multi-volume mode, a c_EFL(0) value other than -1 is compared with the stub
                // length, and a longer stub cannot be written.
                if (Owner.SpanningMode != Compression.SpanningMode.OneFile && Owner.VolumeSettings.c_EFL(0) != -1 && s.Length > Owner.VolumeSettings.c_EFL(0))
                {
                    throw new ComponentPro.Compression.ZipException("Cannot fit SFX stub on volume.", ComponentPro.Compression.ZipExceptionStatus.CannotFitSfxStubOnVolume);
                }
                ComponentPro.Compression.SaveProgressEventArgs evt = new ComponentPro.Compression.SaveProgressEventArgs(Owner.c_ABA, ComponentPro.Compression.SaveProgressState.SaveArchive, s.Length);
                c_U5.c_PXK(s, ArchiveStream, s.Length, Owner.c_QXK, Owner, evt);
                DataOffset = (int)s.Length;
            }
        }

				/// <summary>
				/// FindEndRecord searches for this same Owner.c_UEL() value, and WriteDirectory
				/// writes EndRecord carrying it.
				/// </summary>
				internal void InitSignature()
				{
						EndRecord.c_UBE = Owner.c_UEL();
				}
				
        /// <summary>
        /// Returns the absolute position of the first occurrence of Owner.c_CFL()'s bytes at or
        /// after startPos, or -1 if there is none. Only the signature is checked. A hit with fewer
        /// than c_J8.c_LAL() bytes after it is rejected. The scan reads blocks of up to 65535 bytes
        /// that overlap by 4 bytes, and the stream position is restored.
        /// </summary>
        internal long FindLocalHeader(long startPos)
        {
            long readn, i, recordIdx, offset, savedPos;
            int j;
            byte[] temp;
            byte[] sigByte = new byte[4];
            long curPos = -1;

            savedPos = ArchiveStream.Position;
            ArchiveStream.Position = startPos;
            sigByte = BitConverter.GetBytes(Owner.c_CFL());
            temp = new byte[65535];
            while (ArchiveStream.Position < ArchiveStream.Length)
            {
                i = ArchiveStream.Position;
                readn = Math.Min(65535, ArchiveStream.Length - ArchiveStream.Position);
                ArchiveStream.Read(temp, 0, (int)readn);
                recordIdx = -1;
                for (j = 0; j < readn; j++)
                {
                    recordIdx = -1;
                    if (temp[j] == sigByte[0])
                    {
                        offset = 1;
                        while (offset <= 3)
                        {
                            if ((j + offset) >= readn || temp[j + offset] != sigByte[offset])
                            {
                                break;
                            }
                            else
                            {
                                offset++;
                                if (offset > 3)
                                {
                                    recordIdx = j;
                                }
                            }
                        }

                        if (recordIdx >= 0)
                        {
                            break;
                        }
                    }
                }

                if (recordIdx >= 0)
                {
                    curPos = recordIdx + i;
                    break;
                }

                // Steps back 4 bytes so a signature split across blocks is found; a block of 4
                // bytes or fewer ends the search.
                ArchiveStream.Position = i + readn - 4;
                if (ArchiveStream.Position <= i)
                {
                    break;
                }
            }

            // A header too short to hold its fixed part counts as not found.
            if (curPos >= 0 && ArchiveStream.Length - curPos < c_J8.c_LAL())
            {
                curPos = -1;
            }

            ArchiveStream.Position = savedPos;
            temp = null;

            return curPos;
        }

				/// <summary>
				/// Only the first entry with c_XPM &gt; 0 decides. For example, with DataOffset
				/// 5000, an offset of 5000 counts as already adjusted, while 120 does not. With no
				/// such entry the result is true.
				/// </summary>
				internal bool AreOffsetsAdjusted()
				{
						for (int i = 0; i < CentralHeaders.c_CHD; i++)
						{
								c_J8 h = (c_J8)CentralHeaders[i];
                if (h.c_XPM > 0)
								{
										return h.c_HXK >= DataOffset;
								}
						}
						return true;
				}

				/// <summary>
				/// Rebuilds CentralHeaders from local headers alone, walking every Owner.c_CFL()
				/// signature from the stream start. Each hit becomes a c_J8 with its offset and
				/// decoded name, a Directory attribute when c_YXK is 0 and Archive otherwise, and a
				/// detected encryption algorithm.
				/// </summary>
				private void ReadLocalHeaders(ref byte[] nameBuffer)
				{
						ushort i;
						long curPos = 0;

						// A stream with no signature at all is rejected.
						curPos = FindLocalHeader(0);
						if (curPos < 0)
						{
								throw new ComponentPro.Compression.ZipException("Invalid format.", ComponentPro.Compression.ZipExceptionStatus.FileError);
						}
						while (curPos >= 0)
						{
                ArchiveStream.Position = curPos;

                byte[] localHeader = new byte[c_J8.c_LAL()];
                ArchiveStream.Read(localHeader, 0, c_J8.c_LAL());
                c_J8 lh = new c_J8();
                lh.c_QAL(localHeader, 0);
                lh.c_XCL = 0;
                lh.c_F1K = 0;
                // AdjustOffsets later skips entries marked Directory here.
                if (lh.c_YXK == 0)
                {
                    lh.c_PYK = System.IO.FileAttributes.Directory;
                }
                else
                {
                    lh.c_PYK = System.IO.FileAttributes.Archive;
                }
                lh.c_HXK = (uint)curPos;
                i = lh.c_RAL;
                // The name is read only when c_RAL is positive and that many bytes remain;
                // otherwise it is empty.
                if (i > 0 && (ArchiveStream.Length - ArchiveStream.Position) >= i)
                {
                    localHeader = new byte[i];
                    ArchiveStream.Read(localHeader, 0, (int)i);
                    // At most nameBuffer.Length bytes are copied; the name itself is decoded from
                    // localHeader.
                    Array.Copy(localHeader, 0, nameBuffer, 0, Math.Min(localHeader.Length, nameBuffer.Length));
                    // When c_T5M(11) is true the name is decoded as UTF-8, otherwise with
                    // CodePage; Read and WriteDirectory use the same rule.
                    if (lh.c_T5M(11))
                    {
                        lh.c_R3 = c_U5.c_R4K(System.Text.Encoding.UTF8, localHeader);
                    }
                    else
                    {
                        lh.c_R3 = c_U5.c_R4K(System.Text.Encoding.GetEncoding(this.CodePage), localHeader);
                    }
                }
                else
                {
                    lh.c_R3 = "";
                }
                // Backslashes become forward slashes, so entry names always use '/'.
                lh.c_R3 = lh.c_R3.Replace('\\', '/');

                i = lh.c_TAL;
                lh.c_GEH = EncryptionHelper.DetectAlgorithm(lh);


                if (i > 0)
								{
										ArchiveStream.Seek(i, SeekOrigin.Current);
                }
                // Starting 4 bytes past this header keeps the search from finding the same
                // signature again; the loop ends when -1 comes back.
                curPos = FindLocalHeader(curPos + 4);




                CentralHeaders.c_G7C(lh);
            }
        }
				
				/// <summary>
				/// Reads c_J9.c_W6M bytes just before position into Zip64Locator. If its signature
				/// equals c_J9.c_U6M, it returns true and moves position back to the locator's
				/// start. Zip64Locator holds the read bytes even on a miss.
				/// </summary>
				private bool FindZip64Locator( ref long position )
				{
						bool bResult = false;
						if( position > c_J9.c_W6M )
						{
								ArchiveStream.Position = position - c_J9.c_W6M;
								byte[] zipDirEnd64 = new byte[c_J9.c_W6M];
								ArchiveStream.Read( zipDirEnd64, 0, c_J9.c_W6M );
								Zip64Locator.c_DSM( zipDirEnd64, 0 );
								
								if( Zip64Locator.c_UBE == c_J9.c_U6M )
								{
										bResult = true;
										position = position - c_J9.c_W6M;
								}
						}
						return bResult;
				}
				
				/// <summary>
				/// Reads c_J9.c_Q6M bytes at the absolute offset Zip64Locator.c_N6M and checks them
				/// for the c_J9.c_O6M signature. On success it moves position back by c_Q6M, so
				/// that in a single-file archive position marks the zip64 record's start.
				/// </summary>
				private bool ReadZip64EndRecord( ref long position )
				{
						long curpos;
						bool bResult = false;
						if( position > c_J9.c_Q6M )
						{
								ArchiveStream.Position = Zip64Locator.c_N6M;
								byte[] zipDirEnd64 = new byte[c_J9.c_Q6M];
								ArchiveStream.Read( zipDirEnd64, 0, c_J9.c_Q6M );
								Zip64End.c_DSM( zipDirEnd64, 0 );

								curpos = c_J9.c_O6M;
								if( curpos == Zip64End.c_UBE )
								{
										bResult = true;
										position = position - c_J9.c_Q6M;
								}
						}

						return bResult;
				}

				/// <summary>
				/// Read archive information.
				/// </summary>
				public void Read()
				{
						// Requires Owner and ArchiveStream to be set. The steps run in order: end
						// record, then zip64 records, then volume selection, then the central
						// directory, then offset fixing. localHeader is only used as the name
						// buffer for the ReadLocalHeaders fallback.
						c_F9 endRecord = new c_F9();
						long endPos = 0;
						byte[] localHeader = new byte[257];

						InitSignature();
						DataOffset = 0;
						bool bFound = FindEndRecord( ref endRecord, ref endPos );
						
						if( !bFound )
						{
								// A single-file archive without an end record is rebuilt from
								// local headers, and DataOffset and offset adjustment are skipped.
								if( Owner.SpanningMode == Compression.SpanningMode.OneFile )
								{
										ReadLocalHeaders( ref localHeader );
										return;
								}
								else
								{
										throw new ComponentPro.Compression.ZipException("Cannot open file '{0}'.", ComponentPro.Compression.ZipExceptionStatus.CannotOpenFile);
								}
						}
						// The field is assigned only after a successful search.
						EndRecord = endRecord;

						IsZip64 = FindZip64Locator( ref endPos );
						
						if( IsZip64 )
						{
								// A locator with no matching zip64 record is treated as a corrupt
								// archive.
								if( !ReadZip64EndRecord( ref endPos ) )
								{
										throw new ComponentPro.Compression.ZipException("Unable to find zip 64 dir end.", ComponentPro.Compression.ZipExceptionStatus.FileError);
								}
						}

						uint currentDisk;
						uint zipDisk;
						if (IsZip64)
						{
								currentDisk = Zip64End.c_O5M;
								// WriteZip64Locator stores 1 for a single volume, so subtracting 1
								// gives 0, the value that later triggers FindDataOffset.
								zipDisk = Zip64Locator.c_V6M - 1;
						}
						else
						{
								currentDisk = EndRecord.c_O5M;
								zipDisk = EndRecord.c_D6M;
						}

						if (Owner.SpanningMode != Compression.SpanningMode.OneFile)
						{
								SwitchVolume (false, false, (int)currentDisk, (int)zipDisk);
						}

						// Seek to central dir.
						int fileCount = 0;
						if (IsZip64)
						{
								if (Owner.SpanningMode == Compression.SpanningMode.OneFile)
								{
										// In a single file, the directory start is taken as the
										// record position minus the directory size rather than the
										// stored offset. For example, 10000 - 800 gives 9200 even
										// if the stored offset says 4200, so leading bytes such as
										// a stub do not break the seek.
										ArchiveStream.Position = endPos - Zip64End.c_R5M;
								}
								else
								{
										ArchiveStream.Position = Zip64End.c_B6M;
                }
                fileCount = (int)Zip64End.c_A6M;
            }
            else
            {
                if (Owner.SpanningMode == Compression.SpanningMode.OneFile)
                {
                    ArchiveStream.Position = endPos - endRecord.c_R5M;
                }
                else
                {
                    ArchiveStream.Position = endRecord.c_B6M;
                }
                CentralHeaders.c_S2B();
                fileCount = endRecord.c_A6M;
            }

            byte[] b = new byte[c_J8.c_R5M()];
            byte[] zipFileName = new byte[1024];
            for (int i = 0; i < fileCount; i++)
            {
                c_J8 lh = new c_J8();
                // In multi-volume mode, too few bytes left for a fixed header moves reading to the
                // next disk.
                if (ArchiveStream.Length - ArchiveStream.Position < c_J8.c_R5M() && Owner.SpanningMode != Compression.SpanningMode.OneFile)
                {
                    currentDisk++;
                    SwitchVolume(false, false, (int)currentDisk, (int)zipDisk);
                }
                if (ArchiveStream.Length - ArchiveStream.Position < c_J8.c_R5M())
                {
                    throw new ComponentPro.Compression.ZipException("Invalid format.", ComponentPro.Compression.ZipExceptionStatus.FileError);
                }
                // c_P5M keeps where this central header starts.
                lh.c_P5M = ArchiveStream.Position;
                ArchiveStream.Read(b, 0, c_J8.c_R5M());
                lh.c_XDL(b, 0);

                long n = lh.c_RAL;
                // File name.
                if (n > 0)
                {
                    // The buffer grows to fit longer names and comments and never shrinks.
                    if (n > zipFileName.Length)
                    {
                        zipFileName = new byte[n];
                    }
                    ArchiveStream.Read(zipFileName, 0, (int)n);
                    if (lh.c_T5M(11))
                    {
                        lh.c_R3 = c_C6.c_FDM(System.Text.Encoding.UTF8.GetString(zipFileName, 0, (int)n), lh.c_C5D());
                    }
                    else
                    {
                        lh.c_R3 = c_C6.c_FDM(System.Text.Encoding.GetEncoding(this.CodePage).GetString(zipFileName, 0, (int)n), lh.c_C5D());
                    }
                }
                else
                {
                    lh.c_R3 = "";
                }

                // Save central dir info.
                CentralHeaders.c_G7C(lh);

                // Save extra field.
                c_J8 localElem = (c_J8)centralHeaders[i];
                // The extra field (c_TAL bytes) sits between the name and the comment.
                // WriteDirectory writes the three parts in the same order.
                n = localElem.c_TAL;
                localElem.c_VAL(ArchiveStream, (ushort)n);

                // Save comment.
                n = localElem.c_WCL;
                if (n > 0)
                {
                    if (n > zipFileName.Length)
                    {
                        zipFileName = new byte[n];
                    }
                    ArchiveStream.Read(zipFileName, 0, (int)n);
                    if (localElem.c_T5M(11))
                    {
                        localElem.c_EFH = System.Text.Encoding.UTF8.GetString(zipFileName, 0, (int)n);
                    }
                    else
                    {
                        localElem.c_EFH = System.Text.Encoding.GetEncoding(this.CodePage).GetString(zipFileName, 0, (int)n);
                    }
                }
                else
                {
                    localElem.c_EFH = string.Empty;
                }

                // The algorithm is detected after name, extra field and comment are all read.
                localElem.c_GEH = EncryptionHelper.DetectAlgorithm(localElem);
            }

            // DataOffset is only searched for when zipDisk is 0; otherwise it stays 0.
            if (zipDisk == 0)
            {
                FindDataOffset( endPos );
            }

            // Guards against shifting offsets that already include DataOffset, since AdjustOffsets
            // adds it again on every call.
            if (!AreOffsetsAdjusted())
            {
                AdjustOffsets();
            }
        }

        internal void SwitchVolume(bool createNew, bool forWriting, int diskNumber)
        {
            // -1 is passed as lastDiskNumber.
            SwitchVolume(createNew, forWriting, diskNumber, -1);
        }

        internal void SwitchVolume(bool createNew, bool forWriting, int diskNumber, int lastDiskNumber)
        {
            // An external stream is never swapped. Otherwise Owner.c_SFL opens the requested disk
            // and its stream becomes ArchiveStream.
            if (!IsExternalStream)
            {
                this.Owner.c_SFL(createNew, forWriting, diskNumber, lastDiskNumber);
                ArchiveStream = Owner.c_VYK;
            }
        }

        /// <summary>
        /// Archive the zip file.
        /// </summary>
        public void Save()
        {
            // With true, no existing end record is searched for, and the directory is appended at
            // the stream's end.
            WriteDirectory(true);
        }

        /// <summary>
        /// Archive the zip file to a stream.
        /// </summary>
        /// <param name="stream">The stream to which the archive is written.</param>
        public void Save(System.IO.Stream stream)
        {
            WriteDirectory(true, stream);
        }

        /// <summary>
        /// Archive the zip file.
        /// </summary>
        /// <param name="fromBeginning">Archive the zip file from the begining.</param>
        public void WriteDirectory(bool fromBeginning)
        {
            // null keeps the current ArchiveStream.
            WriteDirectory(fromBeginning, null);
        }

        /// <summary>
        /// Writes the zip64 end record at the current position, which must be just after the
        /// central directory that starts at dirStart. For example, a directory from 5000 to 5800
        /// gives a size of 800. Zip64Locator.c_N6M records this position so ReadZip64EndRecord can
        /// find it. The disk fields keep their earlier Zip64End values when the matching EndRecord
        /// fields were set to 65535.
        /// </summary>
        internal void WriteZip64EndRecord(long dirStart)
        {
            Zip64Locator.c_N6M = ArchiveStream.Position;
            Zip64End.c_UBE = c_J9.c_O6M;
            Zip64End.c_P6M = c_J9.c_Q6M - 12;
            Zip64End.c_R6M = 45; //Zip version made by version - 4.5
            Zip64End.c_T6M = 45; //Zip version to extract
            Zip64End.c_D6M = EndRecord.c_D6M == 65535 ? Zip64End.c_D6M : EndRecord.c_D6M;
            Zip64End.c_O5M = EndRecord.c_O5M == 0xFFFF ? Zip64End.c_O5M : EndRecord.c_O5M;
            Zip64End.c_Z5M = CentralHeaders.c_CHD;
            Zip64End.c_A6M = CentralHeaders.c_CHD;
            Zip64End.c_R5M = ArchiveStream.Position - dirStart;
            Zip64End.c_B6M = dirStart;
            ArchiveStream.Write(Zip64End.c_O3F(), 0, c_J9.c_Q6M);
        }

        /// <summary>
        /// Must be written immediately after the zip64 end record and right before the end record,
        /// because FindZip64Locator reads the c_W6M bytes directly in front of the end record.
        /// </summary>
        internal void WriteZip64Locator()
        {
            Zip64Locator.c_UBE = c_J9.c_U6M;
            Zip64Locator.c_O5M = 0;
            Zip64Locator.c_V6M = 1; // 1 means first disk or being single volume
            ArchiveStream.Write(Zip64Locator.c_O3F(), 0, c_J9.c_W6M);
        }

        /// <summary>
        /// Counts 8 bytes for each of c_YXK, c_XPM and c_HXK set to 0xFFFFFFFF, 4 for c_XCL at
        /// 0xFFFF, and 4 more for the header if any apply. For example, c_YXK and c_HXK saturated
        /// give 8 + 8 + 4 = 20.
        /// </summary>
        internal ushort GetZip64ExtraFieldLength(int index)
        {
            c_J8 info = (c_J8)CentralHeaders[index];
            ushort extraFieldLength = 0;
            if (info.c_YXK == 0xFFFFFFFF)
            {
                extraFieldLength += 8;
            }

            if (info.c_XPM == 0xFFFFFFFF)
            {
                extraFieldLength += 8;
            }

            if (info.c_HXK == 0xFFFFFFFF)
            {
                extraFieldLength += 8;
            }

            if (info.c_XCL == 0xFFFF)
            {
                extraFieldLength += 4;
            }

            if (extraFieldLength > 0)
            {
                extraFieldLength += 4; // Size of header.
            }
            return extraFieldLength;
        }

        internal ushort GetExtraFieldLength(int index)
        {
            c_J8 info = (c_J8)CentralHeaders[index];
            return info.c_K6M.c_QDL(c_C9.B);
        }

        internal void WriteExtraField(int index)
        {
            c_J8 info = (c_J8)CentralHeaders[index];
            info.c_K6M.c_EQM(ArchiveStream, 0, c_C9.B);
        }

        /// <summary>
        /// Archive to a stream.
        /// </summary>
        /// <param name="fromBeginning">Archive the zip file from the begining.</param>
        /// <param name="stream">The stream to which the archive is written.</param>
        public void WriteDirectory(bool fromBeginning, System.IO.Stream stream)
        {
            // Rewrites the central directory, the optional zip64 records, the end record and the
            // comment. Entry data before the directory is left alone, but everything after the old
            // directory start is cut off.
            long endPos = 0;
            c_F9 endRecord = new c_F9();
            byte[] b = new byte[257];

            if (stream != null)
            {
                // The given stream replaces ArchiveStream and stays in place after return;
                // IsExternalStream is not recomputed.
                ArchiveStream = stream;
            }
            // FindEndRecord overwrites Comment with the comment stored in the file, so the
            // in-memory comment is saved here and restored below.
            string archiveC = Comment;

            bool bFound = false;

            if (!fromBeginning)
            {
                bFound = FindEndRecord(ref endRecord, ref endPos);
            }

            if (!bFound)
            {
                // Without seeking, nothing is written.
                if (!ArchiveStream.CanSeek)
                {
                    // Probably a SFX fie.
                    return;
                }
                // Update file.
                ArchiveStream.Position = ArchiveStream.Length;
            }
            else
            {
                long zip64Pos = endPos;
                // An existing directory is overwritten in place, its start found the same way Read
                // finds it.
                if (FindZip64Locator(ref zip64Pos) && ReadZip64EndRecord(ref zip64Pos))
                {
                    ArchiveStream.Position = zip64Pos - Zip64End.c_R5M;
                }
                else
                {
                    ArchiveStream.Position = endPos - EndRecord.c_R5M;
                }
            }
            Comment = archiveC;

            // Drops the old directory, end record and comment. When appending at Length, this
            // changes nothing.
            ArchiveStream.SetLength(ArchiveStream.Position);

            endPos = ArchiveStream.Position;

            // Values of 65535 and up are stored as 0xFFFF, with the full value in Zip64End. For
            // example, 70000 gives 0xFFFF here and 70000 in Zip64End.c_O5M.
            if (Owner.c_NEL < 65535)
            {
                EndRecord.c_O5M = (ushort)Owner.c_NEL;
            }
            else
            {
                EndRecord.c_O5M = (ushort)0xFFFF;
                this.Zip64End.c_O5M = (uint)Owner.c_NEL;
            }

            int i;
            for (i = 0; i < CentralHeaders.c_CHD; i++)
            {
                c_J8 elem = (c_J8)centralHeaders[i];
                int j = Owner.c_NEL;
                elem.c_P5M = ArchiveStream.Position;
                // Owner.c_JGL receives ArchiveStream and j by reference and may replace the stream
                // or change j. j is copied back into Owner.c_NEL after each call so later writes
                // and the end record see the updated value.
                Owner.c_JGL(elem.c_Q5M(), c_J8.c_R5M(), ref ArchiveStream, ref j, elem.c_M6M(c_C9.B) + elem.c_V5M);
                Owner.c_NEL = j;

                if (elem.c_T5M(11))
                {
                    b = System.Text.Encoding.UTF8.GetBytes(elem.c_R3);
                }
                else
                {
                    b = System.Text.Encoding.GetEncoding(this.CodePage).GetBytes(elem.c_R3);
                }
                Owner.c_JGL(b, elem.c_V5M, ref ArchiveStream, ref j);

                Owner.c_NEL = j;

                WriteExtraField(i);

                if (elem.c_EFH != "")
                {
                    if (elem.c_T5M(11))
                    {
                        b = System.Text.Encoding.UTF8.GetBytes(elem.c_EFH);
                    }
                    else
                    {
                        b = System.Text.Encoding.GetEncoding(this.CodePage).GetBytes(elem.c_EFH);
                    }
                    Owner.c_JGL(b, b.Length, ref ArchiveStream, ref j);
                    Owner.c_NEL = j;
                }
            }

            // The directory size is the byte count written since its start.
            long directorySize = ArchiveStream.Position - endPos;
            bool needZip64 = IsZip64;

            // Record the count.
            if (CentralHeaders.c_CHD < 65535)
            {
                EndRecord.c_Z5M = (ushort)CentralHeaders.c_CHD;
            }
            else
            {
                EndRecord.c_Z5M = (ushort)0xFFFF;
                needZip64 = true;
            }

            if (CentralHeaders.c_CHD < 65535)
            {
                EndRecord.c_A6M = (ushort)CentralHeaders.c_CHD;
            }
            else
            {
                EndRecord.c_A6M = (ushort)0xFFFF;
                needZip64 = true;
            }

            // Sizes and offsets of 0xFFFFFFFF or more are stored as 0xFFFFFFFF and force zip64.
            if (directorySize < 0xFFFFFFFF)
            {
                EndRecord.c_R5M = (uint)directorySize;
            }
            else
            {
                EndRecord.c_R5M = 0xFFFFFFFF;
                needZip64 = true;
            }

            if (endPos < 0xFFFFFFFF)
            {
                EndRecord.c_B6M = (uint)endPos;
            }
            else
            {
                EndRecord.c_B6M = 0xFFFFFFFF;
                needZip64 = true;
            }

            // Archive file comment.
            if (Comment != null)
            {
                // The count is the byte length of the comment encoded with CodePage, matching how
                // FindEndRecord decodes it.
                EndRecord.c_C6M = (ushort)c_U5.c_GBB(Comment, CodePage).Length;
            }
            else
            {
                EndRecord.c_C6M = 0;
            }

            if (Owner.c_NEL < 65535)
            {
                EndRecord.c_D6M = (ushort)Owner.c_NEL;
            }
            else
            {
                EndRecord.c_D6M = 65535;
                Zip64End.c_D6M = (uint)Owner.c_NEL;
                needZip64 = true;
            }

            // Zip64 records are also written when the archive was already zip64. They come before
            // the end record because the reader walks backwards from it.
            if (ArchiveStream.Position >= 0xFFFFFFFF || needZip64)
            {
                WriteZip64EndRecord(endPos);
                WriteZip64Locator();
            }

            EndRecord.c_O3F();
            // After these c_J9.c_G6M bytes comes the comment, where FindEndRecord reads it.
            ArchiveStream.Write(EndRecord.c_O3F(), 0, c_J9.c_G6M);
            if (!string.IsNullOrEmpty(Comment))
            {
                // Exactly EndRecord.c_C6M bytes are written, so the stored count and the comment
                // agree.
                byte[] comment = new byte[EndRecord.c_C6M];
                Array.Copy(c_U5.c_GBB(Comment, CodePage), 0, comment, 0, comment.Length);

                ArchiveStream.Write(comment, 0, EndRecord.c_C6M);
            }
        }
        
        /// <summary>
        /// Adds DataOffset to the offset of every entry not marked Directory. For example, with a
        /// 5000-byte stub an offset of 120 becomes 5120. Calling it twice shifts twice.
        /// </summary>
        public void AdjustOffsets()
        {
            for( int i = 0; i < CentralHeaders.c_CHD; i++ )
            {
                if( ( CentralHeaders[i].c_PYK & System.IO.FileAttributes.Directory ) == 0 )
                {
                    CentralHeaders[i].c_HXK += (uint)DataOffset;
                }
            }
        }


        /// <summary>
        /// Reads the end of central directory record.
        /// </summary>
        public bool CheckEndRecord()
        {
            // Fills the EndRecord field and Comment directly. When Owner.c_B1K is true the search
            // result is ignored and the method returns true.
            long curPos = 0;
            if (!Owner.c_B1K)
            {
                return FindEndRecord(ref EndRecord, ref curPos);
            }
            else
            {
                FindEndRecord(ref EndRecord, ref curPos);
                return true;
            }
        }

        /// <summary>
        /// Check if sfx is valid.
        /// </summary>
        public bool IsSfxValid()
				{
						// True only when there is at least one entry and the first one's offset is
						// above 0, meaning data precedes it, as with a stub.
						if( CentralHeaders.c_CHD > 0 && CentralHeaders[0].c_HXK > 0 )
						{
								return true;
						}
						return false;
				}
		}
}
