using System;

namespace ComponentPro.Compression
{
	// The state Zip reads for damaged and multi-volume archives, and the methods that raise its events.
	public partial class Zip
	{
		internal bool m_OpenCorruptedArchives;
		internal bool m_OpenedExistingArchive;
		internal long m_AppendSfxToArchiveLen;

		/// <summary>
		/// Raises the <see cref="PasswordNeeded" /> event. With no handler to give another password, the item's
		/// extraction is cancelled.
		/// </summary>
		protected virtual void OnPasswordNeeded(PasswordNeededEventArgs e)
		{
			EventHandler<PasswordNeededEventArgs> handler = PasswordNeeded;
			if (handler != null)
				handler(this, e);
			else
				e.Cancel = true;
		}

		/// <summary>
		/// Raises the <see cref="BlankVolumeRequested" /> event.
		/// </summary>
		protected virtual void OnBlankVolumeRequested(BlankVolumeRequestedEventArgs e)
		{
			EventHandler<BlankVolumeRequestedEventArgs> handler = BlankVolumeRequested;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ExistingVolumeRequested" /> event.
		/// </summary>
		protected virtual void OnExistingVolumeRequested(ExistingVolumeRequestedEventArgs e)
		{
			EventHandler<ExistingVolumeRequestedEventArgs> handler = ExistingVolumeRequested;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="DiskFull" /> event.
		/// </summary>
		protected virtual void OnDiskFull(DiskFullEventArgs e)
		{
			EventHandler<DiskFullEventArgs> handler = DiskFull;
			if (handler != null)
				handler(this, e);
		}
	}
}
