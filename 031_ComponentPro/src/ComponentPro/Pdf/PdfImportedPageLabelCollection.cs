using System;
using System.Collections.Generic;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// Represents a collection of pages labels. 
    /// </summary>
    public class PdfImportedPageLabelCollection : IPdfDocumentPart
    {
        #region Fields
        
        /// <summary>
        /// Keeps the number of labels in the collection.
        /// </summary>
        private int m_count;

        /// <summary>
        /// List of labels in the collection.
        /// </summary>
        private List<PdfPageLabel> m_labels = new List<PdfPageLabel>();

        /// <summary>
        /// List of label map to the document pages.
        /// </summary>
        private List<PdfDocumentPageLabelMap> m_labelMaps = new List<PdfDocumentPageLabelMap>();
        #endregion


        #region Properties 

        /// <summary>
        /// Gets  the number of elements in collection.
        /// </summary>
        public int Count
        {
            // m_count rises only in Add, together with both lists, so it always equals the number
            // of labels.
            get { return m_count; }
        }


        /// <summary>
        /// Gets PdfPageLabel at the specified index.
        /// </summary>
        public PdfPageLabel this[int index]
        {
            // An index outside 0 to Count - 1 makes List throw ArgumentOutOfRangeException.
            get { return m_labels[index]; }
        }

        #endregion
        

        #region Functions 

        /// <summary>
        /// Adds the specified page label to the collection.
        /// </summary>
        /// <param name="pageLabel">The page label to add.</param>
        public void Add(PdfPageLabel pageLabel)
        {
            // Null is rejected, and the map is built before either list changes, so a failure
            // leaves labels, maps and m_count in step.
            if (pageLabel == null)
            {
                throw new ArgumentNullException("pageLabel");
            }

            // Create a label map.
            PdfDocumentPageLabelMap labelMap = new PdfDocumentPageLabelMap(pageLabel);

            // Add page label.
            m_labels.Add(pageLabel);

            // Add map label.
            m_labelMaps.Add(labelMap);

            // Increment count.
            m_count++;
        }


        /// <summary>
        /// Gets the document part accessor; this collection has none.
        /// </summary>
        IPdfDocumentPartPartAccessor IPdfDocumentPart.Accessor
        {
            get
            {
                // This collection exposes no accessor, so callers always get null.
                IPdfDocumentPartPartAccessor pdfPageLabelCollectionAccessor = null;
                return pdfPageLabelCollectionAccessor;
            }
        }

        #endregion
    }
}
