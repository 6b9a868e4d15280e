/*
 * c_eh carries an int and a list of strings in pairs. The packet constructor reads only the int
 * and leaves the string array unset. c_4a9bcaae writes the int, then each string in order.
 */
using System;

internal class c_eh : c_bg
{
    private readonly int version;
    private readonly string[] extensions;
    public c_eh(c_if packet) : base(c_bn.b)
    {
        version = packet.c_fe98c5a6();
    }
    public c_eh(int version, params string[] extensions) : base(c_bn.b)
    {
        this.version = version;
        // Strings must come in pairs; an odd count such as 3 throws ArgumentException.
        if (extensions.Length % 2 != 0)
        {
            throw new ArgumentException("Invalid extensions", "extensions");
        }
        this.extensions = extensions;
    }
    public override void c_4a9bcaae(c_if dest)
    {
        dest.c_759a07c9(version);
        foreach (string item in extensions)
        {
            // A null entry is written as an empty string so every position of each pair is still
            // written.
            if (item == null)
            {
                dest.c_759a07c9("");
            }
            else
            {
                dest.c_759a07c9(item);
            }
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int get_CproInt32()
    {
        return version;
    }
}
