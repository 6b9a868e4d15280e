/// <summary>
/// Contract for an indexed collection of archive entries searchable by name. It covers lookup by
/// position or name, adding, removing and deleting, sorting, and merging another index with a count
/// returned through out. It also covers cloning to an ArchiveItemList and listing matches under a
/// path into an ArchiveItemCollection.
/// </summary>
interface IArchiveItemIndex
{
    IArchiveItemInfo this[int index] { get; set; }
    IArchiveItemInfo Find(string name);
    int IndexOf(string name);

    IArchiveItemInfo FindDirectory(string name);

    int Count { get; }

    void Add(IArchiveItemInfo item);

    void RemoveAt(int index);

    void Remove(IArchiveItemInfo item);

    void Clear();

    ArchiveItemList Clone();

    void Delete(IArchiveItemInfo item);
    void Delete(string name);

    void Sort();   
    void Merge(IArchiveItemIndex items, out int count);

    ComponentPro.Compression.ArchiveItemCollection ListItems(ComponentPro.IO.FileSystem fileSystem, string path, string directory, string searchPattern, ComponentPro.IO.SearchCondition condition, ComponentPro.IO.ListDirFlags flags, out bool found, out bool isDirectory);

    bool Contains(string name);

    bool ContainsDirectory(string name);
}
