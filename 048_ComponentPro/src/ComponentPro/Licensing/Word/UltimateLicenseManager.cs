/*
 * Validates an embedded expiry date and caches the outcome. CheckKey XORs sixteen big-endian words
 * of s_data with the matching s_key word minus KeyOffset, throws unless all sixteen agree, and
 * adds the shared value as days to a fixed base date, rejecting a date more than 32 days ahead.
 * c_DNF throws while that date has passed.
 */
using System;
namespace ComponentPro.Licensing.Word {
	public static class UltimateLicenseManager {
		private const int KeyOffset = 21;
		private static bool CheckKey() {
			byte[] data = s_data;
			int keyWord = (s_key[0] << 8) | s_key[1];
			int s = (data[0] << 8) | data[1];
			int s1 = s ^ (keyWord - KeyOffset);
			for (int i = 2; i < 32; i += 2) {
				keyWord = (s_key[i] << 8) | s_key[i + 1];
				s = (data[i] << 8) | data[i + 1];
				if ((s ^ (keyWord - KeyOffset)) != s1)
					throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidKey);
			}
			DateTime dt = new DateTime(2000, 1, 1).AddDays(s1);
			DateTime dt2 = DateTime.Now;
			s_remainingDays = (dt - dt2).Days;
			if (s_remainingDays > 32)
				throw new UltimateLicenseException(UltimateLicenseExceptionStatus.InvalidDate);
			return dt2 < dt;
		}

		public static int RemainingDays {
			get { return s_remainingDays; }
		}

		internal static void c_DNF() {
			// -1 means unchecked; if CheckKey throws, the state stays -1, so the next call checks
			// again.
			if (s_state == -1) {
				if (CheckKey()) {
					s_state = 1;
				} else {
					s_state = 0;
				}
			}

			if (s_state == 0)
				throw new UltimateLicenseException(UltimateLicenseExceptionStatus.LicenseExpired);
		}

		private static int s_state = -1;

		private static int s_remainingDays = int.MaxValue;

		// Placeholder: 32 key bytes.
		private static readonly byte[] s_key = new byte[32];

		// Placeholder: 32 license data bytes.
		private static readonly byte[] s_data = new byte[32];
	}
}
