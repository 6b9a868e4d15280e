using System;

namespace ComponentPro.Licensing.Sftp
{
    /// <summary>
    /// The exception that is thrown when the UltimateSftp license cannot be found or is expired.
    /// </summary>
    [Serializable]
    public class UltimateLicenseException : Exception, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The UltimateSftp license context. This field is reserved.
        /// </summary>
        internal const string ProductName = "UltimateSftp";

        private UltimateLicenseExceptionStatus status;

        /// <summary>
        /// Initialized with a specified license exception status.
        /// </summary>
        internal UltimateLicenseException(UltimateLicenseExceptionStatus status) : base(GetMessage(status)) { }

        /// <summary>
        /// Initialized with a specified error message.
        /// </summary>
        public UltimateLicenseException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class with serialized data.
        /// </summary>
        protected UltimateLicenseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Checked before reading the status, so a missing info fails with
            // ArgumentNullException instead of a null dereference.
            if (null == info)
                throw new ArgumentNullException("info");
            // The status is restored from the integer stored under "Status" in the serialized
            // data.
            this.status = (UltimateLicenseExceptionStatus)info.GetInt32("Status");
        }

        /// <summary>
        /// Initialized with a specified error message and a reference to the inner exception.
        /// </summary>
        public UltimateLicenseException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initialized with a specified license exception status and an inner exception.
        /// </summary>
        internal UltimateLicenseException(UltimateLicenseExceptionStatus status, Exception innerException) : base(GetMessage(status), innerException) { }

        /// <summary>
        /// Each known status maps to its own message. Any other status returns null, and the base
        /// Exception then falls back to its default message.
        /// </summary>
        private static string GetMessage(UltimateLicenseExceptionStatus status)
        {
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example.";
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid trial period. Your UltimateSftp assemblies are malformed or your local time is not correct. If you copy the assemblies from another computer, make sure that the computer and this machine/device have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your trial UltimateSftp is expired. Please contact ComponentPro Sales Team at sales@vendor.example.";
            }
            return null;
        }

        /// <summary>
        /// The license exception status.
        /// </summary>
        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
            // The setter lets the status be changed after construction without changing the
            // message already chosen.
            set { status = value; }
        }
    }
}
