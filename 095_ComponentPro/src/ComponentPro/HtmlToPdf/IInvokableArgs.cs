/*
 * Generic interface that exposes a single read-only Result of type TResult.
 */
namespace ComponentPro.HtmlToPdf
{
    internal interface IInvokableArgs<TResult>
    {
        TResult Result
        {
            get;
        }
    }
}
