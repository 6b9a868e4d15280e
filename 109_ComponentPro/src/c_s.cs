/*
 * Declares three shared string-to-int dictionaries, none of which is created in this class.
 */
using System.Collections.Generic;

class c_s
{
    internal static Dictionary<string, int> a;
    internal static Dictionary<string, int> b;
    internal static Dictionary<string, int> c;
}
