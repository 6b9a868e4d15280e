/*
 * Carries one progress value from the native conversion callback to Progress handlers, with the
 * AsyncOperation, which is null for synchronous conversions.
 */
using ComponentPro.HtmlToPdf;
using System;
using System.ComponentModel;

namespace ComponentPro.HtmlToPdf
{
  public class ConverterProgressEventArgs : AsyncEventArgs
  {
    private int progress;

    internal ConverterProgressEventArgs(int progress, AsyncOperation asyncOperation)
      : base(asyncOperation)
    {
      this.progress = progress;
    }

    public int Progress
    {
      get
      {
        return this.progress;
      }
    }
  }
}
