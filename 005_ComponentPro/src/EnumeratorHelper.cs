/*
 * Wraps a non-generic enumerator so it can be used as IEnumerator<T>. Each call forwards to the
 * wrapped enumerator, and Current casts the element on every access, not up front.
 */
using System.Collections;
using System.Collections.Generic;

internal static class EnumeratorHelper {
    public static IEnumerator<T> Cast<T>(IEnumerator enumerator) {
        return new TypedEnumerator<T>(enumerator);
    }

    private class TypedEnumerator<T> : IEnumerator<T> {
        private readonly IEnumerator inner;

        public TypedEnumerator(IEnumerator enumerator) {
            inner = enumerator;
        }

        /// <summary>
        /// Does nothing, so the wrapped enumerator is not disposed here.
        /// </summary>
        public void Dispose() { }

        public bool MoveNext() {
            return inner.MoveNext();
        }

        public void Reset() {
            inner.Reset();
        }

        public T Current {
            // Throws if the element is not a T, or if it is null and T is a value type.
            get { return (T)inner.Current; }
        }

        object IEnumerator.Current {
            get { return inner.Current; }
        }
    }
}
