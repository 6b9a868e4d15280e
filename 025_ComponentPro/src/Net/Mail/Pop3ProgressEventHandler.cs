/*
 * Delegate signature taking the sender and the POP3 progress event data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void Pop3ProgressEventHandler(object sender, Pop3ProgressEventArgs e);
}
