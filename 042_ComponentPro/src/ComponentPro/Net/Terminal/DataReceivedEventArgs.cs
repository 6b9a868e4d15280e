/*
 * Gives event handlers the text received from the remote side in two forms, once unchanged and
 * once with control sequences removed. Both are fixed at construction because the properties have
 * no setters.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides a data payload for data received events.
    /// </summary>
    [Serializable]
    public class DataReceivedEventArgs : EventArgs
    {
        private string rawData;
        private string strippedData;

        /// <summary>
        /// Both strings are stored exactly as given, with no null check, and neither one is derived
        /// from the other here.
        /// </summary>
        internal DataReceivedEventArgs(string stringRawData, string stringStrippedData)
        {
            rawData = stringRawData;
            strippedData = stringStrippedData;
        }

        /// <summary>
        /// Gets the string data sent from server.
        /// </summary>
        /// <value>The string data.</value>
        public string RawData
        {
            get { return this.rawData; }
        }

        /// <summary>
        /// Gets the <see cref="RawData"/> after removing all control sequences.
        /// </summary>
        /// <value>The text data.</value>
        public string StrippedData
        {
            get { return this.strippedData; }
        }
    }
}
