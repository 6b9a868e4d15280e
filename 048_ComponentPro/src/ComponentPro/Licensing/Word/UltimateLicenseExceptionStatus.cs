namespace ComponentPro.Licensing.Word
{
  /// <summary>
  /// Why the Word component's licence check (<see cref="UltimateLicenseManager"/>) failed.
  /// </summary>
  public enum UltimateLicenseExceptionStatus
  {
    InvalidKey = 0,
    InvalidDate = 1,
    LicenseExpired = 2
  }
}
