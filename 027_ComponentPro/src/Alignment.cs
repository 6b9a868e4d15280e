/// <summary>
/// Three alignment widths whose values equal their byte counts: None 0, TwoBytes 2, FourBytes 4.
/// </summary>
internal enum Alignment
{
    None,
    TwoBytes = 2,
    FourBytes = 4
}
