/*
 * Wraps a stream in a c_bb bound to a file system node and its content. A stream that already is a
 * c_bb is returned unchanged, so wrapping twice never nests.
 */
using System;
using System.IO;
using ComponentPro.IO.FileSystem;

internal static class c_ba
{
    public static Stream c_8788cc60(this Stream originalStream, c_n vfsNode, NodeContent content)
    {
        if (originalStream == null) {
            throw new ArgumentNullException("originalStream");
        }
        if (vfsNode == null) {
            throw new ArgumentNullException("vfsNode");
        }
        c_bb existing = originalStream as c_bb;
        Stream result = existing;
        if (existing == null) {
            result = new c_bb(originalStream, content, vfsNode);
        }
        return result;
    }
}
