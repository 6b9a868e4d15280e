using System.ComponentModel;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Provides data for the event raised when an archive item with a blank name is detected.
	/// </summary>
	public class BlankArchiveItemNameDetectedEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Stays null until a handler assigns a name; nothing here checks that the new name is
		/// non-blank.
		/// </summary>
		private string _archiveItemName;
		/// <summary>
		/// Both flags start false until a handler sets them.
		/// </summary>
		private bool _cancel;
		private bool _remove;

		/// <summary>
		/// Internal, so only code inside the library can create these arguments.
		/// </summary>
		internal BlankArchiveItemNameDetectedEventArgs(AsyncOperation asyncOperation) : base(asyncOperation)
		{
		}

		/// <summary>
		/// Gets or sets the name to use for the archive item.
		/// </summary>
		public string ArchiveItemName
		{
			get { return _archiveItemName; }
			set { _archiveItemName = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation should be cancelled.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the archive item should be removed.
		/// </summary>
		public bool Remove
		{
			get { return _remove; }
			set { _remove = value; }
		}
	}
}
