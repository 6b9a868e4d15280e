/*
 * Transition enums. Direction values are angles in degrees, so RightToLeft is 180 and the diagonal
 * is 315.
 */
namespace ComponentPro.Pdf
{
  public enum PdfTransitionMotion
  {
    Inward = 0,
    Outward = 1
  }
  public enum PdfTransitionDirection
  {
    LeftToRight = 0,
    BottomToTop = 90,
    RightToLeft = 180,
    TopToBottom = 270,
    TopLeftToBottomRight = 315
  }
  public enum PdfTransitionDimension
  {
    Horizontal = 0,
    Vertical = 1
  }
}
