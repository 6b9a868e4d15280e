namespace ComponentPro.Common
{
    /// <summary>Async task delegate.</summary>
    /// <param name="argument">The argument.</param>
    /// <param name="asyncOperation">The AsyncOperation instance.</param>
    /// <param name="taskId">The task id.</param>
    /// <param name="parameters">The parameters array.</param>
    /// <returns>The result.</returns>
    internal delegate object AsyncTaskDelegate(object argument, AsyncOperation asyncOperation, int taskId, params object[] parameters);
}
