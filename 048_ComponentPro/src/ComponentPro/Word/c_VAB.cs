/*
 * Reads and writes the header stream of an OLE object kept in a compound file, plus two small data
 * holders. OleObjectHeader parses a byte buffer in c_ZCC: four fixed ints first. For types other
 * than 0 and 8 it then reads length-prefixed moniker blocks, a marker, a 16-byte class ID and five
 * trailing ints, throwing InvalidDataException on a wrong version, a nonzero reserved field, a -1
 * marker or an out-of-range length. Writing goes either through c_CBC into a caller's buffer or
 * through the Save overloads, which emit a 20-byte fixed header and, for links, moniker blocks
 * built from the link path. PictureFormatData holds picture adjustment settings, and ByteQuad
 * moves four single bytes to and from a stream.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

using ComponentPro.Word;

using ComponentPro;

namespace ComponentPro.Word
{
	#region OleObjectHeader

	/// <summary>
	/// Parsed or constructed values live in the private fields below, and both the c_CBC and Save
	/// paths write from those same fields.
	/// </summary>
	internal class OleObjectHeader : FixedSizeStructure
	{
		/// <summary>
		/// One moniker block: a class ID followed by raw bytes when parsed, or a path when written
		/// through Save.
		/// </summary>
		class MonikerData : FixedSizeStructure
		{
			internal MonikerData(string path)
			{
				Path = path;
			}
			internal override int c_QYB
			{
				get
				{
					// Size is the raw bytes plus the 16-byte class ID, or 0 before any data
					// exists; the header's writer uses it to step past the block. Example: 30 data
					// bytes give 46.
					return Data == null ? 0 : Data.Length + 16;
				}
			}
			internal override void c_ZCC(byte[] data, int offset)
			{
				Clsid = new ClassId();
				Clsid.c_ZCC(data, offset);
				offset = offset + Clsid.c_QYB;

				// The header always hands this method a buffer sliced to exactly one block,
				// starting at 0, so the remainder after the class ID is the data.
				int dataLength = data.Length - Clsid.c_QYB;
				Data = c_VHE(data, dataLength, ref offset);
			}

			internal override int c_CBC(byte[] data, int offset)
			{
				Clsid.c_CBC(data, offset);
				offset = offset + Clsid.c_QYB;
				c_B05(data, ref offset, Data);
				// Returns 0 rather than a byte count; callers advance their offset with c_QYB
				// instead.
				return 0;
			}

			/// <summary>
			/// Writes a length-prefixed block: a 4-byte total, the 16 bytes of a fresh ClassId, the
			/// path as ASCII, the signature int, then the path as UTF-16. Example: path "a.doc"
			/// gives 16 + 5 + 4 + 10 = 35 as the prefix.
			/// </summary>
			internal void Save(CompoundStorageNode stream, bool useShortPath)
			{
				Clsid = new ClassId();
				byte[] clsidBytes = new byte[16];
				Clsid.c_CBC(clsidBytes, 0);

				ASCIIEncoding ascii = new ASCIIEncoding();
				UnicodeEncoding unicode = new UnicodeEncoding();

				string ansiPath = string.Empty;
				string unicodePath = string.Empty;

				if(useShortPath == true)
				{
					StringBuilder shortPathBuilder = new StringBuilder(255);
					// The Win32 call fills the builder with the short form of the path, limited to
					// the builder's 255-character capacity.
					GetShortPathName(Path, shortPathBuilder, shortPathBuilder.Capacity);
					string shortPath = shortPathBuilder.ToString();
					ansiPath = shortPath;
					unicodePath = shortPath;
				}
				else
				{
					ansiPath = Path;
					unicodePath = Path;
				}

				byte[] ansiBytes = ascii.GetBytes(ansiPath);
				byte[] signatureBytes = System.BitConverter.GetBytes(Signature);
				byte[] unicodeBytes = unicode.GetBytes(unicodePath);

				// The total counts every part except the 4-byte length field itself.
				int totalLength = clsidBytes.Length + ansiBytes.Length + signatureBytes.Length + unicodeBytes.Length;

				int lengthSize = 4;
				stream.Write(System.BitConverter.GetBytes(totalLength), 0, lengthSize);

				stream.Write(clsidBytes, 0, clsidBytes.Length);

				stream.Write(ansiBytes, 0, ansiBytes.Length);
				stream.Write(signatureBytes, 0, signatureBytes.Length);
				stream.Write(unicodeBytes, 0, unicodeBytes.Length);
			}

			private const int DataOffset = 0;

			/// <summary>
			/// Written between the ASCII and UTF-16 copies of the path.
			/// </summary>
			private const int Signature = unchecked ((int)0xdeadffff);
			private const int LengthFieldSize = 4;
			internal OleObjectHeader.ClassId Clsid;
			internal byte[] Data;

			internal string Path;
			[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
			public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);

		}
		/// <summary>
		/// A 16-byte class identifier split into one int, two shorts and one long, read and written
		/// in that order.
		/// </summary>
		class ClassId : FixedSizeStructure
		{
			internal override int c_QYB
			{
				get
				{
					return Size;
				}
			}

			internal ClassId()
			{
			}

			internal override void c_ZCC(byte[] data, int offset)
			{
				Data1 = c_SKE(data, ref offset);
				Data2 = c_UKE(data, ref offset);
				Data3 = c_UKE(data, ref offset);
				Data4 = ReadInt64(data, ref offset);
			}

			internal override int c_CBC(byte[] data, int offset)
			{
				c_KRC(data, ref offset, Data1);
				c_TKE(data, ref offset, Data2);
				c_TKE(data, ref offset, Data3);
				WriteInt64(data, ref offset, Data4);
				// Always reports the fixed 16 bytes, whatever the offset.
				return Size;
			}

			internal const int Size = 16;

			internal int Data1;
			internal short Data2;
			internal short Data3;
			internal long Data4;

		}
		internal override int c_QYB
		{
			get
			{
				// A header built from parameters has size 0 until parsed, so the 20-byte header
				// size is reported instead; after c_ZCC it is the whole stream length.
				if(this.size == 0)
				{
					this.size = HeaderSize;
				}
				return this.size;
			}
		}



		/// <summary>
		/// Reads the whole stream into one buffer and parses it from offset 0, so c_QYB afterwards
		/// reports the stream length.
		/// </summary>
		internal OleObjectHeader(CompoundFileStream stream)
		{
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			this.c_ZCC(data, 0);
		}

		/// <summary>
		/// Builds a header for writing: embedded objects get type 8, links get type 1, class index
		/// 3 and the path that Save later splits.
		/// </summary>
		internal OleObjectHeader(OleLinkType linkType, string path)
		{
			this.linkType = linkType;
			this.version = OleVersion;
			this.reserved = ReservedValue;
			this.classNameLength = 0;

			
			if(linkType == OleLinkType.Embed)
			{
				this.oleType = 8; // OBJ_EMBED = 0x08	
			}
			else
			{
				this.oleType = 1;
				this.linkPath = path;
				this.classIndex = 3; //  ole_class_index.
			}
		}

		internal override void c_ZCC(byte[] data, int offset)
		{
			// The full buffer length, not the bytes consumed, becomes the reported size.
			this.size = data.Length;

			this.version = c_SKE(data, ref offset);
			if(this.version != OleVersion)
			{
				throw new InvalidDataException("OLE stream in not valid");
			}

			this.oleType = c_SKE(data, ref offset); // ole type.
			this.classIndex = c_SKE(data, ref offset);
			this.reserved = c_SKE(data, ref offset); // reserved.
			if(this.reserved != ReservedValue)
			{
				throw new InvalidDataException("OLE stream in not valid");
			}

			// Types 0 and 8 carry only the four fixed ints; any other type continues with the
			// variable part.
			if((this.oleType != 0) && (this.oleType != 8))
			{
				this.classNameLength = c_SKE(data, ref offset); // class name length.
				byte[] classNameBytes;
				if(this.classNameLength != 0)
				{
					// Lengths come from the stream, so each is range-checked before slicing; a
					// class name length of 0 skips the block and leaves className null.
					CheckLength(data, offset, this.classNameLength);
					classNameBytes = c_VHE(data, this.classNameLength, ref offset);
					// On this path linkPath is still its empty default, since only the other
					// constructor sets it; the block's Data comes from the slice.
					this.className = new MonikerData(this.linkPath);
					this.className.c_ZCC(classNameBytes, 0);
				}

				this.topicNameLength = c_SKE(data, ref offset); // topic name length.
				byte[] topicNameBytes;
				if(this.topicNameLength != 0)
				{
					CheckLength(data, offset, this.topicNameLength);
					topicNameBytes = c_VHE(data, this.topicNameLength, ref offset);
					this.topicName = new MonikerData(this.linkPath);
					this.topicName.c_ZCC(topicNameBytes, 0);
				}

				this.itemNameLength = c_SKE(data, ref offset); // item name length.
				byte[] itemNameBytes;
				// Unlike the class and topic names, the item name block has no zero-length skip
				// and is always read.
				CheckLength(data, offset, this.itemNameLength);
				itemNameBytes= c_VHE(data, this.itemNameLength, ref offset);
				this.itemName = new MonikerData(this.linkPath);
				this.itemName.c_ZCC(itemNameBytes, 0);

				this.clsidMarker = c_SKE(data, ref offset);
				// A marker of -1 is rejected; any other value is followed by a 16-byte class ID.
				if(this.clsidMarker == InvalidClsid)
				{
					throw new InvalidDataException("OLE stream in not valid");
				}
				byte[] clsidBytes;
				CheckLength(data, offset, 16);
				clsidBytes= c_VHE(data, 16, ref offset);
				this.clsid = new ClassId();
				this.clsid.c_ZCC(clsidBytes, 0);

				this.readOnlyState = c_SKE(data, ref offset); // readOnlyState
				this.staticDisplayState = c_SKE(data, ref offset); // staticDisplayState
				this.updateMode = c_SKE(data, ref offset); // updateMode
				this.scaleX = c_SKE(data, ref offset); // scaleX
				this.scaleY = c_SKE(data, ref offset); // scaleY
			}
			return;
		}


		internal override int c_CBC(byte[] data, int offset)
		{
			c_KRC(data, ref offset, this.version);
			c_KRC(data, ref offset, this.oleType); // ole type.
			c_KRC(data, ref offset, this.classIndex);
			c_KRC(data, ref offset, this.reserved); // reserved.
			// Types 0 and 8 stop here. data must be large enough for every field that follows, and
			// the return value is the buffer length, not the bytes written.
			if((this.oleType == 0) || (this.oleType == EmbeddedType)) // == 0x00, no different info.
			{
				return data.Length;
			}
			// Mirrors c_ZCC: each length precedes its block and zero-length class or topic blocks
			// are skipped, so itemName and clsid must already be set, as parsing a non-0, non-8
			// type does.
			c_KRC(data, ref offset, this.classNameLength);
			if(this.classNameLength != 0)
			{
				this.className.c_CBC(data, offset);
				offset = offset + this.className.c_QYB;
			}

			c_KRC(data, ref offset, this.topicNameLength);
			if(this.topicNameLength != 0)
			{
				this.topicName.c_CBC(data, offset);
				offset = offset + this.topicName.c_QYB;
			}

			c_KRC(data, ref offset, this.itemNameLength);
			this.itemName.c_CBC(data, offset);
			offset = offset + this.itemName.c_QYB;

			c_KRC(data, ref offset, this.clsidMarker);
			this.clsid.c_CBC(data, offset);
			offset = offset + this.clsid.c_QYB;

			c_KRC(data, ref offset, this.readOnlyState);
			c_KRC(data, ref offset, this.staticDisplayState);
			c_KRC(data, ref offset, this.updateMode);
			c_KRC(data, ref offset, this.scaleX);
			c_KRC(data, ref offset, this.scaleY);

			return data.Length;
		}

		/// <summary>
		/// Writes the 20-byte fixed header only for embedded objects; for a link nothing reaches
		/// this stream.
		/// </summary>
		internal void Save(CompoundFileStream stream)
		{
			int offset = 0;
			byte[] data = new byte[HeaderSize];

			c_KRC(data, ref offset, this.version);
			c_KRC(data, ref offset, this.oleType); // ole type.
			c_KRC(data, ref offset, this.classIndex);
			c_KRC(data, ref offset, this.reserved); // reserved.
			
			if(this.linkType == OleLinkType.Embed)
			{
                c_KRC(data, ref offset, this.classNameLength);
				stream.Write(data, 0, data.Length);
			}
		}
		
		/// <summary>
		/// Writes the fixed header for both kinds; links then get 4 zero bytes, a topic moniker, an
		/// item moniker, 16 zero bytes in the class ID position and 20 more zero bytes.
		/// </summary>
		internal void Save(CompoundStorageNode stream)
		{
			int offset = 0;
			byte[] data = new byte[HeaderSize];

			c_KRC(data, ref offset, this.version);
			c_KRC(data, ref offset, this.oleType); // ole type.
			c_KRC(data, ref offset, this.classIndex);
			c_KRC(data, ref offset, this.reserved); // reserved.

			c_KRC(data, ref offset, this.classNameLength);
			stream.Write(data, 0, data.Length);

			if(this.linkType == OleLinkType.Link)
			{
				int paddingSize = 4;
				WritePadding(stream, paddingSize);

				// The topic is the last backslash-separated part, e.g. "C:\docs\a.doc" gives
				// "a.doc"; a path with no backslash is used whole.
				string[] pathParts = this.linkPath.Split(new char[] {'\\'});
				string fileName = pathParts[pathParts.Length - 1];
				topicName = new MonikerData(fileName);
				topicName.Save(stream, false);

				itemName = new MonikerData(this.linkPath);
				// The item moniker is written with the short form of the full path, the topic with
				// the plain file name.
				itemName.Save(stream, true);

				WritePadding(stream, 16);
				WritePadding(stream, paddingSize);
				WritePadding(stream, paddingSize);
				WritePadding(stream, paddingSize);
				WritePadding(stream, paddingSize);

				WritePadding(stream, paddingSize);
			}
		}

		private static void CheckLength(byte[] data, int offset, int length)
		{
			// Comparing against data.Length - offset avoids overflow that offset + length could
			// hit; e.g. offset 10 and length 8 in a 16-byte buffer fail.
			if(length < 0 || offset < 0 || offset > data.Length || length > data.Length - offset)
			{
				throw new InvalidDataException("OLE stream in not valid");
			}
		}

		private void WritePadding(CompoundStorageNode stream, int count)
		{
			byte[] data = new byte[count];
			stream.Write(data, 0, count);
		}

		/// <summary>
		/// Writes a 4-byte ASCII byte count and then the bytes; an empty string writes only the
		/// count.
		/// </summary>
		private void WriteAnsiString(CompoundStorageNode stream, string text)
		{
			byte[] data = new byte[4];
			ASCIIEncoding ascii = new ASCIIEncoding();
			int offset = 0;
			byte[] textBytes = ascii.GetBytes(text);
			c_KRC(data, ref offset, textBytes.Length);

			stream.Write(data, 0, data.Length);
			if(textBytes.Length > 0)
			{
				stream.Write(textBytes, 0, textBytes.Length);
			}
		}

		private int size;

		private int version;
		private int oleType;
		private int classIndex;
		private int reserved; // 0x00000000

		private int classNameLength; // class name length.
		private MonikerData className; // class name.

		private int topicNameLength; // topic name length.
		private MonikerData topicName; // topic name.

		private int itemNameLength; // item name length.
		private MonikerData itemName; // item name.

		private int clsidMarker;
		private ClassId clsid; // clsidValue;

		private int readOnlyState; // readOnlyState
		private int staticDisplayState; // staticDisplayState
		private int updateMode; // updateMode
		private int scaleX; // scaleX
		private int scaleY; // scaleY

		private string linkPath = String.Empty;
		private OleLinkType linkType;

		private const int OleVersion = 0x02000001;
		private const int ReservedValue = 0x00000000;

		/// <summary>
		/// Room for five 4-byte ints: version, type, class index, reserved and class name length.
		/// </summary>
		private const int HeaderSize = 20;
		private const int InvalidClsid = -1;
		private const int EmbeddedType = 8;
		private const int LinkedType = 1;
	}
	#endregion

	#region PictureFormatData
	/// <summary>
	/// Holds picture settings; brightness and contrast start at 50, color at its default value and
	/// description at null.
	/// </summary>
	[System.CLSCompliant(false)]
	internal class PictureFormatData : c_U7A
	{
		#region PictureFormatData()
		internal PictureFormatData()
		{
		}
		#endregion
		#region Brightness, Contrast, Color, Description

		internal float Brightness
		{
			get { return this.brightness; }
			set	{ this.brightness = value; }
		}
		private float brightness = 50.0F;

		internal float Contrast
		{
			get { return this.contrast; }
			set	{ this.contrast = value; }
		}
		private float contrast = 50.0F;

		internal PictureColor Color
		{
			get { return this.color; }
			set	{ this.color = value; }
		}
		private PictureColor color;

		internal string Description
		{
			get { return this.description; }
			set	{ this.description = value; }
		}
		private string description;

		#endregion
	}
	#endregion

	#region ByteQuad
	/// <summary>
	/// Four values held as long but moved as one byte each, always in the order 1, 2, 3, 4.
	/// </summary>
	internal class ByteQuad : BinaryRecord
	{
		#region Constructors

		public ByteQuad()
		{
		}
		#endregion

		#region Value1, Value3, Value2, Value4
		public long Value1
		{
			get 
			{
				return value1;
			}
			set 
			{
				value1 = value;
			}
		}

		public long Value3
		{
			get 
			{
				return value3;
			}
			set 
			{
				value3 = value;
			}
		}

		public long Value2
		{
			get 
			{
				return value2;
			}
			set 
			{
				value2 = value;
			}
		}

		public long Value4
		{
			get 
			{
				return value4;
			}
			set 
			{
				value4 = value;
			}
		}

		#endregion


		public void Read(System.IO.Stream stream)
		{
			// Stream.ReadByte returns -1 at end of stream, so a short stream leaves -1 in the
			// values not reached.
			value1 = stream.ReadByte();
			value2 = stream.ReadByte();
			value3 = stream.ReadByte();
			value4 = stream.ReadByte();
		}

		public void Write(System.IO.Stream stream)
		{
			// Each cast keeps only the low 8 bits, e.g. 300 is written as 44 and -1 as 255.
			stream.WriteByte((byte)value1);
			stream.WriteByte((byte)value2);
			stream.WriteByte((byte)value3);
			stream.WriteByte((byte)value4);
		}

		private long value1;
		private long value3;
		private long value2;
		private long value4;

	}

	#endregion
}
