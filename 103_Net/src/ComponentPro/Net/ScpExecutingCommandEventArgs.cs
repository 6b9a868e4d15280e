/*
 * Event data for a command about to run, tied to an async operation by the base class; Command has
 * a public setter, so a handler can replace the stored text.
 */
namespace ComponentPro.Net
{
    public class ScpExecutingCommandEventArgs : AsyncEventArgs
    {
        // Fields
        private string command;

        // Methods
        internal ScpExecutingCommandEventArgs(string command, ComponentPro.AsyncOperation asyncOperation) : base(asyncOperation)
        {
            this.command = command;
        }

        // Properties
        public string Command
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }
    }
}
