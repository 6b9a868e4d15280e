/*
 * Looks up IcmpClient's Send, Receive and two Echo overloads once, by name and exact parameter
 * types, and keeps the MethodInfo objects in static fields; GetMethod gives null if a signature
 * does not match.
 */
using System;
using System.Reflection;

// ReSharper disable once CheckNamespace
static class ReflectionCache {
	public static readonly MethodInfo ProbeWrite = typeof(ComponentPro.Net.IcmpClient).GetMethod("Send", new[] {typeof(ComponentPro.Net.IcmpMessage)});
	
	public static readonly MethodInfo ProbeReceive = typeof(ComponentPro.Net.IcmpClient).GetMethod("Receive", new Type[0]);

	public static readonly MethodInfo EchoEcho = typeof(ComponentPro.Net.IcmpClient).GetMethod("Echo", new[] {typeof(Int32), typeof(ComponentPro.Net.EchoMessage)});

	public static readonly MethodInfo EchoEchoWithDefaultMessage = typeof(ComponentPro.Net.IcmpClient).GetMethod("Echo", new[] {typeof(Int32)});
}
