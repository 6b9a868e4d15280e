/*
 * Reasons a license check fails, numbered from zero in declaration order.
 */
namespace ComponentPro.Licensing.EmailValidator
{
	public enum UltimateLicenseExceptionStatus
	{
		InvalidKey,
		InvalidDate,
		LicenseExpired
    }
}
