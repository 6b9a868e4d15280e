/*
 * Pairs an OperationInvoker with an AsyncOperation and exposes the operation's user-supplied
 * state, returning null when no operation is attached.
 */
using System.ComponentModel;

internal sealed class AsyncOperationContext
{
    public OperationInvoker Invoker;
    public AsyncOperation AsyncOperation;

    public object State
    {
        get
        {
            if (AsyncOperation != null)
                return AsyncOperation.UserSuppliedState;

            return null;
        }
    }

    public AsyncOperationContext(AsyncOperation asyncOperation)
    {
        AsyncOperation = asyncOperation;
    }
}
