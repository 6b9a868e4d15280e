/*
 * Exposes a c_o as SimpleFileSystem.
 */
using ComponentPro.IO.FileSystem;

internal interface c_k
{
    c_o SimpleFileSystem { get; }
}
