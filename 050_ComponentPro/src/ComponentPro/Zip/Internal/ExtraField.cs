using System;
using System.Collections;
using System.IO;

namespace ComponentPro.Zip.Internal
{
	/// <summary>
	/// Offers methods for handling the extra field
	/// </summary>
	/// <remarks>
	/// This class is a simple extra field encapsulation. The extra field itself includes general & local extra data.
	/// Instances of this class can manager first local and then central extra data and provide simple queries.
	/// </remarks>
	internal class ExtraField : System.ICloneable
	{
		#region Distions public

		/// <summary>
		/// Gets records count
		/// </summary>
		public int Count
		{
			get{ return records.Count; }
		}

		/// <summary>
		/// Calculates (first) field size for directory entry based on a given destination stream's facilities
		/// </summary>
		/// <param name="kind">Which kind</param>
		/// <returns>The extra field's total calculated size (includes the size of all records)</returns>
		public ushort GetSize(c_YBEA kind)
		{
			ushort size = 0;
			for(int i = 0; i < this.Count; i++)
			{
				// Each record's size is added as a ushort, so a total above 65535 wraps.
				size += (ushort)this[i].c_DTEA(kind);
			}
			return size;
		}

        /// <summary>
		/// Writes field data to stream
		/// </summary>
		/// <param name="stream">Destination stream</param>
		/// <param name="offset">Number of bytes to skip before writing</param>
		/// <param name="kind">Which kind</param>
        public void Write(Stream stream, long offset, c_YBEA kind)
        {
            // Skip field's header size
            if (offset != 0)
                stream.Seek(offset, SeekOrigin.Current);

			// Write each extra field record with associated destination stream
			for (int i = 0; i < this.records.Count; i++)
			{
				c_BREA record = (c_BREA)records[i];
                // Non-seekable streams cannot report Position, so 0 is passed for them instead.
                record.c_EWDA(stream,  stream.CanSeek ? stream.Position : 0, kind);
			}
		}


        /// <summary>
		/// Gets byte array data for for this field
		/// </summary>
		/// <param name="kind">Which kind</param>
		/// <returns>Byte data</returns>
		public byte[] ToBytes(c_YBEA kind)
		{
            // Create a memory stream to gather data into
            MemoryStream stream = new MemoryStream();

			// Write each extra field record with associated destination stream
			for (int i = 0; i < this.records.Count; i++)
			{
				c_BREA record = (c_BREA)records[i];
                // Positions passed here are relative to the start of the returned array.
                record.c_EWDA(stream,  stream.Position, kind);
			}

			return stream.ToArray();
		}

		/// <summary>
		/// Gets record at specified index
		/// </summary>
		public c_BREA this[int index]
		{
			get{ return (c_BREA) records[index];}
		}


		/// <summary>
		/// Gets Record with given tag
		/// </summary>
		/// <param name="tag">Tag of the record</param>
		/// <returns>The record, or null if there is none with this tag</returns>
		public c_BREA Find(ushort tag)
		{
			for(int i = 0; i<this.Count; i++)
			{
				// Returns the first match. Add keeps tags unique, so this is also the only match.
				if(this[i].c_HTEA() == tag)
					return this[i];
			}
			return null;
		}

		/// <summary>
		/// Use to add an extra record to the current record collection
		/// </summary>
		/// <param name="record">Extra field's record to add</param>
		/// <param name="info">The zip extraction info structure</param>
		public void Add(c_BREA record, c_RBEA info)
		{
			// A record with tag 1 must be a c_AEEA or the cast throws InvalidCastException.
			// attributesRecord is reset only by Clear, not by Remove or RemoveByTag.
			if(record.c_HTEA() == 1)
			{
				this.attributesRecord = (c_AEEA)record;
                if (info != null)
                    info.c_UFEA = true;
			}
            // Tag 0x554E must be a c_CEEA for the same reason. The info update runs only when info
            // is given, so Clone skips it.
            if (record.c_HTEA() == 0x554E && info != null)
                info.c_YTA = c_X6CA.c_TODA(((c_CEEA)record).c_AFL, info.c_GH());
            // A record whose tag is already present replaces the old one, which also moves that
            // tag to the end of the list.
            if (this.Find(record.c_HTEA()) != null)
				this.RemoveByTag(record.c_HTEA());
			
			this.records.Add(record);
		}

		/// <summary>
		/// Use to remove an extra record from the current record collection
		/// </summary>
		/// <param name="record">Extra field's record to remove</param>
		public void Remove(c_BREA  record)
		{
			// ArrayList.Remove does nothing when the item is absent, including the null that
			// RemoveByTag passes for an unknown tag.
			this.records.Remove(record);
		}

        /// <summary>
		/// Removes a record by its Tag
		/// </summary>
		/// <param name="tag">Tag of the record to remove</param>
		public void RemoveByTag(ushort tag)
		{
			this.Remove(this.Find(tag));
		}


		/// <summary>
		/// Gets a list of all extra record in an array
		/// </summary>
		/// <returns>Array of all records</returns>
		public c_BREA[] ToArray()
		{
			return (c_BREA[])this.records.ToArray(typeof(c_BREA));
		}

		/// <summary>
		/// Gets attributes record
		/// </summary>
		public c_AEEA AttributesRecord
		{
			get{return this.attributesRecord;}
		}
	   

