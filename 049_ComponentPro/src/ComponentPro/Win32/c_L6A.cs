/*
 * Represents a fixed 40-byte record: two single bytes, a 16-bit value, two more single bytes, then
 * two blocks of 10 and 24 bytes kept as raw arrays. c_ZCC reads the fields from a buffer in that
 * order and c_CBC writes them in the same order, so the two methods must change together.
 */
using System;

namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.9.128 FSPA
	/// </summary>
	[CLSCompliant(false)]
	internal class c_L6A : FixedSizeStructure
	{
		#region cLen

		/// <summary>
		/// Sum of the field sizes, 1 + 1 + 2 + 1 + 1 + 10 + 24 = 40.
		/// </summary>
		private const int cLen = 40;

		#endregion
		#region Constructors

		public c_L6A()
		{
		}
		
		#endregion

		/// <summary>
		/// Lengths of the two trailing blocks that c_ZCC reads into arrExtra1 and arrExtra2.
		/// </summary>
		private const int cLen1 = 10;
		private const int cLen2 = 24;
		/// <summary>
		/// Shape ID
		/// </summary>
		private byte shapeId;
		/// <summary>
		/// Shape Type
		/// </summary>
		private byte shapeType;
		/// <summary>
		/// Rectangle left
		/// </summary>
		private short left;
		/// <summary>
		/// Rectangle top
		/// </summary>
		private byte top;
		/// <summary>
		/// Rectangle width
		/// </summary>
		private byte width;

		#region Properties

		internal byte c_CJ6
		{
			get { return shapeId; }
			set
			{
				if (value != shapeId)
				{
					shapeId = value;
				}
			}
		}

		internal byte c_XFB
		{
			get { return shapeType; }
			set
			{
				if (value != shapeType)
				{
					shapeType = value;
				}
			}
		}

		internal short c_NCE
		{
			get { return left; }
			set
			{
				if (value != left)
				{
					left = value;
				}
			}
		}

		internal byte c_FJ6
		{
			get { return top; }
			set
			{
				if (value != top)
				{
					top = value;
				}
			}
		}

		internal byte c_LJ6
		{
			get { return width; }
			set
			{
				if (value != width)
				{
					width = value;
				}
			}
		}
		#endregion
		#region arrExtra1

		private byte[] arrExtra1 = new byte[10];

		#endregion
		#region arrExtra2

		private byte[] arrExtra2 = new byte[24];

		#endregion
		#region cLen

		/// <summary>
		/// cLen - Data size
		/// </summary>
		internal override int c_QYB
		{
			get { return cLen; }
		}

		#endregion
		#region c_ZCC

		internal override void c_ZCC(byte[] arrData, int iOffset)
		{
			shapeId = arrData[iOffset];
			iOffset++;
			shapeType = arrData[iOffset];
			iOffset++;
			left = c_UKE(arrData, ref iOffset);
			top = arrData[iOffset];
			iOffset++;
			width = arrData[iOffset];
			iOffset++;
			// The block arrays are replaced with what c_VHE returns, not filled in place.
			arrExtra1 = c_VHE(arrData, cLen1, ref iOffset);
			arrExtra2 = c_VHE(arrData, cLen2, ref iOffset);
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			arrData[iOffset] = shapeId;
			iOffset++;
			arrData[iOffset] = shapeType;
			iOffset++;
			c_TKE(arrData, ref iOffset, left);
			arrData[iOffset] = top;
			iOffset++;
			arrData[iOffset] = width;
			iOffset++;
			c_B05(arrData, ref iOffset, arrExtra1);
			c_B05(arrData, ref iOffset, arrExtra2);

			// Returns the fixed 40 regardless of iOffset, not the end position.
			return cLen;
		} // end of CBC

		#endregion
	}
}
