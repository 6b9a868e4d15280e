using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Occurs when the <see cref="FileSystem.Synchronize"/> method is about to apply a change.
	/// </summary>
	/// <seealso cref="SyncApplyingChangeEventHandler"/>
	[Serializable]
	public class SyncApplyingChangeEventArgs : EventArgs
	{
		private readonly SyncChangeType _changeType;

		private readonly IFileInfo _newFile;

		private readonly IFileInfo _currentFile;

		/// <summary>
		/// This is the only mutable member. A handler sets it to true, and the caller reads it back
		/// after raising the event, so this object is shared between handler and caller.
		/// </summary>
		private bool _skipChange;

		/// <summary>
		/// SkipChange starts false, so the change goes ahead unless a handler sets it.
		/// </summary>
		internal SyncApplyingChangeEventArgs(SyncChangeType changeType, IFileInfo newFile, IFileInfo currentFile)
		{
			_changeType = changeType;
			_newFile = newFile;
			_currentFile = currentFile;
		}

		/// <summary>
		/// Type of change to apply.
		/// </summary>
		public SyncChangeType ChangeType
		{
			get
			{
				return _changeType;
			}
		}

		/// <summary>
		/// New version of file information.
		/// </summary>
		public IFileInfo NewFile
		{
			get
			{
				return _newFile;
			}
		}

		/// <summary>
		/// Current version of file information.
		/// </summary>
		public IFileInfo CurrentFile
		{
			get
			{
				return _currentFile;
			}
		}

		/// <summary>
		/// Set this property to true to cancel applying the change.
		/// </summary>
		public bool SkipChange
		{
			get
			{
				return _skipChange;
			}
			set
			{
				_skipChange = value;
			}
		}
	}
}
