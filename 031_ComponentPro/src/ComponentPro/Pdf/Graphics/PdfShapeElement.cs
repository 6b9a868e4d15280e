/*
 * Declares a shape element whose size comes from a subclass through GetBoundsInternal. Its layout
 * is passed to a ShapeLayouter, which draws the shape onto one page or splits it across several
 * pages.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ComponentPro;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Internal;
using ComponentPro.Pdf.Graphics.Internal;
using ComponentPro.Pdf.Internal.Cmaps;
using ComponentPro.Pdf.Internal.Parser;
using ComponentPro.Pdf.Internal.Forms;
namespace ComponentPro.Pdf.Graphics {
	public abstract class PdfShapeElement : PdfLayoutElement	{
		#region Protected Methods

		/// <summary>
		/// Subclasses return the shape's own extent here. Layout uses only its Width and Height,
		/// because the location is reset to zero before pages are laid out.
		/// </summary>
		protected abstract RectangleF GetBoundsInternal();

		#endregion

		#region Public Methods

		public RectangleF GetBounds() {
			RectangleF bounds = GetBoundsInternal();
			return bounds;
		}

		#endregion

		#region Protected Overridden Methods
		/// <summary>
		/// A new ShapeLayouter is created on each call, so the per-page layout state is not kept
		/// between calls on the same element.
		/// </summary>
		protected override PdfLayoutResult Layout(PdfLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}

			ShapeLayouter layouter = new ShapeLayouter(this);
			PdfLayoutResult result = layouter.Layout(param);

			return result;
		}

		#endregion
	}
}
