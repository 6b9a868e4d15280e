namespace ComponentPro.Compression
{
	/// <summary>
	/// Size of the volumes.
	/// </summary>
	public enum VolumeSize
	{
		/// <summary>
		/// Autodetects volume size.
		/// </summary>
		AutoDetect = 0,

		/// <summary>
		/// Custom volume size. This mode is not valid for Zip creation.
		/// </summary>
		Custom = 1,

		/// <summary>
		/// Volume size of 1.44MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk1_44MB = 2,

		/// <summary>
		/// Volume size of 100MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk100MB = 3,

		/// <summary>
		/// Volume size of 200MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk200MB = 4,

		/// <summary>
		/// Volume size of 600MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk600MB = 5,

		/// <summary>
		/// Volume size of 650MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk650MB = 6,

		/// <summary>
		/// Volume size of 700MB. This mode is not valid for Zip creation.
		/// </summary>
		Disk700MB = 7,

		/// <summary>
		/// Volume size of 4.7GB. This mode is not valid for Zip creation.
		/// </summary>
		Disk4700MB = 8,
	}
}
