using System;
using ComponentPro.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents word column definitions.
	/// </summary>
	[CLSCompliant(false)]
	internal class ColumnDefinition
	{
		byte columnCount;
		short[] columnNumbers = new short[0];
		byte[] data;
		byte widthCount;
		short[] widths = new short[0];
		c_C7A[] settings = new c_C7A[0];
		int widthsSize;

		internal byte ColumnCount
		{
			get
			{
				return columnCount;
			}
		}

		internal short[] ColumnNumbers
		{
			get
			{
				return columnNumbers;
			}
		}

		internal short[] Widths
		{
			get
			{
				return widths;
			}
			set
			{
				widths = value;
			}
		}

		internal c_C7A[] Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// Constructs ColumnDefinition instance with the given number of columns.
		/// </summary>
		internal ColumnDefinition(byte count)
		{
			columnCount = count;
			columnNumbers = new short[count];
			settings = new c_C7A[count];
		}

		/// <summary>
		/// Constructs ColumnDefinition instance from the given sprm list.
		/// </summary>
		internal ColumnDefinition(c_W5A sprms, int sprmCode)
		{
			Fill(sprms[sprmCode]);
		}

		/// <summary>
		/// Constructs ColumnDefinition from given c_Y5A.
		/// </summary>
		/// <remarks>
		/// c_WTY: 0xF614;
		/// </remarks>
		internal ColumnDefinition(c_Y5A sprm)
		{
			Fill(sprm);
		}

		/// <summary>
		/// Converts ColumnDefinition instance to a c_W5A instance.
		/// </summary>
		/// <param name="sprms">Returned c_W5A list.</param>
		/// <param name="sprmCode"><see cref="c_Y5A.c_WTY"/></param>
		internal void ToSprms(c_W5A sprms, int sprmCode)
		{
			bool resized = PrepareData();

			if (data == null)
			{
				return;
			}

			WriteWidths();

			// Column numbers and settings go out only when PrepareData allocated a buffer.
			if (resized)
			{
				WriteColumnNumbers();
				WriteSettings();
			}

			sprms.c_TMG(sprmCode, data);
		}

		/// <summary>
		/// Fill the struct from c_Y5A.
		/// </summary>
		private void Fill(c_Y5A sprm)
		{
			data = sprm.c_JT2;

			if (data == null)
			{
				return;
			}

			ReadWidthCount();
			ReadWidths();
			ReadColumnNumbers();
			ReadSettings();
		}

		/// <summary>
		/// Gets the number of columns explicitly defined.
		/// </summary>
		private void ReadWidthCount()
		{
			// Byte 0 is the width count; the later offsets all shift by widthsSize, which
			// ReadWidths sets.
			widthCount = data[0];
			widthsSize = 0;
		}

		/// <summary>
		/// Gets the width of each column and space between.
		/// </summary>
		private void ReadWidths()
		{
			if (widthCount > 0)
			{
				widthsSize = widthCount * 2;

				widths = new short[widthCount];

				// Widths stay zero when the payload is too short for them.
				if (data.Length > widthsSize)
				{
					Buffer.BlockCopy(data, 1, widths, 0, widthCount * 2);
				}
			}
		}

		/// <summary>
		/// Gets the Number of columns in section.
		/// </summary>
		private void ReadColumnNumbers()
		{
			if (data.Length > widthsSize + 1)
			{
				// If the payload ends here, columnCount keeps its earlier value and the arrays
				// keep their initial empty contents.
				columnCount = data[widthsSize + 1];
				columnNumbers = new short[columnCount];
				settings = new c_C7A[columnCount];
			}

			if (data.Length > widthsSize + columnCount * 2 + 1)
			{
				Buffer.BlockCopy(data, widthsSize + 2, columnNumbers, 0, columnCount * 2);
			}
		}

		/// <summary>
		/// Gets column settings.
		/// </summary>
		private void ReadSettings()
		{
			if (data.Length > widthsSize + (columnCount + 1) * 2)
			{
				// Settings follow the column count byte and column-number words; with 2 widths and
				// 3 columns they sit at bytes 12, 13 and 14.
				int counter = (columnCount + 1) * 2;

				for (int i = 0; i < columnCount && counter + widthsSize < data.Length; i++)
				{
					settings[i] = new c_C7A(data[counter + widthsSize]);

					counter += 1;
				}
			}
		}

		/// <summary>
		/// Checks the size of underlying byte array and re-initializes it if small to new width array size.
		/// </summary>
		private bool PrepareData()
		{
			// The byte cast wraps, so 256 widths count as 0 and WriteWidths writes none.
			widthCount = (byte)(widths != null ? widths.Length : 0);

			widthsSize = widthCount * 2;

			int size = (widthCount + 1) * 2;

			size += columnCount * (2 + c_C7A.c_G26);

			if (size == 0)
			{
				return false;
			}

			// The buffer is rebuilt from the fields each time, so bytes read by Fill are not
			// carried over.
			data = new byte[size];

			return true;
		}

		/// <summary>
		/// Updates the number of columns and width of each column.
		/// </summary>
		private void WriteWidths()
		{
			if (data.Length > widthsSize && widthCount > 0)
			{
				data[0] = widthCount;
				Buffer.BlockCopy(widths, 0, data, 1, widthsSize);
			}
		}

		/// <summary>
		/// Updates the column number on the right side of each column.
		/// </summary>
		private void WriteColumnNumbers()
		{
			if (data.Length > widthsSize + columnCount * 2 + 1)
			{
				data[widthsSize + 1] = columnCount;
				Buffer.BlockCopy(columnNumbers, 0, data, widthsSize + 2, columnCount * 2);
			}
		}

		/// <summary>
		/// Updates column information.
		/// </summary>
		private void WriteSettings()
		{
			if (data.Length > widthsSize + columnCount * (2 + c_C7A.c_G26) + 1)
			{
				int counter = (columnCount + 1) * 2;

				for (int i = 0; i < columnCount; i++)
				{
					data[widthsSize + counter] = settings[i].c_CBC();

					counter += c_C7A.c_G26;
				}
			}
		}
	}
}
