/*
 * Selects XML, FDF or XFDF as the data format.
 */
namespace ComponentPro.Pdf
{
  public enum DataFormat
  {
    Xml = 0,
    Fdf = 1,
    XFdf = 2
  }
}
