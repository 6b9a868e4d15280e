/*
 * Declares a delegate shape for invoking asynchronous work with caller state, an AsyncOperation,
 * an operation id and arguments.
 */
using System.ComponentModel;
using Indy.IL2CPP;

namespace Indy.IL2CPP
{
    internal delegate object AsyncMethodInvoker(object state, AsyncOperation asyncOperation, int operationId, params object[] args);
}
