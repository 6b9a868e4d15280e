/*
 * Stores a paragraph's line spacing as a signed 16-bit value plus a multiple flag, where a
 * negative value means the Exactly rule, and converts it to and from a 4-byte form.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace ComponentPro.Word
{
	internal class LineSpacing
	{
		private Int16 spacing;
		private bool isMultiple;

		internal Int16 Spacing
		{
			get { return spacing; }
			set
			{
				// The sign comes from the current rule, so set Rule before Spacing: under Exactly,
				// 240 is stored as -240.
				switch (Rule)
				{
					case LineSpacingRule.Multiple:
					case LineSpacingRule.AtLeast:
						{
							spacing = value;
						} break;
					case LineSpacingRule.Exactly:
						{
							spacing = (short)(-value);
						} break;
					default:
						throw new Exception("Trying to set unsupported line spacing rule.");
				}
			}
		}

		internal LineSpacingRule Rule
		{
			get
			{
				// A zero spacing with the flag clear reads as AtLeast, even after Rule was set to
				// Exactly.
				if (isMultiple)
					return LineSpacingRule.Multiple;
				else if (spacing < 0)
					return LineSpacingRule.Exactly;
				else
					return LineSpacingRule.AtLeast;
			}
			set
			{
				switch (value)
				{
					case LineSpacingRule.AtLeast:
						isMultiple = false; spacing = Math.Abs(spacing); break;
					case LineSpacingRule.Exactly:
						isMultiple = false; spacing = (short)-Math.Abs(spacing); break;
					case LineSpacingRule.Multiple:
						isMultiple = true; spacing = Math.Abs(spacing); break;
				}
			}
		}

		internal LineSpacing()
		{
		}

		internal LineSpacing(byte[] data)
		{
			Load(data);
		}

		internal void Load(byte[] data)
		{
			spacing = BitConverter.ToInt16(data, 0);
			isMultiple = BitConverter.ToInt16(data, 2) != 0;
		}

		internal byte[] ToBytes()
		{
			byte[] bytes = new byte[4];
			BitConverter.GetBytes(spacing).CopyTo(bytes, 0);
			bytes[2] = isMultiple ? (byte)0x01 : (byte)0x00;
			return bytes;
		}
	}

}
