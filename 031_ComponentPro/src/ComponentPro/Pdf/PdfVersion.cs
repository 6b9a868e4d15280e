/*
 * PDF versions 1.0 to 1.7, each stored as its minor number, 0 to 7.
 */
namespace ComponentPro.Pdf
{
  public enum PdfVersion
  {
    Version10 = 0,
    Version11 = 1,
    Version12 = 2,
    Version13 = 3,
    Version14 = 4,
    Version15 = 5,
    Version16 = 6,
    Version17 = 7
  }
}
