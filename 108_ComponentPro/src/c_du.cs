/*
 * Keeps a string-keyed collection of objects by forwarding every lookup, write, removal, count and
 * enumeration to one private c_l<string, object>. That map is created in the constructor and never
 * replaced, and the class holds no other state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class c_du : IEnumerable, c_j
{
    public c_du()
    {
        this.items = new c_l<string, object>();
    }

    public bool c_5af5f161(string key)
    {
        return this.items.ContainsKey(key);
    }

    public bool c_a06a3ae6(string key)
    {
        return this.items.Remove(key);
    }

    public void c_e68add54(string key, object value)
    {
        // The callback ignores the existing entry and returns the new value, so writing a key that
        // is already present replaces it with the last value written.
        this.items.c_e68add54(key, value, (string name, object existing) => value);
    }

    public c_n<bool, object> c_bf6a9ed8(string key)
    {
        object value;
        // The found flag comes first; when the key is absent, the second item is whatever the
        // lookup left in the out variable.
        return new c_n<bool, object>(this.items.TryGetValue(key, out value), value);
    }

    public IEnumerator<KeyValuePair<string, object>> c_b44b7b6a()
    {
        return this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    [IndexerName("Item")]
    public object this[string key]
    {
        get
        {
            return this.items[key];
        }
        set
        {
            this.items[key] = value;
        }
    }

    public ICollection<string> Keys
    {
        get
        {
            return this.items.Keys;
        }
    }

    public ICollection<object> Values
    {
        get
        {
            return this.items.Values;
        }
    }

    public const string a = "___ComponentPro.Vfs_Attributes___";

    public const string b = "___ComponentPro.Vfs____DateTimeInfo";

    public const string c = "___ComponentPro.Vfs___IsRootDirectory";

    public const string d = "___ComponentPro.MountContext";

    private readonly c_l<string, object> items;
}
