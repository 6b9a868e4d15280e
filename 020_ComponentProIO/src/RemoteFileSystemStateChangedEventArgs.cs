using System.ComponentModel;

namespace ComponentPro.IO 
{
	/// <summary>
	/// Provides data for RemoteFileSystemStateChanged event.
	/// </summary>
	public sealed class RemoteFileSystemStateChangedEventArgs : AsyncEventArgs
	{
		private readonly RemoteFileSystemState m_State;
		/// <summary>
		/// Holds the state before the change, so handlers can compare it with State.
		/// </summary>
		private readonly RemoteFileSystemState m_OldState;

		internal RemoteFileSystemStateChangedEventArgs(
			RemoteFileSystemState 	oldState,
			RemoteFileSystemState 	state, 
			AsyncOperation 		asyncOp
		) : base(asyncOp) {
			m_OldState = oldState;
			m_State = state;
		}

		/// <summary>
		/// Gets a value that determines the new state of the file system.
		/// </summary>
		public RemoteFileSystemState State
		{
			get { return m_State; }
		}

		/// <summary>
		/// Gets a value that determines old state of the file system.
		/// </summary>
		public RemoteFileSystemState OldState
		{
			get { return m_OldState; }
		}
	}
}
