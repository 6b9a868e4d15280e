/*
 * Enums for page rotation, layout and orientation. Rotation values count quarter turns from 0 to
 * 3, not degrees, so 270 degrees is stored as 3. The short Rotate names are aliases for the same
 * values.
 */
namespace ComponentPro.Pdf
{
  public enum PdfPageRotateAngle
  {
    RotateAngle0 = 0,
    RotateAngle90 = 1,
    RotateAngle180 = 2,
    RotateAngle270 = 3,
    Rotate0 = RotateAngle0, Rotate90 = RotateAngle90, Rotate180 = RotateAngle180, Rotate270 = RotateAngle270
  }
  public enum PdfPageLayout
  {
    SinglePage = 0,
    OneColumn = 1,
    TwoColumnLeft = 2,
    TwoColumnRight = 3,
    TwoPageLeft = 4,
    TwoPageRight = 5
  }
  public enum PdfPageOrientation
  {
    Portrait = 0,
    Landscape = 1
  }
}
