/*
 * Two overloads take a Body, an HTML string, a start and end index and an optional ParagraphStyle.
 * Two bool checks test HTML against an XHTMLValidationType, and one of them also returns a
 * message.
 */
using ComponentPro.Word;

#nullable disable
namespace ComponentPro.Word
{
    internal interface c_RZA
    {
        void c_SP0(Body body, string html, int startIndex, int endIndex);

        void c_SP0(
          Body body,
          string html,
          int startIndex,
          int endIndex,
          ParagraphStyle style);

        bool c_YBC(string html, XHTMLValidationType type);

        bool c_YBC(string html, XHTMLValidationType type, out string message);
    }
}
