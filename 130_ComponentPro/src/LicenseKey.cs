/*
 * Supplies the key that every example constructor registers with the Excel license manager.
 */
namespace ComponentPro {
  public static class LicenseKey {
    public const string Key = "{TrialLicenseKey}";
  }
}
