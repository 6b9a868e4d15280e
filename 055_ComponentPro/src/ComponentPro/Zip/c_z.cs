using System.IO;

namespace ComponentPro.Zip
{
	/// <summary>
	/// Fixed-size header record of 50 bytes.
	/// </summary>
	internal class c_z
	{
		/// <summary>
		/// Volume Label
		/// </summary>
		public byte[] VolumeLabel = new byte[16];

		/// <summary>
		/// Timedate
		/// </summary>
		public int TimeDate0;
		/// <summary>
		/// Timedate
		/// </summary>
		public int TimeDate1;
		/// <summary>
		/// Timedate
		/// </summary>
		public int TimeDate2;
		/// <summary>
		/// Timedate
		/// </summary>
		public uint TimeDate3;
		/// <summary>
		/// System type
		/// </summary>
		public int SysType;

		/// <summary>
		/// Sign1
		/// </summary>
		public byte Sign1;
		/// <summary>
		/// Sign2
		/// </summary>
		public byte Sign2;

		/// <summary>
		/// Section padding
		/// </summary>
		public ushort SectionPadding;
		/// <summary>
		/// Actual value
		/// </summary>
		public uint ActualValue;
		/// <summary>
		/// Resv 
		/// </summary>
		public ushort Resv;
		/// <summary>
		/// Block2
		/// </summary>
		public int Block2;

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void Reset()
		{
			// VolumeLabel gets a new 16-byte array rather than being cleared, so an array handed
			// out earlier keeps its contents.
			VolumeLabel = new byte[16];
			TimeDate0 = 0;
			TimeDate1 = 0;
			TimeDate2 = 0;
			TimeDate3 = 0;
			SysType = 0;
			Sign1 = 0;
			Sign2 = 0;
			SectionPadding = 0;
			ActualValue = 0;
			Resv = 0;
			Block2 = 0;
		}

		/// <summary>
		/// Gets the length.
		/// </summary>
		/// <returns></returns>
		public static int GetLength()
		{
			// 4 × 4 (time/date values) + 4 (SysType) + 1 + 1 + 2 + 4 + 16 + 2 + 4 = 50.
			return 50;
		}

		/// <summary>
		/// To byte array.
		/// </summary>
		/// <returns></returns>
		public byte[] ToByteArray()
		{
			byte[] buffer = new byte[GetLength()];
			MemoryStream ms = new MemoryStream(buffer);
			BinaryWriter bw = new BinaryWriter(ms);

			// The byte order differs from the field declaration order, and Read uses this same
			// order. VolumeLabel must be exactly 16 bytes: a longer one overruns the fixed buffer
			// and throws, and a shorter one shifts the fields after it.
			bw.Write(TimeDate0);
			bw.Write(TimeDate1);
			bw.Write(TimeDate2);
			bw.Write(TimeDate3);
			bw.Write(SysType);
			bw.Write(Sign1);
			bw.Write(Sign2);
			bw.Write(Resv);
			bw.Write(ActualValue);
			bw.Write(VolumeLabel);
			bw.Write(SectionPadding);
			bw.Write(Block2);

			return buffer;
		}

		/// <summary>
		/// Reads the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="index">The index.</param>
		public void Read(byte[] buffer, uint index)
		{
			MemoryStream ms = new MemoryStream(buffer);
			// Needs 50 bytes from index. On a shorter buffer, BinaryReader throws
			// EndOfStreamException.
			ms.Position = index;
			BinaryReader br = new BinaryReader(ms);

			TimeDate0 = br.ReadInt32();
			TimeDate1 = br.ReadInt32();
			TimeDate2 = br.ReadInt32();
			TimeDate3 = br.ReadUInt32();
			SysType = br.ReadInt32();
			Sign1 = br.ReadByte();
			Sign2 = br.ReadByte();
			Resv = br.ReadUInt16();
			ActualValue = br.ReadUInt32();
			VolumeLabel = br.ReadBytes(16);
			SectionPadding = br.ReadUInt16();
			Block2 = br.ReadInt32();
		}
	}
}
