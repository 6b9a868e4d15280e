/*
 * Says whether a file path is relative or absolute.
 */
namespace ComponentPro.Pdf.Actions
{
  public enum PdfFilePathType
  {
    Relative = 0,
    Absolute = 1
  }
}
