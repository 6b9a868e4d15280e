using System;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Represents a collection of <see cref="PdfColumn">PdfColumn</see> 
	/// objects.
	/// </summary>
	public class PdfColumnCollection : PdfCollectionBase
	{
		/// <summary>
		/// Gets the <see cref="PdfColumn">PdfColumn</see> at the specified index.
		/// </summary>
		/// <value>
		/// The <see cref="PdfColumn">PdfColumn</see> at the
		/// specified index.
		/// </value>
		public PdfColumn this[int index]
		{
			get
			{
				// The as cast yields null instead of throwing if the stored item is not a
				// PdfColumn.
				PdfColumn column = List[index] as PdfColumn;
				return column;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfColumnCollection">
		/// PdfColumnCollection</see> class.
		/// </summary>
		internal PdfColumnCollection()
		{
		}

		/// <summary>
		/// Adds the specified <paramref name="column"/> to the end of the <see cref="PdfColumnCollection">PdfColumnCollection</see>.
		/// </summary>
		/// <param name="column">A <see cref="PdfColumn">PdfColumn</see> object to 
		/// add to the end of the <see cref="PdfColumnCollection">PdfColumnCollection</see>.</param>
		public void Add(PdfColumn column)
		{
			List.Add(column);
		}

		/// <summary>
		/// Returns widths of all columns.
		/// </summary>
		/// <remarks>
		/// <para>Uses all columns: the start column index is assumed to be 0, the end column index - Count - 1.</para>
		/// </remarks>
		/// <param name="totalWidth">A <see cref="Single"/> which contains totalWidth to distribute 
		/// across columns.</param>
		/// <returns>Distributed column widths.</returns>
		internal float[] GetColumnWidths(float totalWidth)
		{
			// For an empty collection the range is 0 to -1, so length is 0 and an empty array is
			// returned.
			return GetColumnWidths(totalWidth, 0, Count - 1);
		}

		/// <summary>
		/// Returns widths of columns. Column widths go from <paramref name="startColumnIndex"/> included to <paramref name="endColumnIndex"/> included.
		/// </summary>
		/// <param name="totalWidth">A <see cref="Single"/> which contains totalWidth to distribute 
		/// across columns.</param>
		/// <param name="startColumnIndex">Start column index.</param>
		/// <param name="endColumnIndex">End column index.</param>
		/// <returns>Distributed column widths.</returns>
		internal float[] GetColumnWidths(float totalWidth, int startColumnIndex, int endColumnIndex)
		{
			// Both ends are inclusive: start 2 and end 4 give three widths.
			int length = endColumnIndex - startColumnIndex + 1;

			// Only the length of the range is compared with Count here.
			if (length > Count)
			{
				throw new ArgumentException("The start and end column indices doesn't match.");
			}

			float[] columnWidths = new float[length];
			float curTotalWidth = 0;

			for (int i = startColumnIndex; i <= endColumnIndex; i++)
			{
				float currentWidth = (float) this[i].Width;
				columnWidths[i - startColumnIndex] = (float) currentWidth;
				curTotalWidth += currentWidth;
			}

			// Zero or negative totalWidth returns the stored widths unscaled. Otherwise each width
			// is scaled by the same ratio so their sum matches totalWidth: widths 100 and 300 with
			// totalWidth 200 give ratio 0.5, so 50 and 150.
			if (totalWidth > 0)
			{
				float ratio = (float) (totalWidth/curTotalWidth);

				for (int i = 0; i < length; i++)
				{
					columnWidths[i] *= (float) ratio;
				}
			}

			return columnWidths;
		}
	}
}
