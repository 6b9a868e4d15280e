/*
 * Decides once per process whether the component may run, and caches the answer in static fields.
 * CheckLicensing first tries the key given to SetLicenseKey. That hex key is unmasked with a
 * rolling XOR, split into product checksums, an expiry date and a trial flag, and then checked
 * against the product name's checksum and the dates. If that check throws for any reason,
 * including no key having been set, it falls back to a per-user isolated-storage file holding the
 * end of a 30-day evaluation, which is written on first use. Later calls reuse the stored outcome,
 * and IsTrial and RemainingDays expose values left by the check.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Security;
using System.Security.Permissions;

namespace ComponentPro.Licensing.HtmlToPdf
{
	/// <summary>
	/// Manages license keys.
	/// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Stays at int.MaxValue until a check computes the whole days left before an end date; it
        /// becomes negative once that date has passed.
        /// </summary>
        private static int fRemainingDays = int.MaxValue;
        /// <summary>
        /// -1 means not yet checked, 1 passed and 0 failed; once it is set to 0 or 1 it is never
        /// reset, so a later SetLicenseKey does not cause a recheck.
        /// </summary>
        private static int fLicenseChecked = -1;

        /// <summary>
        /// XOR mask applied cyclically over the decoded key bytes.
        /// </summary>
        private static readonly byte[] mask = Encoding.ASCII.GetBytes("LICENSE_KEY_MASK_PLACEHOLDER");

        /// <summary>
        /// Length of the storage-based evaluation, and also the base of the clock tolerance checks:
        /// remaining days above 32 (storage) or 31 (trial key) are treated as an invalid date.
        /// </summary>
        private const int TrialPeriodDays = 30;

        /// <summary>
        /// Assigned directly as the out argument of DecodeLicenseKey, so it reflects the trial flag
        /// of the last decode attempt.
        /// </summary>
        private static bool fIsTrial = false;
        private static string fLicenseKeyString = null;

		/// <summary>
		/// Gets a value indicating whether a trial license exists on the machine.
		/// </summary>
		/// <value><c>true</c> if a trial license exists; otherwise, <c>false</c>.</value>
        public static bool IsTrial
        {
            get { return fIsTrial; }
        }

        /// <summary>
        /// Sets license key for the component.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        /// <exception cref="ArgumentException">Invalid license key.</exception>
        public static void SetLicenseKey(string licenseKey)
        {
            if (licenseKey == null)
                throw new ArgumentNullException("licenseKey");

            // Surrounding whitespace is dropped because decoding consumes exactly two characters
            // per byte.
            licenseKey = licenseKey.Trim();

            // Stored without validation; decoding happens only inside CheckLicensing, and only on
            // its first call.
            fLicenseKeyString = licenseKey;
        }

        /// <summary>
        /// Gets the number of remaining evaluation days.
        /// </summary>
        /// <value>The number of remaining evaluation days.</value>
		public static int RemainingDays
		{
            get { return fRemainingDays; }
		}
		
		/// <summary>
		/// Parses two hexadecimal characters into one byte, for example "1F" gives 31; it returns
		/// false rather than throwing on non-hex text.
		/// </summary>
		private static bool GetKeyBlock(string encodedKeyString, out byte keyBlock)
        {
            if (!byte.TryParse(encodedKeyString, System.Globalization.NumberStyles.HexNumber, null, out keyBlock))
                return false;
            else
                return true;
        }


        private static bool DecodeLicenseKey(string encKey, out int[] keyArray, out DateTime expireDate, out bool trial)
        {
            // One output byte per hex pair; with an odd length, the final Substring call throws
            // ArgumentOutOfRangeException instead of returning false.
            byte[] keyStr = new byte[encKey.Length / 2];
            int maskIndex = 0;
            byte keyBlock;
            for (int i = 0; i < encKey.Length; i += 2)
            {

                if (!GetKeyBlock(encKey.Substring(i, 2), out keyBlock))
                {
                    keyArray = null;
                    expireDate = DateTime.MinValue;
                    trial = false;
                    return false;
                  
                }
                    
                // For a first pair "1F", the stored byte is 0x1F XOR mask[0]; the mask index wraps
                // to 0 after the mask's last byte.
                keyStr[i / 2] = (byte)(keyBlock ^ mask[maskIndex++]);
                if (maskIndex >= mask.Length)
                    maskIndex = 0;
            }

            encKey = Encoding.ASCII.GetString(keyStr, 0, keyStr.Length);

            string[] parts, products;

            // The plain text needs at least three '|' fields: comma-separated product numbers, an
            // expiry date, and a flag whose first character '1' marks a trial. Fewer fields, an
            // empty flag, non-integer numbers or an unparsable date throw rather than return
            // false.
            parts = encKey.Split(new char[] { '|' });

            products = parts[0].Split(new char[] { ',' });

            keyArray = new int[products.Length];

            for (int i = 0; i < products.Length; i++)
            {
                // For example, a first field of "12,297" gives keyArray {12, 297}.
                keyArray[i] = int.Parse(products[i]);
            }

            // DateTime.Parse reads the date using the current culture.
            expireDate = DateTime.Parse(parts[1]);

            trial = parts[2][0] == '1';
            return true;
        }

        /// <summary>
        /// Check if isolated storage file does not exists and create it.
        /// </summary>
        private static bool CheckIsolatedStorage(string productName)
        {
            try
            {
                // The file is per user and per assembly and is named productName plus ".lic";
                // OpenOrCreate makes an empty file on first use.
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(productName + ".lic",
                    FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, store))
                {
                    long size = stream.Length;
                    DateTime currentDate = DateTime.Now;

                    if (size != 0)
                    {
                        byte[] ll1 = new byte[size];

                        int count = stream.Read(ll1, 0, ll1.Length);

                        // The file holds the evaluation end date as a decimal tick count in UTF-8.
                        DateTime installDate = new DateTime(long.Parse(Encoding.UTF8.GetString(ll1, 0, count)));
                        fRemainingDays = (installDate - currentDate).Days;

                        // An end date more than 32 days ahead is further out than a fresh 30-day
                        // write allows, for example after the clock is set back, and raises
                        // InvalidDate. With 40 days left this throws; with 10 days left the check
                        // continues.
                        if (fRemainingDays > TrialPeriodDays + 2)
                            throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidDate);

                        // Passes while the current time has not yet passed the stored end date.
                        return currentDate <= installDate;
                    }
                    else
                    {
                        // On first run, the method records now plus 30 days and passes.
                        byte[] ll2 = Encoding.UTF8.GetBytes(currentDate.AddDays(TrialPeriodDays).Ticks.ToString());
                        stream.Write(ll2, 0, ll2.Length);
                    }

                }
            }
            catch (UltimateLicenseException)
            {
                // Rethrown so the InvalidDate status reaches CheckLicensing's caller; every other
                // exception ends in a return of true.
                throw;
            }
            catch (Exception)
            {
                // swallow exception and assume machine has no store 
            }
            return true;

        }



        /// <summary>
        /// Sums each character's offset from 'A', for example "AB" gives 0 + 1 = 1; characters
        /// below 'A' subtract from the sum, and different names can share a sum.
        /// </summary>
        private static int CalculateChecksum(string s)
        {
            int checksum = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                checksum += c - 'A';


            }
            return checksum;
        }


        private static bool CheckLicenseKeyInfo(string productName)
        {
            // Thrown here so that CheckLicensing's catch sends a process with no key to the
            // isolated-storage evaluation.
            if (fLicenseKeyString == null)
                throw new UltimateLicenseException("Please set your license key using the LicenseManager.SetLicenseKey method.");
           

            int productNameChecksum = CalculateChecksum(productName);
            DateTime currDate = DateTime.Now;

            int[] keyArray;
            DateTime expireDate;

            // Only a non-hex pair makes the decode return false; other decode failures throw and
            // reach CheckLicensing's catch.
            if (!DecodeLicenseKey(fLicenseKeyString, out keyArray, out expireDate, out fIsTrial))
            {
                if (fLicenseKeyString.Length == 17 && fLicenseKeyString[0] == '{')
                    return true;
                else
                    return false;

            }
            

            // Whole days until the key's expiry, truncated toward zero.
            fRemainingDays = (expireDate - currDate).Days;

            if (fIsTrial)
            {
                // A trial key expiring more than 31 days ahead is rejected as InvalidDate;
                // otherwise it passes until its expiry time.
                if (fRemainingDays > TrialPeriodDays + 1)
                    throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidDate);

                return currDate < expireDate;
            }
            else
            {

                // A full key must list this product's checksum among its numbers.
                if (Array.IndexOf(keyArray, productNameChecksum) == -1)
                    throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidKey);

                // A full key whose expiry is earlier than a fixed cutoff is rejected; otherwise it
                // passes with no comparison against the current date.
                if (expireDate < new DateTime(2020, 3, 19, 0, 0, 0, DateTimeKind.Utc))
                    throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }

            return true;
        }

        // private API for HtmlToPdf *.cs files to check the license related issue
        internal static void CheckLicensing(string productName)
        {
            // Only the first call evaluates the license; its cached result serves all later calls.
            if (fLicenseChecked == -1)
            {
                try
                {
                    if (CheckLicenseKeyInfo(productName))
                        fLicenseChecked = 1;
                    else
                        fLicenseChecked = 0;
                }
                catch (Exception)
                {
                    // Any failure of the key check, including an InvalidKey or LicenseExpired
                    // exception, falls back to the storage evaluation. If this call throws, the
                    // flag stays -1 and the next call checks again.
                    if (CheckIsolatedStorage(productName))
                        fLicenseChecked = 1;
                    else
                        fLicenseChecked = 0;

                }
            }

            if (fLicenseChecked != 1)
            {
                // Both a failed key check and an ended evaluation are reported as LicenseExpired.
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }
        }
    }
}
