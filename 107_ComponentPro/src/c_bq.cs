/*
 * Integer values 1 through 7 in declared order.
 */
using ComponentPro.IO.FileSystem;

internal enum c_bq : int
{
    a = 1,
    b,
    c,
    d,
    e,
    f,
    g
}
