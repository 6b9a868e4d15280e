using System;

namespace ComponentPro.IO;

/// <summary>  
/// Provides data for the StateChanged event of <see cref="TransferThreadInfo"/>.  
/// </summary>  
public class TransferThreadStateChangedEventArgs : EventArgs
{
    readonly TransferThreadState _oldState;
    readonly TransferThreadState _state;

    /// <summary>
    /// Both values are captured when the event is raised, so a handler sees that transition even if
    /// the state has changed again since.
    /// </summary>
    internal TransferThreadStateChangedEventArgs(TransferThreadState oldState, TransferThreadState state)
    {
        _oldState = oldState;
        _state = state;
    }

    /// <summary>  
    /// Gets the state on which the thread was.  
    /// </summary>  
    public TransferThreadState OldState { get { return _oldState; } }

    /// <summary>  
    /// Gets the state on which the thread has already been transited.  
    /// </summary>  
    public TransferThreadState State { get { return _state; } }
}  
