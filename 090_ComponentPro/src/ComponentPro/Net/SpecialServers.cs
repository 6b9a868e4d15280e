/*
 * Server profiles that adjust client behaviour for particular FTP servers. Most classes have a
 * static IsMatch that looks for an ordinal, case-sensitive marker in the welcome banner. Several
 * constructors parse a version from that banner into Version. Beyond that, the profiles differ
 * only in a few overrides: capability flags, CustomArgument, GetUniqueSuffix, and Initialize,
 * which some use to send a command and read its reply.
 */
using System;
using System.Resources;
using System.Security.Permissions;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using System.Text.RegularExpressions;

namespace ComponentPro.Net
{
    /// <summary>
    /// Default answers: Supports gives false, SupportsFeature and IsNonUnix give true, and
    /// CustomArgument gives null. Initialize sends nothing, returns false and leaves option as
    /// passed. Subclasses override only what differs.
    /// </summary>
    class GenericServerProfile : FtpServerProfile
    {
        public GenericServerProfile(Ftp client)
			: base(client, FtpServerType.GenericFtp)
        {
        }

        public GenericServerProfile(Ftp client, FtpServerType serverType)
			: base(client, serverType)
        {
        }

        public override bool Supports(c_HHC feature)
        {
            return false;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsFeature
        {
            get
            {
                return true;
            }
        }

        public override bool HasSpecialBehavior
        {
            get
            {
                return false;
            }
        }

        public override bool IsNonUnix
        {
            get
            {
                return true;
            }
        }

        public override string CustomArgument
        {
            get
            {
                return null;
            }
        }

        public override bool Initialize(ref bool option, AsyncOperation asyncOp)
        {
            return false;
        }
    }

    class As400ServerProfile : GenericServerProfile
    {
        public As400ServerProfile(Ftp client)
            : base(client, FtpServerType.As400)
        {
        }
    }

    class CerberusServerProfile : GenericServerProfile
    {
        /// <summary>
        /// The welcome text is accepted but not read; detection happens only in IsMatch.
        /// </summary>
        public CerberusServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.Cerberus)
        {
        }

