using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Occurs when the <see cref="FileSystem.Synchronize"/> method is skipping a file and cannot apply the change.
	/// </summary>
	/// <seealso cref="SyncSkippedChangeEventHandler"/>
	[Serializable]
	public class SyncSkippedChangeEventArgs : EventArgs
	{
		/// <summary>
		/// All three fields are readonly, so the event data cannot change after it is raised. This
		/// is unlike SyncApplyingChangeEventArgs, which lets a handler set SkipChange.
		/// </summary>
		private readonly SyncChangeType _changeType;

		private readonly IFileInfo _newFile;

		private readonly IFileInfo _currentFile;

		/// <summary>
		/// Either file argument may be null when a change has no counterpart on one side. It is
		/// stored unchecked.
		/// </summary>
		internal SyncSkippedChangeEventArgs(SyncChangeType changeType, IFileInfo newFile, IFileInfo currentFile)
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
	}
}
