/*
 * Writes a ZIP archive's central directory to a stream: one record per entry, then, for large
 * archives, the Zip64 end record and its locator, and then the classic end record with the archive
 * comment. The caller passes a position counter by reference, and every write advances it by the
 * bytes written. Its starting value should be the stream offset where the directory begins. That
 * value becomes the stored directory offset, and its difference from the final position gives the
 * directory size. The helper methods read and fill end-record fields held on the instance.
 */
using System;
using System.IO;
using ComponentPro.Compression;
using ComponentPro.Zip;
internal class ZipCentralDirectory
{
	public const ushort UnicodeExtraFieldTag = 21838;

	public const ushort Zip64ExtraFieldTag = 1;

	public bool IsModified;

	public string Comment;

	public ArchiveEntryCollection Entries;

	public EndOfCentralDirectoryRecord EndOfCentralDirectory;

	/// <summary>
	/// Code page used for entry names and comments when bit 11 is clear, and for the archive
	/// comment.
	/// </summary>
	public int CodePage;

	public Zip64EndOfCentralDirectoryRecord Zip64EndOfCentralDirectory;

	public Zip64EndOfCentralDirectoryLocator Zip64Locator;


	/// <summary>
	/// Starts with no entries and an empty comment, and only the end-record signature is set. Write
	/// fills in the remaining end-record fields.
	/// </summary>
	public ZipCentralDirectory(ComponentPro.Compression.RealTimeZip zip)
	{
		IsModified = false;
		Entries = new ArchiveEntryCollection();
		Comment = string.Empty;
		EndOfCentralDirectory.Signature = zip.CentralDirEndSignature;
	}

	public void Write(Stream stream, ref long position)
	{
		// The start offset is kept so that the directory size and offset can be computed after the
		// entries are written.
		long longPos = position;
		if (stream == null)
		{
			throw new ArgumentNullException("stream");
		}
		EndOfCentralDirectory.StartDiskNumber = 0;
		for (int i = 0; i < Entries.Count; i++)
		{
			ZipEntry header = (ZipEntry)(object)Entries[i];
			// Each entry's central-directory offset is taken as the position just before its
			// record is written.
			header.RelativeCentralDirectoryOffset = position;
			byte[] entryData = header.GetCentralDirectoryEntryData();
			// Only the fixed-size part of the entry data is written here; the name, extra fields
			// and comment follow it.
			stream.Write(entryData, 0, ZipEntry.GetCentralDirectoryEntryFixedLength());
			position += ZipEntry.GetCentralDirectoryEntryFixedLength();
			// Bit 11 is the ZIP UTF-8 name flag. Exactly NameLength bytes of the encoded name are
			// written, so NameLength must match the encoded byte count.
			byte[] nameBytes = ((!header.DecodeBit(11)) ? System.Text.Encoding.GetEncoding(CodePage).GetBytes(header.Name) : System.Text.Encoding.UTF8.GetBytes(header.Name));
			stream.Write(nameBytes, 0, (int)header.NameLength);
			position += header.NameLength;
			WriteExtraFields(stream, i, ref position);
			if (!string.IsNullOrEmpty(header.Comment))
			{
				byte[] commentBytes = ((!header.DecodeBit(11)) ? System.Text.Encoding.GetEncoding(CodePage).GetBytes(header.Comment) : System.Text.Encoding.UTF8.GetBytes(header.Comment));
				stream.Write(commentBytes, 0, commentBytes.Length);
				position += commentBytes.Length;
			}
		}
		long cdLength = position - longPos;
		// Entry counts saturate at 0xFFFF, so 70000 entries are stored as 65535 and the true count
		// goes only into the Zip64 record.
		if (Entries.Count < ushort.MaxValue)
		{
			EndOfCentralDirectory.EntriesOnDisk = (ushort)Entries.Count;
		}
		else
		{
			EndOfCentralDirectory.EntriesOnDisk = ushort.MaxValue;
		}
		if (Entries.Count < ushort.MaxValue)
		{
			EndOfCentralDirectory.EntriesCentralDir = (ushort)Entries.Count;
		}
		else
		{
			EndOfCentralDirectory.EntriesCentralDir = ushort.MaxValue;
		}
		// Size and offset saturate at uint.MaxValue. A directory starting at 5,000,000,000 stores
		// 4294967295 here.
		if (cdLength < uint.MaxValue)
		{
			EndOfCentralDirectory.CentralDirSize = (uint)cdLength;
		}
		else
		{
			EndOfCentralDirectory.CentralDirSize = uint.MaxValue;
		}
		if (longPos < uint.MaxValue)
		{
			EndOfCentralDirectory.OffsetStartDir = (uint)longPos;
		}
		else
		{
			EndOfCentralDirectory.OffsetStartDir = uint.MaxValue;
		}
		if (Comment != null)
		{
			EndOfCentralDirectory.CommentLength = (ushort)ZipUtil.EncodeName(Comment, CodePage).Length;
		}
		else
		{
			EndOfCentralDirectory.CommentLength = 0;
		}
		EndOfCentralDirectory.DiskNumber = 0;
		// The large-archive end record and its locator go before the classic end record, because
		// readers find the classic record at the end and step back to the locator. Its offset is
		// taken at this point, before either is written. They are needed from 4 GB or 65535 entries.
		if (position >= uint.MaxValue || Entries.Count >= ushort.MaxValue)
		{
			WriteZip64EndOfCentralDirectory(stream, longPos, ref position);
			WriteZip64Locator(stream, ref position);
		}
		byte[] endRecord = EndOfCentralDirectory.ToByteArray();
		stream.Write(endRecord, 0, ZipConstants.EndOfCentralDirectorySize);
		position += ZipConstants.EndOfCentralDirectorySize;
		if (!string.IsNullOrEmpty(Comment))
		{
			// The buffer size is the comment's length in encoded bytes.
			byte[] commentBytes = new byte[EndOfCentralDirectory.CommentLength];
			Array.Copy(ZipUtil.EncodeName(Comment, CodePage), 0, commentBytes, 0, commentBytes.Length);
			stream.Write(commentBytes, 0, (int)EndOfCentralDirectory.CommentLength);
			position += EndOfCentralDirectory.CommentLength;
		}
	}

