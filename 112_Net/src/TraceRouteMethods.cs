/*
 * Caches a reflection handle to TraceRouteClient's Tracert(string) overload.
 */
using System;
using System.Reflection;

internal static class TraceRouteMethods {
	public static readonly MethodInfo Tracert = typeof ( ComponentPro.Net.TraceRouteClient ).GetMethod ( "Tracert", new Type[] { typeof ( string ) } );
}
