namespace ComponentPro
{
    #region References

    using System;
    using System.Threading;

    #endregion

    /// <summary>
    ///     Simulates a thread static object.
    /// </summary>
    /// <typeparam name="T">The type of the element stored in object.</typeparam>
    internal struct ThreadStaticPushPop<T> : IDisposable
    {
        private readonly ThreadLocal<T> threadLocal;

        /// <summary>
        /// Setting the value in the constructor and clearing it in Dispose lets a using block scope
        /// the value to the current thread.
        /// </summary>
        public ThreadStaticPushPop(T value, ThreadLocal<T> threadLocal)
        {
            this.threadLocal = threadLocal;
            threadLocal.Value = value;
        }

        void IDisposable.Dispose()
        {
            // This resets to default instead of restoring an earlier value, so nested scopes on
            // the same thread clear the outer value.
            threadLocal.Value = default;
        }
    }
}
