using System;

namespace ComponentPro.Licensing.Pdf {
    /// <summary>
    /// The exception thrown by <see cref="LicenseManager"/> when the licence check fails.
    /// </summary>
    public class UltimateLicenseException : Exception {
        private const string InvalidLicenseMessage = "The license key is invalid or has been deactivated. " +
            "Please contact ComponentPro Sales Team at sales@vendor.example.";
        private const string InvalidDateMessage = "Invalid time period. Your {0} assemblies are malformed " +
            "or your local time is not correct. Please contact ComponentPro Sales Team at sales@vendor.example.";
        private const string LicenseExpiredMessage = "Your license key for {0} is expired or used for an " +
            "older version. Please contact ComponentPro Sales Team at sales@vendor.example.";

        private UltimateLicenseExceptionStatus status;

        public UltimateLicenseException(string message) : base(message) {
        }

        public UltimateLicenseException(string message, Exception innerException) : base(message, innerException) {
        }

        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status)
            : base(GetLicenseMessage(productName, status)) {
            this.status = status;
        }

        private static string GetLicenseMessage(string productName, UltimateLicenseExceptionStatus status) {
            switch (status) {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return InvalidLicenseMessage;
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return string.Format(InvalidDateMessage, productName);
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return string.Format(LicenseExpiredMessage, productName);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the reason of the failed check.
        /// </summary>
        public UltimateLicenseExceptionStatus Status {
            get { return status; }
        }
    }
}
