/*
 * A typed list of c_SX entries on top of HeaderValueCollection, parsed from a header value or
 * written back to one. The reader constructor repeatedly skips ',', ';', '<', whitespace and
 * comments, then hands the reader to c_SX.c_AMB until the value ends. ToString joins entries with
 * ', ', while Encode writes ',' followed by c_NX.c_LVH between entries. Add and the indexer setter
 * reject null.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using ComponentPro.Net.Mail;

internal sealed class UrlCollection : HeaderValueCollection, IEnumerable<c_SX>
{
    public UrlCollection()
        : base(typeof(c_SX))
    {
    }

    public static implicit operator UrlCollection(c_SX url)
    {
        if (url == null)
        {
            throw new ArgumentNullException("url");
        }

        UrlCollection dNewResult = new UrlCollection();

        dNewResult.Add(url);

        return dNewResult;
    }

    public static implicit operator UrlCollection(string urls)
    {
        if (urls == null)
        {
            throw new ArgumentNullException("urls");
        }

        // A string converts by parsing all of its entries, not by wrapping it as one.
        return new UrlCollection(new HeaderValueReader(urls));
    }

    public int Add(c_SX url)
    {
        if (url == null)
        {
            throw new ArgumentNullException("url");
        }

        return base.c_TNB(url);
    }

    public new c_SX this[int index]
    {
        get
        {
            return (c_SX)base[index];
        }

        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            base[index] = value;
        }
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();

        bool first = true;
        foreach (c_SX url in this)
        {
            if (!first)
            {
                builder.Append(", ");
            }

            first = false;
            builder.Append(url.ToString());
        }

        return builder.ToString();
    }

    public override void Encode(TextWriter writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException("writer");
        }

        bool first = true;
        foreach (c_SX url in this)
        {
            if (!first)
            {
                writer.Write(",");
                c_NX.c_LVH(writer);
            }

            first = false;

            url.Encode(writer);
        }
    }

    private UrlCollection(HeaderValueReader reader)
        : this()
    {
        // The loop ends only at the end of the value, so each c_SX.c_AMB call must advance the
        // reader. A null result would make Add throw.
        while (true)
        {
            reader.SkipSeparators(',', ';', '<');

            if (reader.EndOfValue)
            {
                break;
            }

            c_SX url = c_SX.c_AMB(reader);

            Add(url);
        }
    }

    internal static IHeader Parse(HeaderValueReader reader)
    {
        return new UrlCollection(reader);
    }

    public void CopyTo(c_SX[] array, int index)
    {
        base.CopyTo(array, index);
    }

    IEnumerator<c_SX> IEnumerable<c_SX>.GetEnumerator()
    {
        // Adapts the base non-generic enumerator to the typed interface through c_VU.c_RBA.
        return c_VU.c_RBA<c_SX>(GetEnumerator());
    }
}
