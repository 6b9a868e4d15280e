/*
 * Represents a fixed 512-byte block: 511 raw bytes followed by one single byte. It can be filled
 * from a stream or a byte buffer and written to a byte buffer or a stream, always in that order.
 */
using System;
using System.IO;

namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.2.10 SttbAssoc
	/// </summary>
	internal class c_P6A : FixedSizeStructure
	{
		#region cLength

		internal const int c_OT5 = 512;

		#endregion
		#region c_ExtendedUsed

		private byte extendedUsed;

		#endregion
		#region c_ExtraBytes

		/// <summary>
		/// Exposed as is by c_VW5, so callers can change the bytes in place.
		/// </summary>
		private byte[] extraBytes = new byte[511];

		#endregion
		#region Constructors

		internal c_P6A()
		{
		}

		internal c_P6A(Stream stream)
		{
			stream.Read(extraBytes, 0, 511);
			extendedUsed = (byte)stream.ReadByte();
		}
		#endregion
		#region c_ExtraBytes

		/// <summary>
		/// c_ExtraBytes
		/// </summary>
		internal byte[] c_VW5
		{
			get { return extraBytes; }
		}

		#endregion
		#region c_ExtendedUsed

		/// <summary>
		/// c_ExtendedUsed
		/// </summary>
		internal byte c_WLC
		{
			get { return extendedUsed; }
			set
			{
				if (extendedUsed != value)
				{
					extendedUsed = value;
				}
			}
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
			// Reads as many bytes as the current extraBytes holds, 511 for a new instance.
			extraBytes = c_VHE(arrData, extraBytes.Length, ref iOffset);
			extendedUsed = arrData[iOffset];
			iOffset++;
		} // end of ZCC

		#endregion
		#region CBC

		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			if (arrData == null)
			{
				throw new ArgumentNullException("arrData");
			}

			// Rejects a negative offset or one where the 512 bytes would run past the end, e.g. a
			// 600-byte buffer accepts offsets 0 to 88.
			if (iOffset < 0 || iOffset + c_OT5 > arrData.Length)
			{
				throw new ArgumentOutOfRangeException("iOffset");
			}

			// write the buffer.
			extraBytes.CopyTo(arrData, iOffset);
			iOffset += extraBytes.Length;

			// write the c_ExtendedUsed.
			arrData[iOffset] = extendedUsed;

			// Returns the size of the record, whatever the starting offset.
			return c_OT5;
		} // end of CBC

		#endregion
		#region c_CBC

		internal int c_CBC(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			stream.Write(extraBytes, 0, extraBytes.Length);
			stream.WriteByte(extendedUsed);

			// Returns the stream position after writing, not the byte count, e.g. a stream at
			// position 100 returns 612.
			return (int)stream.Position;
		} // end of c_CBC

		#endregion
	}
}
