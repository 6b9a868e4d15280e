/*
 * Delegate signature taking the sender and the IMAP list-processing event data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void ImapListProcessingEventHandler(object sender, ImapListProcessingEventArgs e);
}
