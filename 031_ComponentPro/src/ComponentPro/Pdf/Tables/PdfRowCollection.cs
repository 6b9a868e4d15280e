using System;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Represents a collection of <see cref="PdfRow">PdfRow</see> objects.
	/// </summary>
	public class PdfRowCollection : PdfCollectionBase
	{
		/// <summary>
		/// Gets the <see cref="PdfRow">PdfRow</see> at the specified index.
		/// </summary>
		/// <value>
		/// The <see cref="PdfRow">PdfRow</see> at the
		/// specified index.
		/// </value>
		public PdfRow this[int index]
		{
			get
			{
				// The as cast yields null instead of throwing if the stored item is not a PdfRow.
				PdfRow row = List[index] as PdfRow;
				return row;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRowCollection">
		/// PdfRowCollection</see> class.
		/// </summary>
		internal PdfRowCollection()
		{
		}

		/// <summary>
		/// Adds the specified <paramref name="row"/> to the end of the <see cref="PdfRowCollection">PdfRowCollection</see>.
		/// </summary>
		/// <param name="row">A <see cref="PdfRow">PdfRow</see> object to 
		/// add to the end of the <see cref="PdfRowCollection">PdfRowCollection</see>.</param>
		public void Add(PdfRow row)
		{
			List.Add(row);
		}

		/// <summary>
		/// Adds a row to the end of this collection.
		/// </summary>
		/// <param name="values">An array of <see cref="Object">Object</see> that
		/// specifies values for a row.</param>
		public void Add(object[] values)
		{
			// The values array is wrapped in a new row by reference, so the caller's array and the
			// row share the same elements.
			PdfRow row = new PdfRow(values);
			List.Add(row);
		}
	}
}
