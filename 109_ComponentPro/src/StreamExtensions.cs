/*
 * Wraps a stream in a NodeStream tied to a VFS node and its content, reusing the stream when it
 * already is one.
 */
using System;

using System.IO;

using ComponentPro.IO.FileSystem;

internal static class StreamExtensions
{
    public static Stream WrapForNode(
	this Stream 
	originalStream, 
	VfsNode vfsNode, 
	NodeContent content)
    {
        if (originalStream == null)
        {
            throw (new ArgumentNullException("originalStream"));
        }
        
        if (vfsNode == null)
        {
            throw (new ArgumentNullException("vfsNode"));
        }

        // An existing NodeStream is returned as is, so repeated calls never nest wrappers; content
        // itself is not checked for null.
        NodeStream nodeStream = originalStream as NodeStream;

        return (nodeStream == null ? new NodeStream(originalStream, 
				    content, 
				    vfsNode) : nodeStream);
    }
}
