using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Contains information about <see cref="PdfSimpleTable.BeforeCellLayout"/> event.
	/// </summary>
	public class BeforeCellLayoutEventArgs : CellLayoutEventArgs
	{
		/// <summary>
		/// Starts false, so each cell gets its normal lines and borders unless a handler sets Skip.
		/// </summary>
		private bool skip = false;


		/// <summary>
		/// Gets or sets whether to skip cell.
		/// </summary>
		/// <remarks>
		/// <para>If skipped no lines or borders is drawn. 
		/// You can draw cell's contents using 
		/// <see cref="CellLayoutEventArgs.Graphics">Graphics</see>
		/// property.</para>
		/// </remarks>
		public bool Skip
		{
			get { return skip; }
			set { skip = value; }
		}

		internal BeforeCellLayoutEventArgs(PdfGraphics graphics,
			int rowIndex, int cellIndex, RectangleF bounds, string value)
			: base(graphics, rowIndex, cellIndex, bounds, value)
		{
			
		}
		
	}
}
