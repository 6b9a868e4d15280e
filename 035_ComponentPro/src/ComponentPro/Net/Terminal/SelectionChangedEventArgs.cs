using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Event data specific to the TerminalEmulator.SelectionChanged event.
    /// </summary>
    [Serializable]
    public class SelectionChangedEventArgs : AsyncEventArgs {
        internal SelectionChangedEventArgs(AsyncOperation asyncOperation) : base(asyncOperation) {
        }
    }
}
