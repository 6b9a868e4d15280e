/*
 * Defines internal bit flags for message configuration, with one distinct bit per member, so
 * values combine with bitwise OR and are tested with AND.
 */
using System;
using System.Security.Cryptography;
using ComponentPro;
using ComponentPro.Resources;
using ComponentPro.Licensing;
using ComponentPro.Mime;
using ComponentPro.Net;
using ComponentPro.Net.Security;
using ComponentPro.Net.Mail;
using ComponentPro.Net.Mail.Security;
using ComponentPro.Net.Mail.Mime;
using ComponentPro.Helpers;

[Flags]
internal enum InternalMessageConfig {
	/// <summary>
	/// Members named BitN hold 1 shifted left N, e.g. Bit17 is 0x00020000; declaration order does
	/// not change any value.
	/// </summary>
	Bit17					=	0x00020000,
	/// <summary>
	/// Bit 5; together with IgnoreUnparsableHeaders (bit 3), it has the same value as the
	/// same-named MailMessageConfig member.
	/// </summary>
	IgnoreUnparsableSignatures		=	0x00000020,
	Bit10					=	0x00000400,
	Bit4					=	0x00000010,
	Bit0					=	1,
	Bit16					=	0x00010000,
	Bit21					=	0x00200000,
	Bit19					=	0x00080000,
	IgnoreUnparsableHeaders			=	8,
	Bit9					=	0x00000200,
	Bit8					=	0x00000100,
	Bit6					=	0x00000040,
	Bit14					=	0x00004000,
	Bit23					=	0x00800000,
	Bit1					=	0x00000002,
	Bit12					=	0x00001000,
	Bit11					=	0x00000800,
	Bit28					=	0x10000000,
	Bit2					=	4,
	Bit13					=	0x00002000,
	Bit7					=	0x00000080,
	Bit15					=	0x00008000,
	Bit18					=	0x00040000,
}
