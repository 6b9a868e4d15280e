using System;
using System.IO;
using ComponentPro.Zip;
using System.Collections;


namespace ComponentPro.Compression
{
	/// <summary>
	/// Holds NTFS attributes for a file.
	/// </summary>
	internal class CompressorExtraFieldNTFSTimes : ExtraField
	{
	    /// <summary>
		/// Default constructor
		/// </summary>
	    public CompressorExtraFieldNTFSTimes()
			: this(0, 0, 0)
		{	
		}


     	/// <summary>
		/// Creates a new NTFS DateTime records for a given file name
		/// </summary>
		/// <remarks>
		/// The NTFS DateTime records are modified & access & creation times of a file.
		/// This class enables in-disk date & time preservation (precision to 100 ns)
		/// </remarks>
		/// <param name="fileName">Name of the file to create this records for</param>
		public CompressorExtraFieldNTFSTimes(string fileName)
		{
			// Tag 10 (0x000A) is the one ExtraField.Deserialize dispatches to this class.
			extraInfoType = 10;

			System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
			// ToFileTime converts local time to a UTC FILETIME count of 100-ns ticks, the same
			// Int64 form that Deserialize and Data carry.
			modificationTime = fileInfo.LastWriteTime.ToFileTime();
			accessTime = fileInfo.LastAccessTime.ToFileTime();
			creationTime = fileInfo.CreationTime.ToFileTime();
			extraRecords = new GenericRecord[0];
		}

		/// <summary>
		/// Creates new instance with given dates and times
		/// </summary>
		/// <param name="modificationTime">Modification time & date (NTFS format)</param>
		/// <param name="accessTime">Access time & date (NTFS format)</param>
		/// <param name="creationTime">Creation time & date (NTFS format)</param>
		public CompressorExtraFieldNTFSTimes(long modificationTime, long accessTime, long creationTime)
		{
			extraInfoType = 10;
			this.modificationTime = modificationTime;
			this.accessTime = accessTime;
			this.creationTime = creationTime;
			extraRecords = new GenericRecord[0];
		}

        /// <summary>
		/// Reads a new record from the stream
		/// </summary>
		/// <param name="stream">The stream to read from</param>
		/// <param name="info">The zip extraction info structure</param>
		/// <returns>A newly created record</returns>
		/// <remarks>The caller is responsible for moving to the extra field's position before calling this method and after creating the record move to the end of the current record</remarks>
		public static CompressorExtraFieldNTFSTimes Deserialize(Stream stream,  ZipEntry info)
		{
			BinaryReader reader = new BinaryReader(stream);

			// dataSize counts the bytes after this field. readSize tracks how many of them have
			// been consumed, so the trailing seek lands exactly at the record's end.
			ushort dataSize = reader.ReadUInt16();
			int readSize = 0;

			// 4 reserved bytes, always written as 0 by Data.
			reader.ReadInt32();
			readSize += 4;

			long modificationTime = 0;
			long accessTime = 0;
			long creationTime = 0;

			ArrayList records = new ArrayList();
			ushort tag;
			ushort size;
            CompressorExtraFieldNTFSTimes.GenericRecord record;

            // A sub-record needs at least 4 bytes for its tag and size; fewer bytes left over are
            // skipped after the loop.
            while (readSize + 4 <= dataSize)
			{
				tag = reader.ReadUInt16();
				readSize += 2;
				size = reader.ReadUInt16();
				readSize += 2;

				// A sub-record claiming more than what remains stops parsing. Its 4-byte header is
				// already counted, so the final seek moves past the rest of the record.
				if (size > dataSize - readSize)
					break;

				// A tag 1 block shorter than 24 bytes cannot hold three 8-byte times, so it is
				// kept as a generic record instead.
				if (tag == 1 && size >= 24)
				{
					modificationTime = reader.ReadInt64();
					readSize += 8;
					accessTime = reader.ReadInt64();
					readSize += 8;
					creationTime = reader.ReadInt64();
					readSize += 8;
					if (size > 24)
					{
						// Bytes past the three times are skipped and not kept, so they are not
						// written back.
						stream.Seek(size - 24, SeekOrigin.Current);
						readSize += size - 24;
					}
				}
				else
				{
					record = new GenericRecord();
					record.Tag = tag;
					record.Size = size;
					record.Data = new byte[size];
					reader.Read(record.Data, 0, size);
					readSize += size;

					records.Add(record);
				}
			}

			if (readSize < dataSize)
				stream.Seek(dataSize - readSize, SeekOrigin.Current);

			// All three times stay 0 when no usable tag 1 block was found.
			CompressorExtraFieldNTFSTimes result = new CompressorExtraFieldNTFSTimes(modificationTime, accessTime, creationTime);
            result.ExtraRecords = (CompressorExtraFieldNTFSTimes.GenericRecord[])(records.ToArray(typeof(CompressorExtraFieldNTFSTimes.GenericRecord)));
            return result;
		}
        /// <summary>
		/// Clones this instance
		/// </summary>
		/// <returns>Records clone</returns>
		public override object Clone()
		{
			CompressorExtraFieldNTFSTimes clone = new CompressorExtraFieldNTFSTimes( modificationTime, accessTime, creationTime);
            // Array.Clone copies the structs but not their Data arrays, so the clone and the
            // original share sub-record bytes.
            clone.ExtraRecords = (CompressorExtraFieldNTFSTimes.GenericRecord[])this.extraRecords.Clone();
            clone.size = this.size;
			return clone;
		}


