using System;

namespace ComponentPro.Net.Servers
{
    public class ShellCommandEventArgs : EventArgs
    {
        /// <summary>
        /// If a handler sets Action, it runs with the arguments and a console and returns the exit
        /// code.
        /// </summary>
        private Func<string[], SshConsole, Int32> m_Action;
        private ServerUser m_User;
        private IShellConsole m_Writer;
        private ServerSession m_Session;
        private string m_Command;
        private string[] m_Arguments;
        private int m_ExitCode;
        private bool m_HasWritten;

        internal ShellCommandEventArgs(ServerUser user, string command, string[] arguments,
            ServerSession session, IShellConsole writer)
        {
            m_User = user;
            m_Command = command;
            m_Arguments = arguments;
            m_Session = session;
            m_Writer = writer;
        }

        /// <summary>
        /// Writes the value of the specified object to stdout.
        /// </summary>
        public void Write(object value)
        {
            // The flag is set before writing, so it stays true even if the writer throws.
            m_HasWritten = true;
            m_Writer.Write(value);
        }

        /// <summary>
        /// Writes the text representation of the specified array of objects to stdout using
        /// the specified format information.
        /// </summary>
        public void Write(string format, params object[] args)
        {
            m_HasWritten = true;
            m_Writer.Write(format, args);
        }

        /// <summary>
        /// Writes the current line terminator to stdout.
        /// </summary>
        public void WriteLine()
        {
            m_HasWritten = true;
            m_Writer.WriteLine();
        }

        /// <summary>
        /// Writes a value and then writes the line terminator to stdout.
        /// </summary>
        public void WriteLine(object value)
        {
            m_HasWritten = true;
            m_Writer.WriteLine(value);
        }

        /// <summary>
        /// Writes the text representation of the specified array of objects to stdout,
        /// followed by the current line terminator, using the specified format information.
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            m_HasWritten = true;
            m_Writer.WriteLine(format, args);
        }

        /// <summary>
        /// Gets or sets the action to be executed when the command is invoked. The action
        /// should return an exit code.
        /// </summary>
        public Func<string[], SshConsole, Int32> Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }

        /// <summary>
        /// Gets the arguments specified in the remote shell line excluding the command
        /// name.
        /// </summary>
        public string[] Arguments
        {
            get { return m_Arguments; }
        }


        /// <summary>
        /// Gets the name of the command executed.
        /// </summary>
        public string Command
        {
            get { return m_Command; }
        }

        /// <summary>
        /// Gets or sets an arbitrary value to be returned to the client as a termination
        /// code when the shell/subshell exits. It must be in the range [-2147483648, 2147483647].
        /// </summary>
        public int ExitCode
        {
            get { return m_ExitCode; }
            set { m_ExitCode = value; }
        }

        /// <summary>
        /// Marks whether the handler has written any output.
        /// </summary>
        internal bool HasWritten
        {
            get { return m_HasWritten; }
            private set { m_HasWritten = value; }
        }

        /// <summary>
        /// Gets the server session.
        /// </summary>
        public ServerSession Session
        {
            get { return m_Session; }
        }

        /// <summary>
        /// Gets a <see cref="ServerUser"/> object containing information
        /// about the user/account who executed the command.
        /// </summary>
        public ServerUser User
        {
            get { return m_User; }
        }
    }
}
