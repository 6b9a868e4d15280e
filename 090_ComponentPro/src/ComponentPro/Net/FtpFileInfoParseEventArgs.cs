using System.ComponentModel;

namespace ComponentPro.Net
{
    /// <summary>
    /// Event data raised for each raw directory listing line, letting a handler inspect the text
    /// and replace or adjust the entry built from it.
    /// </summary>
    public class FtpFileInfoParseEventArgs : AsyncEventArgs
    {
        private readonly string _rawLine;
        private FtpFileInfo _item;

        /// <summary>
        /// Gets the current line being parsed.
        /// </summary>
        public string RawLine
        {
            get { return _rawLine; }
        }

        /// <summary>
        /// Gets or sets the Ftp file being parsed.
        /// </summary>
        public FtpFileInfo Item
        {
            get { return _item; }
            // A handler may assign a different entry, or possibly null; the caller reads this
            // property back after the event.
            set { _item = value; }
        }

        internal FtpFileInfoParseEventArgs(AsyncOperation asyncOp, string rawLine, FtpFileInfo item)
            : base(asyncOp)
        {
            _rawLine = rawLine;
            _item = item;
        }
    }
}
