 /*
  * Compile-time constants for the product name, platform, version string and a release date split
  * into year, month and day.
  */
 using System;

 internal sealed class BuildInfo
 {
     public const int ReleaseYear = 2020;
     public const int ReleaseMonth = 3;
     public const int ReleaseDay = 19;
     public const string Platform = "Xamarin.Mac";
     public const string Version = "7.2.40.234";
     public const string ProductName = "TraceRoute";
}
