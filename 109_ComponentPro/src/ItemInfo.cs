/*
 * Holds one file system item's name, item type, length and creation, last write and last access
 * times. Of the properties shown, only Name has a setter, so the other values are read through
 * getters only.
 */
using System;

internal class ItemInfo
{
    private DateTime lastWriteTime;
    
    private DateTime lastAccessTime;

    private DateTime creationTime;

    private long length;

    private FileSystemItemType itemType;

    private string name;

    public DateTime CreationTime
    {
        get => creationTime;
    }

    public DateTime LastWriteTime
    {
        get => lastWriteTime;
    }

    public DateTime LastAccessTime
    {
        get => lastAccessTime;
    }
    
    public long Length
    {
        get => length;
    }

    public string Name
    {
        get => name;

        set => name = value;
    }

    public FileSystemItemType ItemType
    {
        get => itemType;
    }
}
