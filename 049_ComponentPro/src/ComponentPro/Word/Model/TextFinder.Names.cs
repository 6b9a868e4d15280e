// Written from its callers (048's WordDocument single-line search): TextFinder's members under the names they call.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    internal partial class TextFinder
    {
        /// <summary>
        /// The paragraphs queued for a match that runs over several of them; a search from the start of a body
        /// clears it.
        /// </summary>
        internal List<Paragraph> c_QA2
        {
            get { return PendingParagraphs; }
        }

        /// <summary>
        /// The first match in a body.
        /// </summary>
        internal TextSelection[] c_CA2(Body body, Regex pattern)
        {
            return FindInBody(body, pattern);
        }

        /// <summary>
        /// The first match in the body's items from startIndex through endIndex.
        /// </summary>
        internal TextSelection[] c_CA2(Body body, Regex pattern, int startIndex, int endIndex)
        {
            return FindInBody(body, pattern, startIndex, endIndex);
        }

        /// <summary>
        /// The first match in the paragraph's items from startIndex through endIndex.
        /// </summary>
        internal TextSelection[] c_DB2(Paragraph paragraph, Regex pattern, int startIndex, int endIndex)
        {
            return FindInParagraph(paragraph, pattern, startIndex, endIndex);
        }
    }
}
