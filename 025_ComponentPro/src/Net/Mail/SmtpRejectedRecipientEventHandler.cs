/*
 * Delegate signature taking the sender and the SMTP rejected-recipient data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void SmtpRejectedRecipientEventHandler(object sender, SmtpRejectedRecipientEventArgs e);
}
