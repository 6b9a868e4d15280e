using System.Collections.Generic;

/// <summary>
/// A map kept in key order (character position to a record, story to such a map), as the .doc tables read and write
/// it: the writers walk Keys and Values in order, and the text box tables take them by index.
/// </summary>
internal class OrderedMap<TKey, TValue> : SortedList<TKey, TValue>
{
    /// <summary>The value under the key, or the default (null) where the key is missing: the callers test the
    /// value for null (a shape's options, c_O9A, looked up by property id).</summary>
    internal new TValue this[TKey key]
    {
        get
        {
            TValue value;
            TryGetValue(key, out value);
            return value;
        }
        set { base[key] = value; }
    }
}

/// <summary>
/// A story of a .doc document, in the order of the text (TableStream.HasStory): A the main text, B footnotes,
/// C headers and footers, D comments, E endnotes, F text boxes, G header text boxes; H and M the other parts the
/// readers name.
/// </summary>
internal enum StoryType
{
    A,
    B,
    C,
    D,
    E,
    F,
    G,
    H,
    M
}
