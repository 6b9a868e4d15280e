using System;
using System.IO;
using System.Text;

#region ComponentPro namespace
namespace ComponentPro
{
#endregion ComponentPro namespace

#region Compression namespace
namespace Compression
{
#endregion Compression namespace

	/// <summary>
	/// Builds the central directory, the end record and, for large archives, the ZIP64 end record
	/// and its locator.
	/// </summary>
	class  ZipCentralDirectory 
	{
		
		public const ushort ExtraFieldTag = 21838;

		public const ushort ExtraFieldVersion = 1;

		public bool HasChanges;
		public string Comment;
		public c_KEDA Headers;
		public c_OBEA EndOfCentralDirectory;
		public int CodePage;
		public c_PBEA Zip64EndOfCentralDirectory;
		public c_QBEA Zip64EndOfCentralDirectoryLocator;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="realTimeZip">The real time zip file.</param>
		public  ZipCentralDirectory(RealTimeZip realTimeZip)
		{
			this.HasChanges = false;
			Headers = new c_JEDA();
			Comment = string.Empty;
			EndOfCentralDirectory.c_HUB = realTimeZip.c_HCEA;
		}


		/// <summary>
		/// position must equal the stream's current offset, and every write advances it by the
		/// bytes written.
		/// </summary>
		public void Write(Stream stream, ref long position)
		{
			// Start offset of the central directory, used later for both its size and its offset.
			long oldLocation = position;

			if (stream == null)
			{
				throw new System.ArgumentNullException("stream");
			}

			EndOfCentralDirectory.c_NCEA = 0;

			for (int i = 0; i < Headers.c_OE; i++)
			{
				//Write the central directory file header
				c_RBEA fileHeader = (c_RBEA)Headers[i];
				// Remembers where this header begins before its bytes are written.
				fileHeader.c_OCEA = position;
				stream.Write(fileHeader.c_SBEA(), 0, c_RBEA.c_TBEA());
				position = position + c_RBEA.c_TBEA();

				//Write the central directory filename
				byte[] fileNameBytes;
				// Entries for which c_UBEA(11) holds take UTF-8 names; the others use CodePage.
				if (fileHeader.c_UBEA(11))
				{
					fileNameBytes = System.Text.Encoding.UTF8.GetBytes(fileHeader.c_YTA);
				}
				else
				{
					fileNameBytes = System.Text.Encoding.GetEncoding(this.CodePage).GetBytes(fileHeader.c_YTA);
				}
				// The byte count comes from the header's length field, so the header and the
				// written name agree.
				stream.Write(fileNameBytes, 0, (int)fileHeader.c_QCEA);
				position = position + fileHeader.c_QCEA;

				//Write the extra field
				WriteExtraField(stream, i, ref position);

				//Write the central directory file comment
				if (string.IsNullOrEmpty(fileHeader.c_U9B) == false)
				{
					byte[] commentBytes;
					if (fileHeader.c_UBEA(11))
					{
						commentBytes = System.Text.Encoding.UTF8.GetBytes(fileHeader.c_U9B);
					}
					else
					{
						commentBytes = System.Text.Encoding.GetEncoding(this.CodePage).GetBytes(fileHeader.c_U9B);
					}
					stream.Write(commentBytes, 0, commentBytes.Length);
					position = position + commentBytes.Length;
				}
			}

			//Now calculate the size of the Central Directory
			long sizeOfTheCD = position - oldLocation;

			//Now calculate the End Of Central Directory (EOCD) record
			if (this.Headers.c_OE < 65535)
			{
				// Counts of 65535 or more are stored as 65535, the 16-bit ceiling.
				EndOfCentralDirectory.c_TCEA = (System.UInt16)this.Headers.c_OE;
			}
			else
			{
				EndOfCentralDirectory.c_TCEA = 65535;
			}

			if (this.Headers.c_OE < 65535)
			{
				EndOfCentralDirectory.c_UCEA = (System.UInt16)this.Headers.c_OE;
			}
			else
			{
				EndOfCentralDirectory.c_UCEA = 65535;
			}

			// 0xFFFFFFFF is the saturated value that sends readers to the ZIP64 record; for
			// example, a 5,000,000,000-byte directory stores 0xFFFFFFFF here.
			if (sizeOfTheCD < 0xFFFFFFFF)
			{
				EndOfCentralDirectory.c_TBEA = (System.UInt32)sizeOfTheCD;
			}
			else
			{
				EndOfCentralDirectory.c_TBEA = 0xFFFFFFFF;
			}

			if (oldLocation < 0xFFFFFFFF)
			{
				EndOfCentralDirectory.c_VCEA = (System.UInt32)oldLocation;
			}
			else
			{
				EndOfCentralDirectory.c_VCEA = 0xFFFFFFFF;
			}

			if (Comment != null)
			{
				EndOfCentralDirectory.c_WCEA = (ushort)c_F8CA.c_DDK(this.Comment, this.CodePage).Length;
			}
			else
			{
				EndOfCentralDirectory.c_WCEA = 0;
			}
			EndOfCentralDirectory.c_XCEA = 0;

			// ZIP64 records are written once the archive reaches 0xFFFFFFFF bytes or 65535 entries, and they
			// go before the classic end record so the locator sits directly ahead of it.
			if (position >= 4294967295 || this.Headers.c_OE >= 65535)
			{ 
				// Write ZIP64 End of central directory record
				WriteZip64EndOfCentralDirectory(stream, oldLocation, ref position);
				// Write ZIP64 End of central directory locator
				WriteZip64EndOfCentralDirectoryLocator(stream, ref position);
			}

			//Write End of central directory record
			stream.Write(EndOfCentralDirectory.c_A5C(), 0, c_D7CA.c_YCEA);
			position = position + c_D7CA.c_YCEA;

			//Write the EOCD comment
			if (string.IsNullOrEmpty(this.Comment) == false)
			{
				byte[] commentData = new byte[(int)EndOfCentralDirectory.c_WCEA];
				System.Array.Copy(c_F8CA.c_DDK(this.Comment, this.CodePage), 0, commentData, 0, commentData.Length);
				stream.Write(commentData, 0, (int)EndOfCentralDirectory.c_WCEA);

				position = position + EndOfCentralDirectory.c_WCEA;
			}
		}


