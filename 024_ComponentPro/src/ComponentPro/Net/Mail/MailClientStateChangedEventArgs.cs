using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// The old and new state of a mail client, raised by its StateChanged event (written from its callers).
    /// </summary>
    public class MailClientStateChangedEventArgs : AsyncEventArgs
    {
        private readonly MailClientState oldState;
        private readonly MailClientState newState;

        internal MailClientStateChangedEventArgs(AsyncOperation asyncOp, MailClientState oldState, MailClientState newState)
            : base(asyncOp)
        {
            this.oldState = oldState;
            this.newState = newState;
        }

        public MailClientState OldState
        {
            get { return oldState; }
        }

        public MailClientState NewState
        {
            get { return newState; }
        }
    }
}
