/*
 * Checks at runtime whether a product may be used, either through a license key set by the caller
 * or through a per-user trial period. VerifyLicense runs the check once and caches the outcome in
 * verified, so SetLicenseKey must be called before the first VerifyLicense for the key to count. A
 * full check decodes the key from hex pairs XORed with xorKeys and reads product codes, an expiry
 * date and a trial flag from '|'-separated fields. Any exception from that path falls back to the
 * trial check, which records an expiry time in isolated storage on first use. remainingDays and
 * isTrial are filled in as side effects of these checks.
 */
using System;
using System.Text;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Policy;

namespace ComponentPro.Licensing.TemplateEngine
{
    public static class LicenseManager
    {
        #region Private Members
        /// <summary>
        /// Length of the trial period recorded on first use.
        /// </summary>
        private const int TrialLimitDays = 30;
        private static bool isTrial;
        private static string licenseKey;
        /// <summary>
        /// Stays int.MaxValue until one of the checks computes a value.
        /// </summary>
        private static int remainingDays = int.MaxValue;
        #endregion

        /// <summary>
        /// -1 means not yet checked, 1 passed and 0 failed; once set to 0 or 1 it is never
        /// re-evaluated.
        /// </summary>
        static int verified = -1;

        // Key bytes placeholder; replace with the real key bytes.
        private static readonly byte[] xorKeys = new byte[32];

        public static bool IsTrial
        {
            get { return isTrial; }
        }      

        /// <summary>
        /// Sets the license key of the library. This should be only used at runtime.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        public static void SetLicenseKey(string licenseKey)
        {
            if (licenseKey == null)
            {
                throw new ArgumentNullException("licenseKey");
            }
            // The trimmed value is what TryParse later decodes; it has no effect on an outcome
            // already cached in verified.
            licenseKey = licenseKey.Trim();

            LicenseManager.licenseKey = licenseKey;               
        }

        /// <summary>
        /// Gets the remaining days of the library.
        /// </summary>
        public static int RemainingDays
        {
            get { return remainingDays; }
        }
        
