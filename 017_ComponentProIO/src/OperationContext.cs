/*
 * Pairs an AsyncOperation with an OperationKind; UserState returns the async operation's supplied
 * state, or null when there is none.
 */
using System.ComponentModel;

namespace ComponentPro.IO
{
    internal sealed class OperationContext
    {
        public object UserState
        {
            get
            {
                if (AsyncOperation != null)
                {
                    return AsyncOperation.UserSuppliedState;
                }
                return null;
            }
        }

        public OperationContext(AsyncOperation asyncOperation)
        {
            AsyncOperation = asyncOperation;
        }

        /// <summary>
        /// The constructor does not set this, so it starts at OperationKind.First.
        /// </summary>
        public OperationKind Kind;

        public AsyncOperation AsyncOperation;
    }
}
