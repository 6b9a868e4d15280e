using ComponentPro.IO;
using System.ComponentModel;

namespace ComponentPro.Net
{
    /// <summary>Provides event data for the SFTP ListItemReceived event.</summary>
    public class SftpListItemReceivedEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Both the raw line and the parsed item are fixed at construction; a handler can change
        /// only Cancel and Skip.
        /// </summary>
        private readonly string _rawLine;
        private readonly SftpFileInfo _file;
        private bool _cancel;
        private bool _skip;

        /// <summary>Provides a value that corresponds to the original server response line before
        /// it is parsed to a SftpFileInfo value.</summary>
        public string RawLine { get { return _rawLine; } }

        /// <summary>Provides the parsed item.</summary>
        public SftpFileInfo File { get { return _file; } }

        /// <summary>Gets or sets a value that indicates whether associated asynchronous operation
        /// should be aborted.</summary>
        public bool Cancel { get { return _cancel; } set { _cancel = value; } }

        /// <summary>Gets or sets a value that indicates whether this item should be omitted from
        /// the parsed list.</summary>
        public bool Skip { get { return _skip; } set { _skip = value; } }

        /// <summary>
        /// Internal read-only views of Skip and Cancel for the listing code, which reads them after
        /// handlers have run.
        /// </summary>
        internal bool Ignored { get { return _skip; } }
        internal bool Aborted { get { return _cancel; } }

        internal SftpListItemReceivedEventArgs(string rawLine, SftpFileInfo file, AsyncOperation asyncOp)
            : base(asyncOp)
        {
            _rawLine = rawLine;
            _file = file;
        }
    }
}
