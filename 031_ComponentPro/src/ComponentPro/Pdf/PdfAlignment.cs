/*
 * Layout enums for the docking side, where a border sits, and nine alignment positions.
 */
namespace ComponentPro.Pdf
{
  public enum PdfDockStyle
  {
    None = 0,
    Bottom = 1,
    Top = 2,
    Left = 3,
    Right = 4,
    Fill = 5
  }
  public enum PdfBorderOverlapStyle
  {
    Overlap = 0,
    Inside = 1
  }
  /// <summary>
  /// Positions run row by row: 1 to 3 are the top row, 4 to 6 the middle and 7 to 9 the bottom.
  /// </summary>
  public enum PdfAlignmentStyle
  {
    None = 0,
    TopLeft = 1,
    TopCenter = 2,
    TopRight = 3,
    MiddleLeft = 4,
    MiddleCenter = 5,
    MiddleRight = 6,
    BottomLeft = 7,
    BottomCenter = 8,
    BottomRight = 9
  }
}
