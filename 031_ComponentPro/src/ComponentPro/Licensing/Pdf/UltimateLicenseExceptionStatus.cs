/*
 * Status codes for a license exception: invalid key, invalid date or expired.
 */
namespace ComponentPro.Licensing.Pdf
{
  public enum UltimateLicenseExceptionStatus
  {
    InvalidKey = 0,
    InvalidDate = 1,
    LicenseExpired = 2
  }
}
