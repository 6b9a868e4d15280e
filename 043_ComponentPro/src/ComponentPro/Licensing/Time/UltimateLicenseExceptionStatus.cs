namespace ComponentPro.Licensing.Time {
	/// <summary>
	/// UltimateLicenseException Status.</summary>
	public enum UltimateLicenseExceptionStatus {
		/// <summary>
		/// This is the invalid key exception status of the UltimateLicenseException.</summary>
		InvalidKey,
		
		/// <summary>
		/// This is the invalid license date exception status of the
		/// UltimateLicenseException.</summary>
		InvalidDate,

		/// <summary>
		/// This is the license expiration exception status of the 
		/// UltimateLicenseException.</summary>
		LicenseExpired,
	}
}
