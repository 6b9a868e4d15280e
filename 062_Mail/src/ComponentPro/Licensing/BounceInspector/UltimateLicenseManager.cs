using System;

namespace ComponentPro.Licensing.BounceInspector
{
    /// <summary>
    /// The licence manager of BounceInspector, written from its caller (the inspector's constructor calls Validate)
    /// after the sibling managers (the Mail unit's, 052's Zip manager): the check runs once per process and its
    /// outcome is kept in licenseState.
    /// </summary>
    public static class UltimateLicenseManager
    {
        private const int KeyOffset = 4;
        /// <summary>
        /// -1 means not checked yet, 1 means licensed and 0 means expired.
        /// </summary>
        static int licenseState = -1;
        static int remainingDays = int.MaxValue;

        /// <summary>
        /// The two tables are read as 16 big-endian pairs; each pair must decode to the same day count from
        /// 2000-01-01, the end of the trial period.
        /// </summary>
        private static bool IsLicenseValid()
        {
            byte[] v = licenseCheck;

            int w = (licenseKey[0] << 8) | licenseKey[1];
            int x = (v[0] << 8) | v[1];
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

            DateTime licenseDate = new DateTime(2000, 1, 1).AddDays((double)daysCount);
            DateTime now = DateTime.Now;
            remainingDays = (licenseDate - now).Days;
            if (remainingDays > 32)
            {
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
            }
            return now < licenseDate;
        }

        public static int RemainingDays
        {
            get { return remainingDays; }
        }

        internal static void Validate()
        {
            if (licenseState == -1)
            {
                licenseState = IsLicenseValid() ? 1 : 0;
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
