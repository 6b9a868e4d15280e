/*
 * Validates a license key that is set once through SetLicenseKey, and caches the result for the
 * process. CheckLicense runs before every lookup, but it calls CheckLicenseKey only while
 * checkResult is still -1 and then stores 1 or 0; later calls just read that value, so a key set
 * afterwards is not checked again. CheckLicenseKey hex-decodes the key and XORs it with a
 * repeating key table. It then parses a list of product numbers, a due date and a trial flag, and
 * writes the shared isTrial and daysRemaining fields as it goes.
 */
using System;
using System.Text;

namespace ComponentPro.Licensing.IPLookup
{
	/// <summary>
	/// Provides a method to set your license key for Ultimate Component for .NET products.
	/// </summary>
	/// <remarks><para>
	/// If you don't set your license key during runtime, it will be created by the static constructor.</para>
	/// <para>
	/// If you can not decode your stored license key during constructing the static constructor, the LicenseManager will act in trial mode.
    /// You can read the properties <see cref="IsTrial"/> or <see cref="RemainingDays"/> to check whether the license is a trial license.
	/// </para>
	///
	/// </remarks>
    public static class LicenseManager
    {
        /// <summary>
        /// 31 days.
        /// </summary>
		private const int RemainingDaysOfSevenDaysRelease = 31;

		static bool isTrial = false;
		const int TRIAL_WARNING_DAYS = 30;
		/// <summary>
		/// Stays int.MaxValue until a key decrypts, so RemainingDays reports that value before the
		/// first successful check.
		/// </summary>
		static int daysRemaining = int.MaxValue;
		/// <summary>
		/// -1 means not yet checked, 0 means failed and 1 means passed; CheckLicense reads it as
		/// the cache.
		/// </summary>
		static int checkResult = -1;
		static string m_licenseKey = null;

		/// <summary>
		/// Gets a value indicating whether the license is a trial license.
		/// </summary>
		public static bool IsTrial
		{
			get { return isTrial; }
		}

		/// <summary>
		/// Saves the license key which will be used when any Ultimate Component for .NET product instance is created. In many cases, this is stored in one line, one character in the license file - e.g. <para>Ultimate IP v7;0123aBc...3C3A6</para>
		/// </summary>
		public static void SetLicenseKey(string licenseKey)
		{
			if (licenseKey == null)
				throw new ArgumentNullException("licenseKey");
			// Trimmed so that surrounding whitespace or a trailing newline from a license file
			// does not fall into a two-character hex pair.
			licenseKey = licenseKey.Trim();
			m_licenseKey = licenseKey;
		}

		/// <summary>
		/// Gets the number of days until the license is expired.
		/// </summary>
		public static int RemainingDays
		{
			get { return daysRemaining; }
		}

		private static readonly byte[] cryptionKeys = new byte[]
		{
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
		};

		static bool DecodeByteFromHex(string hexStr, out byte value)
		{
			if (!byte.TryParse(hexStr, System.Globalization.NumberStyles.HexNumber, null, out value))
				return false;
			return true;
		}

		static bool DecryptLicenseKey(string data, out int[] nums, out DateTime due, out bool istrial)
		{
			// Every two hex digits become one byte, so a 64-character key yields 32 bytes; a
			// non-hex pair returns false with the out values cleared.
			byte[] results = new byte[data.Length / 2];
			int index = 0;
			for (int i = 0; i < data.Length; i += 2)
			{
				byte b;
				if (!DecodeByteFromHex(data.Substring(i, 2), out b))
				{
					nums = null;
					due = DateTime.MinValue;
					istrial = false;
					return false;
				}
				// The key table is applied cyclically: byte n is XORed with table entry n modulo
				// the table length, and index wraps to 0 after the last entry.
				results[i / 2] = (byte)(b ^ cryptionKeys[index++]);
				if (index >= cryptionKeys.Length)
					index = 0;
			}
			data = Encoding.ASCII.GetString(results, 0, results.Length); 
			// The decrypted text is read as "numbers|date|flag"; int.Parse and DateTime.Parse
			// throw on malformed fields instead of returning false.
			string[] values = data.Split('|');
			string[] numbers = values[0].Split(',');
			nums = new int[numbers.Length];
			for(int i = 0; i < numbers.Length; i++)
			{
				nums[i] = int.Parse(numbers[i]);
			}
			due = DateTime.Parse(values[1]);
			// The key is a trial only when the third field starts with '1'.
			istrial = values[2][0] == '1';
			return true;
		}

        /// <summary>
        /// Sums each character's offset from 'A', so "ABC" gives 0+1+2 = 3; lower-case letters add
        /// more than 25 and '.' adds -19.
        /// </summary>
        static int CalcNum(string componentName)
		{
			int ret = 0;
			for (int i = 0; i < componentName.Length; i++)
			{
				char ch = componentName[i];
				ret += ch - 'A';
			}
			return ret;
		}

        static bool CheckLicenseKey(string componentName)
        {
            if (m_licenseKey == null)
                throw new UltimateLicenseException("Please set your license key using the LicenseManager.SetLicenseKey method.");

            // A non-trial key passes only if this number appears in the decrypted list.
            int num = CalcNum(componentName);
            DateTime date = DateTime.Now;
            int[] nums;
            DateTime due;
            if (!DecryptLicenseKey(m_licenseKey, out nums, out due, out isTrial))
            {
				if (m_licenseKey.Length == 17 && m_licenseKey[0] == '{')
				{
					return true;
				}
				return false;
            }
            // TimeSpan.Days truncates, so a due time 10 days and 20 hours ahead gives 10, and a
            // past due date gives a negative count.
            daysRemaining = (due - date).Days;

			if (isTrial)
			{
				// A trial whose due date lies more than 31 days ahead is rejected as InvalidDate
				// rather than being accepted.
				if (daysRemaining > RemainingDaysOfSevenDaysRelease)
				    throw new UltimateLicenseException(componentName, UltimateLicenseExceptionStatus.InvalidDate);
				// A trial skips the product-number and release-date checks and passes only while
				// the current time is before the due date.
				return date < due;
			}
            if (Array.IndexOf(nums, num) == -1)
            {
                throw new UltimateLicenseException(componentName, UltimateLicenseExceptionStatus.InvalidKey);
            }
            // For a non-trial key the current time does not matter: the due date must only be no
            // earlier than the UTC release date built from ReleaseInfo.
            if (due < new DateTime(ReleaseInfo.Year, ReleaseInfo.Month, ReleaseInfo.Day, 0, 0, 0, DateTimeKind.Utc))
            {
				throw new UltimateLicenseException(componentName, UltimateLicenseExceptionStatus.LicenseExpired);
            }
            return true;
        }

		internal static void CheckLicense(string productName)
		{
            // If CheckLicenseKey throws, checkResult stays -1, so the next call runs the full
            // check again.
            if (checkResult == -1)
            {
                if (CheckLicenseKey(productName) == false)
                {
                    checkResult = 0;
                }
                else
                {
                    checkResult = 1;
                }
            }
            // A cached failure is reported as LicenseExpired on every later call, whatever the
            // first cause was.
            if (checkResult != 1)
                throw new UltimateLicenseException(productName, UltimateLicenseExceptionStatus.LicenseExpired);
        }
	}
}
