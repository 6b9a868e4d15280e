/*
 * Adds two flags, SplitTextLines and SplitImages, to the base layout settings; both start false
 * and are stored exactly as set.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ComponentPro.Pdf.Security;
using ComponentPro.Pdf.Core;
namespace ComponentPro.Pdf.Graphics
{
	public class PdfMetafileLayoutSettings: PdfLayoutSettings
	{
		bool splitTextLines;
		bool splitImages;
		public bool SplitTextLines { get { return splitTextLines; } set { splitTextLines = value; } }
		public bool SplitImages { get { return splitImages; } set { splitImages = value; } }
	}
}
