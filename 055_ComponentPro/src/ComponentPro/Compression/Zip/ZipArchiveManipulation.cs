/*
 * Lists and rewrites the entries of a tar archive behind the CentralDirectory interface.
 * EnsureCentralDirectoryRead walks the stream with a TarReader and turns each header into a
 * TarArchiveItem. Each item records where its headers start, how many bytes they span and its data
 * size. WriteCentralDirectory rewrites each item's header at its recorded offset, then calls
 * PackRecordBytes twice at what was the end of the stream, so reading must come first to collect
 * the offsets.
 */
using System.IO;
using System.Linq;

namespace ComponentPro.Compression
{
	internal class ZipArchiveManipulation : CentralDirectory
	{
		private readonly Stream m_stream;
		private readonly TarReader Reader;
		private readonly int _encoding;

		public ZipArchiveManipulation(Stream stream)
		{
			// The reader here and the writer in WriteCentralDirectory both use the default OEM
			// code page.
			_encoding = ArchiverBase.DefaultOemCodePage;

			m_stream = stream;
			Reader = new TarReader(stream, _encoding);
			ItemsArray = new ArchiveEntryCollection();
			ItemsArrayBackup = new ArchiveEntryCollection();
		}

		public override ArchiveEntryCollection ItemsArray
		{
			get;
			set;
		}

		public override ArchiveEntryCollection ItemsArrayBackup
		{
			get;
			set;
		}

		public override void EnsureCentralDirectoryRead()
		{
			// Read all entries from the archive. An entry starts where the data of the one before ends, padded to
			// whole 512-byte blocks, and its headers (a long-name entry's included) end where the reader stands.
			long offset = m_stream.Position;
			// With force true, SetNextEntry skips any unread data of the previous entry, so this
			// loop never reads entry data itself.
			while (Reader.SetNextEntry(true))
			{
				TarArchiveItem header = new TarArchiveItem();
				header.LastFileModificationTime = Reader.FileInfo.LastModification;
				// The mode holds Unix permissions, not file attributes; the type flag tells a directory.
				header.ExternalAttributes = Reader.FileInfo.TypeFlag == '5' ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal;
				header.RelativeLocalHeaderOffset = offset;
				header.GroupId = Reader.FileInfo.GroupId;
				header.GroupName = Reader.FileInfo.GroupName;
				header.UncompressedSize = Reader.FileInfo.SizeInBytes;
				header.UserId = Reader.FileInfo.UserId;
				header.UserName = Reader.FileInfo.UserName;
				header.TypeFlag = Reader.FileInfo.TypeFlag;
				header.Name = PathHelper.NormalizeName(Reader.FileInfo.FileName, header.GetNameFormat());
				// A plain entry spans 512 bytes. A long-name entry also counts its own header and
				// name data, so a 150-character name gives 512 + 512 + 512 = 1536.
				header.HeaderLength = (int)(m_stream.Position - offset);
				// Data is rounded up to whole blocks, so a size of 1000 adds (1000 + 511) / 512 *
				// 512 = 1024.
				offset = m_stream.Position + (header.UncompressedSize + 511) / 512 * 512;
				// The entry of the archive root ("./") names nothing to list, extract or write again.
				if (header.Name.Length > 0)
					ItemsArray.Add(header);
			}
		}

		public override void WriteCentralDirectory()
		{
			WriteCentralDirectory(m_stream);
		}

		public override void WriteCentralDirectory(System.IO.Stream stream)
		{
			TarWriter writer = new TarWriter(stream, _encoding);

			// The end is captured before the loop, because the seeks in the loop move the
			// position.
			long offset = stream.Length;

			for (int index = 0; index < ItemsArray.Count; index++)
			{
				stream.Seek(ItemsArray[index].RelativeLocalHeaderOffset, SeekOrigin.Begin);
				ItemsArray[index].WriteLocalHeader(stream, 0);
			}

			stream.Seek(offset, SeekOrigin.Begin);
			// The two calls run at the original end of the stream, after every header has been
			// rewritten.
			writer.PackRecordBytes(0, true);
			writer.PackRecordBytes(0, true);
		}
	}
}
