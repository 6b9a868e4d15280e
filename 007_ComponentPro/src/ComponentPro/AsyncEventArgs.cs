/*
 * Event arguments that optionally carry the AsyncOperation of an asynchronous call. Without one,
 * AsyncCall is false and UserState is null; otherwise UserState is the state given when the
 * operation was created.
 */
using System;

namespace ComponentPro
{
    public class AsyncEventArgs : EventArgs
    {
        System.ComponentModel.AsyncOperation asyncOperation;

        internal System.ComponentModel.AsyncOperation AsyncOp { get { return asyncOperation; } }

        internal AsyncEventArgs(System.ComponentModel.AsyncOperation asyncOp)
        {
            asyncOperation = asyncOp;
        }

        public bool AsyncCall
        {
            get { return asyncOperation != null; }
        }

        public object UserState
        {
            get
            {
                if (asyncOperation == null)
                    return null;

                return asyncOperation.UserSuppliedState;
            }
        }
    }
}
