/*
 * Reads and writes a fixed 4-byte record of four single bytes, where the last byte packs a 5-bit
 * value in bits 0–4 and a flag in bit 5. c_ZCC fills the fields from a buffer and c_CBC writes
 * them back in the same order.
 */
using System;

namespace ComponentPro.Win32
{
	/// <summary>
	/// Represent the FibBase structure of WordDocument subStream every time we need to use FibBase.
	/// ECMA-376 Part 4 - 2.2.4 FibBase
	/// </summary>
	[CLSCompliant(false)]
	internal class c_J6A : FixedSizeStructure
	{
		#region cLength

		private const int cLength = 4;

		#endregion
		#region c_SectionMark

		private byte sectionMark;

		#endregion
		#region c_ParagraphMark

		private byte paragraphMark;

		#endregion
		#region c_MarkFollowMask

		private byte markFollowMask;

		#endregion
		#region byteC

		private byte byteC;

		#endregion

		public c_J6A(byte[] arrData, int iOffset)
		{
			c_ZCC(arrData, iOffset);
		}

		public c_J6A()
		{
		}

		#region Properties

		public byte c_HZ3
		{
			get { return sectionMark; }
			set { sectionMark = value; }
		}

		public byte c_RYA
		{
			get { return paragraphMark; }
			set { paragraphMark = value; }
		}

		/// <summary>
		/// Low five bits of byteC. The setter clears bits 0–4, keeping bits 5–7 through mask 224,
		/// then adds the new value, e.g. byteC 0x25 and value 3 give 0x23.
		/// </summary>
		public byte c_ATH
		{
			get { return (byte)(byteC & 31); }
			set
			{
				byte bMark = value;
				byteC &= 224;
				byteC += bMark;
			}
		}

		/// <summary>
		/// Bit 5 of byteC. Setting true on 0x03 clears that bit with mask 223 and adds 32, giving
		/// 0x23.
		/// </summary>
		public bool c_PF1
		{
			get
			{
				byte bRet = (byte)(byteC & 32);
				bRet >>= 5;

				return (bRet == 1);
			}
			set
			{
				byte bMark = (byte)(value ? 1 : 0);
				byteC &= 223;
				bMark <<= 5;
				byteC += bMark;
			}
		}

		public byte c_JZ3
		{
			get { return markFollowMask; }
			set { markFollowMask = value; }
		}

		/// <summary>
		/// True only when the first byte holds 255.
		/// </summary>
		public bool c_V33
		{
			get { return (sectionMark == 255); }
		}

		internal byte c_T33
		{
			get
			{
				return byteC;
			}
			set
			{
				byteC = value;
			}

		}
		#endregion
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
		/// Neither this method nor c_CBC checks bounds; arrData needs four bytes from iOffset.
		/// </summary>
		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			sectionMark = arrData[iOffset];
			paragraphMark = arrData[iOffset + 1];
			markFollowMask = arrData[iOffset + 2];
			byteC = arrData[iOffset + 3];
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			arrData[iOffset] = sectionMark;
			arrData[iOffset + 1] = paragraphMark;
			arrData[iOffset + 2] = markFollowMask;
			arrData[iOffset + 3] = byteC;

			return cLength;
		} // end of CBC

		#endregion
	}
}
