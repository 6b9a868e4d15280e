/// <summary>
/// Constant version string passed to most packages' InstalledProductRegistration attributes.
/// </summary>
internal class UltimateVersionInfo
{
	public const string Company = "ComponentPro";
	public const string ProductName = "ComponentVsPackage";
	public const string Version = "1.2";
}
