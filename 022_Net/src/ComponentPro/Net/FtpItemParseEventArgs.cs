using System;
using System.ComponentModel;

namespace ComponentPro.Net
{
    /// <summary>
    /// The event args class passed to Item Parse events.
    /// </summary>
    [Serializable]
    public class FtpItemParseEventArgs : AsyncEventArgs
    {
        private readonly string _rawLine;
        private FtpFileInfo _item;

        /// <summary>
        /// The native name of the file or directory as returned by the server.
        /// </summary>
        public string RawLine
        {
            get { return _rawLine; }
        }

        /// <summary>
        /// The structured name of the file or directory.
        /// </summary>
        public FtpFileInfo Item
        {
            // Writable, so a parse handler may replace the parsed entry; RawLine always keeps the
            // line as received.
            get { return _item; }
            set { _item = value; }
        }

        /// <summary>
        /// Internal: the arguments are only created by the library, never by user code.
        /// </summary>
        internal FtpItemParseEventArgs(AsyncOperation userOperation, string rawLine, FtpFileInfo item) : base(userOperation)
        {
            _rawLine = rawLine;
            _item = item;
        }
    }
}
