/*
 * Writes .NET values to a TextWriter as JSON text. c_51f15fdd picks a formatter by runtime type:
 * first the shared kb table, then enums, dictionaries and other enumerables, and otherwise a
 * formatter built by a from a FormatJson method or a c_u member table, which is then stored in kb.
 * Arrays and objects go through c_4fa1a19e and c_a1375c7e. Their callback must call c_b614394
 * before each element, or c_d529c248 or c_fb7ad6ad before each key, and the opening bracket is
 * only written at the first element. The depth, line-start, element and block-character fields are
 * shared by all these calls, and each nested block saves and restores the element flag and block
 * character.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;

// An internal class to aid in json serialization.
internal class c_bm : c_l {

    // Formatting functions for primitive types; looked-up types are cached here as well
    public static Dictionary<Type, Action<c_l, object>> kb = new Dictionary<Type, Action<c_l, object>> {
        { typeof(string), (h, i) => h.c_5ba086f((string)i) },
        { typeof(char), (h, i) => h.c_5ba086f(((char)i).ToString()) },
        { typeof(bool), (h, i) => h.c_bc94efdc((((bool)i)) ? "true" : "false") },
        { typeof(int),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(uint),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(long),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(ulong),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(short),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(ushort),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(decimal),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(byte),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(sbyte),
            (h, i) => h.c_bc94efdc((string)Convert.ChangeType(i, typeof(string), CultureInfo.InvariantCulture)) },
        { typeof(DateTime), (h, i) => h.c_bc94efdc(((long)c_w.c_85078aed((System.DateTime) i)).ToString(CultureInfo.InvariantCulture)) },
        { typeof(float),
            (h, i) => h.c_bc94efdc(((float)i).ToString("R", CultureInfo.InvariantCulture)) },
        { typeof(double),
            (h, i) => h.c_bc94efdc(((double)i).ToString("R", CultureInfo.InvariantCulture)) },
        { typeof(byte[]),
            (h, i) => {
                // Byte arrays become a quoted Base64 string, so the bytes 1, 2, 3 are written as
                // "AQID".
                h.c_bc94efdc("\"");
                h.c_bc94efdc(System.Convert.ToBase64String((byte[])i));
                h.c_bc94efdc("\"");
            }
        }
    };

    // Looks up the formatting function for a given type
    public static Func<Type, Action<c_l, object>> a = h => {
        // First, we'll check whether the type has FormatJson as instance method
        MethodInfo mi = c_u.c_d64d2a13(h);
        // c_d64d2a13 only returns a method for value types, so reference types go straight to the
        // member table.
        if (mi != null) {
            // If it's void type, the method writes itself to the writer
            if (mi.ReturnType == typeof(void)) {
                // The void form is invoked on the value with the writer as its argument and writes
                // its own JSON.
                return (i, j) => mi.Invoke(j, new object[] { i });
            }
            // If it's string type, we'll write its result as a json string
            if (mi.ReturnType == typeof(string)) {
                // The string form's result is written as an escaped, quoted JSON string.
                return (i, j) => i.c_5ba086f((string)mi.Invoke(j, new object[] {}));
            }
        }

        // Finally, we'll fall back to the member table of the type
        c_u table = c_u.c_c6d2e94(h);
        // The member table writes the value as a JSON object of its selected fields and
        // properties.
        if (table != null) {
            return (i, j) => table.c_759a07c9(i, j);
        }

        // A null result makes c_51f15fdd throw InvalidDataException for the type.
        return null;
    };

    TextWriter writer;
    /// <summary>
    /// Indent level in tabs; raised when a block writes its opening character and lowered before
    /// its closing one.
    /// </summary>
    int depth;
    /// <summary>
    /// True right after a new line was started and at construction, so repeated c_2642471a calls
    /// never emit blank lines.
    /// </summary>
    bool atLineStart;
    /// <summary>
    /// Whether the innermost block has written its first element, which decides between writing a
    /// comma and writing the opening bracket.
    /// </summary>
    bool hasElements;
    c_c options;
    /// <summary>
    /// '[' or '{' of the innermost open block; the default '\0' outside any block makes the element
    /// methods throw.
    /// </summary>
    char blockChar;

    public c_bm(TextWriter h, c_c i) {
        writer = h;
        atLineStart = true;
        hasElements = false;
        options = i;
    }

    // Starts a new indented line when pretty printing
    public void c_2642471a() {
        if (atLineStart) return;
        // Newlines and tabs are only written with the c_c.b option set; otherwise the call just
        // marks the line as started.
        if ((options & c_c.b) != 0) {
            c_bc94efdc("\n");
            c_bc94efdc(new string('\t', depth));
        }
        this.atLineStart = true;
    }

    // Write a seperator and increments depth level
    // Writes indent for non-inline part.
    private void WriteSeparator() {
        // Later elements get a comma, then a new line at the current depth.
        if (hasElements) {
            c_bc94efdc (",");
            c_2642471a ();
        }
        else {
            // First element: the opening character follows a line break, then depth rises and
            // content starts one level in, so a pretty array holding 1 at top level comes out as
            // "[\n\t1\n]".
            c_2642471a ();
            depth ++;
            c_bc94efdc (blockChar.ToString ());
            c_2642471a ();
        }
        this.hasElements = true;
    }

    public void c_b614394() {
        // Array elements are only valid directly inside a c_4fa1a19e callback; a nested block
        // restores blockChar when it ends.
        if(blockChar != '[') throw new InvalidOperationException("Attempt to write array element when not in array block");
        WriteSeparator();
    }

    public void c_d529c248(string h) {
        if(blockChar != '{') throw new InvalidOperationException("Attempt to write dictionary element when not in dictionary block");
        WriteSeparator();
        // This key is escaped, whereas c_fb7ad6ad writes its key between quotes unescaped, so that
        // one suits only names needing no escapes.
        c_5ba086f(h);
        // With pretty printing the colon is followed by a space.
        c_bc94efdc((options & c_c.b) != 0 ? ": " : ":");
    }

    public void c_fb7ad6ad(string h) {
        if(blockChar != '{') throw new InvalidOperationException("Attempt to write dictionary element when not in dictionary block");
        WriteSeparator();
        c_bc94efdc("\"");
        c_bc94efdc(h);
        c_bc94efdc("\"");
        c_bc94efdc((options & c_c.b) != 0 ? ": " : ":");
    }

    // Assumes the value provided is already well formed
    public void c_bc94efdc(string h) {
        // Clearing atLineStart lets the next c_2642471a start a new line.
        atLineStart = false;
        writer.Write(h);
    }

    // return index of the next char which needs escaping, if any
    static int FindEscapeIndex(string h, int i) {
        // Scans from index i; for "a\"b" starting at 0 it returns 1, and it returns -1 once
        // nothing further needs escaping.
        for (int j = h.Length; i < j; i++) {
            switch (h[i]) {
                case '\\': case '/': case '"': case '\u2028': case '\u2029':
                    return i;
                default:
                    // Control characters below 32 and the range 127 to 159 are escaped too.
                    if (h[i] < 32 || (h[i] >= 127 && h[i] <= 159))
                        return i;
                    break;
            }
        }
        return -1;
    }

    // Writes the string quoted and escaped, or null.
    public void c_5ba086f(string h) {
        atLineStart = false;

        if (h == null) {
            writer.Write("null");
            return;
        }

        writer.Write ("\"");
        int i = 0, j;
        // Each pass copies the unescaped run before index j, writes one escape, and resumes after
        // it, so "a/b" becomes "a\/b" in quotes.
        while ((j = FindEscapeIndex (h, i)) >= 0) {
            if (j > i)
                writer.Write (h.Substring (i, j - i));

            switch (h[j]) {
                case '"': writer.Write("\\\""); break;
                case '\\': writer.Write("\\\\"); break;
                case '/': writer.Write("\\/"); break;
                case '\b': writer.Write("\\b"); break;
                case '\f': writer.Write("\\f"); break;
                case '\n': writer.Write("\\n"); break;
                case '\r': writer.Write("\\r"); break;
                case '\t': writer.Write("\\t"); break;
                default: writer.Write(String.Format("\\u{0:x4}", (int)h[j])); break;
            }

            i = j + 1;
        }
        if (h.Length > i)
            writer.Write (h.Substring (i));
        writer.Write ("\"");
    }

    /// <summary>
    /// Runs the callback with this block's bracket as blockChar and a fresh hasElements, restoring
    /// both afterwards so the enclosing block keeps its own comma state. If no element was written,
    /// both characters are written together as "[]" or "{}"; otherwise WriteSeparator already wrote
    /// the opening one and only the depth is unwound before the closing one.
    /// </summary>
    void WriteBlock(string h, string i, Action j) {
        var k = blockChar;
        blockChar = h[0];
        var l = hasElements;
        hasElements = false;
        j();
        if (hasElements) {
            this.depth --;
            this.c_2642471a();
        } else {
            this.c_bc94efdc (h);
        }
        this.c_bc94efdc (i);
        this.hasElements = l;
        blockChar = k;
    }

    public void c_4fa1a19e(System.Action h) {
        this.WriteBlock("[", "]", h);
    }

    public void c_a1375c7e(System.Action h) {
        this.WriteBlock("{", "}", h);
    }

    /// <summary>
    /// Null is written as the literal null; anything else by the first matching rule below, in
    /// order.
    /// </summary>
    public void c_51f15fdd(object h) {
        this.atLineStart = false;
        if (h == null) {
            this.writer.Write ("null");
        } else {
            var i = h.GetType();
            var j = Nullable.GetUnderlyingType(i);
            if (j != null) i = j;
            Action<c_l, object> k;
            bool found;
            // kb is shared by all writers, so reads and writes take its lock. Its entries write
            // integers and decimals with the invariant culture, float and double in round-trip "R"
            // format, and DateTime as whole milliseconds since the Unix epoch.
            lock (kb) found = kb.TryGetValue(i, out k);
            if (found) {
                k(this, h);
            }
            else if (i.IsEnum) {
                // Flags enums are written as their unsigned 32-bit number so combined values
                // survive; other enums as their quoted ToString name.
                if (i.GetCustomAttributes (typeof (FlagsAttribute), false).Any ())
                    c_bc94efdc( Convert.ToUInt32(h).ToString(CultureInfo.InvariantCulture) );
                else
                    c_5ba086f(h.ToString ());
            }
            else if (h is IDictionary) {
                // The non-generic IDictionary is tested first, so a type implementing both
                // dictionary interfaces takes this branch; keys become strings by concatenation.
                var l = h as IDictionary;
                c_a1375c7e(() => {
                    foreach (var m in l.Keys) {
                        c_d529c248("" + m);
                        c_51f15fdd(l[m]);
                    }
                });
            }
            else if (h is IDictionary<string, object>) {
                var l = h as IDictionary<string, object>;
                c_a1375c7e(() => {
                    foreach (var m in l.Keys) {
                        c_d529c248(m);
                        c_51f15fdd(l[m]);
                    }
                });
            }
            else if (h is IEnumerable) {
                // Strings and byte arrays never reach this branch because kb already handles them.
                var l = h as IEnumerable;
                c_4fa1a19e(() => {
                    foreach (object m in l) {
                        c_b614394();
                        c_51f15fdd(m);
                    }
                });
            }
            else {
                // The looked-up formatter is stored in kb so the reflection runs once per type.
                var l = a(i);
                if (l != null) {
                    // The shared static table is written under a lock on the table itself.
                    lock (kb) kb[i] = l; // cache locally for better perf
                    l(this, h);
                } else
                    throw new InvalidDataException(String.Format("Don't know how to write '{0}' to json", h.GetType()));
            }
        }
    }
}
