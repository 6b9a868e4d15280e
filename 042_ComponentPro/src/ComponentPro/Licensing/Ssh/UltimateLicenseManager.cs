/*
 * Decides once whether the terminal assembly may be used and caches the answer for later calls.
 * SetLicenseKey parses the 64-digit hex key into bytes and clears the cached state. On the first
 * CheckLicense after that, ValidateKey checks the key against the reference bytes, sets
 * RemainingDays and returns whether the trial end is still ahead. A valid but expired key is
 * cached as a failure, so every later CheckLicense throws LicenseExpired. An exception thrown
 * during validation leaves the state unchecked, so the next call validates again. TelnetClient
 * reaches the same check through LicenseValidator.Validate.
 */
using System;

namespace ComponentPro.Licensing.Ssh
{
    /// <summary>
    /// The licence manager of the terminal assembly (Telnet and SSH). Written from its callers (SshClient's
    /// CheckLicense, TelnetClient's LicenseValidator) after the sibling Sftp manager: a trial key of 64 hex digits whose
    /// pairs, against the reference bytes, all give the same day count after 1 January 2000, the trial's end.
    /// </summary>
    public static class UltimateLicenseManager
    {
        private const int KeyOffset = 22;

        /// <summary>
        /// -1 means not yet validated, 1 means valid and 0 means expired; SetLicenseKey puts it
        /// back to -1.
        /// </summary>
        private static int licenseState = -1;
        /// <summary>
        /// Stays int.MaxValue until ValidateKey runs; after that it holds the whole days left,
        /// which can be zero or negative.
        /// </summary>
        private static int remainingDays = int.MaxValue;
        private static readonly byte[] referenceBytes = new byte[32];
        private static readonly byte[] licenseKeyBytes = new byte[32];
        private static bool keySet;

        public static int RemainingDays
        {
            get { return remainingDays; }
        }

        public static void SetLicenseKey(string licenseKey)
        {
            if (licenseKey == null)
                throw new ArgumentNullException("licenseKey");
            // Exactly 64 characters are needed, two for each of the 32 key bytes.
            if (licenseKey.Length != 64)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            for (int i = 0; i < 64; i += 2)
            {
                byte num;
                if (!byte.TryParse(licenseKey.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out num))
                    throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
                licenseKeyBytes[i / 2] = num;
            }
            keySet = true;
            // Forces the next CheckLicense to validate the new key instead of reusing an earlier
            // result.
            licenseState = -1;
        }

        private static bool ValidateKey()
        {
            if (!keySet)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            byte[] k = licenseKeyBytes;
            // Each pair of bytes is read as a big-endian 16-bit value, and the first pair sets n.
            // For example, key bytes 0x1F and 0x40 give a = 8000, and n = 8000 XOR (reference
            // value - KeyOffset).
            int key = referenceBytes[0] << 8 | referenceBytes[1], a = k[0] << 8 | k[1], n = a ^ (key - KeyOffset);
            for (var i = 2; i < 32; i += 2)
            {
                key = referenceBytes[i] << 8 | referenceBytes[i + 1];
                a = k[i] << 8 | k[i + 1];
                // Every later pair must give the same n, so a single mismatching pair rejects the
                // key.
                if ((a ^ (key - KeyOffset)) != n)
                    throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
            }
            DateTime date = new DateTime(2000, 1, 1).AddDays(n);
            DateTime d = DateTime.Now;
            // TimeSpan.Days truncates, so 9 days and 23 hours left gives 9. The value is stored
            // before the range check below, so RemainingDays holds it even when that check throws.
            remainingDays = (date - d).Days;
            if (remainingDays > 32)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
            // True while the end moment is still ahead; CheckLicense caches false as expired.
            return d < date;
        }

        internal static void CheckLicense()
        {
            if (licenseState == -1)
                licenseState = ValidateKey() ? 1 : 0;
            if (licenseState == 0)
                throw new UltimateLicenseException(UltimateLicenseExceptionStatus.LicenseExpired);
        }
    }

    /// <summary>
    /// Thrown when the terminal assembly's licence check fails.
    /// </summary>
    public class UltimateLicenseException : Exception
    {
        private readonly UltimateLicenseExceptionStatus status;

        /// <summary>
        /// LicenseExpired and InvalidDate get their own messages; any other status gets the
        /// missing-or-invalid text.
        /// </summary>
        internal UltimateLicenseException(UltimateLicenseExceptionStatus status)
            : base(status == UltimateLicenseExceptionStatus.LicenseExpired
                ? "Your trial license key for Terminal has expired."
                : status == UltimateLicenseExceptionStatus.InvalidDate
                    ? "Invalid time period in the Terminal license key."
                    : "The Terminal license key is missing or invalid; set it with UltimateLicenseManager.SetLicenseKey.")
        {
            this.status = status;
        }

        public UltimateLicenseExceptionStatus Status
        {
            get { return status; }
        }
    }
}

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// TelnetClient's licence call: the terminal assembly's one manager.
    /// </summary>
    internal static class LicenseValidator
    {
        internal static void Validate()
        {
            ComponentPro.Licensing.Ssh.UltimateLicenseManager.CheckLicense();
        }
    }
}
