/*
 * Records fixed build metadata as compile-time constants: the build date split into year, month
 * and day, plus the target platform, version string and product name.
 */
namespace ComponentPro.IPLookup {
	using System;
	
	/// <summary>Build and product information of the component.</summary>
	internal sealed class BuildInfo {
		#region Constants
		public const int BuildYear = 2020;
		public const int BuildMonth = 3;
		public const int BuildDay = 19;
		public const string Platform = "Xamarin.Android";
		public const string Version = "7.2.40.234";
		public const string ProductName = "IPLookup";
		#endregion Constants
	}
}
