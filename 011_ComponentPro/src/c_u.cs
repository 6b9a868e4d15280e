/*
 * Builds, per type, a table of c_t entries pairing a JSON key with a field or property. It uses
 * that table to write an object's members through a c_l writer, or to fill an object from a c_k
 * reader one key at a time. c_c6d2e94 caches each table per type in a c_v, so the reflection runs
 * once per type. Objects can take part in both directions through c_h, c_i, c_e, c_f and c_g, and
 * the static finders locate FormatJson and ParseJson methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

// Table of the json members of a type, built by reflection and cached per type.
internal class c_u {
    static c_v<Type, c_u> cache = new c_v<Type, c_u>();

    // void FormatJson(c_l) or string FormatJson() on value types
    public static MethodInfo c_d64d2a13(Type c) {
        // Only value types are searched, and a void FormatJson(c_l) wins over a string
        // FormatJson() when both exist.
        if (c.IsValueType) {
            MethodInfo mi = c.GetMethod(
                "FormatJson",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new Type[] { typeof(c_l) },
                null);
            if (mi != null && mi.ReturnType == typeof(void))
                return mi;

            mi = c.GetMethod("FormatJson", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null);
            if (mi != null && mi.ReturnType == typeof(string))
                return mi;
        }
        return null;
    }

    // TRTag ParseJson(c_k h)
    // TRTag ParseJson(String h)
    public static MethodInfo c_a7daac9d(Type c) {
        // ParseJson must be static and return exactly the type itself; the c_k overload is
        // preferred over the string one.
        MethodInfo mi = c.GetMethod("ParseJson", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(c_k) }, null);
        if (mi != null && mi.ReturnType == c)
            return mi;
        mi = c.GetMethod("ParseJson", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
        if (mi != null && mi.ReturnType == c)
            return mi;
        return null;
    }

    public List<c_t> a;
    /// <summary>
    /// Index of the last matched member, where TryFindMember starts its next search.
    /// </summary>
    int lastIndex;

    public c_u() { } // empty constructor for creating table manually

    public void c_759a07c9(c_l c, object d) {
        // Members with b set are skipped when writing but still accepted when reading; c_h's hook
        // runs before the members and c_i's after, both inside the braces.
        c.c_a1375c7e (() => {
            var h = d as c_h;
            if (h != null)
                h.c_cf4c31c (c);
            foreach (var i in from j in this.a where !j.b select j) {
                c.c_fb7ad6ad (i.a);
                c.c_51f15fdd (i.kp (d));
            }
            var l = d as c_i;
            if (l != null)
                l.c_3fffc07a (c);
        });
    }

    public void c_ea54f2d3(c_k c, object d) {
        var h = d as c_e;
        if (h != null)
            h.c_b63dd171 (c);

        // c_d03356af is handed a callback that routes each key string it supplies to c_a28cff10;
        // c_e's hook runs before it and c_f's after.
        c.c_d03356af (i => this.c_a28cff10 (c, d, i));

        var j = d as c_f;
        if (j != null)
            j.c_3c28e6f7 (c);
    }

    bool TryFindMember(string c, out c_t d) {
        for (var b = 0; b < this.a.Count; b ++) {
            // The search wraps around from the last match, so keys read in member order match on
            // the first try. With three members and lastIndex 1, a key for member 2 checks index
            // 1, then 2, and sets lastIndex to 2.
            var h = (b + this.lastIndex) % this.a.Count;
            var i = this.a [h];
            if (i.a == c) {
                this.lastIndex = h;
                d = i;
                return true;
            }
        }
        d = default(c_t);
        return false;
    }

    public void c_a28cff10(c_k c, object d, string e) {
        // let the instance handle the key itself first.
        var f = d as c_g;
        // A c_g returning true has consumed the key, and the table is not consulted.
        if (f != null && f.c_20566ace(c, e))
            return;

        c_t g;
        // A key with no matching member assigns nothing.
        if (this.TryFindMember (e, out g)) {
            object h;
            // With km set and a non-null current value, the reader fills that existing instance
            // and the setter is never called; otherwise a new value of the member type is read and
            // assigned.
            if (g.km) {
                h = g.kp (d);
                if (h != null) {
                    c.c_ea54f2d3 (h);
                    return;
                }
            }

            var i = c.c_8c7bd8b1(g.MemberType);
            g.ko (d, i);
        }
    }

    // Returns the cached member table of a type, built from its annotated
    // or public fields and properties
    public static c_u c_c6d2e94(Type c) {
        return cache.c_982f031f(c, () => {
            var b = c_w.c_7d0b19d(c);
            // h tells whether the type carries c_o and i whether any member does. A member without
            // c_o is only included when h is true or i is false, and then only if it is public.
            var h = c.GetCustomAttributes(typeof(c_o), true)
                     .OfType<c_o>().Any();
            var i = b.Any(j => j.GetCustomAttributes(typeof(c_o), false)
                            .OfType<c_o>().Any());
            return c_u.c_19fd74d8(c, j => {
                // c_p excludes a member outright, even one that also has c_o.
                if (j.GetCustomAttributes (typeof (c_p), false).Any ()) {
                    return null;
                }
                var k = (c_o) j.GetCustomAttributes (typeof (c_o), false)
                    .FirstOrDefault ();
                if (k != null) {
                    // The key is the attribute's Key or the member name with its first letter
                    // lowered, e.g. FirstName becomes firstName; KeepInstance and Deprecated go to
                    // km and b.
                    return new c_t {
                        Member = j,
                        a = k.Key ?? j.Name.Substring (0, 1).ToLower () + j.Name.Substring (1),
                        km = k.KeepInstance,
                        b = k.Deprecated
                    };
                }
                else if ((h || !i) && c_w.c_d71c847a (j)) {
                    return new c_t {
                        Member = j,
                        a = j.Name.Substring (0, 1).ToLower () + j.Name.Substring (1)
                    };
                }
                return null;
            });
        });
    }

    public static c_u c_19fd74d8(Type c, Func<MemberInfo, c_t> d) {
        var e = from g in c_w.c_7d0b19d(c)
            let h = d(g)
            where h != null
            select h;

        List<c_t> f;
        // KeepInstance on a value-typed member throws, naming the type and member.
        if ((f = e.ToList ()).FirstOrDefault (i => i.km && i.MemberType.IsValueType) != null)
            throw new InvalidOperationException (
                string.Format ("KeepInstance=true can only be applied to reference types ({0}.{1})", c.FullName, f.FirstOrDefault (i => i.km && i.MemberType.IsValueType).Member));

        // A type with no selected members gets no table, which makes c_bm's lookup fail for it.
        if (!f.Any ())
            return null;
        return new c_u {
            a = f
        };
    }
}

// Maps a JSON key to a field or property of a type.
internal class c_t {
    /// <summary>
    /// a is the JSON key; km keeps the existing instance when reading; b marks a member skipped
    /// when writing.
    /// </summary>
    public string a;
    public bool km;
    public bool b;

    // Setting the member also sets up its getter and setter.
    public MemberInfo Member {
        get {
            return this.member;
        }
        // Member must be a PropertyInfo or FieldInfo, since anything else fails the FieldInfo
        // cast; kp and ko are rebuilt on each assignment.
        set {
            this.member = value;
            if (this.Member is PropertyInfo) {
                this.kp = d => ((PropertyInfo)this.Member).GetValue (d, null);
                this.ko = (d, e) => ((PropertyInfo)this.Member).SetValue (d, e, null);
            } else {
                this.kp = ((FieldInfo)this.Member).GetValue;
                this.ko = ((FieldInfo)this.Member).SetValue;
            }
        }
    }

    public Type MemberType {
        get {
            return this.Member is PropertyInfo
                 ? ((PropertyInfo)this.Member).PropertyType
                 : ((FieldInfo)this.Member).FieldType;
        }
    }

    MemberInfo member;
    public Action<object, object> ko;
    public Func<object, object> kp;
}
