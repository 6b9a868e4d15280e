using System; 
using System.IO;
using ComponentPro.Zip;


namespace ComponentPro.Compression
{
	/// <summary>
	/// A generic extra field serialized as a 2-byte ID, a 2-byte data size, then the data, so its
	/// length is 4 + data size. Example: 12 data bytes give 16.
	/// </summary>
	internal class ExtraField : ICloneable 
	{	
		# region private and protected members

		protected ushort	extraInfoType;
		ushort dataSize;
		byte[] data;
		/// <summary>
		/// -1 means no stored size. Serializing or writing in the local header context resets it to
		/// -1, so a stored size serves at most one local write.
		/// </summary>
		protected int size;

		# endregion

		
		# region private and protected properties 

		protected virtual ushort DataSize
		{
			get { return dataSize; }
		} 

		protected virtual byte[] Data
		{
			get { return data; }
		}
		
		# endregion private and protected properties

		# region constructors and static methods 
		
		public ExtraField()
		{
            size = -1; 
		}

		public ExtraField(ushort type, ushort dataSize, byte[] data)
		{
			extraInfoType = type; 
			this.dataSize = dataSize; 
			// The array is copied so later changes to the caller's array do not affect the field.
			// data must not be null.
			this.data = (byte[])data.Clone(); 
			this.size = -1; 
		}

		/// <summary>
		/// The ID has already been read by the caller; this reads the 16-bit size and then the
		/// data.
		/// </summary>
		public static ExtraField Deserialize(ushort signature, Stream extraStream, ZipEntry entry)
		{
			System.IO.BinaryReader reader = new System.IO.BinaryReader(extraStream); 
			ushort dataSize = reader.ReadUInt16();
			byte[] data = reader.ReadBytes(dataSize);

			return new ExtraField(signature, dataSize, data); 
		}

		# endregion end region of public and internal methods

		
		public void SetSize(int value)
		{
			size = value; 
		} 

		/// <summary>
		/// Resets the size of the extra field 
		/// Typically, only items will have this size.
		/// Other part of an archive such as (ZipCentralDir) will not have this thing.
		/// </summary>
		public virtual void ResetSize()
		{
			size = -1; 
		}

		public virtual byte[] Serialize(ExtraFieldLocation context)
		{
			// The buffer is sized from DataSize and a fixed-size MemoryStream cannot grow, so Data
			// must not be longer than DataSize.
			byte[] bytes = new byte[CalculateLength(context)];

			System.IO.BinaryWriter w = new System.IO.BinaryWriter(new System.IO.MemoryStream(bytes)); 
			
			w.Write(extraInfoType);
			w.Write(DataSize); 

			byte[] localData = Data; 
			if (localData != null)
			{
				w.Write(localData); 
			}

			if (context == ExtraFieldLocation.LocalHeader)
			{
				// Reset local data. 
				size = -1;
			}
			return bytes; 
		}

		public virtual void Write(Stream stream, long position, ExtraFieldLocation context)
		{
			// A position of 0 writes at the current position. Any other value is an absolute
			// position.
			if (position != 0)
			{
				stream.Position = position; 
			}

			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream); 

			writer.Write(extraInfoType); 
			writer.Write(DataSize);

			byte[] localData = Data; 
			if (localData != null) 
			{
				writer.Write(localData);
			}

			if (context == ExtraFieldLocation.LocalHeader)
			{
				// reset data 
				size = -1; 
			}
		}

		/// <summary>
		/// Calculates the length of a header structure (extra field), 
		/// excluding length of (optional) unknown extra data.
		/// </summary>
		/// <param name="context">
		/// Either 'ExtraFieldLocation.LocalHeader' or 'ExtraFieldLocation.CentralDirectory'. 
		/// </param>
		/// <returns>
		/// The length of (this) header structure.
		/// For the local file header a stored size is returned when one is set.
		/// </returns>
		public virtual int Length(ExtraFieldLocation context)
		{	
			// The central directory context always recalculates and ignores the stored size.
			if (context == ExtraFieldLocation.LocalHeader && size >= 0)
			{
				return size; 
			}

			return CalculateLength(context); 
		}

		/// <summary>
		/// Length internal calculation 
		/// </summary>
		/// <returns>
		/// Size of the data plus 4 bytes for signature and extra field length</returns>
		internal int CalculateLength(ExtraFieldLocation context)
		{
			return 4 + GetDataSize(context); 
		}

		public virtual ushort Signature()
		{
			return extraInfoType; 
		}

		public virtual ushort GetDataSize(ExtraFieldLocation context)
		{
			return DataSize; 
		}

		public virtual byte[] SerializableData(ExtraFieldLocation context)
		{
			return Data; 
		}

		public virtual object Clone()
		{
			// The stored size is copied too, and the constructor copies Data again.
			return new ExtraField(extraInfoType, DataSize, Data) {size = this.size}; 
		}
	}
	
}
