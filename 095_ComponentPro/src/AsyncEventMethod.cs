/*
 * Declares a delegate that takes a result, an AsyncOperation, an integer state and extra
 * arguments, and returns an object.
 */
using System.ComponentModel;

internal delegate object AsyncEventMethod(object result, AsyncOperation asyncOp, int state, params object[] args);
