using System.ComponentModel;

namespace ComponentPro.Compression
{
	/// <summary>
	/// The base of the volume events of a multi-volume archive: the one-based volume number and the volume file name
	/// the handler may change, or cancel.
	/// </summary>
	public abstract class VolumeEventArgs : AsyncEventArgs
	{
		private readonly int volumeNumber;
		private string volumeFileName;
		private bool cancel;

		internal VolumeEventArgs(AsyncOperation asyncOperation, int volumeNumber, string volumeFileName) : base(asyncOperation)
		{
			this.volumeNumber = volumeNumber;
			this.volumeFileName = volumeFileName;
		}

		/// <summary>The one-based number of the volume.</summary>
		public int VolumeNumber
		{
			get { return volumeNumber; }
		}

		/// <summary>The file name of the volume.</summary>
		public string VolumeFileName
		{
			get { return volumeFileName; }
			set { volumeFileName = value; }
		}

		/// <summary>Whether to stop the operation.</summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}

	/// <summary>
	/// Raised when a new, blank volume is needed to write the archive on.
	/// </summary>
	public class BlankVolumeRequestedEventArgs : VolumeEventArgs
	{
		internal BlankVolumeRequestedEventArgs(AsyncOperation asyncOperation, int volumeNumber, string volumeFileName)
			: base(asyncOperation, volumeNumber, volumeFileName)
		{
		}
	}

	/// <summary>
	/// Raised when an existing volume of the archive is needed.
	/// </summary>
	public class ExistingVolumeRequestedEventArgs : VolumeEventArgs
	{
		private readonly bool isSpanning;
		private readonly bool moveForward;

		internal ExistingVolumeRequestedEventArgs(AsyncOperation asyncOperation, int volumeNumber, string volumeFileName, bool isSpanning, bool moveForward)
			: base(asyncOperation, volumeNumber, volumeFileName)
		{
			this.isSpanning = isSpanning;
			this.moveForward = moveForward;
		}

		/// <summary>Whether the archive spans removable disks.</summary>
		public bool IsSpanning
		{
			get { return isSpanning; }
		}

		/// <summary>Whether the last volume is requested.</summary>
		public bool MoveForward
		{
			get { return moveForward; }
		}
	}

	/// <summary>
	/// Raised when the disk of the current volume is full.
	/// </summary>
	public class DiskFullEventArgs : VolumeEventArgs
	{
		internal DiskFullEventArgs(AsyncOperation asyncOperation, int volumeNumber, string volumeFileName)
			: base(asyncOperation, volumeNumber, volumeFileName)
		{
		}
	}
}
