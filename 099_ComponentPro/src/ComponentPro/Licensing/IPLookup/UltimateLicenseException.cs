/*
 * Exception type for license failures. The public constructors take a message from the caller. The
 * internal ones take a product name and a status, and fix the message through GetStatusMessage
 * before the constructor body runs.
 */
using System;

namespace ComponentPro.Licensing.IPLookup
{
    /// <summary>
    /// The exception is thrown when a <see cref="ComponentPro.Licensing.IPLookup.LicenseManager"/> encounters an issue.
    /// </summary>
    [Serializable]
	public class UltimateLicenseException : Exception
	{
		/// <summary>
		/// Begins with ". " so that it closes the sentence it is appended to; every status message
		/// ends with it.
		/// </summary>
		private const string TryGenMsg = ". If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";
		private const string DownloadMsg = "https://www.vendor.example/trial-download/generate-trial-key?name=IPLookup";

        /// <summary>
        /// Constructs a new <see cref="ComponentPro.Licensing.IPLookup.UltimateLicenseException"/> with the specified message.
        /// </summary>
        /// <param name="message">The message</param>
        public UltimateLicenseException(string message) : base(message)
		{
        }

        /// <summary>
        /// Constructs a new <see cref="ComponentPro.Licensing.IPLookup.UltimateLicenseException"/> with the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="innerException">The inner <see cref="System.Exception"/> instance that caused the current <see cref="ComponentPro.Licensing.IPLookup.UltimateLicenseException"/> to be thrown.</param>
        public UltimateLicenseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is built once by GetStatusMessage while the base constructor is called, so
        /// it cannot change later.
        /// </summary>
        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status) : base(GetStatusMessage(productName, status))
        {
        }

        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status, Exception innerException) : base(GetStatusMessage(productName, status), innerException)
        {
        }

		private static String GetStatusMessage(string productName, UltimateLicenseExceptionStatus status)
		{
			// Only the InvalidKey text includes the trial-key link, and it is also the only one
			// that leaves out the product name.
			switch (status)
			{
				case UltimateLicenseExceptionStatus.InvalidKey:
				    return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example. You can generate a trial license key by visiting " + DownloadMsg + TryGenMsg;
				case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid time period. Your " + productName + " assemblies are malformed or your local time is not correct. If you copy the assemblies from another computer, make sure that the computer and this machine/device have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions"+TryGenMsg;
				case UltimateLicenseExceptionStatus.LicenseExpired:
				    return "Your license key for " + productName +" is expired or used for an older version. Please contact ComponentPro Sales Team at sales@vendor.example" + TryGenMsg;
                case UltimateLicenseExceptionStatus.InvalidVersion:
				    return "You are using an old license key for " + productName + TryGenMsg;
			}
            // A status outside the four listed values, for example an integer cast to the enum,
            // yields null, and Exception then supplies its own default message.
            return null;
		}

        /// <summary>
        /// The reason of the exception.
        /// </summary>
        public UltimateLicenseExceptionStatus Status { get; set; }
	}
}
