/*
 * Holds the outcome of a text layout: on top of the page and bounds kept by the base result, it
 * stores the text left over and the last line's bounds, fixed when constructed.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ComponentPro.Pdf.Security;
using ComponentPro.Pdf.Core;
namespace ComponentPro.Pdf.Graphics
{
	public class PdfTextLayoutResult: PdfLayoutResult
	{
		readonly string remainder;
		readonly RectangleF lastLineBounds;
		public string Remainder { get { return remainder; } }
		public RectangleF LastLineBounds { get { return lastLineBounds; } }
		internal PdfTextLayoutResult(PdfPage page, RectangleF bounds, string remainderText, RectangleF lastLine): base(page, bounds) {
			remainder = remainderText;
			lastLineBounds = lastLine;
		}
	}
}
