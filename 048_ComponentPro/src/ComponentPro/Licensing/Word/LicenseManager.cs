using System;

namespace ComponentPro.Licensing.Word {
	/// <summary>
	/// The licence manager the Word programs set their key with (the samples' ExampleBase calls
	/// SetLicenseKey(LicenseKey.Key) first). The unit's check is UltimateLicenseManager's, first in every
	/// WordDocument constructor, on its own key and data bytes: the key set here is kept and lets nothing past it.
	/// </summary>
	public static class LicenseManager {
		private static string s_licenseKey;

		/// <summary>
		/// Sets the licence key of the program.
		/// </summary>
		public static void SetLicenseKey(string licenseKey) {
			if (licenseKey == null)
				throw new ArgumentNullException("licenseKey");
			s_licenseKey = licenseKey.Trim();
		}
	}
}
