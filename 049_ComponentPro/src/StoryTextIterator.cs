// Written from their callers (the story readers c_HCB, c_GCB, StoryReader, HeaderStoryReader, FootnoteStoryReader, CommentStoryReader, EndnoteStoryReader, TextBoxStoryReader, HeaderTextBoxStoryReader and 049's HeaderTextBoxStoryIterator): the iterators over a .doc story's text ranges, the readable TextRangeIterator and its subclasses under the names the obfuscated readers use.
using System;
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;
using ComponentPro.Word.Silverlight;

/// <summary>
/// Walks a story's text: its ranges, the character runs and paragraphs of the formatted disk pages, the
/// piece boundaries. The readable TextRangeIterator under the names the readers use.
/// </summary>
[CLSCompliant(false)]
internal abstract class StoryTextIterator : TextRangeIterator
{
    protected StoryTextIterator(DocTextStream document) : base(document)
    {
    }

    // The iterator's state under the names 049's text box iterators use.
    protected DocTextStream c_D77 { get { return _document; } }
    protected int c_P77 { get { return _rangeIndex; } set { _rangeIndex = value; } }
    protected int c_Q77 { get { return _storyStart; } set { _storyStart = value; } }
    protected int c_R77 { get { return _storyEnd; } set { _storyEnd = value; } }
    protected int c_U77 { get { return _rangeStart; } set { _rangeStart = value; } }
    protected int c_V77 { get { return _rangeEnd; } set { _rangeEnd = value; } }

    /// <summary>The character position the reader has reached in the story (advanced by the characters read).</summary>
    internal int c_BCX;
    internal Papx c_W87 { get { return CurrentParagraph; } }

    internal void c_N77()
    {
        c_BCX = 0;
        Initialize();
    }
    internal bool c_X77(long position) { return AdvanceRange(position); }
    internal virtual int c_XMX(int index) { return StartRange(index); }
    internal override int StartRange(int index) { return base.StartRange(index); }
}

/// <summary>The main story's iterator over sections: the readable SectionIterator.</summary>
[CLSCompliant(false)]
internal class MainSectionIterator : SectionIterator
{
    internal MainSectionIterator(DocTextStream document) : base(document) { }

    internal int c_B77 { get { return SectionIndex; } }
}

/// <summary>The headers and footers story's iterator: the readable HeaderFooterIterator.</summary>
[CLSCompliant(false)]
internal class HeaderFooterStoryIterator : HeaderFooterIterator
{
    internal HeaderFooterStoryIterator(DocTextStream document) : base(document) { }

    internal int c_B77 { get { return SectionIndex; } set { SectionIndex = value; } }
}

/// <summary>The footnotes story's iterator.</summary>
[CLSCompliant(false)]
internal class FootnoteStoryIterator : FootnoteIterator { internal FootnoteStoryIterator(DocTextStream document) : base(document) { } }

/// <summary>The comments story's iterator.</summary>
[CLSCompliant(false)]
internal class CommentStoryIterator : CommentIterator { internal CommentStoryIterator(DocTextStream document) : base(document) { } }

/// <summary>The endnotes story's iterator.</summary>
[CLSCompliant(false)]
internal class EndnoteStoryIterator : EndnoteIterator { internal EndnoteStoryIterator(DocTextStream document) : base(document) { } }

/// <summary>The text boxes story's iterator (049's HeaderTextBoxStoryIterator, the header text boxes, derives from it).</summary>
[CLSCompliant(false)]
internal class TextBoxStoryIterator : TextBoxIterator { internal TextBoxStoryIterator(DocTextStream document) : base(document) { } }
