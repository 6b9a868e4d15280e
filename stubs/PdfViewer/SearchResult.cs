// Stand-in for the search result type of the ComponentPro.PdfViewer library (ComponentPro.Documents), which no part
// holds. Only what program 140 calls: Result, null when nothing was found.
namespace ComponentPro.Documents
{
    /// <summary>
    /// Where a match lies in the viewer's text.
    /// </summary>
    public class TextRange
    {
        public TextRange(int pageNumber, int start, int length)
        {
            PageNumber = pageNumber;
            Start = start;
            Length = length;
        }

        /// <summary>
        /// The page of the match, from 1.
        /// </summary>
        public int PageNumber { get; private set; }

        /// <summary>
        /// The position of the match in the viewer's text.
        /// </summary>
        public int Start { get; private set; }

        public int Length { get; private set; }
    }

    /// <summary>
    /// The outcome of a search: the match, or null.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(TextRange result)
        {
            Result = result;
        }

        public TextRange Result { get; private set; }
    }
}
