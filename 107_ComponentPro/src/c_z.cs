/*
 * Four values, 0 through 3.
 */
using System.Security.Permissions;
using ComponentPro.Net.Servers;

internal enum c_z : int
{
    a,
    b,
    c,
    d
}
