// Written from its callers (TableLoadData, Word97ReaderBase, Word97Reader, DocFileWriter, DocContentWriter, the story readers, RtfDocumentReader): the .doc table stream, the readable TableStream under the names the obfuscated callers use.
using System.IO;
using ComponentPro.Word;
using System.Text;

[System.CLSCompliant(false)]
internal class c_FDB : TableStream
{
    internal c_FDB(Fib fib) : base(fib)
    {
    }

    /// <summary>The comments' tables (author names, one AnnotationRecord per comment, the commented ranges): the readers and
    /// writers of the comment story ask them by these names. TableStream's own Comments (a c_Y7A, which has no
    /// authors) stays unused by them.</summary>
    internal c_FDB.Annotations c_PFQ { get { if (annotations == null) annotations = new Annotations(); return annotations; } }
    private Annotations annotations;
    internal DocumentPropertiesRecord c_Q5W { get { return ReferenceData; } set { ReferenceData = value; } }
    internal c_KNA c_KNA { get { return Lists; } set { Lists = value; } }
    internal c_D8A c_QWW { get { return OfficeArt; } set { OfficeArt = value; } }
    internal FieldTables FieldTables { get { return Fields; } set { Fields = value; } }
    internal c_KBB c_P5W { get { return HeaderStories; } set { HeaderStories = value; } }
    internal BookmarkPositionTable BookmarkPositionTable { get { return BookmarkPositions; } }
    internal byte[] c_L5W { get { return ExtraBlock; } set { ExtraBlock = value; } }
    internal byte[] c_B6W { get { return TrailingBlock; } set { TrailingBlock = value; } }
    internal string c_U5W { get { return DefaultAsciiFont; } set { DefaultAsciiFont = value; } }
    internal string c_V5W { get { return DefaultEastAsianFont; } set { DefaultEastAsianFont = value; } }
    internal string c_W5W { get { return DefaultOtherFont; } set { DefaultOtherFont = value; } }
    internal string c_X5W { get { return DefaultComplexFont; } set { DefaultComplexFont = value; } }

    internal void c_TYB(Stream stream)
    {
        Read(stream);
        annotations = (FileInfo.c_M95 > 0 || FileInfo.c_N95 > 0) ? new Annotations(stream, FileInfo) : null;
    }

    // The comments' tables follow the others; the FIB keeps where they are.
    internal void c_FOB(Stream stream, bool includeStories)
    {
        Write(stream, includeStories);
        if (includeStories && annotations != null && annotations.c_WLC > 0)
            annotations.Write(stream, FileInfo);
    }
    // StoryType.E is the comment story and StoryType.D the endnotes' (as the story readers CommentStoryReader and EndnoteStoryReader set them);
    // TableStream.HasStory answers them from the tables at the matching FIB fields (see Comments).
    internal bool c_KJX(StoryType story)
    {
        if (story == StoryType.E && annotations != null) return annotations.c_WLC > 0;
        return HasStory(story);
    }
    internal BookmarkInfo[] c_D27() { return GetBookmarks(); }


    internal bool c_SFX() { return HasLists(); }
    internal void c_ZNB() { Clear(); annotations = null; }
    internal void c_EE8(int position, int page) { AddSection(position, page); }

    /// <summary>The comments' tables under the names the comment story's reader (CommentStoryReader), writer (CommentStoryWriter, DocFileWriter)
    /// and iterator (CommentIterator) use.</summary>
    [System.CLSCompliant(false)]
    internal class Annotations : NamedPositionTable
    {
        internal Annotations() { }
        internal Annotations(Stream stream, Fib info) : base(stream, info) { }

        /// <summary>The number of comments.</summary>
        internal int c_WLC { get { return entries.Count; } }
        /// <summary>Whether a comment's reference stands at this position of the main text.</summary>
        internal bool c_YS7(int position) { return ContainsStart(position); }
        /// <summary>A position where a comment's text starts (or, last, where the story ends).</summary>
        internal void c_ZS7(int position) { AddEnd(position); }
        internal int c_AT7(int index) { return GetEnd(index); }
        internal AnnotationRecord c_OA7(int index) { return GetEntry(index); }
        internal void c_HA7(AnnotationRecord entry, int position, int rangeStart, int rangeEnd) { AddEntry(entry, position, rangeStart, rangeEnd); }
    }
}
