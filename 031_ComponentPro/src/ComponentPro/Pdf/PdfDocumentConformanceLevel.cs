/*
 * Conformance target: none, PDF/A-1b or PDF/X-1a:2001.
 */
namespace ComponentPro.Pdf
{
  public enum PdfDocumentConformanceLevel
  {
    None = 0,
    Pdf_A1B = 1,
    Pdf_X1A2001 = 2
  }
}
