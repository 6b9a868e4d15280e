/*
 * Draws an HTML string onto a PDF page or PdfGraphics surface as a picture. The text is loaded
 * into an HtmlRichTextBox with the element's font, brush and alignment, rendered to an Image the
 * size of the layout rectangle, wrapped as a PdfImage and placed at the rectangle's top-left
 * corner. Overloads taking a location and sizes build that rectangle and hand it to one of the two
 * rectangle-based Draw methods.
 */
using System;
using System.Drawing;
namespace ComponentPro.Pdf.Graphics
{
	public class PdfHtmlElement
	{
		/// <summary>
		/// Gives every field a value so Draw can run without further setup.
		/// </summary>
		public PdfHtmlElement() {
			font = new PdfStandardFont(PdfFontFamily.Helvetica, 3);
			brush = PdfBrushes.Black;
			htmlText = "";
			textAlign = TextAlign.Left;
		}
		/// <summary>
		/// textAlign is not set here, so it keeps the enum's default value until TextAlign is
		/// assigned.
		/// </summary>
		public PdfHtmlElement(string htmlText, PdfFont font, PdfBrush brush) {
			this.htmlText = htmlText;
			this.font = font;
			this.brush = brush;
		}
		PdfFont font;
		PdfBrush brush;
		string htmlText;
		TextAlign textAlign;
		public PdfFont Font {
			get { return font; }
			set { font = value; }
		}
		public PdfBrush Brush {
			get { return brush; }
			set { brush = value; }
		}
		public string HTMLText {
			get { return htmlText; }
			set { htmlText = value; }
		}
		public TextAlign TextAlign {
			get { return textAlign; }
			set { textAlign = value; }
		}
		public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle, PdfMetafileLayoutSettings format) {
			if (page == null)
				throw new ArgumentNullException("page");
			// Only a negative height is rejected; a zero height passes through to the renderer.
			if (layoutRectangle.Height < 0)
				throw new ArgumentOutOfRangeException("layoutRectangle");
			HtmlRichTextBox richTextBox = new HtmlRichTextBox();
			richTextBox.SetHtml(htmlText, font, brush);
			richTextBox.SelectAll();
			richTextBox.TextAlignment = textAlign;
			// The cast truncates, e.g. a width of 120.8 becomes 120, so the control wraps text at
			// the whole-number width.
			richTextBox.Width = (int)layoutRectangle.Width;
			Image image = RichTextImageRenderer.RenderControl(richTextBox, layoutRectangle.Width, layoutRectangle.Height);
			PdfImage pdfImage = PdfImage.FromImage(image);
			// The control is disposed only after the PdfImage has been built from its rendered
			// image.
			richTextBox.Dispose();
			// Only X and Y are passed on here; the rectangle's width and height were used for
			// rendering.
			return pdfImage.Draw(page, new PointF(layoutRectangle.X, layoutRectangle.Y), format);
		}
		public void Draw(PdfGraphics graphics, RectangleF layoutRectangle) {
			if (graphics == null) {
				throw new ArgumentNullException("graphics");
			}
			if (layoutRectangle.Height < 0) {
				throw new ArgumentOutOfRangeException("layoutRectangle");
			}
			HtmlRichTextBox richTextBox = new HtmlRichTextBox();
			richTextBox.SetHtml(htmlText, font, brush);
			richTextBox.SelectAll();
			richTextBox.TextAlignment = textAlign;
			richTextBox.Width = (int)layoutRectangle.Width;
			Image image = RichTextImageRenderer.RenderControl(richTextBox, layoutRectangle.Width, layoutRectangle.Height);
			PdfImage pdfImage = PdfImage.FromImage(image);
			richTextBox.Dispose();
			pdfImage.Draw(graphics, new PointF(layoutRectangle.X, layoutRectangle.Y));
		}
		public PdfLayoutResult Draw(PdfPage page, PointF location, float width, PdfMetafileLayoutSettings format) {
			if (page == null)
				throw new ArgumentNullException("page");
			HtmlRichTextBox richTextBox = new HtmlRichTextBox();
			richTextBox.SetHtml(htmlText, font, brush);
			richTextBox.SelectAll();
			richTextBox.TextAlignment = textAlign;
			// This image is used only to measure the text: its height at this width becomes the
			// layout height.
			Image image = RichTextImageRenderer.RenderRtf(richTextBox.Rtf, width, -1, PdfImageType.Metafile);
			// For example, a width of 200 and a 150-high image give a 225 by 150 rectangle at
			// location.
			RectangleF layoutRectangle = new RectangleF(location, new SizeF(width + 25.0f, image.Height));
			richTextBox.Dispose();
			// The rectangle overload renders the text a second time; the measuring image is not
			// drawn.
			return Draw(page, layoutRectangle, format);
		}
		/// <summary>
		/// There is no null check here; the rectangle overload throws for a null graphics.
		/// </summary>
		public void Draw(PdfGraphics graphics, PointF location, float width, float height) {
			RectangleF layoutRectangle = new RectangleF(location, new SizeF(width, height));
			Draw(graphics, layoutRectangle);
		}
		public PdfLayoutResult Draw(PdfPage page, PointF location, float width, float height, PdfMetafileLayoutSettings format) {
			RectangleF layoutRectangle = new RectangleF(location, new SizeF(width, height));
			return Draw(page, layoutRectangle, format);
		}
	}
}
