namespace ComponentPro.IO
{
	/// <summary>
	/// Stores the state of a file system item.
	/// This class is for internal use.
	/// </summary>
	public class FileListItemInfo
	{
		/// <summary>
		/// Fixed at construction. Unlike the other state fields, it cannot change while the
		/// transfer runs.
		/// </summary>
		internal readonly bool FolderCreatedOnSource;

		IFileInfo _info;

		bool _targetFolderCreated;

		bool _errored;

		/// <summary>
		/// Set only by the constructor and exposed read-only, so an item's place in the tree never
		/// changes after it is built.
		/// </summary>
		FileListItemInfo _parent;

		/// <summary>
		/// Kept apart from any child list, so the setter must be updated whenever a child is
		/// skipped or added. The summary above counts only non-skipped children.
		/// </summary>
		int _childrenCount;

		/// <summary>
		/// Starts as None, the default enum value, until the transfer marks it Completed or
		/// Skipped.
		/// </summary>
		FileListItemState _state;

		/// <summary>
		/// Has no property wrapper and is not set by the constructor, so it stays null until the
		/// transfer assigns it.
		/// </summary>
		internal string TargetPath;

		/// <summary>
		/// <see cref="IFileInfo"/> associated with this item.
		/// </summary>
		public IFileInfo Info
		{
			get
			{
				return _info;
			}
			set
			{
				_info = value;
			}
		}

		/// <summary>
		/// True if the target folder has been created.
		/// </summary>
		public bool TargetFolderCreated
		{
			get
			{
				return _targetFolderCreated;
			}
			internal set
			{
				_targetFolderCreated = value;
			}
		}

		/// <summary>
		/// True if the item errored during transfer, or if its parent folder could not be created.
		/// </summary>
		public bool Errored
		{
			get
			{
				return _errored;
			}
			internal set
			{
				_errored = value;
			}
		}

		/// <summary>
		/// The parent <see cref="FileListItemInfo"/> of this.
		/// </summary>
		public FileListItemInfo Parent
		{
			get
			{
				return _parent;
			}
		}

		/// <summary>
		/// Number of non-skipped children.
		/// </summary>
		public int ChildrenCount
		{
			get
			{
				return _childrenCount;
			}
			internal set
			{
				_childrenCount = value;
			}
		}

		/// <summary>
		/// Current state of the item.
		/// </summary>
		public FileListItemState State
		{
			get
			{
				return _state;
			}
			internal set
			{
				_state = value;
			}
		}

		/// <summary>
		/// Parent is null for a top-level item. No argument is checked here, so a null info is
		/// stored as given.
		/// </summary>
		internal FileListItemInfo(IFileInfo info, FileListItemInfo parent, bool folderCreatedOnSource)
		{
			_info = info;
			_parent = parent;
			this.FolderCreatedOnSource = folderCreatedOnSource;
		}
	}
}
