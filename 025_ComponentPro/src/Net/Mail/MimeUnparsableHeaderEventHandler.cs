/*
 * Declares the handler signature for unparsable-header notifications, plus an internal enumeration
 * of content kinds.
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
namespace ComponentPro.Net.Mail
{
    public delegate void MimeUnparsableHeaderEventHandler(object sender, MimeUnparsableHeaderEventArgs e);
}

/// <summary>
/// Values skip 3, so casting integer 3 gives an unnamed value.
/// </summary>
internal enum ContentKind
{
    /// <summary>
    /// Zero, so an unset field reads as None.
    /// </summary>
    None = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
}
