// The BounceInspector licence exception, written after the Mail unit's; its status enum is 002's
// UltimateLicenseExceptionStatus (002 stays out of the build, so the enum is built from here).
using System;

namespace ComponentPro.Licensing.BounceInspector
{
    /// <summary>
    /// Thrown when the product's licence check fails; Status carries the reason.
    /// </summary>
    public class UltimateLicenseException : Exception
    {
        private UltimateLicenseExceptionStatus status;

        internal UltimateLicenseException(UltimateLicenseExceptionStatus status)
            : base(GetMessage(status))
        {
            this.status = status;
        }

        private static string GetMessage(UltimateLicenseExceptionStatus status)
        {
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example.";
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid trial period. Your BounceInspector assemblies are malformed or your local time is not correct.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your trial BounceInspector is expired. Please contact ComponentPro Sales Team at sales@vendor.example.";
            }
            return null;
        }

        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
        }
    }

    /// <summary>
    /// Specifies the type of license exceptions.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        InvalidKey,
        InvalidDate,
        LicenseExpired
    }
}
