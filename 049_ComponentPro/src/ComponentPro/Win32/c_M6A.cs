/*
 * Pairs a single byte with a 12-byte c_Q6A record reached through ParagraphHeight.c_MN6, giving 13
 * bytes in all. It can be written to a byte buffer or to a BinaryWriter.
 */
using System;
using System.IO;

namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.5.40 PAP
	/// </summary>
	[CLSCompliant(false)]
	internal class c_M6A : FixedSizeStructure
	{
		#region cLength

		/// <summary>
		/// 1 byte for stc plus the 12 bytes of c_Q6A.
		/// </summary>
		internal const int c_OT5 = 13;

		#endregion
		#region c_stc

		private byte stc;
		private ParagraphHeight grpPrl = new ParagraphHeight();

		#endregion
		#region Constructors

		/// <summary>
		/// c_PAP
		/// </summary>
		internal c_M6A()
		{
		}
		#endregion
		#region c_STC

		/// <summary>
		/// c_STC
		/// </summary>
		internal byte c_YSO
		{
			get { return stc; }
			set { stc = value; }
		}

		#endregion
		#region c_GrpPrl

		/// <summary>
		/// c_GrpPrl
		/// </summary>
		internal ParagraphHeight c_PYL
		{
			get { return grpPrl; }
		}

		#endregion
		#region cLength

		/// <summary>
		/// cLength
		/// </summary>
		internal override int c_QYB
		{
			get { return c_OT5; }
		}

		#endregion
		#region c_ZCC

		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			stc = arrData[iOffset];
			iOffset++;
			// The nested record starts one byte after the start of this one.
			grpPrl.c_MN6.c_ZCC(arrData, iOffset);
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			arrData[iOffset] = stc;
			iOffset++;

			// Adds 1 for the stc byte to the count that grpPrl reports.
			return grpPrl.c_CBC(arrData, iOffset) + 1;
		} // end of CBC

		#endregion
		#region c_CBC

		/// <summary>
		/// Writes stc, then the c_Q6A fields as uint, int and int, which BinaryWriter stores
		/// little-endian as 1 + 4 + 4 + 4 = 13 bytes.
		/// </summary>
		internal void c_CBC(BinaryWriter writer)
		{
			writer.Write(stc);
			c_Q6A p = grpPrl.c_MN6;
			writer.Write(p.c_XFB);
			writer.Write(p.c_VQH);
			writer.Write(p.c_PYL);
		} // end of c_CBC

		#endregion
	}
}
