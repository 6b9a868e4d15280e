namespace ComponentPro.Licensing.Time
{
	/// <summary>
	/// Values are numbered from zero in declaration order, so inserting a member changes the
	/// numbers of those after it.
	/// </summary>
	public enum UltimateLicenseExceptionStatus
	{

		// Summary:
		//     The license key you attempted to use is invalid
		InvalidKey,

		// Summary:
		//     The license key you attempted to use is either expired or has a `PeriodStart'  set in future
		InvalidDate,

		// Summary:
		//     The license key you attempted to use has expired
		LicenseExpired

	}
}
