using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Security;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;

namespace ComponentPro.Licensing.HtmlToPdf
{
    /// <summary>Provides information about the exception thrown if the license key is invalid or contains a restriction that is not supported by the requested product.</summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>The license key is invalid.</summary>
        InvalidKey,
        /// <summary>The validity period is invalid.</summary>
        InvalidDate,
        /// <summary>The product version is older than the evaluation period permitted by the license key.</summary>
        LicenseExpired,
        /// <summary>The product version is not within the range of product versions specified in the license key.</summary>
        InvalidVersion,
    }
}