        /// <summary>
        /// Ordinal, case-sensitive substring test; a null welcome throws from the IndexOf call.
        /// </summary>
        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("Cerberus", StringComparison.Ordinal) >= 0;
        }
    }

    class CoreFtpServerProfile : GenericServerProfile
    {
        public CoreFtpServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.CoreFTP)
        {
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("Core FTP Server", StringComparison.Ordinal) >= 0;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }
    }

    sealed class Gene6ServerProfile : GenericServerProfile
    {
        public Gene6ServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.Gene6)
        {
            // The greedy leading '.*' makes the last 'v<digits>.<digits>.' in the text win;
            // 'v3.10.0' gives 3*100+10 = 310. Without a match, Version stays 0.
            Match m = Regex.Match(welcome, @".*v(\d+)\.(\d+)\..*");
            if (m.Success && m.Groups.Count == 3)
            {
                Version = Int32.Parse(m.Groups[1].Value) * 100
                    + Int32.Parse(m.Groups[2].Value);
            }
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("Gen6", StringComparison.Ordinal) >= 0
                || welcome.IndexOf("Gene6", StringComparison.Ordinal) >= 0;
        }

        public override bool SupportsFeature
        {
            get
            {
                // With the major*100+minor encoding, 302 means 3.2 or later: 3.10 (310) passes and
                // 3.1 (301) does not.
                return Version >= (302);
            }
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a CLNT command and reads one reply whose content is discarded, then returns false
        /// with option left as passed.
        /// </summary>
        public override bool Initialize(ref bool option, AsyncOperation asyncOp)
        {
            // Specific Gene6 commands
            Client.SendCommand("CLNT AlmeLia", asyncOp);
            Client.ReadResponse(0, asyncOp);

            return false;
        }
    }

    class FileZillaServerProfile : GenericServerProfile
    {
        public FileZillaServerProfile(Ftp client)
            : base(client, FtpServerType.FileZilla)
        {
        }
    }

    class MsFtpServerProfile : GenericServerProfile
    {
        // Versions of checked servers:
        //  700 - IIS 7.0
        //  500 - PowerFTP
        //  0 - Unknown version

        public const int Iis7Version = 700;
        public const int PowerFtpVersion = 500;
        public const int UnknownVersion = 0;

        /// <summary>
        /// Version stays 0 (UnknownVersion); only the int constructor can select Iis7Version or
        /// PowerFtpVersion.
        /// </summary>
        public MsFtpServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.MsFtpGeneric)
        {
        }

        public MsFtpServerProfile(Ftp client, int version)
            : base(client, FtpServerType.MsFtpGeneric)
        {
            Version = version;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }

        public override string CustomArgument
        {
            get
            {
                // Only PowerFtpVersion (500) yields an empty string; every other version,
                // including 0 and 700, yields null.
                if (Version != PowerFtpVersion)
                    return null;
                return "";
            }
        }
    }

    /// <summary>
    /// Same as the generic profile except that IsNonUnix reports false; the two profiles below
    /// derive from it.
    /// </summary>
    class UnixServerProfile : GenericServerProfile
    {
        public UnixServerProfile(Ftp client)
            : base(client)
        {
        }

        public UnixServerProfile(Ftp client, FtpServerType serverType)
            : base(client, serverType)
        {
        }

        public override bool IsNonUnix
        {
            get
            {
                return false;
            }
        }
    }

    sealed class ProFtpdServerProfile : UnixServerProfile
    {
        public ProFtpdServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.ProFtpd)
        {
            // Takes the last whitespace-preceded 'digits.digits.' in the text, so ' 1.3.5 ' gives
            // 1*100+3 = 103; without a match Version stays 0.
            Match m = Regex.Match(welcome, @".*\s(\d+)\.(\d+)\..*");
            if (m.Success && m.Groups.Count == 3)
            {
                Version = Int32.Parse(m.Groups[1].Value) * 100
                    + Int32.Parse(m.Groups[2].Value);
            }
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("ProFTPD", StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Unlike every other profile declared alongside it, this one reports special behaviour.
        /// </summary>
        public override bool HasSpecialBehavior
        {
            get
            {
                return true;
            }
        }

        public override bool Supports(c_HHC feature)
        {
            return false;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }
    }

    sealed class VsFtpdServerProfile : UnixServerProfile
    {
        /// <summary>
        /// Version here is a coarse code, not major*100+minor. Text '1.' after the marker gives 10,
        /// '2.0' gives 20, and anything else, including 3.x or no version at all, gives 21.
        /// </summary>
        public VsFtpdServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.VsFtpd)
        {
            //vsFTPd 1.1
            //vsFTPd 2.0
            //vsFTPd 2.1
            if (welcome.IndexOf("vsFTPd 1.", StringComparison.Ordinal) >= 0)
            {
                Version = 10;
            }
            else if (welcome.IndexOf("vsFTPd 2.0", StringComparison.Ordinal) >= 0)
            {
                Version = 20;
            }
            else
            {
                Version = 21;
            }
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("vsFTPd", StringComparison.Ordinal) >= 0;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }
    }

    sealed class RaidenServerProfile : GenericServerProfile
    {
        public RaidenServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.Raiden)
        {
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("Raiden", StringComparison.Ordinal) >= 0;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same exchange as the profile with the v-prefixed version: one CLNT command, reply read
        /// and discarded, return false.
        /// </summary>
        public override bool Initialize(ref bool option, AsyncOperation asyncOp)
        {
            // Specific Raiden commands
            Client.SendCommand("CLNT AlmeLia", asyncOp);
            Client.ReadResponse(0, asyncOp);

            return false;
        }
    }

    sealed class WsFtpServerProfile : GenericServerProfile
    {
        public WsFtpServerProfile(Ftp client, string welcome)
            : base(client, FtpServerType.WsFtp)
        {
            // Takes the digits after 'Server' and one whitespace, so 'Server 7.5' gives 705.
            // Unlike the other two parsers, no dot is needed after the minor part.
            Match m = Regex.Match(welcome, @".*Server\s(\d+)\.(\d+).*");
            if (m.Success && m.Groups.Count == 3)
            {
                Version = Int32.Parse(m.Groups[1].Value) * 100
                    + Int32.Parse(m.Groups[2].Value);
            }
        }

        /// <summary>
        /// Each call gives a new value: ' uid' plus the first 8 hex digits of a fresh GUID in its
        /// default hyphenated form, for example ' uid1a2b3c4d'.
        /// </summary>
        public override string GetUniqueSuffix()
        {
            return " uid" + Guid.NewGuid().ToString().Substring(0, 8);
        }

        public static bool IsMatch(string welcome)
        {
            return welcome.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Reports every feature as supported, the only profile here to do so.
        /// </summary>
        public override bool Supports(c_HHC feature)
        {
            return true;
        }

        public override bool SpecialOption
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the other profiles, it sends nothing, forces option to false and returns true.
        /// </summary>
        public override bool Initialize(ref bool option, AsyncOperation asyncOp)
        {
            option = false;
            return true;
        }
    }
}
