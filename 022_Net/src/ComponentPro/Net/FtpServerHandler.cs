/*
 * Models how FTP servers differ. Each handler sets a server type and fixed answers to capability
 * questions: implicit SSL, HELP, SITE HELP, STAT handling and a smart-password prompt. Some
 * handlers also parse a version number from the welcome text. The static TestMe methods check the
 * welcome with case-sensitive ordinal substring searches, so a caller tests candidates and builds
 * the matching handler. GenericFtp holds the defaults the others inherit and override in part.
 * OnWelcome runs after the welcome reply and may send extra commands over the shared client,
 * reading each reply before it returns.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    //
    // Handles server differences.
    //
    abstract class FtpServerHandler
    {
        /// <summary>
        /// Shared with subclasses so OnWelcome can send commands and read replies over the same
        /// connection.
        /// </summary>
        protected Ftp client;
        /// <summary>
        /// Public writable fields. ServerVersion stays 0 unless a subclass constructor parses it or
        /// is given one.
        /// </summary>
        public FtpServerType ServerType;
        public int ServerVersion;
        public string WelComeMessage;

        // Actions to be taken after the welcom response is received. Return true
        // if we want to cancel making a special SYST and send it from Ftp.Connect.
        public abstract bool OnWelcome (ref bool cancel, AsyncOperation asyncOp);

        /// <summary>
        /// Chains to the full constructor with no welcome text and version 0.
        /// </summary>
        public FtpServerHandler (Ftp client, FtpServerType serverType)
            : this (client, serverType, null, 0)
        {
        }

        public FtpServerHandler (Ftp client, FtpServerType serverType, string response, int version)
        {
            this.client = client;
            this.ServerType = serverType;
            this.WelComeMessage = response;
            this.ServerVersion = version;
        }

        // Getting a prefix for STOU.
        public virtual string GetStouPrefix ()
        {
            // Null means no prefix. WsFtp is the only handler that supplies one.
            return null;
        }

        // Processing STAT
        public abstract bool ProcessStat (StatCommandMode mode);

        // Processing an error.
        public virtual bool ProcessError (Exception error)
        {
            // The base returns false for every error, reporting none as processed.
            return false;
        }

        // If it is using SSL implicitly.
        public abstract bool UsingImplicitSSL
        {
            get;
        }

        // Determines if the server can respond to the HELP command.
        public abstract bool HelpReplyEnabled
        {
            get;
        }

        // Determines if the server can respond to the SITE HELP command.
        public abstract bool SiteHelpEnabled
        {
            get;
        }

        // Gets the prompt for Smart Password resolving.
        public abstract string SmartPasswordPrompt
        {
            get;
        }
    }

    enum StatCommandMode
    {
        Standard = 0,
        Extended = 1,
    }

    // For generic FTP servers.
    class GenericFtp : FtpServerHandler
    {

        public GenericFtp (Ftp client)
            : base (client, FtpServerType.GenericFtp, null, 0)
        {
        }

        public GenericFtp (Ftp client, FtpServerType serverType)
            : base(client, serverType, null, 0)
        {
        }

        /// <summary>
        /// Generic servers return false. WsFtp is the only handler that returns true.
        /// </summary>
        public override bool ProcessStat (StatCommandMode mode)
        {
            return false;
        }

        public override bool OnWelcome (ref bool cancel, AsyncOperation asyncOp)
        {
            // Sends nothing and returns false, so the special SYST is not cancelled.
            return false;
        }

        public override bool UsingImplicitSSL
        {
            // Defaults: implicit SSL and HELP are reported as available, SITE HELP is not, and
            // there is no smart-password prompt. Subclasses override only what differs.
            get { return true; }
        }

        public override bool HelpReplyEnabled
        {
            get { return true; }
        }

        public override bool SiteHelpEnabled
        {
            get { return false; }
        }

        public override string SmartPasswordPrompt
        {
            get { return null; }
        }
    }

    class As400Ftp : GenericFtp
    {
        /// <summary>
        /// Only sets the server type. Every behaviour comes from GenericFtp, and this class has no
        /// TestMe.
        /// </summary>
        public As400Ftp (Ftp client)
            : base(client, FtpServerType.As400)
        {}
    }

    //     *   CERBERUS 3.05 NT: Cerberus FTP Server 3.0
    class CerberusFtp : GenericFtp
    {
        /// <summary>
        /// The welcome text is accepted but not used, so the version stays 0.
        /// </summary>
        public CerberusFtp (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.Cerberus)
        {
        }

        public static bool TestMe (string welcomeMessage)
        {
            // Ordinal, so the match is case-sensitive. A null welcome throws
            // NullReferenceException from the instance call.
            return welcomeMessage.IndexOf ("Cerberus", StringComparison.Ordinal) >= 0;
        }
    }

    //  * Raiden  Raiden FTPD 1.4.1.0 b1455
    sealed class RaidenFtp : GenericFtp
    {
        public RaidenFtp (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.Raiden)
        {
        }

        public static bool TestMe (string welcomeMessage)
        {
            return welcomeMessage.IndexOf ("Raiden", StringComparison.Ordinal) >= 0;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }

        public override bool OnWelcome (ref bool cancel, AsyncOperation asyncOp)
        {
            // Sends a fixed client-identification command and reads its reply. Reading it keeps
            // the next command's reply in step, and the reply itself is discarded.
            client.SendCommand ("CLNT AlmeLia", asyncOp);
            client.ReadResponse (0, asyncOp);

            return false;
        }
    }

    // Core FTP Server
    class CoreFtp : GenericFtp
    {
        public CoreFtp (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.CoreFTP)
        {
        }

        public static bool TestMe (string welcomeMessage)
        {
            return welcomeMessage.IndexOf ("Core FTP Server", StringComparison.Ordinal) >= 0;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }

    }

    sealed class GenericFtpGene6 : GenericFtp
    {
        public GenericFtpGene6 (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.Gene6)
        {
            // v5.01
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match (welcomeMessage, ".*v(\\d+)\\.(\\d+)\\..*");
            if (match != null && match.Groups.Count == 3)
            {
                ServerVersion = int.Parse (match.Groups[1].Value) * 100 + int.Parse (match.Groups[2].Value);
            }
        }

        public static bool TestMe (string welcomeMessage)
        {
            // Accepts either spelling of the marker.
            return welcomeMessage.IndexOf ("Gen6", StringComparison.Ordinal) >= 0 || welcomeMessage.IndexOf("Gene6", StringComparison.Ordinal) >= 0;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }

        public override bool UsingImplicitSSL
        {
            // Versions 3.2 and later report implicit SSL: 302 gives true and 301 gives false. An
            // unparsed version of 0 gives false.
            get { return this.ServerVersion >= 302; }
        }

        public override bool OnWelcome (ref bool cancel, AsyncOperation asyncOp)
        {
            client.SendCommand ("CLNT AlmeLia", asyncOp);
            client.ReadResponse (0, asyncOp);

            return false;
        }
    }

    //  * Microsoft FTP server 
    //  * 220 Microsoft FTP Service
    class MsFtpGeneric : GenericFtp
    {
        /// <summary>
        /// Version codes on the major*100 scale. Of the three, only IIS5 is read in the code shown
        /// here, by SmartPasswordPrompt.
        /// </summary>
        public const int IIS7 = 700;
        public const int IIS5 = 500;
        public const int IISUnknow = 0;

        public MsFtpGeneric (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.MsFtpGeneric)
        {
        }

        /// <summary>
        /// This is the only constructor here that sets ServerVersion. The welcome overload leaves
        /// it 0, so only this one can yield the IIS5 prompt.
        /// </summary>
        public MsFtpGeneric (Ftp client, int serverVersion)
            : base (client, FtpServerType.MsFtpGeneric)
        {
            this.ServerVersion = serverVersion;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }

        public override string SmartPasswordPrompt
        {
            get
            {
                // Only version 500 returns the empty string. Every other version, including 0,
                // returns null.
                if (this.ServerVersion == IIS5)
                    return ""; // Guest
                else
                    return null;
            }
        }

    }

    sealed class WsFtp : GenericFtp
    {
        // WS_FTP Server 7.4 Ready
        public WsFtp (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.WsFtp)
        {
            // A welcome containing "Server 7.4 Ready" gives 7*100+4 = 704.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match (welcomeMessage, ".*Server\\s(\\d+)\\.(\\d+).*");
            if (match != null && match.Groups.Count == 3)
            {
                ServerVersion = int.Parse (match.Groups[1].Value) * 100 + int.Parse (match.Groups[2].Value);
            }
        }

        public static bool TestMe (string welcomeMessage)
        {
            return welcomeMessage.IndexOf ("WS_FTP", StringComparison.Ordinal) >= 0;
        }

        public override string GetStouPrefix ()
        {
            // Builds a space, "uid" and the first eight characters of a new GUID's default format,
            // such as " uid3f2a9c1b". Each call therefore gives a different prefix.
            return " uid" + Guid.NewGuid ().ToString ().Substring (0, 8);
        }

        public override bool ProcessStat (StatCommandMode mode)
        {
            // Always true, whatever the mode.
            return true;
        }

        public override bool OnWelcome (ref bool cancel, AsyncOperation asyncOp)
        {
            // Clears the caller's cancel flag and returns true. Under the base contract, true
            // means the special SYST is not made here and is left to Ftp.Connect.
            cancel = false;
            return true;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }
    }

    sealed class ProFtpd : GenericFtp
    {
        public ProFtpd (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.ProFtpd)
        {
            // The greedy prefix makes the last whitespace-preceded number pair that has a trailing
            // dot win. For example, "... 1.3.5 Server" gives 1*100+3 = 103.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match (welcomeMessage, ".*\\s(\\d+)\\.(\\d+)\\..*");
            if (match != null && match.Groups.Count == 3)
            {
                ServerVersion = int.Parse (match.Groups[1].Value) * 100 + int.Parse (match.Groups[2].Value);
            }
        }

        public static bool TestMe (string welcomeMessage)
        {
            return welcomeMessage.IndexOf ("ProFTPD", StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// The only handler that reports SITE HELP as available.
        /// </summary>
        public override bool SiteHelpEnabled
        {
            get { return true; }
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }

        public override bool ProcessStat (StatCommandMode mode)
        {
            return false;
        }
    }

    // VsFtpd
    sealed class VsFtpd : GenericFtp
    {
        public VsFtpd (Ftp client, string welcomeMessage)
            : base (client, FtpServerType.VsFtpd)
        {
            // These codes are not on the major*100 scale used elsewhere. The 1.x marker maps to 10
            // and the 2.0 marker to 20. Any other text, including a welcome with no version, maps
            // to 21.
            if (welcomeMessage.IndexOf ("vsFTPd 1.", StringComparison.Ordinal) >= 0)
                ServerVersion = 10;
            else if (welcomeMessage.IndexOf ("vsFTPd 2.0", StringComparison.Ordinal) >= 0)
                ServerVersion = 20;
            else
                ServerVersion = 21;
        }

        public static bool TestMe (string welcomeMessage)
        {
            return welcomeMessage.IndexOf ("vsFTPd", StringComparison.Ordinal) >= 0;
        }

        public override bool HelpReplyEnabled
        {
            get { return false; }
        }
    }

    class FileZillaFtp : GenericFtp
    {
        /// <summary>
        /// Only sets the server type, with all behaviour inherited and no TestMe.
        /// </summary>
        public FileZillaFtp (Ftp client)
            : base (client, FtpServerType.FileZilla)
        {
        }
    }
}
