/*
 * Declares one read-only boolean property, InvokeFromCurrentThreads, for implementers to supply.
 */
namespace ComponentPro.HtmlToPdf
{
    internal interface AsyncEventOwner
    {
        bool InvokeFromCurrentThreads
        {
            get;
        }
    }
}
