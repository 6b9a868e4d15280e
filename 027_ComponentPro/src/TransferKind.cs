/// <summary>
/// Three transfer kinds numbered 0, 1 and 2.
/// </summary>
internal enum TransferKind
{
    Kind0,
    Kind1,
    Kind2
}
