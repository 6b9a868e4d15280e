/*
 * Holds state for laying out lists. ListLevelInfo ties a list to a nesting level, marker text and
 * the brush, pen, font and format used for drawing. ListItemLayoutInfo records one item's
 * position, height, leftover text and marker state.
 */
using System.Collections.Generic;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Lists
{
	internal class ListLevelInfo
	{
		private int level = 0;
		private PdfListBase list;
		private string markerText = null;
		private PdfBrush brush;
		private PdfPen pen;
		private PdfFont font;
		private PdfStringFormat format;
		/// <summary>
		/// Starts at zero and neither constructor sets it, so callers must assign it.
		/// </summary>
		internal float MarkerWidth = 0;

		internal int Level
		{
			get
			{
				return this.level;
			}
			set
			{
				this.level = value;
			}
		}

		internal PdfListBase List
		{
			get
			{
				return this.list;
			}
			set
			{
				this.list = value;
			}
		}

		internal string MarkerText
		{
			get
			{
				return this.markerText;
			}
			set
			{
				this.markerText = value;
			}
		}

		internal PdfBrush Brush
		{
			get
			{
				return this.brush;
			}
			set
			{
				this.brush = value;
			}
		}

		internal PdfPen Pen
		{
			get
			{
				return this.pen;
			}
			set
			{
				this.pen = value;
			}
		}

		internal PdfFont Font
		{
			get
			{
				return this.font;
			}
			set
			{
				this.font = value;
			}
		}

		internal PdfStringFormat Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}

		internal ListLevelInfo(PdfListBase list, int level, string markerText)
		{
			this.list = list;
			this.level = level;
			this.markerText = markerText;
		}

		/// <summary>
		/// Passes an empty string, so MarkerText is never null after this constructor.
		/// </summary>
		internal ListLevelInfo(PdfListBase list, int level)
			: this(list, level, string.Empty)
		{ }
	}

	internal class ListItemLayoutInfo
	{
		/// <summary>
		/// Every field starts at false, zero or null, so a new instance holds no layout result
		/// until its fields are set.
		/// </summary>
		public bool Finished = false;
		public float Y = 0;
		public string Text;
		public string RemainingText = null;
		public bool MarkerWritten = false;
		public float MarkerWidth = 0;
		public float Height = 0;
	}
}
