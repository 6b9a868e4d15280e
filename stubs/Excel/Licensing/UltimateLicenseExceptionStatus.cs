// Stand-in for the licence check of the ComponentPro.Excel library (in no part), written from the samples' calls
// and the PDF/IPLookup product managers; in force: no key is made and the placeholder key is judged as they judge it.
namespace ComponentPro.Licensing.Excel
{
  /// <summary>
  /// InvalidKey is zero, so an unset status reads as an invalid key.
  /// </summary>
  public enum UltimateLicenseExceptionStatus
  {
    InvalidKey = 0,
    InvalidDate = 1,
    LicenseExpired = 2
  }
}
