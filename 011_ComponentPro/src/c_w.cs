/*
 * Reflection and time helpers for the serializer: member listing, generic interface lookup,
 * public-member tests, mapping abstract collection types to concrete ones, and DateTime to
 * epoch-millisecond conversion.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Reflection and date helpers for JSON serialization
static class c_w {

    /// <summary>
    /// Yields instance fields and properties of any visibility: b's declared ones first, then each
    /// base type's in turn, ending with an empty array once BaseType is null.
    /// </summary>
    public static IEnumerable<MemberInfo> c_7d0b19d(Type b) {
        if (b == null) {
            return new FieldInfo[] { };
        }

        var h = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        return b.GetMembers(h)
             .Where(c => c is FieldInfo || c is PropertyInfo)
             .Concat(c_7d0b19d(b.BaseType));
    }

    /// <summary>
    /// Returns the first implemented interface built from generic definition c, e.g.
    /// IList&lt;int&gt; for List&lt;int&gt; and IList&lt;&gt;, or null.
    /// </summary>
    public static Type c_11c65aa5(Type b, Type c) {
        foreach(var i in b.GetInterfaces()) {
            if (i.IsGenericType && i.GetGenericTypeDefinition () == c)
                return i;
        }
        return null;
    }

    /// <summary>
    /// A property counts as public when its getter is public, whatever its setter.
    /// </summary>
    public static bool c_d71c847a(MemberInfo b) {
        if (b is FieldInfo)
            return ((FieldInfo)b).IsPublic;
        if (b is PropertyInfo) {
            var c = ((PropertyInfo)b).GetGetMethod(true);
            return c != null && c.IsPublic;
        }
        return false;
    }

    /// <summary>
    /// Maps IList&lt;T&gt; to List&lt;T&gt;, IDictionary&lt;string,V&gt; to
    /// Dictionary&lt;string,V&gt;, IEnumerable to List&lt;object&gt; and IDictionary to
    /// Dictionary&lt;string,object&gt;; other types, such as IDictionary&lt;int,V&gt;, come back
    /// unchanged.
    /// </summary>
    public static Type c_7a1b5d0a(Type b) {
        // most of the cases, the type can be assigned directly
        if (b.IsGenericType) {
            // generic list interfaces are created as List<T>
            var c = b.GetGenericTypeDefinition ();
            if (c == typeof (IList<>))
                return typeof (List<>).MakeGenericType(b.GetGenericArguments());
            // we always want strings as keys because JSON is JSON.
            if (c == typeof (IDictionary<,>) && b.GetGenericArguments()[0] == typeof (string))
                return typeof (Dictionary<,>).MakeGenericType(b.GetGenericArguments());
        }
        if (b == typeof (IEnumerable))
            return typeof (List<object>);
        if (b == typeof (IDictionary))
            return typeof (Dictionary<string, object>);
        return b;
    }

    public static long c_85078aed(System.DateTime b) {
        // The cast truncates fractional milliseconds toward zero, and the value's Kind is not
        // taken into account.
        return (long)((b.Subtract(new System.DateTime(1970, 1, 1))).TotalMilliseconds);
    }

    public static System.DateTime c_2ef7fe4e(long b) {
        // Inverse of c_85078aed: 1500 gives one and a half seconds after the epoch.
        return new DateTime(1970, 1, 1).AddMilliseconds(b);
    }
}
