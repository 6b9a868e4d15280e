/*
 * Values 1 through 5.
 */
using ComponentPro.Net.Servers;

internal enum c_v : int
{
    a = 1,
    b,
    c,
    d,
    e
}