		/// <summary>
		/// Writes the extra field of the central directory entry at the given index.
		/// </summary>
		/// <param name="stream">To stream that will be written</param>
		internal void WriteExtraField(Stream stream, int index, ref long position)
		{
			c_RBEA header = (c_RBEA)this.Headers[index];

			header.c_BDEA.c_EWDA(stream, 0, c_YBEA.c_ZBEA);
			position = position + header.c_ACEA(c_YBEA.c_ZBEA);
		}


		internal void WriteZip64EndOfCentralDirectory(Stream stream, long centralDirectoryOffset, ref long position)
		{
			// Captured before the ZIP64 record is written, so the locator points at that record's
			// first byte.
			Zip64EndOfCentralDirectoryLocator.c_DDEA = position;

			//Write ZIP64 End of Central Directory header
			Zip64EndOfCentralDirectory.c_HUB = c_D7CA.c_EDEA; // ZIP64 End of Central Directory (EOCD) Signature
			// The stored size leaves out the leading 12 bytes, which are the signature and this
			// size field.
			Zip64EndOfCentralDirectory.c_FDEA = c_D7CA.c_GDEA - 12; // Size of ZIP64 End of Central Directory (EOCD) record
			Zip64EndOfCentralDirectory.c_NZL = 45; // Version made by
			Zip64EndOfCentralDirectory.c_LZL = 45; // Version needed to extract
			Zip64EndOfCentralDirectory.c_XCEA = 0; // Number of this disk
			Zip64EndOfCentralDirectory.c_NCEA = 0; // Disk where central directory starts
			Zip64EndOfCentralDirectory.c_TCEA = Headers.c_OE; // Number of central directory records on this disk	 			 
			Zip64EndOfCentralDirectory.c_UCEA = Headers.c_OE; // Total number of central directory records
			// position still marks the end of the central directory here, because this runs before
			// the ZIP64 record is written.
			Zip64EndOfCentralDirectory.c_TBEA = position - centralDirectoryOffset; // Size of central directory
			Zip64EndOfCentralDirectory.c_VCEA = centralDirectoryOffset; // Offset of start of central directory with respect to the starting disk number
			stream.Write(Zip64EndOfCentralDirectory.c_A5C(), 0, c_D7CA.c_GDEA);
			position = position + c_D7CA.c_GDEA;
		}

		internal void WriteZip64EndOfCentralDirectoryLocator(Stream stream, ref long position)
		{
			// Write ZIP64 end of central directory locator
			Zip64EndOfCentralDirectoryLocator.c_HUB = c_D7CA.c_JDEA; // ZIP64 End of Central Directory Locator Signature
			Zip64EndOfCentralDirectoryLocator.c_NCEA = 0;            // Disk Number where ZIP64 End of Central Directory Resides
			Zip64EndOfCentralDirectoryLocator.c_KDEA = 1;            // Total Number of Disks
			stream.Write(Zip64EndOfCentralDirectoryLocator.c_A5C(), 0, c_D7CA.c_MDEA);
			position += c_D7CA.c_MDEA;
		}
	}

#region ComponentPro namespace
}
#endregion ComponentPro namespace

#region Compression namespace
}
#endregion Compression namespace
