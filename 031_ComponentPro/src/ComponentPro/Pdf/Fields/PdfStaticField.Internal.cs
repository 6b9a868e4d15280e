using System;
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
	/// This abstract class represents an automatic field that never changes its value i.e.
	/// it has the same value for every page of a document. The examples of static automatic fields
	/// are: Copyright text and Title of the document.
	/// </summary>
    public abstract class PdfStaticField : PdfAutomaticField
	{
		#region member variables

		/// <summary>
		/// Created on first draw and never rebuilt: the value is rendered only once, so later value
		/// changes are not reflected.
		/// </summary>
		private PdfTemplate template = null;
		/// <summary>
		/// Surfaces that already received the shared template, so each surface gets at most one
		/// copy.
		/// </summary>
		private List<PdfGraphics> drawnGraphics = new List<PdfGraphics>();
        #endregion
		#region ctors

		/// <summary>
		/// Initializes a new instance of the PdfStaticField class.
		/// </summary>
		public PdfStaticField()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfStaticField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		public PdfStaticField(PdfFont font)
			: base(font)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfStaticField class.
		/// </summary>
		///  <param name="font">The font the automatic field should display with.</param>
		/// <param name="brush">The brush (text color) used for drawing the automatic field.</param>
		public PdfStaticField(PdfFont font, PdfBrush brush)
			: base(font, brush)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfStaticField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		/// <param name="bounds">Bounds (size) of the field.</param>
		public PdfStaticField(PdfFont font, RectangleF bounds)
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
			// The field's own Location is added as an offset to the caller's location, e.g. (10,
			// 20) plus (5, 5) gives (15, 25).
			PointF point = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);

			// The first call renders the value into the template and places it on the calling
			// surface; the early return keeps that surface from being drawn twice.
			if(template == null)
			{
				template = new PdfTemplate(this.GetSize());
				template.Graphics.DrawString(value, GetFont(), Pen,
					GetBrush(), new RectangleF(PointF.Empty, GetSize()), StringFormat);
				graphics.DrawPdfTemplate(template, point, new SizeF(template.Width * scalingX, template.Height * scalingY));
				this.drawnGraphics.Add(graphics);
				return;
			}
			// Later surfaces reuse the already rendered template; only surfaces not yet in the
			// list get it.
			if(false == this.drawnGraphics.Contains(graphics))
			{
				graphics.DrawPdfTemplate(template, point, new SizeF(template.Width * scalingX, template.Height * scalingY));
				this.drawnGraphics.Add(graphics);
			}
		}
		#endregion
	}
}
