/*
 * Enums that choose the output image type and how aspect ratio is kept.
 */
namespace ComponentPro.HtmlConverter
{
  public enum ImageType
  {
    Bitmap = 0,
    Metafile = 1
  }
  public enum AspectRatio
  {
    None = 0,
    KeepWidth = 1,
    KeepHeight = 2,
    FitPageSize = 3
  }
}
