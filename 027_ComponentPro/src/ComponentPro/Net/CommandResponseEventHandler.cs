/*
 * Delegate type for handlers that receive the sender and a CommandResponseEventArgs.
 */
namespace ComponentPro.Net
{
        public delegate void CommandResponseEventHandler(object sender, CommandResponseEventArgs e);
}
