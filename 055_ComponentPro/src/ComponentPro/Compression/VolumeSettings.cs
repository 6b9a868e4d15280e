namespace ComponentPro.Compression
{
	/// <summary>
	/// Settings of a multi-volume (split or spanned) archive: the size of each volume and how volume files are named.
	/// </summary>
	public class VolumeSettings
	{
		private VolumeSize volumeSize = VolumeSize.AutoDetect;
		private long customVolumeSize = -1;
		private bool volumeNumberInFileName = true;
		internal bool m_SkipEmptyLastVolume;

		/// <summary>
		/// Gets or sets the size of each volume. AutoDetect fills each volume as far as the disk allows.
		/// </summary>
		public VolumeSize VolumeSize
		{
			get { return volumeSize; }
			set { volumeSize = value; }
		}

		/// <summary>
		/// Gets or sets the volume size in bytes used when <see cref="VolumeSize" /> is Custom.
		/// </summary>
		public long CustomVolumeSize
		{
			get { return customVolumeSize; }
			set { customVolumeSize = value; }
		}

		/// <summary>
		/// Gets or sets whether volume files are named with the volume number (name.z01, name.z02, ... name.zip).
		/// </summary>
		public bool VolumeNumberInFileName
		{
			get { return volumeNumberInFileName; }
			set { volumeNumberInFileName = value; }
		}

		/// <summary>
		/// Gets or sets whether an empty last volume is left out.
		/// </summary>
		public bool SkipEmptyLastVolume
		{
			get { return m_SkipEmptyLastVolume; }
			set { m_SkipEmptyLastVolume = value; }
		}

		/// <summary>
		/// Returns the size in bytes of the given volume, or -1 when the size is not limited (AutoDetect).
		/// </summary>
		internal long GetVolumeSize(int volumeNumber)
		{
			switch (volumeSize)
			{
				case VolumeSize.Custom:
					return customVolumeSize;
				case VolumeSize.Disk1_44MB:
					return 1457664L;
				case VolumeSize.Disk100MB:
					return 100L * 1024 * 1024;
				case VolumeSize.Disk200MB:
					return 200L * 1024 * 1024;
				case VolumeSize.Disk600MB:
					return 600L * 1024 * 1024;
				case VolumeSize.Disk650MB:
					return 650L * 1024 * 1024;
				case VolumeSize.Disk700MB:
					return 700L * 1024 * 1024;
				case VolumeSize.Disk4700MB:
					return 4700L * 1000 * 1000;
				default:
					return -1;
			}
		}
	}
}
