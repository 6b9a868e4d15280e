/*
 * Delegate type for handlers that receive the sender and a PasswordChangeRequestEventArgs.
 */
namespace ComponentPro.Net
{
        public delegate void PasswordChangeRequestEventHandler(object sender, PasswordChangeRequestEventArgs e);
}
