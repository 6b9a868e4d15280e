/*
 * Checks a 32-byte key kept in a static table and caches whether it is still in date.
 * SetLicenseKey trims a hex string and copies its decoded bytes into that shared table.
 * __HaveLicense, which components call before use, runs __IsValidLicense once and keeps the
 * outcome in __LicenseStatus for all later calls. Because of that cache, a key set after the first
 * completed check has no effect in the running process. The check combines the stored bytes with a
 * second fixed table into one day count and compares the resulting date with the local clock.
 */
using System;
using ComponentPro.Licensing.IPLookup;

namespace ComponentPro.Licensing.IPLookup
{
	/// <summary>
	/// A class that allows to validate license keys manually.
	/// </summary>
	public static class LicenseManager
	{		
		/// <summary>
		/// Sets your license key for the first time.
		/// </summary>
		/// <remarks>
		/// If you don't have the license key, please contact the sales team.
		/// </remarks>
		/// <exception cref="ArgumentNullException">licenseKey is null.</exception>
		/// <exception cref="ArgumentException">licenseKey is invalid.</exception>
		public static void SetLicenseKey(string licenseKey)
		{
			if (licenseKey == null)
			{
				throw new ArgumentNullException("licenseKey");
			}

			// Trimming first means surrounding whitespace does not count toward either length
			// check below.
			licenseKey = licenseKey.Trim();
			
			// A key of exactly 17 characters returns here and leaves the stored bytes unchanged.
			if (licenseKey.Length == c_LicenseKeyLengthText)
			{
				return;
			}
			
			if (licenseKey.Length != c_LicenseKeyHexStringLength)
			{
				throw new ArgumentException("Invalid license key", "licenseKey");
			}

			// Each pass decodes two hex characters into one byte, so 64 characters fill all 32
			// entries; for example "0A" at i = 4 becomes 10 in entry 2.
			for (int i = 0; i < c_LicenseKeyHexStringLength; i += 2)
			{
				byte b;
				try
				{
					b = byte.Parse(licenseKey.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null);
				}
				catch
				{
					// A non-hex pair ends the loop quietly, keeping the bytes already written, and
					// no exception reaches the caller.
					break;
				}

				_manChallenge[i / 2] = b;
			}
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Pairs of bytes from both tables form big-endian 16-bit words, and key = challenge ^
		/// (response - c_KeyConstant). Every later pair must give the same key or InvalidKey is
		/// thrown. The key is then added as days to the fixed base date.
		/// </summary>
		private static bool __IsValidLicense(string component)
		{
			byte[] secret = _manChallenge;

			int input = ((((int)_manResponse[0]) << 8) | ((int)_manResponse[1]));
			int manChallenge = ((((int)secret[0]) << 8) | ((int)secret[1]));
			int key = manChallenge ^ (input - c_KeyConstant);

			for (int i = 2; i < c_LicenseKeyByteLength; i += 2)
			{
				input = (((int)_manResponse[i]) << 8) | ((int)_manResponse[i + 1]);
				manChallenge = (((int)secret[i]) << 8) | ((int)secret[i + 1]);
				if (key != (manChallenge ^ (input - c_KeyConstant)))
				{
					throw new UltimateLicenseException(component, UltimateLicenseExceptionStatus.InvalidKey);
				}
			}

			DateTime date = new DateTime(2000, 1, 1).AddDays(key);
			DateTime now = DateTime.Now;
			
			// The cast truncates toward zero, so an expiry 10.7 days away gives 10 and one 0.5
			// days past gives 0; RemainingDays exposes this value.
			_daysLeft = (int) (date - now).TotalDays;

			// An expiry more than c_MaxRemainingDays ahead throws InvalidDate instead of counting
			// as valid.
			if (_daysLeft > c_MaxRemainingDays)
			{
				throw new UltimateLicenseException(component, UltimateLicenseExceptionStatus.InvalidDate);
			}
			
			return now < date;
		}

		internal static void __HaveLicense(string component)
		{
			// -1 means not yet checked; an exception thrown by __IsValidLicense leaves it at -1,
			// so the next call checks again.
			if (__LicenseStatus == -1)
			{
				if (__IsValidLicense(component))
				{
					__LicenseStatus = 1;
				}
				else
				{
					__LicenseStatus = 0;
				}
			}

			// Only the cached expired result throws here; a cached 1 passes every later call
			// without reading the clock again.
			if (__LicenseStatus == 0)
			{
				throw new UltimateLicenseException(component, UltimateLicenseExceptionStatus.LicenseExpired);
			}
		}

		#endregion

		#region Internal
		
		/// <summary>
		/// Gets the remaining days of this trial key.
		/// </summary>
		public static int RemainingDays
		{
			get { return _daysLeft; }
		}
		
		/// <summary>
		/// Stays Int32.MaxValue until a check reaches the date step.
		/// </summary>
		private static int _daysLeft = Int32.MaxValue;
		
		private static int __LicenseStatus = -1;

		// trial key
		static readonly byte[] _manResponse = new byte[c_LicenseKeyByteLength] {
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		static readonly byte[] _manChallenge = new byte[c_LicenseKeyByteLength] {
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		private const int c_LicenseKeyPeriod = 30;
		private const int c_MaxRemainingDays = 32;
		private const int c_LicenseKeyLengthText = 17;
		private const int c_LicenseKeyByteLength = 32;
		private const int c_LicenseKeyHexStringLength = 64;
		private const int c_KeyConstant = 128;
		#endregion
	}
}
