using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// This class represents the enumerator used to enumerate
    /// the document pages.
    /// </summary>
    public class PdfImportedPageEnumerator : IEnumerator
    {
        #region Private Members
        
        /// <summary>
        /// Private reference to the collection.
        /// </summary>
        private PdfImportedPageCollection m_bookmarkNodeCollection;

        /// <summary>
        /// Current index.
        /// </summary>
        private int m_currentIndex = -1;

        #endregion


        #region Constructors - Destructors

        /// <summary>
        /// Creates the enumerator.
        /// </summary>
        /// <param name="collection">The collection to enumerate its items.</param>
        public PdfImportedPageEnumerator(PdfImportedPageCollection collection)
        {
            // Rejecting null here lets Current and MoveNext read Count without further checks.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            m_bookmarkNodeCollection = collection;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        public object Current
        {
            get
            {
                // Count is read on every call, so the enumerator throws here in three cases: an
                // index of -1 before the first MoveNext, an index equal to Count after the last
                // element, or an index left past the end by a shrinking collection.
                if (m_currentIndex < 0 || m_currentIndex >= m_bookmarkNodeCollection.Count)
                {
                    // Enumerator is positioned before the first element of the collection 
                    // or after the last element. 
                    throw new InvalidOperationException("The index is out of range.");
                }

                
                return m_bookmarkNodeCollection[m_currentIndex];
            }
        }

        #endregion


        #region Functions

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// <b>true</b> if the enumerator was successfully advanced to the next element; 
        /// <b>false</b> if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            // The index keeps rising on each call past the end, and Count is not cached, so items
            // added during enumeration are still reached.
            m_currentIndex++;

            bool isInCollection = m_currentIndex < m_bookmarkNodeCollection.Count;
            
            return isInCollection;
        }


        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element 
        /// in the collection
        /// </summary>
        public void Reset()
        {
            // The value -1 means before the first element, and Current throws until MoveNext is
            // called again.
            m_currentIndex = -1;
        }


        #endregion
    }
}
