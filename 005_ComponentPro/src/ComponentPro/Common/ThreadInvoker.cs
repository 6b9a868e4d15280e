namespace ComponentPro.Common
{
    /// <summary>Defines a delegate for thread invoking with no parameter.</summary>
    internal delegate void ThreadInvoker();

    /// <summary>Defines a delegate for thread invoking with 2 parameters.</summary>
    /// <typeparam name="T1">Type of the 1st parameter.</typeparam>
    /// <typeparam name="T2">Type of the 2nd parameter.</typeparam>
    /// <param name="arg1">The 1st parameter.</param>
    /// <param name="arg2">The 2nd parameter.</param>
    internal delegate void ThreadInvoker<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>Defines a delegate for thread invoking with no parameters.</summary>
    internal delegate T ThreadFunc<T>();
}
