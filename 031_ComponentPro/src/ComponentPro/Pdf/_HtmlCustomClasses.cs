/*
 * Callback that receives a page and two sets of layout settings. imageRect is passed by ref, so
 * the handler's changes reach the caller.
 */
namespace ComponentPro.Pdf
{
  public delegate void Html2PdfPreRender(PdfPage page, ComponentPro.Pdf.Graphics.PdfMetafileLayoutSettings metafileLayoutSettings, ComponentPro.Pdf.Graphics.PdfLayoutSettings bitmapLayoutSettings, ref System.Drawing.RectangleF imageRect);
}
