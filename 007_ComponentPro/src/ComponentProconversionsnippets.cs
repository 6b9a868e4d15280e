/*
 * Extension shims that map ToByteArray onto MemoryStream.ToArray and Socket.Close onto Dispose,
 * plus an attribute with no members.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;

static class CompatExtensions
{
    public static byte[] ToByteArray(this MemoryStream stream)
    {
        return stream.ToArray();
    }

    public static void Close(this System.Net.Sockets.Socket socket)
    {
        socket.Dispose();
    }
}

class HelperAttribute : Attribute
{
    public HelperAttribute()
    {
    }
}
