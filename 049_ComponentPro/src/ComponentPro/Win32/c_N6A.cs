/*
 * Holds a fixed 34-byte record of fifteen integer fields of 1, 2 and 4 bytes. c_ZCC reads them
 * from a buffer at an offset and c_CBC writes them back in exactly the same order and widths, so
 * any field added, removed or reordered must be changed in both methods and in c_PX6.
 */
using System;

namespace ComponentPro.Win32
{
	/// <summary>
	///  Represent the annotation of every SED record of plcfSed every time we meet a SectionProperties in Tabel stream.
	/// ECMA-376 Part 4 - 2.2.9 SepxInPlcf
	/// </summary>
	[CLSCompliant(false)]
	internal class c_N6A : FixedSizeStructure
	{
		#region cLength

		/// <summary>
		/// Sum of the field widths: seven 2-byte fields make 14, the 4-byte c_V65 brings it to 18,
		/// two single bytes to 20, two 2-byte fields to 24, two 4-byte fields to 32, and the last
		/// 2-byte field to 34.
		/// </summary>
		internal const int c_PX6 = 34;

		#endregion
		#region c_FConnected

		internal ushort c_D65;

		#endregion
		#region c_FileNameFlag

		internal ushort c_E65;
		#endregion
		#region c_FGrows

		internal ushort c_F65;
		#endregion
		#region c_ExternalFlag

		internal ushort c_KFH;
		#endregion
		#region c_FHighlight

		/// <summary>
		/// The only signed 16-bit field, read with c_UKE and written with c_TKE instead of the
		/// unsigned helpers.
		/// </summary>
		internal short c_G65;
		#endregion
		#region c_FHasBeenFormat

		internal ushort c_J65;
		#endregion
		#region c_FCacheOpened

		internal ushort c_U65;
		#endregion
		#region c_Ftr

		/// <summary>
		/// Signed 32-bit field, read with c_SKE and written with c_KRC.
		/// </summary>
		internal int c_V65;
		#endregion
		#region c_lTagInfo

		internal byte c_W65;
		#endregion
		#region c_FSpecialInfo

		internal byte c_Y65;
		#endregion
		#region c_Format

		internal ushort c_E75;
		#endregion
		#region c_FrmRev

		internal ushort c_F75;
		#endregion
		#region c_lStartingAnnoNumber

		internal uint c_G75;
		#endregion
		#region c_lStartingFtnNumber

		internal uint c_H75;
		#endregion
		#region c_FFlipOddPages

		internal ushort c_J75;

		#endregion

		#region cLength

		/// <summary>
		/// cLength - Data size
		/// </summary>
		internal override int c_QYB
		{
			get { return c_PX6; }
		}

		#endregion
		#region c_ZCC

		/// <summary>
		/// No bounds check here; arrData must hold 34 bytes from iOffset.
		/// </summary>
		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			c_D65 = ReadUInt16(arrData, ref iOffset);
			c_E65 = ReadUInt16(arrData, ref iOffset);
			c_F65 = ReadUInt16(arrData, ref iOffset);
			c_KFH = ReadUInt16(arrData, ref iOffset);
			c_G65 = c_UKE(arrData, ref iOffset);
			c_J65 = ReadUInt16(arrData, ref iOffset);
			c_U65 = ReadUInt16(arrData, ref iOffset);
			c_V65 = c_SKE(arrData, ref iOffset);
			c_W65 = arrData[iOffset];
			iOffset++;
			c_Y65 = arrData[iOffset];
			iOffset++;
			c_E75 = ReadUInt16(arrData, ref iOffset);
			c_F75 = ReadUInt16(arrData, ref iOffset);
			c_G75 = ReadUInt32(arrData, ref iOffset);
			c_H75 = ReadUInt32(arrData, ref iOffset);
			c_J75 = ReadUInt16(arrData, ref iOffset);
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			WriteUInt16(arrData, ref iOffset, c_D65);
			WriteUInt16(arrData, ref iOffset, c_E65);
			WriteUInt16(arrData, ref iOffset, c_F65);
			WriteUInt16(arrData, ref iOffset, c_KFH);
			c_TKE(arrData, ref iOffset, c_G65);
			WriteUInt16(arrData, ref iOffset, c_J65);
			WriteUInt16(arrData, ref iOffset, c_U65);
			c_KRC(arrData, ref iOffset, c_V65);
			arrData[iOffset] = c_W65;
			iOffset++;
			arrData[iOffset] = c_Y65;
			iOffset++;
			WriteUInt16(arrData, ref iOffset, c_E75);
			WriteUInt16(arrData, ref iOffset, c_F75);
			WriteUInt32(arrData, ref iOffset, c_G75);
			WriteUInt32(arrData, ref iOffset, c_H75);
			WriteUInt16(arrData, ref iOffset, c_J75);

			// Returns the fixed record size, not the end offset.
			return c_PX6;
		} // end of CBC

		#endregion
	}
}
