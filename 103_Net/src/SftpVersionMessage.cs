/*
 * Parses an SSH_FXP_VERSION reply. After the type check it reads the version number, then name and
 * data strings in pairs while c_B4F stays above zero. Each pair is stored in a Hashtable keyed by
 * name.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

internal class SftpVersionMessage : c_LU
{
    public SftpVersionMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        if (messageType != (byte)SSH_FXP.VERSION)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.version = (int)reader.c_B5D();
        while (reader.c_B4F > 0)
        {
            string name = reader.c_JBB();
            string data = reader.c_JBB();
            // Hashtable.Add throws ArgumentException when a name repeats, so a reply listing the
            // same extension twice fails to parse.
            this.extensions.Add(name, data);
        }
    }

    /// <summary>
    /// Session only stores and returns a c_S2 value; it starts as null.
    /// </summary>
    public ComponentPro.Net.c_S2 Session
    {
        get
        {
            return this.session;
        }

        set
        {
            this.session = value;
        }
    }

    public int Version
    {
        get
        {
            return this.version;
        }
    }

    public string[] GetExtensionNames()
    {
        // Keys are copied into a new array, so callers cannot change the table; Hashtable gives no
        // fixed key order.
        string[] names = new string[extensions.Keys.Count];
        extensions.Keys.CopyTo(names, 0);
        return names;
    }

    public string GetExtensionData(string name)
    {
        // Returns null for a name the reply did not contain.
        return extensions[name] as string;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_VERSION ({0}, {1} extension{2})", version, extensions.Count, (extensions.Count == 1 ? "" : "s"));
    }

    private readonly int version = 0;
    private ComponentPro.Net.c_S2 session = null;
    private readonly Hashtable extensions = new Hashtable(0);
}
