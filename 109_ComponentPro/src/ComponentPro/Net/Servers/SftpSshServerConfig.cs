using System;
using ComponentPro.Net;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// Configuration settings for <see cref="SftpSshServer"/> class.
	/// </summary>
    public partial class SftpSshServerConfig : ServerConfig
	{
        /// <summary>
        /// The owning server, told through IssueInvalidConfigException whenever a setting it
        /// depends on is replaced.
        /// </summary>
        private readonly SftpSshServer m_Server;

        /// <summary>
        /// Gets or sets the server's Diffie-Hellman parameters cache.
        /// The default value is <see cref="DiffieHellmanParametersCache.Instance"/>
        /// which is a cache singleton.
        /// </summary>
        /// <value>The DH parameters cache.</value>
        public DiffieHellmanParametersCache DiffieHellmanParametersCache
        {
            get { return m_DiffieHellmanParametersCache; }
            set
            {
                // Null is rejected so the server never runs without a parameters cache.
                if (value == null) throw new ArgumentNullException("value");
                m_DiffieHellmanParametersCache = value;
                // Swapping the cache changes how key exchange is configured, so the server is
                // signalled that its current configuration is no longer valid.
                m_Server.ApplyConfig();
            }
        }
        /// <summary>
        /// Starts as the shared singleton, so every server shares one cache unless this is set.
        /// </summary>
        private DiffieHellmanParametersCache m_DiffieHellmanParametersCache = DiffieHellmanParametersCache.Instance;

		/// <summary>
		/// Gets or sets a value indicating whether to show welcome message with high verbosity. If <b>False</b>,
		/// the message is shown only when not using VFS or <see cref="ShellType.Scp"/>. If <b>True</b>,
		/// the message is shown every time. The default value is <b>False</b>.
		/// </summary>
		/// <value><b>True</b> or <b>False</b>.</value>
		public bool ForceShellWelcomeMessage
		{
			get { return m_ForceShellWelcomeMessage; }
			set
			{
				m_ForceShellWelcomeMessage = value;
			}
		}
		private bool m_ForceShellWelcomeMessage;

        /// <summary>
        /// Gets or sets a value whether to require directory listing permission
        /// when needing to get file information of an item in <b>stat@vandyke.com</b>
        /// and <b>hostinfo@domain.com</b> shell commands and SFTP <c>SSH_FXP_READLINK</c>,
        /// <c>SSH_FXP_REALPATH</c>, <c>SSH_FXP_LSTAT</c>, <c>SSH_FXP_STAT</c> and
        /// <c>SSH_FXP_FSTAT</c> requests. The default value is <b>False</b> and the server
        /// will only require the same permissions as when opening the file and
        /// reading attributes. 
        /// </summary>
        /// <value><b>True</b> or <b>False</b>.</value>
        public bool GetItemInfoRequiresListPermission
        {
            get { return m_GetItemInfoRequiresListPermission; }
            set
            {
                m_GetItemInfoRequiresListPermission = value;
            }
        }
        private bool m_GetItemInfoRequiresListPermission;

		/// <summary>
		/// Gets or sets the character encoding used on SFTP channel. The default value is UTF-8.
		/// </summary>
		/// <value>The character encoding.</value>
        public System.Text.Encoding SftpEncoding
        {
            get { return m_SftpEncoding; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Only encodings that IsSupportedEncoding accepts can be set; anything else throws
                // before the field changes, so the old value stays.
                if (!IsSupportedEncoding(value))
                    throw new NotSupportedException("Specified charset is not supported.");
                m_SftpEncoding = value;
            }
        }
        /// <summary>
        /// UTF-8 unless replaced; never null, because the setter rejects null.
        /// </summary>
        private System.Text.Encoding m_SftpEncoding = System.Text.Encoding.UTF8;

		/// <summary>
		/// Gets or sets the character encoding used in default SSH shell. The default value is UTF-8.
		/// </summary>
		/// <value>The character encoding.</value>
		public System.Text.Encoding ShellEncoding
		{
			get { return m_ShellEncoding; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
                // The shell follows the same rule as SftpEncoding, so an encoding rejected for one
                // is rejected for the other.
                if (!IsSupportedEncoding(value))
					throw new NotSupportedException("Specified charset is not supported.");
				m_ShellEncoding = value;
			}
		}
		private System.Text.Encoding m_ShellEncoding = System.Text.Encoding.UTF8;

		/// <summary>
		/// Gets or sets the remote computer’s network name to be shown in
        /// default SSH shell.
		/// </summary>
		/// <value>The remote computer’s network name.</value>
		public string ShellHostName
		{
			get { return m_ShellHostName; }
			set
			{
				m_ShellHostName = value;
			}
		}
		private string m_ShellHostName;

		/// <summary>
		/// Gets or sets the SSH server software name to be shown in
        /// default SSH shell.
		/// </summary>
		/// <value>The server name.</value>
		public string ShellName
		{
			get { return m_ShellName; }
			set
			{
				m_ShellName = value;
			}
		}
		private string m_ShellName;

		/// <summary>
		/// Gets or sets the SSH shell prompt to be shown on every line
		/// in default SSH shell. The default value is a greater-than sign (<c>0x3E</c>),
		/// followed by a space.
		/// </summary>
		/// <value>The prompt.</value>
		public string ShellPrompt
		{
			get { return m_ShellPrompt; }
			set
			{
				m_ShellPrompt = value;
			}
		}
		/// <summary>
		/// A greater-than sign and a space, so typed input does not touch the prompt.
		/// </summary>
		private string m_ShellPrompt = "> ";

		/// <summary>
		/// Gets or sets the remote computer’s operating system type to be shown in
        /// default SSH shell.
		/// </summary>
		/// <value>The remote computer’s operating system type.</value>
		public string ShellSystemType
		{
			get { return m_ShellSystemType; }
			set
			{
				m_ShellSystemType = value;
			}
		}
		private string m_ShellSystemType;

		/// <summary>
		/// Gets or sets the remote computer’s operating system version to be shown in
        /// default SSH shell.
		/// </summary>
		/// <value>The remote computer’s operating system version.</value>
		public string ShellSystemVersion
		{
			get { return m_ShellSystemVersion; }
			set
			{
				m_ShellSystemVersion = value;
			}
		}
		private string m_ShellSystemVersion;

		/// <summary>
		/// Gets or sets the SSH Server welcome message shown in the default SSH shell
        /// on successful connection.
		/// </summary>
		/// <value>The welcome message.</value>
		public string ShellWelcomeMessage
		{
			get { return m_ShellWelcomeMessage; }
			set
			{
				m_ShellWelcomeMessage = value;
			}
		}
		private string m_ShellWelcomeMessage;

		/// <summary>
		/// Gets or sets a value whether to show any hidden files and directories in default SSH shell
		/// and in <c>SSH_FXP_NAME</c> and <c>SSH_FXP_READDIR</c> SFTP responses.
		/// The default value is True.
		/// </summary>
		/// <value><b>True</b> or <b>False</b>.</value>
		public bool ShowHiddenItems
		{
			get { return m_ShowHiddenItems; }
			set
			{
				m_ShowHiddenItems = value;
			}
		}
		/// <summary>
		/// Hidden items are listed unless this is turned off; UserFileSystem reads it once, when
		/// the file system is built.
		/// </summary>
		private bool m_ShowHiddenItems = true;

        /// <summary>
        /// Gets or sets the secure shell configuration.
        /// </summary>
        /// <value>The SSH configuration.</value>
        public SecureShellConfig SecureShellConfig
        {
            get { return m_SecureShellConfig; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                m_SecureShellConfig = value;
                // Replacing the SSH configuration signals the server that its current
                // configuration is no longer valid, just as the Diffie-Hellman cache setter does.
                m_Server.ApplyConfig();
            }
        }
        /// <summary>
        /// Never null: it starts with a fresh instance and the setter rejects null.
        /// </summary>
        private SecureShellConfig m_SecureShellConfig = new SecureShellConfig();

		/// <summary>
        /// Gets or sets a value indicating whether to use the server’s
        /// native file system which bypasses the virtual file system.
        /// <b>True</b> means the physical drives of the server will be
        /// visible from the server to the clients, every existing user
        /// must be explicitely associated with a home directory and the
        /// user accounts must correspond to accounts existing on the server
        /// machine.<b>False</b> means every user will be mapped to a home
        /// directory which is the only visible part of the server’s storage
        /// (virtual file system). Users cannot even see the actual name of
        /// their home directories. The home directory can be on any local
        /// drive or UNC location.
		/// </summary>
		/// <value><b>True</b> or <b>False</b>.</value>
        public bool UseNativeFilesystem
        {
            get { return m_UseNativeFilesystem; }
            set
            {
                m_UseNativeFilesystem = value;
            }
        }
        private bool m_UseNativeFilesystem;
	}
}
