/*
 * Delegate signature taking the sender and the IMAP update event data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void ImapUpdateEventHandler(object sender, ImapUpdateEventArgs e);
}
