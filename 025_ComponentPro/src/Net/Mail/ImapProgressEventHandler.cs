/*
 * Delegate signature taking the sender and the IMAP progress event data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void ImapProgressEventHandler(object sender, ImapProgressEventArgs e);
}
