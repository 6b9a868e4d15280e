using System;
using System.Text;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// Provides settings for the SFTP Server for .NET CF.
    /// </summary>
    public class SftpSshServerConfig : ServerConfig
    {
        private DiffieHellmanParametersCache dhParametersCache;
        private readonly SftpSshServer server;
        private SecureShellConfig secureShellConfig;
        private Encoding sftpEncoding;
        private Encoding shellEncoding;
        private bool forceShellWelcomeMessage;
        private bool getItemInfoRequiresListPermission;
        private string shellHostName;
        private string shellName;
        private string shellPrompt;
        private string shellSystemType;
        private string shellSystemVersion;
        private string shellWelcomeMessage;
        private bool showHiddenItems;
        private bool useNativeFilesystem;

        /// <summary>
        /// Gets or sets the settings used to generate DiffieHellman parameters for establishing SSH connections when specific SSH key exchange algorithms are used.
        /// </summary>
        public DiffieHellmanParametersCache DiffieHellmanParametersCache
        {
            get { return this.dhParametersCache; }
            set
            {
                // Null is refused because every SSH host is handed this value directly.
                if (value == null)
                    throw new ArgumentNullException("value");
                this.dhParametersCache = value;
                // Propagates immediately to open ports; setting the same instance again still
                // re-pushes it.
                this.server.OnConfigChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shell welcome message should be sent even when the before-authentication welcome message has already been sent.
        /// </summary>
        /// <value>Whether to force the shell welcome message.</value>
        public bool ForceShellWelcomeMessage
        {
            get { return this.forceShellWelcomeMessage; }
            set { this.forceShellWelcomeMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a user needs "list" permission to get information about a file or directory.
        /// </summary>
        /// <value>
        /// <b>true</b> if the "list" permission is required; <b>false</b> if the "read" permission is required instead.
        /// </value>
        public bool GetItemInfoRequiresListPermission
        {
            get { return this.getItemInfoRequiresListPermission; }
            set { this.getItemInfoRequiresListPermission = value; }
        }

        /// <summary>
        /// Gets or sets the encoding used for SFTP file and directory names.
        /// </summary>
        /// <value>The SFTP encoding.</value>
        public Encoding SftpEncoding
        {
            get { return this.sftpEncoding; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Only UTF-16 or UTF-8 encodings are accepted; any other encoding throws
                // NotSupportedException and the old value stays.
                if (!IsCharsetSupported(value))
                    throw new NotSupportedException("Specified charset is not supported.");
                this.sftpEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoding used for text sent to the shell.
        /// </summary>
        /// <value>The shell encoding.</value>
        public Encoding ShellEncoding
        {
            get { return this.shellEncoding; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (!IsCharsetSupported(value))
                    throw new NotSupportedException("Specified charset is not supported.");
                this.shellEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the server to be displayed to shell clients.
        /// </summary>
        /// <value>The shell host name.</value>
        public string ShellHostName
        {
            get { return this.shellHostName; }
            set { this.shellHostName = value; }
        }

        /// <summary>
        /// Gets or sets a name of the software to be displayed to shell clients.
        /// </summary>
        /// <value>The name of the shell server.</value>
        public string ShellName
        {
            get { return this.shellName; }
            set { this.shellName = value; }
        }

        /// <summary>
        /// Gets or sets the server prompt.
        /// </summary>
        /// <value>The server prompt.</value>
        public string ShellPrompt
        {
            get { return this.shellPrompt; }
            set { this.shellPrompt = value; }
        }

        /// <summary>
        /// Gets or sets a name of the system type to be displayed to shell clients.
        /// </summary>
        /// <value>The type of the shell system.</value>
        public string ShellSystemType
        {
            get { return this.shellSystemType; }
            set { this.shellSystemType = value; }
        }

        /// <summary>
        /// Gets or sets a version of the system type to be displayed to shell clients.
        /// </summary>
        /// <value>The shell system version.</value>
        public string ShellSystemVersion
        {
            get { return this.shellSystemVersion; }
            set { this.shellSystemVersion = value; }
        }

        /// <summary>
        /// Gets or sets the text sent to each shell client just after logon.
        /// </summary>
        /// <value>The shell welcome message.</value>
        public string ShellWelcomeMessage
        {
            get { return this.shellWelcomeMessage; }
            set { this.shellWelcomeMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hidden items will appear in shell listings.
        /// </summary>
        /// <value>Whether to show hidden items.</value>
        public bool ShowHiddenItems
        {
            get { return this.showHiddenItems; }
            set { this.showHiddenItems = value; }
        }

        /// <summary>
        /// Gets or sets the settings for SSH connections.
        /// </summary>
        /// <value>The SSH connection settings.</value>
        public SecureShellConfig SecureShellConfig
        {
            get { return this.secureShellConfig; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.secureShellConfig = value;
                // Assigning this property reconfigures all existing SSH hosts at once.
                this.server.OnConfigChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shell uses the operating system file system rather than the virtual file system.
        /// </summary>
        /// <value>Whether to use the native (operating system) file system.</value>
        public bool UseNativeFilesystem
        {
            get { return this.useNativeFilesystem; }
            set { this.useNativeFilesystem = value; }
        }

        private static bool IsCharsetSupported(Encoding value)
        {
            // Accepts Unicode or UTF-8 only.
            return EncodingHelper.IsUnicode(value) ||
                EncodingHelper.IsUtf8(value);
        }
    }
}
