using System;
using System.IO;
using ComponentPro.Zip;


namespace ComponentPro.Compression
{
	/// <summary>
	/// AES encryption extra record, present only if the file is encrypted
	/// </summary>
	/// <remarks>
	/// Contains the vendor version, the vendor ID, the key strength and the actual compression method
	/// </remarks>
	internal class ZipExtraFieldAes : ExtraField
	{
	    /// <summary>
		/// Default constructor
		/// </summary>
	    public ZipExtraFieldAes()
			: this(0,  0, 0)
		{	
		}


	    /// <summary>
		/// Creates a new AES encryption record
		/// </summary>
		/// <param name="vendorVersion">Vendor version</param>
		/// <param name="keyStrength">Key strength (1, 2 or 3)</param>
		/// <param name="compressionMethod">Actual compression method of the data</param>
		public ZipExtraFieldAes(ushort vendorVersion, byte keyStrength, ushort compressionMethod)
		{
			// 0x9901 is the tag that ExtraField.Deserialize and Merge dispatch to this class.
			extraInfoType = 0x9901;
            this.keyStrength = keyStrength;
			// Only strengths 1 to 3 map to a key length. Any other value, including the 0 from the
			// default constructor, leaves keyLength at 0 while keyStrength keeps the value given.
			switch(keyStrength)
			{
				case 1:
					keyLength = 128;
					break;
				case 2:
					keyLength = 192;
					break;
				case 3:
					keyLength = 256;
					break;
			}
			this.vendorVersion = vendorVersion;
			this.compressionMethod = compressionMethod;
		}


        /// <summary>
		/// Reads new instance from stream
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="info">Info</param>
		/// <returns>New instance</returns>
		public static ZipExtraFieldAes Deserialize(Stream stream,  ZipEntry info)
		{
			BinaryReader reader = new BinaryReader(stream);
			
			// Skips the 16-bit data size; the fields that follow are read at fixed widths.
			reader.ReadUInt16();
			ushort vendorVersion = reader.ReadUInt16();
			// Skips the 2-byte vendor ID; Data always writes the fixed vendorId bytes instead.
			reader.ReadUInt16();
			byte keyStrength = reader.ReadByte();
			ushort compressionMethod = reader.ReadUInt16();

			// The entry's algorithm is set by the reader from this field (EncryptorFactory.GetAlgorithm).

            return new ZipExtraFieldAes(vendorVersion, keyStrength, compressionMethod);
		}


    	/// <summary>
		/// Clones this instance
		/// </summary>
		/// <returns>Records clone</returns>
		public override object Clone()
		{
			ZipExtraFieldAes clone = new ZipExtraFieldAes( vendorVersion, keyStrength, compressionMethod);
            clone.size = this.size;
			return clone;
		}
		/// <summary>
		/// Gets or sets the vendor version
		/// </summary>
		public ushort VendorVersion
		{
			get{return vendorVersion;}
			set{vendorVersion = value;}
		}

		/// <summary>
		/// Specifies the encryption's key length
		/// </summary>
		public int KeyLength
		{
			get{return keyLength;}
			set
			{
				keyLength = value;
				// Lengths other than 128, 192 or 256 leave keyStrength unchanged, so the strength
				// written by Data can differ from KeyLength.
				switch(keyLength)
				{
					case 128:
						keyStrength = 1;
						break;
					case 192:
						keyStrength = 2;
						break;
					case 256:
						keyStrength = 3;
						break;
				}
			}
		}

       /// <summary>
		/// Gets or sets the actual compression method of the data
		/// </summary>
		public ushort CompressionMethod
		{
			get{return compressionMethod;}
			set{compressionMethod = value;}
		}

		/// <summary>
		/// Gets header Size
		/// </summary>
		protected override ushort DataSize
		{
			// Must equal the length of Data: 2 (version) + 2 (vendor ID) + 1 (strength) + 2
			// (method) = 7.
			get{ return 7;}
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

				writer.Write(this.vendorVersion);
				writer.Write(this.vendorId);
				writer.Write(this.keyStrength);
				writer.Write(this.compressionMethod);
				
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Vendor version
		/// </summary>
		private UInt16 vendorVersion;

		/// <summary>
		/// Encryption's key length in bits (depending on the key strength)
		/// </summary>
		private int keyLength;

		/// <summary>
		/// Encryption key strength
		/// <code>
		///		0x01	=	128 bit
		///		0x02	=	192 bit
		///		0x03	=	256 bit
		///	</code>
		/// </summary>
		private byte keyStrength;

		/// <summary>
		/// Actual compression method of the data
		/// </summary>
		private ushort compressionMethod;

		/// <summary>
		/// Contains constant data: A & E characters
		/// </summary>
		private readonly byte[] vendorId = new byte[]{65,69};

		
	}
}
