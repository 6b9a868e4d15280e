/*
 * Delegate taking state, an AsyncOperation, an int timeout and params arguments, returning an
 * object.
 */
using System.ComponentModel;

namespace ComponentPro.HtmlToPdf
{
    internal delegate object Invoke(object state, AsyncOperation asyncOp, int timeout, params object[] args);
}
