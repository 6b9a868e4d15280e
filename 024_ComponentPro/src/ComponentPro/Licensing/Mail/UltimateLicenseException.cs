// The Mail licence exception, caught by programs 059 and 076; written after the sibling products' (052's Zip exception).
using System;

namespace ComponentPro.Licensing.Mail
{
    /// <summary>
    /// Thrown when the product's licence check fails; Status carries the reason when the code sets
    /// it.
    /// </summary>
    public class UltimateLicenseException : Exception
    {
        internal const string ProductName = "UltimateMail";

        private UltimateLicenseExceptionStatus status;

        public UltimateLicenseException(string message)
            : base(message)
        {
        }

        public UltimateLicenseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The message comes from GetMessage, so it always matches the status passed in.
        /// </summary>
        internal UltimateLicenseException(UltimateLicenseExceptionStatus status)
            : base(GetMessage(status))
        {
            this.status = status;
        }

        internal UltimateLicenseException(UltimateLicenseExceptionStatus status, System.Exception innerException)
            : base(GetMessage(status), innerException)
        {
            this.status = status;
        }

        private static string GetMessage(UltimateLicenseExceptionStatus status)
        {
            // Only these three statuses have a text; any other status gives a null message, and
            // the base Exception then uses its default text.
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example.";
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid trial period. Your UltimateMail assemblies are malformed or your local time is not correct. If you copy the assemblies from another computer, make sure that the computer and this machine/device have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your trial UltimateMail is expired. Please contact ComponentPro Sales Team at sales@vendor.example.";
            }
            return null;
        }

        /// <summary>
        /// The status constructors don't store the status here; it stays at its default unless a
        /// caller sets it.
        /// </summary>
        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
