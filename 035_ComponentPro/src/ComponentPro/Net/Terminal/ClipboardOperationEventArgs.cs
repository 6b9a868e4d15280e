using System;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Event data specific to the TerminalEmulator.ClipboardCopy and
    /// TerminalEmulator.ClipboardPaste events.
    /// </summary>
    public class ClipboardOperationEventArgs : EventArgs {
        private string _text;

        /// <summary>
        /// Gets or sets current text that will be copied to or from system clipboard.
        /// </summary>
        public string Text {
            get { return _text; }
            set { _text = value; }
        }

        internal ClipboardOperationEventArgs(string text) {
            this.Text = text;
        }
    }
}
