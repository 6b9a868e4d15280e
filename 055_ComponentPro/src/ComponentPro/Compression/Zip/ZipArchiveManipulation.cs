using System.IO;
using System.Linq;
using ComponentPro.Compression.Tar;

namespace ComponentPro.Compression.Zip
{
	internal class ZipArchiveManipulation : ArchiveManipulationBase
	{
		private readonly Stream m_stream;
		private readonly TarReader Reader;
		private readonly int _encoding;

		public ZipArchiveManipulation(Stream stream)
		{
			_encoding = Compression.ArchiverBase.EncodingCodePage;

			m_stream = stream;
			Reader = new TarReader(stream, _encoding);
			ItemsArray = new TarArchiveItemList();
			ItemsArrayBackup = new TarArchiveItemList();
		}

		public override ListBase ItemsArray
		{
			get;
			set;
		}

		public override ListBase ItemsArrayBackup
		{
			get;
			set;
		}

		public void InitItems()
		{
			// Read all entries from the archive.
			while (Reader.SetNextEntry(true))
			{
				TarArchiveItem header = new TarArchiveItem();
				header.LastFileModificationTime = Reader.FileInfo.LastModification;
				header.ExternalAttributes = (System.IO.FileAttributes)Reader.FileInfo.Mode;
				header.RelativeLocalHeaderOffset = m_stream.Position - header.GetHeaderSize();
				header.GroupId = Reader.FileInfo.GroupId;
				header.GroupName = Reader.FileInfo.GroupName;
				header.UncompressedSize = Reader.FileInfo.SizeInBytes;
				header.UserId = Reader.FileInfo.UserId;
				header.UserName = Reader.FileInfo.UserName;
				header.TypeFlag = Reader.FileInfo.TypeFlag;
				header.Name = PathHelper.NormalizeName(Reader.FileInfo.FileName, header.GetNameFormat());
				ItemsArray.Add(header);
			}
		}

		public override void WriteCentralDirectoryHeaders()
		{
			WriteCentralDirectoryHeaders(m_stream);
		}

		public override void WriteCentralDirectoryHeaders(System.IO.Stream stream)
		{
			TarWriter writer = new TarWriter(stream, _encoding);

			long offset = stream.Length;

			for (int index = 0; index < ItemsArray.Count; index++)
			{
				stream.Seek(ItemsArray[index].RelativeLocalHeaderOffset, SeekOrigin.Begin);
				ItemsArray[index].Write(stream, 0);
			}

			stream.Seek(offset, SeekOrigin.Begin);
			writer.WriteEndOfArchive(0, true);
			writer.WriteEndOfArchive(0, true);
		}
	}
}
