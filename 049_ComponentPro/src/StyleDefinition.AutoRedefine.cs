// Written from its caller (TableStream.ApplyStyles, which copies it from the writer's style StyleSheetStyle, where nothing
// sets it yet): the style's flag that the STD's flag word holds first, before fSemiHidden (c_L4W) and
// fUnhideWhenUsed (c_N4W) as TableStream copies them: fAutoRedef, the style redefined from the paragraphs using it.
internal partial class StyleDefinition
{
    private const int AutoRedefineBit = 0;

    internal bool c_MZ6
    {
        get { return GetFlag(AutoRedefineBit); }
        set { SetFlag(AutoRedefineBit, value); }
    }
}