	internal void WriteExtraFields(Stream stream, int index, ref long position)
	{
		ZipEntry header = (ZipEntry)(object)Entries[index];
		header.ExtraFields.Write(stream, 0L, ExtraFieldLocation.CentralDirectory);
		position += header.GetExtraFieldsLength(ExtraFieldLocation.CentralDirectory);
	}

	internal void WriteZip64EndOfCentralDirectory(Stream stream, long centralDirectoryStart, ref long position)
	{
		// The locator points at the Zip64 record, so this must run before the record is written
		// and before WriteZip64Locator.
		Zip64Locator.OffsetStartDirEnd = position;
		Zip64EndOfCentralDirectory.Signature = ZipConstants.Zip64EndOfCentralDirectorySignature;
		// The size field leaves out the 12 leading bytes (the 4-byte signature and the 8-byte size
		// field), and 45 means format version 4.5.
		Zip64EndOfCentralDirectory.CentralDirEndSize = ZipConstants.Zip64EndOfCentralDirectorySize - 12;
		Zip64EndOfCentralDirectory.VersionMadeBy = 45;
		Zip64EndOfCentralDirectory.VersionNeededToExtract = 45;
		Zip64EndOfCentralDirectory.DiskNumber = 0u;
		Zip64EndOfCentralDirectory.StartDiskNumber = 0u;
		Zip64EndOfCentralDirectory.EntriesOnDisk = Entries.Count;
		Zip64EndOfCentralDirectory.EntriesCentralDir = Entries.Count;
		// Position still marks the end of the entry records because no end record has been written
		// yet.
		Zip64EndOfCentralDirectory.CentralDirSize = position - centralDirectoryStart;
		Zip64EndOfCentralDirectory.OffsetStartDir = centralDirectoryStart;
		byte[] array = Zip64EndOfCentralDirectory.ToByteArray();
		stream.Write(array, 0, ZipConstants.Zip64EndOfCentralDirectorySize);
		position += ZipConstants.Zip64EndOfCentralDirectorySize;
	}

	internal void WriteZip64Locator(Stream stream, ref long position)
	{
		Zip64Locator.Signature = ZipConstants.Zip64LocatorSignature;
		Zip64Locator.StartDiskNumber = 0u;
		// Always describes a single-disk archive whose disk numbers are zero.
		Zip64Locator.TotalNumberOfDisks = 1u;
		byte[] array = Zip64Locator.ToByteArray();
		stream.Write(array, 0, ZipConstants.Zip64LocatorSize);
		position += ZipConstants.Zip64LocatorSize;
	}
}
