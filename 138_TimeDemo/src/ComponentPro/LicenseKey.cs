/*
 * Holds the license key string that the main window's constructor passes to the licensing manager.
 */
namespace ComponentPro
{
	public static class LicenseKey
	{
		public const string Key = "{TrialLicenseKey}";
	}
}
