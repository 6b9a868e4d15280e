/*
 * Wraps a Dictionary: c_982f031f returns the stored value, or calls the factory once and stores
 * its result, even null; c_2df0c0ff only looks up, and c_982f0333 overwrites.
 */
using System;
using System.Collections.Generic;

// A simple lookup table that creates missing values on demand.
internal class c_v<TKey, TValue> {
    Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

    public TValue c_982f031f(TKey c, Func<TValue> d) {
        TValue e;
        if (!items.TryGetValue(c, out e)) {
            e = d();
            items[c] = e;
        }
        return e;
    }

    public bool c_2df0c0ff(TKey c, out TValue d) {
        return items.TryGetValue(c, out d);
    }

    public void c_982f0333(TKey c, TValue d) {
        items[c] = d;
    }
}
