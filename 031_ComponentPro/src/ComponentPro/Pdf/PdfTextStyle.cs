/*
 * Bit flags that can combine: Bold together with Italic is 3.
 */
using System;

namespace ComponentPro.Pdf
{
  [Flags]
  public enum PdfTextStyle
  {
    Regular = 0,
    Italic = 1,
    Bold = 2
  }
}
