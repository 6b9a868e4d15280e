/*
 * Adapts a non-generic IEnumerator to IEnumerator<T>, casting each item to T as it is read.
 */
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro
{
    internal static class CollectionUtilities
    {
        internal static IEnumerator<T> GetTypedEnumerator<T>(IEnumerator source)
        {
            return new TypedEnumerator<T>(source);
        }

        #region Inner Classes

        /// <summary>
        /// Forwards MoveNext, Reset and the untyped Current to the wrapped enumerator; Dispose is
        /// empty, so the source is never disposed here.
        /// </summary>
        class TypedEnumerator<T> : IEnumerator<T>
        {
            readonly IEnumerator _sourceEnumerator;
            public TypedEnumerator(IEnumerator source)
            {
                _sourceEnumerator = source;
            }
            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                return _sourceEnumerator.MoveNext();
            }

            public void Reset()
            {
                _sourceEnumerator.Reset();
            }

            object IEnumerator.Current
            {
                get { return _sourceEnumerator.Current; }
            }

            public T Current
            {
                // Casts on every read, so an item that is not a T fails only when it is reached.
                get { return (T)_sourceEnumerator.Current; }
            }
        }
        #endregion Inner Classes
    }
}
