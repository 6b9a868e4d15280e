using System.IO;
using System.Text;
using ComponentPro.Zip;

namespace ComponentPro.Compression
{
	/// <summary>
	/// The Unicode name extra field (tag 0x554E, ExtraFieldType.CustomExtInfo): a version word (1) followed by the
	/// item name in UTF-16. When present, its name takes precedence over the header name.
	/// </summary>
	internal class ZipExtraFieldUnicodePath : ExtraField
	{
		private const ushort Version = 1;
		private string fileName;

		public ZipExtraFieldUnicodePath(string fileName)
		{
			extraInfoType = ExtraFieldType.CustomExtInfo;
			this.fileName = fileName ?? string.Empty;
			size = -1;
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value ?? string.Empty; }
		}

		public static ZipExtraFieldUnicodePath Deserialize(Stream stream, ZipEntry entry)
		{
			BinaryReader reader = new BinaryReader(stream);
			ushort dataSize = reader.ReadUInt16();
			byte[] data = reader.ReadBytes(dataSize);
			string name = data.Length > 2 ? Encoding.Unicode.GetString(data, 2, data.Length - 2) : string.Empty;
			return new ZipExtraFieldUnicodePath(name);
		}

		protected override ushort DataSize
		{
			get { return (ushort)(2 + Encoding.Unicode.GetByteCount(fileName)); }
		}

		protected override byte[] Data
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(Version);
				writer.Write(Encoding.Unicode.GetBytes(fileName));
				return stream.ToArray();
			}
		}

		public override object Clone()
		{
			return new ZipExtraFieldUnicodePath(fileName);
		}
	}
}
