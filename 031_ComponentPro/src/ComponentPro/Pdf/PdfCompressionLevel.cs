/*
 * Compression levels with the values 0, 1, 3, 5, 7 and 9, from none to best.
 */
namespace ComponentPro.Pdf
{
  public enum PdfCompressionLevel
  {
    NoCompression = 0,
    BestSpeed = 1,
    BelowNormal = 3,
    Normal = 5,
    AboveNormal = 7,
    Best = 9
  }
}
