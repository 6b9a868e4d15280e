namespace ComponentPro
{
	/// <summary>
	/// Holds the license key for the Word library.
	/// </summary>
	public static class LicenseKey
	{
		/// <summary>
		/// Trial license key.
		/// </summary>
		public const string Key = "{TrialLicenseKey}";
	}
}
