/*
 * Reads type E stories, exposing the record, name and offsets of the entry at index c_S04 from
 * c_PE8.c_VGX.c_PFQ. Its CommentStoryIterator is installed before the base setup positions the
 * stream.
 */
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal class CommentStoryReader : StoryReader
{	
    public bool c_WN8
    {
        get
        {
            // The offset is built from the range start and c_CH8.Length, then tested by c_YS7.
            var offset = c_BG8(c_QE8.RangeStart, c_CH8.Length);
            return c_PE8.Tables.Tables.c_PFQ.c_YS7(offset);
        }
    }

    public CommentStoryReader(Word97Reader context)
        : base(context)
    {
        c_Z1M = StoryType.E;
    }

    public AnnotationRecord c_GMX
    {
        get
        {
            return c_PE8.c_VGX.c_PFQ.c_OA7(c_S04);
        }
    }
    public string c_HYG
    {
        get
        {
            return (c_PE8.c_VGX.c_PFQ.GetName(c_S04));
        }
    }
    public int c_H7W
    {
        get
        {
            return c_PE8.c_VGX.c_PFQ.GetStartOffset(c_S04);
        }
    }
    public int c_J7W
    {
        get
        {
            return c_PE8.c_VGX.c_PFQ.GetEndOffset(c_S04);
        }
    }

    public override ReaderElementType c_W9W()
    {
        base.c_W9W();
        // With c_WLC at 3, c_S04 at 2 forces state F, whatever the base step left in c_DH8.
        if (c_PE8.Tables.Tables.c_PFQ.c_WLC == c_S04 + 1)
        {
            c_DH8 = ReaderElementType.F;
        }
        return c_DH8;
    }

    public int c_FCC
    {
        get
        {
            return c_PE8.c_VGX.c_PFQ.GetStart(c_S04);
        }
    }

    protected override void c_LN8()
    {
        // Set first, since base.c_LN8 calls c_XMX(0), which positions the stream through this
        // iterator.
        c_RE8 = new CommentStoryIterator(c_PE8.Tables);
        base.c_LN8();
    }

}
