/*
 * Keeps paragraph line spacing as a signed 16-bit height and a multiple flag, with the rule
 * carried in the sign: a negative height means Exactly, and a non-negative one means AtLeast
 * unless the flag is set.
 */
using System;
using System;
using System.Collections.Generic;
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;
namespace ComponentPro.Word
{
	internal class LineSpacingDescriptor
	{
		Int16 _height;

		/// Gets or sets the value of the line height for paragraphs.
		internal Int16 Height
		{
			get { return _height; }
			// The stored sign follows the current rule, so Rule should be set before Height; under
			// Exactly, setting 240 stores -240.
			set
			{
				switch (Rule)
				{
					case LineSpacingRule.Multiple:
					case LineSpacingRule.AtLeast: _height = value; break;
					case LineSpacingRule.Exactly: _height = ((Int16)(-value)); break;
					default: throw new Exception("Trying to set unsupported line spacing rule.");
				}
			}
		}
		bool _isMultiple;
		/// Gets or sets LineSpacingRule for paragraph.
		internal LineSpacingRule Rule
		{
			get
			{
				if (_isMultiple)
					return LineSpacingRule.Multiple;
				if (_height < 0)
					return LineSpacingRule.Exactly;

				return LineSpacingRule.AtLeast;
			}
			// Changing the rule only flips the sign of the stored height; its magnitude is kept.
			set
			{
				LineSpacingRule rule = value;

				switch (rule)
				{
					case LineSpacingRule.AtLeast:				// Minimum value for line spacing
						_isMultiple = false;
						_height = Math.Abs(_height);
						break;
					case LineSpacingRule.Exactly:				// Exact value for line spacing
						_isMultiple = false;
						_height = (Int16)(-Math.Abs(_height));
						break;
					case LineSpacingRule.Multiple:               // Multiple value for line spacing
						_isMultiple = true;
						_height = Math.Abs(_height);
						break;
					default: break;
				}
			}
		}

		internal LineSpacingDescriptor()
		{ }

		internal LineSpacingDescriptor(byte[] data)
		{
			Read(data);
		}

		/// <summary>
		/// Needs at least 4 bytes; any nonzero second word marks multiple spacing.
		/// </summary>
		internal void Read(byte[] data)
		{
			_height = BitConverter.ToInt16(data, 0);
			_isMultiple = (BitConverter.ToInt16(data, 2) != 0);
		}

		internal byte[] Write()
		{
			byte[] data = new byte[4];

			BitConverter.GetBytes(_height).CopyTo(data, 0);
			// Byte 3 stays zero, so the flag is written as the word 1 or 0.
			data[2] = _isMultiple ? (byte)1 : (byte)0;

			return data;
		}
	}
}
