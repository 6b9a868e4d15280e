/*
 * Holds metadata for one file system entry: three timestamps, a length, an item type and a name.
 * Only the name can be set here.
 */
using System;

internal class c_x
{
    private DateTime lastWriteTime;
    private DateTime lastAccessTime;
    private DateTime creationTime;
    private long length;
    private c_z itemType;
    private string name;
    /// <summary>
    /// The three getters map to creation time, DateTime1 to last write, and DateTime2 to last
    /// access.
    /// </summary>
    public DateTime get_SeldaniaDateTime()
    {
        return this.creationTime;
    }
    public DateTime get_SeldaniaDateTime1()
    {
        return this.lastWriteTime;
    }
    public DateTime get_SeldaniaDateTime2()
    {
        return this.lastAccessTime;
    }
    public long get_SeldaniaInt64()
    {
        return this.length;
    }
    public string get_SeldaniaString1()
    {
        return this.name;
    }
    public void set_SeldaniaString1(string value)
    {
        this.name = value;
    }
    public c_z get_ItemType()
    {
        return this.itemType;
    }
}
