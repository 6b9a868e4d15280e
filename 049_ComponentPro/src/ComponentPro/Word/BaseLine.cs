// Written from its callers in 048 (no part holds it): the base of a laid-out line of text (048's MergeFieldLine,
// the line of a merge field's result, derives from it and draws, measures and splits itself).
namespace ComponentPro.Word
{
    internal abstract class BaseLine
    {
    }
}
