/*
 * Cross-reference form: a classic table or a cross-reference stream.
 */
namespace ComponentPro.Pdf
{
  public enum PdfCrossReferenceType
  {
    CrossReferenceTable = 0,
    CrossReferenceStream = 1
  }
}
