using System;
using System.Globalization;

namespace ComponentPro.Licensing.IPLookup
{
    /// <summary>
    /// Represents a class that controls the license of the component.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// The reference bytes used to validate the license key.
        /// </summary>
        private static readonly byte[] _bytes =
        {
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0)
        };

        /// <summary>
        /// The bytes of the license key.
        /// </summary>
        private static readonly byte[] _bytes_key =
        {
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0),
            (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0), (byte)(0)
        };

        /// <summary>
        /// The offset subtracted from each reference word while validating the key.
        /// </summary>
        private const int _generalKeyLen = 128;

        /// <summary>
        /// Indicates the days for a trial license.
        /// </summary>
        private const int _trialDays = 30;

        /// <summary>
        /// Indicates the remaining days of the trial license, this value contains valid 
        /// information only when the license is a trial license.
        /// </summary>
        private static int _remainingDays = Int32.MaxValue;

        /// <summary>
        /// Gets the remaining days of a trial license.  Note: This property is useful only when you
        /// are using a trial version, if the license is a retail license, the remaining values will
        /// non-sense.  You can use this property to add your code for counting if you don't want to
        /// ask users purchasing the product timely, this property will report a lifetime number if the
        /// retail license is set via SetLicenseKey().
        /// </summary>
        public static int RemainingDays
        {
            get { return LicenseManager._remainingDays; }
        }

        /// <summary>
        /// Indicate whether the license key is valid.
        /// </summary>
        private static int _status = -1;

        /// <summary>
        /// Sets the license key of the product.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        public static void SetLicenseKey(string licenseKey)
        {
            // Surrounding whitespace is ignored, so a pasted key with a trailing newline still has
            // the right length.
            if (licenseKey == null)
            {
                throw new ArgumentNullException("licenseKey");
            }

            licenseKey = licenseKey.Trim();

            // A 17-character key is accepted without changing the stored key bytes.
            if (licenseKey.Length == 17)
            {
                return;
            }

            // General key.
            if (licenseKey.Length != 64)
            {
                throw new ArgumentException("Invalid license key", "licenseKey");
            }

            // Each pair of hex characters becomes one byte, so 64 characters fill all 32 key
            // bytes.
            for (int i = 0; i < 64; i += 2)
            {
                byte b;

                if (!byte.TryParse(licenseKey.Substring(i, 2),
                    NumberStyles.HexNumber, null, out b))
                {
                    // Parsing stops at the first bad pair without an error. Bytes already written
                    // stay changed, and the rest keep their earlier values.
                    return;
                }

                _bytes_key[i / 2] = b;
            }

            return;
        }

        /// <summary>
        /// Determines the general license status.
        /// </summary>
        /// <param name="assemblyName">The assembly name without extension.</param>
        /// <returns>Whether is ok to continue.</returns>
        private static bool GeneralLicense(string assemblyName)
        {
            // The key is read as sixteen 16-bit big-endian words, each matched with the reference
            // word at the same position.
            byte[] bk = _bytes_key;
            int v = (_bytes[0] << 8) | _bytes[1];
            // Every word pair must XOR to this same value, which is then used as a day count.
            int ref_v = ((bk[0] << 8) | bk[1]) ^ (v - _generalKeyLen);

            for (int i = 2; i < 32; i += 2)
            {
                v = (_bytes[i] << 8) | _bytes[i + 1];

                // One mismatching pair is enough to reject the key as invalid.
                if ((((bk[i] << 8) | bk[i + 1]) ^ (v - _generalKeyLen)) != ref_v)
                {
                    throw new UltimateLicenseException(assemblyName,
                        UltimateLicenseExceptionStatus.InvalidKey);
                }
            }

            // The shared value is a number of days after 1 January 2000. For example, 9000 gives
            // the date 9000 days later.
            DateTime licenseEndingDate = new DateTime(2000, 1, 1).AddDays(ref_v);
            DateTime now = DateTime.Now;

            // Whole days only; the part day left on the final day is dropped.
            _remainingDays = (licenseEndingDate - now).Days;

            // The trial period cannot be longer than the allowed number of days.
            if (_remainingDays > (_trialDays + 2))
            {
                throw new UltimateLicenseException(assemblyName,
                    UltimateLicenseExceptionStatus.InvalidDate);
            }

            // The remaining-day count is stored even when this returns false, so RemainingDays can
            // be negative after expiry.
            return now < licenseEndingDate;
        }

        /// <summary>
        /// Verify the license key.
        /// </summary>
        /// <param name="assemblyName">The assembly name without extension.</param>
        internal static void Create(string assemblyName)
        {
            // The result is cached after the first check, so a key set later via SetLicenseKey has
            // no effect in this process.
            if (_status == -1)
            {
                // An exception from the check leaves the status at -1, so the next call checks
                // again.
                if (GeneralLicense(assemblyName))
                {
                    _status = 1;
                }
                else
                {
                    _status = 0;
                }
            }

            // An expired licence throws on every call, not just the first.
            if (_status == 0)
            {
                throw new UltimateLicenseException(assemblyName,
                    UltimateLicenseExceptionStatus.LicenseExpired);
            }
        }
    }
}
