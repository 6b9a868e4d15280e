using System;
using System.Security.Permissions;
using System.ComponentModel;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Event data specific to the TerminalEmulator.ServerInstructionReceived event.
    /// </summary>
    [Serializable]
    public class ServerInstructionReceivedEventArgs : AsyncEventArgs {
        private ServerInstructionType _action;
        private string                _text;
        private int                   _number;
        private int                   _number2;

        /// <summary>
        /// Gets type of action to perform.
        /// </summary>
        public ServerInstructionType Action {
            get { return _action; }
        }

        /// <summary>
        /// Gets text receieved along with action.
        /// </summary>
        public string Text {
            get { return _text; }
        }

        /// <summary>
        /// Gets number receieved along with action.
        /// </summary>
        public int Number {
            get { return _number; }
        }

        /// <summary>
        /// Gets number 2 receieved along with action.
        /// </summary>
        public int Number2 {
            get { return _number2; }
        }

        /// <summary>
        /// Called by the terminal emulator.
        /// </summary>
        internal ServerInstructionReceivedEventArgs(AsyncOperation asyncOperation, ServerInstructionType action) : base(asyncOperation) {
            this._action = action;
        }

        /// <summary>
        /// Called by the terminal emulator.
        /// </summary>
        internal ServerInstructionReceivedEventArgs(AsyncOperation asyncOperation, ServerInstructionType action, string text) : this(asyncOperation, action) {
            // Numbers stay zero when this overload is used.
            _text = text;
        }

        /// <summary>
        /// Called by the terminal emulator.
        /// </summary>
        internal ServerInstructionReceivedEventArgs(AsyncOperation asyncOperation, ServerInstructionType action, string text, int number, int number2) : this(asyncOperation, action) {
            _text = text;
            _number = number;
            _number2 = number2;
        }
    }
}
