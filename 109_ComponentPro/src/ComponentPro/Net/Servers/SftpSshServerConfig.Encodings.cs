using System.Text;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// The server's configuration: its owner and the encodings the SFTP and shell text may use (written from the
    /// callers in SftpSshServerConfig.cs and SftpSshServer).
    /// </summary>
    public partial class SftpSshServerConfig
    {
        internal SftpSshServerConfig(SftpSshServer server)
        {
            m_Server = server;
        }

        /// <summary>Encodings that write every character: UTF-8, UTF-16 and UTF-32.</summary>
        private static bool IsSupportedEncoding(Encoding encoding)
        {
            return encoding is UTF8Encoding || encoding is UnicodeEncoding || encoding is UTF32Encoding;
        }
    }
}
