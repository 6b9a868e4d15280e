using System;
#pragma warning disable 1591
namespace ComponentPro.Net.Mail {
/// <summary>
/// Holds compile-time constants that describe the product build: its build date, its target
/// platform, its version string and its product name.
/// </summary>
sealed class ProductInfo {
	public const int BuildYear = 2020;

	public const int BuildMonth = 3;

	public const int BuildDay = 19;

	public const string Platform = "Xamarin.iOS"; 
	public const string Version = "7.2.40.234";
	public const string ProductName = "BounceInspector";
}
}
#pragma warning restore 1591
