/*
 * Two event-argument types for FTP listing lines, both built on AsyncEventArgs.
 * FtpFileInfoParseEventArgs pairs the raw line with a parsed item that a handler may replace.
 * FtpListItemReceivedEventArgs holds a read-only item and lets handlers set Ignore and Abort
 * flags, which the library reads back through internal getters.
 */
using System;

namespace ComponentPro.Net {
    [global::System.Serializable()]
    public class FtpFileInfoParseEventArgs : global::ComponentPro.AsyncEventArgs {
        private readonly String rawLine;

        public String RawLine { get { return rawLine; } }

        private FtpFileInfo item;
        /// <summary>
        /// Settable so a handler can swap in its own object or clear it; FtpFileInfo.Parse returns
        /// null when the item is cleared.
        /// </summary>
        public FtpFileInfo Item { get { return item; } set { item = value; } }

        internal FtpFileInfoParseEventArgs(global::System.ComponentModel.AsyncOperation asyncOperation, String rawLine, FtpFileInfo fileInfo) : base(asyncOperation) {
            this.rawLine = rawLine;
            item = fileInfo;
        }
    }

    [global::System.Serializable()]
    public class FtpListItemReceivedEventArgs : global::ComponentPro.AsyncEventArgs {
        private readonly FtpListingType listingType;
        private readonly String rawLine;
        private readonly FtpFileInfo file;
        private bool aborted, ignored;
        public FtpListingType ListingType { get { return listingType; } }
        public String RawLine { get { return rawLine; } }
        public FtpFileInfo File { get { return file; } }
        /// <summary>
        /// Both flags only ever go from false to true; no member clears them once a handler sets
        /// them.
        /// </summary>
        public void Ignore() { ignored = true; }
        public void Abort() { aborted = true; }
        internal bool Ignored { get { return ignored; } }
        internal bool Aborted { get { return aborted; } }

        internal FtpListItemReceivedEventArgs(global::System.ComponentModel.AsyncOperation asyncOperation, FtpListingType listingType, String rawLine, FtpFileInfo fileInfo) : base(asyncOperation) {
            this.listingType = listingType;
            this.rawLine = rawLine;
            file = fileInfo;
        }
    }
}
