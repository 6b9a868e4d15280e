using System;
using System.Net.Sockets;
using System.Reflection;

namespace ComponentPro.Net
{
    delegate bool TracertDelegate(string hostNameOrNetworkAddress);
}

internal static class TraceRouteMethods
{
    public static readonly MethodInfo Tracert;

    /// <summary>
    /// Looks up TraceRouteClient.Tracert(string) by reflection once, when the class is first used.
    /// If no such overload exists, Tracert stays null.
    /// </summary>
    static TraceRouteMethods()
    {
        Type type = typeof(ComponentPro.Net.TraceRouteClient);
        Tracert = type.GetMethod("Tracert", new Type[] { typeof(string) });
    }
}
