/*
 * Delegate signature taking the sender and the POP3 message-list progress data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void Pop3MessageListProgressEventHandler(object sender, Pop3MessageListProgressEventArgs e);
}
