using System;

namespace ComponentPro.Win32
{
	/// <summary>
	/// Compact Fib version of rgfclcb97 structure in Table stream every time we meet a Fib. 
	/// ECMA-376 Part 4 - 2.2.5 FibRgFcLcb
	/// </summary>
	[CLSCompliant(false)]
	internal class c_K6A : FixedSizeStructure
	{
		#region cLength

		private const int cLength = 6;

		#endregion

		internal short c_QT5;
		internal short c_RT5;
		internal short c_TT5;
		internal byte c_VT5;
		internal byte c_XFB;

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

		/// <summary>
		/// Layout is two 2-byte values then two single bytes, 6 bytes in all, matching cLength.
		/// </summary>
		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			c_RT5 = c_UKE(arrData, ref iOffset);
			c_TT5 = c_UKE(arrData, ref iOffset);
			c_VT5 = arrData[iOffset];
			iOffset++;
			c_XFB = arrData[iOffset];
			iOffset++;
		} // end of ZCC

		#endregion
		#region CBC

		/// <summary>
		/// Writes in the same order as c_ZCC, so a read followed by a write reproduces the six
		/// bytes. Returns cLength whatever the offset.
		/// </summary>
		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			c_TKE(arrData, ref iOffset, c_RT5);
			c_TKE(arrData, ref iOffset, c_TT5);
			arrData[iOffset] = c_VT5;
			iOffset++;
			arrData[iOffset] = c_XFB;
			iOffset++;

			return cLength;
		} // end of CBC

		#endregion
	}
}
