/*
 * Holds a resizable array of 16-bit values, with named properties for the first fourteen
 * positions, and copies it to and from raw byte buffers. c_NDJ or the c_QYB setter replaces the
 * array with a new zero-filled one, c_R7E loads it from bytes, and c_CBC writes it into a caller's
 * buffer. Both copies use Buffer.BlockCopy, so bytes keep their in-memory order with no
 * conversion.
 */
using System;

namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.1.12  CTS
	/// </summary>
	[CLSCompliant(false)]
	internal class c_E6A
	{
		#region cNoDimensions

		/// <summary>
		/// Count of the fixed positions reported by c_WW6; the array itself starts empty and can
		/// have any length.
		/// </summary>
		private const int cNoDimensions = 14;
		
		#endregion
		#region cIndexes

		private const int cIndex0 = 0;
		private const int cIndex1 = 1;
		private const int cIndex2 = 2;
		private const int cIndex3 = 3;
		private const int cIndex4 = 4;
		private const int cIndex5 = 5;
		private const int cIndex6 = 6;
		private const int cIndex7 = 7;
		private const int cIndex8 = 8;
		private const int cIndex9 = 9;
		private const int cIndex10 = 10;
		private const int cIndex11 = 11;
		private const int cIndex12 = 12;
		private const int cIndex13 = 13;

		#endregion
		#region Properties

		internal int c_QYB
		{
			get { return arrValues.Length; }
			set { c_NDJ(value); }
		}

		internal int c_AV6
		{
			// Two bytes per element, e.g. 14 elements give 28 bytes.
			get { return c_QYB * 2; }
		}

		internal int c_WW6
		{
			get { return cNoDimensions; }
		}

		internal short[] c_XW6
		{
			get { return arrValues; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Keeps the caller's array itself, so later changes through either reference are
				// seen by both.
				arrValues = value;
			}
		}

		/// <summary>
		/// The first four positions are read and written as unsigned, reinterpreting the same 16
		/// bits, e.g. a stored -1 reads back as 65535.
		/// </summary>
		internal ushort c_M75
		{
			get { return (ushort)arrValues[0]; }
			set { arrValues[0] = (short)value; }
		}

		internal ushort c_L75 
		{ 
			get { return (ushort)arrValues[1]; }
			set { arrValues[1] = (short)value; }
		}

		internal ushort c_N75 
		{ 
			get { return (ushort)arrValues[2]; }
			set { arrValues[2] = (short)value; }
		}

		internal ushort c_O75 
		{
			get { return (ushort)arrValues[3]; }
			set { arrValues[3] = (short)value; }
		}

		internal short c_P75
		{
			get { return arrValues[4]; }
			set { arrValues[4] = value; }
		}

		internal short c_Q75
		{
			get { return arrValues[5]; }
			set { arrValues[5] = value; }
		}

		internal short c_R75
		{
			get { return arrValues[6]; }
			set { arrValues[6] = value; }
		}

		internal short c_S75
		{
			get { return arrValues[7]; }
			set { arrValues[7] = value; }
		}

		internal short c_T75 
		{ 
			get { return arrValues[8]; }
			set { arrValues[8] = value; }
		}

		internal short c_U75 
		{ 
			get { return arrValues[9]; }
			set { arrValues[9] = value; }
		}

		internal short c_V75 
		{ 
			get { return arrValues[10]; }
			set { arrValues[10] = value; }
		}

		internal short c_W75
		{
			get { return arrValues[11]; }
			set { arrValues[11] = value; }
		}

		internal short c_X75
		{
			get { return arrValues[12]; }
			set { arrValues[12] = value; }
		}

		internal short c_Y75
		{
			get { return arrValues[13]; }
			set { arrValues[13] = value; }
		}

		#endregion

		private short[] arrValues = new short[0];

		public void c_NDJ(int iNewSize)
		{
			if (iNewSize < 0)
			{
				throw new ArgumentOutOfRangeException("iNewSize can't be less than zero.");
			}

			// Replaces the array rather than resizing it, so all previous values are lost and the
			// new elements are zero.
			arrValues = new short[iNewSize];
		}

		public void c_R7E (byte[] arrBuffer)
		{
			if (arrBuffer == null)
			{
				throw new ArgumentNullException("arrBuffer");
			}
			
			// Element count is half the byte count, e.g. 28 bytes give 14 values.
			c_NDJ (arrBuffer.Length / 2);

			Buffer.BlockCopy (arrBuffer, 0, arrValues, 0, arrBuffer.Length);
		}

		public int c_CBC (byte[] arrData, int iOffset)
		{
			if (arrData == null)
			{
				throw new ArgumentNullException("arrData");
			}

			// The offset must point inside arrData even when the array is empty, so an empty
			// arrData is always rejected.
			if (iOffset < 0 || iOffset >= arrData.Length)
			{
				throw new ArgumentOutOfRangeException("iOffset");
			}

			int iSize = arrValues.Length * 2;

			if (iOffset + iSize > arrData.Length)
			{
				throw new ArgumentOutOfRangeException("iOffset");
			}

			Buffer.BlockCopy(arrValues, 0, arrData, iOffset, iSize);

			// Returns the number of bytes written, not the new offset.
			return iSize;
		}
	}
}
