/*
 * Declares a font buffer contract: it exposes a System.Drawing.Font, size and style, and offers
 * calls to begin, save characters or strings, measure, compare with a PdfFont, and clear.
 */
using ComponentPro.Drawing;
using ComponentPro.Pdf.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    internal interface IPdfFontBuffer
    {
        System.Drawing.Font Font
        {
            get;
        }

        float Size
        {
            get;
        }

        PdfFontStyle Style
        {
            get;
        }

        ElementMeasureList MeasureBuffer();

        bool Comparable(PdfFont font);

        void Beginn();

        int SaveChar(char c);

        int SaveString(string s);

        void Clear();
    }
}
