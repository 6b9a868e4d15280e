/*
 * Exception raised by the licensing checks that carries a status code alongside its message. The
 * internal constructors build the message from a product name and a status, while the public ones
 * take a message as given. The serialization constructor and GetObjectData save and restore the
 * status under the "Status" key so that it survives serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace ComponentPro.Licensing.TemplateEngine
{
    [Serializable]
    public class UltimateLicenseException : Exception, ISerializable
    {
        private const string BuyMsg = ". If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";

        private const string DownloadLink = "https://www.vendor.example/trial-download/generate-trial-key?name=TemplateEngine";

        /// <summary>
        /// Holds the enum's zero value unless it is set through Status or restored from serialized
        /// data.
        /// </summary>
        private UltimateLicenseExceptionStatus status;

        public UltimateLicenseException(string message)
            : base(message)
        {
        }

        protected UltimateLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads the value written by GetObjectData; serialized data without a "Status" entry
            // makes GetInt32 throw SerializationException.
            status = (UltimateLicenseExceptionStatus)info.GetInt32("Status");
        }

        public UltimateLicenseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status)
            : base(GetExceptionMessage(productName, status))
        {
        }

        internal UltimateLicenseException(string productName, UltimateLicenseExceptionStatus status, Exception innerException)
            : base(GetExceptionMessage(productName, status), innerException)
        {
        }

        /// <summary>
        /// Maps each status to fixed text, inserting productName for every status except
        /// InvalidKey; an unlisted status yields null, so the base Exception supplies its default
        /// message.
        /// </summary>
        private static string GetExceptionMessage(string productName, UltimateLicenseExceptionStatus status)
        {
            switch (status)
            {
                case UltimateLicenseExceptionStatus.InvalidKey:
                    return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example. You can generate a trial license key by visiting https://www.vendor.example/trial-download/generate-trial-key?name=TemplateEngine. If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";
                case UltimateLicenseExceptionStatus.InvalidDate:
                    return "Invalid time period. Your " + productName + " assemblies are malformed or your local time is not correct. If you copy the assemblies from another computer, make sure that the computer and this machine/device have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions. If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";
                case UltimateLicenseExceptionStatus.LicenseExpired:
                    return "Your license key for " + productName + " is expired or used for an older version. Please contact ComponentPro Sales Team at sales@vendor.example. If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";
                case UltimateLicenseExceptionStatus.InvalidVersion:
                    return "You are using an old license key for " + productName + ". If you already have a license, please log in to our portal at https://www.vendor.example/account to apply the license key shown on the account dashboard page.";
            }
            return null;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Base data is written first, then the status as an int so that the serialization
            // constructor can cast it back to the enum.
            base.GetObjectData(info, context);
            info.AddValue("Status", (int)status, typeof(int));            
        }

        /// <summary>
        /// Settable after construction, and the only public way to give the status a value.
        /// </summary>
        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
            set { status = value; }
        }        
    }
}
