/*
 * Event data that carries one command string plus the async operation handed to the base class.
 * Command can be read and also replaced through its public setter.
 */
using System.ComponentModel;
using ComponentPro;

namespace ComponentPro.Net {
    #region Events

    public class ScpExecutingCommandEventArgs : AsyncEventArgs {

        private string command;

        internal ScpExecutingCommandEventArgs(string command, AsyncOperation asyncOperation) : base (asyncOperation) {
            this.command = command;
        }

        public string Command {
            get {
                return command;
            }
            set {
                command = value;
            }
        }


    }

    #endregion

}
