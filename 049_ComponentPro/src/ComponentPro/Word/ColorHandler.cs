// Written from its callers (the Word 2010 writer DocxDocumentWriter's background and gradient writers): a colour as the hex
// digits the markup takes.
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal static class ColorHandler
    {
        // "RRGGBB", without the alpha.
        internal static string ConvertFromColor(Color color)
        {
            return (color.ToArgb() & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture);
        }
    }
}
