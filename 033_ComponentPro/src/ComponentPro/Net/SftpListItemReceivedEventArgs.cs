/*
 * Event data for one listed item: handlers read the raw line and the parsed file, and may set
 * Cancel or Skip. The internal Ignored and Aborted properties give code in the assembly read-only
 * views of Skip and Cancel. Both are false unless a handler sets them.
 */
using System;
using System.Security.Permissions;
using System.ComponentModel;

namespace ComponentPro.Net {
    [Serializable]
    public class SftpListItemReceivedEventArgs : AsyncEventArgs {
        private readonly string rawLine;
        private readonly SftpFileInfo file;

        private bool cancel;
        private bool skip;

        public string RawLine {
            get { return this.rawLine; }
        }

        public SftpFileInfo File {
            get { return this.file; }
        }

        public bool Cancel {
            get { return this.cancel; }
            set { this.cancel = value; }
        }

        public bool Skip {
            get { return this.skip; }
            set { this.skip = value; }
        }

        internal bool Ignored {
            get { return this.skip; }
        }

        internal bool Aborted {
            get { return this.cancel; }
        }

        internal SftpListItemReceivedEventArgs(string rawLine, SftpFileInfo info,
            AsyncOperation asyncOp) : base(asyncOp) {
            this.rawLine = rawLine;
            this.file = info;
        }
    }
}
