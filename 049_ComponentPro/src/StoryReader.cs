/*
 * Base for the story readers: it borrows the parent reader's stream and data, builds a story
 * iterator, seeks to entry c_S04 and tracks moves past range ends. Subclasses set c_Z1M and an
 * iterator in c_LN8, and the constructor runs the whole setup chain c_NE8, c_YXB, c_LN8, c_XMX(0),
 * c_NN8.
 */
using ComponentPro.Word;
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal abstract class StoryReader : Word97ReaderBase, c_NBB, c_MBB
{
    /// <summary>
    /// Set only in c_GG8, when a story other than type C moves on to the next entry.
    /// </summary>
    bool advancedToNext;
    internal bool c_LK8
    { get { return advancedToNext; } }

    Word97Reader parent;
    protected int c_HN8 = 1;
    protected c_PDB c_JN8 = c_PDB.A;
    public c_PDB c_PDB { get { return c_JN8; } }
    /// <summary>
    /// Stays -1 until c_LN8 selects entry 0.
    /// </summary>
    protected int c_S04 = -1;
    public int c_FMX { get { return c_S04; } }

    public StoryTextIterator c_QE8 { get { return c_RE8; } }

    public StoryReader(Word97Reader context)
        : base(context.c_LE8)
    {
        parent = context;
        c_NZ0 = context.c_MTW;
        c_EH8 = context.c_DUW;

        parent.c_DG8();

        c_NE8();
    }

	public StoryType c_RJA
	{
		get
		{
			return c_Z1M;
		}
	}

	public override FieldCharacter c_WEX()
	{
        int index = c_BG8(c_QE8.StoryStart, 1);

        return c_PE8.c_VGX.FieldTables.GetFieldCharacter(c_Z1M, index);
	}

    public virtual void c_YXB()
    {
        // c_PE8 is refreshed from the parent before the iterator is built, since c_LN8 reads
        // c_PE8.Tables.
        c_PE8 = parent.c_PE8;
        c_LN8();
        c_YE8();
        c_ZE8();
    }

    public virtual void c_XMX(int index)
    {
        c_S04 = index;
        c_NN8();
    }

    protected virtual void c_LN8()
    {
        c_XMX(0);
    }

    protected override long c_KJ8(long length)
    {
        long result = base.c_KJ8(length);
        // Clamps the base result to c_QE8.RangeEnd, so a read never runs past that limit.
        return Math.Min(result, c_QE8.RangeEnd);
    }

    protected override void c_NE8()
	{
        c_YXB();
    }

    protected virtual void c_NN8()
    {
        c_LE8.c_D57.Position = c_QE8.c_XMX(c_S04);
    }

    protected override void c_GG8(long position)
    {
        advancedToNext = false;
        base.c_GG8(position);
        // Type C stories step c_JN8 to the next part instead of c_S04 and never set
        // advancedToNext.
        if (c_Z1M == StoryType.C)
        {
            if (((HeaderFooterStoryIterator)c_QE8).TryContinueRange(position, c_JN8))
            {
                c_JN8++;
            }
        }
        else if (c_QE8.c_X77(position))
        {
            c_S04++;
            advancedToNext = true;
        }
        c_YE8();
        c_ZE8();
    }

    public override void c_LKX()
    {
        parent.c_DG8();
        base.c_LKX();
    }

}
