/*
 * Names four license failure reasons, numbered zero to three.
 */
namespace ComponentPro.Licensing.TemplateEngine {
    public enum UltimateLicenseExceptionStatus {
        InvalidKey = 0,

        InvalidDate = 1,

        LicenseExpired = 2,

        InvalidVersion = 3,
    }
}
