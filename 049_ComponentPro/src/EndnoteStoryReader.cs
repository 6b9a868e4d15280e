/*
 * Runs the footnote reader's flow for type D stories, with its hooks switched to an
 * EndnoteStoryIterator and the Comments table under c_PE8.Tables.Tables.
 */
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal class EndnoteStoryReader : FootnoteStoryReader
{
	public EndnoteStoryReader(Word97Reader context)
        : base(context)
    {
    }

    protected override bool c_TN8()
    {
        var offset = c_BG8(c_QE8.RangeStart, c_CH8.Length);
        // An offset of 0 never counts as available, even if c_YS7 accepts it.
        return c_PE8.Tables.Tables.Comments.c_YS7(offset) && offset != 0;
    }

    protected override void c_AEC()
    {
        c_Z1M = StoryType.D;
    }

    protected override void c_UN8()
    {
        c_RE8 = new EndnoteStoryIterator(c_PE8.Tables);
    }

    protected override bool c_VN8()
    {
        if (c_PE8.Tables.Tables.Comments.c_WLC != c_S04 + 1)
        {
            return false;
        }
        return true;
    }

}
