using System;
using System.Drawing;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Contains information about <see cref="PdfSimpleTable.AfterRowLayout"/> event.
	/// </summary>
	public class AfterRowLayoutEventArgs : EventArgs
	{
		private int rowIndex;
		private bool layoutCompleted = false;
		/// <summary>
		/// Not a constructor parameter, so every instance starts with Cancel false, and layout
		/// stops only if a handler sets it.
		/// </summary>
		private bool cancel = false;
		private RectangleF bounds;

		/// <summary>
		/// Gets current row index.
		/// </summary>
		public int RowIndex
		{
			get { return rowIndex; }
		}

		/// <summary>
		/// Specifies whether table layout has completed.
		/// </summary>
		public bool LayoutCompleted
		{
			get { return layoutCompleted; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to stop layout of the table.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		/// <summary>
		/// Specifies current row bounds.
		/// </summary>
		public RectangleF Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Bounds is a RectangleF struct, so the stored value is a copy that later changes by the
		/// caller do not reach.
		/// </summary>
		internal AfterRowLayoutEventArgs(int rowIndex, bool layoutCompleted, RectangleF bounds)
		{
			this.rowIndex = rowIndex;
			this.layoutCompleted = layoutCompleted;
			this.bounds = bounds;
		}


	}
}
