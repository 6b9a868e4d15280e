/*
 * Holds fixed product identity constants and returns a display title for the product.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class ProductInfo
{
	public const string Platform = "Xamarin.Android";

	public const string Version = "7.2.40.234";

	public const string ProductName = "Ftp";

	public const int ReleaseYear = 2020;

	public const int ReleaseMonth = 3;

	public const int ReleaseDay = 20;

	/// <summary>
	/// Returns a literal string, so editing the Version or Platform constants does not change this
	/// title.
	/// </summary>
	public static string GetProductTitle()
	{
		return "Ultimate Ftp v7.2.40.234 for Xamarin.Android";
	}
}
