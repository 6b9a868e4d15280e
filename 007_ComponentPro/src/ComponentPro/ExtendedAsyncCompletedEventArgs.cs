/*
 * Adds a typed Result to the standard completion arguments, and the internal constructor means
 * only this assembly creates them.
 */
using System;
using System.ComponentModel;

namespace ComponentPro
{
  public class ExtendedAsyncCompletedEventArgs<TResult> : AsyncCompletedEventArgs
  {
    readonly TResult result;

    internal ExtendedAsyncCompletedEventArgs(TResult resultParameter, Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState)
    {
      result = resultParameter;
    }

    public TResult Result => result;
  }
}
