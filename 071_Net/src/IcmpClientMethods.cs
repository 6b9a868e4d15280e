/*
 * Looks up reflection handles for IcmpClient's Send, Receive and two Echo overloads once, in the
 * static constructor, choosing each overload by its exact parameter types.
 */
using System;
using System.Reflection;
using ComponentPro.Net;

internal static class IcmpClientMethods
{
	public static readonly MethodInfo Send;

	public static readonly MethodInfo Receive;

	public static readonly MethodInfo EchoWithMessage;

	public static readonly MethodInfo Echo;

	static IcmpClientMethods()
	{
		Send = typeof( IcmpClient ).GetMethod( "Send", new Type[] { typeof( IcmpMessage ) } );
		Receive = typeof( IcmpClient ).GetMethod( "Receive", new Type[0] );
		// GetMethod returns null if there is no public overload with exactly these parameter
		// types.
		EchoWithMessage = typeof( IcmpClient ).GetMethod( "Echo", new Type[] { typeof( int ), typeof( EchoMessage ) } );
		Echo = typeof( IcmpClient ).GetMethod( "Echo", new Type[] { typeof( int ) } );
	}
}
