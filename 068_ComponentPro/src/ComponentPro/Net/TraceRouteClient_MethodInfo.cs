/*
 * Caches a reflection handle to TraceRouteClient's public Tracert taking one string, or null if
 * none matches.
 */
using System.Reflection;

using ComponentPro.Net;

namespace ComponentPro.Net {
    internal static class TraceRouteClient_MethodInfo {
        public static readonly MethodInfo Tracert = typeof(TraceRouteClient).GetMethod("Tracert", new System.Type[] { typeof(string) });
    }
}
