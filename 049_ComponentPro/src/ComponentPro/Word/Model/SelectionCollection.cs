// Written from its caller (048's Body, which gathers the matches of a pattern): no part holds it.
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// The text selections a search found, in document order.
    /// </summary>
    internal class SelectionCollection : List<TextSelection>
    {
    }
}
