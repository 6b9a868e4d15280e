/*
 * Adapts a non-generic IEnumerator to IEnumerator<T>. Wrap returns a private wrapper that passes
 * MoveNext, Reset and Current straight to the inner enumerator. The typed Current casts each
 * element to T. Dispose does nothing, so the inner enumerator is never disposed through the
 * wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro
{
    #region IEnumeratorWrapper<T>

    internal static class IEnumeratorWrapper
    {
        #region Wrap

        /// <summary>
        /// Gives no new enumeration: the wrapper shares position with e, so advancing either
        /// advances both.
        /// </summary>
        internal static IEnumerator<T> Wrap<T>(IEnumerator e)
        {
            return new EnumeratorWrapper<T>(e);
        }

        #endregion Wrap

        #region EnumeratorWrapper<T> class

        private class EnumeratorWrapper<T> : IEnumerator<T>, IDisposable
        {
            #region Data Members

            private readonly IEnumerator _iEnumerator;

            #endregion Data Members

            #region Constructor

            public EnumeratorWrapper(IEnumerator enumerator)
            {
                _iEnumerator = enumerator;
            }

            #endregion Constructor

            #region Members

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                return _iEnumerator.MoveNext();
            }

            public void Reset()
            {
                _iEnumerator.Reset();
            }

            #endregion Members

            #region Properties

            public T Current
            {
                // An element that is not a T throws InvalidCastException here. A null element with
                // a value-type T throws NullReferenceException on unboxing.
                get { return (T)_iEnumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return _iEnumerator.Current; }
            }

            #endregion Properties
        }

        #endregion EnumeratorWrapper<T> class
    }

    #endregion IEnumeratorWrapper<T>
}
