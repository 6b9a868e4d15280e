using System;
using System.IO;

namespace ComponentPro.Compression
{
	// The members Gzip calls and ArchiverBase does not hold: raising the blank-name event, cancelling a running
	// operation before a change, and resolving blank item names once an archive has been read.
	public partial class Gzip
	{
		/// <summary>
		/// Raises the <see cref="BlankArchiveItemNameDetected"/> event.
		/// </summary>
		protected virtual void OnBlankArchiveItemNameDetected(BlankArchiveItemNameDetectedEventArgs e)
		{
			EventHandler<BlankArchiveItemNameDetectedEventArgs> handler = BlankArchiveItemNameDetected;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Cancels the operations running on the archive before it is changed.
		/// </summary>
		internal void CancelAsyncThreadIfRunning()
		{
			Cancel(null);
		}

		/// <summary>
		/// Opens a gzip archive from a stream; an item stored without a name gets one (see FinalizeAdd).
		/// </summary>
		public override void Open(Stream stream, bool create)
		{
			base.Open(stream, create);
			FinalizeAdd();
		}

		internal override void CreateFileStream()
		{
			base.CreateFileStream();
			FinalizeAdd();
		}
	}

	/// <summary>
	/// How the name of an archive item is cut when it is given out.
	/// </summary>
	[Flags]
	internal enum ItemCropMode
	{
		None = 0,
		/// <summary>The name was made from the archive's file name.</summary>
		Path = 1
	}
}
