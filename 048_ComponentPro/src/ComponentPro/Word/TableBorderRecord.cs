/*
 * Holds a table border record's X and Y offsets, visibility flag, color, spacing and a reserved
 * value, and moves them to and from a stream through the BinaryRecord helpers. Read and Write
 * handle the six fields in the same order, and the stream position must sit at the start of the
 * record.
 */
using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// Stores table borders information.
	/// </summary>
	[CLSCompliant(false)]
	internal class TableBorderRecord : BinaryRecord
	{
		int offsetX = 0;
		int offsetY = 0;
		bool isVisible;
		uint borderColor = 0; 
		int spacing = 0;
		/// <summary>
		/// Has no property; it is kept so that Write emits the same value that Read took in.
		/// </summary>
		int reserved = 0;

		internal int OffsetX
		{
			get
			{
				return offsetX;
			}
			set
			{
				offsetX = value;
			}
		}

		internal int OffsetY
		{
			get
			{
				return offsetY;
			}
			set
			{
				offsetY = value;
			}
		}

		internal bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		internal int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
			}
		}

		internal uint BorderColor 
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
			}
		}

		internal TableBorderRecord()
		{
		}

		internal TableBorderRecord(Stream stream)
		{
			Read(stream);
		}
		internal void Read (Stream stream)
		{
			offsetX = c_SKE(stream);
			offsetY = c_SKE(stream);
			// Only a stored value of exactly 1 counts as visible; any other value reads as hidden.
			isVisible = c_UKE(stream) == 1 ? true : false;
			borderColor = ReadUInt32(stream);
			spacing = c_SKE(stream);
			reserved = c_SKE(stream);
		}

		internal void Write (Stream stream)
		{
			c_KRC(stream, offsetX);
			c_KRC(stream, offsetY);
			if (isVisible)
			{
				c_TKE(stream, 1);
			}
			else
			{
				c_TKE(stream, 0);
			}
			// The unsigned color is cast to int for writing; in an unchecked context values above
			// int.MaxValue keep their bit pattern.
			c_KRC(stream, (int)borderColor);
			c_KRC(stream,spacing);
			c_KRC(stream, reserved);
		}

		internal static int DefaultSize = 22;
	}
}
