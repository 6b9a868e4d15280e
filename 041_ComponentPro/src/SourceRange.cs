/// <summary>
/// Mutable struct of public fields; its default has every number zero, Kind Start.
/// </summary>
internal struct SourceRange
{
    public int StartLine;
    public int StartColumn;
    public int EndLine;
    public int EndColumn;
    public int StartIndex;
    public int EndIndex;
    public RangeKind Kind;
}
