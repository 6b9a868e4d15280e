/*
 * Reads a tar archive from a stream in sequence, one 512-byte block at a time. SetNextEntry must
 * come first: it skips whatever is left of the previous entry, reads the next header into the
 * single shared TarArchiveHeader and checks its checksum. It also resolves a long-name ('L') entry
 * and sets m_remainingBytes to the entry size. ReadAny and ReadToEnd then consume that entry's
 * data, lowering m_remainingBytes and skipping the padding up to the block boundary. The header
 * object and the data buffer are reused for every entry, so the next SetNextEntry overwrites what
 * FileInfo returned.
 */
using System;
using System.IO;


namespace ComponentPro.Compression
{
	/// <summary>
	/// This class provides methods and properties to read and extract Tar archives from stream using
	/// sequential access.
	/// </summary>
	internal class TarReader
	{
		#region Private Members

		/// <summary>
		/// The header of the current entry.
		/// </summary>
		private readonly TarArchiveHeader m_entryHeader;

		/// <summary>
		/// The stream used to read the Tar archive.
		/// </summary>
		private readonly Stream m_inStream;

		/// <summary>
		/// The bytes of current entry's data remaining to be read.
		/// </summary>
		private long m_remainingBytes;

		/// <summary>
		/// Archive encoding page.
		/// </summary>
		private readonly int _encoding;

		/// <summary>
		/// Buffer holding one block of entry data.
		/// </summary>
		private readonly byte[] m_tempBuffer = new byte[512];
		#endregion

		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="TarReader"/> class.
		/// </summary>
		/// <param name="stream">The input stream to be used for reading the archive.</param>
		/// <param name="encoding">Archive encoding page.</param>
		public TarReader(Stream stream, int encoding)
		{
			_encoding = encoding;

			m_inStream = stream;

			// This one header instance, and its buffer, are reused for every entry.
			m_entryHeader = new TarArchiveHeader(_encoding);
		}

		#endregion // Public Methods

		#region Public Properties and overrides

		/// <summary>
		/// Gets the <see cref="TarArchiveHeader"/> of the current archive item.
		/// </summary>
		public TarArchiveHeader FileInfo
		{
			// The same instance comes back on every call, and its values change with each
			// SetNextEntry.
			get { return m_entryHeader; }
		}

		/// <summary>
		/// Reads the remaining data of the current entry and writes it to the given stream.
		/// </summary>
		/// <param name="stream">Stream to use to write extracted data.</param>
		public void ReadToEnd(System.IO.Stream stream)
		{
			int bytesRead;

			byte[] block;

			// The loop stops once ReadAny returns -1, meaning no data is left, and nothing is
			// written if the entry is empty or already consumed.
			while ((bytesRead = ReadAny(out block)) != -1)
			{
				stream.Write(block, 0, bytesRead);
			}
		}

		/// <summary>
		/// Reads a block data from the stream.
		/// </summary>
		/// <param name="block">the byte buffer to return the block read.</param>
		/// <returns>If the archive contains entry, it reads one block and returns the number of
		/// bytes read in <paramref name="block"/> else returns -1 and the block is set to a null reference. </returns>
		protected int ReadAny(out byte[] block)
		{
			// If there is no data left, return -1.
			if (m_remainingBytes == 0)
			{
				block = null;
				// Returning -1 rather than 0 lets callers tell the end of the entry apart from an
				// empty read.
				return -1;
			}

			// Calculate how many padding bytes follow the data of the last block.
			int skipBytes = -1;
			// Example with 700 bytes remaining: temp is 188, so a full 512 are read. On the next
			// call 188 remain, temp is -324, so 188 are read and skipBytes is 324. With exactly
			// 512 remaining, temp is 0 and skipBytes is 0, so no padding is skipped.
			long temp = m_remainingBytes - 512;

			if (temp > 0)
			{
				temp = 512;
			}
			else
			{
				skipBytes = 512 - (int)m_remainingBytes;
				temp = m_remainingBytes;
			}

			// Read a single block.
			int bytesRead;
			if (!ArchiverCommon.ReadFromStream(m_tempBuffer, 0, (int)temp, out bytesRead, m_inStream))
				throw new Exception("Read from stream failed.");

			// The actual count read is subtracted, so m_remainingBytes reaches 0 only after all
			// the entry's bytes are consumed.
			m_remainingBytes -= bytesRead;

			// Skipping the padding leaves the stream on the next block boundary, which is where
			// SetNextEntry expects the next header.
			if (m_inStream.CanSeek && skipBytes > 0)
			{
				m_inStream.Seek(skipBytes, SeekOrigin.Current);
			}
			else
			{
				while (skipBytes > 0)
				{
					// On streams that cannot seek, the padding is read and discarded one byte at a
					// time.
					byte[] ba = new byte[1];
					int singleByteRead;

					if (!ArchiverCommon.ReadFromStream(ba, 0, ba.Length, out singleByteRead, m_inStream))
						throw new ZipException("Read from stream failed.");

					skipBytes--;
				}
			}

			// The caller receives the shared buffer, whose contents are valid only until the next
			// read.
			block = m_tempBuffer;
			return bytesRead;
		}