		/// <summary>
		/// Creates a new instance with shallow copies of all records
		/// </summary>
		/// <returns>A copy of this instance</returns>
		public object Clone()
		{
			ExtraField clone = new ExtraField();
			for(int i = 0; i < records.Count; i ++)
			{
				c_BREA record = (c_BREA)records[i];
				// Each record is cloned, not shared. Null info keeps cloning from touching the
				// extraction info.
				clone.Add((c_BREA)record.Clone(), null);
			}
			return clone;
		}

        #endregion

        #region distios internal

	
			/// <summary>
			/// Removes all records
			/// </summary>
			public void Clear()
			{
				records.Clear();
				attributesRecord = null;
			}


        /// <summary>
		/// Reads extra records from a stream given its destination field size
		/// </summary>
		/// <param name="stream">Stream to read from</param>
		/// <param name="fieldSize">Extra field size</param>
		/// <param name="info">The zip extraction info structure</param>
		/// <returns>The extra field that was read</returns>
        public static ExtraField Read(Stream stream, ushort fieldSize, c_RBEA info)
        {
            ExtraField result = new ExtraField();

            long remaining = fieldSize;

            // Every record starts with a 2-byte tag and a 2-byte size, so 3 or fewer bytes cannot
            // hold one and are skipped at the end.
            while (remaining > 0x03)
            {
                long start = stream.Position;
                byte[] buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                // BitConverter uses machine byte order, while the record readers use BinaryReader,
                // which is always little-endian.
                ushort tag = BitConverter.ToUInt16(buffer, 0);

                switch (tag)
                {
                    case 0x554E:
                        c_CEEA unicodeRecord = c_CEEA.c_WLEA(stream, info);
                        result.Add(unicodeRecord, info);
                        break;

                    case 1:
                        c_AEEA attributes = c_AEEA.c_WLEA(stream, info);
                        result.Add(attributes, info);
                        break;

                    case 0x9901:
                        AesExtraRecord aesRecord = AesExtraRecord.Read(stream, info);
                        result.Add(aesRecord, info);
                        break;

                    case 0x000A:
                        NtfsExtraRecord ntfsRecord = NtfsExtraRecord.Read(stream, info);
                        result.Add(ntfsRecord, info);
                        break;

                    default:
                        result.Add(c_BREA.c_WLEA(tag, stream, info), info);
                        break;
                }
                // Consumption is measured by stream position, so the stream must be seekable and
                // every record reader must leave it at its record's end. Example: fieldSize 36
                // holding one NTFS record (2 tag + 2 size + 32 data) leaves remaining at 0.
                remaining -= stream.Position - start;
            }
            // A negative remaining, left when a record read past the field, causes no seek.
            if (remaining > 0)
                stream.Seek(remaining, SeekOrigin.Current);
            return result;
        }

		/// <summary>
		/// Merges the records of a second copy of the extra field into this instance
		/// </summary>
		/// <param name="stream">Stream to read from</param>
		/// <param name="fieldSize">Extra field size</param>
		/// <param name="info">The zip extraction info structure</param>
		public void Merge(Stream stream, ushort fieldSize, c_RBEA info)
		{
			long remaining = fieldSize;

			// Read field
			BinaryReader reader = new BinaryReader(stream);
			ArrayList tags = new ArrayList();

			while(remaining > 0x03)
			{
				long start = stream.Position;
				ushort tag = reader.ReadUInt16();
				tags.Add(tag);

				c_BREA record = Find(tag);
				if(record != null)
				{
					ushort size = reader.ReadUInt16();
					// An existing record only has its size compared with the incoming total (data
					// size plus the 4-byte header). Its data is skipped, not reread.
					if(record.c_DTEA(c_YBEA.c_DEEA) != size + 4)
					{
						record.c_KTEA((ushort) (size+4));
					}
					stream.Seek(size, SeekOrigin.Current);
				}
				else
				{
					switch (tag)
					{
						// There is no case for tag 0x000A here, so an NTFS record not already
						// present is read by the generic reader.
						case 0x554E:
							c_CEEA unicodeRecord = c_CEEA.c_WLEA(stream , info);
							Add(unicodeRecord, info);
							break;

						case 1:
							c_AEEA attributes = c_AEEA.c_WLEA(stream , info);
							Add(attributes, info);
							break;

						case 0x9901:
							AesExtraRecord aesRecord = AesExtraRecord.Read(stream , info);
							Add(aesRecord, info);
							break;

						default:
							Add(c_BREA.c_WLEA(tag, stream, info), info);
							break;
					}
				}
				remaining -= stream.Position - start;
			}

			// Validate unaltered values		
			if(remaining == 0)
			{
				for(int i = 0; i < records.Count; i++)
				{
					c_BREA record = (c_BREA)records[i];
					if(!tags.Contains(record.c_HTEA()))
						record.c_KTEA(0);
				}
			}
			else
			{
				info.c_QOEA(fieldSize);
			}
		}

		#endregion

		#region Distios private

		/// <summary>
		/// Holds NTFS attributes for a file
		/// </summary>
		private c_AEEA attributesRecord;

		/// <summary>
		/// Holds collection of all records in this extra field
		/// </summary>
		private readonly System.Collections.ArrayList records = new System.Collections.ArrayList();
		#endregion
	}
}
