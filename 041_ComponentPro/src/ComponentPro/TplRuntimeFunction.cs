namespace ComponentPro
{
    /// <summary>
    /// A method that provides a run time function.
    /// </summary>
    /// <param name="dt">The instance of the <see cref="TemplateEngine"/> class that is calling the method.</param>
    /// <param name="args">Collection of arguments for the method.</param>
    /// <returns>A string that contains the expanded function.</returns>
    public delegate object TplRuntimeFunction(TemplateEngine dt, object[] args);
}
