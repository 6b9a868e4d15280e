/*
 * Assembly metadata attributes for the library, plus a sealed class of compile-time constants that
 * record the build's platform, version string and product name for use elsewhere in the code.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: NeutralResourcesLanguage("en-US")]
[assembly: CLSCompliant(true)]
[assembly: Guid("2d8523e8-2a39-4efc-b3df-174c8ce9d9c1")]
[assembly: AssemblyDescription("https://www.componentpro.example/")]
[assembly: AssemblyCompany("ComponentPro.Net")]
[assembly: AssemblyProduct("ComponentPro Library for .NETFrameWork/.NET Core")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("7.2.40.234")]
[assembly: AssemblyFileVersion("7.2.40.234")]
[assembly: AssemblyConfiguration("Xamarin.Mac")]
/// <summary>
/// Every member is const, so its value is copied into each assembly compiled against it, and
/// changing a value only reaches those callers once they are rebuilt.
/// </summary>
internal sealed class BuildInfo {
    public const int Year = 2020;
    public const int Month = 3;
    public const int Day = 19;
    public const string Platform = "Xamarin.Mac";
    public const string Version = "7.2.40.234";
    public const string ProductName = "Dns";
}
