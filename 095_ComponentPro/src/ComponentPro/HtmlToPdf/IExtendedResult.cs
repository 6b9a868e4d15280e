namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Lets an async result object expose its typed outcome.
    /// </summary>
    internal interface IExtendedResult<TResult>
    {
        TResult Result
        {
            get;
        }
    }
}
