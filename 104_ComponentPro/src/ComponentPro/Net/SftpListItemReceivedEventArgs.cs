/*
 * Carries one directory listing entry to event handlers: the raw server line and its parsed
 * SftpFileInfo, plus Cancel and Skip flags that a handler can set. The internal c_UJG and c_PHG
 * properties read back the same skip and cancel fields.
 */
namespace ComponentPro.Net
{
    [System.SerializableAttribute]
    public class SftpListItemReceivedEventArgs : ComponentPro.AsyncEventArgs
    {
        private readonly string rawLine;
        private readonly SftpFileInfo file;
        
        private bool cancel;
        private bool skip;

        public string RawLine
        {
            get { return rawLine; }
        }

        public SftpFileInfo File
        {
            get { return file; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }

        internal bool c_UJG
        {
            get { return skip; }
        }

        internal bool c_PHG
        {
            get { return cancel; }
        }

        /// <summary>
        /// Only internal code can construct it, and the async operation is handed to the
        /// AsyncEventArgs base.
        /// </summary>
        internal SftpListItemReceivedEventArgs(string rawLine, SftpFileInfo file, System.ComponentModel.AsyncOperation asyncOperation) : base(asyncOperation)
        {
            this.rawLine = rawLine;
            this.file = file;
        }
    }
}
