/*
 * Turns a 64-hex-digit license key into 32 bytes, then on first verification decodes every 16-bit
 * word of it against the matching reference word. All words must decode to one number n, read as
 * days after a fixed base date to give an expiry date. The result is cached in licenseState, so
 * SetLicenseKey must run before the first VerifyLicense, and later key changes are not re-checked.
 */
using System;

namespace ComponentPro.Licensing.Sftp
{
    /// <summary>
    /// UltimateLicenseManager validates and loads a user's license key to see if UltimateSftp is licensed for the current use.
    /// </summary>
    public static class UltimateLicenseManager
    {
        private const int KeyOffset = 22;

        /// <summary>
        /// -1 means not yet checked, 1 means valid, and 0 means expired.
        /// </summary>
        private static int licenseState = -1;
        private static int remainingDays = int.MaxValue;
        private static readonly byte[] referenceBytes = new byte[32];
        private static readonly byte[] licenseKeyBytes = new byte[32];

        /// <summary>
        /// Gets the remaining days.
        /// </summary>
        public static int RemainingDays
        {
            get
            {
                return remainingDays;
            }
        }

        /// <summary>
        /// Sets the specified license key of UltimateSftp.
        /// </summary>
        /// <param name="licenseKey">The license key of UltimateSftp.</param>
        public static void SetLicenseKey(string licenseKey)
        {
            if (licenseKey.Length != 64)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            // Each pair of hex digits becomes one byte. A bad pair throws after earlier bytes are
            // already written.
            for (int i = 0; i < 64; i += 2)
            {
                byte num;
                if (!byte.TryParse(licenseKey.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out num))
                    throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
                licenseKeyBytes[i / 2] = num;
            }
        }

        private static bool ValidateKey()
        {
            byte[] k = licenseKeyBytes;
            // n comes from the first word pair, and each later pair must XOR to the same n or the
            // key is rejected.
            int key = referenceBytes[0] << 8 | referenceBytes[1], a = k[0] << 8 | k[1], n = a ^ (key - KeyOffset);
            for (var i = 2; i < 32; i += 2)
            {
                key = referenceBytes[i] << 8 | referenceBytes[i + 1];
                a = k[i] << 8 | k[i + 1];
                if ((a ^ (key - KeyOffset)) != n)
                    throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            }

            DateTime date = new DateTime(2000, 1, 1).AddDays(n);
            DateTime d = DateTime.Now;
            remainingDays = (date - d).Days;
            // Expiry more than 32 days ahead, for example 40, throws InvalidDate, capping any key
            // at a 32-day window.
            if (remainingDays > 32)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
            return d < date;
        }

        /// <summary>
        /// Verifies the current license key.
        /// </summary>
        internal static void VerifyLicense()
        {
            // If ValidateKey throws, licenseState stays -1, so the next call checks again.
            if (licenseState == -1)
                licenseState = ValidateKey() ? 1 : 0;
            if (licenseState == 0)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.LicenseExpired);
        }
    }
}
