// Written for the gaps of 062's BounceInspector, from its callers: the trace subsystem its Trace calls name, the event
// raiser of its On* methods, and the namespaces VersionInfo.cs names in using directives (no type of this unit lives there).
namespace ComponentPro.Net.Mail
{
    using System;
    using ComponentPro;

    enum LogSubsystem
    {
        None
    }

    static class AsyncOperations
    {
        /// <summary>
        /// Raises the event on the caller's thread for a synchronous call, and on the context of the async operation
        /// that made the arguments for an asynchronous one.
        /// </summary>
        public static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e) where TEventArgs : AsyncEventArgs
        {
            if (handler == null)
                return;
            if (e.AsyncOp == null)
                handler(sender, e);
            else
                e.AsyncOp.SynchronizationContext.Send(delegate { handler(sender, e); }, null);
        }
    }
}

namespace ComponentPro.Mail.Bounce
{
}
