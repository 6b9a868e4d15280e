/*
 * Numbering styles: none, digits, lower or upper Latin letters, and lower or upper Roman numerals.
 */
namespace ComponentPro.Pdf
{
  public enum PdfNumberStyle
  {
    None = 0,
    Numeric = 1,
    LowerLatin = 2,
    LowerRoman = 3,
    UpperLatin = 4,
    UpperRoman = 5
  }
}
