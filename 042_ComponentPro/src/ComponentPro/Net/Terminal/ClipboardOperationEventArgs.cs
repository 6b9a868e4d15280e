/*
 * Carries the text of a clipboard operation to event handlers. Only code in this assembly can
 * create it, and handlers can read the text or replace it afterwards.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides a data payload for clipboard events.
    /// </summary>
    public class ClipboardOperationEventArgs : EventArgs
    {
        private string text;

        internal ClipboardOperationEventArgs(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets or sets the text copied to clipboard.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
    }
}
