/*
 * Decides once per process whether the library may run by checking a date packed into two 32-byte
 * arrays, and caches the outcome. CheckLicenseStatus runs CheckLicense on its first call, stores 1
 * or 0, and throws whenever the cached status is 0. RemainingDays reports the day count that the
 * check computed.
 */
using System;

namespace ComponentPro.Licensing.Saml
{
    /// <summary>
    /// The ultimate license manager class.
    /// </summary>
    public static class UltimateLicenseManager
    {
        private const int EncodingVersion = 19;
        /// <summary>
        /// -1 means not yet checked. An exception from CheckLicense leaves it at -1, so the next
        /// call checks again.
        /// </summary>
        private static int licenseStatus = -1;        
        private static int remainingDays = int.MaxValue;
        private static readonly byte[] xorKey = new byte[32];
        private static readonly byte[] xorKey1 = new byte[32];
        private static bool CheckLicense()
        {
            byte[] key = UltimateLicenseManager.xorKey;            
            int random = key[0] << 8 | key[1];                 
            int encrypted = xorKey1[0] << 8 | xorKey1[1];            
            // Subtraction binds tighter than XOR, so each 16-bit big-endian pair gives xorKey1 XOR
            // (xorKey - EncodingVersion). All sixteen pairs must give the same day count.
            int daysSince2000 = encrypted ^ random - UltimateLicenseManager.EncodingVersion; 
            for (int i = 2; i < 32; i += 2)
            {
                random = key[i] << 8 | key[i + 1];                 
                encrypted = xorKey1[i] << 8 | xorKey1[i + 1];               
                if ((encrypted ^ random - UltimateLicenseManager.EncodingVersion) !=
                    daysSince2000) throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            }
            DateTime buildDate = new DateTime(2000, 1, 1).AddDays((double)daysSince2000);            
            DateTime now = DateTime.Now;
            remainingDays = (buildDate - now).Days;

            // Example: a date 40 days ahead gives 40 and throws InvalidDate. A date 10 days ahead
            // returns true. A past date gives a negative count and returns false.
            if (remainingDays > 32) throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
            return now < buildDate;
        }
        /// <summary>
        /// Gets the number of remaining days.
        /// </summary>
        public static int RemainingDays
        {
            get { return UltimateLicenseManager.remainingDays; }
        }
        /// <summary>
        /// Checks the status of the license.
        /// </summary>
        internal static void CheckLicenseStatus()
        {
            if (licenseStatus == -1)
            {

                if (CheckLicense())
                {
                    licenseStatus = 1;
                }
                else
                {
                    licenseStatus = 0;
                }
            }
            if (licenseStatus == 0) throw new UltimateLicenseException(UltimateLicenseExceptionStatus.LicenseExpired);

        }
    }
}
