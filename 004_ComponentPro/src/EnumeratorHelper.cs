/// <summary>
/// Wraps a non-generic enumerator as a typed IEnumerator&lt;T&gt;, forwarding each call and casting
/// Current on every read.
/// </summary>
internal static class EnumeratorHelper {
    public static System.Collections.Generic.IEnumerator<T> Cast<T>(System.Collections.IEnumerator enumerator) {
        return new EnumeratorHelper.TypedEnumerator<T>(enumerator);
    }
    private class TypedEnumerator<T> : System.Collections.Generic.IEnumerator<T>, System.IDisposable, System.Collections.IEnumerator {
        private readonly System.Collections.IEnumerator inner;
        public TypedEnumerator(System.Collections.IEnumerator enumerator) {
            inner = enumerator;
        }
        /// <summary>
        /// Does nothing, so disposing the wrapper leaves the inner enumerator untouched.
        /// </summary>
        public void Dispose() {
        }
        public bool MoveNext() {
            return inner.MoveNext();
        }
        public void Reset() {
            inner.Reset();
        }
        public T Current {
            get {
                // An element of another type throws InvalidCastException here, only when Current
                // is read, not during MoveNext.
                return (T)inner.Current;
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                return inner.Current;
            }
        }
    }
}
