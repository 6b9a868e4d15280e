using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Common Library (" + VersionInfo.Framework + " " + VersionInfo.Edition + ")")]
[assembly: AssemblyDescription(".NET 2.0+ / .NET Core")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("ComponentPro Class Library (" + VersionInfo.Product + ")")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Makes internals visible to the unit tests.
[assembly: InternalsVisibleTo("TestPack")]

[assembly: ComVisible(false)]
//following GUID is for ID of the typelib if this project is exposed to COM
[assembly: Guid("1e225e98-7e68-4490-8f4c-b864bf79e23e")]

[assembly: AssemblyVersion(VersionInfo.Version)]
[assembly: AssemblyFileVersion(VersionInfo.Version)]

/// <summary>
/// Constants here feed the assembly attributes above, so they must stay compile-time constants.
/// </summary>
sealed class VersionInfo
{
	public const string Framework = ".NET 4.0 -> 4.7.x";
	public const string Edition   = "(Trial)";
	/// <summary>
	/// Used for both AssemblyVersion and AssemblyFileVersion, so it must parse as up to four
	/// dot-separated numbers.
	/// </summary>
	public const string Version   = "7.0.40.226";
	public const string Product   = "Common";
	public VersionInfo() { }
}
