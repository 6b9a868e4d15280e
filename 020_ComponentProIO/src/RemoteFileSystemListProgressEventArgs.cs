using System.ComponentModel;

namespace ComponentPro.IO
{
	#region RemoteFileSystemListProgressEventArgs Class

	/// <summary>
	/// Event arguments for directory and sub directory list operation of FileSystem.
	/// </summary>
	public class RemoteFileSystemListProgressEventArgs : AsyncEventArgs
	{
		private long _bytesTransferred;
		private long _total;
		private long _BytesSinceLastEvent;

		/// <summary>
		/// Pure data carrier; the values are fixed at construction and only read afterwards.
		/// </summary>
		internal RemoteFileSystemListProgressEventArgs( AsyncOperation asyncOp, long bytesTransferred, long total, long bytesSinceLastEvent )
			: base( asyncOp )
		{
			this._total = total;
			this._bytesTransferred = bytesTransferred;
			this._BytesSinceLastEvent = bytesSinceLastEvent;
		}

		/// <summary> The number of bytes transferred.</summary>
		/// <value>The bytes transferred.</value>
		public long BytesTransferred
		{
			get { return this._bytesTransferred; }
		}

		/// <summary>The total number of bytes in a transfer.</summary>
		/// <value>The total.</value>
		public long Total
		{
			get { return this._total; }
		}

		/// <summary>The number of bytes transferred since the last event was raised.</summary>
		/// <value>The bytes since last event.</value>
		public long BytesSinceLastEvent
		{
			get { return this._BytesSinceLastEvent; }
		}
	}
	#endregion
}
