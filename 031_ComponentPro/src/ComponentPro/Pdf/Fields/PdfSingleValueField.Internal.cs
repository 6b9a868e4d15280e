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
	/// This abstract class represents an automatic field that has a single value i.e.
	/// the field value is fixed for each page of a document.
	/// </summary>
	public abstract class PdfSingleValueField : PdfDynamicField
	{
		#region member variables

		/// <summary>
		/// One template per document, so all pages of a document share the same rendered text and a
		/// value change redraws it for every page that uses it.
		/// </summary>
		private Dictionary<PdfDocumentBase, c_EUN> templates = new Dictionary<PdfDocumentBase, c_EUN>();
		/// <summary>
		/// Surfaces that already received the template; a surface is never drawn on twice even if
		/// PerformDraw is called again for it.
		/// </summary>
		private List<PdfGraphics> drawnGraphics = new List<PdfGraphics>();
        #endregion
		#region ctors

		/// <summary>
		/// Initializes a new instance of the PdfSingleValueField class.
		/// </summary>
		public PdfSingleValueField()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSingleValueField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		public PdfSingleValueField(PdfFont font)
			: base(font)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSingleValueField class.
		/// </summary>
		///  <param name="font">The font the automatic field should display with.</param>
		/// <param name="brush">The brush (text color) used for drawing the automatic field.</param>
		public PdfSingleValueField(PdfFont font, PdfBrush brush)
			: base(font, brush)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfSingleValueField class.
		/// </summary>
		/// <param name="font">The font the automatic field should display with.</param>
		/// <param name="bounds">Bounds (size) of the field.</param>
		public PdfSingleValueField(PdfFont font, RectangleF bounds)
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
			// The key for the template depends on the surface owner: a page of an imported section
			// uses its imported document, a normal page its own document, and an imported page the
			// document it came from. Other owners draw nothing here.
			if(graphics.c_ZGN is PdfPage)
			{
				base.PerformDraw(graphics, location, scalingX, scalingY);
				PdfPage page = c_PTN(graphics);
				// Pages whose section belongs to an imported document share the template of that
				// imported document rather than of the page's own document.
				if(page.Section.c_UTN is PdfImportedDocument)
				{
					PdfImportedDocument importedDoc = page.Section.c_UTN as PdfImportedDocument;
					base.PerformDraw(graphics, location, scalingX, scalingY);
					c_PTN(graphics);
					PdfImportedDocument doc = page.Section.c_UTN as PdfImportedDocument;
					string value = this.GetValue(graphics);
					// The lookup key and the retrieved key are taken from the same section, so
					// both refer to the same imported document.
					if(this.templates.ContainsKey(doc))
					{
						c_EUN info = this.templates[importedDoc];
						// The template is redrawn in place when the value differs, so every
						// surface that already shows it picks up the new text without being drawn
						// again.
						if(info.c_OMA != value)
						{
							System.Drawing.SizeF tempSize = this.GetSize();
							info.c_V7J.Reset(tempSize);
							info.c_V7J.Graphics.DrawString(value, this.GetFont(),
								this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, tempSize), this.StringFormat);
						}
						// A surface that already holds the template is skipped; only new surfaces
						// get a placement.
						if(false == this.drawnGraphics.Contains(graphics))
						{
							// The field's own Location is an offset added to the caller's
							// location, e.g. caller (10, 20) plus field (5, 5) gives (15, 25).
							PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
							// The drawn size is the template size times the scaling, e.g. 100 x 12
							// with scaling 0.5 x 1 gives 50 x 12.
							graphics.DrawPdfTemplate(info.c_V7J, pt, new SizeF(info.c_V7J.Width * scalingX, info.c_V7J.Height * scalingY));
							this.drawnGraphics.Add(graphics);
						}
					}
					else
					{
						PdfTemplate template = new PdfTemplate(this.GetSize());
						// The template is registered before its text is drawn, so a later call for
						// the same document finds it.
						this.templates[importedDoc] = new c_EUN(template, value);
						template.Graphics.DrawString(value, this.GetFont(),
							this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, this.GetSize()), this.StringFormat);
						PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
						graphics.DrawPdfTemplate(template, pt, new SizeF(template.Width * scalingX, template.Height * scalingY));
						this.drawnGraphics.Add(graphics);
					}
				}
				else
				{
					// Normal pages key by their owning document, so each document gets its own
					// template even when the field is shared.
					PdfDocument document = page.c_WTN;
					string value = this.GetValue(graphics);
					if(this.templates.ContainsKey(document))
					{
						c_EUN info = this.templates[document];
						if(info.c_OMA != value)
						{
							System.Drawing.SizeF tempSize = this.GetSize();
							info.c_V7J.Reset(tempSize);
							info.c_V7J.Graphics.DrawString(value, this.GetFont(),
                                this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, tempSize), this.StringFormat);
						}
						if(false == this.drawnGraphics.Contains(graphics))
						{
							PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
							graphics.DrawPdfTemplate(info.c_V7J, pt, new SizeF(info.c_V7J.Width * scalingX, info.c_V7J.Height * scalingY));
							this.drawnGraphics.Add(graphics);
						}
					}
					else
					{
						PdfTemplate template = new PdfTemplate(this.GetSize());
						this.templates[document] = new c_EUN(template, value);
						template.Graphics.DrawString(value, this.GetFont(),
                            this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, this.GetSize()), this.StringFormat);
						PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
						graphics.DrawPdfTemplate(template, pt, new SizeF(template.Width * scalingX, template.Height * scalingY));
						this.drawnGraphics.Add(graphics);
					}
				}
			}
			else if(graphics.c_ZGN is PdfImportedPage)
			{
				base.PerformDraw(graphics, location, scalingX, scalingY);
				PdfImportedPage page = c_OTN(graphics);
				// Imported pages key by their source document, the same key used for pages in
				// imported sections.
				PdfImportedDocument document = page.Document as PdfImportedDocument;
				string value = this.GetValue(graphics);
				if(this.templates.ContainsKey(document))
				{
					c_EUN info = this.templates[document];
					if(info.c_OMA != value)
					{
						System.Drawing.SizeF tempSize = this.GetSize();
						info.c_V7J.Reset(tempSize);
						info.c_V7J.Graphics.DrawString(value, this.GetFont(),
							this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, tempSize), this.StringFormat);
					}
					if(false == this.drawnGraphics.Contains(graphics))
					{
						PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
						graphics.DrawPdfTemplate(info.c_V7J, pt, new SizeF(info.c_V7J.Width * scalingX, info.c_V7J.Height * scalingY));
						this.drawnGraphics.Add(graphics);
					}
				}
				else
				{
					PdfTemplate template = new PdfTemplate(this.GetSize());
					this.templates[document] = new c_EUN(template, value);
					template.Graphics.DrawString(value, this.GetFont(),
						this.Pen, this.GetBrush(), new RectangleF(PointF.Empty, this.GetSize()), this.StringFormat);
					PointF pt = new PointF(location.X + this.Location.X, location.Y + this.Location.Y);
					graphics.DrawPdfTemplate(template, pt, new SizeF(template.Width * scalingX, template.Height * scalingY));
					this.drawnGraphics.Add(graphics);
				}
			}
		}
		#endregion
	}
}
