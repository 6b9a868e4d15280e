using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;

using ComponentPro.IO;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Common;

namespace ComponentPro.Pdf.Graphics.Barcode
{
	/// <summary>
	/// Represents quiet zone area that will be drawn around the barcode to be readable in barcode scanners.
	/// Quiet Zone: The blank space before and after a barcode. The absence of this area may cause problems
	/// reading the barcode with scanners. 
	/// Generally, quiet zone equals the size of X-Dimension of the barcode.
	/// </summary>
	public sealed class PdfBarcodeQuietZones
	{
		private const float DefaultValue = 0;
		/// <summary>
		/// All four sides start at 0 points.
		/// </summary>
		private float _right;
		private float _top;
		private float _left;
		private float _bottom;

		/// <summary>
		/// Gets or sets the quiet zone size in point at the right.
		/// </summary>
		public float Right
		{
			get{return _right;}
			set{_right=value;}
		}

		/// <summary>
		/// Gets or sets the quiet zone size in point at the top.
		/// </summary>
		public float Top
		{
			get{return _top;}
			set{_top=value;}
		}

		/// <summary>
		/// Gets or sets the quiet zone size in point at the left.
		/// </summary>
		public float Left
		{
			get{return _left;}
			set{_left=value;}
		}

		/// <summary>
		/// Gets or sets the quiet zone size in point at the bottom.
		/// </summary>
		public float Bottom
		{
			get{return _bottom;}
			set{_bottom=value;}
		}

		/// <summary>
		/// Gets or sets quiet zone size in point.
		/// </summary>
		public float All
		{
			// Returns only the right value, which stands for all sides just when IsAll is true.
			// With Left 2 and Right 5, All gives 5 while IsAll is false.
			get{return _right;}
			set{_right=_top=_left=_bottom=value;}
		}

		/// <summary>
		/// Gets true if all values are equal.
		/// </summary>
		public bool IsAll
		{
			// Exact float comparison, so values that differ only by rounding count as unequal.
			get{return (_left == _top && _left == _right && _left == _bottom);}
		}
	}
}
