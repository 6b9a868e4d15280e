/*
 * Builds the Word licence failure's message from its status and keeps the status for callers to
 * test. InvalidKey and InvalidDate get their own texts. Every other status, the expired case among
 * them, gets the expired-or-older-version text naming the product.
 */
using System;

namespace ComponentPro.Licensing.Word {
    /// <summary>
    /// The exception thrown by <see cref="UltimateLicenseManager"/> when the licence check fails.
    /// </summary>
    public class UltimateLicenseException : Exception {
        private const string ProductName = "ComponentPro Word";
        private UltimateLicenseExceptionStatus status;

        internal UltimateLicenseException(UltimateLicenseExceptionStatus status)
            : base(GetLicenseMessage(status)) {
            this.status = status;
        }

        private static string GetLicenseMessage(UltimateLicenseExceptionStatus status) {
            switch (status) {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated.";
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid time period. Your " + ProductName + " assemblies are malformed or your local time is not correct.";
                default:
                    return "Your license key for " + ProductName + " is expired or used for an older version.";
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
