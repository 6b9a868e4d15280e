using System;
using System.ComponentModel;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Provides data for the <see cref="ShellSession.StateChanged"/> event. 
	/// </summary>
	[Serializable]
	public class ShellSessionStateChangedEventArgs: AsyncEventArgs
	{		
		/// <summary>
		/// Both fields are readonly and set only by the constructor, so every handler sees the same
		/// transition and none can alter it.
		/// </summary>
		private readonly ShellSessionState	_state;
		private readonly ShellSessionState	_oldState;

		//=================================================================================

		internal ShellSessionStateChangedEventArgs(ShellSessionState oldState, ShellSessionState state, AsyncOperation asyncOp) : base(asyncOp)
		{
			// The old state is stored first to match the constructor's order, which takes the
			// previous state before the new one.
			this._oldState		= oldState;
			this._state			= state;
		}

		//=================================================================================

		/// <summary>
		/// Ge tthe current <see cref="ShellSessionState"/>.
		/// </summary>
		public ShellSessionState State {
			get
			{
				return _state;
			}
		}

		//=================================================================================

		/// <summary>
		/// Get the old <see cref="ShellSessionState"/>.
		/// </summary>
		public ShellSessionState OldState {
			get
			{
				return _oldState;
			}
		}
	}
}
