using System.Resources;
namespace ComponentPro
{
	/// <summary>
	/// The trial license key
	/// </summary>
	public static class LicenseKey
	{
		/// <summary>
		/// The trial license key
		/// </summary>
		public const string Key = "{TrialLicenseKey}";
	}
}
