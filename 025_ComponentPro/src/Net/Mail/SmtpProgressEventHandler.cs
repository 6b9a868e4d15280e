/*
 * Delegate signature taking the sender and the SMTP progress event data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void SmtpProgressEventHandler(object sender, SmtpProgressEventArgs e);
}
