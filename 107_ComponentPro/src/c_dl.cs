/*
 * c_g extension adding c_bf850f7f, which returns a c_x.
 */
using ComponentPro.IO;
using ComponentPro.IO.FileSystem;

internal interface c_dl : c_g
{
    c_x c_bf850f7f();
}
