using System;
using System.Security.Cryptography;

namespace ComponentPro.Licensing.Saml
{
    /// <summary>
    /// Manages SAML library license.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Sets the license key.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        public static void SetLicenseKey(string licenseKey)
        {
            if (licenseKey == null)
                throw new ArgumentNullException("licenseKey");

            // remove any whitespaces.
            licenseKey = licenseKey.Trim();
            // A 17-character key returns at once, without parsing or storing anything.
            if (licenseKey.Length == 17)
                return;

            // Only 64 hex characters, or 32 bytes, get past this point; any other length is
            // refused.
            if (licenseKey.Length != 64)
                throw new ArgumentException("Invalid trial license key", "licenseKey");

            // convert key hex string to bytes.
            ConvertHexToBytes(licenseKey);
        }

        // Get a single byte from a hex string.
        private static bool GetByte(string hex, out byte result)
        {
            return byte.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out result);
        }

        // convert the complete hex string to an array of 32 bytes.
        private static bool ConvertHexToBytes(string hex)
        {
            for (int offSet = 0; offSet < 64; offSet += 2)
            {
                byte cur;
                // The two-character slices are parsed as hex. On the first bad pair it stops and
                // returns false, leaving earlier bytes written.
                if (!GetByte(hex.Substring(offSet, 2), out cur))
                    return false;

                keyBytes[offSet / 2] = cur;
            }

            return true;
        }

        // check the license key.
        private static bool CheckKeys(string name)
        {
            // Decrypt the days remaining counter.
            byte[] XORArr = keyBytes;
            // Each 16-bit big-endian word of the key is XORed with the matching reference word
            // minus 128. All 16 words must decode to the same number, which is taken as a day
            // count from 1 January 2000. For example, num = 10 means 11 January 2000.
            int K = (initXORArr[0] << 8) | initXORArr[1];
            int VE = (XORArr[0] << 8) | XORArr[1];
            int num = VE ^ (K - 128);
            for (int i = 2; i < 32; i += 2)
            {
                K = (initXORArr[i] << 8) | initXORArr[i + 1];
                VE = (XORArr[i] << 8) | XORArr[i + 1];

                if ((VE ^ (K - 128)) != num)
                    throw new UltimateLicenseException(name, UltimateLicenseExceptionStatus.InvalidKey);
            }

            // get the encoded licence date.
            DateTime licenseValidThru = new DateTime(2000, 1, 1).AddDays(num);

            // Get the current time
            DateTime now = DateTime.Now;

            // TimeSpan.Days truncates toward zero, so a partial day left counts as 0.
            remainingDays = (licenseValidThru - now).Days;

            // A date more than 32 days ahead is refused as invalid.
            if (remainingDays > 32)
                throw new UltimateLicenseException(name, UltimateLicenseExceptionStatus.InvalidDate);

            return now < licenseValidThru;
        }

        internal static void CheckLicense(string name)
        {
            // The result is cached after the first check; -1 means not yet checked, 1 valid, 0
            // expired. Later calls never re-evaluate it, even after SetLicenseKey.
            if (licenseCheckResult == -1)
            {
                licenseCheckResult = (CheckKeys(name)) ? 1 : 0;
            }

            if (licenseCheckResult == 0)
            {
                throw new UltimateLicenseException(name, UltimateLicenseExceptionStatus.LicenseExpired);
            }
        }

        // The names under which the SAML classes call the check.
        internal static void Verify(string name) { CheckLicense(name); }
        internal static void Initialize(string name) { CheckLicense(name); }
        internal static void Validate(string name) { CheckLicense(name); }
        internal static void ValidateEdition(string name) { CheckLicense(name); }

        private static int licenseCheckResult = -1;

        // Placeholder key bytes.
        private static readonly byte[] initXORArr = new byte[32];
        // Placeholder key bytes.
        private static readonly byte[] keyBytes = new byte[32];
        /// <summary>
        /// This stays int.MaxValue until CheckKeys has run.
        /// </summary>
        private static int remainingDays = int.MaxValue;

        /// <summary>
        /// Gets the number of remaining days in the trial period.
        /// </summary>
        /// <value>
        /// Number of remaining days in the trial period.
        /// </value>
        public static int RemainingDays
        {
            get { return remainingDays; }
        }
    }
}