		#endregion // Public Properties and overrides

		#region Protected Methods

		/// <summary>
		/// Determines if a block of bytes is zero filled.
		/// </summary>
		/// <param name="block">The block of bytes to be checked.</param>
		/// <returns>True if the block is zero filled otherwise returns false.</returns>
		private static bool IsZeroBlock(Array block)
		{
			// The parameter is an Array, so each element arrives as an object and is cast back to
			// byte.
			foreach (var b in block)
			{
				if ((byte)b != 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the next entry header from the archive to obtain the meta data.
		/// </summary>
		/// <param name="force">Whether unread data of the current entry may be skipped.</param>
		/// <returns>True if header data has been read successfully otherwise returns false.</returns>
		/// <exception cref="ZipException">Reading from stream failed.</exception>
		/// <exception cref="ZipException">Not all header bytes (512) were read.</exception>
		/// <exception cref="ZipException">Invalid checksum found. The archive is damaged.</exception>
		/// <exception cref="ZipException">Not all previous data was read.</exception>
		public bool SetNextEntry(bool force)
		{
			// Get bytes and read them.
			byte[] header;
			int bytesRead;

			// Data of the current entry has not been read completely.
			if (m_remainingBytes > 0)
			{
				// Without force, a caller that has not drained the current entry gets an exception
				// instead of a silent skip.
				if (!force)
					throw new ZipException("Not all previsious data was read.");

				if (m_inStream.CanSeek)
				{
					// Skip
					var remainingLastBlock = m_remainingBytes % 512;
					// This skips the data plus the padding to a whole block. For example, 700
					// remaining gives 700 % 512 = 188, so the seek is 700 + 324 = 1024, and 512
					// remaining gives a seek of exactly 512.
					m_inStream.Seek(
						m_remainingBytes + (512 -
											(remainingLastBlock == 0 ? 512 : remainingLastBlock)),
						SeekOrigin.Current);
				}
				else
				{
					// ReadAny both consumes the data and skips the padding, so draining it leaves
					// the stream at the next header.
					while (ReadAny(out header) != -1)
					{
					}
				}
			}

			// The header is read into the header object's own buffer, which is the buffer that
			// IsChecksumValid parses.
			header = m_entryHeader.GetHeaderBuffer();

			if (!ArchiverCommon.ReadFromStream(header, 0, m_entryHeader.HeaderSize, out bytesRead, m_inStream))
				throw new ZipException("Read from stream failed.");

			// Byte returned should be equal header size.
			if (bytesRead < 512)
				throw new ZipException("Not all header bytes was read.");

			// If all bytes are zero, it is a null block marking the end of the archive.
			if (IsZeroBlock(header))
			{
				// A zero block ends the archive, and the block after it is read too. False is
				// returned whether or not that second block was complete.
				bytesRead = m_inStream.Read(header, 0, m_entryHeader.HeaderSize);
				if (bytesRead == 512)
				{
					IsZeroBlock(header);
					return false;
				}
				else
				{
					return false;
				}
			}


			// This call also parses the user, group and prefix fields into the header.
			if (!m_entryHeader.IsChecksumValid())
				throw new ZipException("Invalid checksum. The archive is damaged.");

			if (m_entryHeader.TypeFlag == 'L')
			{
				// The data of an 'L' entry is the name of the entry that follows, so its size is
				// set here for ReadToEnd to consume.
				m_remainingBytes = m_entryHeader.SizeInBytes;

				MemoryStream oldStream = new MemoryStream();
				ReadToEnd(oldStream);

				// Now read the header of the entry the long name belongs to.
				SetNextEntry(false);

				// The long name then replaces the 100-byte name just parsed, with its trailing
				// NULs removed.
				m_entryHeader.SetFileName(TarArchiveHeaderBase.RemoveTrailingNulls(System.Text.Encoding.GetEncoding(_encoding).GetString(
					oldStream.ToArray())));
			}

			// For an 'L' entry, the recursive call has already set this from the same header, so
			// it is set again unchanged.
			m_remainingBytes = m_entryHeader.SizeInBytes;

			return true;
		}

		/// <summary>
		/// Handles an exception raised while reading by rethrowing it.
		/// </summary>
		/// <param name="exception">The exception raised.</param>
		/// <param name="handled">Whether the exception has been handled.</param>
		protected void HandleException(Exception exception, ref bool handled)
		{
			// This always rethrows, and handled is never read or set.
			throw exception;
		}
		#endregion // Protected Methods
	}
}
