/// <summary>
/// Requires a long Size and a readable, writable Modified flag.
/// </summary>
internal interface IMessageItem {
    long Size { get; }
    bool Modified { get; set; }
}