        /// <summary>
		/// Gets or sets the files modification time & date (NTFS format)
		/// </summary>
		public long FileModificationTime
		{
			get{return modificationTime;}
			set{modificationTime = value;}
		}

		/// <summary>
		/// Gets or sets the files access time & date (NTFS format)
		/// </summary>
		public long FileLastAccessTime
		{
			get{return accessTime;}
			set{accessTime= value;}
		}

		/// <summary>
		/// Gets or sets the files creation time & date (NTFS format)
		/// </summary>
		/// <remarks>This value is supported only by some file systems (e.g. NTFS) however it is recommended to set this value even if the file system does not support it to preserve compatibility</remarks>
		public long FileCreationTime
		{
			get{return creationTime;}
			set{creationTime = value;}
		}

		/// <summary>
		/// Gets or sets extracted extra data
		/// </summary>
		protected GenericRecord[] ExtraRecords
		{
			get{return extraRecords;}
			set{ extraRecords = value;}
		}

		/// <summary>
		/// Gets header Size
		/// </summary>
		protected override ushort DataSize
		{
			get
			{
				// Must match Data: 4 reserved bytes, plus 28 (2 tag + 2 size + 3 × 8) when the
				// times are written, plus 4 + Size per extra sub-record. With times only, that is
				// 32. The sum is a ushort, so it wraps above 65535.
				ushort size = 4;
				if(modificationTime != 0)
				{
					size +=28;
				}

				if(extraRecords!=null)
				{
					for(int i = 0; i < extraRecords.Length;i ++)
					{
						CompressorExtraFieldNTFSTimes.GenericRecord record = extraRecords[i];
						size += (ushort)(4 + record.Size);
					}
				}
				return size;
			}
		}

		/// <summary>
		/// Gets header data
		/// </summary>
		protected override byte[] Data
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(stream);

				int reserved = 0;
				writer.Write(reserved);

				// The times block is written only when modificationTime is non-zero; a record
				// holding only access or creation times writes none of them.
				if(modificationTime != 0)
				{
					writer.Write((ushort)1);
					writer.Write((ushort) 24);
					writer.Write(modificationTime);
					writer.Write(accessTime);
					writer.Write(creationTime);
				}

				if(extraRecords!=null)
				{
					for(int i = 0; i < extraRecords.Length;i ++)
					{
						CompressorExtraFieldNTFSTimes.GenericRecord record = extraRecords[i];
						writer.Write(record.Tag);
						writer.Write(record.Size);
						// Size is written separately from Data, so Size must equal Data.Length for
						// DataSize to match the bytes produced.
						writer.Write(record.Data);
					}
				}

				return stream.ToArray();
			}
		}

		/// <summary>
		/// Defines (internal) generic extra record
		/// </summary>
		protected struct GenericRecord
		{
         	/// <summary>
			/// Record type
			/// </summary>
			public ushort Tag;
			/// <summary>
			/// Record content size
			/// </summary>
			public ushort Size;
			/// <summary>
			/// Record actual content
			/// </summary>
			public byte[] Data;
		}

		/// <summary>
		/// Modification time & date (NTFS format)
		/// </summary>
		private long modificationTime;

		/// <summary>
		/// Access time & date (NTFS format)
		/// </summary>
		private long accessTime;

		/// <summary>
		///  Creation time & date (NTFS format)
		/// </summary>
		private long creationTime;

		/// <summary>
		/// Extracted extra data (may also be tags)
		/// </summary>
		private CompressorExtraFieldNTFSTimes.GenericRecord[] extraRecords;

		/// <summary>
		/// Header ID constant
		/// </summary>
		private const ushort HeaderId = 0xA;

		/// <summary>
		/// Attribute tag value #1.
		/// </summary>
		private const ushort TimesTag = 0x01;


	}
}
