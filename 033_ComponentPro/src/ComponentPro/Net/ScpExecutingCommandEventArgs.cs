/*
 * Event data pairing a command string with the AsyncOperation given to its base; the public setter
 * lets a handler replace the command text.
 */
using System.Security.Permissions;
using System.ComponentModel;

namespace ComponentPro.Net {
    public class ScpExecutingCommandEventArgs : AsyncEventArgs {
        private string command;

        internal ScpExecutingCommandEventArgs(string command, AsyncOperation asyncOp)
            : base(asyncOp) {
            this.command = command;
        }

        public string Command {
            get { return this.command; }
            set { this.command = value; }
        }
    }
}
