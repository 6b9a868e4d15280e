/*
 * Delegate signature taking the sender and the mail client's state-change data.
 */
namespace ComponentPro.Net.Mail
{
public delegate void MailClientStateChangedEventHandler(object sender, MailClientStateChangedEventArgs e);
}
