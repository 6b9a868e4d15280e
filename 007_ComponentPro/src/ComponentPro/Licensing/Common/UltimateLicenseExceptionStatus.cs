namespace ComponentPro.Licensing.Common
{
	/// <summary>
	/// Represents the status of the license validation.
	/// </summary>
	public enum UltimateLicenseExceptionStatus
	{
		/// <summary>
		/// The license key is not valid.
		/// </summary>
		InvalidKey,
		/// <summary>
		/// The license key is not valid for the current .NET Framework build date.
		/// </summary>
		InvalidDate,
		/// <summary>
		/// Product license has been expired. You can still build applications against the current beta versions but you cannot distribute them.
		/// </summary>
		LicenseExpired
	}
}
