using System;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Event data specific to the TerminalEmulator.DataReceived event.
    /// </summary>
    [Serializable]
    public class DataReceivedEventArgs : EventArgs {
        private string _rawData;
        private string _strippedData;

        /// <summary>
        /// Gets raw data that was received by the terminal emulator.
        /// </summary>
        public string RawData {
            get { return _rawData; }
        }

        /// <summary>
        /// Gets data that will be passed to the screen.
        /// </summary>
        public string StrippedData {
            get { return _strippedData; }
        }

        /// <summary>
        /// Returns new instance of this class.
        /// </summary>
        /// <param name="rawData">Raw data text.</param>
        /// <param name="strippedData">Stripped data text.</param>
        internal DataReceivedEventArgs(string rawData, string strippedData) {
            _rawData    = rawData;
            _strippedData = strippedData;
        }
    }
}
