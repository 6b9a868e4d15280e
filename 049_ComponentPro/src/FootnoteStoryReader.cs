/*
 * Reads type B stories through four virtual hooks that the endnote reader replaces. c_OK8 reports
 * each new stream position at an available offset once, and c_W9W forces state F at the last
 * entry.
 */
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal class FootnoteStoryReader : StoryReader
{
    protected int c_RN8 = -1;

	public FootnoteStoryReader(Word97Reader context)
        : base(context)
    {
        // Runs after the base constructor has already built the iterator through c_LN8.
        c_AEC();
    }

    public bool c_OK8
    {
        get
        {
            bool changed = false;
            bool available = c_TN8();
            if (available)
            {
                // With c_RN8 at -1 and the position at 120, this yields true and stores 120; a
                // second call at 120 yields false.
                changed = (c_LE8.c_D57.Position != c_RN8) && available;
                c_RN8 = (int)c_LE8.c_D57.Position;
            }
            return changed;
        }
    }

    protected override void c_LN8()
    {
        c_UN8();
        base.c_LN8();
    }

    protected virtual bool c_TN8()
    {
        var offset = c_BG8(c_QE8.RangeStart, c_CH8.Length);
        return c_PE8.Tables.Tables.Footnotes.c_YS7(offset) && offset != 0;
    }

    protected virtual void c_AEC()
    {
        c_Z1M = StoryType.B;
    }

    protected virtual void c_UN8()
    {
        c_RE8 = new FootnoteStoryIterator(c_PE8.Tables);
    }

    protected virtual bool c_VN8()
    {
        if (c_PE8.Tables.Tables.Footnotes.c_WLC != c_S04 + 1)
        {
            return false;
        }
        return true;
    }

    public override ReaderElementType c_W9W()
    {
        ReaderElementType state = base.c_W9W();
        if (c_VN8())
        {
            state = ReaderElementType.F;
        }
        return state;
    }

}
