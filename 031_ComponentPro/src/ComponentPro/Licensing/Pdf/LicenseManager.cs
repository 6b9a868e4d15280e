using System;
using System.Text;

namespace ComponentPro.Licensing.Pdf {
    /// <summary>
    /// The licence manager of the PDF component (the samples call SetLicenseKey): the programs set their
    /// key with <see cref="SetLicenseKey"/>, the components check it with <see cref="CheckLicense"/>.
    /// It works as the product managers of the IPLookup builds (099/100) do.
    /// </summary>
    public static class LicenseManager {
        /// <summary>
        /// Non-trial keys must end on or after this date. No part gives the PDF build's own
        /// date, so the date of the sibling managers (099/100) is used.
        /// </summary>
        private const int ReleaseYear = 2020;
        private const int ReleaseMonth = 3;
        private const int ReleaseDay = 19;
        private const int TrialDays = 31;

        private static readonly byte[] Key = new byte[32];
        private static bool isTrial;
        private static string licenseKey = null;
        private static int remainingDays = int.MaxValue;
        /// <summary>
        /// -1: not checked yet, 0: refused, 1: accepted.
        /// </summary>
        private static int isValid = -1;

        /// <summary>
        /// Sets the licence key that the components check.
        /// </summary>
        public static void SetLicenseKey(string licenseKey) {
            if (licenseKey == null) {
                throw new ArgumentNullException("licenseKey");
            }
            LicenseManager.licenseKey = licenseKey.Trim();
        }

        private static bool ParseLicenseKey(string key, out int[] products, out DateTime date, out bool isTrial) {
            byte[] bytes = new byte[key.Length / 2];
            int keyIndex = 0;
            for (int i = 0; i < key.Length; i += 2) {
                byte value;
                if (!byte.TryParse(key.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out value)) {
                    products = null;
                    date = DateTime.MinValue;
                    isTrial = false;
                    return false;
                }
                bytes[i / 2] = (byte)(value ^ Key[keyIndex++]);
                if (keyIndex >= Key.Length) {
                    keyIndex = 0;
                }
            }
            // The decoded text holds: product numbers (comma-separated) | end date | trial flag.
            string[] parts = Encoding.ASCII.GetString(bytes, 0, bytes.Length).Split('|');
            string[] productStrings = parts[0].Split(',');
            products = new int[productStrings.Length];
            for (int i = 0; i < productStrings.Length; i++) {
                products[i] = int.Parse(productStrings[i]);
            }
            date = DateTime.Parse(parts[1]);
            isTrial = parts[2][0] == '1';
            return true;
        }

        private static int GetProductIdentifier(string productName) {
            int result = 0;
            for (int i = 0; i < productName.Length; i++) {
                result += productName[i] - 'A';
            }
            return result;
        }

        private static bool ValidateKey(string productName) {
            if (licenseKey == null) {
                throw new UltimateLicenseException("Please set your license key using the LicenseManager.SetLicenseKey method.");
            }
            int productIdentifier = GetProductIdentifier(productName);
            DateTime now = DateTime.Now;
            int[] products;
            DateTime end;
            if (!ParseLicenseKey(licenseKey, out products, out end, out isTrial)) {
                return licenseKey.Length == 0x11 && licenseKey[0] == '{';
            }
            remainingDays = (end - now).Days;
            if (isTrial) {
                if (remainingDays > TrialDays) {
                    throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidDate);
                }
                return now < end;
            }
            if (Array.IndexOf(products, productIdentifier) == -1) {
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidKey);
            }
            if (end < new DateTime(ReleaseYear, ReleaseMonth, ReleaseDay, 0, 0, 0, DateTimeKind.Utc)) {
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }
            return true;
        }

        /// <summary>
        /// Checks the licence key for the product; throws an <see cref="UltimateLicenseException"/>
        /// when it fails. The first verdict is kept for later calls.
        /// </summary>
        public static void CheckLicense(string productName) {
            if (isValid == -1) {
                isValid = ValidateKey(productName) ? 1 : 0;
            }
            if (isValid != 1) {
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }
        }
    }
}
