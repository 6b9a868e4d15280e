using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Security;
using Microsoft.Win32;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Fields;
using ComponentPro.Pdf.Outline;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Collections;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Actions;
using ComponentPro.Pdf.Exceptions;
using ComponentPro.Pdf.Interactive;
using ComponentPro.Pdf.Layers;

namespace ComponentPro.Pdf.Fields
{
	/// <summary>
	/// This abstract class represents an automatic field that has multiple (depends on the number of pages in the document) values.
	/// i.e. for each page the field value will be different.
	/// </summary>
	public abstract class PdfMultipleValueField : PdfDynamicField
	{
		#region member variables
		/// <summary>
		/// One template per drawing surface, so each page can show its own value, such as a page
		/// number.
		/// </summary>
		private Dictionary<PdfGraphics, c_EUN> templates = new Dictionary<PdfGraphics, c_EUN>();
        #endregion
		#region ctors

		/// <summary>
		/// Initializes a new instance of the PdfMultipleValueField class.
		/// </summary>
		public PdfMultipleValueField()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfMultipleValueField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		public PdfMultipleValueField(PdfFont font)
			: base(font)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfMultipleValueField class.
		/// </summary>
		///  <param name="font">The font the automatic field should display with.</param>
		/// <param name="brush">The brush (text color) used for drawing the automatic field.</param>
		public PdfMultipleValueField(PdfFont font, PdfBrush brush)
			: base(font, brush)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfMultipleValueField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		/// <param name="bounds">Bounds (size) of the field.</param>
		public PdfMultipleValueField(PdfFont font, RectangleF bounds)
			: base(font, bounds)
		{
		}
		#endregion

		#region methods

		/// <summary>
		/// Performs the drawing of the automatic field.
		/// </summary>
		/// <param name="graphics">The PdfGraphics used for drawing automatic field.</param>
		/// <param name="location">The location (x coordinate, y coordinate) of
		/// the automatic field on the graphics surface.</param>
		/// <param name="scalingX">The scaling factor to be applied to the field
		/// bounds (width) to fit it in to a fixed width graphics surface (column / cell).</param>
		/// <param name="scalingY">The scaling factor to be applied to the field
		/// bounds (height) to fit it in to a fixed height graphics surface (row / cell).</param>
		protected internal override void PerformDraw(PdfGraphics graphics, PointF location, float scalingX, float scalingY)
		{
			base.PerformDraw(graphics, location, scalingX, scalingY);
			// get the automatic field's value
			string value = this.GetValue(graphics);
			// A surface seen before only has its template redrawn when the value changed; it is
			// not placed again, so repeated calls do not stack copies.
			if(this.templates.ContainsKey(graphics))
			{
				c_EUN info = this.templates[graphics];
				// Comparing with the stored value avoids redrawing unchanged text.
				if(info.c_OMA != value)
				{
					System.Drawing.SizeF tempSize = this.GetSize();
					// Reset clears the old text and resizes the template to the current field size
					// before the new value is drawn into it.
					info.c_V7J.Reset(tempSize);
					info.c_V7J.Graphics.DrawString(value, this.GetFont(),
						this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, tempSize), this.StringFormat);
				}
			}
			else
			{
				PdfTemplate template = new PdfTemplate(this.GetSize());
				// The template is registered before drawing, so the next call for this surface
				// takes the redraw path instead of placing a second copy.
				this.templates[graphics] = new c_EUN(template, value);
				template.Graphics.DrawString(value, this.GetFont(),
					this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, this.GetSize()), this.StringFormat);
				// Position is the caller's location plus the field's own Location offset, e.g. (0,
				// 700) plus (20, 10) gives (20, 710).
				PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
				// The placed size scales the template, e.g. width 80 with scalingX 1.5 becomes
				// 120.
				graphics.DrawPdfTemplate(template, pt, new SizeF(template.Width * scalingX, template.Height * scalingY));
			}
		}
		#endregion
	}
}
