namespace ComponentPro
{
	/// <summary>
	/// License key to be used with this library. 
	/// </summary>
	public static class LicenseKey
	{
		/// <summary>
		/// License key to be used with this library.
		/// </summary>
		public const string Key = "{TrialLicenseKey}";
	}
}
