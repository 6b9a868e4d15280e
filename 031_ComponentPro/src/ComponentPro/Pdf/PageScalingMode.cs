/*
 * Two scaling modes, named after the AppDefault and None values used in PDF.
 */
namespace ComponentPro.Pdf
{
  public enum PageScalingMode
  {
    AppDefault = 0,
    None = 1
  }
}
