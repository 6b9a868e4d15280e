using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro
{
    /// <summary>
    /// The validator's base, written from its callers: EmailValidator implements AsyncOp and starts its Task methods
    /// with this.RunTaskAsync(...). The work is handed to the Common unit's AsyncHelper; the owner the helper sees
    /// wraps the validator, so the method and the completion callback still receive the validator as sender.
    /// </summary>
    internal interface AsyncSupportBase
    {
        AsyncOperation AsyncOp { get; set; }
    }

    internal static class AsyncSupport
    {
        private sealed class Owner : IAsyncOperationOwner
        {
            public readonly AsyncSupportBase Component;

            public Owner(AsyncSupportBase component)
            {
                Component = component;
            }

            public AsyncOperation CurrentOperation
            {
                get { return Component.AsyncOp; }
                set { Component.AsyncOp = value; }
            }
        }

        public static Task RunTaskAsync(this AsyncSupportBase component, AsyncCompletedEventHandler callback, object userState, AsyncMethod method, int methodId, params object[] args)
        {
            AsyncCompletedEventHandler completed = callback == null ? null : new AsyncCompletedEventHandler((sender, e) => callback(component, e));
            return AsyncHelper.RunAsync(new Owner(component), completed, userState, (owner, operation, id, a) => method(component, operation, id, a), methodId, args);
        }

        public static Task<TResult> RunTaskAsync<TResult>(this AsyncSupportBase component, ExtendedAsyncCompletedEventHandler<TResult> callback, object userState, AsyncMethod method, int methodId, params object[] args)
        {
            ExtendedAsyncCompletedEventHandler<TResult> completed = callback == null ? null : new ExtendedAsyncCompletedEventHandler<TResult>((sender, e) => callback(component, e));
            return AsyncHelper.RunAsync<TResult>(new Owner(component), completed, userState, (owner, operation, id, a) => method(component, operation, id, a), methodId, args);
        }
    }
}
