namespace ComponentPro.Net
{
    /// <summary>
    /// A command sent to a server or a response line received from it, as the protocol clients (mail, FTP) report
    /// them through their CommandResponse events: one of the two is set, the other is null. Written from its callers.
    /// </summary>
    public class CommandResponseEventArgs : ComponentPro.AsyncEventArgs
    {
        private readonly string command;
        private readonly string response;

        internal CommandResponseEventArgs(string command, string response, System.ComponentModel.AsyncOperation asyncOp)
            : base(asyncOp)
        {
            this.command = command;
            this.response = response;
        }

        /// <summary>The command sent, or null for a response.</summary>
        public string Command
        {
            get { return command; }
        }

        /// <summary>The response received, or null for a command.</summary>
        public string Response
        {
            get { return response; }
        }
    }
}
