/*
 * Holds the license key string that every example registers before doing any work.
 */
namespace ComponentPro
{
	public static class LicenseKey
	{
		public const string Key = "{TrialLicenseKey}";
	}
}
