/*
 * Supplies the constant key that ExampleBase constructors register with LicenseManager.
 */
namespace ComponentPro
{
	public static class LicenseKey
	{
		public const string Key = "{TrialLicenseKey}";
	}
}
