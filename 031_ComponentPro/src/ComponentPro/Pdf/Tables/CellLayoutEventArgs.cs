using System;
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Contains information about cell layout.
	/// </summary>
	public abstract class CellLayoutEventArgs : EventArgs
	{
		private int rowIndex;
		private int cellIndex;
		/// <summary>
		/// The cell value is held as a string, not as the raw object from the row's Values.
		/// </summary>
		private string value;
		private RectangleF bounds;
		private PdfGraphics graphics;

		/// <summary>
		/// Gets current row index.
		/// </summary>
		public int RowIndex
		{
			get { return rowIndex; }
		}

		/// <summary>
		/// Gets current cell index.
		/// </summary>
		public int CellIndex
		{
			get { return cellIndex; }
		}

		/// <summary>
		/// Gets current cell's value.
		/// </summary>
		public string Value
		{
			get { return value; }
		}

		/// <summary>
		/// Gets current cell bounds.
		/// </summary>
		public RectangleF Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Gets Graphics object for drawing cell's contents on the page.
		/// </summary>
		public PdfGraphics Graphics
		{
			get { return graphics; }
		}
				
		/// <summary>
		/// Internal constructor on an abstract class, so only types in this assembly can derive
		/// from it.
		/// </summary>
		internal CellLayoutEventArgs(PdfGraphics graphics, int rowIndex, int cellIndex, RectangleF bounds, string value)
		{
			// The null check runs before any field is assigned, so no instance is built without a
			// graphics object. Value, by contrast, may be null.
			if (graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			this.rowIndex = rowIndex;
			this.cellIndex = cellIndex;
			this.value = value;
			this.bounds = bounds;
			this.graphics = graphics;
		}
	}
}
