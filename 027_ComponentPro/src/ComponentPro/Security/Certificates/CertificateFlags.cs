/*
 * Flag set whose members hold bits 0, 1, 5 and 12.
 */
using System;

namespace ComponentPro.Security.Certificates
{
	[Flags]
	internal enum CertificateFlags
	{
		Bit0 = 1,
		Bit1 = 2,
		Bit5 = 32,
		Bit12 = 4096
	}
}
