/*
 * Page display modes. FullScreen is an alias that shares DisplayFullScreen's value, 3.
 */
namespace ComponentPro.Pdf
{
  public enum PdfPageDisplayMode
  {
    DisplayNone = 0,
    DisplayOutlines = 1,
    DisplayThumbs = 2,
    DisplayFullScreen = 3,
    DisplayOC = 4,
    DisplayAttachments = 5,
    FullScreen = DisplayFullScreen
  }
}
