/// <summary>
/// Holds one immutable location string as a mail header value, and equality and hashing use that
/// exact string. The public constructor rejects null and runs the text through c_MY.c_XXH before
/// storing it, while Clone and Parse use a private constructor that skips that check. Parse reads
/// characters from a c_PX reader, passes the text through c_MY.c_E9G, strips one pair of enclosing
/// quotes or angle brackets, and percent-escapes control characters, space and DEL. Encode writes
/// the stored text through c_NX.c_VOD.
/// </summary>
internal class LocationHeader : ComponentPro.Net.Mail.IHeader
{
    private readonly string _location;

    public LocationHeader(string location) : this(location, true)
    {
    }

    /// <summary>
    /// Passing false skips the c_XXH check, but null is still rejected.
    /// </summary>
    private LocationHeader(string location, bool validate)
    {
        if (location == null)
        {
            throw new System.ArgumentNullException("location");
        }
        if (validate)
        {
            c_MY.c_XXH(location, "location", false);
        }
        _location = location;
    }

    public ComponentPro.Net.Mail.IHeader Clone()
    {
        return new LocationHeader(_location, false);
    }

    public string Location
    {
        get
        {
            return _location;
        }
    }

    public override string ToString()
    {
        return _location;
    }

    public void Encode(System.IO.TextWriter writer)
    {
        if (writer == null)
        {
            throw new System.ArgumentNullException("writer");
        }
        c_NX.c_VOD(writer, _location, true, false, 256);
    }

    public override int GetHashCode()
    {
        return _location.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        LocationHeader other = obj as LocationHeader;
        if (other == null)
        {
            return false;
        }
        // String.Equals(string) compares ordinally, so values differing only in case are not
        // equal.
        return _location.Equals(other._location);
    }

    internal static ComponentPro.Net.Mail.IHeader Parse(c_PX reader)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        reader.c_BXH(new char[0]);
        char current;
        while (!reader.c_KZG)
        {
            current = reader.c_CXH();
            // Reading stops at the first '(', so that character and anything after it are left out
            // of the value.
            if (current == '(')
            {
                break;
            }
            if (current != '\t')
            {
                builder.Append(current);
            }
        }
        string value = builder.ToString();
        value = c_MY.c_E9G(value);
        // Requiring more than two characters means a bare pair such as "" or <> is kept rather
        // than emptied.
        if (value.Length > 2)
        {
            char first = value[0];
            char last = value[value.Length - 1];
            if ((first == '"' && last == '"') || (first == '<' && last == '>'))
            {
                value = value.Substring(1, value.Length - 2);
            }
        }
        builder = new System.Text.StringBuilder();
        for (int index = 0; index < value.Length; index++)
        {
            int code = value[index];
            // Space becomes %20 and DEL becomes %7F. For example, "a b" turns into "a%20b".
            if (code <= 32 || code == 127)
            {
                builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "%{0:X2}", new object[] { code });
            }
            else
            {
                builder.Append(value[index]);
            }
        }
        return new LocationHeader(builder.ToString(), false);
    }
}
