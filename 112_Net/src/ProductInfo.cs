/*
 * Groups compile-time constants that describe the build: release date parts, target framework,
 * version and component name.
 */
using System;

// ReSharper disable once CheckNamespace
sealed class ProductInfo {
	public const Int32 Year = 2020;
	
	public const Int32 Month = 3;
	
	public const Int32 Day = 19;
	
	public const String Framework = ".NET Core/Standard";
	
	public const String Version = "7.2.40.234";

	public const String Component = "TraceRoute";
}
