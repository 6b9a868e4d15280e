/*
 * Exposes fixed build metadata as constants, and GetProductDescription returns a literal
 * description string, not one assembled from those constants.
 */
using System;

internal sealed class ProductInfo
{
	public const int BuildYear = 2020;
	public const int BuildMonth = 3;
	public const int BuildDay = 20;
	public const string Platform = "Xamarin.iOS";
	public const string Version = "7.2.40.234";
	public const string ProductName = "Ftp";

	public static string GetProductDescription()
	{
		return "Ultimate Ftp v7.2.40.234 for Xamarin.iOS";
	}
}
