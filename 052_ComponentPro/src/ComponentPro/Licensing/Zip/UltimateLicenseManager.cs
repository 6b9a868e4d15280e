/*
 * Checks the license on first use and caches the outcome in licenseState: -1 unchecked, 1 valid, 0
 * expired. After a 0 result EnsureLicensed throws the expired exception on every call. A key
 * mismatch or out-of-range date throws from IsLicenseValid before any state is stored, so the next
 * call checks again.
 */
using System;

namespace ComponentPro.Licensing.Zip
{
    public static class UltimateLicenseManager
    {
        private const int KeyOffset = 4;
        static int licenseState = -1;
        static int remainingDays = int.MaxValue;

        private static bool IsLicenseValid()
        {
            byte[] v = licenseCheck;

            int w = (licenseKey[0] << 8) | licenseKey[1];
            int x = (v[0] << 8) | v[1];
            // Each big-endian 16-bit pair of the key, less KeyOffset, is XORed with the matching
            // pair of the check table; all 16 pairs must agree, and the shared value is a day
            // count from a fixed base date.
            int daysCount = x ^ (w - KeyOffset);

            for (int i = 2; i < 32; i += 2)
            {
                w = (licenseKey[i] << 8) | licenseKey[i + 1];
                x = (v[i] << 8) | v[i + 1];
                if ((x ^ (w - KeyOffset)) != daysCount)
                {
                    throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
                }
            }

            DateTime licenseDate = new DateTime(2000, 1, 1);
            licenseDate = licenseDate.AddDays((double)daysCount);
            DateTime now = DateTime.Now;
            // More than 32 remaining days is rejected; otherwise the license holds only while now
            // is before that date.
            remainingDays = (licenseDate - now).Days;
            if (remainingDays > 32)
            {
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
            }
            return now < licenseDate;
        }

        public static int RemainingDays
        {
            // Holds int.MaxValue until the first check runs.
            get { return remainingDays; }
        }

        internal static void EnsureLicensed()
        {
            if (licenseState == -1)
            {
                if (IsLicenseValid())
                {
                    licenseState = 1;
                }
                else
                {
                    licenseState = 0;
                }
            }
            if (licenseState == 0)
            {
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.LicenseExpired);
            }
        }

        // License key data (placeholder)
        static readonly byte[] licenseKey = new byte[32];

        // License check data (placeholder)
        static readonly byte[] licenseCheck = new byte[32];
    }
}
