namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides access to the input and output of a client's shell session
    /// while a shell command is executed.
    /// </summary>
    public class SshConsole
    {
        /// <summary>
        /// Every console call is forwarded to this object.
        /// </summary>
        private readonly global::SshConsoleCommand m_Console;
        private readonly string m_CurrentPath;
        private readonly global::IFileServer m_TerminalInfoObject;
        private readonly bool m_HasPseudoTerminal;

        internal SshConsole(global::SshConsoleCommand console, global::IFileServer terminalInfoObject, bool hasPseudoTerminal, string currentPath)
        {
            m_Console = console;
            m_TerminalInfoObject = terminalInfoObject;
            m_HasPseudoTerminal = hasPseudoTerminal;
            m_CurrentPath = currentPath;
        }

        /// <summary>
        /// Clears the console screen.
        /// </summary>
        public void Clear()
        {
            m_Console.Clear();
        }

        /// <summary>
        /// Gets a stream which can be used to send error data to the client separately
        /// from <see cref="GetOutputStream"/>.
        /// </summary>
        public System.IO.Stream GetErrorStream()
        {
            // A separate stream for error output, so it stays apart from standard output.
            return m_Console.ConsoleStream;
        }

        /// <summary>
        /// Gets a stream which can be used to receive standard input from the client.
        /// </summary>
        public System.IO.Stream GetInputStream()
        {
            return m_Console.InputStream;
        }

        /// <summary>
        /// Gets a stream which can be used to send standard output to the client.
        /// </summary>
        public System.IO.Stream GetOutputStream()
        {
            return m_Console.OutputStream;
        }

        /// <summary>
        /// Reads the next character from the input stream (<c>stdin</c>).
        /// If no more data is available, the return value is <b>null</b>.
        /// </summary>
        public char? ReadChar()
        {
            // Returns null at the end of input, not a sentinel character.
            return m_Console.ReadChar();
        }

        /// <summary>
        /// Reads a line of characters from the input stream and returns it as a string.
        /// The line delimiter characters are not included in the returned string.
        /// If no more data is available, the return value is null.
        /// </summary>
        public string ReadLine()
        {
            return m_Console.ReadLine(false);
        }

        /// <summary>
        /// Reads a line of characters from the input stream and returns it as a string.
        /// The line delimiter characters are not included in the returned string.
        /// If no more data is available, the return value is <b>null</b>.
        /// Set <paramref name="passwordMode"/> to <c>true</c> to read a password.
        /// </summary>
        public string ReadLine(bool passwordMode)
        {
            // In password mode the input is read without being shown back.
            return m_Console.ReadLine(passwordMode);
        }

        /// <summary>
        /// Writes the value of the specified object to stdout.
        /// </summary>
        public void Write(object value)
        {
            m_Console.Write(value);
        }

        /// <summary>
        /// Writes the text representation of the specified array of objects to stdout using
        /// the specified format information.
        /// </summary>
        public void Write(string format, params object[] args)
        {
            m_Console.Write(format, args);
        }

        /// <summary>
        /// Writes the current line terminator to stdout.
        /// </summary>
        public void WriteLine()
        {
            m_Console.WriteLine();
        }

        /// <summary>
        /// Writes a value and then writes the line terminator to stdout.
        /// </summary>
        public void WriteLine(object value)
        {
            m_Console.WriteLine(value);
        }

        /// <summary>
        /// Writes the text representation of the specified array of objects to stdout,
        /// followed by the current line terminator, using the specified format information.
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            m_Console.WriteLine(format, args);
        }

        /// <summary>
        /// Gets the current path of the shell.
		/// </summary>
		public string CurrentPath
		{
            get { return m_CurrentPath; }
		}

        /// <summary>
        /// Indicates whether a client pseudo terminal is available.
        /// </summary>
        public bool HasPseudoTerminal
        {
            get { return m_HasPseudoTerminal; }
        }

        /// <summary>
        /// Gets an object containing information about the logged in account of the client.
		/// </summary>
		public ServerUser User
		{
            // Null when no ServerUser is attached to the terminal.
            get { return (m_TerminalInfoObject.Tag as ServerUser); }
		}
	}
}
