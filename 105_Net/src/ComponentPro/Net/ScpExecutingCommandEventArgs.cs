/*
 * Event data holding an SCP command string that handlers can read and overwrite through a settable
 * property, tied to the AsyncOperation given to the base class.
 */
using System.ComponentModel;

namespace ComponentPro.Net
{
    public class ScpExecutingCommandEventArgs : AsyncEventArgs
    {
        private string _command;

        internal ScpExecutingCommandEventArgs(string command, AsyncOperation asyncOp)
            : base(asyncOp)
        {
            _command = command;
        }

        public string Command { get { return _command; } set { _command = value; } }
    }
}
