/*
 * Reads type F stories, installing a TextBoxStoryIterator before base.c_LN8 positions the stream
 * at entry 0.
 */
using Word.Support;
using System;

[System.CLSCompliantAttribute(false)]
internal class TextBoxStoryReader : StoryReader
{
	public TextBoxStoryReader(Word97Reader context)
        : base(context)
    {
        c_Z1M = StoryType.F;
    }

    protected override void c_LN8()
    {
        c_RE8 = new TextBoxStoryIterator(c_PE8.Tables);
        base.c_LN8();
    }

}
