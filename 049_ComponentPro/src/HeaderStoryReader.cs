/*
 * Reads type C stories, choosing a part by a c_PDB value and a number kept in the iterator's
 * c_B77. Setup selects part B of number c_HN8 and seeks to it, and StoryReader.c_GG8 moves c_JN8
 * on when TryContinueRange succeeds.
 */
using ComponentPro.Word;
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal class HeaderStoryReader : StoryReader
{
    public HeaderFooterStoryIterator c_QE8 { get { return (HeaderFooterStoryIterator)c_RE8; } }

	public HeaderStoryReader(Word97Reader context)
        : base(context)
    {
        c_Z1M = StoryType.C;
    }

    public override void c_YXB()
    {
        base.c_YXB();
        c_WKX(c_HN8);
    }

    public void c_WKX(int number)
    {
        // The number is 1-based here, so a c_HN8 of 1 stores 0.
        c_QE8.c_B77 = number - 1;
        c_QN8(c_PDB.B);
        c_YE8();
        c_ZE8();
    }

    public void c_QN8(c_PDB section)
    {
        c_JN8 = section;
        c_NN8();
    }

    /// <summary>
    /// The index is taken as a c_PDB value, not as an entry index.
    /// </summary>
    public override void c_XMX(int index)
    {
        c_QN8((c_PDB)index);
    }

    public override FileShapeAddress c_ADX()
    {
        int index = c_BG8(c_QE8.StoryStart, 1);

        return c_PE8.c_VGX.ExistingTextBoxes.GetShapeAnchor(c_Z1M, index);
    }

    protected override void c_NN8()
    {
        // With no Headers the reader parks in state F at c_PDB.A and leaves the stream position
        // untouched.
        if (c_PE8.c_VGX.Headers == null)
        {
            c_DH8 = ReaderElementType.F;
            c_JN8 = c_PDB.A;
            return;
        }
        c_LKX();
        c_DH8 = ReaderElementType.A;
        c_LE8.c_D57.Position = c_QE8.c_XMX((int)c_JN8);
    }

    protected override void c_LN8()
    {
        // The iterator is created only once and base.c_LN8 is skipped, so positioning is left to
        // c_WKX, called from c_YXB.
        if (c_RE8 == null)
        {
            c_RE8 = new HeaderFooterStoryIterator(c_PE8.Tables);
        }
    }

}
