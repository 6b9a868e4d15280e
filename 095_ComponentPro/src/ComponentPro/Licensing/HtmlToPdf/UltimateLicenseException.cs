using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace ComponentPro.Licensing.HtmlToPdf
{
    /// <summary>
    /// The exception that is thrown when the error is related to licensing.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    [Serializable]
    public class UltimateLicenseException : Exception, ISerializable
    {
        /// <summary>
        /// Appended after each status-specific message, so it starts with a period that ends the
        /// sentence before it.
        /// </summary>
        private const string GetLicenseKeyMessage =
 ". If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";


        private const string GenerateLicenseKeyMessage = "https://www.vendor.example/trial-download/generate-trial-key?name=HtmlToPdf";
        private UltimateLicenseExceptionStatus fStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public UltimateLicenseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected UltimateLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Reads the value that GetObjectData writes under the same "Status" name; the two
            // names must stay the same.
            this.fStatus = (UltimateLicenseExceptionStatus)info.GetInt32("Status");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class with a specified error message 
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public UltimateLicenseException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }


        /// <summary>
        /// The message is built from the status, but these constructors leave the Status property
        /// at its default.
        /// </summary>
        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status)
            : base(AddMessage(productName, status))
        {
        }


        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status,
            Exception innerException)
            : base(AddMessage(productName, status), innerException)
        {
        }


        /// <summary>
        /// Returns null for any status with no case here; the base Exception then uses its default
        /// message.
        /// </summary>
        private static string AddMessage(string productName, UltimateLicenseExceptionStatus status)
        {
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. Please contact "
                        + "ComponentPro Sales Team at sales@vendor.example. You can generate a trial license key by visiting https://www.vendor.example/trial-download/generate-trial-key?name=HtmlToPdf"
                        + GetLicenseKeyMessage;
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid time period. Your " + productName + " assemblies are malformed or your local time is not correct. "
                        + "If you copy the assemblies from another computer, make sure that the computer and this machine/device "
                        + "have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example "
                        + "if you have any questions." + GetLicenseKeyMessage;
                  
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your license key for " + productName + " is expired or used for an older version. Please contact "
                        + "ComponentPro Sales Team at sales@vendor.example" + GetLicenseKeyMessage;
                case UltimateLicenseExceptionStatus.InvalidVersion:
                    return "You are using an old license key for " + productName + GetLicenseKeyMessage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);
            // Stored as int so the value can be read back with GetInt32 in the serialization
            // constructor.
            info.AddValue("Status", (int)this.fStatus, typeof(int));
        }

        /// <summary>
        /// Gets exception status.
        /// </summary>
        /// <value>The exception status.</value>
        public UltimateLicenseExceptionStatus Status
        {
            get { return this.fStatus; }
            set { this.fStatus = value; }
        }
    }
}
