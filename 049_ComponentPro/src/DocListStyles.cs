// Written from its callers (DocWriter, ListFormatConverter, RtfDocumentReader, CommentMark, DocxPartWriter, ParagraphFlowLayouter): registries
// the .doc reader and writer share across one run: list ids and override indexes by list style name (DocListStyles), the
// comment ids of copied comment marks (CommentIds), and the layouter's cache (TextMeasureCache).
using System.Collections.Generic;

/// <summary>The list styles the .doc reader and writer made, by list id (c_TSW) and by list override index
/// (c_B9W); both are cleared when a document is read or written.</summary>
internal class DocListStyles
{
    internal static readonly DocListStyles c_XBG = new DocListStyles();

    internal readonly Dictionary<int, string> c_TSW = new Dictionary<int, string>();
    internal readonly Dictionary<int, string> c_B9W = new Dictionary<int, string>();

    /// <summary>Whether a list id was made for this list style.</summary>
    internal bool HasListId(string listStyleName)
    {
        return c_TSW.ContainsValue(listStyleName);
    }
}

/// <summary>Comment ids: the ids the DOCX writer has written (c_A7Y), and new ids for copied comment marks, so a
/// copied start and end mark pair up with each other and not with the original's.</summary>
internal static class CommentIds
{
    internal static readonly List<int> c_A7Y = new List<int>();
    private static readonly Dictionary<int, int> openStarts = new Dictionary<int, int>();
    private static int nextId;

    /// <summary>The id a copy of a mark takes: a start mark draws a new id, above any seen so far; the end mark of
    /// the same comment then takes the id its start drew (or keeps its own when none was drawn).</summary>
    internal static int GetCopiedMarkId(int index, bool start)
    {
        if (index >= nextId)
            nextId = index + 1;
        if (start)
        {
            int id = nextId++;
            openStarts[index] = id;
            return id;
        }
        int startId;
        if (openStarts.TryGetValue(index, out startId))
        {
            openStarts.Remove(index);
            return startId;
        }
        return index;
    }
}

/// <summary>The layouter's cache of measured text, which ParagraphFlowLayouter.ClearCaches empties before a new layout.</summary>
internal class TextMeasureCache
{
    internal static readonly TextMeasureCache c_XBG = new TextMeasureCache();

    private readonly Dictionary<string, float> widths = new Dictionary<string, float>();

    internal Dictionary<string, float> Widths
    {
        get { return widths; }
    }

    internal void c_GC5()
    {
        widths.Clear();
    }
}
