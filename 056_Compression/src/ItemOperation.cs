/// <summary>
/// Pending operations on an archive entry, with None as 0, the default.
/// </summary>
enum ItemOperation
{
    None = 0,
    Add = 1,
    MemoryAdd = 2,
    MemoryDelete = 3,
    MemoryRename = 4,
    Rename = 5,
    Remove = 6,
    Delete = 7,
    Replace = 8,
    Comment = 9,
    Attributes = 10,
    LastWriteTime = 11
}
