/*
 * Internal enumeration of four processing stages, numbered 0 through 3 in order.
 */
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

internal enum ProcessingStage {
	/// <summary>
	/// Zero, so an unset ProcessingStage field reads as None.
	/// </summary>
	None					=	0,
	First					=	1,
	Second					=	2,
	Third					=	3,
}
