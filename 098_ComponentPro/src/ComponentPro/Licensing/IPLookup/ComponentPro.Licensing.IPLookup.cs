using System;

namespace ComponentPro.Licensing.IPLookup
{
    /// <summary>
    /// The license exception for ComponentPro's Ultimate Suite.
    /// </summary>
    public class UltimateLicenseException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UltimateLicenseException(string message)
            : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class 
        /// with a specified error message and a reference to the inner exception that is 
        /// the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current 
        /// exception. If the innerException parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the inner exception.</param>
        public UltimateLicenseException(string message, Exception innerException) :
            base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class.
        /// </summary>
        /// <param name="assemblyName">The assembly name without extension.</param>
        /// <param name="status">The exception status.</param>
        internal UltimateLicenseException(string assemblyName, UltimateLicenseExceptionStatus status)
            : base(ErrStr(assemblyName, status)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimateLicenseException"/> class.
        /// </summary>
        /// <param name="assemblyName">The assembly name without extension.</param>
        /// <param name="status">The exception status.</param>
        /// <param name="innerException">The inner exception.</param>
        internal UltimateLicenseException(string assemblyName, UltimateLicenseExceptionStatus status,
            Exception innerException)
            : base(ErrStr(assemblyName, status), innerException) { }

        /// <summary>
        /// Gets the error message for the specified exception status.
        /// </summary>
        /// <param name="assemblyName">The assembly name without extension.</param>
        /// <param name="status">The exception status.</param>
        /// <returns>The error message for the specified exception status.</returns>
        private static string ErrStr(string assemblyName, UltimateLicenseExceptionStatus status)
        {
            // Each status maps to a user-facing message naming the assembly.
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. " +
                        "Please contact ComponentPro Sales Team at sales@sellatix.example. " +
                        "You can generate a trial license key by visiting " +
                        string.Format(_trialUrl, assemblyName);
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid trial period. Your " + assemblyName +
                        " assemblies are malformed or your local time is not correct. " +
                        "If you copy the assemblies from another computer, make sure that " +
                        "the computer and this machine/device have the same time and timezone. " +
                        "Please contact ComponentPro Sales Team at sales@sellatix.example if you " +
                        "have any questions.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your trial " + assemblyName +
                        " is expired. Please contact ComponentPro Sales Team " +
                        "at sales@sellatix.example.";
                // An unlisted status yields a null message, so the base exception supplies its
                // default text.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The "trial.aspx" URL address.
        /// </summary>
        private const string _trialUrl = "http://www.componentpro.example/download/trial.aspx?product={0}";

        /// <summary>
        /// Indicates the exception status.
        /// </summary>
        private UltimateLicenseExceptionStatus _status;

        /// <summary>
        /// The exception status.
        /// </summary>
        public UltimateLicenseExceptionStatus Status
        {
            get
            {
                return this._status;
            }
            // The status constructors never set this, so it stays InvalidKey (0) unless a caller
            // assigns it.
            set
            {
                this._status = value;
            }
        }
    }

    /// <summary>
    /// Represents the exception status.
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>
        /// Invalid license key.
        /// </summary>
        InvalidKey = 0,
        /// <summary>
        /// Invalid trial peroid.
        /// </summary>
        InvalidDate,
        /// <summary>
        /// The trial license is expired.
        /// </summary>
        LicenseExpired,
    }
}
