/*
 * Hands a cell's graphics, row and cell indices, bounds and value to the base event arguments
 * unchanged, adding no members of its own.
 */
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Contains information about <see cref="PdfSimpleTable.AfterCellLayout"/> event.
	/// </summary>
	public class AfterCellLayoutEventArgs : CellLayoutEventArgs
	{
		/// <summary>
		/// Being internal, only code in this assembly can create it, and the base constructor
		/// throws ArgumentNullException when graphics is null.
		/// </summary>
		internal AfterCellLayoutEventArgs(PdfGraphics graphics,
			int rowIndex, int cellIndex, RectangleF bounds, string value)
			:base(graphics, rowIndex, cellIndex, bounds, value)
		{			
		}

	}
}