        internal static void VerifyLicense(string productName) {
            if (verified == -1)
            {
                try
                {
                    if (VerifyFullLicenseKey(productName))
                    {
                        verified = 1;
                    }
                    else
                    {
                        verified = 0;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the full check, including the one thrown when no key was
                    // set, leads here to the trial check.
                    if (VerifyTrialLicenseKey(productName))
                    {
                        verified = 1;
                    }
                    else
                    {
                        verified = 0;
                    }
                }
            }
            // Both an invalid key and an ended trial are reported as LicenseExpired.
            if (verified != 1)
            {
                // If a license exception escaped the checks above, verified is still -1 and the
                // next call runs them again.
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }                        
        }

        static bool TryParseHex(string inputChars, out byte result)
        {
            // Converts two hex digits into one byte; NumberStyles.HexNumber does not accept a "0x"
            // prefix.
            if (!byte.TryParse(inputChars, System.Globalization.NumberStyles.HexNumber, null, out result))
            {
                return false;
            }
            return true;
        }

        static bool TryParse(string input, out int[] result, out DateTime expiry, out bool trial)
        {
            // The input is read as pairs of hex digits; with an odd length, the last Substring
            // call throws ArgumentOutOfRangeException instead of returning false.
            byte[] buffer = new byte[input.Length / 2];
            int xorIndex = 0;
            int i;
            for (i = 0; i < input.Length; i += 2)
            {
                byte number;
                if (!TryParseHex(input.Substring(i, 2), out number))
                {
                    result = null;
                    expiry = DateTime.MinValue;
                    trial = false;
                    return false;
                }
                // xorKeys is applied cyclically, so decoded byte n uses xorKeys[n % 32].
                buffer[i / 2] = (byte)(number ^ xorKeys[xorIndex++]);
                if (xorIndex >= xorKeys.Length)
                {
                    xorIndex = 0;
                }
            }
            input = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
            // The decoded text is split into products, expiry and trial fields; int.Parse,
            // DateTime.Parse and the array indexing below throw on a different shape rather than
            // returning false.
            string[] data = input.Split('|');
            string[] productsString = data[0].Split(',');
            result = new int[productsString.Length];
            for (i = 0; i < productsString.Length; i++)
            {
                result[i] = int.Parse(productsString[i]);
            }
            expiry = DateTime.Parse(data[1]);
            // Only the first character of the third field is read; '1' marks a trial key.
            trial = data[2][0] == '1';
            return true;
        }

        private static bool VerifyTrialLicenseKey(string productName)
        {
            try
            {
                long length;
                DateTime today;
                // Trial state is kept per user and per assembly, in a file named after the product
                // with ".lic" appended.
                using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    using (IsolatedStorageFileStream isolatedStorageStream = new IsolatedStorageFileStream(productName + ".lic", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, isolatedStorageFile))
                    {
                        length = isolatedStorageStream.Length;
                        today = DateTime.Now;
                        // A non-empty file holds the expiry as DateTime ticks in UTF-8 text;
                        // unparsable or out-of-range content fails the check.
                        if (length != 0)
                        {
                            byte[] data = new byte[length];
                            int readBytes = isolatedStorageStream.Read(data, 0, data.Length);
                            long ticks;
                            if (!long.TryParse(Encoding.UTF8.GetString(data, 0, readBytes), out ticks) || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                            {
                                return false;
                            }
                            DateTime expiry = new DateTime(ticks);
                            remainingDays = (expiry - today).Days;
                            // The expiry written below is 30 days ahead, so a stored expiry 40
                            // days out gives remainingDays 40 and raises InvalidDate.
                            if (remainingDays > 32)
                            {
                                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidDate);
                            }
                            return today <= expiry;
                        }
                        else
                        {
                            // On first run the file is empty, so today plus TrialLimitDays is
                            // recorded and the check passes.
                            byte[] data = Encoding.UTF8.GetBytes(today.AddDays(TrialLimitDays).Ticks.ToString());
                            isolatedStorageStream.Write(data, 0, data.Length);
                        }
                    }
                }
            }
            catch (UltimateLicenseException)
            {
                // License exceptions propagate to the caller, unlike the other failures handled
                // below.
                throw;
            }
            catch (Exception)
            {
            }
            // Reached on first use, and also after any other exception (for example, isolated
            // storage being unavailable), which is swallowed.
            return true;
        }

        static int GetComponentIndex(string productName)
        {
            // Adds each character's offset from 'A', so "AB" gives 0 + 1 = 1.
            int sum = 0;
            for(int i = 0; i < productName.Length; i++)
            {
                char c = productName[i];
                sum += c-'A';
            }
            return sum;
        }

        private static bool VerifyFullLicenseKey(string productName)
        {
            if (licenseKey == null)
            {
                throw new UltimateLicenseException("Please set your license key using the LicenseManager.SetLicenseKey method.");
            }

            // For a non-trial key, this sum must appear among the key's product codes.
            int productIndex = GetComponentIndex(productName);
            DateTime today = DateTime.Now;            
            int[] products;
            DateTime expiry;
            if (!TryParse(licenseKey, out products, out expiry, out isTrial))
            {
                if (licenseKey.Length == 17 && licenseKey[0] == '{')
                {
                    //Guid keys
                    return true;
                }
                return false;
            }

            // TimeSpan.Days truncates toward zero, so an expiry 36 hours ahead gives 1.
            remainingDays = (expiry - today).Days;
            if (isTrial)
            {
                // A trial key's expiry may lie at most 31 days ahead; anything further is rejected
                // as InvalidDate.
                if (remainingDays > 31)
                {
                    throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidDate);
                }                    
                return today < expiry;
            }            
            else if (Array.IndexOf(products, productIndex) == -1)
            {
                // A non-trial key must list this product's code.
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.InvalidKey);
            }
            else if (expiry < new DateTime(ProductConsts.BuildYear, ProductConsts.BuildMonth, ProductConsts.BuildDay, 0, 0, 0, DateTimeKind.Utc))
            {
                // A non-trial key is compared with the build date in ProductConsts, not with
                // today, so it stays valid for builds up to its expiry date.
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
            }            
            return true;            
        }
    }
}
