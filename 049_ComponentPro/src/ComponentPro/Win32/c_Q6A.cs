/*
 * Holds a 12-byte record of one unsigned and two signed 32-bit fields, read by c_ZCC and written
 * by c_CBC in the same order; c_M6A embeds it after its one-byte field.
 */
using System;

namespace ComponentPro.Win32
{
	[CLSCompliant(false)]
	internal class c_Q6A : FixedSizeStructure
	{
		#region cLength

		private const int cLength = 12;

		#endregion

		internal uint c_XFB;
		internal int c_VQH;
		internal int c_PYL;

		#region cLength

		/// <summary>
		/// cLength - Data size
		/// </summary>
		internal override int c_QYB
		{
			get { return cLength; }
		}

		#endregion
		#region c_ZCC

		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			c_XFB = ReadUInt32(arrData, ref iOffset);
			c_VQH = c_SKE(arrData, ref iOffset);
			c_PYL = c_SKE(arrData, ref iOffset);
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			WriteUInt32(arrData, ref iOffset, c_XFB);
			c_KRC(arrData, ref iOffset, c_VQH);
			c_KRC(arrData, ref iOffset, c_PYL);

			// Returns the fixed 12 whatever the offset.
			return cLength;
		} // end of CBC

		#endregion
	}
}
