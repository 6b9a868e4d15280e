/*
 * Holds a CRC-32 and the compressed and uncompressed sizes, and moves them to and from a stream in
 * one of four layouts: with or without a leading signature, and with 8-byte or 4-byte sizes.
 * Deserialize detects the signature and takes the size width from its caller. Serialize and Size
 * follow the same two flags, so Size matches what Serialize writes. Both stream methods take a
 * position that, when non-zero, is a seek relative to the current position rather than an absolute
 * offset.
 */
using System; 
using System.IO; 

namespace ComponentPro.Compression
{
	internal  class Zip64Ext
	{
		# region private members 
	
		const int	Zip64LocalExtendedInfoExtraFieldSignature = 0x08074b50;	
	
		uint	crc32; 
		long	compressedSize;
		long	uncompressedSize;
		bool	zip64;
		readonly bool HasZip64ExtSignature = true; 		

		# endregion end of private members 

		# region constructors 

		/// <summary>
		/// Int32 sizes start in the 4-byte layout; the size setters below switch it to 8-byte sizes
		/// if a later value exceeds Int32.MaxValue.
		/// </summary>
		public Zip64Ext(uint crc32, int compressedSize, int uncompressedSize)
		{
			zip64 = false;
			this.crc32 = crc32;
			this.compressedSize = compressedSize;
			this.uncompressedSize = uncompressedSize;
		}

		public bool IsZip64
		{
			get { return zip64; }
			set { zip64 = value; }
		}

		public Zip64Ext(uint crc32, long compressedSize, long uncompressedSize)
		{
			zip64 = true; 
			this.crc32 = crc32;
			this.compressedSize = compressedSize;
			this.uncompressedSize = uncompressedSize;
		}

		public Zip64Ext(uint crc32, long compressedSize, long uncompressedSize, bool zip64, bool hasZip64ExtSignature)
		{
			this.HasZip64ExtSignature = hasZip64ExtSignature; 
			this.zip64 = zip64; 
			this.crc32 = crc32;
			this.compressedSize = compressedSize;
			this.uncompressedSize = uncompressedSize;
		}

		# endregion 
		
		public static Zip64Ext Deserialize(Stream stream, long position, bool isZip64)
		{
			if (position != 0)
			{
				stream.Seek(position, SeekOrigin.Current); 
			}

			bool hasZip64ExtSignature = true; 
			System.IO.BinaryReader reader = new System.IO.BinaryReader(stream); 
			// If the first four bytes equal the signature, the CRC follows. Otherwise those bytes
			// are the CRC itself and the result is marked as having no signature, so serializing
			// it again keeps the same layout.
			int sig = reader.ReadInt32(); 
			
			if (sig == Zip64LocalExtendedInfoExtraFieldSignature)
			{
				sig = reader.ReadInt32();
			}
			else 
			{
				hasZip64ExtSignature = false; 
			}
			
			int crc32 = sig;

			long compressedSize, uncompressedSize;

			if (isZip64)
			{
				compressedSize = reader.ReadInt64(); 
				uncompressedSize = reader.ReadInt64(); 
			}
			else 
			{
				compressedSize = reader.ReadInt32(); 
				uncompressedSize = reader.ReadInt32(); 
			}
			
			return new Zip64Ext((uint)crc32, compressedSize, uncompressedSize, isZip64, hasZip64ExtSignature); 
		}
		
		public uint CRC32
		{
			get { return crc32; }
			set { crc32 = value; }
		}

		public long CompressedSize
		{
			get { return compressedSize; }
			set
			{
				// This setter only turns the flag on. A value above Int32.MaxValue, such as
				// 3,000,000,000, forces 8-byte sizes, and a smaller value set later leaves the
				// flag set.
				if (value > Int32.MaxValue)
				{
					zip64 = true; 
				}
				compressedSize = value; 
			}
		}

		public long UncompressedSize
		{
			get { return uncompressedSize; }
			set
			{
				if (value > Int32.MaxValue)
				{
					zip64 = true; 
				}
				uncompressedSize = value; 
			}
		}

		public long Signature
		{
			get { return Zip64LocalExtendedInfoExtraFieldSignature; }
		}
		
		public void Serialize(Stream outStream, long position)
		{
			if (position != 0)
			{
				outStream.Seek(position, SeekOrigin.Current); 
			}

			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outStream); 

			if (HasZip64ExtSignature)
			{
				writer.Write(Zip64LocalExtendedInfoExtraFieldSignature); 
			}

			writer.Write(crc32); 
			if (zip64) 
			{
				writer.Write(compressedSize);
				writer.Write(uncompressedSize);
			}
			else 
			{				
				// In the 4-byte layout, each size is written as its low four bytes.
				writer.Write((int)compressedSize);
				writer.Write((int)uncompressedSize);
			}
		}

		/// <summary>
		/// With the signature and zip64 set, the size is 4 + 4 + 16 = 24 bytes. With neither, it is
		/// 4 + 8 = 12 bytes.
		/// </summary>
		public int Size()
		{
			int size = 4;		
			if (HasZip64ExtSignature) 
			{
				size += 4; 
			} 
			if (zip64)
			{
				size += 16; 
			}
			else
			{
				size += 8; 
			}			
			return size; 
		}

		public object Clone()
		{
			// Copies both flags, so the clone serializes in the same layout as the original.
			return new Zip64Ext(this.crc32, this.compressedSize, this.uncompressedSize, this.zip64, this.HasZip64ExtSignature); 
		}
	}
	
}
