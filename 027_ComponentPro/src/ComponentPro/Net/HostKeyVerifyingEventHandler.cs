/*
 * Delegate type for handlers that receive the sender and a HostKeyVerifyingEventArgs.
 */
namespace ComponentPro.Net
{
        public delegate void HostKeyVerifyingEventHandler(object sender, HostKeyVerifyingEventArgs e);
}
