using System.ComponentModel;
using ComponentPro.IO;

namespace ComponentPro.Net {
    #region Event Data Classes



    /// <summary>
    /// Lets a handler see each raw listing line and replace the parsed item. The item may be null.
    /// </summary>
    public class FtpItemParseEventArgs : AsyncEventArgs {
        private readonly string _line;

        private FtpFileInfo _file;

        /// <summary>
        /// Gets the raw line retrieved from the server.
        /// </summary>
        public string RawLine {
            get { return _line; }
        }

        /// <summary>
        /// Gets or sets the parsed file.
        /// </summary>
        public FtpFileInfo Item {
            get { return _file; }
            set { _file = value; }
        }

        internal FtpItemParseEventArgs(AsyncOperation asyncOperation, string rawLine, FtpFileInfo item)
            : base(asyncOperation) {
            _line = rawLine;
            _file = item;
        }
    }

    /// <summary>
    /// Raised for each listing entry. Ignore drops this entry and Abort stops the listing. Both are
    /// one-way flags with no reset.
    /// </summary>
    public class FtpListItemReceivedEventArgs : AsyncEventArgs {
        private readonly FtpListingCommand _type;

        private readonly string _line;

        private readonly FtpFileInfo _item;

        private bool _abort;

        private bool _ignore;

        /// <summary>
        /// Gets the ListingType command type.
        /// </summary>
        public FtpListingCommand ListingType {
            get { return _type; }
        }

        /// <summary>
        /// Gets the raw line retrieved from the server.
        /// </summary>
        public string RawLine {
            get { return _line; }
        }

        /// <summary>
        /// Gets the parsed item.
        /// </summary>
        public FtpFileInfo File {
            get { return _item; }
        }

        /// <summary>
        /// Marks the item as ignored.
        /// </summary>
        public void Ignore() {
            _ignore = true;
        }

        /// <summary>
        /// Aborts the listing operation.
        /// </summary>
        public void Abort() {
            _abort = true;
        }

        internal bool IgnoreItem {
            get { return _ignore; }
        }

        internal bool AbortListing {
            get { return _abort; }
        }

        internal FtpListItemReceivedEventArgs(AsyncOperation asyncOperation, FtpListingCommand type, string rawLine, FtpFileInfo parsedItem)
            : base(asyncOperation) {
            _type = type;
            _line = rawLine;
            _item = parsedItem;
        }
    }

    #endregion
}
