/*
 * Adapts a non-generic IEnumerator to the typed IEnumerator<T> by wrapping it. MoveNext, Reset and
 * both Current properties pass straight through to the wrapped enumerator, and only the typed
 * Current adds a cast to T.
 */
namespace ComponentPro.Common
{
    internal static class EnumeratorHelper
    {
        public static System.Collections.Generic.IEnumerator<T> ToGeneric<T>(System.Collections.IEnumerator enumerator)
        {
            return new GenericEnumerator<T>(enumerator);
        }

        private class GenericEnumerator<T> : System.Collections.Generic.IEnumerator<T>
        {
            public GenericEnumerator(System.Collections.IEnumerator enumerator)
            {
                innerEnumerator = enumerator;
            }

            /// <summary>
            /// Disposing does nothing, and the wrapped enumerator is not disposed.
            /// </summary>
            void System.IDisposable.Dispose()
            {
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return innerEnumerator.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                innerEnumerator.Reset();
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return innerEnumerator.Current;
                }
            }

            T System.Collections.Generic.IEnumerator<T>.Current
            {
                get
                {
                    // The cast throws InvalidCastException when the element is not a T, and a null
                    // element cannot be unboxed to a non-nullable value type.
                    return (T)innerEnumerator.Current;
                }
            }

            private readonly System.Collections.IEnumerator innerEnumerator;
        }
    }
}
