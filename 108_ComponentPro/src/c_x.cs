/*
 * Describes one file system item in which every value is optional. Each constructor argument that
 * is not null is stored and marks its c_dp bit in fields, and the rest keep their defaults.
 * Readers check get_Enum49_0 to learn which values are real, as c_gq does before applying a length
 * or timestamps.
 */
using System;

internal class c_x
{
    /// <summary>
    /// Example: passing only a name and a length of 10 sets c_dp.c and c_dp.d and nothing else.
    /// </summary>
    public c_x(c_z? itemType, c_do? attributes, string name, long? length, DateTime? creationTime, DateTime? lastAccessTime, DateTime? lastWriteTime)
    {
        if (itemType != null)
        {
            this.fields |= c_dp.a;
            this.itemType = itemType.Value;
        }
        if (attributes != null)
        {
            this.fields |= c_dp.b;
            this.attributes = attributes.Value;
        }
        if (name != null)
        {
            this.fields |= c_dp.c;
            this.name = name;
        }
        if (length != null)
        {
            this.fields |= c_dp.d;
            this.length = length.Value;
        }
        if (creationTime != null)
        {
            this.fields |= c_dp.e;
            this.creationTime = creationTime.Value;
        }
        if (lastAccessTime != null)
        {
            this.fields |= c_dp.f;
            this.lastAccessTime = lastAccessTime.Value;
        }
        if (lastWriteTime != null)
        {
            this.fields |= c_dp.g;
            this.lastWriteTime = lastWriteTime.Value;
        }
    }

    public DateTime get_CproDateTime()
    {
        return this.creationTime;
    }

    public DateTime get_CproDateTime1()
    {
        return this.lastAccessTime;
    }

    public DateTime get_CproDateTime2()
    {
        return this.lastWriteTime;
    }

    public long get_CproInt64()
    {
        return this.length;
    }

    public string get_CproString1()
    {
        return this.name;
    }

    /// <summary>
    /// Changes the name without touching fields, so an item built without a name still reports
    /// c_dp.c as unset.
    /// </summary>
    public void set_CproString1(string value)
    {
        this.name = value;
    }

    public c_do get_Enum48_0()
    {
        return this.attributes;
    }

    public c_dp get_Enum49_0()
    {
        return this.fields;
    }

    public c_z get_ItemType()
    {
        return this.itemType;
    }

    private DateTime lastAccessTime;

    private DateTime lastWriteTime;

    private DateTime creationTime;

    private c_do attributes;

    private c_dp fields;

    private long length;

    private c_z itemType;

    private string name;
}
