/*
 * Reads type G stories; its HeaderTextBoxStoryIterator must be set before base.c_LN8 positions the
 * stream at entry 0.
 */
using Word.Support;
using ComponentPro.Word.Silverlight;
using System;

[System.CLSCompliantAttribute(false)]
internal class HeaderTextBoxStoryReader : StoryReader
{
	public HeaderTextBoxStoryReader(Word97Reader context)
        : base(context)
    {
        c_Z1M = StoryType.G;
    }
    
	protected override void c_LN8()
    {
        c_RE8 = new HeaderTextBoxStoryIterator(c_PE8.Tables);
        base.c_LN8();
    }

}
