/*
 * License failure statuses, implicitly numbered 0 through 3 in declaration order.
 */
namespace ComponentPro.Licensing.HtmlToPdf {
	public enum UltimateLicenseExceptionStatus
	{
		InvalidKey,
		InvalidDate,
		LicenseExpired,
		InvalidVersion
	}
}
