/*
 * Public list of server brands numbered implicitly from 0. Unknown is 0, so it is the default
 * value.
 */
using System.Runtime.CompilerServices;

using ComponentPro;

namespace ComponentPro.Net
{
    public enum SftpServerBrand
    {
	Unknown = 0,
	OpenSsh,
	GlobalScapeOld,
	WeOnlyDo1,
	WeOnlyDo2,
	ShellFtp,
	BitVise34,
	WsFtp,
	CoreFTP,
	JScape,
	ModSftp,
	GlobalScapeNew,
	BitVise5,
	VShell,
	AxwaySecureTransport,
	PSFTPd,
	Titan,
	Tectica,
	CproField17
    }
}
