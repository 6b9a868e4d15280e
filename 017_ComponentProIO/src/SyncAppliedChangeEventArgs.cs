using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Occurs when the <see cref="FileSystem.Synchronize"/> method has applied a change.
	/// </summary>
	/// <seealso cref="SyncAppliedChangeEventHandler"/>
	[Serializable]
	public class SyncAppliedChangeEventArgs : EventArgs
	{
		/// <summary>
		/// All fields are readonly. The change has already been applied, so handlers can only
		/// observe it.
		/// </summary>
		private readonly SyncChangeType _changeType;

		private readonly IFileInfo _newFile;

		private readonly IFileInfo _oldFile;

		/// <summary>
		/// Takes an old version rather than a current one because the change has already replaced
		/// it. Nothing is validated.
		/// </summary>
		internal SyncAppliedChangeEventArgs(SyncChangeType changeType, IFileInfo newFile, IFileInfo oldFile)
		{
			_changeType = changeType;
			_newFile = newFile;
			_oldFile = oldFile;
		}

		/// <summary>
		/// Type of change which was applied.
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
		/// Old version of file information.
		/// </summary>
		public IFileInfo OldFile
		{
			get
			{
				return _oldFile;
			}
		}
	}
}
