/*
 * Provides Gzip archive support pieces: a list that releases an item's temporary buffer and its
 * backing file before removing the item, a holder of format constants reachable through one lazily
 * created instance, and a record that parses the fixed 10-byte header from a byte array.
 */
using System;
using System.IO;

using ComponentPro;
using ComponentPro.IO;
using ComponentPro.ComponentModel;
using ComponentPro.Compression;
using ComponentPro.Compression.ExceptionServices;


namespace ComponentPro.Compression
{
	#region ArchiveItemCollection

	internal class GzipArchiveItemCollection : ArchiveItemList
	{
		public override void RemoveAt(int index)
		{
			// Cleanup runs only for items whose buffer is temporary; any other item is simply
			// removed.
			GzipArchiveItem item = this[index] as GzipArchiveItem;
			if (item != null && item.IsTempStream)
			{
				// The file name is taken before the buffer is closed so the file can still be
				// found afterwards; a buffer that is not a FileStream leaves it null, which skips
				// deletion.
				string fileName = null;
				FileStream fileStream = item.Buffer as FileStream;
				if (fileStream != null)
					fileName = fileStream.Name;
				if (item.Buffer != null)
					item.Buffer.Close();
				if (!String.IsNullOrEmpty(fileName) && DiskFileSystem.Default.FileExists(fileName))
				{
					// Deletion errors are ignored, so the item is still removed from the list.
					try
					{
						ArchiverBase.DeleteOneTempFile(fileName);
					}
					catch
					{
					}
				}
			}

			base.RemoveAt(index);
		}
	}

	internal class GzipFormat
	{
		public const int DefaultArchiveAttributes = 0;
		public const int DefaultFileAttributes = 1;
		public const int DefaultDirectoryAttributes = 2;
		public const int DirectoryExtended = 3;
		public const int DefaultValidFilesFileAttributes = 4;

		public const int DefaultArchiveSize = 1024 * 1024;
		public const int DefaultHalfOfTheDictionarySize = 1572864;
		public const int DefaultFourFifthsOfTheDictionarySize = 524288;

		public const byte DefaultMethod = 8;	// Deflate
		public const byte DefaultExtractVersion = 0x4;

		// http://www.ietf.org/rfc/rfc1950.txt
		// http://www.ietf.org/rfc/rfc1952.txt
		// http://en.wikipedia.org/wiki/DEFLATE
		public const byte DefaultCMF = 0x1F; // First byte of the gzip magic number.
		/// <summary>
		/// Second byte of the gzip magic number, following DefaultCMF.
		/// </summary>
		public const byte DefaultFG = 0x8b;

		// static singleton.
		private static GzipFormat s_instance;

		private GzipFormat() { }

		/// <summary>
		/// Creates the instance on the first call and returns that same instance on later calls.
		/// </summary>
		public static GzipFormat GetInstance()
		{
			if (s_instance == null)
				s_instance = new GzipFormat();

			return s_instance;
		}
	}
	#endregion

	#region GzipHeaders

	internal class GzipHeader
	{

		public byte CMF;
		public byte FG;
		public byte CompressionMethod;
		public byte Flags;
		public uint ModificationTime;
		public byte ExtractVersion;
		public byte OperatingSystem;

		/// <summary>
		/// Reads the fields in their fixed order: two magic bytes, method, flags, a little-endian
		/// 4-byte time, then two single bytes; data shorter than ten bytes makes BinaryReader throw
		/// EndOfStreamException.
		/// </summary>
		public void Read(byte[] data)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
			System.IO.BinaryReader s = new System.IO.BinaryReader(stream);

			CMF = s.ReadByte();
			FG = s.ReadByte();
			CompressionMethod = s.ReadByte();
			Flags = s.ReadByte();
			ModificationTime = s.ReadUInt32();
			ExtractVersion = s.ReadByte();
			OperatingSystem = s.ReadByte();
		}

		public static int GetLength()
		{
			// Matches the bytes consumed by Read: 1+1+1+1+4+1+1 = 10.
			return 10; // gzip header length.
		}
	}

	#endregion
}
