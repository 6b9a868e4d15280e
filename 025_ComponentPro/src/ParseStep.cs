/*
 * Internal enumeration of four parsing steps, numbered 0 through 3 in order.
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

internal enum ParseStep {
    /// <summary>
    /// Zero, so an unset ParseStep field reads as Start.
    /// </summary>
    Start = 0,
    First = 1,
    Second = 2,
    Third = 3,
}
