// The e-mail validator's licence exception, thrown by its UltimateLicenseManager; written after the sibling products'.
using System;

namespace ComponentPro.Licensing.EmailValidator
{
    /// <summary>
    /// Thrown when the product's licence check fails; Status carries the reason.
    /// </summary>
    public class UltimateLicenseException : Exception
    {
        /// <summary>
        /// Concatenated into the trial messages below; as a const it is fixed into each message at
        /// compile time.
        /// </summary>
        internal const string ProductName = "Email Validator";

        private UltimateLicenseExceptionStatus status;

        /// <summary>
        /// The status stays at the enum's default value when this constructor is used.
        /// </summary>
        public UltimateLicenseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message is fixed here from the status and is not rebuilt later.
        /// </summary>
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
                    return "Invalid trial period. Your " + ProductName + " assemblies are malformed or your local time is not correct. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your trial " + ProductName + " is expired. Please contact ComponentPro Sales Team at sales@vendor.example.";
            }
            // Any status without a case falls through to a null message, so the base Exception
            // supplies its default text.
            return null;
        }

        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
            // Setting the status after construction does not change Message, which was built from
            // the status passed to the constructor.
            set { status = value; }
        }
    }
}
