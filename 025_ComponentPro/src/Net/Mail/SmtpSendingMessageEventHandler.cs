/*
 * Delegate signature taking the sender and the SMTP sending-message data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void SmtpSendingMessageEventHandler(object sender, SmtpSendingMessageEventArgs e);
}
